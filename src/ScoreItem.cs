/*
 * Read-only record of one leaderboard entry: id, name, score already as text, picture and the
 * isPlaying flag, all set once in the constructor.
 */
using UnityEngine;

public class ScoreItem
{
	public readonly string id;
	public readonly string fbname;
	public readonly string score;
	public readonly Texture2D pic;
	public readonly bool isPlaying;
	
	public ScoreItem(string id, string fbname, string score, Texture2D pic, bool isPlaying)
	{
		this.id = id;
		this.fbname = fbname;
		this.score = score;
		this.pic = pic;
		this.isPlaying = isPlaying;
	}
}
