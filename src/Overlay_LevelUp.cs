/*
 * When shown, writes the current level into every level text, and the same number as a percentage
 * bonus into every score text.
 */
using UnityEngine;
using System.Collections.Generic;

public class Overlay_LevelUp : MonoBehaviour
{
	public List<TextMesh> LST_Score;
	public List<TextMesh> LST_Level;
	
	void OnEnable()
	{
		Helper.SetTextMeshList(ref LST_Score, "+" + Main.Instance.currentLevel.ToString() + "%");
		Helper.SetTextMeshList(ref LST_Level, Main.Instance.currentLevel.ToString());
	}
	
}
