/*
 * Moves a light beam over a target on the XZ plane while keeping its own height, scrolling its
 * beam texture and fading its tint and child light back in each frame. goToTransform switches the
 * target, resets the fade to zero and notifies the camera and the impact child. turnOffLight
 * cancels the fade-in coroutine and dims the light, while endLevel freezes Update and brightens
 * the end light. lastTarget lets downIndex step back one target.
 */
using UnityEngine;
using System.Collections;

public class moveLightCube_script : MonoBehaviour {

	Transform player;
	public Transform currentTarget;
	Transform lastTarget;
	Renderer r;
	Light childLight;
	Light endLight;
	float startIntensity;

	public AudioClip[] lightReached;
	GameObject impact;
	AudioSource audioSource;
	float pongValue;
	bool playerDead;
	bool stop;
	GameObject mainCamera;
	/// <summary>
	/// Kept so turnOffLight can stop the fade-in; otherwise the two coroutines would pull the
	/// intensity in opposite directions.
	/// </summary>
	IEnumerator lightingUp;
	
	void Awake () {
		r = transform.GetChild (4).GetComponent<Renderer> ();
		player = GameObject.Find ("Player").transform;
		audioSource = GetComponent<AudioSource> ();
		endLight = transform.GetChild (3).GetComponent<Light> ();

		childLight = transform.GetChild (0).GetComponent<Light> ();
		startIntensity = childLight.intensity;
		childLight.intensity = 0;
		StartCoroutine (lightingUp = setIntensityTo (startIntensity));

		impact = transform.GetChild (2).gameObject;

		// currentTarget must already be assigned before Awake or this throws.
		Vector3 moveTransform = new Vector3 (currentTarget.position.x, transform.position.y, currentTarget.position.z);
		transform.position = moveTransform;

		mainCamera = GameObject.Find ("Main Camera");
	}

	void Update () {

		if (!stop) {
			// While the beam renderer is hidden nothing moves or fades.
			if (!r.enabled)
				return;

			lightBeamAnimation ();

			if (currentTarget != null) {
				Vector3 moveTransform = new Vector3 (currentTarget.position.x, transform.position.y, currentTarget.position.z);
				transform.position = moveTransform;
			}



			if (!playerDead) {
				Color c = r.material.GetColor ("_TintColor");
				// Alpha grows 0.01 per frame, so a fade from 0 takes about 100 frames.
				if (c.a < 1) {	
					c.a += 0.01f;
				}

				// Runs alongside the setIntensityTo coroutine, so both raise the intensity until
				// it reaches startIntensity.
				if (childLight.intensity < startIntensity) {
					childLight.intensity += 0.1f;
				}

				r.material.SetColor ("_TintColor", c);
			}

		}
	}

	void lightBeamAnimation () {
		// Time.time * 0.2 reaches 2 after 10 s, so the x scale sweeps between -4 and -2 and back
		// every 20 s.
		pongValue = Mathf.PingPong (Time.time * 0.2f, 2);
		r.material.mainTextureScale = new Vector2 (-4 + pongValue, 0.33f);



		Vector2 offset = r.material.GetTextureOffset ("_MainTex");
		offset.x += 0.005f;
		r.material.SetTextureOffset ("_MainTex", offset);
	}

	void goToTransform (Transform t) {
		mainCamera.SendMessage ("setTarget", transform);
		// Stored so downIndex can return here.
		lastTarget = currentTarget;
		currentTarget = t;
		Color c = r.material.GetColor ("_TintColor");
		// Zero alpha and intensity 1 make Update fade the beam back in after each move.
		c.a = 0;
		r.material.SetColor ("_TintColor", c);
		childLight.intensity = 1;
		impact.SendMessage ("playImpact");

		audioSource.clip = lightReached[Random.Range(0, lightReached.Length)];
		audioSource.Play ();
		mainCamera.SendMessage ("setIntensity", 1f);


	}

	void turnOffLight () {
		playerDead = true;
		StopCoroutine (lightingUp);
		StartCoroutine (setIntensityTo (0f));
	}

	IEnumerator setIntensityTo (float f) {
		// Lerp closes a small fraction of the gap each frame, so the approach slows; once within
		// 0.01 the loop ends and the value snaps to f.
		while (Mathf.Abs (childLight.intensity - f) > 0.01f) {
			childLight.intensity = Mathf.Lerp (childLight.intensity, f, Time.deltaTime * 0.2f);
			yield return null;
		}
		childLight.intensity = f;
	}

	IEnumerator setEndlightIntensity (float f) {
		while (endLight.intensity != f) {
			endLight.intensity = Mathf.Lerp (endLight.intensity, f, Time.deltaTime * 0.02f);
			yield return null;
		}
	}

	void endLevel () {
		player.SendMessage ("endLevel_reached");
		impact.SendMessage ("playImpact");
		// Stops Update, so the beam no longer follows or fades.
		stop = true;
		StartCoroutine (setEndlightIntensity (8f));
	}

	void setCurrentTargetNull () {
		currentTarget = null;
	}

	void downIndex () {
		// goToTransform then copies this same target into lastTarget, so a second downIndex in a
		// row stays put instead of stepping back twice.
		currentTarget = lastTarget;
		goToTransform (currentTarget);
	}
}
