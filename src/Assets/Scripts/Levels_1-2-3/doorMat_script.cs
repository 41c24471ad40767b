/*
 * Fades five child renderers between two materials and spawns smoke and plays clips when called.
 * Start fills the renderer array from fixed child paths, caches both side transforms and a
 * half-size box, and sets every renderer to the blend start. FixedUpdate then eases the shared
 * blend value toward the target that setTargetLerp sets. StartEmittingSmoke uses the sides and the
 * box to scatter smoke below both sides.
 */
using UnityEngine;

public class doorMat_script : MonoBehaviour {

	public Material mat;
	public Material white;
	/// <summary>
	/// Exactly five slots; Start fills each from a fixed child path, so the hierarchy must contain
	/// all of them or GetChild throws.
	/// </summary>
	Renderer[] r = new Renderer[5];
	float targetLerp;
	float lerp;
	Transform rightSide;
	Transform leftSide;
	Vector3 box;
	public GameObject smoke;
	public AudioClip[] sound;
	AudioSource audioSource;
	float timer;

	void Start () {
		r [0] = transform.GetChild (0).GetChild (1).GetComponent<Renderer> ();
		r [1] = transform.GetChild (0).GetChild (2).GetComponent<Renderer> ();
		r [2] = transform.GetChild (1).GetChild (1).GetComponent<Renderer> ();
		r [3] = transform.GetChild (1).GetChild (2).GetComponent<Renderer> ();
		r [4] = transform.GetChild (1).GetChild (3).GetChild (0).GetComponent<Renderer> ();
		for (int i = 0; i < r.Length; i++) {
			r [i].material = white;
			// Blend 0 gives the first argument, so every renderer starts looking like mat even
			// though it was just assigned white.
			r [i].material.Lerp (mat, white, 0);
		}

		rightSide = transform.GetChild (0);
		leftSide = transform.GetChild (1);

		// Half-extents of the right side's first child; smoke placement uses them to spread across
		// its width and sit below its middle.
		box = transform.GetChild (0).transform.GetChild (0).GetComponent<Renderer> ().bounds.size * 0.5f;

		audioSource = GetComponent<AudioSource> ();
	}
	

	void FixedUpdate () {
		for (int i = 0; i < r.Length; i++) {
			r [i].material.Lerp (mat, white, lerp);
		}
		// The blend is applied before the value moves, so it lags one step; at 2.5 per second a
		// full 0-to-1 fade takes 0.4 s.
		lerp = Mathf.MoveTowards (lerp, targetLerp, Time.deltaTime * 2.5f);
	}

	void setTargetLerp (float f) {
		targetLerp = f;
	}

	void StartEmittingSmoke () {
		for (int i = 0; i < 30; i++) {
			// Each of the 30 iterations spawns one cloud per side, 60 in all; the right side
			// spreads in +x and the left mirrors it in -x, and the integer Range overload makes
			// the z shift a whole number.
			Vector3 pos = rightSide.position + new Vector3 (Random.Range (0f, box.x * 2), -(box.y * 0.5f), Random.Range (2, -2));
			GameObject go = Instantiate (smoke, pos, transform.rotation);
			// Overrides the rotation copied from this object so every cloud points the same way.
			go.transform.eulerAngles = new Vector3 (-90, 0, 0);
			go.transform.localScale *= Random.Range (1f, 2f);

			Vector3 pos2 = leftSide.position + new Vector3 (Random.Range (0f, -box.x * 2), -(box.y * 0.5f), Random.Range (2, -2));
			GameObject go2 = Instantiate (smoke, pos2, transform.rotation);
			go2.transform.eulerAngles = new Vector3 (-90, 0, 0);
			go2.transform.localScale *= Random.Range (1f, 2f);
		}
	}

	void quake () {
	}

	void playSound (int i) {
		// i must be a valid index into sound.
		audioSource.clip = sound [i];
		audioSource.Play ();
	}
}
