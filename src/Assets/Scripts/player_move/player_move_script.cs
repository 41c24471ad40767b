/*
 * Drives a Unity player character frame by frame. Update reads the joystick and buttons, works out
 * grounding, then calls inputHandler, movement, stateHandler and clothHandler in that order;
 * lastCatch then stores this frame's angle, grounding, Animator state and position so the next
 * frame can detect edges such as "just left the ground" or "just left the dash". Those methods
 * only set dir and speed, and FixedUpdate turns them into Rigidbody velocity, adds the growing
 * fall gravity and keeps the shadow under the player. The Animator's current state hash is the
 * main mode switch, with flags like fallingForward, landingFlag and isGrabbing picking sub-cases.
 * Collision and trigger callbacks snap the player onto platforms, bounce dashes off walls and wrap
 * the player to the neighbouring screen, respawning once outOfScreenCount exceeds one.
 */
using UnityEngine;
using System.Collections;

public class player_move_script : MonoBehaviour {

	/// <summary>
	/// dir is the planar move direction: dir.x drives world x and dir.y drives world z in
	/// FixedUpdate, so it is never a screen-space vector.
	/// </summary>
	Vector2 joystick, dir;
	Vector3 lastPos, startPos = new Vector3 (0, 0, 0);
	/// <summary>
	/// speed is the scalar that FixedUpdate multiplies by dir; maxSpeed starts at 23 and is
	/// reshaped every frame from stick magnitude, and timerAttackLimit is the current sword
	/// cooldown, switching between 0.2 and 0.7 seconds.
	/// </summary>
	float lastAngle, angle, speed, maxSpeed = 23, dashingSpeed, attackingSpeed, timerAttackLimit = 0.2f;
	Rigidbody rb;
	Collider c;
	bool isGrounded, lastIsGrounded, fallingForward;
	/// <summary>
	/// gravity is not a constant: FixedUpdate adds to it every fixed step spent in the falling
	/// state and sets it back to 0 in any other state, so its size measures how long the fall has
	/// lasted.
	/// </summary>
	float gravity;
	Animator anim;

	/// <summary>
	/// Knockback speed used while the damage event (eventIndex 1) plays; setHealth overwrites it
	/// with the caller's value.
	/// </summary>
	[HideInInspector] public float damageSpeed = -5;
	float timerAttack;

	public Cloth cape;
	public Cloth robe;

	/// <summary>
	/// Full-path hashes of Animator states, filled once in Start and compared against currentState,
	/// which Update reads from layer 0 every frame.
	/// </summary>
	int currentState, actionState, fallingState, lastState, deathState, deadState, endState, leavingLevelState,
    attackingState, eventState, grabState, bendingBowState, bowBendedState, firingBowState;

	/// <summary>
	/// Once endOfLevelReached is set, Update skips all input and movement and only runs the
	/// end-of-level glide.
	/// </summary>
	bool endOfLevelReached, lastRayCastHit, hasCrossScreenDashing;
	/// <summary>
	/// Counts falls out of the bottom of the screen; it is reset in isGroundedEvent when the player
	/// stays grounded, and OnTriggerExit respawns the player when it is above one.
	/// </summary>
	int outOfScreenCount;
	float outOfScreenCountTimer;

	public AudioClip[] outOfScreenSounds;
	AudioSource audioSource;
	public AudioClip bounceSound, wallHitSound;

	GameObject smokeEmitter;
	public GameObject runSmoke;
	TrailRenderer dash_TrailRenderer;
	/// <summary>
	/// Last safe position, set by initRespawnPos from the previous frame's position whenever the
	/// player leaves a platform.
	/// </summary>
	Vector3 respawnPos;
	Camera playerCam;
	Transform hb;

	// SWORD
	GameObject handSword, backSword;
	public bool hasSword;
	[HideInInspector] public float arrowSpeed;

	// BOW
	GameObject handBow, backBow;
	public bool hasBow;

	GameObject lightBeam;

	// GRAB
	Vector2 grabbingDir;
	Transform currentGrab;
	/// <summary>
	/// Half extents of the grabbed cube's renderer bounds, passed to checkOutOfScreenColl as the
	/// probe box while pushing.
	/// </summary>
	Vector3 currentGrabBox;
	/// <summary>
	/// Child object reused as a copy of the grabbed cube placed one screen away; it is only active
	/// while a "pushCube" is held.
	/// </summary>
	GameObject fakeGrab;
	/// <summary>
	/// Parent the grabbed cube had before it was attached to the player; dropGrabbedObject restores
	/// it.
	/// </summary>
	Transform cgFather;

	/// <summary>
	/// Point the player turns toward during the sword event; Vector3.zero means no target and is
	/// skipped in movement.
	/// </summary>
	[HideInInspector] public Vector3 lookAtTarget;
	/// <summary>
	/// Speed used during eventIndex 4; playEventAnim sets it to -5 unless a non-zero recoil is
	/// passed.
	/// </summary>
	[HideInInspector] public float recoilHitSword = 0;
	Vector3 damageRotationEulerAngles;

	Transform popUp;
	Camera mainCamera;

	// LANDING
	bool landingFlag;
	/// <summary>
	/// Frame number when Start ran; FixedUpdate skips screen-edge clamping for the first 55 frames
	/// after it.
	/// </summary>
	int frameCount;
	/// <summary>
	/// Height added per frame while leaving the level; Update lerps it slowly upward from 0.1
	/// toward 0.5.
	/// </summary>
	float endLevelUpSpeed = 0.1f;
	Collider lastPlatStepped, currentPlat;
	/// <summary>
	/// Height of the collider's bottom above the top of the platform below, kept by
	/// CalculateDistToGround; it keeps its old value when nothing is below.
	/// </summary>
	float distToGround;
	/// <summary>
	/// Where a fall should stop, computed by calculateLandingPos; Vector3.zero means no landing
	/// spot is known and is checked before use.
	/// </summary>
	Vector3 screenLandingPos, lastVelocity;
	/// <summary>
	/// True while one of the landing coroutines is waiting, which stops movement from switching to
	/// fallingForward at the same time.
	/// </summary>
	bool waitIsTouchingSomethingIsRunning;
	bool pushedUpFlag, fallingForwardFlag, putOnFloorFlag;
	/// <summary>
	/// startAnim slows the fallingForward gravity tenfold until the first landing;
	/// updateShadowPlayer lets FixedUpdate move the shadow and is cleared while a screen landing is
	/// being computed.
	/// </summary>
	bool startAnim = true, updateShadowPlayer = true;
	Transform shadowPlayer;

	GameObject ghostMaster;

	// TRANSITION
	ParticleSystem transition_ParticleSys, transitionDust_ParticleSys, landing_ParticleSys;

	/// <summary>
	/// Runs once: caches components and scene objects by name, hashes the Animator state names,
	/// starts the player in the falling state 15 units above startPos, and arms the particle
	/// systems with emission switched off.
	/// </summary>
	void Start () {

		// GET BUILT-IN SCRIPTS
		anim = transform.GetChild (0).GetComponent<Animator> ();
		rb = GetComponent<Rigidbody> ();
		c = GetComponent<Collider> ();
		dash_TrailRenderer = GameObject.Find ("player_trail").GetComponent<TrailRenderer> ();
		hb = GameObject.Find ("hb").transform;
		// dir (0, -1) means moving toward negative world z, which the player starts facing.
		dir.Set (0, -1); // start direction is player's forward

		// ANIMATOR ACTIONS STATES INIT
		actionState = Animator.StringToHash ("BaseLayer.player_actions");
		fallingState = Animator.StringToHash ("BaseLayer.player_falling");
		deathState = Animator.StringToHash ("BaseLayer.player_dying");
		deadState = Animator.StringToHash ("BaseLayer.player_dead");
		leavingLevelState = Animator.StringToHash("BaseLayer.player_leavingLevel");
		endState = Animator.StringToHash("BaseLayer.player_end");
		attackingState = Animator.StringToHash("BaseLayer.player_attacking");
		eventState = Animator.StringToHash("BaseLayer.player_events");
		grabState = Animator.StringToHash("BaseLayer.player_grab");
		bendingBowState = Animator.StringToHash("BaseLayer.player_bendingBow");
		bowBendedState = Animator.StringToHash("BaseLayer.player_bowBended");
		firingBowState = Animator.StringToHash("BaseLayer.player_firingBow");

		// AUDIO INIT
		audioSource = GetComponent<AudioSource> ();

		// CAMERA INIT
		playerCam = GameObject.Find ("playerCam").GetComponent<Camera> ();

		// POP UP INIT
		popUp = GameObject.Find ("PopUp").transform;

		// SMOKE INIT
		smokeEmitter = GameObject.Find ("smokeEmitter");

		// BaseLayer Animator START
		anim.Play ("player_falling");
		// Starting in the falling state with fallingForward makes FixedUpdate pull the player down
		// in y, using the slow startAnim gravity until the first landing.
		fallingForward = true;
		// sceneData fields are how other scripts read the player's falling state, position,
		// collider and grab.
		sceneData.playerIsFalling = true;

		// INIT PLAYER POSITIONS ON BEGINNING
		transform.position = new Vector3 (transform.position.x, startPos.y + 15, transform.position.z);

		// GET MAIN CAMERA
		mainCamera = GameObject.Find ("Main Camera").GetComponent<Camera> ();

		// SHADOW INIT
		shadowPlayer = GameObject.Find("shadowPlayer").transform;

		// SWORD INIT
		timerAttack = Time.fixedTime;
		handSword = GameObject.Find("sword");
		backSword = GameObject.Find("backSword");
		handBow = GameObject.Find("bow");
		backBow = GameObject.Find("backBow");
		// Both weapons start holstered; switchActiveSword and switchActiveBow show the back models
		// only when the matching has-flag allows.
		switchActiveSword (false);
		switchActiveBow (false);

		// CHECK IF LIGHT IS IN THE LEVEL
		if (GameObject.Find ("lightBeam") != null) {
			lightBeam = GameObject.Find ("lightBeam");
			// With the light at index 0, its child 4 renderer and child 1 object stay hidden until
			// the first screen crossing in OnTriggerExit turns them back on.
			if (lightBeam.GetComponent<moveLight_script> ().index == 0) {
				lightBeam.transform.GetChild (4).GetComponent<MeshRenderer> ().enabled = false;
				lightBeam.transform.GetChild (1).gameObject.SetActive (false);
			}
		}

		// GRAB START
		fakeGrab = transform.GetChild (2).gameObject;
		fakeGrab.SetActive (false);

		// CHECK IF SWORD OR BOW ARE ACTIVATED
		if (lightBeam != null && lightBeam.GetComponent<moveLight_script>().followingTarget) {
			handSword.SetActive (false);
			// This deep child of the model is switched on together with hasSword when the light is
			// already following a target.
			transform.GetChild (0).GetChild (2).GetChild (1).GetChild (0).gameObject.SetActive (true);
			hasSword = true;
		} else if (!(hasSword)) {
			handSword.SetActive (false);
			backBow.SetActive (false);
			transform.GetChild (0).GetChild (2).GetChild (1).GetChild (0).gameObject.SetActive (false);
		}
		if (!(hasBow)) {
			backBow.SetActive (false);
			handBow.SetActive (false);
		}

		// Publishes the position at once so readers of sceneData see a value before the first
		// Update.
		sceneData.playerPos = transform.position;
		sceneData.playerCollider = GetComponent<Collider> ();

		ghostMaster = GameObject.Find ("ghostMaster");

		// TRANSITION PARTICLES SYSTEM
		transition_ParticleSys = GameObject.Find ("Particle_System_Screen_Transition").GetComponent<ParticleSystem> ();
		// Each system is started now with emission disabled, so EmitTransitionParticle only has to
		// toggle emission to spray particles shaped on this object's SkinnedMeshRenderer.
		transition_ParticleSys.Play ();
		var tr_EmissionModule = transition_ParticleSys.emission;
		var tr_shape = transition_ParticleSys.shape;
		tr_shape.skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer> ();
		tr_EmissionModule.enabled = false;

		transitionDust_ParticleSys = GameObject.Find ("Particle_System_Screen_Transition_solidDust").GetComponent<ParticleSystem> ();
		transitionDust_ParticleSys.Play ();
		var tr_d_EmissionModule = transitionDust_ParticleSys.emission;
		var tr_d_shape = transitionDust_ParticleSys.shape;
		tr_d_shape.skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer> ();
		tr_d_EmissionModule.enabled = false;

		landing_ParticleSys = GameObject.Find ("Particle_System_Landing").GetComponent<ParticleSystem> ();
		landing_ParticleSys.Play ();
		var land_EmissionModule = landing_ParticleSys.emission;
		var land_shape = landing_ParticleSys.shape;
		land_shape.skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer> ();
		land_EmissionModule.enabled = false;

		// Stored so FixedUpdate can wait 55 frames before applying screen-edge clamping.
		frameCount = Time.frameCount;
	}

