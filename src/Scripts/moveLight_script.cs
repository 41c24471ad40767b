/*
 * Moves a light beam along the child transforms of the scene's "Path" object. It advances to the
 * next point when the player comes within 4 units on the XZ plane, and at the last point it ends
 * the level once the player is within 2. Awake restores progress from PlayerPrefs keys built from
 * the scene's build index: either a saved path index, or a saved position that switches the beam
 * into following a target transform. goTo and goToTransform move the beam and its child effects,
 * replay the arrival sound and particles, and zero the beam fade, which Update then raises again.
 * Each frame Update writes the index and position to sceneData for other scripts to read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class moveLight_script : MonoBehaviour
{

	Transform player;
	Transform[] pathPos;
	/// <summary>
	/// The transform the beam stands over: a path point in path mode, or any transform in follow
	/// mode, whose X and Z Update copies every frame.
	/// </summary>
	public Transform currentTarget; 
	/// <summary>
	/// Slot in pathPos the beam currently marks; it is restored from PlayerPrefs and written to
	/// sceneData.currentIndexPath every frame.
	/// </summary>
	public int index = 0;
	Renderer r;
	Light childLight;
	Light endLight;
	/// <summary>
	/// Static, so all instances share it; it is the level Update raises the child light to.
	/// </summary>
	public static float startIntensity;
	public AudioClip[] lightReached;
	GameObject impact;
	AudioSource audioSource;
	float pongValue = 0;
	bool playerDead;
	/// <summary>
	/// Set by endLevel; once true, Update skips the beam logic but still writes the index and
	/// position to sceneData.
	/// </summary>
	bool stop = false;
	public bool followingTarget;
	Transform lightBeamMesh;
	Transform particleSystemPos;
	Renderer lightBeamImpactRenderer;
	Renderer lightBeamImpactRendererChild;
	Color lightBeamStartColor;
	Transform lightBeamImpact;
	Transform lightBeamImpactChild;
	ParticleSystem ImpactParticles;
	bool stopScript;
	/// <summary>
	/// Handle of the fade-in coroutine, kept so turnOffLight can stop it before fading to zero.
	/// </summary>
	IEnumerator lightingUp;

	/// <summary>
	/// Relies on a fixed child order: 0 child light, 1 particle holder, 2 impact, 3 end light, 4
	/// beam mesh, 5 beam impact with its own child, 6 impact particles.
	/// </summary>
	void Awake ()
	{
		r = transform.GetChild (4).GetComponent<Renderer> ();
		player = GameObject.Find ("Player").transform;
		lightBeamMesh = transform.GetChild (4);
		lightBeamImpact = transform.GetChild (5);
		lightBeamImpactChild = lightBeamImpact.GetChild (0);
		lightBeamImpactRenderer = lightBeamImpact.GetComponent<Renderer> ();
		lightBeamImpactRendererChild = lightBeamImpactChild.GetComponent<Renderer> ();
		// The authored tint alpha becomes the ceiling Update fades the impact back up to after
		// turnOffLightBeamImpact zeroes it.
		lightBeamStartColor = lightBeamImpactRenderer.material.GetColor ("_TintColor");
		turnOffLightBeamImpact ();
		particleSystemPos = transform.GetChild (1);
	
		//PATH-----------------------------------------------
		GameObject pathGO = GameObject.Find ("Path");
		int limit = pathGO.transform.childCount;
		pathPos = new Transform[limit];
		for (int i = 0; i < limit; i++) {
			pathPos [i] = pathGO.transform.GetChild (i);
		}

		// SAVE --------------------------------------------
		index = PlayerPrefs.GetInt ("level_index_" + SceneManager.GetActiveScene().buildIndex);
		// A saved X or Z other than zero means a free position was stored; a position saved at
		// exactly X=0, Z=0 reads the same as none.
		if (PlayerPrefs.GetFloat ("level_" + SceneManager.GetActiveScene ().buildIndex + "_PosX") != 0 || PlayerPrefs.GetFloat ("level_" + SceneManager.GetActiveScene ().buildIndex + "_PosZ") != 0) {
			followingTarget = true;
		}
		if (followingTarget == false) {
			currentTarget = pathPos [index];
		} else {
			// In follow mode the target is the beam's own transform, moved to the saved position,
			// so the beam stays there.
			currentTarget = transform;
			currentTarget.position = new Vector3 (
				PlayerPrefs.GetFloat ("level_" + SceneManager.GetActiveScene ().buildIndex + "_PosX"),
				PlayerPrefs.GetFloat ("level_" + SceneManager.GetActiveScene ().buildIndex + "_PosY"),
				PlayerPrefs.GetFloat ("level_" + SceneManager.GetActiveScene ().buildIndex + "_PosZ"));
		}

		//LIGHT--------------------------------------------
		audioSource = GetComponent<AudioSource> ();
		endLight = transform.GetChild (3).GetComponent<Light> ();
		childLight = transform.GetChild (0).GetComponent<Light> ();
		startIntensity = childLight.intensity;
		// In build index 6, while index is 4 or less, the fade target is 1 instead of the light's
		// authored intensity.
		if (SceneManager.GetActiveScene ().buildIndex == 6 && index <= 4) {
			startIntensity = 1;
		}

		childLight.intensity = 0;
		StartCoroutine (lightingUp = setIntensityTo (startIntensity));
		impact = transform.GetChild (2).gameObject;
		// Only X and Z come from the target; the beam keeps its own height here, unlike goTo,
		// which adds a vertical offset.
		Vector3 newPos = new Vector3 (currentTarget.position.x, transform.position.y, currentTarget.position.z);
		transform.position = newPos;

		// Resuming mid-path, for example at index 3: the player goes to pathPos[2]'s first child,
		// goTo replays arrival at pathPos[3], and the camera sits over pathPos[3], shifted 68 back
		// on Z at its own height.
		if (index > 0 && followingTarget == false) {
			// SAVE --------------------------------------
			if (pathPos [index - 1].GetChild (0) != null) {
				player.position = pathPos [index - 1].GetChild (0).transform.position;
			} else {
				player.position = pathPos [index - 1].transform.position;
			}

			goTo (index);
			Camera.main.transform.position = new Vector3 (pathPos [index].transform.position.x, Camera.main.transform.position.y, pathPos [index].transform.position.z - 68);
		} else if (followingTarget == true) {
			player.position = new Vector3 (
				PlayerPrefs.GetFloat ("level_" + SceneManager.GetActiveScene ().buildIndex + "_player_PosX"),
				player.position.y,
				PlayerPrefs.GetFloat ("level_" + SceneManager.GetActiveScene ().buildIndex + "_player_PosZ"));
		}

		// In any scene other than build index 1, the beam mesh stays hidden until waitPlayerToMove
		// enables it, and until then Update skips the beam logic.
		if (SceneManager.GetActiveScene ().buildIndex != 1) {
			StartCoroutine (waitPlayerToMove ());
		}
		sceneData.lightBeamPos = transform.position;
		ImpactParticles = transform.GetChild (6).GetComponent<ParticleSystem> ();
	}

	/// <summary>
	/// Counter-rotates the impact ring and its child by 0.5 and -0.6 degrees per physics step.
	/// </summary>
	void FixedUpdate ()
	{
		lightBeamImpact.Rotate (0, 0, 0.5f);
		lightBeamImpactChild.Rotate (0, 0, -0.6f);
	}

	void Update()
	{ 
		if (sceneData.cheatActivated == true) {
			if (Input.GetKeyDown (KeyCode.T)) {
				if (Time.timeScale == 1) {
					Time.timeScale = 0;
				} else {
					Time.timeScale = 1;
				}
			}
			if (Input.GetKeyDown (KeyCode.I)) {
				stopScript = !stopScript;
			}
			if (stopScript == true) {
				return;
			}
			if (SceneManager.GetActiveScene ().buildIndex >= 1) {
				if (SceneManager.GetActiveScene ().buildIndex <= 4) {
					if (Input.GetButton ("centerButton") && index + 1 < pathPos.Length && pathPos [index + 1] != null) {
						if (Input.GetButtonDown ("backButton")) {
							index++;
							player.transform.position = new Vector3 (pathPos [index - 1].transform.position.x, player.position.y, pathPos [index - 1].transform.position.z);
							goTo (index);
						}
					}
					if (Input.GetButton ("backButton")) {
						if (Input.GetButtonDown ("centerButton") && index > 2) {
							index--;
							player.transform.position = new Vector3 (pathPos [index - 1].transform.position.x, player.position.y, pathPos [index - 1].transform.position.z);
							goTo (index);
						}
					}
				}
			}
		}
		if (stop == false) {
			if (lightBeamMesh.GetComponent<MeshRenderer> ().enabled == false) {
				return;
			}
			Color lightBeamImpactColor = lightBeamImpactRenderer.material.GetColor ("_TintColor");
			// Alpha rises by 0.01 per frame until it passes the authored alpha; for an alpha of
			// 0.5 that takes about 51 frames.
			if (lightBeamImpactColor.a <= lightBeamStartColor.a) {
				lightBeamImpactColor.a += 0.01f;
				lightBeamImpactRenderer.material.SetColor ("_TintColor", lightBeamImpactColor);
				lightBeamImpactRendererChild.material.SetColor ("_TintColor", lightBeamImpactColor);
			}
			lightBeamAnimation ();
			// The beam mesh is measured rather than the root, because goTo offsets the mesh to the
			// path point's child.
			if (followingTarget == false) {
				Vector2 lightBeamPos = new Vector2 (lightBeamMesh.position.x, lightBeamMesh.position.z);
				Vector2 playerPos = new Vector2 (player.position.x, player.position.z);
				float dist = Vector2.Distance (lightBeamPos, playerPos);
				// Within 4 units the beam moves on; at the last point the player must come within
				// 2, and endLevel sets stop, so it runs once.
				if (dist < 4) {
					if (index < pathPos.Length - 1) {
						index++;
						goTo (index);
					} else {
						if (dist < 2) {
							endLevel ();
						}
					}
				}
			} else {
				if (currentTarget != null) {
					Vector3 newPos = new Vector3 (currentTarget.position.x, transform.position.y, currentTarget.position.z);
					transform.position = newPos;
				}
			}
			// Until turnOffLight sets playerDead, the tint alpha climbs 0.01 per frame up to 1,
			// and the child light climbs 0.1 per frame up to startIntensity.
			if (!playerDead) {
				Color col = r.material.GetColor ("_TintColor");
				if (col.a < 1) {
					col.a += 0.01f;
				}
				if (childLight.intensity < startIntensity) {
					childLight.intensity += 0.1f;
				}
				r.material.SetColor ("_TintColor", col);
			}
		}
		// SAVE -------------------------
		sceneData.currentIndexPath = index;
		sceneData.lightBeamPos = transform.position;
	}

	/// <summary>
	/// Notifies the player and impact objects, flags sceneData.endOfLevelReached, stores "&lt;scene
	/// name&gt;_completed" = 1, halts Update's beam logic, and starts the particle growth and an
	/// end-light fade toward 8.
	/// </summary>
	void endLevel ()
	{
		player.SendMessage ("endLevel_reached");
		sceneData.endOfLevelReached = true;
		StartCoroutine (endLevel_Grow_ParticleSystem ());
		PlayerPrefs.SetInt (SceneManager.GetActiveScene ().name + "_completed", 1);
		impact.SendMessage ("playImpact");
		stop = true;
		StartCoroutine (setEndlightIntensity (8));
	}

	/// <summary>
	/// Each frame Coserp moves inc about 0.69% of its remaining gap to 15, so the first frame uses
	/// inc 0 (radius 4.6, emission rate 0) and the next uses about 0.104; size, lifetime, radius
	/// and rate all grow with inc.
	/// </summary>
	IEnumerator endLevel_Grow_ParticleSystem ()
	{
		ParticleSystem ps = transform.GetChild (1).transform.GetChild (0).GetComponent<ParticleSystem> ();
		// Particle module structs write through to the system, so setting fields on these copies
		// takes effect.
		var shape = ps.shape;
		var em = ps.emission;
		float inc = 0;
		while (inc < 15) {
			ps.startSize = UnityEngine.Random.Range (2.5f + inc, 4.0f + inc);
			ps.startLifetime = UnityEngine.Random.Range (3f + inc, 7f + inc);
			shape.radius = 4.6f + inc * 4f;
			em.rate = inc * 1.5f;
			inc = Coserp (inc, 15, 0.075f);
			yield return null;
		}
	}

	void lightBeamAnimation ()
	{
		// PingPong over 0..2 at 0.2 per second makes the texture X scale swing between -4 and -2
		// on a 20-second cycle, while the offset scrolls 0.005 per frame.
		pongValue = Mathf.PingPong (Time.time * 0.2f, 2);
		r.material.mainTextureScale = new Vector2 (-4 + pongValue, 0.33f);
		Vector2 offset = r.material.GetTextureOffset ("_MainTex");
		offset.x += 0.005f;
		r.material.SetTextureOffset ("_MainTex", offset);
	}

	/// <summary>
	/// Puts the root at path point i plus 19.28 up, and shifts the mesh, impact, particle holder,
	/// beam impact and particles to the X/Z local position of the point's first child. It zeroes
	/// the beam alpha and sets the light to 1 for Update to fade back up, then sets index.
	/// </summary>
	void goTo (int i)
	{ 
		currentTarget = pathPos [i].transform;
		Vector3 pos = pathPos [i].transform.GetChild (0).transform.localPosition;
		turnOffLightBeamImpact ();
		transform.position = new Vector3 (currentTarget.position.x, currentTarget.position.y + 19.28f, currentTarget.position.z);
		lightBeamMesh.transform.localPosition = new Vector3 (pos.x, lightBeamMesh.transform.localPosition.y, pos.z);
		impact.transform.transform.localPosition = new Vector3 (pos.x, impact.transform.transform.localPosition.y, pos.z);
		particleSystemPos.transform.localPosition = new Vector3 (pos.x, particleSystemPos.transform.localPosition.y, pos.z);
		lightBeamImpact.transform.localPosition = new Vector3 (pos.x, lightBeamImpact.transform.localPosition.y, pos.z);
		Color col = r.material.GetColor ("_TintColor");
		col.a = 0;
		r.material.SetColor ("_TintColor", col);
		childLight.intensity = 1;
		impact.SendMessage ("playImpact");
		// The integer Random.Range excludes its maximum, so any clip in lightReached can be
		// picked.
		audioSource.clip = lightReached [UnityEngine.Random.Range (0, lightReached.Length)];
		audioSource.Play ();
		index = i;
		if (ImpactParticles != null) {
			ImpactParticles.Emit (50);
			ImpactParticles.transform.localPosition = new Vector3 (pos.x, ImpactParticles.transform.localPosition.y, pos.z);
		}
	}

	/// <summary>
	/// Gives the same arrival effect as goTo for any transform, leaving index and the child offsets
	/// unchanged.
	/// </summary>
	public void goToTransform (Transform t)
	{
		currentTarget = t;
		Vector3 newPos = new Vector3 (currentTarget.position.x, currentTarget.position.y + 19.28f, currentTarget.position.z);
		transform.position = newPos;
		Color col = r.material.GetColor ("_TintColor");
		col.a = 0;
		r.material.SetColor ("_TintColor", col);
		turnOffLightBeamImpact ();
		childLight.intensity = 1;
		impact.SendMessage ("playImpact");
		audioSource.clip = lightReached [UnityEngine.Random.Range (0, lightReached.Length)];
		audioSource.Play ();
		if (ImpactParticles != null) {
			ImpactParticles.Emit (50);
			ImpactParticles.transform.localPosition = new Vector3 (currentTarget.position.x, ImpactParticles.transform.localPosition.y, currentTarget.position.z);
		}
	}

	void downIndex ()
	{
		index--;
		goTo (index);
	}

	/// <summary>
	/// playerDead stops Update's fade-up, and the fade-in coroutine is replaced by a fade to 0.
	/// </summary>
	void turnOffLight ()
	{
		playerDead = true;
		StopCoroutine (lightingUp);
		StartCoroutine (setIntensityTo (0));
	}

	/// <summary>
	/// Publishes the target as sceneData.currentCameraTarget before moving there; followingTarget
	/// is left unchanged.
	/// </summary>
	void setCurrentTarget (Transform t)
	{
		sceneData.currentCameraTarget = t;
		currentTarget = t;
		goToTransform (t);
	}

	void turnOffLightBeamImpact ()
	{
		Color col = lightBeamImpactRenderer.material.GetColor ("_TintColor");
		col.a = 0;
		lightBeamImpactRenderer.material.SetColor ("_TintColor", col);
		lightBeamImpactRendererChild.material.SetColor ("_TintColor", col);
	}

	/// <summary>
	/// Each frame closes 0.2·deltaTime of the gap, about 0.33% at 60 fps, then snaps to f once
	/// within 0.01.
	/// </summary>
	IEnumerator setIntensityTo (float f)
	{
		while (Mathf.Abs (childLight.intensity - f) > 0.01f) {
			childLight.intensity = Mathf.Lerp (childLight.intensity, f, Time.deltaTime * 0.2f);
			yield return null;
		}
		childLight.intensity = f;
	}

	IEnumerator setEndlightIntensity (float f)
	{
		while (endLight.intensity != f) {
			endLight.intensity = Mathf.Lerp (endLight.intensity, f, Time.deltaTime * 0.02f);
			yield return null;
		}
	}

	void turnOffParticleSystemAndLightBeam ()
	{
		lightBeamMesh.gameObject.SetActive (false);
		particleSystemPos.gameObject.SetActive (false);
		lightBeamImpact.gameObject.SetActive (false);
	}

	IEnumerator waitPlayerToMove ()
	{
		yield return new WaitForSeconds (2.0f);
		transform.GetChild (4).GetComponent<MeshRenderer> ().enabled = true;
		transform.GetChild (1).gameObject.SetActive (true);
	}

	/// <summary>
	/// Cosine ease-in: Coserp(0, 15, 0.5) = 15·(1 − cos(π/4)) ≈ 4.39.
	/// </summary>
	public static float Coserp(float start, float end, float value){
		return Mathf.Lerp(start, end, 1.0f - Mathf.Cos(value * Mathf.PI * .5f));
	}

}
