// Stand-in for the ad network that ADManager wraps (not an ad SDK's code): requests are recorded
// and no ad ever fills.
using System;

public static class AdNetwork
{
	public static int requests;

	/// <summary>Asks for an interstitial; the callback says whether one was loaded.</summary>
	public static void RequestInterstitial(Action<bool> loaded)
	{
		requests++;
		StandInRunner.Later(() => loaded(false));
	}

	/// <summary>Shows the loaded interstitial; the callback says whether it was watched to the end.</summary>
	public static void ShowInterstitial(Action<bool> closed)
	{
		StandInRunner.Later(() => closed(false));
	}
}
