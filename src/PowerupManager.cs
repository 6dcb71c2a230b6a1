/*
 * Tracks how many uses of each powerup the player has and whether each is unlocked, and saves both
 * to PlayerPrefs. An amount of -1 means locked; Add, Unlock and IsUnlocked all follow that rule,
 * and a manifest flag that unlocks every powerup overrides it. Get loads the state and Set saves
 * it. They run on wake, on pause and resume, and after each Add. Listeners learn of changes
 * through the static powerupAdded and powerupUnlocked events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PowerupManager : MonoBehaviour
{
	/// <summary>
	/// Use count per type; -1 marks a locked powerup.
	/// </summary>
	private Dictionary<PowerupType, int> dictionaryOfPowerupAmounts;

	/// <summary>
	/// Records whether a type was unlocked for good. It is kept apart from the count so a powerup
	/// that was only granted can lock again when its count runs out.
	/// </summary>
	private Dictionary<PowerupType, bool> dictionaryOfPowerupsUnlocked;

	/// <summary>
	/// While Get runs this holds the previous session's temp-unlock flag; afterwards it holds the
	/// current one.
	/// </summary>
	private bool tempUnlocked;

	private static PowerupManager instance;

	public PowerupType PurchasingType
	{
		get;
		set;
	}

	public static PowerupManager Instance
	{
		get
		{
			if (PowerupManager.instance == null)
			{
				GameObject gameObject = new GameObject("PowerupManager");
				PowerupManager.instance = gameObject.AddComponent<PowerupManager>();
				gameObject.transform.parent = Main.Instance.managerParent.transform;
			}
			return PowerupManager.instance;
		}
	}

	private PowerupManager()
	{
	}

	public static event Action<PowerupType, int> powerupAdded;

	public static event Action<PowerupType> powerupUnlocked;

	private void Awake()
	{
		if (PowerupManager.instance != null && PowerupManager.instance != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		if (PowerupManager.instance == null)
		{
			PowerupManager.instance = base.GetComponent<PowerupManager>();
		}
		UnityEngine.Object.DontDestroyOnLoad(this);
		this.MyAwake();
	}

	/// <summary>
	/// Positive amounts are logged as added; zero or negative amounts are logged as used.
	/// </summary>
	public void Add(PowerupType type, int amount)
	{
		if (amount > 0)
		{
			if (this.GetAmount(type) == -1)
			{
				// Going from locked to owned: adding 3 to -1 passes 4, so the count ends at 3.
				// Listeners receive the adjusted amount, which is 4 here.
				amount++;
			}
			SwrveComponent.Instance.SDK.NamedEvent(string.Concat("gameplay.booster.added.", type.ToString()), null);
		}
		else
		{
			SwrveComponent.Instance.SDK.NamedEvent(string.Concat("gameplay.booster.used.", type.ToString()), null);
		}
		this.dictionaryOfPowerupAmounts[type] = this.dictionaryOfPowerupAmounts[type] + amount;
		// A powerup that was granted but never unlocked locks again when its count reaches 0,
		// unless all powerups are temporarily unlocked.
		if (this.dictionaryOfPowerupAmounts[type] == 0 && !this.dictionaryOfPowerupsUnlocked[type])
		{
			if (!GameManifest.Instance.GeneralData.tempUnlockAllPowerups)
			{
				Debug.Log("I SHOULD BE HERE!!");
				this.dictionaryOfPowerupAmounts[type] = -1;
			}
		}
		if (PowerupManager.powerupAdded != null)
		{
			PowerupManager.powerupAdded(type, amount);
		}
		// Saves after every change.
		this.Set();
	}

	public int GetAmount(PowerupType type)
	{
		// Throws KeyNotFoundException if Get never loaded this type.
		return this.dictionaryOfPowerupAmounts[type];
	}

	private void Get()
	{
		Array values = Enum.GetValues(typeof(PowerupType));
		for (int i = 0; i < values.Length; i++)
		{
			PowerupType powerupType = (PowerupType)values.GetValue(i);
			bool unlocked = false;
			switch (powerupType)
			{
				case PowerupType.Bomb:
				{
					unlocked = Convert.ToBoolean(PlayerPrefs.GetInt("PUPUNLOCKED_1"));
					break;
				}
				case PowerupType.Shield:
				{
					unlocked = Convert.ToBoolean(PlayerPrefs.GetInt("PUPUNLOCKED_2"));
					break;
				}
				case PowerupType.Freeze:
				{
					unlocked = Convert.ToBoolean(PlayerPrefs.GetInt("PUPUNLOCKED_3"));
					break;
				}
				case PowerupType.Rainbow:
				{
					unlocked = Convert.ToBoolean(PlayerPrefs.GetInt("PUPUNLOCKED_4"));
					break;
				}
			}
			if (this.dictionaryOfPowerupsUnlocked.ContainsKey(powerupType))
			{
				this.dictionaryOfPowerupsUnlocked[powerupType] = unlocked;
			}
			else
			{
				this.dictionaryOfPowerupsUnlocked.Add(powerupType, unlocked);
			}
		}
		Array array = Enum.GetValues(typeof(PowerupType));
		for (int j = 0; j < array.Length; j++)
		{
			PowerupType powerupType = (PowerupType)array.GetValue(j);
			// The loop returns at NONE, so types that come after NONE in enum order get no amount
			// entry.
			if (powerupType == PowerupType.NONE)
			{
				return;
			}
			int activePowerups = 0;
			switch (powerupType)
			{
				case PowerupType.Bomb:
				{
					// The -1 default means a missing key loads as locked.
					activePowerups = PlayerPrefs.GetInt("PUPACTIVE_1", -1);
					break;
				}
				case PowerupType.Shield:
				{
					activePowerups = PlayerPrefs.GetInt("PUPACTIVE_2", -1);
					break;
				}
				case PowerupType.Freeze:
				{
					activePowerups = PlayerPrefs.GetInt("PUPACTIVE_3", -1);
					break;
				}
				case PowerupType.Rainbow:
				{
					activePowerups = PlayerPrefs.GetInt("PUPACTIVE_4", -1);
					break;
				}
			}
			GeneralData generalData = GameManifest.Instance.GeneralData;
			if (generalData.tempUnlockAllPowerups)
			{
				// When all powerups are unlocked, a locked -1 becomes an empty 0 instead.
				if (activePowerups == -1)
				{
					activePowerups = 0;
				}
			}
			else if (this.tempUnlocked && Main.Instance.currentLevel < GameManifest.Instance.GetPowerupData(powerupType).unlockLevel && !this.dictionaryOfPowerupsUnlocked[powerupType])
			{
				// If the last session had everything unlocked and this powerup was neither
				// unlocked for good nor reached by level, it goes back to locked.
				activePowerups = -1;
			}
			if (this.dictionaryOfPowerupAmounts.ContainsKey(powerupType))
			{
				this.dictionaryOfPowerupAmounts[powerupType] = activePowerups;
			}
			else
			{
				this.dictionaryOfPowerupAmounts.Add(powerupType, activePowerups);
			}
		}
	}

	public bool IsUnlocked(PowerupType type)
	{
		bool unlocked;
		// -1 means locked, unless the manifest unlocks all powerups.
		if (this.GetAmount(type) == -1 && !GameManifest.Instance.GeneralData.tempUnlockAllPowerups)
		{
			unlocked = false;
		}
		else
		{
			unlocked = true;
		}
		return unlocked;
	}

	private void MyAwake()
	{
		this.dictionaryOfPowerupAmounts = new Dictionary<PowerupType, int>();
		this.dictionaryOfPowerupsUnlocked = new Dictionary<PowerupType, bool>();
		// Read before Get so that Get sees the previous session's flag. It is then replaced by the
		// manifest's current value and stored for the next launch.
		this.tempUnlocked = Convert.ToBoolean(PlayerPrefs.GetInt("TEMP_UNLOCKED"));
		this.Get();
		this.tempUnlocked = GameManifest.Instance.GeneralData.tempUnlockAllPowerups;
		PlayerPrefs.SetInt("TEMP_UNLOCKED", Convert.ToInt32(this.tempUnlocked));
	}

	private void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			// Pausing saves; resuming reloads from PlayerPrefs.
			this.Set();
			return;
		}
		this.Get();
	}

	private void Set()
	{
		foreach (KeyValuePair<PowerupType, int> keyValuePair in this.dictionaryOfPowerupAmounts)
		{
			PowerupType key = keyValuePair.Key;
			switch (key)
			{
				case PowerupType.Bomb:
				{
					PlayerPrefs.SetInt("PUPACTIVE_1", keyValuePair.Value);
					// Each type writes both its count and its unlocked flag, under numbered keys
					// that match the ones Get reads.
					PlayerPrefs.SetInt("PUPUNLOCKED_1", Convert.ToInt32(this.dictionaryOfPowerupsUnlocked[PowerupType.Bomb]));
					break;
				}
				case PowerupType.Shield:
				{
					PlayerPrefs.SetInt("PUPACTIVE_2", keyValuePair.Value);
					PlayerPrefs.SetInt("PUPUNLOCKED_2", Convert.ToInt32(this.dictionaryOfPowerupsUnlocked[PowerupType.Shield]));
					break;
				}
				case PowerupType.Freeze:
				{
					PlayerPrefs.SetInt("PUPACTIVE_3", keyValuePair.Value);
					PlayerPrefs.SetInt("PUPUNLOCKED_3", Convert.ToInt32(this.dictionaryOfPowerupsUnlocked[PowerupType.Freeze]));
					break;
				}
				case PowerupType.Rainbow:
				{
					PlayerPrefs.SetInt("PUPACTIVE_4", keyValuePair.Value);
					PlayerPrefs.SetInt("PUPUNLOCKED_4", Convert.ToInt32(this.dictionaryOfPowerupsUnlocked[PowerupType.Rainbow]));
					break;
				}
			}
		}
		// Writes to disk now instead of waiting for the app to quit.
		PlayerPrefs.Save();
	}

	public void Unlock(PowerupType type, bool addUses = true)
	{
		// A type that is already unlocked is left unchanged, and no events fire.
		if (!this.dictionaryOfPowerupsUnlocked[type])
		{
			int unlockUses = GameManifest.Instance.GetPowerupData(type).unlockUses;
			if (addUses)
			{
				this.dictionaryOfPowerupAmounts[type] = unlockUses;
				SwrveComponent.Instance.SDK.NamedEvent(string.Concat("gameplay.booster.added.", type.ToString()), null);
			}
			else
			{
				this.dictionaryOfPowerupAmounts[type] = 0;
			}
			this.dictionaryOfPowerupsUnlocked[type] = true;
			if (PowerupManager.powerupUnlocked != null)
			{
				PowerupManager.powerupUnlocked(type);
			}
			if (PowerupManager.powerupAdded != null)
			{
				// Reports unlockUses even when addUses is false and the count was set to 0.
				PowerupManager.powerupAdded(type, unlockUses);
			}
		}
	}
}
