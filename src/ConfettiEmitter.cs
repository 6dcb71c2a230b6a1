/*
 * Spawns confetti pieces under this transform while emission is on, at most max per run, and
 * destroys every Confetti-tagged object when turned off.
 */
using UnityEngine;

public class ConfettiEmitter : MonoBehaviour {

	public GameObject confettiPrefab;
	public bool emit;
	public int amount, max;

	private void Update() {
		// Random.Range(0, 10) returns 0-9, so about four frames in ten spawn a piece.
		if (emit && amount < max && Random.Range(0, 10) < 4) {
			GameObject g = PrefabFactory.Instantiate(confettiPrefab);
			g.GetComponent<ConfettiScript>().Go(transform.position);
			g.transform.parent = transform;
			amount++;
		}
	}

	public void Emit(bool emt) {
		// A Basic framerate forces emission off.
		if (Main.Instance.GetFPS() == Framerate.Basic) {
			emt = false;
		}
		if (emt != emit) {
			emit = emt;
			amount = 0;
			if (!emt) {
				GameObject[] gs = GameObject.FindGameObjectsWithTag("Confetti");
				foreach (GameObject g in gs) {
					Destroy(g);
				}
			}
		}
	}


}
