using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sends the player's standing at the start of a session to the analytics service.
/// </summary>
public class AnalyticsManager : MonoBehaviour {
	private AnalyticsManager() {}
	private static AnalyticsManager instance = null;
	
	public static AnalyticsManager Instance {
		get {
			if (instance == null) {
				GameObject go = new GameObject("AnalyticsManager");
				instance = go.AddComponent<AnalyticsManager>();
				go.transform.parent = Main.Instance.managerParent.transform;
			}
			return instance;
		}
	}
	
	private void Awake() {
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		if (instance == null) {
			instance = GetComponent<AnalyticsManager>();
		}
		DontDestroyOnLoad(this);
	}
	
	public void SessionProperties() {
		Dictionary<string, string> properties = new Dictionary<string, string>();
		properties.Add("level", Main.Instance.currentLevel.ToString());
		properties.Add("games_played", Main.Instance.totalGamesPlayed.ToString());
		properties.Add("coins", CurrencyManager.Instance.Coins.ToString());
		properties.Add("lives", LivesManager.Instance.Lives.ToString());
		AnalyticsService.SetSessionProperties(properties);
	}
}
