/*
 * Runs a movable cube: Awake restores a saved position from PlayerPrefs and later tests whether
 * the light beam sits exactly over it. FixedUpdate checks for lost support and, if so, tips the
 * cube along its last motion and drops it until landing. It emits smoke and plays a clip while the
 * cube moves under a parent other than its starting one, and lights its child when it becomes
 * sceneData's camera target. When the cube is handed back to its starting parent it is moved back
 * on screen. Each step ends by storing position, parent and camera target for the next comparison.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class cube_script : MonoBehaviour {

	Renderer r;
	Color startColor;
	public GameObject Smoke;
	Vector3 lastPos;
	/// <summary>
	/// Distance moved since the previous FixedUpdate; emitSmokes reads it to decide when to stop.
	/// </summary>
	float d;
	bool isEmittingSmoke;
	/// <summary>
	/// Grows by one each falling step, so the drop per step rises linearly: step n moves n * 0.02.
	/// </summary>
	float gravity;
	bool isFalling;
	bool fallingForward;
	bool hasLanded;
	Quaternion targetRotation;
	Vector3 dropSpeed;
	/// <summary>
	/// Parent at Awake; being under any other parent is what enables smoke, sound and the fall
	/// logic's reparenting.
	/// </summary>
	Transform father;
	Vector3 box;
	GameObject mainCamera;
	GameObject lb;
	GameObject player;
	Animator playerAnimator;
	float lastDist;
	Transform lastFather;
	Renderer childRenderer;
	Transform lastcurrentCameraTarget;
	Color initColor;
	AudioSource audioSource;
	/// <summary>
	/// Frame at Awake; falling is ignored for the first 50 frames and the moving sound for the
	/// first 100.
	/// </summary>
	int frameCount;
	AudioClip cube_dragged;
	ParticleSystem cubeSmoke_ParticleSys;
	
	void Awake () {
		r = GetComponent<Renderer> ();
		startColor = r.material.GetColor ("_EmissionColor");

		father = transform.parent;

		box = GetComponent<Renderer> ().bounds.size * 0.5f;

		mainCamera = GameObject.Find ("Main Camera");
		player = GameObject.Find ("Player");
		playerAnimator = player.transform.GetChild (0).GetComponent<Animator> ();

		if (gameObject.tag == "cameraTargettable") {
			childRenderer = transform.GetChild (0).GetComponent<Renderer> ();
			initColor = childRenderer.material.GetColor ("_EmissionColor");
		}

		// Keys read as "level_<buildIndex> <name> posX" and so on; GetFloat gives 0 when a key is
		// absent, so a stored 0 on any axis also leaves the scene position unchanged.
		if (PlayerPrefs.GetFloat ("level_" + SceneManager.GetActiveScene ().buildIndex + " " + gameObject.name + " posX") != 0) {
			if (PlayerPrefs.GetFloat ("level_" + SceneManager.GetActiveScene ().buildIndex + " " + gameObject.name + " posZ") != 0) {
				if (PlayerPrefs.GetFloat ("level_" + SceneManager.GetActiveScene ().buildIndex + " " + gameObject.name + " posY") != 0) {
					transform.position = new Vector3 (PlayerPrefs.GetFloat ("level_" + SceneManager.GetActiveScene ().buildIndex + " " + gameObject.name + " posX"), PlayerPrefs.GetFloat ("level_" + SceneManager.GetActiveScene ().buildIndex + " " + gameObject.name + " posY"), PlayerPrefs.GetFloat ("level_" + SceneManager.GetActiveScene ().buildIndex + " " + gameObject.name + " posZ"));
				}
			}
		}

		lb = GameObject.Find ("lightBeam");

		// Runs half a second later, after any restored position is in place.
		Invoke ("setCurrentTargetAtStart", 0.5f);

		lastFather = transform.parent;

		audioSource = GetComponent<AudioSource> ();
		cube_dragged = audioSource.clip;
		frameCount = Time.frameCount;

		cubeSmoke_ParticleSys = GameObject.Find ("Particle_System_Cube_Smoke").GetComponent<ParticleSystem>();
		cubeSmoke_ParticleSys.Play ();
		ParticleSystem.EmissionModule em_cubeSmoke = cubeSmoke_ParticleSys.emission;
		ParticleSystem.ShapeModule sm_cubeSmoke = cubeSmoke_ParticleSys.shape;
		// The shared smoke system takes its shape from this cube's mesh; emission stays off until
		// emitSmokes enables it.
		sm_cubeSmoke.skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer> ();
		
		em_cubeSmoke.enabled = false;
	}


	void FixedUpdate () {

		if (gameObject.tag == "cameraTargettable") {
			// Edge-triggered: the highlight is set only on the step the target changes to this
			// cube, and reset only on the step it moves away.
			if (sceneData.currentCameraTarget == transform && sceneData.currentCameraTarget != lastcurrentCameraTarget) {
				childRenderer.material.SetColor ("_EmissionColor", new Color (1f, 1f, 1f, 1f));
			} else if (sceneData.currentCameraTarget != transform && sceneData.currentCameraTarget == lastcurrentCameraTarget) {
				childRenderer.material.SetColor ("_EmissionColor", initColor);
			}
		}

		// A fall starts only when there is no ground under the center, no fall is under way, the
		// cube is on screen and 50 frames have passed since Awake.
		if (isGrounded () == false && !isFalling && !isOutOfScreen (transform.position) && (Time.frameCount - frameCount) > 50) {
			isFalling = true;
			hasLanded = false;
			transform.parent = father;
			targetRotation = transform.rotation;
			// The last step's displacement becomes the initial push of the fall.
			dropSpeed = transform.position - lastPos;
			Vector3 direction = dropSpeed.normalized;
			float maxVal = Mathf.Max (Mathf.Abs (direction.x), Mathf.Abs (direction.z));

			d = Vector3.Distance (lastPos, transform.position);
			// A jump over 50 units comes from a teleport such as a screen wrap, so the direction
			// is reversed.
			if (d > 50)
				direction *= -1;

			// The dominant horizontal axis picks the tip: for direction (0.8, 0, 0.6) x wins and x
			// > 0 gives -90 about z.
			if (Mathf.Abs (direction.x) == maxVal) {
				if (direction.x > 0) {
					targetRotation *= Quaternion.Euler (new Vector3 (0, 0, -90));
					fallingForward = false;
				}
				else {
					targetRotation *= Quaternion.Euler (new Vector3 (0, 0, 90));
					fallingForward = false;
				}
			}
			else {
				if (direction.z > 0) {
					targetRotation *= Quaternion.Euler (new Vector3 (90, 0, 0));

					// Only a move shorter than 5 units in +z counts as a forward fall.
					if (Vector3.Distance (transform.position, lastPos) < 5)
						fallingForward = true;
				}
				else {
					targetRotation *= Quaternion.Euler (new Vector3 (-90, 0, 0));
					fallingForward = false;
				}
			}

			if (fallingForward == false) {
				// Non-forward falls switch the cube (and the child of a camera target) to layer
				// 19; landing sets both to 23.
				gameObject.layer = 19;
				if (gameObject.tag == "cameraTargettable")
					transform.GetChild (0).gameObject.layer = 19;
			}
			playerAnimator.SetBool ("isGrabbing", false);
		}

		if (isFalling) {

			Vector3 pos = transform.position;
			// The push is doubled and applied only while under 10, then decays toward zero.
			if (dropSpeed.magnitude < 10)
				pos += dropSpeed * 2f;
			dropSpeed = Vector3.Lerp (dropSpeed, Vector3.zero, Time.deltaTime);

			// Forward falls drop in y; the others slide in -z. At gravity 10 the shift is 0.2
			// units.
			if (fallingForward)
				pos.y -= gravity * 0.02f;
			else
				pos.z -= gravity * 0.02f;
			
			transform.position = pos;
			transform.rotation = Quaternion.Lerp (transform.localRotation, targetRotation, Time.deltaTime * 4);

			gravity++;


			// Landing needs ground four half-depths ahead in z, ground under the center, no
			// earlier landing, and no overlap with the layers isTouchingSomething tests.
			if (isGrounded(new Vector3(transform.position.x, transform.position.y, transform.position.z + box.z * 4))) {
				if (isGrounded () && !hasLanded)
					if (!isTouchingSomething(transform.position, box))
						landing ();
			}
		}


		d = Vector3.Distance (lastPos, transform.position);
		// Smoke and sound need a move of more than 0.05 units while parented elsewhere; any other
		// step stops the clip.
		if (d > 0.05f && transform.parent != father) {
			if (!isEmittingSmoke) {
				isEmittingSmoke = true;
				StartCoroutine (emitSmokes ());

				
			}
			if (!audioSource.isPlaying && (Time.frameCount - frameCount) > 100){
					audioSource.clip = cube_dragged;
					audioSource.Play ();
				}
		} else {
			
			audioSource.Stop ();
		}

		// True only on the step the cube returns to its starting parent.
		if (transform.parent == father && lastFather != father) {
			moveToClosestEdgeScreen (transform.position);
		}


		// These must be stored last so the next step's comparisons see this step's values.
		lastPos = transform.position;
		lastFather = transform.parent;
		lastcurrentCameraTarget = sceneData.currentCameraTarget;
	}

	void OnTriggerEnter (Collider c) {
	}

	void OnCollisionStay(Collision c){
	}

	void OnCollisionExit (Collision c) {
	}

	IEnumerator fadeTo () {
		Color c = r.material.GetColor ("_EmissionColor");
		while (Mathf.Abs (c.r - startColor.r) > 0.1f) {
			c = Color.Lerp (c, startColor, Time.deltaTime * 4);
			r.material.SetColor ("_EmissionColor", c);
			yield return null;
		}
	}

	/// <summary>
	/// The default argument is the zero vector, so passing the world origin also falls back to the
	/// cube's own position; the line runs 5 units down against layer 8 only.
	/// </summary>
	bool isGrounded (Vector3 pos = new Vector3 ()) {
		if (pos == Vector3.zero)
			pos = transform.position;

		return Physics.Linecast (pos, new Vector3 (pos.x, pos.y - 5, pos.z), 1 << 8);
	}

	void landing () {
		gravity = 0;
		fallingForward = false;
		isFalling = false;
		mainCamera.SendMessage ("setQuake", 0.5f);
		GameObject.Find ("decorSmokeEmitter").SendMessage ("emitCubeSmokes", transform);
		// Resets the cube to identity rotation so it sits upright after the tip.
		transform.rotation = Quaternion.Euler (new Vector3 (0, 0, 0));
		gameObject.layer = 23;
		if (gameObject.tag == "cameraTargettable")
			transform.GetChild (0).gameObject.layer = 23;
		
		hasLanded = true;
	}

	void setCurrentTargetAtStart () {
		// Exact float equality on x and z, so the beam must sit precisely over the cube.
		if (lb.transform.position.x == transform.position.x) {
			if (lb.transform.position.z == transform.position.z) {
				mainCamera.GetComponent<cameraFollow_script> ().setTarget (transform);
				lb.SendMessage ("setCurrentTarget", transform);
				if (gameObject.tag == "cameraTargettable") {
					childRenderer.material.SetColor ("_EmissionColor", new Color (1f, 1f, 1f, 1f));
				}
			}
		}
	}

	IEnumerator emitSmokes () {

		ParticleSystem.EmissionModule em_cubeSmoke = cubeSmoke_ParticleSys.emission;
		em_cubeSmoke.enabled = true;

		cubeSmoke_ParticleSys.transform.position = new Vector3 (transform.position.x, transform.position.y - 1.5f, transform.position.z);

		// The loop continues while d stays above 0.1 and the cube is grounded; it starts at 0.05,
		// so a slower move ends it after one frame.
		while (d > 0.1f && isGrounded ()) {
			yield return null;
			cubeSmoke_ParticleSys.transform.position = new Vector3 (transform.position.x, transform.position.y - 1.5f, transform.position.z);
		}

		em_cubeSmoke.enabled = false;
		isEmittingSmoke = false;
	}

	/// <summary>
	/// Clamps value to [from2, to2] and maps it linearly onto [from, to]: Map(0, 10, 0, 2, 1)
	/// returns 5.
	/// </summary>
	float Map (float from, float to, float from2, float to2, float value) {
		if(value <= from2)
			return from;
		else if(value >= to2)
			return to;
		return (to - from) * ((value - from2) / (to2 - from2)) + from;
	}

	bool isTouchingSomething (Vector3 center = new Vector3(), Vector3 box = new Vector3()) {
		// Despite the names, the twelve points form six vertical segments spanning the box height:
		// one on each of the four vertical edges (a1 to a4) and one through the centers of the
		// back and front faces (b1, b2).
		Vector3 RIGHT_BOT_BACK = new Vector3(center.x - box.x, center.y + box.y, center.z - box.z);
		Vector3 RIGHT_BOT_FRONT = new Vector3(center.x + box.x, center.y + box.y, center.z - box.z);	
		Vector3 RIGHT_TOP_BACK = new Vector3(center.x - box.x, center.y + box.y, center.z + box.z);	
		Vector3 RIGHT_TOP_FRONT = new Vector3(center.x + box.x, center.y + box.y, center.z + box.z);
		
		Vector3 LEFT_TOP_BACK = new Vector3(center.x - box.x, center.y - box.y, center.z - box.z);
		Vector3 LEFT_TOP_FRONT = new Vector3(center.x + box.x, center.y - box.y, center.z - box.z); 		
		Vector3 LEFT_BOT_BACK = new Vector3(center.x - box.x, center.y - box.y, center.z + box.z);
		Vector3 LEFT_BOT_FRONT = new Vector3(center.x + box.x, center.y - box.y, center.z + box.z);

		Vector3 BACK_TOP = new Vector3(center.x, center.y - box.y, center.z - box.z);
		Vector3 BACK_BOT = new Vector3(center.x, center.y + box.y, center.z - box.z);
		Vector3 FRONT_TOP = new Vector3(center.x, center.y - box.y, center.z + box.z);
		Vector3 FRONT_BOT = new Vector3(center.x, center.y + box.y, center.z + box.z);

		// Any hit on one of these five layers, including 23 used by landed cubes, counts as
		// touching.
		int ground = (1 << 13) | (1 << 14) | (1 << 18) | (1 << 23) | (1 << 27);
		
		bool a1 = Physics.Linecast(RIGHT_BOT_BACK, LEFT_TOP_BACK, ground);
		bool a2 = Physics.Linecast(RIGHT_BOT_FRONT, LEFT_TOP_FRONT, ground);
		bool a3 = Physics.Linecast(RIGHT_TOP_BACK, LEFT_BOT_BACK, ground);
		bool a4 = Physics.Linecast(RIGHT_TOP_FRONT, LEFT_BOT_FRONT, ground);

		bool b1 = Physics.Linecast(BACK_TOP, BACK_BOT, ground);
		bool b2 = Physics.Linecast(FRONT_TOP, FRONT_BOT, ground);

		
		if (a1 || a2 || a3 || a4 || b1 || b2) {
			return true;
		}
		else {
			return false;
		}
	}

	bool isOutOfScreen (Vector3 pos) {
		float maxY = Screen.height;
		float maxX = Screen.width;

		Vector3 cubePos = Camera.main.WorldToScreenPoint (pos);

		float xOffSet = PlayerPrefs.GetFloat ("xOffSet");

		// xOffSet narrows the screen from both sides; the left and top tests allow an extra 30 px
		// margin.
		if (cubePos.x > maxX - xOffSet)
			return true;
		else if (cubePos.x + 30 < 0 + xOffSet)
			return true;
		else if (cubePos.y + 30 > maxY)
			return true;
		else if (cubePos.y < 0)
			return true;
		else
			return false;
	}

	void moveToClosestEdgeScreen (Vector3 pos) {
		float maxY = Screen.height;
		float maxX = Screen.width;

		Vector3 cubePos = Camera.main.WorldToScreenPoint (pos);

		float sizeY = Camera.main.orthographicSize * 2.0f;
		float sizeX = sizeY * Camera.main.aspect;


		Vector3 moveCube = transform.position;
		// Pixel margin: beyond it past an edge the cube wraps, within it near an edge it is nudged
		// inward.
		float diff = 60.5f;

		// Captured before the move so the player keeps the same offset from the cube.
		Vector3 distBetweenPlayerCube = sceneData.playerPos - transform.position;

		bool movePlayerAlso = false;

		// Pixels per world unit, used to turn a pixel overshoot into a world shift.
		float offSet = 21.180555f;

		float xOffSet = PlayerPrefs.GetFloat ("xOffSet");

		// Far off screen the cube jumps a full view width in x or twice the view height in z. Near
		// an edge it is pushed back by the overshoot: with width 1000, xOffSet 0 and screen x 980,
		// 1040 - 1000 = 40 px gives x -= 40 / 21.18 ≈ 1.89.
		if (cubePos.x - diff > maxX - xOffSet)
			moveCube.x -= sizeX;
		else if (cubePos.x + diff < 0 + xOffSet)
			moveCube.x += sizeX;

		else if (cubePos.y - diff > maxY)
			moveCube.z -= sizeY * 2f;
		else if (cubePos.y + diff < 0)
			moveCube.z += sizeY * 2f;

		else if (cubePos.x - diff < 0 + xOffSet) {
			moveCube.x -= (cubePos.x - diff + (0-xOffSet)) / offSet;
				movePlayerAlso = true;
		}
		else if (cubePos.x + diff > maxX - xOffSet) {
			moveCube.x -= (cubePos.x + diff - (maxX -xOffSet)) / offSet;
				movePlayerAlso = true;
		}

		else if (cubePos.y + diff > maxY) {
			moveCube.z -= (cubePos.y + diff - maxY) / offSet;
				movePlayerAlso = true;
		}
		else if (cubePos.y - diff < 0) {
			moveCube.z -= (cubePos.y - diff) / offSet;
			movePlayerAlso = true;
		}

		transform.position = moveCube;
		if (movePlayerAlso)
			player.transform.position = moveCube + distBetweenPlayerCube;
	}
}
