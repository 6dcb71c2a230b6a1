// Stand-in for the analytics service that AnalyticsController and AnalyticsManager report to
// (not its SDK's code): records every event and session property.
using System.Collections.Generic;

public static class AnalyticsService
{
	public static readonly List<string> recorded = new List<string>();

	public static void TrackEvent(string eventToken, Dictionary<string, string> parameters)
	{
		recorded.Add("event " + eventToken + Format(parameters));
	}

	public static void SetSessionProperties(Dictionary<string, string> properties)
	{
		recorded.Add("session" + Format(properties));
	}

	/// <summary>" key=value key=value", or nothing for no values; the Swrve stand-in records the same way.</summary>
	internal static string Format(Dictionary<string, string> values)
	{
		if (values == null) { return string.Empty; }
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> pair in values) { pairs.Add(pair.Key + "=" + pair.Value); }
		return " " + string.Join(" ", pairs.ToArray());
	}
}
