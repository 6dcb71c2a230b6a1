// Stand-in for the AppsFlyer attribution SDK (not its code): records what it is asked.
using System.Collections.Generic;

public static class AppsFlyer
{
	public static readonly List<string> recorded = new List<string>();

	public static void setCustomerUserID(string id) { recorded.Add("setCustomerUserID " + id); }

	public static void setCurrencyCode(string currencyCode) { recorded.Add("setCurrencyCode " + currencyCode); }

	public static void trackEvent(string eventName, string eventValue) { recorded.Add("trackEvent " + eventName + " " + eventValue); }
}
