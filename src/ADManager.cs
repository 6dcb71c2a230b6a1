using System;

/// <summary>
/// Keeps one interstitial loaded from the ad network and shows it before a game. A watched ad
/// raises adSuccessfulEvent.
/// </summary>
public class ADManager {
	public static event Action adSuccessfulEvent;
	
	private bool adRetrieved = false;
	private bool isShowing = false;
	
	public bool ADRetrieved {
		get { return adRetrieved; }
	}
	
	public bool IsShowing {
		get { return isShowing; }
	}
	
	private ADManager() {
		AdNetwork.RequestInterstitial(adLoaded);
	}
	
	public static readonly ADManager Instance = new ADManager();

	/// <summary>
	/// Without a loaded ad nothing is shown and a new one is asked for, so the game goes on.
	/// </summary>
	public void ShowInterstitial() {
		if (adRetrieved) {
			adRetrieved = false;
			isShowing = true;
			AdNetwork.ShowInterstitial(adClosed);
		} else {
			AdNetwork.RequestInterstitial(adLoaded);
		}
	}
	
	private void adLoaded(bool loaded) {
		adRetrieved = loaded;
	}
	
	private void adClosed(bool watched) {
		isShowing = false;
		if (watched && adSuccessfulEvent != null) {
			adSuccessfulEvent();
		}
		AdNetwork.RequestInterstitial(adLoaded);
	}
}
