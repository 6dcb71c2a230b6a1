/*
 * Shows one of two three-line messages in the fish's bubble: the tenlives text while the player
 * has fewer than two lives and has not been gifted lives, otherwise the standard text.
 */
using UnityEngine;

public class FishSpeechBubble : MonoBehaviour {
	
	public TextMesh[] lines;
	public string[] standard;
	public string[] tenlives;

    void Update()
	{
        if (LivesManager.Instance.Lives < 2 && !Main.Instance.hasGiftedLives) {
            // Texts are rewritten only when the first line differs.
            if (lines[0].text != tenlives[0]) {
                lines[0].text = tenlives[0];
                lines[1].text = tenlives[1];
                lines[2].text = tenlives[2];
            }
        } else {
            if (lines[0].text != standard[0]) {
                lines[0].text = standard[0];
                lines[1].text = standard[1];
                lines[2].text = standard[2];
            }
        }
	}
}
