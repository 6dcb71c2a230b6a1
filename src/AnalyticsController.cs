using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reports tracked events, each named by its event token, to the analytics service.
/// </summary>
public class AnalyticsController : MonoBehaviour {
	private AnalyticsController() {}
	private static AnalyticsController instance = null;
	
	public static AnalyticsController Instance {
		get {
			if (instance == null) {
				GameObject go = new GameObject("AnalyticsController");
				instance = go.AddComponent<AnalyticsController>();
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
			instance = GetComponent<AnalyticsController>();
		}
		DontDestroyOnLoad(this);
	}
	
	public void GenericReportWithParameters(string eventToken, Dictionary<string, string> parameters = null) {
		AnalyticsService.TrackEvent(eventToken, parameters);
	}
}
