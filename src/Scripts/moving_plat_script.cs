/*
 * Drives a platform along local X or Z, with its behavior chosen by the part of the GameObject
 * name before the first underscore. The child renderers are lines that fadeMatTo blends one at a
 * time between matMat and lightMat, playing a sound per line while the platform is visible.
 * triggered gates the motion, and hits on layer 8 or 22 reverse it with a quake, smoke and sound.
 * Player contact parents the player so it rides along, and it toggles the step types on and off.
 */
using System;
using System.Collections;
using UnityEngine;

public class moving_plat_script : MonoBehaviour
{

	bool triggered = false;
	public enum Axis { x, z }
	public Axis axis;
	/// <summary>
	/// Eased speed; it is reset to 0 on every reversal, so the platform accelerates again after
	/// each bounce.
	/// </summary>
	float acc = 0;
	public GameObject smoke;
	/// <summary>
	/// Half the renderer's world bounds, used for the smoke grid, the overlap push and the player
	/// clamp.
	/// </summary>
	Vector3 box;
	Renderer r;
	Rigidbody rb;
	AudioSource audioSource;
	public Material matMat;
	public Material lightMat;
	private IEnumerator updateMat;
	/// <summary>
	/// Direction sign, ±1; with speed 1 an X-axis platform moves toward local -X.
	/// </summary>
	int speed = 1;
	float maxSpeed = 7;
	Renderer[] lines;
	float[] lerp;
	public AudioClip[] audioClipLines;
	AudioSource[] audioSources;
	private enum PlatFormType {
		moving, 
		first, 
		onStep,
		offStep
	}
	PlatFormType type;
	public Mesh[] meshes;
	/// <summary>
	/// Line fadeMatTo is working on; it is shared across runs, so a restarted fade continues from
	/// where the last stopped.
	/// </summary>
	int index;
	int limit;
	/// <summary>
	/// True while fadeMatTo is unfinished; it blocks retriggering the "first" platform.
	/// </summary>
	bool coroutineIsRunning = false;

	void Start ()
	{
		rb = GetComponent<Rigidbody> ();
		box = GetComponent<Renderer> ().bounds.size * 0.5f;
		r = GetComponent<Renderer> ();
		audioSource = GetComponent<AudioSource> ();
		limit = transform.childCount;
		lines = new Renderer[limit];
		lerp = new float[limit];
		audioSources = new AudioSource[limit];
		for (int i = 0; i < limit; i++) {
			lines [i] = transform.GetChild (i).GetComponent<Renderer> ();
			audioSources [i] = transform.GetChild (i).GetComponent<AudioSource> ();
		}

		string[] elements = gameObject.name.Split ('_');
		switch (elements[0]) {
		case "first":
			type = PlatFormType.first;
			break;
		case "moving":
			type = PlatFormType.moving;
			break;
		case "movingOnStep":
			type = PlatFormType.onStep;
			break;
		case "movingOffStep":
			type = PlatFormType.offStep;
			break;
		// Any other prefix keeps the enum default, moving.
		default:
			print ("type has not been defined");
			break;
		}
		// updateMat is created but not started, so the later StopCoroutine calls always have a
		// handle.
		if (type == PlatFormType.first || type == PlatFormType.onStep) {
			triggered = false;
			updateMat = fadeMatTo (0);
			index = limit - 1;
			for (int i = 0; i < limit; i++) {
				lines [i].material.Lerp (matMat, lightMat, 0); 
			}
		} else if (type == PlatFormType.moving || type == PlatFormType.offStep) {
			triggered = true;
			updateMat = fadeMatTo (1);
			StartCoroutine (updateMat);
			if (type == PlatFormType.moving) {
				// Moving platforms delete children 16–35 and fade only the first 16 lines, so they
				// need at least 36 children.
				for (int i = 16; i < 36; i++) {
					Destroy (lines [i].transform.gameObject);
					limit = 16;
				}
			}
		}
	}