	/// <summary>
	/// Shows the hand sword and its model child, then plays the sword-pickup event (eventIndex 0)
	/// with the player turning toward the main camera.
	/// </summary>
	void ActivateSword () {
		handSword.SetActive (true);
		backBow.SetActive (true);

		transform.GetChild(0).GetChild(2).GetChild(1).GetChild(0).gameObject.SetActive(true);
		transform.GetChild(0).GetChild(2).GetChild(1).GetChild(0).GetChild(3).gameObject.SetActive(false);

		anim.SetFloat ("eventIndex", 0);
		anim.Play ("player_events");
		lookAtTarget = mainCamera.transform.position;
	}

	/// <summary>
	/// Reads the Animator state first because every later step branches on it; when the level is
	/// over only the glide runs, and when dying, dead or paused (timeScale 0) nothing but the
	/// shared data update runs.
	/// </summary>
	void Update () {
		
		currentState = anim.GetCurrentAnimatorStateInfo (0).fullPathHash;
		if (endOfLevelReached) {
			
			// Target keeps the player's own height so the glide only moves in x and z toward the
			// light beam.
			Vector3 newTargetPos = new Vector3(lightBeam.transform.position.x, transform.position.y, lightBeam.transform.position.z);
			if (currentState == endState) {
				// Lerp with factor deltaTime*2 covers a fixed fraction of the remaining distance
				// each frame, slowing as it closes in.
				transform.position = Vector3.Lerp(transform.position, newTargetPos, Time.deltaTime * 2.0f);
			}
			else if (currentState == leavingLevelState) {
				// lastState still holding endState means this is the first frame of leaving the
				// level, so the fade starts just once, two seconds later.
				if (lastState == endState) {
					Invoke("fadeToWhite", 2.0f);
				}
				// The menu child 2 is shown only after the player has risen to y 35, and only if
				// neither menu child 2 nor child 3 is already showing.
				if(transform.position.y >= 35 && !GameObject.Find("menu").transform.GetChild(2).gameObject.activeInHierarchy  && !GameObject.Find("menu").transform.GetChild(3).gameObject.activeInHierarchy) {
					GameObject.Find("menu").transform.GetChild(2).gameObject.SetActive(true);
				}

				if (endLevelUpSpeed < 4) {
					endLevelUpSpeed = Mathf.Lerp(endLevelUpSpeed, 0.5f, 0.025f * Time.deltaTime);
				}
				// newTargetPos already holds the current y, so this adds endLevelUpSpeed on top of
				// it every frame and the player keeps climbing.
				transform.position = newTargetPos + Vector3.up * endLevelUpSpeed;
			}
		} else if (currentState != deathState && currentState != deadState && Time.timeScale != 0) {
			// calculate joystick direction
			joystick = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));

