/*
 * Blinks a fish's eye overlay by toggling this renderer in a fixed 2.45-second sequence. Update
 * asks for a blink on about one frame in five (Random.Range(0,10) below 2), and isBlinking drops
 * requests while a blink runs.
 */
using UnityEngine;
using System.Collections;

public class FishEyes : MonoBehaviour {
	
	private bool isBlinking = false;
	
	void Start () {
		ForceBlink();
	}

    /// <summary>
    /// Disabling the object stops its coroutines and can leave isBlinking true, so enabling resets
    /// it and starts a fresh blink.
    /// </summary>
    void OnEnable()
    {
        ForceBlink();
    }

    private void ForceBlink()
    {
        renderer.enabled = false;
        isBlinking = false;
        Blink();
    }
	
    public void Blink()
    {
        if (!isBlinking) {
            StartCoroutine(BlinkFishy());
        }
    }
	
	void Update ()
	{
		if (Random.Range(0,10) < 2) {
			Blink();
		}
	}

    IEnumerator BlinkFishy()
    {
        isBlinking = true;
        yield return new WaitForSeconds(0.5f);
        renderer.enabled = true;
        yield return new WaitForSeconds(0.1f);
        renderer.enabled = false;
        yield return new WaitForSeconds(1f);
        renderer.enabled = true;
        yield return new WaitForSeconds(0.12f);
        renderer.enabled = false;
        yield return new WaitForSeconds(0.1f);
        renderer.enabled = true;
        yield return new WaitForSeconds(0.13f);
        renderer.enabled = false;
        yield return new WaitForSeconds(0.5f);
        isBlinking = false;
    }
}
