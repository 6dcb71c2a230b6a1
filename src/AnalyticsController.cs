using System.Collections.Generic;

/// <summary>
/// Reports tracked events, each named by its event token, to the analytics service.
/// </summary>
public class AnalyticsController {
	public static readonly AnalyticsController Instance = new AnalyticsController();

	public void GenericReportWithParameters(string eventToken, Dictionary<string, string> parameters = null) {
		AnalyticsService.TrackEvent(eventToken, parameters);
	}
}
