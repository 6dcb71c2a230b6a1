/*
 * Holds an integer per Stat value and a list of version strings in a lazily created singleton that
 * persists across scenes and is backed by PlayerPrefs. Awake loads every stat, where missing keys
 * read as 0, and the JSON versions list, then adds "2.4.0" if it is absent. Reads and writes then
 * touch only memory until the app is paused, when all values are written back.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class StatsManager : MonoBehaviour {
	
	private List<string> versions;
	
	private Dictionary<Stat, int> statDict;
	
	private StatsManager() {}
	
	private static StatsManager instance = null;
	
	private void MyAwake() {
		statDict = new Dictionary<Stat, int>();
		foreach (Stat stat in System.Enum.GetValues(typeof(Stat))) {
			int amount = PlayerPrefs.GetInt(stat.ToString());
			statDict.Add(stat, amount);
		}
		
		versions = new List<string>();
		
		string versionsJSON = PlayerPrefs.GetString("versions");
		
		if (!string.IsNullOrEmpty(versionsJSON)) {
			// The stored JSON array may hold values of any type, so each one is converted to a
			// string.
			List<object> list = (List<object>) Json.Deserialize(versionsJSON);
			
			foreach (object v in list) {
				versions.Add(System.Convert.ToString(v));
			}
		}
		
		if (!versions.Contains("2.4.0")) {
			versions.Add("2.4.0");
		}
	}
	
	public int GetStat(Stat stat) {
		return statDict[stat];
	}
	
	public void SetStat(Stat stat, int amount) {
		statDict[stat] = amount;
	}
	
	public int IncrementStat(Stat stat) {
		statDict[stat] ++;
		return statDict[stat];
	}
	
	private void OnApplicationPause(bool paused) {
		if (paused) {
			foreach (Stat stat in System.Enum.GetValues(typeof(Stat))) {
				PlayerPrefs.SetInt(stat.ToString(), statDict[stat]);
			}
			PlayerPrefs.SetString("versions", Json.Serialize(versions));
		}
	}
	
	public static StatsManager Instance {
		get {
			if (instance == null) {
				GameObject obj = new GameObject("StatsManager");
				instance = obj.AddComponent<StatsManager>();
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
				// AddComponent in Instance runs Awake before instance is assigned, so Awake sets
				// it here.
				instance = GetComponent<StatsManager>();
			}

			DontDestroyOnLoad(this);
			
			MyAwake();
		}
	}	
}
