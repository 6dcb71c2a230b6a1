using System.Collections.Generic;

/// <summary>
/// Sends the player's standing at the start of a session to the analytics service.
/// </summary>
public class AnalyticsManager {
	public static readonly AnalyticsManager Instance = new AnalyticsManager();

	public void SessionProperties() {
		Dictionary<string, string> properties = new Dictionary<string, string>();
		properties.Add("level", Main.Instance.currentLevel.ToString());
		properties.Add("games_played", Main.Instance.totalGamesPlayed.ToString());
		properties.Add("coins", CurrencyManager.Instance.Coins.ToString());
		properties.Add("lives", LivesManager.Instance.Lives.ToString());
		AnalyticsService.SetSessionProperties(properties);
	}
}
