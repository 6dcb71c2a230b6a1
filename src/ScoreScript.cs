/*
 * Shows a score on several text meshes, counting it toward ScoreManager's level score at up to
 * 2000 points per second. A Level display always follows the level score; a High display follows
 * it only while it is not below the tournament score, and otherwise freezes. An optional
 * renderer's _CutoffX shows progress between the previous and current progression limits.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreScript : MonoBehaviour
{
	public StartType startType;
	
	public enum StartType
	{
		Empty,
		Actual,
	}

	public ScoreType scoreType;

	public enum ScoreType
	{
		Level,
		High,
	}
	
	public List<TextMesh> LST_Score;

	private int actualTarget;
	private int target;
	
	private float actual;
	
	public bool IsRacking { get { return racking; } }
	
	private bool racking;
	
	public Renderer fillRender;
	
	// Use this for initialization
	void OnEnable()
	{
		if (startType == StartType.Empty)
		{
			// An Empty start shows 0, so the first Update counts up through the whole level score.
			actual = target = 0;
			foreach(TextMesh TM_Score in LST_Score)
			{
				TM_Score.text = "0";
			}
		}
		else
		{
			// start off level score
			actual = target = ScoreManager.Instance.LevelScore;
			
			// check high score
			if (scoreType == ScoreType.High && ScoreManager.Instance.TournamentScore > ScoreManager.Instance.LevelScore)
			{
				// start off tournament score
				actual = target = ScoreManager.Instance.TournamentScore;
			}
			
			foreach(TextMesh TM_Score in LST_Score)
			{
				TM_Score.text = actual.ToString("N0");
			}
		}
		
		// set player level progress
		if (fillRender != null)
		{
			fillRender.material.SetFloat("_CutoffX", 0f);
			fillRender.material.SetColor("_Color", GameManifest.Instance.ProgressionData.LST_BackgroundColours[Main.Instance.ColourIndex]);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// update target
		actualTarget = 0;
		
		// check type
		if (scoreType == ScoreType.Level)
		{
			// level score
			actualTarget = ScoreManager.Instance.LevelScore;
				
		}
		else if (ScoreManager.Instance.TournamentScore <= ScoreManager.Instance.LevelScore)
		{
			actualTarget = ScoreManager.Instance.LevelScore;
		}
		else
		{
			// A High display behind a larger tournament score keeps both its shown value and its
			// IsRacking state.
			return;
		}
		
		// if target is different		
		if (target != actualTarget)
		{
			target = actualTarget;
			
			// A new target relabels at once; only a drop to zero snaps the shown value, otherwise
			// the following frames count toward it.
			if (target == 0)
			{
				// start off clean
				actual = 0;
			}
			
			// set label
			foreach(TextMesh TM_Score in LST_Score)
			{
				TM_Score.text = Main.Instance.FormatNumber((int)actual);
			}
			
		}
		else if (actual != target)
		{
			racking = true;
			
			// rack up score
			Vector3 newScore = Vector3.MoveTowards(new Vector3(actual, 0, 0), new Vector3(target, 0, 0), Time.deltaTime * 2000);
			
			// apply
			actual = newScore.x;
			
			// check it out
			if (actual > target)
			{
				// finish score
				actual = target;
			}
			
			// set label
			foreach(TextMesh TM_Score in LST_Score)
			{
				TM_Score.text = Main.Instance.FormatNumber((int)actual);
			}
			
			
			// rack level progress
			if (fillRender != null)
			{
				// E.g. level score 1500 with limits 1000 and 2000 gives (1500 - 1000) / (2000 -
				// 1000) = 0.5.
				float progress = ((float) ScoreManager.Instance.LevelScore - (float) Main.Instance.PreviousProgressionLimit) / ((float) Main.Instance.CurrentProgressionLimit - (float) Main.Instance.PreviousProgressionLimit);
				
				fillRender.material.SetFloat("_CutoffX", progress);
				fillRender.material.SetColor("_Color", GameManifest.Instance.ProgressionData.LST_BackgroundColours[Main.Instance.ColourIndex]);
			}
		}
		else
		{
			// IsRacking stays true until the shown value reaches the target.
			racking = false;
		}
	}
}
