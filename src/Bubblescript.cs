/*
 * Drives one bubble through its life on an offset hex grid: placed or primed on a grid cell,
 * loaded into the launcher, fired as a physics ball, snapped to the nearest empty cell on contact,
 * then popped, dropped or hidden. A grid cell (xpos, ypos) maps to world space through the
 * Main.Instance.XPOS and YPOS tables, and neighbours are found by asking BubbleManager for the
 * bubble at an offset cell, with row parity choosing the diagonal column. LookForNeighbours fills
 * a six-entry NeighbourType table that match checks, attachment checks and bomb spreading all
 * read, so Refresh must run after the grid changes. SetType switches visibility, collider,
 * material and tag together. A type of None or Marked means the bubble is already being removed.
 * Update eases position and scale toward their targets each frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BubbleScript : MonoBehaviour {

	/// <summary>
	/// Units per second used by MoveTowards both for sliding a grid bubble to its cell and for
	/// growing scale toward targetSize.
	/// </summary>
	private const float SIZE_SPEED = 50.0f;

	private MaterialTexture matTex;
	private MaterialTexture flareTex;
	/// <summary>
	/// Current colour or state; None and Marked both count as being destroyed (see
	/// WillBeDestroyed).
	/// </summary>
	public BubbleType type;
	/// <summary>
	/// Bubble means sitting in the grid, Active means loaded in the launcher, Firing means in
	/// flight; Update and AtCollision branch on it.
	/// </summary>
	public BubbleState bubbleState;
	private bool readyForBall;
	public bool isAttachedToTop;
	public bool doneAttach;
	/// <summary>
	/// Grid cell. SetPosition(Vector3) sets both to -1 for a bubble placed by world position, and
	/// Update's grid easing skips negative rows.
	/// </summary>
	public int xpos, ypos;
	/// <summary>
	/// Re-entry guard for LookForNeighbours.
	/// </summary>
	public bool isSearchingForNeighbours;
	/// <summary>
	/// Six entries, indexed by casting 0-5 to NeighbourDirection; indices 0 and 4 are treated
	/// specially on the top rows.
	/// </summary>
	public NeighbourType[] neighbours;
	public bool moving;
	public bool dropping;
	public SphereCollider scoll;
	public bool isStationaryBubble;
	/// <summary>
	/// Counts neighbours already being destroyed during LookForNeighbours; more than five sets
	/// isorphan.
	/// </summary>
	private int emptyNeighbours;
	/// <summary>
	/// targetPosition is where MoveTo wants the bubble; actualPosition tracks where Update last put
	/// it, so easing stops once they are within 0.01.
	/// </summary>
	private Vector3 targetPosition, actualPosition;
	private GameObject lastBubble;
	private string ERROR_CODE = "...";
	public AudioClip pop;
	public AudioClip launch;
	/// <summary>
	/// Scale that Update moves localScale toward; SetType resets it to BUBBLE_SIZE wide with a flat
	/// 0.01 height.
	/// </summary>
	public Vector3 targetSize;
	public float popTime;
	public bool isorphan;
	public bool quiver;
	public PowerupType powerup;
	public GameObject flare;
	public GameItemAtlasScript flareFilter;
	public bool verbose = false;
	public GameObject popExplosion;
	/// <summary>
	/// Mirror of renderer.enabled, so Update only writes to the renderer when the row crosses
	/// GRID_VISIBLE.
	/// </summary>
	public bool renderer_enabled;
	public int meshPointer;
	/// <summary>
	/// While set, Update shrinks the bubble to zero at 25 units per second, whatever the game
	/// state.
	/// </summary>
	private bool shrink;

	// CACHED VARIABLES
	private Transform cachedTrans;
	////////////////////
	private bool activeHit = false;

	/// <summary>
	/// Caches components; the flare child starts hidden until SetSpeedy turns it on.
	/// </summary>
	private void Awake() {
		cachedTrans = transform;

		matTex = GetComponent<MaterialTexture>();
		flareTex = flare.GetComponent<MaterialTexture>();
		scoll = GetComponent<SphereCollider>();
		flare.renderer.enabled = false;
	}

	/// <summary>
	/// Places a grid bubble on a cell. A powerup overrides the colour: the type becomes Bomb, then
	/// SetPowerup may change it again (a Rainbow powerup ends as type Rainbow). Refresh then builds
	/// the neighbour table.
	/// </summary>
	public void Go(int x, int y, BubbleType t, PowerupType pt) {
		bubbleState = BubbleState.Bubble;
		isSearchingForNeighbours = false;

		SetPosition(x, y);
		if (pt != PowerupType.NONE) {
			SetType(BubbleType.Bomb);
			SetPowerup(pt);
		} else {
			SetType(t);
		}
		scoll.radius = Main.Instance.targetColliderSize;
		Refresh();
	}

	/// <summary>
	/// Assigns the cell without moving to it; the bubble is parked out of view until GoStart slides
	/// it in.
	/// </summary>
	public void Prime(int x, int y, BubbleType t) {
		bubbleState = BubbleState.Bubble;
		isSearchingForNeighbours = false;

		xpos = x; ypos = y;

		SetType(t);
		Refresh();

		// PRIME OUT OF THE MAP
		transform.position = new Vector3(0, 1000, 0);
		actualPosition = transform.position;
		scoll.radius = Main.Instance.targetColliderSize;
	}

	/// <summary>
	/// Starts the slide-in from the parked position of Prime.
	/// </summary>
	public void GoStart() {
		bubbleState = BubbleState.Bubble;
		SetPositionMove(xpos, ypos);
		scoll.radius = Main.Instance.targetColliderSize;
	}

	/// <summary>
	/// Turns this into the launcher ball; with grow the scale starts at zero and Update grows it to
	/// the targetSize set by SetType.
	/// </summary>
	public void GoActive(BubbleType t, bool grow) {
		bubbleState = BubbleState.Active;
		isSearchingForNeighbours = false;
		SetType(t);
		popTime = 0;
		if (grow) {
			transform.localScale = new Vector3(0f, 0f, 0f);
		}
	}

	/// <summary>
	/// target enabled (speed mode)
	/// </summary>
	public void SetSpeedy(bool sp) {
		// The flare gets a beam-dot texture matching the colour and is shown only when Main
		// reports an OK framerate; Bomb and other types without a case keep whatever flare texture
		// was last applied.
		if (sp)  {
			switch (type) {
			case BubbleType.Red:
				flareTex.ApplyMaterialChanges("beam_dot_red");
				break;
			case BubbleType.Blue:
				flareTex.ApplyMaterialChanges("beam_dot_blue");
				break;
			case BubbleType.Green:
				flareTex.ApplyMaterialChanges("beam_dot_green");
				break;
			case BubbleType.Purple:
				flareTex.ApplyMaterialChanges("beam_dot_purple");
				break;
			case BubbleType.Yellow:
				flareTex.ApplyMaterialChanges("beam_dot_yellow");
				break;
			case BubbleType.Rainbow:
				flareTex.ApplyMaterialChanges("beam_dot_rainbow");
				break;
			}
			if (Main.Instance.GetFPS() == Framerate.OK) {
				flare.renderer.enabled = true;
			} else {
				flare.renderer.enabled = false;
			}
		} else {
			flare.renderer.enabled = false;
		}
	}

	/// <summary>
	/// Only acts on the launcher ball. It moves it to a world position (off-grid), converts it into
	/// a powerup and recolours the aim reflection to match.
	/// </summary>
	public void GoPowerup(Vector3 pos, PowerupType t) {
		if (bubbleState == BubbleState.Active) {
			isSearchingForNeighbours = false;
			SetPosition(pos);
			SetType(BubbleType.Bomb);
			SetPowerup(t);

			// REDO REFLECTION COLOURS
			Main.Instance.dotReflection.ColourBubbles();
		}
	}

	/*
	 * Take fire - start moving
	 */
	public void Fire(Vector3 target) {
		// Firing a powerup ball spends one from the PowerupManager stock before launch.
		if (type == BubbleType.Rainbow) {
			PowerupManager.Instance.Add(PowerupType.Rainbow, -1);
		} else if (type == BubbleType.Bomb) {
			PowerupManager.Instance.Add(PowerupType.Bomb, -1);
		}
		bubbleState = BubbleState.Firing;
		Main.Instance.isActiveHit = false;
		Main.Instance.PlaySound(launch, 0.6f);
		// Physics now drives the flight; MoveTo later zeroes the velocity only while the body is
		// non-kinematic.
		rigidbody.isKinematic = false;
		// The vector points toward the target in x and z with a fixed -17 in y. Update rescales
		// its length to maxFireSpeed each frame, so only its direction matters here.
		Vector3 d = new Vector3(target.x - transform.position.x, -17, target.z - transform.position.z);
		rigidbody.velocity = d;
		scoll.radius = Main.Instance.targetColliderSize;
	}

	public void SetPositionMove( int x, int y) {
		xpos = x; ypos = y;
		// Rows past 5 start six rows earlier in z and MoveTo then eases them down, e.g. ypos 8
		// starts at YPOS[2] and slides to YPOS[8]; rows 0-5 start on their own row.
		transform.position = new Vector3( Main.Instance.XPOS[x, IsShiftedInX() ? 0 : 1], -20.0f, Main.Instance.YPOS[ypos>5 ? ypos-6 : ypos]);
		actualPosition = transform.position;
		MoveTo(x, y);
	}

	/// <summary>
	/// Set the bubble to a certain position
	/// </summary>
	public void SetPosition( int x, int y ) {
		// Teleports directly to the cell's world position.
		xpos = x; ypos = y;
		transform.position = GemPosition();
		actualPosition = transform.position;
		moving = false;
	}

	/// <summary>
	/// Records the new cell and sets the target that Update slides toward at SIZE_SPEED. Physics
	/// motion is stopped first, so a landed ball does not keep its flight velocity.
	/// </summary>
	public void MoveTo(int x, int y) {
		xpos = x; ypos = y;
		if (rigidbody != null && !rigidbody.isKinematic) {
			rigidbody.velocity = Vector3.zero;
		}
		targetPosition = GemPosition();
		moving = true;
	}

	/// <summary>
	/// Column x-position depends on row parity (IsShiftedInX), height is fixed at -20 for the grid
	/// plane, and z comes from the row table.
	/// </summary>
	public Vector3 GemPosition() {
		return new Vector3(Main.Instance.XPOS[xpos, IsShiftedInX() ? 0 : 1], -20.0f, Main.Instance.YPOS[ypos]);
	}

	/// <summary>
	/// Parity includes Main.Instance.newLines, e.g. ypos 3 with newLines 1 gives 4 % 2 == 0, so
	/// that row counts as shifted.
	/// </summary>
	public bool IsShiftedInX() {
		return ((ypos + Main.Instance.newLines) % 2 == 0);
	}
	
	/// <summary>
	/// Set the position of the bubble in world space
	/// </summary>
	public void SetPosition( Vector3 pos ) {
		UnityEngine.Debug.Log("SET POS 2");
		// -1 marks the bubble as off-grid; Update's grid easing requires ypos >= 0.
		xpos = -1;ypos = -1;
		transform.position = pos;
		actualPosition = transform.position;
		moving = false;
	}

	/// <summary>
	/// Gets the xy position
	/// </summary>
	public int[] GetPosition() {
		return new int[]{xpos, ypos};
	}

	/// <summary>
	/// Get a list of available direct spaces around the gem, i.e. not diagonals
	/// </summary>
	public List<GameObject> GetAvailableSpaces() {
		// Collects neighbour slots marked Empty, except directions 0 and 4, whose bubble object is
		// in grid state and on a visible row (ypos >= GRID_VISIBLE).
		List<GameObject> spaces = new List<GameObject>();
		for (int i = 0; i < neighbours.Length; i++) {
			NeighbourType n = neighbours[i];
			if (n == NeighbourType.Empty && i != 0 && i != 4) {
				BubbleScript nb = GetNeighbour( (NeighbourDirection)i );
				if (nb != null){ 
					if (nb.bubbleState == BubbleState.Bubble) {
						if (nb.ypos >= BubbleManager.GRID_VISIBLE) {
							spaces.Add( nb.gameObject );
						}
					}
				}
			}
		}
		return spaces;
	}

	/// <summary>
	/// Get all the neighbours
	/// </summary>
	public List<BubbleScript> GetNeighbours() {
		// Returns one entry per NeighbourDirection value, including nulls where GetNeighbour finds
		// nothing; callers such as TapDestroy skip those.
		List<BubbleScript> neighbours = new List<BubbleScript>();
		foreach (NeighbourDirection n in Enum.GetValues(typeof(NeighbourDirection))) {
			neighbours.Add( GetNeighbour(n) );
		}
		return neighbours;
	}

	/// <summary>
	/// Get specific neighbour
	/// </summary>
	public BubbleScript GetNeighbour(NeighbourDirection direction) {
		// Straight steps are fixed offsets, while the diagonal column depends on row parity: a
		// shifted row looks one column left, otherwise one right. For example, at (3,4) on a
		// shifted row, UpRight is (2,3). Any other direction value yields null.
		switch (direction) {
		case NeighbourDirection.Up:
			return BubbleManager.Instance.GetBubble(xpos, (ypos-1));
		case NeighbourDirection.Down:
			return BubbleManager.Instance.GetBubble(xpos, (ypos+1));
		case NeighbourDirection.Left:
			return BubbleManager.Instance.GetBubble((xpos-1), ypos);
		case NeighbourDirection.Right:
			return BubbleManager.Instance.GetBubble((xpos+1), ypos);
		case NeighbourDirection.UpRight:
			return BubbleManager.Instance.GetBubble(IsShiftedInX() ? (xpos-1) : (xpos+1), (ypos-1));
		case NeighbourDirection.DownRight:
			return BubbleManager.Instance.GetBubble(IsShiftedInX() ? (xpos-1) : (xpos+1), (ypos+1));
		}
		return null;
	}
	
	/// <summary>
	/// Looks for neighbours
	/// </summary>
	public void LookForNeighbours() {
		// Rebuilds the table from scratch. A neighbour of the same type counts as Matched and any
		// other type as Different; on the GRID_VISIBLE row, directions 0 and 4 are forced to
		// Different so they never form matches. Neighbours being destroyed only raise
		// emptyNeighbours, and isorphan turns true only when all six are. isAttachedToTop is reset
		// here so SetIsAttached and OrphanCheck can work it out again.
		if (!isSearchingForNeighbours) {
			isSearchingForNeighbours = true;
			neighbours = new NeighbourType[6];
			BubbleScript b = null;
			emptyNeighbours = 0;
			isorphan = false;
			isAttachedToTop = false;

			for (int i = 0; i < neighbours.Length; i++) {
				b = GetNeighbour( (NeighbourDirection)i );
				if (b != null) {
					// Null cells are not counted as empty, so absent neighbours never make a
					// bubble an orphan this way.
					if (!b.WillBeDestroyed()){
						if (b.GetBubbleType() == GetBubbleType()) {
							// SPECIAL CASES FOR TOP ROW, HORIZONTAL DONT COUNT
							if (ypos == BubbleManager.GRID_VISIBLE) {
								if (i == 0 || i == 4) {
									this.neighbours[i] = NeighbourType.Different;
								} else {
									this.neighbours[i] = NeighbourType.Matched;
								}
							} else {
								this.neighbours[i] = NeighbourType.Matched;
							}
						} else {
							this.neighbours[i] = NeighbourType.Different;
						}
					} else {
						emptyNeighbours++;
						if(emptyNeighbours > 5) {
							isorphan = true;
						}
					}
				}
			}
			isSearchingForNeighbours = false;
		}
	}

	/// <summary>
	/// Sets the is attached.
	/// </summary>
	public void SetIsAttached() {
		// Flood fill over connected bubbles. Returning early for bubbles that are already attached
		// ends recursion around loops, and type None stops it at gaps. Any non-Empty entry is
		// followed, Different colours included.
		if (isAttachedToTop || GetBubbleType() == BubbleType.None) {
			return;
		}
		isAttachedToTop = true;
		
		// SEARCH IS CONNECTED TO TOP
		for (int i = 0; i < this.neighbours.Length; i++) {
			NeighbourType n = neighbours[i];
			if (n != NeighbourType.Empty) {
				BubbleScript b = GetNeighbour( (NeighbourDirection)i );
				b.GetComponent<BubbleScript>().SetIsAttached();
			}
		}
	}

	public void SetQuiver(bool q) {
		quiver = q;
	}

	/// <summary>
	/// See if should attach
	/// </summary>
	public void OrphanCheck() {
		// Row 0 anchors to the top; any other bubble is attached if a non-Empty neighbour is
		// already attached. The result therefore depends on which neighbours were checked earlier.
		if (GetBubbleType() != BubbleType.None) {
			// SEARCH IS CONNECTED TO TOP
			if (ypos == 0) {
				isAttachedToTop = true;
			} else {
				for (int i = 0; i < this.neighbours.Length; i++) {
					NeighbourType t = this.neighbours[i];
					if (t != NeighbourType.Empty) {
						BubbleScript b = GetNeighbour( (NeighbourDirection)i ); 
						if (b != null && b.isAttachedToTop) { 
							isAttachedToTop = true;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Wishing to drop all the destroyed gems ( Marked State )
	/// </summary>
	public void CheckForKill() {
		// Drops a bubble that is live, unattached and not already dropping. When Main is not
		// isReadyGo, the first idle pooled DroppingBubble plays the fall with this bubble's look;
		// if all are busy, none does. The bubble itself is removed by Disappear, which still
		// scores but shows no pop.
		if (!WillBeDestroyed() && !isAttachedToTop && !dropping) {
			moving = false;
			// POOL OF DROPPING GEMS
			if (!Main.Instance.isReadyGo) {
				Main.Instance.ClearedIncrement(false);
				for (int i = 0; i < Main.Instance.DroppingBubbles.Length; i++) {
					if (!Main.Instance.DroppingBubbles[i].dropping) {
						Main.Instance.DroppingBubbles[i].Go(transform.position, GetAssetNameFromType(type, false));
						break;
					}
				}
			}
			Kill(KillType.Disappear);
		}
	}

	/// <summary>
	/// Removes the bubble two seconds after starting.
	/// </summary>
	private IEnumerator DropKill() {
		yield return new WaitForSeconds(2.0f);
		Kill(KillType.Disappear);
	}

	private IEnumerator PopDelay(KillType killt, string sc) {
		// Staggers pops into a ripple. Game-over and bomb pops wait 0.01s; others wait 0.05s per
		// gem already cleared this shot. Kill raises the count before starting this coroutine, so
		// the first gem waits 0.05s and the fourth 0.2s.
		yield return new WaitForSeconds(killt == KillType.PopGameOver || killt == KillType.PopBomb ? 0.01f : (Main.Instance.gemsClearedInShot * 0.05f));
		// A bomb material fires the shared bomb explosion at the bubble's position flattened to y
		// 0, instead of the normal pop effect.
		if (matTex.assetName.Contains("bomb")) {
			actualPosition.y = 0;
			Main.Instance.bombExplosion.GetComponent<BombExplosionScript>().Go(actualPosition);
			powerup = PowerupType.NONE;
		} else {
			// Game-over pops show no score text, and they play no sound, just like bomb pops.
			popExplosion.GetComponent<BubblePop>().Go(killt == KillType.PopGameOver ? string.Empty : sc, actualPosition, true, false);
			if (Main.Instance.sound && killt != KillType.PopGameOver && killt != KillType.PopBomb) {
				Main.Instance.PlaySound(pop, 0.6f);
			}
		}
		// Only now does the bubble become None, so during the delay it stays Marked: it counts as
		// destroyed but is still shown.
		SetType(BubbleType.None);
	}

	/// <summary>
	/// Kill the specified kt.
	/// </summary>
	public void Kill(KillType kt) {
		// Only bubbles on visible rows that are not already being destroyed can be killed. Marking
		// first stops neighbour cascades from re-entering. Scoring applies to grid bubbles only:
		// Drop gives a flat 200 and other kinds give bubblescore, each times combo+1, e.g.
		// bubblescore 10 with combo 2 gives 30.
		if (!WillBeDestroyed() && ypos >= BubbleManager.GRID_VISIBLE) {
			SetType(BubbleType.Marked);
			if (bubbleState == BubbleState.Bubble) {
				string scoreCount = string.Empty;
				if (kt != KillType.PopGameOver) {
					Main.Instance.totalGemsClearedInLevel++;
					Main.Instance.ClearedIncrement(true);
					Main.Instance.IncrementScore((kt == KillType.Drop ? 200 : Main.Instance.bubblescore) * (Main.Instance.combo + 1));
					scoreCount = string.Empty + (Main.Instance.bubblescore * (Main.Instance.combo + 1)).ToString();
				}
				// Pop-style kills go through the delayed PopDelay, while Disappear hides the
				// bubble at once. Drop keeps it Marked, turns off collision and asks each
				// neighbour whether it is now unattached, so the fall cascades.
				if (kt == KillType.Pop || kt == KillType.Disappear || kt == KillType.PopGameOver || kt == KillType.PopBomb) {
					if (kt != KillType.Disappear) {
						Main.Instance.gemsClearedInShot++;
						StartCoroutine(PopDelay(kt, scoreCount));
					} else {
						SetType(BubbleType.None);
					} 
				} else if (kt == KillType.Drop) {
					dropping = true;
					collider.isTrigger = true;
					collider.enabled = false;
					Main.Instance.ClearedIncrement(false);
					// Cause all clear effect
					for (int i = 0; i < neighbours.Length; i++) {
						NeighbourType n = neighbours[i];
						if (n != NeighbourType.Empty) {
							BubbleScript bs = GetNeighbour( (NeighbourDirection)i );
							if (bs != null) {
								bs.CheckForKill();
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Re-applies the current type with or without the frozen (_f) material.
	/// </summary>
	public void SetFreeze(bool fr) {
		SetType(type, fr);
	}

	/// <summary>
	/// Hide this  bubble (for markers)
	/// </summary>
	public void ActiveHide() {
		// Parks the bubble far off-screen and clears the flare and the powerup material.
		name = "Hidden";
		transform.position = new Vector3(500, 500, 500);
		SetSpeedy(false);
		SetPowerup(PowerupType.NONE);
	}

	/// <summary>
	/// Position of the bubble changes from where it sits in the geometry to where it should be
	/// in the game - smoothly mutated
	/// </summary>
	private void Update() {
		// Runs during play or while the tutorial is not completed. Launcher and in-flight balls
		// keep a fixed speed and grow to size. Grid bubbles ease to their cell and toggle
		// visibility by row. Stationary tutorial bubbles only scale. The shrink step runs in every
		// state.
		if (Main.Instance.state == AppState.Game || !Main.Instance.TutorialCompleted) {
			if (!isStationaryBubble) {
				if (bubbleState != BubbleState.Bubble) {
					if (bubbleState == BubbleState.Firing) {
						// Keeps the fired ball at a constant speed after bounces; a zero velocity
						// is left alone, since it cannot be normalised.
						if (rigidbody.velocity.magnitude > 0 && rigidbody.velocity.magnitude != Main.Instance.maxFireSpeed) {
							rigidbody.velocity = rigidbody.velocity.normalized *  Main.Instance.maxFireSpeed;
						}
					}
					if (transform.localScale != targetSize) {
						transform.localScale = Vector3.MoveTowards(transform.localScale, targetSize, Time.deltaTime * SIZE_SPEED);
					}
				} else {
					// ACTUAL POSITION CHANGE THOUGH
					// The player will see the bubble move from where it is defined by the collect on the surface
					// until its real position, provided that the bubble is actually somewhere worth showing (y >= 0);
					if( ypos >= 0 ) { 
						if((actualPosition-targetPosition).magnitude > 0.01f) {
							if (!Main.Instance.TutorialCompleted) {
								// During the tutorial the height is kept, so only x and z ease.
								targetPosition.y = transform.position.y;
							}
							transform.position = Vector3.MoveTowards(transform.position, targetPosition, Time.deltaTime * SIZE_SPEED);
							actualPosition = transform.position;
						}
						// If the neighbour table was never built, it is rebuilt here; Refresh acts
						// because this branch is already in Bubble state.
						if (neighbours == null || neighbours.Length < 5) {
							Refresh(); // FAILSAFE
						}
						// Rows above GRID_VISIBLE are hidden, and None types stay hidden; the
						// cached flag limits renderer writes to actual changes.
						if (ypos >= BubbleManager.GRID_VISIBLE && renderer_enabled == false && type != BubbleType.None) {
							renderer.enabled = true;
							renderer_enabled = true;
						} else if (ypos < BubbleManager.GRID_VISIBLE && renderer_enabled == true) {
							renderer.enabled = false;
							renderer_enabled = false;
						}
					}
				}
			} else {
				if (transform.localScale != targetSize) {
					transform.localScale = Vector3.MoveTowards(transform.localScale, targetSize, Time.deltaTime * SIZE_SPEED);
				}
			}
		}

		if (shrink) {
			if (transform.localScale != Vector3.zero) {
				transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.zero, Time.deltaTime * 25f);
			}
		}
	}

	public void Shrink(bool state) {
		shrink = state;
	}

	/*
	 * Tutorial ball bubble version
	 */
	public void StationaryBall() {
		// Stationary bubbles skip grid easing, and SetType never tags them AttachedBubble.
		isStationaryBubble = true;
	}

	/*
	 * Looks for neighbours on STATIONARY bubbles only
	 */
	public void Refresh() {
		// Bubble is the grid state, so launcher and in-flight balls are skipped.
		if (bubbleState == BubbleState.Bubble) {
			LookForNeighbours();
		}
	}

	/*
	 * Returns true if top
	 */
	public bool AttachedToTop() {
		return isAttachedToTop;
	}

	/*
	 * Gets the bubble type
	 */
	public BubbleType GetBubbleType() {
		return type;
	}

	/*
	 * Powerup info
	 */
	public void SetPowerup(PowerupType t) {
		// Forces the type for Bomb and Rainbow without calling SetType, so renderer, collider, tag
		// and targetSize stay as the last SetType left them. The material always comes from the
		// powerup name, NONE included.
		powerup = t;
		if (t == PowerupType.Bomb) {
			type = BubbleType.Bomb;
		} else if (t == PowerupType.Rainbow) {
			type = BubbleType.Rainbow;
		}
		matTex.ApplyMaterialChanges(Conversion.GetPowerupNameFromType(t));
	}

	/*
	 * Changes the bubble type to another colour or kill
	 */
	public void SetType(BubbleType t, bool ice = false) {
		// Every call resets targetSize. None and Inactive hide the bubble, disable collision and
		// untag it. Bomb and the colours show it, let it collide and tag it AttachedBubble unless
		// it is stationary. Marked matches no case, so it keeps its look and collider, which is
		// why a marked bubble stays visible until PopDelay ends. Bomb ignores ice.
		type = t;
		targetSize = new Vector3(BubbleManager.BUBBLE_SIZE, 0.01f, BubbleManager.BUBBLE_SIZE);
		switch (type) {
		case BubbleType.Inactive:
		case BubbleType.None:
			this.renderer.enabled = false;
			collider.enabled = false;
			tag = "Untagged";
			break;
		case BubbleType.Bomb:
			this.renderer.enabled = true;
			collider.enabled = true;
			matTex.ApplyMaterialChanges("powerup_bomb");
			if (!isStationaryBubble) {
				tag = "AttachedBubble";
			}
			break;
		case BubbleType.Blue:
			this.renderer.enabled = true;
			collider.enabled = true;
			matTex.ApplyMaterialChanges(GetAssetNameFromType(type, ice));
			if (!isStationaryBubble) {
				tag = "AttachedBubble";
			}
			break;
		case BubbleType.Green:
			this.renderer.enabled = true;
			collider.enabled = true;
			matTex.ApplyMaterialChanges(GetAssetNameFromType(type, ice));
			if (!isStationaryBubble) {
				tag = "AttachedBubble";
			}
			break;
		case BubbleType.Red:
			this.renderer.enabled = true;
			collider.enabled = true;
			matTex.ApplyMaterialChanges(GetAssetNameFromType(type, ice));
			if (!isStationaryBubble) {
				tag = "AttachedBubble";
			}
			break;
		case BubbleType.Yellow:
			this.renderer.enabled = true;
			collider.enabled = true;
			matTex.ApplyMaterialChanges(GetAssetNameFromType(type, ice));
			if (!isStationaryBubble) {
				tag = "AttachedBubble";
			}
			break;
		case BubbleType.Purple:
			this.renderer.enabled = true;
			collider.enabled = true;
			matTex.ApplyMaterialChanges(GetAssetNameFromType(type, ice));
			if (!isStationaryBubble) {
				tag = "AttachedBubble";
			}
			break;
		case BubbleType.Rainbow:
			this.renderer.enabled = true;
			collider.enabled = true;
			matTex.ApplyMaterialChanges(GetAssetNameFromType(type, ice));
			if (!isStationaryBubble) {
				tag = "AttachedBubble";
			}
			break;
		}
		// save performance - no updates to renderer pls
		renderer_enabled = this.renderer.enabled;
	}

	/*
	 * Set the material of the bubble from its type
	 */
	public static string GetAssetNameFromType(BubbleType type, bool ice) {
		// Colours map to bubble_<colour>, with _f added when frozen. Rainbow uses the Rainbow
		// powerup name plus _f when frozen. Types without a case return string.Empty.
		string response = string.Empty;
		switch (type) {
		case BubbleType.Blue:
			response = ice ? "bubble_blue_f": "bubble_blue";
			break;
		case BubbleType.Red:
			response = ice ? "bubble_red_f": "bubble_red";
			break;
		case BubbleType.Yellow:
			response = ice ? "bubble_yellow_f": "bubble_yellow";
			break;
		case BubbleType.Green:
			response = ice ? "bubble_green_f": "bubble_green";
			break;
		case BubbleType.Purple:
			response = ice ? "bubble_purple_f": "bubble_purple";
			break;
		case BubbleType.Rainbow:
			response = Conversion.GetPowerupNameFromType(PowerupType.Rainbow);
			if (ice) {
				response += "_f";
			}
			break;
		}
		return response;
	}

	/// <summary>
	/// Treated as a root tap, so the normal match-count rule applies.
	/// </summary>
	public void BumpAndDestroy(BubbleType ht, PowerupType pt) {
		TapDestroy(true, pt);
	}

	public bool IsOrpan() {
		return isorphan;
	}

	public void Nudge(Vector3 force) {
	}

	/// <summary>
	/// True if any cached entry is Matched; TapDestroy uses it to judge a single match.
	/// </summary>
	public bool HasNeighbours() {
		foreach (NeighbourType t in neighbours) {
			if (t == NeighbourType.Matched) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Plays the hit animation on this bubble and each non-Empty neighbour; on rows 0 and 1, only
	/// directions 0 and 4 are animated.
	/// </summary>
	private void NudgeNeighbours() {
		animation.Play("BubbleHit");
		for (int i = 0; i < neighbours.Length; i++) {
			NeighbourType t = neighbours[i];
			if (t != NeighbourType.Empty) {
				if ((ypos < 2 && (i == 0 || i == 4)) || ypos > 1) {
					BubbleScript b = GetNeighbour( (NeighbourDirection)i );
					b.animation.Play("BubbleHit");
                }
			}
		}
	}

	/// <summary>
	/// Destroy the matching neighbours
	/// </summary>
	private void CallNeighbours(PowerupType pt) {
		// Call neighbours in turn
		for (int i = 0; i < neighbours.Length; i++) {
			// Spreads a pop. Plain pops recurse through TapDestroy(false) into matched neighbours
			// that are not yet destroyed, which floods the colour group; Kill marks each bubble
			// before this runs, so the flood ends. With a bomb, every direction is visited,
			// matches or not, and passed to BombDestroyNeighbours with depth 0. Rows 0 and 1 only
			// spread along directions 0 and 4.
			NeighbourType t = neighbours[i];
			if (t == NeighbourType.Matched || pt == PowerupType.Bomb) {
				if ((ypos < 2 && (i == 0 || i == 4)) || ypos > 1) {
					BubbleScript b = GetNeighbour( (NeighbourDirection)i );
					if (b != null) {
						if (pt == PowerupType.Bomb) {
							b.BombDestroyNeighbours(pt, 0);
						} else if (!b.WillBeDestroyed()) {
							b.TapDestroy(false, pt);
						}
                    }
				}
			}
		}
	}

	/// <summary>
	/// Kills this bubble, then on rows past 2 kills each non-Empty neighbour. With andAgain &gt; 0,
	/// each neighbour spreads one ring further instead. Traced from TapDestroy with a bomb: the
	/// bomb pops, each neighbour runs this with depth 0, and their own neighbours die, so two rings
	/// are cleared.
	/// </summary>
	public void BombDestroyNeighbours(PowerupType pt, int andAgain) {
		if (pt == PowerupType.Bomb) {
			if (!WillBeDestroyed()) {
				Kill(KillType.PopBomb);
			}
			// Call neighbours in turn
			for (int i = 0; i < neighbours.Length; i++) {
				NeighbourType t = neighbours[i];
				if (t != NeighbourType.Empty && ypos > 2) {
					if (andAgain > 0) {
						GetNeighbour( (NeighbourDirection)i ).GetComponent<BubbleScript>().BombDestroyNeighbours(pt, (andAgain-1));
					} else {
						GetNeighbour( (NeighbourDirection)i ).GetComponent<BubbleScript>().Kill(KillType.PopBomb);
					}
				}
			}
		}
	}
	/// <summary>
	/// Tap this bubble
	/// </summary>
	public void TapDestroy(bool root, PowerupType pt) {
		// Counts matched neighbours, or every occupied neighbour for a bomb.
		int neighbourCount = 0;
		foreach (NeighbourType n in neighbours) {
			if ((pt != PowerupType.Bomb && n == NeighbourType.Matched) || (pt == PowerupType.Bomb && n != NeighbourType.Empty)) {
				neighbourCount++;
			}
		}
		if (GetBubbleType() != BubbleType.None) {
			// When player taps can kill if two or more neighbours
			bool ok = false;
			// A root tap proceeds with two or more matches, or with exactly one allowed match that
			// has Matched entries of its own. Cascade calls always proceed, and bombs proceed
			// regardless.
			if (root) {
				if (neighbourCount == 1) {
					for (int i = 0; i < neighbours.Length; i++) {
						NeighbourType t = neighbours[i];
						if ((ypos < 2 && (i == 0 || i == 4)) || ypos > 1) {
							if (t == NeighbourType.Matched) {
								BubbleScript bt = GetNeighbour( (NeighbourDirection)i );
								if (bt != null) {
									if (bt.HasNeighbours()) {
										ok = true;
									}
								}
							}
						}
					}
				} else if (neighbourCount >= 2) {
					ok = true;
				}
			} else {
				ok = true;
			}
			// Neighbours wobble even when the tap removes nothing.
			NudgeNeighbours();
			if (ok || pt == PowerupType.Bomb) {
				if (ypos >= BubbleManager.GRID_VISIBLE) {
					// KILL THIS BUBBLE
					Kill(KillType.Pop);
					CallNeighbours(pt);
				}
			} 
			// Rainbow pops every neighbour whatever its colour, spreads each through its own
			// matches, then pops itself; Kill ignores it if it is already marked.
			if (pt == PowerupType.Rainbow) {
				foreach (BubbleScript bs in GetNeighbours()) {
					if (bs == null) {
						continue;
					}
					bs.Kill(KillType.Pop);
					bs.CallNeighbours(PowerupType.NONE);
				}
				Kill(KillType.Pop);
			}
		}
	}

	/// <summary>
	/// Tapping a bubble swaps the launcher ball when one is ready.
	/// </summary>
	public void Tapped() {
		if (Main.Instance.ballReady) {
			Main.Instance.SwapActive();
		}
	}

	public bool isActive() {
		// Every type except None counts, Marked included.
		if (GetBubbleType() != BubbleType.None) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// The bubble has hit another bubble or the top
	/// </summary>
	public void HasHit(bool top) { 
		// Snaps the landed ball into the empty grid space nearest by straight-line distance,
		// passes that cell, its type and powerup to Main.BubbleHit, then destroys this ball
		// object. If BubbleManager reports no empty space, nothing is placed and an error code is
		// recorded.
		BubbleScript closest = null;
		float searchDist = float.MaxValue;
		// Make sure perfectly synched with current gems
		Refresh();
		List<BubbleScript> spaces = BubbleManager.Instance.GetEmptySpaces();
		foreach (BubbleScript b in spaces) {
			float distz = Vector3.Distance(cachedTrans.position, b.transform.position);
			if (distz < searchDist) {
				searchDist = distz;
				closest = b;
			}
		}
		if (closest != null) { 
			BubbleType t = GetBubbleType();
			int[] arr = closest.GetPosition();
			int x = arr[0];
			int y = arr[1];
			MoveTo(x, y);
			PowerupType powerup = PowerupType.NONE;
			if(t == BubbleType.Bomb) {
				powerup = PowerupType.Bomb;
			} else if (t == BubbleType.Rainbow) {
				powerup = PowerupType.Rainbow;
			}
			Main.Instance.BubbleHit(x, y, t, powerup); // MAIN LOOP
			if (powerup == PowerupType.Bomb) {
				// After a bomb lands, all bubbles refresh their neighbour tables, because the
				// blast changed the grid.
				Main.Instance.RefreshAllBubbles();
			}
		} else {
			ERROR_CODE = "ERROR CODE 2";
		}
		Destroy(gameObject);
	}

	/// <returns>The powerup.</returns>
	public PowerupType GetPowerup() {
		return powerup;
	}

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	private void OnTriggerEnter(Collider col) {
		// Triggers are ignored before the game starts, except in tutorial step A_2; physical
		// collisions have no such gate.
		if (!Main.Instance.gameStarted && Main.Instance.state != AppState.Tutorial_A_2) {
			return;
		}
		AtCollision(col.gameObject);
	}

	/// <summary>
	/// Raises the trigger collision event.
	/// </summary>
	private void OnCollisionEnter(Collision col) {
		AtCollision(col.gameObject);
	}

	private void AtCollision(GameObject col) {
		// Only an in-flight ball reacts. Its state becomes Bubble before HasHit, so a second
		// contact cannot snap it twice.
		if (dropping || bubbleState != BubbleState.Firing) {
			return;
		}
		// A wall mirrors the x velocity to bounce the ball and awards 10 points, with a popup at x
		// -20 for objects whose name starts with Left and x 20 otherwise.
		if (col.name.Contains("Wall")) {
			Main.Instance.PlaySound(Main.Instance.wallHit, 0.6f);
			rigidbody.velocity = new Vector3(-rigidbody.velocity.x, rigidbody.velocity.y, rigidbody.velocity.z );
			Vector3 exppos = new Vector3(col.name.StartsWith("Left") ? -20 : 20, transform.position.y, transform.position.z);
			exppos.y = 0;
			GameObject p = PrefabFactory.Instantiate(Main.Instance.explosionPrefab, exppos, transform.rotation);
			p.GetComponent<BubblePop>().Go("10", exppos, false, true);
			Main.Instance.IncrementScore(10);
		} else if (col.name.Equals("Top")) {
			bubbleState = BubbleState.Bubble;
			HasHit(true);
		} else {
			lastBubble = col.gameObject;
			// KICK OFF A CHECK TO SEE IF BALLS KEEP THEIR COLOUR (Stop ball repeats)
			if (bubbleState == BubbleState.Firing) {
				bubbleState = BubbleState.Bubble;
				HasHit(false);
			}
		}
	}

	/// <summary>
	/// Marked covers bubbles waiting for PopDelay; None covers cleared cells.
	/// </summary>
	public bool WillBeDestroyed() {
		return (GetBubbleType() == BubbleType.None || GetBubbleType() == BubbleType.Marked);
	}

	/// <summary>
	/// Turns collision off while the bubble re-snaps to its cell, then turns it back on 0.3s later.
	/// </summary>
	private IEnumerator Bosh() {
		collider.enabled = false;
		yield return new WaitForSeconds(0.05f);
		MoveTo(xpos, ypos);
		yield return new WaitForSeconds(0.3f);
		collider.enabled = true;
	}

	private IEnumerator shoot() {
		yield return 0;
	}
}