	void FixedUpdate ()
	{
		// Only on layer 8; acc closes 0.5·deltaTime of its gap to 7 per step, and the velocity is
		// zeroed so physics adds no drift.
		if (triggered == true && gameObject.layer == 8) {
			acc = Mathf.Lerp (acc, maxSpeed, Time.deltaTime * 0.5f);
			rb.velocity = new Vector3 (0,0,0);
			if (axis == Axis.x) {
				transform.Translate (Vector3.left * Time.deltaTime * speed * acc);
			} else if (axis == Axis.z) {
				transform.Translate (Vector3.forward * Time.deltaTime * speed * acc);
			}
		}
	}

	void OnCollisionEnter (Collision coll)
	{ 
		playerCollisionCheck (coll);
		if (coll.gameObject.layer == 8 || coll.gameObject.layer == 22) {
			// Darkens every line, then relights them from the last one down.
			if (type == PlatFormType.moving) {
				for (int i = 0; i < limit; i++) {
					lines [i].material.Lerp (matMat, lightMat, 0); 
				}
				StopCoroutine (updateMat);
				updateMat = fadeMatTo (1);
				index = limit - 1;
				StartCoroutine (updateMat);
			}
			speed *= -1;
			acc = 0;
			if (r.isVisible) {
				Camera.main.SendMessage ("setQuake", 0.25f);
				InstantiateSmoke ();
				audioSource.Play ();
			}
		}
	}

	void OnCollisionStay (Collision coll)
	{
		// Against a static obstacle, the direction is set from the X order so the platform heads
		// away from it.
		if (coll.gameObject.tag != "movingPlat" && coll.gameObject.name != "Player") {
			if (transform.position.x < coll.transform.position.x) {
				speed = 1;
			} else {
				speed = -1;
			}
		} else if (coll.gameObject.tag == "movingPlat" && type == PlatFormType.moving) { //AND IF THEY ARE IN A MOVING MODE
			// Pushes this platform off another so their X centers end up 2.02·box.x apart; with
			// box.x 5 and a distance of 8, it moves 2.1 away.
			float distance = Mathf.Abs (transform.position.x - coll.transform.position.x);
			float revDistance = box.x * 2.02f - distance; 
			if (transform.position.x < coll.transform.position.x) { 
				transform.position = new Vector3 (transform.position.x - revDistance, transform.position.y, transform.position.z);
			} else {
				transform.position = new Vector3 (transform.position.x + revDistance, transform.position.y, transform.position.z);
			}
		}
		playerCollisionCheck (coll);

	}

	void OnCollisionExit (Collision coll)
	{
		// A player leaving while not falling is unparented; onStep platforms stop and dim, and
		// offStep ones start and light.
		if (coll.gameObject.name == "Player" && sceneData.playerIsFalling == false) {
			coll.transform.parent = null;
			if (type == PlatFormType.onStep) {
				triggered = false;
				StopCoroutine (updateMat);
				updateMat = fadeMatTo (0);
				StartCoroutine (updateMat);
			} else if (type == PlatFormType.offStep) {
				triggered = true;
				StopCoroutine (updateMat);
				updateMat = fadeMatTo (1);
				StartCoroutine (updateMat);
			}
		}
	}

	/// <summary>
	/// Spawns 100 smoke prefabs on a 10×10 grid over the bounds face picked by the axis and the
	/// sign of speed, which is already flipped when called after a hit.
	/// </summary>
	void InstantiateSmoke ()
	{
		int limit = 10;
		Vector3 incVect = new Vector3 (box.x * 2 / limit, box.y * 2 / limit, box.z * 2 / limit);  
		Quaternion rotValue = Quaternion.Euler (0, 270, 90);
		Vector3 currentPos = new Vector3 (0, 0, 0);
		for (int i = 0; i < limit; i++) {
			for (int j = 0; j < limit; j++) {
				if (axis == Axis.x) {
					if (speed < 0) {
						currentPos = new Vector3 (transform.position.x - box.x, transform.position.y - box.y + incVect.y * j, transform.position.z - box.z + incVect.z * i);
					} else {
						currentPos = new Vector3 (transform.position.x + box.x, transform.position.y - box.y + incVect.y * j, transform.position.z - box.z + incVect.z * i);
					}
				} else if (axis == Axis.z) {
					if (speed < 0) {
						currentPos = new Vector3 (transform.position.x - box.x + incVect.x * j, transform.position.y - box.y + incVect.y * i, transform.position.z + box.z);
					} else {
						currentPos = new Vector3 (transform.position.x - box.x + incVect.x * j, transform.position.y - box.y + incVect.y * i, transform.position.z - box.z);
					}
				}
				Instantiate (smoke, currentPos, rotValue);
			}	
		}
	}