			// Grounded means any collider on layer 8 lies within 100 units straight below,
			// whatever the gap.
			isGrounded = Physics.Linecast(transform.position, new Vector3(transform.position.x, transform.position.y - 100f, transform.position.z), 1 << 8);
			if (currentState == fallingState) {
				sceneData.setPlayerIsFalling(true);
			} else {
				sceneData.setPlayerIsFalling(false);
			}
			// Call order matters: distToGround must be fresh for the grounding edge checks, input
			// sets state that movement reads, and stateHandler works from the velocity FixedUpdate
			// produced.
			CalculateDistToGround();
			isGroundedEvent();
			inputHandler();
			movement();
			stateHandler();
			clothHandler();
		}
		sceneData.playerPos = transform.position;
		sceneData.currentGrab = currentGrab;
		// Must run last so next frame's lastIsGrounded, lastState, lastAngle and lastPos describe
		// this frame.
		lastCatch();
	}

	/// <summary>
	/// Converts dir and speed into Rigidbody velocity, adds fall gravity, and sizes and places the
	/// ground shadow.
	/// </summary>
	void FixedUpdate () {
		// integrate input (apply velocity)
		Vector3 realVelocity = rb.velocity;
		Vector2 screenPoint = Camera.main.WorldToScreenPoint (transform.position);

		// MOVEMENT CLAMPING in SCREEN
		if (!(anim.GetBool("isGrabbing")) && Time.frameCount - frameCount > 55 &&
			checkOutOfScreenColl ()) {

			// Screen margins of 16 px (plus the stored xOffSet) on the sides and 14 px top and
			// bottom; at a margin only the outward component of dir is removed, and only when
			// checkOutOfScreenColl finds the next screen blocked.
			float xOffSet = PlayerPrefs.GetFloat ("xOffSet");
			float xSide = 16;
			float ySide = 14;

			// Constrain the player's position
			if (screenPoint.x < (xSide + xOffSet)) {
				// Example: near the left margin, dir.x of -0.7 is clamped to 0 and the player
				// stops there, while dir.x of 0.7 still moves inward.
				dir.x = Mathf.Clamp (dir.x, 0, 1);
			} else if (screenPoint.x > (Screen.width - (xSide + xOffSet))) {
				dir.x = Mathf.Clamp (dir.x, -1, 0);
			}
			if (screenPoint.y < ySide) {
				dir.y = Mathf.Clamp (dir.y, 0, 1);
			} else if (screenPoint.y > (Screen.height - ySide)) {
				dir.y = Mathf.Clamp (dir.y, -1, 0);
			}
		}

		realVelocity.x = dir.x * speed;
		// Map turns |dir.y| into a z boost: 0.5 or less gives 1.0, 0.75 gives 1.25, 1 gives 1.5,
		// so movement along z is faster than the same input along x.
		float scaleSpeed = Map (1.0f, 1.5f, 0.5f, 1, Mathf.Abs (dir.y));
		realVelocity.z = dir.y * speed * scaleSpeed;

		// Without fallingForward the fall happens across the screen in negative z with y held
		// still; with it the fall is real, downward in y.
		if(!fallingForward) {
			realVelocity.z -= gravity;
			realVelocity.y = 0;
		} else {
			// REGULATE GRAVITY IN RESPAWN
			if (startAnim) {
				// During the opening drop gravity acts at a tenth of its normal forward-fall
				// strength.
				realVelocity.y -= gravity * 0.01f;
			} else {
				realVelocity.y -= gravity * 0.1f;
			}
		}

		// REGULATE FALLING X-DIRECTION to avoid stucking
		if (currentState == fallingState) {
			// While falling, dir decays by 8% per fixed step and gravity grows by 2 (falling
			// across z) or 0.5 (falling in y); outside the falling state gravity is cleared.
			dir.x *= 0.92f;
			dir.y *= 0.92f;
			if (!fallingForward) {
				gravity += 2f;
			} else {
				gravity += 0.5f;
			}
		} else {
			gravity = 0;
		}

		rb.velocity = realVelocity;

		// Map below returns 1.5 at distance 2.5 or less and 0.8 at maxShadowSize or more; for
		// example, grounded with max 10 and a 6.25 gap gives 1.5 - 0.7 * 0.5 = 1.15.
		float maxShadowSize = 60;

		CalculateDistToGround ();
		float distanceBetweenPlayerAndShadow = Vector3.Distance(transform.position, shadowPlayer.position);

		// Set shadow size between a range and a multiplier
		if (isGrounded && currentState != fallingState) {
			// On solid ground only the vertical gap counts and the far limit drops to 10, so the
			// shadow shrinks faster.
			distanceBetweenPlayerAndShadow = transform.position.y - shadowPlayer.position.y;
			maxShadowSize = 10;
		}
		float shadowScale = Map(1.5f, 0.8f, 2.5f, maxShadowSize, distanceBetweenPlayerAndShadow);

		shadowPlayer.localScale = Vector3.one * shadowScale;

		if (updateShadowPlayer) {
			// The shadow sits distToGround below the collider's bottom, plus one unit, which puts
			// it on the platform surface.
			shadowPlayer.position = new Vector3 (transform.position.x, transform.position.y - (distToGround + offSetY () - 1), transform.position.z);
		}
	}
		
	/// <summary>
	/// Reacts to grounding edges using lastIsGrounded from the previous frame.
	/// </summary>
	void isGroundedEvent () {
		// Staying grounded outside a fall or dash clears the out-of-screen count and the
		// cross-screen dash flag.
		if (isGrounded && lastIsGrounded && currentState != fallingState && currentState != actionState) {
			outOfScreenCount = 0;
			hasCrossScreenDashing = false;
		} else if (!isGrounded && lastIsGrounded && currentState != fallingState) {
			
			// falling when your sword or bow are activated
			if (anim.GetBool ("isGrabbing") || usingBow() || currentState == attackingState) {
				// While grabbing, aiming the bow or attacking, walking off an edge becomes a plain
				// fall with weapons holstered and any grab released.
				if (!isGrounded) {
					anim.Play ("player_falling");
				}
				switchActiveSword (false);
				switchActiveBow (false);
				if (anim.GetBool ("isGrabbing")) {
					dropGrabbedObject ();
				}
			}

			// DASH
			else if (currentState != actionState) {
				
				// TRANSFORM STAR SO FORWARD
				if (transform.childCount >= 4 && transform.GetChild(3) != null) {
					// Child 3, if present, is moved under the pop-up object so it does not travel
					// with the player.
					transform.GetChild(3).parent = popUp;
				}


				// dampDir is 1.0 for |dir.y| of 0.5 or less and 0.6 at 1, so dashes along z are
				// shorter.
				float dampDir = Map (1.0f, 0.6f, 0.5f, 1f, Mathf.Abs (dir.y));
				// dampSpeed maps speed 0..10 to 0.4..1; for example, running at 23 along x gives
				// 35 * 1 * 1 = 35, while holding rightButton or being nearly still uses 20
				// instead.
				float dampSpeed = Map (0.4f, 1f, 0, 10, speed);	// percentage factor

				if (Input.GetButton ("rightButton") || speed <= 0.8f) {
					dashingSpeed = 20 * dampDir * dampSpeed;
				} else {
					dashingSpeed = 35 * dampDir * dampSpeed;
				}
				// Walking off an edge starts dash index 0 with the speed just computed.
				playActionAnim (0);
			}

			// RESPAWN POSITION
			RaycastHit hit;
			// Probes for a platform (layers 8 or 23) below a point 0.6 behind last frame's
			// position, and the hit collider becomes lastPlatStepped.
			bool lastRayCastHit = Physics.Raycast (lastPos - transform.forward * 0.6f, -Vector3.up, out hit, 100f, 1 << 8 | 1 << 23);
			initRespawnPos (hit.collider);

			switchActiveSword (false);
			switchActiveBow (false);
		}
	}

	/// <summary>
	/// Handles at most one button action per frame: the branches form one else-if chain, so an
	/// earlier match blocks every later one.
	/// </summary>
	void inputHandler () {

		// Button Start
		if (Input.GetButtonDown ("aButton") && currentState != fallingState && currentState != actionState && currentState != eventState &&
			!anim.GetBool ("isGrabbing") && !usingBow()) {
		}

		// Button B: BOW
		else if (Input.GetButtonDown ("bButton") && currentState != actionState && currentState != eventState && isGrounded &&
			!anim.GetBool ("isGrabbing") && currentState != attackingState && hasBow && currentState != fallingState) {

			// Pressing B starts drawing the bow; arrowSpeed restarts at 0 and movement raises it
			// by 1 per frame while aiming.
			arrowSpeed = 0f;
			anim.SetBool ("fireArrow", false);
			anim.Play ("player_bendingBow");
			switchActiveBow (true);
			switchActiveSword (false);

		} else if (Input.GetButtonUp ("bButton") && usingBow ()) {
			// Releasing B only fires once the bended state is reached; releasing earlier returns
			// to idle, walking or running according to speed.
			if (currentState == bowBendedState) {
				anim.SetBool ("fireArrow", true);
				dir = new Vector2 (transform.forward.x, transform.forward.z);
				if (checkOutOfScreenColl() == false) {
					// Negative speed along the facing direction pushes the player backward as
					// recoil, but only when the neighbouring screen isn't blocked.
					speed = -20;
				}
			} else {
				anim.Play ("player_idle");
				anim.SetInteger ("state", 0);
				if (speed > 10 && speed <= 18) {
					anim.Play ("player_walking");
					anim.SetInteger ("state", 1);
				} else if (speed > 18) {
					anim.Play ("player_running");
					anim.SetInteger ("state", 2);
				}
			}
		}
			
		// Button X: SWORD
		else if (Input.GetButtonDown ("xButton") && distToGround < 0.1f && currentState != fallingState && isGrounded && currentState != eventState && lastIsGrounded && Time.fixedTime - timerAttack > timerAttackLimit &&
			!anim.GetBool ("isGrabbing") && !usingBow() && hasSword) {

			// The sword branch requires standing on the ground (distToGround under 0.1, grounded
			// now and last frame) and the cooldown timerAttackLimit to have passed.
			switchActiveSword (true);
			switchActiveBow (false);

			// COMBO ATTACK
			if (Time.fixedTime - timerAttack < 0.7f) {
				// Combo: a press 0.2 to 0.7 s after the last attack raises attackIndex to 1 and
				// the cooldown to 0.7; the next press then comes at least 0.7 s later, fails this
				// test and starts over at 0, so a combo has at most two hits.
				anim.SetFloat ("attackIndex", anim.GetFloat ("attackIndex") + 1);
				timerAttackLimit = 0.7f;
				if (anim.GetFloat ("attackIndex") > 1) {
					anim.SetFloat ("attackIndex", 0);
					timerAttackLimit = 0.2f;
				}
			} else {
				anim.SetFloat ("attackIndex", 0);
				timerAttackLimit = 0.2f;
			}

			if (joystick.magnitude > 0.5f) {
				// Atan2(x, y) measures the angle from world +z toward +x, matching the y-axis
				// Euler rotation used next.
				angle = Mathf.Atan2(joystick.x, joystick.y);
				transform.eulerAngles = new Vector3 (0, angle * Mathf.Rad2Deg, 0);
			}

			// The timer is stamped after the combo check so the check compares against the
			// previous attack.
			timerAttack = Time.fixedTime;
			anim.Play("player_attacking", 0, 0f);

			// Lunges at attackingSpeed 40 only if ground exists 2.2 units ahead within 1.2
			// collider offsets below; otherwise it attacks in place.
			Vector3 newPos = transform.position + transform.forward * 2.2f;
			bool check = Physics.Raycast (newPos, -Vector3.up, offSetY() * 1.2f, (1 << 8) | (1 << 23));
			if (check) {
				attackingSpeed = 40f;
			} else {
				attackingSpeed = 0f;
			}
			// With no stick input the lunge follows the facing direction.
			if (joystick.magnitude == 0) {
				dir.Set(transform.forward.x, transform.forward.z);
			}
		}

		// Button Y: PUSH
		else if (Input.GetButtonDown ("yButton") && isGrounded && currentState != actionState && currentState != eventState && currentState != fallingState
			&& !usingBow() && currentState != attackingState) {

			RaycastHit hit;
			// The grab ray only hits these layers and reaches 3 units along the current angle.
			int layers = (1 << 13) | (1 << 14) | (1 << 16) | (1 << 18) | (1 << 23);
			bool grabbingFlag = Physics.Raycast (transform.position, new Vector3 (Mathf.Sin (angle), 0, Mathf.Cos(angle)), out hit, 3f, layers);

			if (grabbingFlag) {
				anim.Play("player_grab");
				anim.SetBool ("isGrabbing", true);

				// Half extents of the object and full extents of the player are used to place the
				// player just outside the object's face.
				Vector3 dimensionsObj = hit.collider.bounds.size * 0.5f;
				Vector3 dimensionsPlayer = c.bounds.size * 1f;
				// Decides which side of the object the player stands on: left or right when
				// outside its x extent, otherwise front or back by z, then turns to face it and
				// records the push axis in grabbingDir.
				Vector3 finalPos = transform.position;

				// FIND WHERE PLAYER IS
				if (transform.position.x < hit.transform.position.x - dimensionsObj.x) {
					grabbingDir.Set (1, 0);
					transform.eulerAngles = new Vector3 (0, 90f, 0);
					finalPos.x = hit.transform.position.x - (dimensionsObj.x + dimensionsPlayer.x);
				} else if (transform.position.x > hit.transform.position.x + dimensionsObj.x) {
					grabbingDir.Set (-1, 0);
					dir.y = 0;
					transform.eulerAngles = new Vector3 (0, -90f, 0);
					finalPos.x = hit.transform.position.x + (dimensionsObj.x + dimensionsPlayer.x);

				} else if (transform.position.z > hit.transform.position.z) {
					transform.eulerAngles = new Vector3 (0, 180f, 0);
					grabbingDir.Set (0, -1);
					finalPos.z = hit.transform.position.z + (dimensionsObj.z + dimensionsPlayer.z * 2);

				} else {
					transform.eulerAngles = new Vector3 (0, 0, 0);
					grabbingDir.Set (0, 1);
					finalPos.z = hit.transform.position.z - (dimensionsObj.z + dimensionsPlayer.z);
				}
				transform.position = finalPos;
				// Grabbing always starts from a standstill.
				speed = 0;
				dir.Set (0, 0);

				switchActiveSword (false);
				switchActiveBow (false);

				// GO GRAB SOMETHING
				string objName = hit.collider.gameObject.name;
				// Only objects whose name starts with "pushCube" are attached; other hits still
				// put the player in the grab pose.
				string objNClipped = objName.Substring(0, 8);
				if (objNClipped == "pushCube") {
					cgFather = hit.collider.gameObject.transform.parent;
					currentGrab = hit.transform;
					// Parenting the cube to the player makes it move with the player's velocity
					// until dropGrabbedObject gives it back to cgFather.
					currentGrab.transform.parent = transform;
					currentGrabBox = currentGrab.GetComponent<Renderer> ().bounds.size * 0.5f;
					fakeGrab.SetActive (true);

					// CALCOLI PER LO SPOSTAMENTO DEL FAKE GRAB
					Vector3 newDistance = currentGrab.position;
					// The copy is set one screen away against the push direction: a full
					// orthographic width in x, or twice the orthographic height in z, the same
					// step OnTriggerExit uses to wrap the player.
					float orthographicHeight = Camera.main.orthographicSize * 2;
					float orthographicWidth = orthographicHeight * Camera.main.aspect;
					if (grabbingDir.x == 1) {
						newDistance.x -= orthographicWidth;
					} else if (grabbingDir.x == -1) {
						newDistance.x += orthographicWidth;
					} else if (grabbingDir.y == 1) {
						newDistance.z -= orthographicHeight * 2;
					} else if (grabbingDir.y == -1) {
						newDistance.z += orthographicHeight * 2;
					}

					// INIT FAKE GRAB
					fakeGrab.name = "fakeGrab (" + currentGrab.name + ")";
					Mesh originalMesh = currentGrab.GetComponent<MeshFilter> ().sharedMesh;
					// The mesh is cloned so that dropGrabbedObject can destroy the copy without
					// touching the cube's shared mesh.
					Mesh customMesh = Object.Instantiate (originalMesh);
					fakeGrab.GetComponent<MeshFilter> ().sharedMesh = customMesh;
					fakeGrab.transform.position = newDistance;
					fakeGrab.transform.localScale = currentGrab.transform.localScale;
					fakeGrab.transform.rotation = currentGrab.transform.rotation;

					fakeGrab.transform.parent = transform;

					fakeGrab.GetComponent<fakeGrab_script> ().linkedObj = currentGrab;
					fakeGrab.GetComponent<fakeGrab_script> ().father = cgFather;

					// Reading Renderer.material gives each renderer its own material instance, so
					// the emission and metallic changes don't alter the real cube;
					// dropGrabbedObject destroys this instance.
					fakeGrab.GetComponent<Renderer> ().material = currentGrab.GetComponent<Renderer>().material;
					fakeGrab.GetComponent<Renderer> ().material.SetColor ("_EmissionColor", new Color (5, 5, 5));
					fakeGrab.GetComponent<Renderer> ().material.SetFloat ("_Metallic", 0f);

					// The copy shares the cube's layer so physics and isTouchingSomething treat it
					// like the real cube.
					fakeGrab.layer = currentGrab.gameObject.layer;
				}
			}
		} else if (Input.GetButtonUp ("yButton")) {
			// Releasing Y always ends the grab pose, and the cube is returned only if one is held.
			anim.SetBool ("isGrabbing", false);
			if (currentGrab != null) {
				dropGrabbedObject ();
			}
		} else if (Input.GetButton ("yButton")) {

			// if cube's gone to a different father and button is pressed then reparent it
			if (currentGrab != null) {
				// While Y is held, a cube still parented to the player keeps the grab animation
				// going; a layer-18 cube taken by another parent ends the grab pose instead.
				if (currentGrab.transform.parent == transform && currentState != grabState) {
					anim.Play ("player_grab");
				} else if (currentGrab.transform.parent != transform && anim.GetBool ("isGrabbing") && currentGrab.gameObject.layer == 18) {
					anim.SetBool ("isGrabbing", false);
				}
			}
		} else if (!Input.GetButton ("yButton")) {

			// if player's forward direction has changed and button is not pressed
			if (currentGrab != null && currentGrab.transform.parent == transform) {
				// Without Y held, a cube still parented to the player is dropped.
				dropGrabbedObject ();
			}
		}
	}

	// base drop state when releasing button
	void dropGrabbedObject () {
		// Resets the copy, frees the cloned mesh and material, and reparents the cube to cgFather;
		// it expects currentGrab to be set.
		fakeGrab.name = "fakeGrab";
		fakeGrab.GetComponent<fakeGrab_script> ().linkedObj = null;
		fakeGrab.GetComponent<fakeGrab_script> ().father = null;

		fakeGrab.SetActive (false);
		Destroy (fakeGrab.GetComponent<MeshFilter> ().sharedMesh);
		Destroy (fakeGrab.GetComponent<Renderer> ().material);
		currentGrab.transform.parent = cgFather;
		currentGrab = null;
	}

	/// <summary>
	/// Waits while the player still overlaps a wall-type collider near the ground, then lands if
	/// grounded; landingFlag is set first so landing() skips the animation and gravity part.
	/// </summary>
	IEnumerator waitIsTouchingSomething () {
		waitIsTouchingSomethingIsRunning = true;
		// The probe box uses the collider's full width and depth but half its height, centred on
		// the pivot.
		while (isTouchingSomething(transform.position, new Vector3 (c.bounds.size.x, c.bounds.size.y * 0.5f, c.bounds.size.z)) && distToGround < 0.2f) {
			yield return null;
		}
		if (isGrounded) {
			waitIsTouchingSomethingIsRunning = false;
			landingFlag = true;
			fallingForwardFlag = false;
			landing ();
		}
	}

	/// <summary>
	/// Used when the player lands on a platform while still high above it: waits until the fall has
	/// moved far enough in z, then snaps onto the surface.
	/// </summary>
	IEnumerator landDown () {
		waitIsTouchingSomethingIsRunning = true;

		// The landing spot is the platform top directly below, 2 units further toward negative z.
		Vector3 landingPos = new Vector3(transform.position.x, transform.position.y - distToGround, transform.position.z - 2);
		float diffY = distToGround;
		bool wait = true;

		while (wait) {
			// Example: distToGround 3 at z 10 gives landing z 8 and a limit of z + 5.4, so the
			// snap happens once z drops below 2.6, moving the player to the surface height at z 8.
			Vector3 limit = new Vector3(transform.position.x, transform.position.y, transform.position.z + diffY * 1.8f);
			if (limit.z < landingPos.z) {
				transform.position = new Vector3(transform.position.x, landingPos.y, landingPos.z);
				wait = false;
			}
			yield return null;
		}

		while (isTouchingSomething(transform.position, new Vector3 (c.bounds.size.x, c.bounds.size.y * 0.5f, c.bounds.size.z))) {
			yield return null;
		}

		if (isGrounded) {
			waitIsTouchingSomethingIsRunning = false;
			landing ();
		}
	}

	/// <summary>
	/// Waits until the z fall passes screenLandingPos, then until nothing overlaps, and lands if
	/// grounded.
	/// </summary>
	IEnumerator landUp () {
		waitIsTouchingSomethingIsRunning = true;

		bool wait = true;

		while (wait) {
			if (transform.position.z < screenLandingPos.z) {
				wait = false;
			}
			yield return null;
		}

		while (isTouchingSomething(transform.position, new Vector3 (c.bounds.size.x, c.bounds.size.y * 0.5f, c.bounds.size.z))) {
			yield return null;
		}

		if (isGrounded) {
			waitIsTouchingSomethingIsRunning = false;
			landing ();
		}
	}

	/// <summary>
	/// Sets speed and dir for the current mode, checked in this order: just left a dash, falling,
	/// grabbing, aiming the bow, an event, a sword attack, dashing, and free running on the ground.
	/// </summary>
	void movement () {
		// EVENT RESET STARTING STATUS
		if (currentState != actionState && lastState == actionState) {

			// SIDE POSITION, same as falling down under platform
			if (distToGround < 1.5f && isGrounded) {
				// A dash that ends less than 1.5 above the ground puts the player on the floor;
				// higher up it becomes a fall.
				putOnFloor ();
			} else {
				anim.Play ("player_falling");
			}

			// WALL COLLISION
			if (isTouchingSomething (transform.position, new Vector3 (c.bounds.size.x, c.bounds.size.y * 0.5f, c.bounds.size.z))) {
				// Hitting a wall as the dash ends keeps only the z part of the direction.
				dir.Set (0, dir.y);
			}

			// REGULATE dashingSpeed
			speed = dashingSpeed * 0.8f;


			// UP POSITION
			float diffAngle = Mathf.Rad2Deg * angle;
			if (rb.velocity.z > 0 && diffAngle > -90 && diffAngle < 90 && !isGrounded) {
				// A platform found straight down at the respawn point's z means the fall should
				// drop in y toward it, so fallingForward is set and ghostMaster hidden.
				bool hit = Physics.Raycast (new Vector3 (transform.position.x, transform.position.y, respawnPos.z), -Vector3.up, Mathf.Infinity, (1 << 8) | (1 << 23));
				if(hit) {
					fallingForward = true;
					fallingForwardFlag = true;
					ghostMaster.SetActive (false);
				}
			}

			// CALCULATE LANDING POSITION IF PLAYER IS NOT GROUNDED
			if (!isGrounded && !fallingForward) {
				// The shadow stops following the player while a screen landing spot is being
				// worked out; landing() turns following back on after 0.1 s.
				updateShadowPlayer = false;
				calculateLandingPos ();
			}

			// Cleared so the next fall may use landDown again.
			pushedUpFlag = false;
		}

		// CHECK IF PLAYER IS FALLING
		else if (currentState == fallingState) {
			
			// Horizontal speed eases toward zero while falling.
			speed = Mathf.Lerp (speed, 0, Time.deltaTime * 5);

			// FALLING STATE
			if (!landingFlag && !fallingForwardFlag) {
				// First grounded frame of a z-direction fall: landUp if the player is still beyond
				// a known landing spot, landDown if more than 1.5 above a platform and not just
				// pushed up, otherwise wait for overlaps to clear.
				if (!lastIsGrounded && isGrounded) {
					if (!fallingForward) {
						// LAND ON SCREEN IF HIS Z>
						if (transform.position.z > screenLandingPos.z && screenLandingPos != Vector3.zero) {
							StartCoroutine (landUp ());
						}

						// LAND DOWN IF Y>1
						else if (distToGround > 1.5f && !pushedUpFlag) {
							StartCoroutine (landDown ());
						} else {
							StartCoroutine (waitIsTouchingSomething ());
						}
					}
				} else if(isGrounded && !waitIsTouchingSomethingIsRunning) {
					// Grounded without a landing coroutine running means the fall continues
					// downward in y.
					fallingForward = true;
					ghostMaster.SetActive (false);
				} else if (!isGrounded) {
					
					// PUSH UP IF LANDING.Y > PLAYER.Y
					calculateLandingPos ();
					// If the known landing spot is higher than the player, lift the player to it
					// and move back in z by 1.8 times the lift; for example, rising 3 units moves
					// z back by 5.4.
					float newDist;
					if (transform.position.y < screenLandingPos.y) {
						newDist = screenLandingPos.y - transform.position.y;
						transform.position = new Vector3 (transform.position.x, screenLandingPos.y, transform.position.z - newDist * 1.8f);
					}

				}

				// A sideways fall makes the collider a trigger so it passes through scenery, and
				// shows camera layers 9 and 10; a forward fall undoes both.
				if (!fallingForward) {
					c.isTrigger = true;
					playerCam.cullingMask |= 1 << 9;
					playerCam.cullingMask |= 1 << 10;
				} else {
					c.isTrigger = false;
					playerCam.cullingMask &= ~(1 << 9);
					playerCam.cullingMask &= ~(1 << 10);
				}
			} else {
				// With landingFlag or fallingForwardFlag set, the collider and camera layers are
				// restored and the flags are not re-read.
				landingFlag = false;
				c.isTrigger = false;
				playerCam.cullingMask &= ~(1 << 9);
				playerCam.cullingMask &= ~(1 << 10);

				// FIND IF HE'S CROSSING AN IDENTIFIER
				if (rb.velocity.z > 0) {
					RaycastHit hitToDown;
					// A ray along +z at height -0.18 finds the next layer-8 surface ahead; a
					// second ray drops from height 20 two units past it to find the platform top
					// there.
					bool hit = Physics.Raycast (new Vector3 (transform.position.x, -0.18f, transform.position.z), Vector3.forward, out hitToDown, Mathf.Infinity, 1 << 8);
					if (hit) {
						Vector3 newHeightPos = new Vector3 (hitToDown.point.x, 20, hitToDown.point.z);
						Vector3 forwardTransform = newHeightPos + transform.forward * 2;

						RaycastHit hitDown;
						bool hit2 = Physics.Raycast (forwardTransform, -Vector3.up, out hitDown, Mathf.Infinity, (1 << 8) | (1 << 23));

						if (hit2) {
							// CALCULATE Y POSITION
							float newYPos = hitDown.collider.bounds.center.y + hitDown.collider.bounds.size.y * 0.5f + offSetY();
							float diffDown = transform.position.y - (hitDown.collider.bounds.center.y + hitDown.collider.bounds.size.y * 0.5f + offSetY());
							// The player is snapped onto that platform only if moving forward by
							// 1.8 times the height above its top would reach past the hit point.
							Vector3 newPos = new Vector3 (transform.position.x, transform.position.y, transform.position.z + diffDown * 1.8f);
							if (newPos.z > hitDown.point.z) {
								transform.position = new Vector3 (transform.position.x, newYPos, hitDown.point.z);
								StartCoroutine (resetCloth ());

							}

						}
					}
				}
			}
		}

		// PLAYER IN GRAB STATE
		else if (anim.GetBool ("isGrabbing")) {

			// check size of fakeGrab
			if (currentGrab != null) {
				// Below 6 the push speed climbs by 0.5 per frame, but only while a "pushCube" is
				// attached to the player.
				string objName = currentGrab.gameObject.name;
				string objNClipped = objName.Substring(0, 8);
				if (objNClipped == "pushCube" && currentGrab.transform.parent == transform) {
					if (speed < 6) {
						speed += 0.5f;
					} else if (speed > maxSpeed) {
						speed = maxSpeed;
					}
				}
			}

			// clump movement: l'asse non in direzione parallela al cubo rimane fermo
			// GET ANGLE GRABBING
			float grabbingAngle;
			// Movement is locked to the push axis: the other component of dir is zeroed and the
			// joystick drives the remaining one.
			if (Mathf.Abs (grabbingDir.x) > Mathf.Abs (grabbingDir.y)) {
				dir.y = 0;
				dir.x = joystick.x;
				// grabbingAngle compares stick and push direction on that axis: with grabbingDir.x
				// 1, stick 1 gives 0 (push), stick 0 gives 1 (idle), stick -1 gives 2 (pull).
				grabbingAngle = Mathf.Abs (joystick.x - grabbingDir.x);
			} else {
				dir.x = 0;
				dir.y = joystick.y;
				grabbingAngle = Mathf.Abs (joystick.y - grabbingDir.y);
			}

			// Pulling stops when the player would run into something on the next screen.
			if (grabbingAngle > 1) {
				if (currentGrab != null) {

					if (checkOutOfScreenColl ()) {
						speed = 0;
					}
				}
				anim.SetFloat ("pushingIndex", 2f);
			} else if (grabbingAngle == 1) {
				anim.SetFloat ("pushingIndex", 0f);


				// se il cubo è out of frame allora non puoi spostarti
				if (currentGrab != null) {
					// When pushing or idle, the cube's own box is probed instead, so a blocked
					// next screen stops the cube.
					if (checkOutOfScreenColl (currentGrab.position, currentGrabBox)) {
						speed = 0;
					}
				}

			} else if (grabbingAngle < 1) {
		
				if (currentGrab != null) {
					if (checkOutOfScreenColl (currentGrab.position, currentGrabBox)) {
						speed = 0;
					}
				}

				anim.SetFloat ("pushingIndex", 1f);
			}
		}

		// USING A BOW
		else if (usingBow()) {
			// Sliding while aiming continues only if ground lies one unit ahead along the velocity
			// and the next screen isn't blocked; otherwise the slide stops at once.
			Vector3 pointToCheck = transform.position + rb.velocity.normalized;
			bool hit = Physics.Raycast (pointToCheck, -Vector3.up, offSetY() * 1.1f, (1 << 8) | (1 << 23));
			if (hit && !checkOutOfScreenColl ()) {
				speed *= 0.98f;
			} else {
				speed = 0;
			}

			if (joystick.magnitude > 0.1f) {
				angle = Mathf.Atan2(joystick.x, joystick.y);
				transform.eulerAngles = new Vector3 (0, angle * Mathf.Rad2Deg, 0);
			}
			// Each frame of aiming adds 1 to arrowSpeed, up to 80.
			arrowSpeed += 1f;
			arrowSpeed = Mathf.Clamp (arrowSpeed, 0f, 80f);
		}

		// EVENT STATE
		else if (currentState == eventState) {
			if (anim.GetFloat ("eventIndex") == 0) {

				// FACCIO L'EVENTO QUI DURANTE DELLA SPADA

				// damping speed
				if (speed > maxSpeed || dashingSpeed > maxSpeed) {
					// Speeds above maxSpeed are capped first, then both decay by 8% per frame.
					speed = maxSpeed;
					dashingSpeed = maxSpeed;
				}
				speed *= 0.92f;
				dashingSpeed *= 0.92f;

				if (lookAtTarget != Vector3.zero) {
					lookAtTarget.y = transform.position.y;
					transform.LookAt (lookAtTarget);
				}
			} else if (anim.GetFloat ("eventIndex") == 1) {

				// SONO NEL DAMAGE
				if (checkOutOfScreenColl () == false) {
					// Moves backward at damageSpeed along the direction setHealth stored, unless
					// the next screen is blocked.
					speed = damageSpeed;
				}
				// The facing stored in setHealth is reapplied every frame so other code cannot
				// turn the player during knockback.
				transform.eulerAngles = damageRotationEulerAngles;
				dir = new Vector2 (transform.forward.x, transform.forward.z);
			} else if (anim.GetFloat ("eventIndex") == 2) {

				// LANDING
				speed = 0;
			} else if (anim.GetFloat ("eventIndex") == 3) {

				// SONO NEL RESPAWN
				speed = 0;
				anim.SetInteger ("state", 0);
			} else if (anim.GetFloat("eventIndex") == 4) {

				// DAMAGE HIT, FORNISCO AL PLAYER UN MICRO DASH
				speed = recoilHitSword;
			} else if (anim.GetFloat ("eventIndex") == 5) {
				
				// DAMPING AFTER ANGLE DASH

				Vector3 startRay = transform.position + transform.forward * 1;
				// The skid keeps decaying only while ground lies one unit ahead; at an edge it
				// stops dead.
				bool hit = Physics.Raycast (startRay, -Vector3.up, offSetY () * 1.5f, (1 << 8) | (1 << 23));
				if (hit) {
					speed *= 0.92f;
					dashingSpeed *= 0.92f;
				} else {
					speed = 0f;
					dashingSpeed = 0f;
				}
			}
		}

		// SWORD ATTACK STATE
		else if (currentState == attackingState) {
			// Speed follows attackingSpeed, which shrinks by 20% per frame while there is ground 2
			// units ahead, for example 40, 32, 25.6, and drops to 0 at an edge.
			speed = attackingSpeed;

			// controlla che ci sia movimento
			Vector3 point = transform.position + transform.forward * 2;
			bool check = Physics.Raycast (point, -Vector3.up, offSetY () * 1.1f, (1 << 8) | (1 << 23));
			if (check) {
				attackingSpeed *= 0.8f;
			} else {
				attackingSpeed = 0;
			}
		}

		// DASH STARTED
		else if (currentState == actionState) {
			// diversi valori per dash diversi
			if (anim.GetFloat ("actionIndex") == 0 || anim.GetFloat ("actionIndex") == 1 ||
				anim.GetFloat ("actionIndex") == 2) {
				// Dash kinds 0, 1 and 2 share this handling.
				CalculateDistToGround ();

				// After a dash index 0 that crossed the screen, touching ground goes straight back
				// to running.
				if (hasCrossScreenDashing && isGrounded && distToGround < 0.2f) {
					anim.Play ("player_running");
				}

				// SPEED
				speed = dashingSpeed;

				// when it touches floor
				if (isGrounded && !lastIsGrounded) {
					// On the first grounded frame of a dash, backToRunState picks the next ground
					// animation.
					StartCoroutine (backToRunState ());
				}

				// damping delle rotazioni
				dashingSpeed -= 0.5f;

				// TROVA IN QUALE DIREZIONE STIA ANDANDO'
				// controlla in che standing è  e fa delle manovre in proporzione

				// find if he's going up
				if (!isGrounded && rb.velocity.z > 0) {
					RaycastHit hitToDown;
					// Same forward platform search as in the falling branch, here also hitting
					// layer 14, with a 2.2 factor for the z reach.
					bool hit = Physics.Raycast (new Vector3 (transform.position.x, -0.18f, transform.position.z), Vector3.forward, out hitToDown, Mathf.Infinity, 1 << 8);
					if (hit) {
						Vector3 newHeightPos = new Vector3 (hitToDown.point.x, 20, hitToDown.point.z);
						Vector3 forwardTransform = newHeightPos + transform.forward * 2;
						RaycastHit hitDown;
						bool hit2 = Physics.Raycast (forwardTransform, -Vector3.up, out hitDown, Mathf.Infinity, (1 << 8) | (1 << 14) | (1 << 23));

						if (hit2) {
							// CALCULATE Y POSITION
							float newYPos = hitDown.collider.bounds.center.y + hitDown.collider.bounds.size.y * 0.5f + offSetY();
							float diffDown = transform.position.y - (hitDown.collider.bounds.center.y + hitDown.collider.bounds.size.y * 0.5f + offSetY());
							Vector3 newPos = new Vector3 (transform.position.x, transform.position.y, transform.position.z + diffDown * 2.2f);
							if (newPos.z > hitDown.point.z) {
								transform.position = new Vector3 (transform.position.x, newYPos, hitDown.point.z);
							}
						}
					}
				}

				// PUSHING UP IN THE RIGHT PLACE
				if(rb.velocity.z < 0 && !isGrounded) {
					// Moving toward negative z while airborne, a landing spot that is higher, 0 to
					// 40 units behind and below the player's height lifts the player up to it and
					// marks pushedUpFlag.
					calculateLandingPos ();
					float newDist = transform.position.z - screenLandingPos.z;
					if (transform.position.y < screenLandingPos.y && newDist < 40 && newDist > 0) {
						pushedUpFlag = true;
						float newHeight = screenLandingPos.y - transform.position.y;
						transform.position = new Vector3 (transform.position.x, screenLandingPos.y, transform.position.z - newHeight * 1.8f);
					}
				}

				if (!isGrounded) {
					if (anim.GetFloat ("actionIndex") == 1 || anim.GetFloat ("actionIndex") == 2) {
						// In the air, dash kinds 1 and 2 lose an extra 10% per frame; on the
						// ground speed is held between 0.5 and 30.
						dashingSpeed *= 0.9f;
					}
				} else {
					// keep dashingSpeed within range while grounded
					dashingSpeed = Mathf.Clamp (dashingSpeed, 0.5f, 30);
				}
			}
		} 

		// STANDING STILL
		else if (currentState != actionState && currentState != fallingState && currentState != attackingState
			&& currentState != eventState && !fallingForward && isGrounded) {

			// lascia la scatola se si trova
			if (currentGrab != null) {
				Transform father = transform;
				// Any held cube is given to the player and then dropped, which returns it to its
				// stored parent.
				currentGrab.transform.parent = father;
				if (father) {
					dropGrabbedObject ();
				}
			}

			// muovi normalmente con il joystick
			if (joystick.magnitude > 0.1f && !landingFlag) {
				// calculate angle in rad
				angle = Mathf.Atan2(joystick.x, joystick.y);

				if (speed > 0) {
					// Turning only applies once the player is already moving; from a standstill
					// the angle changes but dir keeps its old value.
					dir = joystick.normalized;

					// DASH A 180
					float diffAngle =  Vector2.Angle(new Vector2(rb.velocity.x, rb.velocity.z), new Vector2(joystick.x, joystick.y));

					// Reversing by more than 120 degrees above speed 15 starts the skid event
					// (eventIndex 5) and keeps sliding along the old velocity.
					if (diffAngle > 120 && speed > 15) {
						playEventAnim (5);
						dir = new Vector2 (rb.velocity.x, rb.velocity.z).normalized;
					} else {
						transform.eulerAngles = new Vector3(0, angle * Mathf.Rad2Deg, 0);
					}
				}

				float acceleration;

				// IF JOYSTICK MAGNITUDE MIN 
				if (joystick.magnitude <= 0.6f) {
					// A light stick press (0.6 or less) shrinks maxSpeed by 20% per frame down to
					// 3 and accelerates by 0.5.
					if (maxSpeed > 3) {
						maxSpeed *= 0.8f;
					} else {
						maxSpeed = 3;
					}

					// INCREAMENT DECREAMENT ACTION VALUE
					acceleration = 0.5f;

				} else {
					// IF JOYSTICK MAGNITUDE MAX
					float newPowerLink = Mathf.Clamp(joystick.magnitude, 0.0f, 1.0f);
					if (Input.GetButton ("rightButton") || (speed > 10 && joystick.magnitude < 0.3f)) {
						// Holding rightButton eases maxSpeed toward 3 and triggers the skid if the
						// player is still going faster than 15.
						maxSpeed = Mathf.Lerp (maxSpeed, 3, 6 * Time.deltaTime);
						if (speed > 15) {
							playEventAnim (5);
							dir = new Vector2 (rb.velocity.x, rb.velocity.z).normalized;
						}
					} else {
						// A full press sets the cap in proportion to stick magnitude; for example,
						// 0.8 gives 18.4.
						maxSpeed = newPowerLink * 23;
					}

					acceleration = 1f;
				}
				if (speed < maxSpeed) {
					if (speed <= 0) {
						// Starting from rest or moving backward, the first steps gain only 0.75.
						acceleration *= 0.75f;
					}
					speed += acceleration;
				} else if (speed > maxSpeed) {
					speed = maxSpeed;
				}
			} else {
				// if player's speed is less than 10 then decrease animation state
				if (anim.GetInteger ("state") == 2) {
					// Without stick input the animation state ends at 0, whatever it was before.
					anim.SetInteger ("state", 1);
				}
				if (anim.GetInteger ("state") == 1) {
					anim.SetInteger ("state", 0);
				} else {
					anim.SetInteger ("state", 0);
				}

				// SLOW DOWN WHEN DASHING AND SPEED MOVING IS NOT ZERO
				if (lastState == actionState && anim.GetFloat ("actionIndex") == 1) {
					// Coming out of dash index 1 stops the player at once; otherwise speed falls
					// toward zero at 100 per second.
					speed = 0;
				} else {
					speed = Mathf.MoveTowards (speed, 0, Time.deltaTime * 100f);
				}
			}
		}
	}

	/// <summary>
	/// Sets the Animator integer "state" from actual Rigidbody speed: 1 between 2 and 13, 2 at 16
	/// or more, 4 when airborne outside a dash; speeds from 13 to 16 keep the previous state.
	/// </summary>
	void stateHandler () {
		// controlla dove si trovi a seconda della velocità
		if (isGrounded) {
			if (rb.velocity.magnitude > 2) {
				if (rb.velocity.magnitude < 13) {
					anim.SetInteger ("state", 1);
				} 
			} if (rb.velocity.magnitude >= 16) {
				// On entering the run state a smoke burst is spawned and weapons are holstered,
				// except while attacking or aiming or while the matching button is being used.
				if (anim.GetInteger ("state") != 2) {
					InstantiateRunSmoke ();
					if (currentState != attackingState && !usingBow()) {
						if (!Input.GetButtonDown ("xButton")) {
							switchActiveSword (false);
						}
						if (!Input.GetButton ("bButton")) {
							switchActiveBow (false);
						}
					}
				}
				anim.SetInteger ("state", 2);
			}
		} else if (currentState != actionState) {
			anim.SetInteger ("state", 4);
		}
	}

	/// <summary>
	/// Called on touching ground during a dash: either starts a skid for a sharp reversal or, after
	/// 0.05 s, picks idle, walking or running by speed if still on the floor.
	/// </summary>
	IEnumerator backToRunState () {
		float diffAngle =  Vector2.Angle(new Vector2(rb.velocity.x, rb.velocity.z), new Vector2(joystick.x, joystick.y));

		if (diffAngle > 120 && speed > 15) {
			playEventAnim(5);
			dir = new Vector2(rb.velocity.x, rb.velocity.z).normalized;
		} else {
			yield return new WaitForSeconds (0.05f);
			if (isGrounded && distToGround < 0.2f) {
				// Speeds from 1 to 5 match none of these cases and leave the current animation
				// running.
				if (speed < 1) {
					anim.Play ("player_idle");
				} else if (speed > 5 && speed <= 15) {
					anim.Play ("player_walking");
				} else if (speed > 15) {
					anim.Play ("player_running");
				}
			}
		}
	}

	/// <summary>
	/// Compares this frame's facing angle with last frame's, which lastCatch saved.
	/// </summary>
	void clothHandler () {
		float angleInDegree = angle * Mathf.Rad2Deg;
		float lastAngleGrad = lastAngle * Mathf.Rad2Deg;
		float diffAngle = Mathf.Abs (angleInDegree - lastAngleGrad);
		// For example, a turn from 0 to 45 degrees at speed 20 makes smoke, and any turn of 80
		// degrees or more resets the cloth.
		if (diffAngle >= 30 && speed > 18) {
			InstantiateRunSmoke ();
		}
		if (diffAngle >= 80) {
			StartCoroutine (resetCloth ());
		}
	}

	/// <summary>
	/// Snapshot read next frame for the edge checks in isGroundedEvent, movement, clothHandler and
	/// initRespawnPos.
	/// </summary>
	void lastCatch () {
		lastAngle = angle;
		lastIsGrounded = isGrounded;
		lastState = currentState;
		lastPos = transform.position;
		lastVelocity = rb.velocity;
	}

	/// <summary>
	/// Turning both Cloth components off for one frame and back on makes them start again from the
	/// character's current pose.
	/// </summary>
	IEnumerator resetCloth () {
		cape.enabled = false;
		robe.enabled = false;
		yield return null;
		cape.enabled = true;
		robe.enabled = true;

	}

	/// <summary>
	/// Finds where a sideways fall should end: the top front edge of the nearest layer-23 surface
	/// behind the player, stored in screenLandingPos, or Vector3.zero when no layer-8 surface is
	/// found.
	/// </summary>
	void calculateLandingPos () {
		// START FROM THE DOWNSIDE TO AVOID HOLES
		Vector3 pointToCalculate = new Vector3 (transform.position.x, -0.18f, transform.position.z);
		RaycastHit hitToForward;
		// Cast along -z from just under height 0, so surfaces below the player's level are found.
		bool hit = Physics.Raycast (pointToCalculate, -Vector3.forward, out hitToForward, Mathf.Infinity, 1 << 8);

		// if player isn't falling but he's grounded
		if (isGrounded) {
			pointToCalculate = transform.position;
			// When grounded, the surface is searched straight down instead.
			hit = Physics.Raycast (pointToCalculate, -Vector3.up, out hitToForward, Mathf.Infinity, 1 << 8);
		}

		// CALCULATE IF THERE'S A BACKWALLREF IN THE WAY
		if (hit) {
			Vector3 pointToCheck = new Vector3 (transform.position.x, 0.18f, transform.position.z);
			RaycastHit hitToBack;
			// A second ray at height 0.18 looks along -z for a layer-23 surface behind the player.
			bool back = Physics.Raycast(pointToCheck, -Vector3.forward, out hitToBack, Mathf.Infinity, 1 << 23);
			shadowPlayer.position = new Vector3 (transform.position.x, hitToForward.point.y + 0.6f, hitToForward.point.z - 3);
			if (back) {
				
				// SET OFFSETS AND CHECK WALL ANGLE
				Vector3 forwardPoint = new Vector3 (transform.position.x, hitToForward.collider.bounds.center.y + hitToForward.collider.bounds.size.y * 0.5f, hitToForward.collider.bounds.center.z + hitToForward.collider.bounds.size.z * 0.5f);
				// Both points are the top front edges (max y, max z) of the two colliders' bounds.
				Vector3 backPoint = new Vector3 (transform.position.x, hitToBack.collider.bounds.center.y + hitToBack.collider.bounds.size.y * 0.5f, hitToBack.collider.bounds.center.z + hitToBack.collider.bounds.size.z * 0.5f);
				// Slope from the front surface's edge up to the back surface's edge, in degrees;
				// the landing spot is kept only when it is under 155.
				float diffWallAngle = Mathf.Atan2(backPoint.y - forwardPoint.y, backPoint.z - forwardPoint.z) * Mathf.Rad2Deg;
				shadowPlayer.position = new Vector3 (transform.position.x, backPoint.y + 0.6f, backPoint.z - 3);
				float wallAngle = 155;

				if (isGrounded){
					// When grounded the slope is measured from the player's own z at height 0.18
					// instead.
					diffWallAngle = Mathf.Atan2 (backPoint.y - 0.18f, backPoint.z - transform.position.z) * Mathf.Rad2Deg;
					Debug.DrawLine (backPoint, new Vector3 (transform.position.x, 0.18f, transform.position.z), Color.red);
				}

				// ASSEGNO SCREEN LANDING POSITION SE L'ANGOLO E' CORRETTO
				if (diffWallAngle < wallAngle && hitToBack.collider.gameObject.layer == 23) {
					// The landing height is the back edge top plus offSetY, so the collider's
					// bottom rests on it.
					screenLandingPos = new Vector3 (transform.position.x, backPoint.y + offSetY (), backPoint.z);
				}
			}
		} else {
			screenLandingPos = Vector3.zero;
		}
	}

	void OnBecameInvisible () {
	}

	void startCoroutineResetCloth () {
		StartCoroutine (resetCloth ());
	}

	/// <summary>
	/// Example: lastPos (10, 0, 5) with dir (1, 0) and speed 20 gives a respawn at x 6, four units
	/// back along the way the player came.
	/// </summary>
	void initRespawnPos (Collider coll = null) {
		
		respawnPos = lastPos;
		respawnPos.x -= dir.x * (speed * 0.2f);
		respawnPos.z -= dir.y * (speed * 0.2f);
		lastPlatStepped = coll;
	}

	/// <summary>
	/// Restarts the dash state from its first frame with the given actionIndex.
	/// </summary>
	void playActionAnim (int i) {
		anim.SetFloat ("actionIndex", i);
		anim.Play ("player_actions", 0, 0f);
	}

	void playAttackAnim (int i) {
		anim.SetFloat ("attackingIndex", i);
		anim.Play ("player_attacking");
	}

	/// <summary>
	/// Public entry for other scripts; a recoil of 0 means the default -5.
	/// </summary>
	public void playEventAnim (int i, int _recoilHitSword = 0) {
		if (_recoilHitSword == 0) {
			recoilHitSword = -5;
		} else {
			recoilHitSword = _recoilHitSword;
		}

		anim.SetFloat ("eventIndex", i);
		anim.Play("player_events", 0);
	}

	/// <summary>
	/// Spawns five smoke puffs two units below the player, each shifted randomly up to 0.5 in x and
	/// z, rotated to lie flat.
	/// </summary>
	void InstantiateRunSmoke () {
		for (int i = 0; i < 5; i++) {
			float plusX = 0.5f;
			Vector3 _newPos = new Vector3 (transform.position.x + Random.Range (-plusX, plusX), transform.position.y - 2, transform.position.z + Random.Range (-plusX, plusX));
			GameObject newSmoke = Instantiate (runSmoke, _newPos, Quaternion.identity);
			newSmoke.transform.eulerAngles = new Vector3 (90, 0, 0);
		}
	}

	/// <summary>
	/// Puts the collider's bottom on a platform top: onto the given collider at pos, or onto
	/// whatever layer 8 or 23 surface lies within 100 units below; pos defaults to the current
	/// position when it is Vector3.zero.
	/// </summary>
	void putOnFloor (Collider c = null, Vector3 pos = default(Vector3)) {
		// set player on floors
		if (pos == Vector3.zero) {
			pos = transform.position;
		}
		if (c == null) {
			RaycastHit hit;
			bool down = Physics.Raycast (pos, -Vector3.up, out hit, 100f, (1 << 8) | (1 << 23));

			if (down) {
				transform.position = new Vector3 (transform.position.x, hit.collider.bounds.center.y + hit.collider.bounds.size.y * 0.5f + offSetY (), transform.position.z);
			}
		} else {
			transform.position = new Vector3 (pos.x, c.bounds.center.y + c.bounds.size.y * 0.5f + offSetY (), pos.z);
		}
	}

	void OnCollisionEnter (Collision collision) {

		// Layer-20 contacts are matched here first, so they never reach the platform or wall
		// branches below.
		if (collision.gameObject.layer == 20 && currentState != deadState && currentState != deathState) {
			
		}

		// COLLISIONE ARBITRARIA CON UNO STARTINGANGLE ANTI-SALTO E FALLING SCREEN
		else if (collision.gameObject.layer == 8 || collision.gameObject.layer == 23) {

			// A dash that touches a platform within 0.2 of the ground goes back to running.
			if (currentState == actionState) {
				CalculateDistToGround ();
				if (distToGround < 0.2f) {
					StartCoroutine (backToRunState ());
				}
			}

			if (currentState != fallingState && !usingBow () && currentGrab == null) {
				
				// COLLISIONE ARBITRARIA COL WALREF TRANNE SE E' FALLING
				float diffDis = transform.position.y - (collision.collider.bounds.center.y + collision.collider.bounds.size.y * 0.5f + offSetY ());
				// How far the player sits above this platform's top, rounded to 0.01.
				float roundDiffDis = (float)System.Math.Round (diffDis, 2);

				// Between 1.5 below and 1 above the top, the player steps up onto the platform
				// unless the next screen is blocked.
				if (roundDiffDis < 1f && roundDiffDis > -1.5f) {

					if (!checkOutOfScreenColl ()) {

						// PULSHING EDGES CHECK
						RaycastHit newHit;
						Vector3 pointPush = new Vector3 (transform.position.x, transform.position.y - (offSetY () - 0.2f), transform.position.z);
						// A ray from just above the collider's bottom along the facing finds the
						// platform's edge, and the player is moved forward onto it.
						bool edgesCheck = Physics.Raycast (pointPush, transform.forward, out newHit, Mathf.Infinity, (1 << 8) | (1 << 23));
						if (edgesCheck && newHit.collider == collision.collider) {
							transform.position = transform.position + transform.forward * newHit.distance;
						}

						float newDiffDis = transform.position.y - (collision.collider.bounds.center.y + collision.collider.bounds.size.y * 0.5f + offSetY ());
						newDiffDis = (float)System.Math.Round (newDiffDis, 2);
						// Still below the top after that move means the player is put onto this
						// platform.
						if (newDiffDis < 0) {
							putOnFloorFlag = true;
							putOnFloor (collision.collider);
						}
					}
				}
				// IS TOUCHING AN END OF AN INCLINED ROAD
				else if (roundDiffDis < -1.5f && currentState == actionState && anim.GetFloat ("actionIndex") != 0) {
					// A platform top more than 1.5 above the player during a dash kind other than
					// 0 acts as a wall.
					audioSource.clip = wallHitSound;
					audioSource.Play ();

					if (isGrounded) {
						// The dash bounces: dir is reflected about the contact normal's x and z,
						// the facing follows, and the camera shakes.
						dir = Vector2.Reflect (dir, new Vector3(collision.contacts[0].normal.x, collision.contacts[0].normal.z));
						angle = Mathf.Atan2 (dir.x, dir.y);
						transform.eulerAngles = new Vector3 (0, angle * Mathf.Rad2Deg, 0);
						mainCamera.SendMessage ("setQuake", 0.2f);
					}
				}
			} else if (currentState == fallingState && fallingForward && isGrounded) {
				// A forward fall that touches a platform while grounded lands at once; landingFlag
				// is set afterward so the falling branch of movement runs its cleanup.
				landing ();
				landingFlag = true;
				startAnim = false;
				fallingForwardFlag = false;
			}
		}

		// COLLISIONE ARBITRARIA CON UNO WALLREF
		else if (collision.gameObject.layer == 14 || collision.gameObject.layer == 13) {
			if (currentState == actionState) {
				audioSource.clip = wallHitSound;
				audioSource.Play ();

				if (isGrounded) {
					// Same bounce as for steep platforms; when falling forward the player is also
					// set on the floor below.
					dir = Vector2.Reflect (dir, new Vector3(collision.contacts[0].normal.x, collision.contacts[0].normal.z));
					angle = Mathf.Atan2 (dir.x, dir.y);
					transform.eulerAngles = new Vector3 (0, angle * Mathf.Rad2Deg, 0);
					mainCamera.SendMessage ("setQuake", 0.2f);
				}
			}

			// CHECK DOWN SE E' FALLING
			if (fallingForward) {
				putOnFloor ();
			}
		}
	}

	/// <summary>
	/// Leaving a platform within 1.5 above the ground resettles the player on the floor, unless
	/// dash index 0 is playing.
	/// </summary>
	void OnCollisionExit (Collision collision) {
		// platform stepping a player sometimes makes colls on run state
		if (collision.gameObject.layer == 8 || collision.gameObject.layer == 23) {

			// RESPAWN POS, OR PLAYER COLL WITHOUT FLAG LANDING
			CalculateDistToGround ();
			if (distToGround < 1.5f && distToGround > 0) {

				if (currentState == actionState && anim.GetFloat ("actionIndex") == 0) {
					return;
				}

				// if velocity is didn't change means shortly stopped stepping a wall
				if (rb.velocity.magnitude <= 0.2f) {
					// Nearly zero velocity means the player stalled at an edge, so the player is
					// pushed 0.65 forward before settling.
					transform.position = transform.position + transform.forward * 0.65f;
				}

				putOnFloor ();

			}
			// if it was actioning and now it's out fuck it
			else if (distToGround > 1.5f || !isGrounded) {

				// fix dash speed e direzione post respawn
				float dis_dampDir = Map (1.0f, 0.6f, 0.5f, 1f, Mathf.Abs (dir.y));
				// Leaving higher up or while airborne starts an edge dash with the same speed
				// formula as isGroundedEvent and records a respawn point.
				float dis_dampSpeed = Map (0.4f, 1f, 0, 10, speed);	// percentage factor
				if (Input.GetButton ("rightButton") || speed <= 0.8f) {
					dashingSpeed = 20 * dis_dampDir * dis_dampSpeed;
				} else {
					dashingSpeed = 35 * dis_dampDir * dis_dampSpeed;
				}
				playActionAnim (0);

				initRespawnPos (collision.collider);

			}
		}
	}

	void OnCollisionStay (Collision collision) {

		// Backup for landing: while touching a platform during a forward fall within 0.5 of the
		// ground, land even if OnCollisionEnter did not.
		if (collision.gameObject.layer == 8 || collision.gameObject.layer == 23) {

			// arbitrary landing
			if (currentState == fallingState && fallingForward && isGrounded && distToGround <= 0.5f) {
				landing ();
				landingFlag = true;
				startAnim = false;
				fallingForwardFlag = false;
			}
		}
	}

	/// <summary>
	/// Keeps sceneData.playerHasCrossedScreen true for two fixed steps so physics-side readers see
	/// the crossing.
	/// </summary>
	IEnumerator setPlayerHasCrossedScreenBackToFalse () {
		yield return new WaitForFixedUpdate ();
		yield return new WaitForFixedUpdate ();
		sceneData.playerHasCrossedScreen = false;
	}

	/// <summary>
	/// Exiting a layer-29 trigger means the player crossed a screen edge: the player moves one
	/// screen over, or respawns once outOfScreenCount is above one.
	/// </summary>
	void OnTriggerExit (Collider collider) {
		if (collider.gameObject.layer == 29) {

			// WHEN PLAYER LEVEL IS NULL
			if (mainCamera == null) {
				return;
			}

			// WHEN WALKING IN LIGHT
			if (currentState == eventState && anim.GetFloat("eventIndex") == 3){
                // During the respawn event (eventIndex 3) crossings are ignored.
                return;
			}

			float height = Screen.height;
			float width = Screen.width;
			// SCALE THE PIXEL BY CAMERA SIZE
			float orthographicHeight = mainCamera.orthographicSize * 2;
			// One screen step is the orthographic width in x and twice the orthographic height in
			// z.
			float orthographicWidth = orthographicHeight * mainCamera.aspect;
			sceneData.playerHasCrossedScreen = true;
			StartCoroutine (setPlayerHasCrossedScreenBackToFalse ());

			Vector3 newPos = transform.position;
			Vector3 screenPoint = mainCamera.WorldToScreenPoint (transform.position);

			Vector3 farRightCornerCoord = mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));

			// The side test uses the stored xOffSet alone as the margin.
			float xSide = PlayerPrefs.GetFloat ("xOffSet");
			bool playerDidCrossUp = false;

			// RIGHT SCREEN LIMIT
			if (screenPoint.x > width - xSide) {
				// Leaving past the right edge moves the player a screen width to the left, and the
				// left edge the reverse, so the player appears on the opposite side.
				newPos.x -= orthographicWidth;
			}

			// LEFT SCREEN LIMIT
			else if (screenPoint.x < xSide) {
				newPos.x += orthographicWidth;
			}

			// UP LIMIT
			if (screenPoint.y > height) {
				// Leaving past the top of the screen subtracts two heights from z; leaving past
				// the bottom adds them.
				newPos.z -= orthographicHeight * 2;
			} else if (screenPoint.y < 0) {
				playerDidCrossUp = true;
				if (!fallingForward) {
					newPos.z += orthographicHeight * 2;
					// One frame's z velocity is taken back so the player doesn't cross again right
					// away.
					newPos.z -= rb.velocity.z * Time.deltaTime;
				} else if (fallingForward) {
					// AD'HOC DOWN SIDE NUMBER TO CATCH THE RIGHT PLATFORM
					newPos.z = farRightCornerCoord.z + 118;	// constant
				}

				// A fall out of the bottom is counted only if more than 0.4 s passed since the
				// last bottom crossing; the height is reset to offSetY and fallingForwardFlag
				// cleared.
				if (currentState == fallingState && outOfScreenCountTimer - Time.fixedTime < -0.4f) {
					outOfScreenCount++;
					transform.position = new Vector3 (transform.position.x, offSetY (), transform.position.z);
					fallingForwardFlag = false;
				}
				outOfScreenCountTimer = Time.fixedTime;
			}

			// Nothing else happens if no edge test changed the position.
			if (newPos != transform.position) {

				// RESET CLOTH + OUT OF SCREEN SOUND
				StartCoroutine (resetCloth ());
				audioSource.clip = outOfScreenSounds [Random.Range (0, outOfScreenSounds.Length)];
				audioSource.Play ();

				// TRANSITION PARTICLE
				StartCoroutine(EmitTransitionParticle(0.3f, transition_ParticleSys));
				// The two transition systems emit for 0.3 and 0.4 seconds.
				StartCoroutine(EmitTransitionParticle(0.4f, transitionDust_ParticleSys));

				// FIND LAST SAFE POSITION CHECK OUT OF SCREEN COLL
				if (outOfScreenCount > 1) {
					// Respawn: if the saved respawn point lies off screen, the light beam is told
					// to step its index down.
					Vector3 hp = mainCamera.WorldToScreenPoint (respawnPos);

					if (hp.x > width || hp.x < 0 || hp.y > height || hp.y < 0) {
						lightBeam.SendMessage ("downIndex");
					}

					// On a platform tagged movingPlat the respawn uses the platform's current
					// position, since the saved one may be out of date.
					if ((lastPlatStepped != null) && lastPlatStepped.gameObject.tag == "movingPlat") {
						respawnPos = new Vector3 (lastPlatStepped.transform.position.x, lastPlatStepped.bounds.center.y + lastPlatStepped.bounds.size.y * 0.5f + offSetY (), lastPlatStepped.transform.position.z);
					}

					transform.position = respawnPos;
					updateShadowPlayer = true;
					c.isTrigger = false;
					playerCam.cullingMask &= ~(1 << 9);
					playerCam.cullingMask &= ~(1 << 10);
					speed = 0;
					// All motion, gravity and fall modes are cleared so the player reappears
					// standing still.
					rb.velocity = Vector3.zero;
					gravity = 0;
					startCoroutineResetCloth();
					landingFlag = true;
					fallingForward = false;

					ghostMaster.SetActive (true);

					// ZOOM SE STA IN DAMAGE
					mainCamera.SendMessage("setIntensity", 1f);
					mainCamera.SendMessage ("setQuake", 0.5f);
					// A zero-damage hit aimed at a point 20 units ahead plays the damage event
					// while keeping the current facing, with knockback speed 0.
					setHealth(0, 0, transform.position + transform.forward * 20f);

					// Forcing the event state and grounding lets the rest of this frame treat the
					// player as standing.
					currentState = eventState;
					lastIsGrounded = true;
					isGrounded = true;
				} else {
					mainCamera.SendMessage("setIntensity", 1f);
					fallingForward = false;
					ghostMaster.SetActive (true);
					// A normal wrap keeps the height and changes only x and z.
					transform.position = new Vector3(newPos.x, transform.position.y, newPos.z);

					// REPOSITION FALLING Y
					if (currentState == fallingState && playerDidCrossUp) {
						Vector3 toDownRayPos = new Vector3 (transform.position.x, mainCamera.transform.position.y + orthographicHeight * 0.5f, mainCamera.transform.position.z);
						RaycastHit hit;
						// After falling out the bottom, a ray cast along the camera's view from
						// the top of its view finds a layer-23 surface to put the player on.
						bool downCheck = Physics.Raycast (toDownRayPos, mainCamera.transform.TransformDirection (Vector3.forward), out hit, Mathf.Infinity, 1 << 23);

						// RESET LANDING SITE
						if (downCheck) {
							screenLandingPos = Vector3.zero;
							transform.position = new Vector3 (transform.position.x, hit.point.y + offSetY (), hit.point.z);
						}
					}
					playerDidCrossUp = false;

					// fix grab collider
					if (anim.GetBool ("isGrabbing") && currentGrab != null) {
						// The held cube is reattached because the crossing can change its parent.
						currentGrab.transform.parent = transform;
					}

					// fix reset dash
					if (currentState == actionState) {
						if (anim.GetFloat ("actionIndex") == 0) {
							// A dash index 0 that crosses is marked so the dash ends in a run on
							// landing; other dash kinds lose their trail.
							hasCrossScreenDashing = true;
						} else {
							dash_TrailRenderer.enabled = false;
						}
					}

					// FLASH DAMAGE CYAN
					transform.GetChild (0).SendMessage ("damageMaterialBright", 7f);

					// reactive sword light and buttons only 1 time at start
					if (lightBeam != null && lightBeam.transform.GetChild (4).GetComponent<MeshRenderer> ().enabled == false) {
						// Only the first crossing gets here, because Start hid these light parts
						// when the light's index was 0; it reveals them and plays the sword event
						// looking at the beam.
						lightBeam.transform.GetChild (4).GetComponent<MeshRenderer> ().enabled = true;
						lightBeam.transform.GetChild (1).gameObject.SetActive (true);
						playEventAnim (0);
						lookAtTarget = lightBeam.transform.position;
					}
				}
			}
		}
	}

	/// <summary>
	/// Turns on emission of a system already playing since Start for waitingTime seconds, waiting
	/// two frames first (plus 0.1 s for the landing system) so the burst follows the move.
	/// </summary>
	IEnumerator EmitTransitionParticle (float waitingTime, ParticleSystem ps) {

		// wait for the screen to cross
		if (ps.name == landing_ParticleSys.name) {
			yield return new WaitForSeconds (0.1f);
		}
		yield return null;
		yield return null;
		var emissionModule = ps.emission;
		emissionModule.enabled = true;
		yield return new WaitForSeconds (waitingTime);

		// end deactivate
		emissionModule.enabled = false;
	}

	void OnTriggerEnter (Collider collider) {
		if (collider.gameObject.layer == 20 && currentState != deadState) {

		}
	}

	/// <summary>
	/// Casts straight down for a layer 8 or 23 surface and stores its collider in currentPlat and
	/// the gap to its top in distToGround, rounded to 4 decimals; with no hit only currentPlat is
	/// cleared.
	/// </summary>
	void CalculateDistToGround () {
		RaycastHit hit;
		bool lastRayCastHit = Physics.Raycast (transform.position, -Vector3.up, out hit, Mathf.Infinity, (1 << 8) | (1 << 23));
		if (lastRayCastHit) {
			currentPlat = hit.collider;
			// For example, a collider bottom 0.3 above a platform top gives 0.3; negative values
			// mean the player sits lower than that top.
			float newDist = transform.position.y - (hit.collider.bounds.center.y + hit.collider.bounds.size.y * 0.5f + offSetY ());
			newDist = (float)System.Math.Round (newDist, 4);
			distToGround = newDist;
		} else {
			currentPlat = null;
		}
	}

	/// <summary>
	/// Returns true if any of up to 20 line casts around a box at pos hits a wall-like layer; pos
	/// defaults to the collider centre and b to twice the collider size, and b is used whole as the
	/// half-extent.
	/// </summary>
	bool isTouchingSomething (Vector3 pos = default(Vector3), Vector3 b = default(Vector3)) {
		if (pos == Vector3.zero) {
			pos = c.bounds.center;
		}
		if (b == Vector3.zero) {
			b = c.bounds.size * 2;
		}
		Vector3 half = b;
		Vector3 center = new Vector3 (pos.x, pos.y, pos.z);
		bool[] coll = new bool[21];
		Vector3[] points = new Vector3[16];

		// FILL POINTS LIST
		for (int i = 0; i < 16; i += 4) {
			// Four horizontal rectangles at heights -b.y, -b.y/2, 0 and +b.y/2 from the centre,
			// each with four corners stored in order.
			points [i] = new Vector3 (center.x + half.x, center.y - half.y + (half.y / 8) * i, center.z - half.z);
			points [i + 1] = new Vector3 (center.x - half.x, center.y - half.y + (half.y / 8) * i, center.z - half.z);
			points [i + 2] = new Vector3 (center.x - half.x, center.y - half.y + (half.y / 8) * i, center.z + half.z);
			points [i + 3] = new Vector3 (center.x + half.x, center.y - half.y + (half.y / 8) * i, center.z + half.z);
		}

		// Layer 27 is only checked while grabbing.
		int colliders = (1 << 13) | (1 << 14) | (1 << 18) | (1 << 23);
		if (anim.GetBool ("isGrabbing")) {
			colliders = (1 << 13) | (1 << 14) | (1 << 18) | (1 << 23) | (1 << 27);
		}

		// LINECAST
		for (int i = 0; i < 16; i += 4) {
			// Each ring's four edges are cast, filling slots 0 to 15; slot 16 is never filled and
			// stays false.
			coll [i] = Physics.Linecast (points [i], points [i+1], colliders);
			coll [i + 1] = Physics.Linecast (points [i + 1], points [i+2], colliders);
			coll [i + 2] = Physics.Linecast (points [i + 2], points [i+3], colliders);
			coll [i + 3] = Physics.Linecast (points [i + 3], points [i], colliders);
		}

		// The vertical casts start 4*b.y above the top ring and reach down to the bottom ring's
		// corners.
		float diffHeight = half.y * 4;
		int jump = 0;
		if (!(anim.GetBool ("isGrabbing"))) {
			jump = 4;
			// When not grabbing, the bottom ring is raised 1.5 for the vertical casts, and the
			// ring's own edge casts (slots 0 to 3) are skipped, so low steps don't count as
			// contact.
			points [0].y += 1.5f;
			points [1].y += 1.5f;
			points [2].y += 1.5f;
			points [3].y += 1.5f;
		}
		coll [17] = Physics.Linecast (new Vector3 (points[12].x, points[12].y + diffHeight, points[12].z), points[0], colliders);
		coll [18] = Physics.Linecast (new Vector3 (points[13].x, points[13].y + diffHeight, points[13].z), points[1], colliders);
		coll [19] = Physics.Linecast (new Vector3 (points[14].x, points[14].y + diffHeight, points[14].z), points[2], colliders);
		coll [20] = Physics.Linecast (new Vector3 (points[15].x, points[15].y + diffHeight, points[15].z), points[3], colliders);
		for (int i = jump; i < coll.Length; i ++) {
			if (coll[i]) {
				return true;
			}
		}
		return false;
	}
		
	/// <summary>
	/// Clamped linear map: value at or below from2 gives from, at or above to2 gives to; for
	/// example, Map(1, 1.5, 0.5, 1, 0.75) is 1.25.
	/// </summary>
	private float Map (float from, float to, float from2, float to2, float value) {
		if(value <= from2) {
			return from;
		}
		if(value >= to2) {
			return to;
		}
		return (to - from) * ((value - from2) / (to2 - from2)) + from;
	}

	void playDeadAnimation () {
		StartCoroutine(waitEndOfDamage());
	}

	/// <summary>
	/// Waits 0.2 s, plus another 0.2 s if the damage event is still playing, then starts dying,
	/// hides camera layers 9 and 10, and lets speed decay by 5% per frame.
	/// </summary>
	IEnumerator waitEndOfDamage () {
		yield return new WaitForSeconds(0.1f);
		if (currentState == eventState && anim.GetFloat("eventIndex") == 1) {
			yield return new WaitForSeconds(0.2f);
		}
		yield return new WaitForSeconds(0.1f);
		anim.Play ("player_dying");
		playerCam.cullingMask &= ~(1 << 9);
		playerCam.cullingMask &= ~(1 << 10);
		while(speed != 0) {
			speed *= 0.95f;
			yield return null;
		}
	}

	/// <summary>
	/// Faces the light beam at the player's height and enters the end animation; the flag hands
	/// control to the glide in Update.
	/// </summary>
	void endLevel_reached () {
		Vector3 targetPos = lightBeam.transform.position;
		Vector3 newTargetPos = new Vector3 (targetPos.x, transform.position.y, targetPos.z);
		transform.LookAt (newTargetPos);
		anim.Play ("player_end");
		endOfLevelReached = true;
		speed = 0;
		mainCamera.SendMessage("playEndLevelSound");
	}

	/// <summary>
	/// Freezes the player in idle; setting endOfLevelReached also makes Update skip all input from
	/// now on.
	/// </summary>
	void stopPlayer () {
		rb.velocity = Vector3.zero;
		speed = 0;
		anim.SetInteger("state", 0);
		anim.Play("player_idle");
		endOfLevelReached = true;

	}

	void fadeToWhite () {
		// Child 2 of the main camera is messaged to turn white and fade in at speed 0.25.
		Transform whiteSprite = mainCamera.transform.GetChild(2); 
		whiteSprite.SendMessage("setSpriteTo", "white");
		whiteSprite.SendMessage("fadeTo", 255f);
		whiteSprite.SendMessage("setSpeed", 0.25f);
	}


	void switchActiveSword (bool b) {
		// The hand model shows only when requested and hasSword is true; every other call shows
		// the back model.
		if(b && hasSword) {
			handSword.SetActive (true);
			backSword.SetActive (false);
		} else {
			handSword.SetActive (false);
			backSword.SetActive (true);
		}
	}

	void switchActiveBow (bool b) {
		if (b && hasBow) {
			handBow.SetActive (true);
			backBow.SetActive (false);
		} else {
			handBow.SetActive (false);
			// The back bow shows only when the player has a bow.
			if (hasBow) {
				backBow.SetActive (true);
			}

		}
	}

	/// <summary>
	/// Ends any fall: unless landingFlag is set, picks a heavy landing (event 2 with particles) for
	/// forward falls or gravity above 25, otherwise walking, and feeds gravity to the smoke
	/// emitter; then always restores collider, camera layers and flags and puts the player on the
	/// floor.
	/// </summary>
	void landing () {

		if (!landingFlag) {

			// LANDING ANIMATION AND EVENT IF NOT COMING FROM UP
			if (fallingForward) {
				playEventAnim (2);
				StartCoroutine(EmitTransitionParticle(0.1f, landing_ParticleSys));
			}

			// LANDING ANIMATION INVERSE GRAVITY EVENT
			else if (gravity > 25) {
				playEventAnim (2);
				StartCoroutine(EmitTransitionParticle(0.1f, landing_ParticleSys));
			}

			// NORMAL LANDING
			else {
				anim.Play ("player_walking"); 
			}

			// FIX GRAVITY BONKING EFFECT
			if (gravity != 0) {
				smokeEmitter.SendMessage ("SetIntensity", gravity);
			}

			// RESET FALLING GRAVITY
			gravity = 0;
		} 

		// RESET COLLIDERS, DIR.X AND FLAGS
		c.isTrigger = false;
		playerCam.cullingMask &= ~(1 << 9);
		playerCam.cullingMask &= ~(1 << 10);
		fallingForward = false;
		ghostMaster.SetActive (true);
		dir.x = 0;
		landingFlag = false;
		screenLandingPos = Vector3.zero;
		// Shadow tracking resumes 0.1 s later, after the snap to the floor below.
		Invoke ("setUpdateShadow", 0.1f);
		putOnFloor ();
	}

	void setUpdateShadow () {
		updateShadowPlayer = true;
	}

	/// <summary>
	/// Public damage entry: ignored while the damage event is already playing, so a hit cannot
	/// restart it; otherwise the player faces the attacker, drops any grab and starts eventIndex 1
	/// with the given knockback speed.
	/// </summary>
	public void setHealth (int damageValue, int _damageSpeed, Vector3 attackerPos = default(Vector3)) {

		if (currentState == eventState && anim.GetFloat("eventIndex") == 1) {
			return;
		}

		// looking at attackerPos
		if (attackerPos != Vector3.zero) {
			attackerPos.y = transform.position.y;
			transform.LookAt (attackerPos);
			// Stored so movement can keep this facing during knockback.
			damageRotationEulerAngles = transform.eulerAngles;
		}

		damageSpeed = _damageSpeed;
		if (currentGrab != null) {
			dropGrabbedObject ();
		}
		anim.SetBool ("isGrabbing", false);
		currentState = eventState;
		playEventAnim (1);
		// hb only receives a message for non-zero damage, so zero-damage calls such as the respawn
		// only play the animation.
		if (damageValue != 0) {
			hb.SendMessage ("setHealth", damageValue);
		}

		// dead animation should not be initialized here

	}

	float offSetY () {
		// Distance from the pivot down to the collider's bottom; adding it to a surface top gives
		// the pivot height that rests the collider on it.
		return transform.position.y - c.bounds.center.y + c.bounds.size.y * 0.5f;
	}

	/// <summary>
	/// True in any of the three bow states: bending, bended or firing.
	/// </summary>
	bool usingBow () {
		if (currentState == bendingBowState || currentState == bowBendedState || currentState == firingBowState) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true only when the position (default: the player) is within 200 px of a screen edge,
	/// one box step in dir would come within 10 px of that edge, and the matching spot on the
	/// neighbouring screen overlaps something.
	/// </summary>
	bool checkOutOfScreenColl (Vector3 _currentPos = default(Vector3), Vector3 box = default(Vector3)) {

		if (_currentPos == Vector3.zero) {
			_currentPos = transform.position;
		}

		if (box == Vector3.zero) {
			box = new Vector3 (1f, 2.7593915f, 1f);
		}

		Vector3 startPos = _currentPos;
		// Main camera screen coordinates; the side margins include the stored xOffSet.
		Vector2 screenPoint = Camera.main.WorldToScreenPoint (_currentPos);
		float xOffSet = PlayerPrefs.GetFloat ("xOffSet");

		if (screenPoint.x < 200f + xOffSet || screenPoint.x > Screen.width - (200f + xOffSet)
			|| screenPoint.y < 200f || screenPoint.y > Screen.height - (200f)) {

			// short the distance that player has to travel to cross screen
			if (anim.GetBool ("isGrabbing")) {
				// The prediction steps one box width in x, or two box depths in z, with x taking
				// priority when both parts of dir are set.
				if (dir.x > 0) {
					_currentPos.x += box.x;
				} else if (dir.x < 0) {
					_currentPos.x -= box.x;
				} else if (dir.y < 0) {
					_currentPos.z -= box.z * 2;
				} else if (dir.y > 0) {
					_currentPos.z += box.z * 2;
				}
			} else {
				if (dir.x > 0) {
					_currentPos.x += box.x;
				} else if (dir.x < 0) {
					_currentPos.x -= box.x;
				} else if (dir.y < 0) {
					_currentPos.z -= box.z * 2;
				} else if (dir.y > 0) {
					_currentPos.z += box.z * 2;
				}
			}

			Vector3 predictionScreenPos = mainCamera.WorldToScreenPoint (_currentPos);
			float height = Screen.height;
			float width = Screen.width;
			float orthographicHeight = Camera.main.orthographicSize * 2;
			float orthographicWidth = orthographicHeight * mainCamera.aspect;
			// The z step to the neighbouring screen is twice the orthographic height, matching the
			// wrap in OnTriggerExit.
			orthographicHeight *= 2;
			// The probe depth is shrunk by 1% before the overlap test.
			box = new Vector3 (box.x, box.y, box.z * 0.99f);

			// right-left
			if (predictionScreenPos.x > width - (10f + xOffSet)) {
				// The other screen's spot is measured from the unshifted start position, one full
				// screen step across.
				Vector3 pointToCheck = new Vector3 (startPos.x - orthographicWidth, startPos.y, startPos.z);
				if (isTouchingSomething (pointToCheck, box)) {
					return true;
				}
			} 
			else if (predictionScreenPos.x < 10f + xOffSet) {
				Vector3 pointToCheck = new Vector3 (startPos.x + orthographicWidth, startPos.y, startPos.z);
				if (isTouchingSomething (pointToCheck, box)) {
					return true;
				}
			} 
				
			// up-down
			else if (predictionScreenPos.y > height - 10f) {
				Vector3 pointToCheck = new Vector3 (startPos.x, startPos.y, startPos.z - orthographicHeight);
				if (isTouchingSomething (pointToCheck, box)) {
					return true;
				}
			} else if (predictionScreenPos.y < 10f) {
				Vector3 pointToCheck = new Vector3 (startPos.x, startPos.y, startPos.z + orthographicHeight);
				if (isTouchingSomething (pointToCheck, box)) {
					return true;
				}
			}
			// Near an edge but with nothing in the way, or not heading out, the path counts as
			// free.
			return false;
		}
		return false;
	}
}
