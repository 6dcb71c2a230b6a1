/*
 * Holds the game board as a fixed 9-by-23 grid of bubble objects and answers lookups into it. The
 * grid is created once when the manager wakes. The singleton is reached through Instance, which
 * builds a host object under the manager parent when none exists. Awake keeps the first instance
 * and destroys any duplicate. Afterwards cells are neither created nor destroyed: an empty cell is
 * a bubble whose type is None.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BubbleManager : MonoBehaviour
{
	public const int GRID_VISIBLE = 6;

	public const int GRID_WIDTH = 9;

	public const int GRID_DEATH = 17;

	public const int GRID_HEIGHT = 23;

	public const int GRID_INITIAL = 12;

	public const int GRID_WARNING = 15;

	public const float BUBBLE_SIZE = 5f;

	public const float GRID_HORIZ = -21.2f;

	public const float BUBBLE_GAP_X = 0f;

	public const float BUBBLE_GAP_Y = -0.4f;

	/// <summary>
	/// Indexed [column, row] and filled in MyAwake, so every lookup depends on Awake having run
	/// first.
	/// </summary>
	private BubbleScript[,] BUBBLES;

	private static BubbleManager instance;

	public static BubbleManager Instance
	{
		get
		{
			if (BubbleManager.instance == null)
			{
				GameObject gameObject = new GameObject("BubbleManager");
				BubbleManager.instance = gameObject.AddComponent<BubbleManager>();
				gameObject.transform.parent = Main.Instance.managerParent.transform;
			}
			return BubbleManager.instance;
		}
	}

	private BubbleManager()
	{
	}

	private void Awake()
	{
		if (BubbleManager.instance != null && BubbleManager.instance != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		if (BubbleManager.instance == null)
		{
			BubbleManager.instance = base.GetComponent<BubbleManager>();
		}
		UnityEngine.Object.DontDestroyOnLoad(this);
		this.MyAwake();
	}

	public BubbleScript GetBubble(int x, int y)
	{
		BubbleScript item;
		// Coordinates out of range, including negatives, return null instead of throwing, so
		// callers can probe neighbours at the edges.
		if (x >= 0 && y >= 0 && x <= this.BUBBLES.GetUpperBound(0) && y <= this.BUBBLES.GetUpperBound(1))
		{
			item = this.BUBBLES[x, y];
		}
		else
		{
			item = null;
		}
		return item;
	}

	public List<BubbleScript> GetEmptySpaces()
	{
		List<BubbleScript> bubbleScripts = new List<BubbleScript>();
		for (int i = 0; i < this.BUBBLES.GetUpperBound(0) + 1; i++)
		{
			// Rows below GRID_VISIBLE (0 to 5) are skipped, so with 23 rows only rows 6 to 22 are
			// scanned.
			for (int j = GRID_VISIBLE; j < this.BUBBLES.GetUpperBound(1) + 1; j++)
			{
				BubbleScript item = this.BUBBLES[i, j];
				if (item != null && item.GetBubbleType() == BubbleType.None)
				{
					bubbleScripts.Add(item);
				}
			}
		}
		return bubbleScripts;
	}

	private void MyAwake()
	{
		this.BUBBLES = new BubbleScript[GRID_WIDTH, GRID_HEIGHT];
		for (int i = 0; i < GRID_WIDTH; i++)
		{
			for (int j = 0; j < GRID_HEIGHT; j++)
			{
				this.BUBBLES[i, j] = PrefabFactory.Instantiate(Main.Instance.bubblePrefab).GetComponent<BubbleScript>();
				this.BUBBLES[i, j].name = "Game Bubble";
				// Every cell starts with its collider off and is scaled to BUBBLE_SIZE on x and z.
				this.BUBBLES[i, j].collider.enabled = false;
				this.BUBBLES[i, j].transform.localScale = new Vector3(BUBBLE_SIZE, 1f, BUBBLE_SIZE);
				this.BUBBLES[i, j].transform.parent = Main.Instance.bubbleParent.transform;
			}
		}
	}

	public void SetBubble(int x, int y, BubbleScript bubble)
	{
		// The new value is stored only when the slot already holds an object; a null slot stays
		// null.
		if (this.BUBBLES[x, y] != null)
		{
			this.BUBBLES[x, y] = bubble;
		}
	}
}
