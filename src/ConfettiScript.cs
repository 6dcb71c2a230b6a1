/*
 * Animates one confetti piece with a random offset, size, mesh, spin and push, then removes it
 * after six seconds.
 */
using UnityEngine;
using System.Collections;

public class ConfettiScript : MonoBehaviour {

	public Vector3 rotation;
	public float speed;

	public void Go(Vector3 position) {
		transform.position = new Vector3(position.x + Random.Range(-30f, 30f), position.y, position.z);
		transform.localScale = new Vector3(Random.Range(1f, 3f), 0.01f, Random.Range(0.5f, 1.5f));
		// The integer Random.Range excludes 18, so mesh pointers run 11-17.
		GetComponent<PopupAtlasScript>().SetMesh((PopupMeshPointer)Random.Range(11, 18));
		rotation = new Vector3(Random.Range(-5f, 5f), Random.Range(-5f, 5f), Random.Range(-5f, 5f));
		// Negative, so FixedUpdate pushes the piece along -z.
		speed = -Random.Range(5f, 8f);
		StartCoroutine(DieAfter(6f));
	}

	private IEnumerator DieAfter(float time) {
		yield return new WaitForSeconds(time);
		Destroy(gameObject);
		// Frees a slot in the emitter's count so it can spawn more.
		Main.Instance.confettiEmitter.GetComponent<ConfettiEmitter>().amount--;
	}

	private void FixedUpdate() {
		transform.rigidbody.AddForce(Vector3.forward * speed);
		transform.Rotate(rotation);
	}
}
