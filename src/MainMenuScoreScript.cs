/*
 * Shows the formatted tournament score on this object's text mesh every frame, once at least one
 * game has been played.
 */
using UnityEngine;

public class MainMenuScoreScript : MonoBehaviour
{
	private void Update()
	{
		if (Main.Instance.totalGamesPlayed > 0)
		{
			base.GetComponent<TextMesh>().text = Main.Instance.FormatNumber(ScoreManager.Instance.TournamentScore);
		}
	}
}
