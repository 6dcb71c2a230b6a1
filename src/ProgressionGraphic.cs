/*
 * Shows the "Zone N Cleared" banner each time the object is enabled. It plays every child
 * animation's default clip and waits for the scale-in clip plus half a second. It then plays each
 * animation's clip whose name contains "Dismiss", waits the scale-in length again, and deactivates
 * itself so the next enable replays it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProgressionGraphic : MonoBehaviour
{
    public List<TextMesh> LST_Zone;
	public AnimationClip AN_ScaleInClip;
    private Transform cachedTrans;
    private List<Animation> anims;

    void Awake()
    {
        cachedTrans = transform;
        anims = new List<Animation>();

        // Collected once in Awake, including any Animation on this object, so animations added
        // later are not played.
        foreach (Animation anim in this.GetComponentsInChildren<Animation>())
        {
            anims.Add(anim);
        }
    }

    void OnEnable()
    {
		StartCoroutine(AnimsCR());
    }

	/// <summary>
	/// ASSUMPTION: All animations are long enough to encompass the length of this.AN_ScaleInClip
	/// </summary>
	private IEnumerator AnimsCR()
	{
		Main.Instance.PlaySound(Main.Instance.levelCompleteNoise, 0.6f);

		foreach(TextMesh tm in this.LST_Zone)
		{
            tm.text = "Zone " + Main.Instance.Progressions + " Cleared";
		}

        cachedTrans.position = new Vector3(0.0f, 5.0f, Main.Instance.MidGamePoint);

        foreach (Animation anim in anims)
        {
            anim.Play();
        }

		yield return new WaitForSeconds(this.AN_ScaleInClip.length + 0.5f);

        foreach( Animation anim in anims )
        {
            string clipName = string.Empty;
            foreach( AnimationState animState in anim )
            {
                // If several states contain "Dismiss", the last one enumerated wins; animations
                // without one are left as they are.
                if (animState.name.Contains("Dismiss"))
                {
                    clipName = animState.name;
                }
            }

            if (!string.IsNullOrEmpty(clipName))
            {
                anim.Play(clipName);
            }
        }

		yield return new WaitForSeconds(this.AN_ScaleInClip.length);

        gameObject.SetActive(false);
	}
}
