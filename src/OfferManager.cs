/*
 * Decides whether to show a coin or a powerup offer. When it does, it pushes a banner popup and
 * marks an offer as visible until Dismiss pops it. A per-offer-type count is loaded from
 * PlayerPrefs on wake, keyed by the enum name, and written back when the app pauses. The singleton
 * uses the same lazy Instance and Awake duplicate check as the other managers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OfferManager : MonoBehaviour
{
	/// <summary>
	/// Holds one entry per OfferType value. OnApplicationPause reads every key, so it relies on
	/// MyAwake having added them all.
	/// </summary>
	private Dictionary<OfferType, int> timesCheckedDict;

	private int amount;

	private bool isVisible;

	private static OfferManager instance;

	public int Amount
	{
		get
		{
			return this.amount;
		}
	}

	public bool IsVisible
	{
		get
		{
			return this.isVisible;
		}
	}

	public static OfferManager Instance
	{
		get
		{
			if (OfferManager.instance == null)
			{
				GameObject gameObject = new GameObject("OfferManager");
				OfferManager.instance = gameObject.AddComponent<OfferManager>();
				gameObject.transform.parent = Main.Instance.managerParent.transform;
			}
			return OfferManager.instance;
		}
	}

	private OfferManager()
	{
	}

	private void Awake()
	{
		if (OfferManager.instance != null && OfferManager.instance != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		if (OfferManager.instance == null)
		{
			OfferManager.instance = base.GetComponent<OfferManager>();
		}
		UnityEngine.Object.DontDestroyOnLoad(this);
		this.MyAwake();
	}

	/// <summary>
	/// Returns whether an offer is showing; a type with no matching case returns the current
	/// visibility unchanged.
	/// </summary>
	public bool CheckOffer(OfferType type)
	{
		switch (type)
		{
			case OfferType.Extra_Coins:
			{
				// No coin offer is shown when the manifest lists no products.
				if (GameManifest.Instance.ListOfProductData.Count == 0)
				{
					return false;
				}
				StatsManager.Instance.SetStat(Stat.PlaysSinceCoinOffer, 0);
				this.isVisible = true;
				List<object> bannerArgs = new List<object>();
				bannerArgs.Add(50);
				GameObject banner = PopupManager.Instance.Push(PopupLayout.Popup_Banner);
				banner.GetComponent<Popup_Banner>().Set(BannerType.Coin_Offer, bannerArgs);
				break;
			}
			case OfferType.Extra_Powerups:
			{
				PowerupType burstType = PowerupType.Bomb;
				int gamesWithPowerup1 = StatsManager.Instance.GetStat(Stat.GamesWithPowerup1);
				int gamesWithPowerup2 = StatsManager.Instance.GetStat(Stat.GamesWithPowerup2);
				int gamesWithPowerup3 = StatsManager.Instance.GetStat(Stat.GamesWithPowerup3);
				int gamesWithPowerup4 = StatsManager.Instance.GetStat(Stat.GamesWithPowerup4);
				int totalGames = ((gamesWithPowerup1 + gamesWithPowerup2) + gamesWithPowerup3) + gamesWithPowerup4;
				int chance1 = 0;
				int chance2 = 0;
				int chance3 = 0;
				int chance4 = 0;
				// A powerup counts only if its amount isn't -1 and the player has enough coins for
				// its price. Its chance is its share of the games played with powerups, as a whole
				// percentage.
				if (PowerupManager.Instance.GetAmount(PowerupType.Bomb) >= 0 && CurrencyManager.Instance.Coins >= GameManifest.Instance.GetPowerupData(PowerupType.Bomb).coins)
				{
					chance2 = Mathf.FloorToInt((float)gamesWithPowerup2 / (float)totalGames * 100f);
				}
				if (PowerupManager.Instance.GetAmount(PowerupType.Shield) >= 0 && CurrencyManager.Instance.Coins >= GameManifest.Instance.GetPowerupData(PowerupType.Shield).coins)
				{
					chance3 = Mathf.FloorToInt((float)gamesWithPowerup3 / (float)totalGames * 100f);
				}
				if (PowerupManager.Instance.GetAmount(PowerupType.Freeze) >= 0 && CurrencyManager.Instance.Coins >= GameManifest.Instance.GetPowerupData(PowerupType.Freeze).coins)
				{
					chance4 = Mathf.FloorToInt((float)gamesWithPowerup4 / (float)totalGames * 100f);
				}
				Debug.Log("PROBABILITY 1: " + chance1);
				Debug.Log("PROBABILITY 2: " + chance2);
				Debug.Log("PROBABILITY 3: " + chance3);
				Debug.Log("PROBABILITY 4: " + chance4);
				// Random.Range with ints excludes the upper bound, so rolls run from 0 to 100.
				// chance1 stays 0, so the first branch never matches. Example: games of 1, 3, 1
				// and 0 give a total of 5, so chance2 = 60, chance3 = 20 and chance4 = 0. Rolls
				// 0–59 pick Bomb, 60–79 pick Shield, and 80–100 show nothing.
				int roll = UnityEngine.Random.Range(0, 101);
				if (roll < chance1)
				{
					burstType = PowerupType.Bomb;
				}
				else if (roll < chance1 + chance2)
				{
					burstType = PowerupType.Bomb;
				}
				else if (roll < chance1 + chance2 + chance3)
				{
					burstType = PowerupType.Shield;
				}
				else if (roll < chance1 + chance2 + chance3 + chance4)
				{
					burstType = PowerupType.Freeze;
				}
				else
				{
					return false;
				}
				// Sets the games-without-powerup counter to -1 once an offer is shown.
				StatsManager.Instance.SetStat(Stat.GamesWithoutPowerup, -1);
				this.isVisible = true;
				Debug.Log("SHOW POWERUP");
				List<object> bannerArgs = new List<object>();
				bannerArgs.Add(burstType);
				bannerArgs.Add(2);
				GameObject banner = PopupManager.Instance.Push(PopupLayout.Popup_Banner);
				banner.GetComponent<Popup_Banner>().Set(BannerType.Power_Offer, bannerArgs);
				break;
			}
		}
		return this.isVisible;
	}

	/// <summary>
	/// Clears the flag and pops whichever popup is on top, without checking which one it is.
	/// </summary>
	public void Dismiss()
	{
		this.isVisible = false;
		PopupManager.Instance.Pop();
	}

	private void MyAwake()
	{
		this.timesCheckedDict = new Dictionary<OfferType, int>();
		Array values = Enum.GetValues(typeof(OfferType));
		for (int i = 0; i < values.Length; i++)
		{
			OfferType offerType = (OfferType)values.GetValue(i);
			// Missing keys read as 0.
			int timesChecked = PlayerPrefs.GetInt(offerType.ToString());
			this.timesCheckedDict.Add(offerType, timesChecked);
		}
	}

	private void OnApplicationPause(bool paused)
	{
		// Counts are written only when the app pauses, not when it resumes.
		if (paused)
		{
			Array values = Enum.GetValues(typeof(OfferType));
			for (int i = 0; i < values.Length; i++)
			{
				OfferType offerType = (OfferType)values.GetValue(i);
				PlayerPrefs.SetInt(offerType.ToString(), this.timesCheckedDict[offerType]);
			}
		}
	}
}
