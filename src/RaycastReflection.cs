/*
 * Draws the aiming guide while the pointer is held in the play area. It shows pooled dots along
 * the fire arrow's angle, a marker where the line meets a side wall, and a few dots after that
 * bounce. Awake builds the pools under GO_DotParent. Update rebuilds the layout every frame and
 * hides the whole guide by deactivating that parent when aiming isn't allowed. Dots stop at a
 * wall's inner face and are hidden once they near the bubble the ray hits. Update also writes
 * Main.Instance.pointAtWall.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(LineRenderer))]
public class RaycastReflection : MonoBehaviour 
{
	/// <summary>
	/// The current aim ray and the last raycast result are shared by the direct pass and the bounce
	/// pass, and both are rebuilt every frame.
	/// </summary>
	private Ray ray;
	private RaycastHit hit;

	private Vector3 inDirection;


	public LineRenderer lineRenderer;
	
    public GameObject GO_DotParent;

    /// <summary>
    /// The next pool slot to write. After Update it equals the number of slots used this frame.
    /// </summary>
    public int dotIndex;

	public GameObject dotPrefab;
	public GameObject reflectionPrefab;

    public int amountOfDots; // The maximum amount of dots.
    /// <summary>
    /// The world distance between consecutive dots along the ray.
    /// </summary>
    public float distanceBetweenDots;
	
	public Vector3 wallContactPoint;

	private int remainingDots;

    /// <summary>
    /// The number of bounces drawn. It must not exceed the markers created in Awake, because the
    /// bounce loop indexes reflectionDots with it.
    /// </summary>
    private int nReflections = 1;
	
	/// <summary>
	/// Once set, it stays set for the rest of that frame, through the bounce as well, so every
	/// later dot stays hidden.
	/// </summary>
	private bool hitBubble;
	
	/// <summary>
	/// A fixed pool of 60. amountOfDots must never exceed it, because the loops index dots up to
	/// amountOfDots.
	/// </summary>
	private GameObject[] dots;
	private List<GameObject> reflectionDots;

	private MaterialTexture[] matTex;

    /// <summary>
    /// Records the direction of the last FadeActive call: true while fading out.
    /// </summary>
    public bool faded;

    /// <summary>
    /// The last bubble a guide ray touched. It carries over to later frames when no ray hits a
    /// bubble.
    /// </summary>
    public Vector3 locationOfHitBubble;

	/// <summary>
	/// Builds the bounce markers first, then the 60 dots, and caches each dot's MaterialTexture so
	/// ColourBubbles doesn't have to look it up again.
	/// </summary>
	void Awake()
	{
		reflectionDots = new List<GameObject>();

		for (int i = 0; i < nReflections; i++)
		{
			GameObject g = PrefabFactory.Instantiate(reflectionPrefab);
			g.transform.parent = GO_DotParent.transform;
			reflectionDots.Add(g);
		}
		
		dots = new GameObject[60];
        matTex = new MaterialTexture[60];

		for (int i = 0; i < dots.Length; i++)
		{
			dots[i] = PrefabFactory.Instantiate(dotPrefab);
            matTex[i] = dots[i].GetComponent<MaterialTexture>();
			dots[i].transform.parent = GO_DotParent.transform;
		}
	}

	/// <summary>
	/// Restores amountOfDots to the pool size and hides every dot and marker until Update lays them
	/// out again.
	/// </summary>
	public void Reset()
	{
		amountOfDots = 60;

		for (int i = 0; i < 60; i++)
		{
			dots[i].renderer.enabled = false;
		}

		foreach (GameObject g in reflectionDots)
		{
			g.SetActive(false);
		}
	}

    /// <summary>
    /// Picks a dot texture that matches the active bubble. Bomb, and any type not listed, falls
    /// back to red.
    /// </summary>
    public void ColourBubbles()
    {
        string assetName = "beam_dot_red";

        switch (Main.Instance.ActiveBubble.GetBubbleType())
        {
            case BubbleType.Green:
                assetName = "beam_dot_green";
                break;
            case BubbleType.Blue:
                assetName = "beam_dot_blue";
                break;
            case BubbleType.Yellow:
                assetName = "beam_dot_yellow";
                break;
            case BubbleType.Purple:
                assetName = "beam_dot_purple";
                break;
            case BubbleType.Rainbow:
                assetName = "beam_dot_rainbow";
                break;
            case BubbleType.Bomb:
                assetName = "beam_dot_red";
                break;
        }

        foreach (MaterialTexture m in matTex)
        {
            m.assetName = assetName;
            m.ApplyMaterialChanges();
        }
    }

    /// <summary>
    /// Returns every dot to opaque white, undoing any fade.
    /// </summary>
    public void ResetAlpha()
    {
        foreach (GameObject g in dots)
        {
            g.renderer.material.color = new Color(1, 1, 1, 1);
        }
    }

    /// <summary>
    /// Each call moves alpha by 4 per second of frame time. At 60 fps that is about 0.067 per
    /// frame, so a full fade takes about 15 frames. The check runs before the step, so alpha can
    /// overshoot 0 or 1 by one step. The colour is always reset to white.
    /// </summary>
    private void FadeActive(bool fade)
    {
        foreach(GameObject g in dots)
        {
            if (fade)
            {
                faded = true;
                if (g.renderer.material.color.a > 0)
                {
                    g.renderer.material.color = new Color(1, 1, 1, g.renderer.material.color.a - Time.deltaTime * 4);
                }
            }
            else
            {
                faded = false;
                if (g.renderer.material.color.a < 1)
                {
                    g.renderer.material.color = new Color(1, 1, 1, g.renderer.material.color.a + Time.deltaTime * 4);
                }
            }
        }
    }

    /// <summary>
    /// GO_DotParent is toggled only when its state actually changes.
    /// </summary>
    public void SetDotActive(bool active)
    {
        if (GetDotActive() != active)
        {
            GO_DotParent.SetActive(active);
        }
    }

    public bool GetDotActive()
    {
        return GO_DotParent.activeInHierarchy;
    }

	void Update()
	{
        // Releasing the button hides the guide. If the later checks also pass, the same frame's
        // layout turns it back on.
        if (Input.GetMouseButtonUp(0))
        {
            SetDotActive(false);
        }

		// The guide is drawn only when the game isn't over, the state is Game or Tutorial_A_2, no
		// ball is firing, the ready-go sequence isn't running, and the pointer sits above the
		// primed bubble but below the top tenth of the screen. With a 1920-pixel screen, that
		// upper cut-off is at y 1728.
		if (!Main.Instance.gameover)
        {
			if (Main.Instance.state == AppState.Game || Main.Instance.state == AppState.Tutorial_A_2)
	        {
	            if (!Main.Instance.ballFiring && !Main.Instance.isReadyGo)
				{
                    // Ignore the booster click.
                    if (Input.mousePosition.y > Main.Instance.camera.WorldToScreenPoint(Main.Instance.primedParent.transform.position).y)
                    {
                        // Ignore the top bar and the click gap, so the player can click through it.
                        if (Input.mousePosition.y < Screen.height - (Screen.height / 10.0f))
                        {
                            if (Input.GetMouseButton(0))
                            {
                                // A press on the object named "Swap" returns at once and leaves
                                // the guide as it was last frame.
                                Ray cameraRay = Main.Instance.camera.ScreenPointToRay(Input.mousePosition);
                                RaycastHit bubbleHit = new RaycastHit();

                                if (Physics.Raycast(cameraRay, out bubbleHit, 1000.0f))
                                {
                                    if (bubbleHit.collider.gameObject.name == "Swap")
                                    {
                                        return;
                                    }
                                }

                                SetDotActive(true);

                                // Zero means not set yet. The first wall or hit point found this
                                // frame replaces it.
                                Main.Instance.pointAtWall=Vector3.zero;

                                dotIndex = 0;
                                remainingDots = amountOfDots - 1;

                                // Raises a value below 1 to 1 and leaves larger values unchanged.
                                nReflections = Mathf.Clamp(nReflections, 1, nReflections);

                                // The guide turns only around y and copies the fire arrow's local
                                // yaw, so the ray starts at this object and points where the ball
                                // will go.
                                transform.localEulerAngles = new Vector3(0, Main.Instance.fireArrow.transform.localEulerAngles.y, 0);

                                ray = new Ray(transform.position, transform.forward);

                                bool didTutorialFadeout = false;
                                // This first 100-unit ray only records which bubble the straight
                                // aim touches. In the tutorial it also checks whether that bubble
                                // is one of the focus bubbles.
                                if (Physics.Raycast(ray, out hit, 100))
                                {
                                    Debug.DrawRay(ray.origin, ray.direction);
                                    if (hit.collider.name.Contains("Bubble"))
                                    {
                                        locationOfHitBubble = hit.collider.transform.position;
                                        if (!Main.Instance.TutorialCompleted)
                                        {
                                            foreach (Transform t in Main.Instance.TutorialPanel.FocusBubbles)
                                            {
                                                if (locationOfHitBubble == t.position)
                                                {
                                                    didTutorialFadeout = true;
                                                }
                                            }
                                        }
                                    }
                                }

                                // In this tutorial step, aiming anywhere except a focus bubble
                                // fades the dots out and skips the layout for this frame.
                                if (Main.Instance.state == AppState.Tutorial_A_2)
                                {
                                    if (!didTutorialFadeout)
                                    {
                                        FadeActive(true);
                                        return;
                                    }
                                    else
                                    {
                                        FadeActive(false);
                                    }
                                }

                                bool fitsInArea = false;
                                hitBubble = false;
                                int directCount = 0;
                                while (!fitsInArea && dotIndex < amountOfDots)
                                {
                                    // The first dot sits one spacing ahead of the origin. Each dot
                                    // is flattened to the dot parent's height so the row lies on
                                    // one plane.
                                    Vector3 newDotLocation = ray.GetPoint(distanceBetweenDots * (directCount + 1));
                                    newDotLocation.y = GO_DotParent.transform.position.y;

                                    // A dot must lie between the walls' inner faces. A left wall
                                    // at x -10 that is 2 wide allows x from -9 upward.
                                    if (newDotLocation.x >= Main.Instance.leftWall.transform.position.x + (Main.Instance.leftWall.collider.bounds.size.x / 2.0f))
                                    {
                                        if (newDotLocation.x <= Main.Instance.rightWall.transform.position.x - (Main.Instance.rightWall.collider.bounds.size.x / 2.0f))
                                        {
                                            Vector3 dotDifference = new Vector3(Mathf.Abs(locationOfHitBubble.x - newDotLocation.x), Mathf.Abs(locationOfHitBubble.y - newDotLocation.y), Mathf.Abs(locationOfHitBubble.z - newDotLocation.z));

                                            // A dot within 3.5 on both x and z of the hit bubble
                                            // latches hitBubble. From then on the row continues to
                                            // the wall, but its dots are hidden.
                                            if (dotDifference.x < 3.5f && dotDifference.z < 3.5f)
                                            {
                                                hitBubble = true;
                                            }

                                            if (!hitBubble)
                                            {
                                                // Slot 0 is always hidden, leaving a gap next to the
                                                // launcher.
                                                if (dotIndex > 0)
                                                {
                                                    dots[dotIndex].renderer.enabled = true;
                                                }
                                                else
                                                {
                                                    dots[dotIndex].renderer.enabled = false;
                                                }

                                                // Even slots are 1.0 wide and odd slots 1.5 wide,
                                                // which gives the row an alternating size pattern.
                                                dots[dotIndex].transform.localScale = new Vector3((dotIndex % 2 == 0)? 1.0f: 1.5f, 0.1f, (dotIndex % 2 == 0)? 1.0f: 1.5f);

                                                // pointAtWall takes the first raycast's hit point,
                                                // which can be a bubble rather than a wall.
                                                if (Main.Instance.pointAtWall == Vector3.zero)
                                                {
                                                    Main.Instance.pointAtWall = hit.point;
                                                }
                                            }
                                            else
                                            {
                                                dots[dotIndex].renderer.enabled = false;
                                            }
                                            dots[dotIndex].transform.position = newDotLocation;
                                            // A bounced aim may have deactivated this dot.
                                            dots[dotIndex].SetActive(true);

                                            remainingDots--;
                                            dotIndex++;
                                            directCount++;

                                            continue;
                                        }
                                    }

                                    // The direct pass ends at the first dot outside the walls, or
                                    // when all amountOfDots slots are used.
                                    fitsInArea = true;
                                }

                                // Each bounce needs a hit whose collider name contains "Wall"
                                // within 500 units. A miss hides that bounce's marker.
                                for (int i = 0; i < nReflections; i++)
                                {                
                                    if (Physics.Raycast(ray.origin, ray.direction, out hit, 500f) && hit.collider.name.Contains("Wall"))
                                    {
                                        if (i == 0)
                                        {
                                            // If the first wall hit's z is below the shine
                                            // object's z, the guide is hidden for this frame.
                                            if (hit.point.z < Main.Instance.shine.transform.position.z)
                                            {
                                                SetDotActive(false);
                                                return;
                                            }
                                        }

                                        // The marker is pulled back along the ray by half its
                                        // width so it sits against the wall. With a 12-unit hit
                                        // distance and width 1 it lands at 11.5.
                                        Vector3 reflectPosition = ray.GetPoint(Vector3.Distance(ray.origin, hit.point) - (reflectionDots[i].transform.localScale.x/2.0f));

                                        reflectionDots[i].transform.position = reflectPosition;
                                        reflectionDots[i].transform.rotation = Quaternion.identity;
                                        // Reset and the checks below hide the marker; each bounce
                                        // shows it again.
                                        reflectionDots[i].SetActive(true);
                                        reflectionDots[i].renderer.enabled = true;

                                        if (Main.Instance.pointAtWall == Vector3.zero)
                                        {
                                            Main.Instance.pointAtWall = hit.point;
                                        }

                                        // Only x is mirrored, so the bounce treats each wall as a
                                        // plane facing along x.
                                        inDirection = new Vector3(-ray.direction.x, ray.direction.y, ray.direction.z);
                                        ray = new Ray(reflectPosition, inDirection);

                                        // The bubble lookup is repeated along the bounced ray so
                                        // that post-bounce dots can stop at the bubble they near.
                                        if (Physics.Raycast(ray, out hit, 100))
                                        {
                                            if (hit.collider.name.Contains("Bubble"))
                                            {
                                                locationOfHitBubble = hit.collider.transform.position;
                                            }
                                        }
                                        Debug.DrawRay(ray.origin, ray.direction * 100, Color.cyan);

                                        fitsInArea = false;            
                                        int reflectedCount = 0;

                                        // After a bounce at most 5 more dot slots are used, within
                                        // the pool, and the first one is hidden to leave a gap at
                                        // the wall.
                                        int extraDots = 5;
                                        // With dotIndex 23 the bounce may use slots up to 27
                                        // (remainder 28). With dotIndex 58 it stops at the pool
                                        // end, 60.
                                        int remainder = Mathf.Min(dotIndex + extraDots, amountOfDots);

                                        while (!fitsInArea && dotIndex < remainder)
                                        {
                                            // Post-bounce dots start at the bounce point itself
                                            // (reflectedCount 0) and aren't flattened to the
                                            // parent's height.
                                            Vector3 newDotLocation = ray.GetPoint(distanceBetweenDots * reflectedCount);

                                            if (newDotLocation.x >= Main.Instance.leftWall.transform.position.x + (Main.Instance.leftWall.collider.bounds.size.x / 2.0f))
                                            {
                                                if (newDotLocation.x <= Main.Instance.rightWall.transform.position.x - (Main.Instance.rightWall.collider.bounds.size.x / 2.0f))
                                                {
                                                    Vector3 dotDifference = new Vector3(Mathf.Abs(locationOfHitBubble.x - newDotLocation.x), Mathf.Abs(locationOfHitBubble.y - newDotLocation.y), Mathf.Abs(locationOfHitBubble.z - newDotLocation.z));

                                                    if (dotDifference.x < 3.5f && dotDifference.z < 3.5f)
                                                    {
                                                        hitBubble = true;
                                                    }

                                                    // The first post-bounce step hides the last direct
                                                    // dot and the current slot, leaving a two-dot gap at
                                                    // the wall.
                                                    if (reflectedCount == 0)
                                                    {
                                                        dots[dotIndex - 1].renderer.enabled = false;
                                                        dots[dotIndex].renderer.enabled = false;
                                                    }
                                                    else
                                                    {
                                                        // Any dot after a latched hitBubble is hidden, even
                                                        // if the latch was set before the bounce.
                                                        dots[dotIndex].renderer.enabled = !hitBubble;
                                                        dots[dotIndex].transform.position = newDotLocation;

                                                        dots[dotIndex].transform.localScale = new Vector3((dotIndex % 2 == 0) ? 1.0f : 1.5f, 0.1f, (dotIndex % 2 == 0) ? 1.0f : 1.5f);
                                                    }


                                                        dotIndex++;
                                                        reflectedCount++;
                                                    continue;
                                                }
                                            }

                                            fitsInArea = true;
                                        }
                                            
                                        // Slots from remainder onward are deactivated. This is why
                                        // the direct pass reactivates each dot it places.
                                        for (int i2 = 0; i2 < amountOfDots; i2++)
                                        {
                                            dots[i2].SetActive((i2 < remainder));
                                        }

                                        // If not even the bounce point fit between the walls, no
                                        // post-bounce dot was placed and the marker is hidden.
                                        if (reflectedCount == 0)
                                        {
                                            reflectionDots[i].renderer.enabled = false;
                                        }
                                    }
                                    else
                                    {
                                        reflectionDots[i].renderer.enabled = false;
                                    }
                                }
                            }
                            // Inside the allowed pointer band this return skips the hide below,
                            // even while the button isn't held. In that case only the release
                            // check at the top hides the guide.
                            return;
                        }
                    }
				}
	        }
        }

        // Every frame that fails a gate above ends here and hides the guide.
        SetDotActive(false);
	}
}
