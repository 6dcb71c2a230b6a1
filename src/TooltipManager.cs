/*
 * Tracks which tooltips the player has seen and picks the next one to show. The seen flags are
 * mirrored in PlayerPrefs as 0/1 ints. The manager is a lazily created singleton that persists
 * across scenes; it loads the flags on Awake and on resume, and writes and saves them on pause.
 * CheckTooltips scans the unseen tooltips and returns the one with the lowest priority number
 * whose manifest data allows it this session and at this point of play. Powerup tooltips also
 * require the player to own that powerup, and NONE is returned when nothing qualifies.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;


public class TooltipManager : MonoBehaviour {
	
	private Dictionary<TooltipType, bool> dictionaryOfTips;
	public Dictionary<TooltipType, bool> DictionaryOfTips {
		get { return dictionaryOfTips; }
		set { dictionaryOfTips = value; }
	}
	
	private TooltipManager() {}
	private static TooltipManager instance = null;
	
	private void MyAwake() {
		dictionaryOfTips = new Dictionary<TooltipType, bool>();
		Get();
	}
	
	public TooltipType CheckTooltips(bool startOfPlay) {
		TooltipType tooltip = TooltipType.NONE;
		// Starting at int.MaxValue lets the first eligible tooltip win. Later ones replace it only
		// with a strictly smaller priority, so on a tie the one met first is kept.
		int priority = int.MaxValue;
		
		foreach (KeyValuePair<TooltipType, bool> pair in dictionaryOfTips) {
			// check if tooltip already shown
			
			if (pair.Value) {
				continue;
			}
			
			TooltipData td = GameManifest.Instance.GetTooltipData(pair.Key);
			// A tooltip with session 3 becomes eligible once TotalPlays is 3 or more.
			if (StatsManager.Instance.GetStat(Stat.TotalPlays) >= td.session &&
				td.priority < priority &&
				td.startOfPlay == startOfPlay
				) {
				// check whether the player owns the matching powerup
				bool canCheck = false;
				
				switch (pair.Key) {
				case TooltipType.Bomb:
					if (PowerupManager.Instance.GetAmount(PowerupType.Bomb) > 0) {
						canCheck = true;
					}
					break;
				case TooltipType.Freeze:
					if (PowerupManager.Instance.GetAmount(PowerupType.Freeze) > 0) {
						canCheck = true;
					}
					break;
				case TooltipType.Rainbow:
					if (PowerupManager.Instance.GetAmount(PowerupType.Rainbow) > 0) {
						canCheck = true;
					}
					break;
				case TooltipType.Shield:
					if (PowerupManager.Instance.GetAmount(PowerupType.Shield) > 0) {
						canCheck = true;
					}
					break;
				default:
					canCheck = true;
					break;
				}
				
				if (canCheck) {
					tooltip = pair.Key;
					priority = td.priority;
				}
			}
		}
		
		return tooltip;
	}
	
	private void OnApplicationPause(bool paused) {
		if (paused) {
			RecordSeen();
		} else {
			Get();
		}
	}
	
	public void Get() {
		foreach (TooltipType tooltip in System.Enum.GetValues(typeof(TooltipType))) {
			if (tooltip == TooltipType.NONE) {
				continue;
			}
			string key = tooltip.ToString();
			bool seen = System.Convert.ToBoolean(PlayerPrefs.GetInt(key));
			
			// Updating in place lets the reload on resume overwrite existing flags instead of
			// failing on duplicate keys.
			if (dictionaryOfTips.ContainsKey(tooltip)) {
				dictionaryOfTips[tooltip] = seen;
			} else {
				dictionaryOfTips.Add(tooltip, seen);
			}
		}
	}
	
	public void RecordSeen() {
		foreach (TooltipType tooltip in System.Enum.GetValues(typeof(TooltipType))) {
			if (tooltip == TooltipType.NONE) {
				continue;
			}
			
			PlayerPrefs.SetInt(tooltip.ToString(), System.Convert.ToInt32(dictionaryOfTips[tooltip]));
		}
		
		PlayerPrefs.Save();
	}
	
	public static TooltipManager Instance {
		get {
			if (instance == null) {
				GameObject obj = new GameObject("TooltipManager");
				instance = obj.AddComponent<TooltipManager>();
				obj.transform.parent=Main.Instance.managerParent.transform;
			}
			return instance;
		}
	}
	
	private void Awake() {
		if (instance != null && instance != this) {
			Destroy(this.gameObject);
		} else {
			if (instance == null) {
				instance = GetComponent<TooltipManager>();
			}

			DontDestroyOnLoad(this);
			
			MyAwake();
		}
	}
}