	IEnumerator reverseSpeed ()
	{
		yield return null;
		speed *= -1;
		acc = 0;
	}

	/// <summary>
	/// "first" fades at 8 per second, so one line going 0→1 takes about 0.11 s before snapping;
	/// other types fade at 80, roughly a frame each.
	/// </summary>
	IEnumerator fadeMatTo (float f)
	{
		coroutineIsRunning = true;
		int fadeMatSpeed;
		if (type == PlatFormType.first) {
			fadeMatSpeed = 8;
		} else {
			fadeMatSpeed = 80;
		}
		// f == 0 walks index up to limit-1, and f == 1 walks it down to 0; the end of the walk
		// finishes the run.
		for (; index < limit;) {
			while (Mathf.Abs (lerp [index] - f) > 0.1f) {
				lerp [index] = Mathf.MoveTowards (lerp [index], f, Time.deltaTime * fadeMatSpeed);
				lines [index].material.Lerp (matMat, lightMat, lerp [index]);
				yield return null;
			}
			lines [index].material.Lerp (matMat, lightMat, f);
			if (r.isVisible) {
				// An integer pitch of 1–3 and a clip from slots 0–9, so audioClipLines needs at
				// least 10 clips.
				audioSources [index].pitch = UnityEngine.Random.Range (1, 4);
				audioSources [index].clip = audioClipLines [UnityEngine.Random.Range (0, 10)];
				audioSources [index].Play ();
			}
			if (index < limit - 1 && f == 0) {
				index++;
				yield return null;
			} else if (index > 0 && f == 1) {
				index--;
				yield return null;
			} else {
				if (type == PlatFormType.first) {
					triggered = true;
					Camera.main.SendMessage ("setQuake", 2.0f);
					Camera.main.SendMessage ("setIntensity", 1.0f);
					InstantiateSmoke ();
					audioSource.Play ();
					for (int i = 0; i < 9; i++) {
						audioSources [i].pitch = 5;
						audioSources [i].clip = audioClipLines [i];
						audioSources [i].Play ();
					}
				}
				coroutineIsRunning = false;
				break;
			}
		}
	}

	void playerCollisionCheck (Collision coll)
	{
		if (coll.gameObject.name == "Player" && sceneData.playerIsFalling == false) {
			// Runs only while the lighting fade is idle: it flips the direction, lights the lines,
			// plays the player event, resizes the collider, sets X to -194.65, and pulls a player
			// past the +X edge back to 0.9·box.x.
			if (triggered == false && type == PlatFormType.first && coroutineIsRunning == false) {
				speed *= -1;
				StopCoroutine (updateMat);
				updateMat = fadeMatTo (1);
				StartCoroutine (updateMat);
				Animator playerAnimator = coll.transform.GetChild (0).GetComponent<Animator> ();
				playerAnimator.SetFloat ("eventIndex", 0);
				playerAnimator.Play ("player_events");
				GetComponent<BoxCollider> ().center = Vector3.zero;
				GetComponent<BoxCollider> ().size = new Vector3 (15, 6.69939f, 20);
				Vector3 newP = transform.position;
				newP.x = -194.65f;
				transform.position = newP;
				if (coll.transform.position.x > transform.position.x + box.x) {
					coll.transform.position = new Vector3 (transform.position.x + box.x * 0.9f, coll.transform.position.y, coll.transform.position.z);
				}
			}
			if (type == PlatFormType.onStep && triggered == false) {
				triggered = true;
				StopCoroutine (updateMat);
				updateMat = fadeMatTo (1);
				StartCoroutine (updateMat);
			} else if (type == PlatFormType.offStep && triggered == true) {
				triggered = false;
				StopCoroutine (updateMat);
				updateMat = fadeMatTo (0);
				StartCoroutine (updateMat);
			}
			coll.transform.parent = transform;
		}
	}
}
