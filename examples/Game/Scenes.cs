// The engine's part: the scenes that the scripts look up, built in code when SceneManager.sceneLoaded says so.
// Blank placeholders stand for the art (sprites, clips, meshes, materials).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds every scene in code. Start hooks a sceneLoaded handler that calls MainMenu for build
/// index 0 and Level for any other index, so all six levels get the same layout. Make, Add, Box and
/// Blank are public, and the tests use them to add objects to a loaded scene.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Scene names in build order, with index 0 as the main menu. Start hands this array to Engine,
	/// so loading a scene by index gives the name at that index.
	/// </summary>
	public static readonly string[] names = { "MainMenu", "Level_1", "Level_2", "Level_3", "Level_4", "Level_5", "Level_6" };
	/// <summary>
	/// Light path points, used as local positions under "Path". Level puts both the light beam and
	/// the camera over path[0], which is (10, 0, 0).
	/// </summary>
	public static readonly Vector3[] path = { new Vector3 (10, 0, 0), new Vector3 (-10, 0, 5), new Vector3 (0, 0, 15) };
	/// <summary>
	/// Level puts the camera at this height, 68 behind path[0]. cameraSize is its orthographic size
	/// and also sets the size of its view box.
	/// </summary>
	public const float cameraHeight = 39.26f, cameraSize = 20;

	// the scene's onClick of each menu button, by its parent's name and its own: the method of menuFunction_script
	// it calls, and its int argument where it has one
	public static readonly Dictionary<string, (string method, object arg)> onClick = new Dictionary<string, (string, object)> {
		// Keys are "parent/button", the form Program.Click builds from the button's parent name.
		// This lets the same button name ("quit", "yes", "backToMainMenu") call different methods
		// under different menus. A button with no key here is refused with "no handler". The arg
		// goes to SendMessage as is, and null means the method takes none.
		["startMenu/newGame"] = ("initEraseProgressionMenu", null),
		["startMenu/continue"] = ("continueGame", null),
		["startMenu/selectLevel"] = ("initSelectMenu", null),
		["startMenu/quit"] = ("initConfirmMenu", null),
		["selectLevelMenu/back"] = ("returnFromSelectMenu", null),
		["selectLevelMenu/level1"] = ("loadLevelFromStart", 1),
		["selectLevelMenu/level2"] = ("loadLevelFromStart", 2),
		["selectLevelMenu/level3"] = ("loadLevelFromStart", 3),
		["selectLevelMenu/level4"] = ("loadLevelFromStart", 4),
		["confirmMenu/yes"] = ("quit", null),
		["confirmMenu/no"] = ("returnToLastMenu", null),
		["eraseProgressionMenu/yes"] = ("newGame", null),
		["eraseProgressionMenu/no"] = ("returnBackFromProgressionErase", null),
		["pauseMenu/resume"] = ("resume", null),
		["pauseMenu/restart"] = ("restart", null),
		["pauseMenu/backToMainMenu"] = ("backToMainMenu", null),
		["pauseMenu/quit"] = ("initConfirmMenu", null),
		["deathMenu/restart"] = ("deathRestart", null),
		["panel/nextLevel"] = ("goToNextLevel", null),
		["panel/backToMainMenu"] = ("backToMainMenu", null),
		["panel/quit"] = ("initConfirmMenu", null),
	};

	/// <summary>A fresh world with the game's scenes, PlayerPrefs kept in the given file, scene 0 (the main menu) loading.</summary>
	public static void Start (string playerPrefsPath = null)
	{
		Engine.sceneNames = names;
		Engine.Reset (playerPrefsPath);
		// The handler is attached after Reset and before LoadScene(0), so the first load of the
		// main menu already goes through it. Index 0 builds the main menu, and every other index
		// builds the one level layout.
		SceneManager.sceneLoaded += (scene, mode) => {
			if (scene.buildIndex == 0) MainMenu ();
			else Level ();
		};
		SceneManager.LoadScene (0);
	}

	// PLACEHOLDERS ----------------------------------------------------------------------
	public static Material Blank (float alpha = 1)
	{
		// The material is white, with alpha going into the _TintColor alpha. So Blank(0.5f) gives
		// the half-transparent beam impact, and the default of 1 is opaque.
		var m = new Material { name = "blank" };
		m.SetColor ("_TintColor", new Color (1, 1, 1, alpha));
		return m;
	}

	/// <summary>
	/// Each call returns a new 0.5 second clip named "blank", so no two slots share a clip.
	/// </summary>
	static AudioClip Clip () => new AudioClip { name = "blank", length = 0.5f };

	/// <summary>
	/// Calls Clip once per slot, so the result holds n distinct clips; n = 0 gives an empty array.
	/// </summary>
	static AudioClip[] Clips (int n)
	{
		var clips = new AudioClip[n];
		for (int i = 0; i < n; i++) clips [i] = Clip ();
		return clips;
	}

	/// <summary>
	/// Layer and tag are set in the initializer, then the object is parented. The position is
	/// applied as localPosition after parenting, so it is relative to the parent, or to the world
	/// when parent is null. Local rotation is reset to identity.
	/// </summary>
	public static GameObject Make (string name, Transform parent = null, Vector3 position = default (Vector3), int layer = 0, string tag = "Untagged")
	{
		var go = new GameObject (name) { layer = layer, tag = tag };
		go.transform.parent = parent;
		go.transform.localPosition = position;
		go.transform.localRotation = Quaternion.identity;
		return go;
	}

	/// <summary>
	/// Returns the new component, so a builder can set a field in the same statement, as in
	/// Add&lt;Light&gt;(...).intensity = 0.
	/// </summary>
	public static T Add<T> (GameObject go) where T : Component, new() => go.AddComponent<T> ();

	/// <summary>
	/// Each call builds a new Blank, so no two rendered objects share a material.
	/// </summary>
	static GameObject Rendered (string name, Transform parent = null, Vector3 position = default (Vector3))
	{
		var go = Make (name, parent, position);
		Add<MeshRenderer> (go).sharedMaterial = Blank ();
		return go;
	}

	static GameObject Particles (string name, Transform parent = null)
	{
		var go = Make (name, parent);
		Add<ParticleSystem> (go);
		return go;
	}

	/// <summary>
	/// Returns the collider so callers can move its center afterwards, as the camera view and the
	/// socle do. It is solid unless trigger is true.
	/// </summary>
	public static BoxCollider Box (GameObject go, Vector3 size, bool trigger = false)
	{
		var b = Add<BoxCollider> (go);
		b.size = size;
		b.isTrigger = trigger;
		return b;
	}

	/// <summary>
	/// Program.Click finds buttons by this object name. The "Text" child shows the same name as the
	/// button.
	/// </summary>
	static GameObject UIButton (string name, Transform parent)
	{
		var go = Make (name, parent);
		Add<Button> (go);
		Add<Text> (Make ("Text", go.transform)).text = name;
		return go;
	}

	/// <summary>
	/// Makes one button per name, then leaves the menu inactive; MainMenu switches startMenu on
	/// right after. endLevelMenu is made with no buttons and gets its panel afterwards.
	/// </summary>
	static GameObject Menu (string name, Transform parent, params string[] buttons)
	{
		var go = Make (name, parent);
		foreach (var b in buttons) UIButton (b, go.transform);
		go.SetActive (false);
		return go;
	}

	// the loading fade, opaque at start: the scene fades in from black
	static void LoadingFade ()
	{
		// Both MainMenu and Level call this, so each scene gets its EventSystem here. The fade
		// holds the sprites "black" and "white" so fade_script can pick them by name.
		var fade = Make ("loadingFade");
		Add<SpriteRenderer> (fade).color = new Color (0, 0, 0, 1);
		Add<fade_script> (fade).sprites = new[] { new Sprite { name = "black" }, new Sprite { name = "white" } };
		Make ("EventSystem").AddComponent<EventSystem> ();
	}

	// MAIN MENU ---------------------------------------------------------------------------
	public static GameObject MainMenu ()
	{
		// Program.Menu finds mainMenu first, and Click sends the handler messages to this object,
		// so menuFunction_script must sit on it.
		var menu = Make ("mainMenu");
		Add<AudioSource> (menu);
		Add<menuFunction_script> (menu).sounds = Clips (2);
		var start = Menu ("startMenu", menu.transform, "newGame", "continue", "selectLevel", "quit");
		start.SetActive (true);
		Menu ("confirmMenu", menu.transform, "yes", "no");
		Menu ("eraseProgressionMenu", menu.transform, "yes", "no");
		Menu ("selectLevelMenu", menu.transform, "back", "level1", "level2", "level3", "level4");
		LoadingFade ();
		// This camera has the MainCamera tag but no cameraFollow_script, so Status prints no
		// camera part in the main menu.
		var cam = Make ("Main Camera", null, default, 0, "MainCamera");
		Add<Camera> (cam);
		Add<AudioSource> (cam);
		return menu;
	}

	// PREFABS -----------------------------------------------------------------------------
	static GameObject Smoke ()
	{
		// One smoke prefab per level. The player's runSmoke, the animation's instantiate list, the
		// push cube and the socle all refer to this same object.
		var smoke = Engine.Prefab (Rendered ("smoke"));
		Add<runSmoke_script> (smoke).materials = new[] { Blank () };
		return smoke;
	}

	/// <summary>
	/// The trace prefab is made first, so the arrow can hold it. The arrow's solid box is 0.3 x 0.3
	/// x 1.5, longest along its z axis.
	/// </summary>
	static GameObject Arrow ()
	{
		var trace = Engine.Prefab (Make ("traceParticle"));
		Add<SpriteRenderer> (trace);
		Add<particleArrow_script> (trace);
		var arrow = Engine.Prefab (Rendered ("arrow"));
		Add<Rigidbody> (arrow);
		Box (arrow, new Vector3 (0.3f, 0.3f, 1.5f));
		Add<AudioSource> (arrow);
		var script = Add<arrow_script> (arrow);
		script.sounds = Clips (4);
		script.traceParticle = trace;
		return arrow;
	}

	// LEVEL -------------------------------------------------------------------------------
	/// <summary>The one level layout that every level gets.</summary>
	public static GameObject Level ()
	{
		// Built first because several objects below refer to it.
		var smoke = Smoke ();

		// PATH of the light, each point with the player's place below it
		var pathGO = Make ("Path");
		// Children are named "0", "1", "2" in path order, so they can be found by index or by
		// name.
		for (int i = 0; i < path.Length; i++)
			Make ("0", Make (i.ToString (), pathGO.transform, path [i]).transform);

		// The 400 x 1 x 400 box is centred 0.5 below zero, so the floor's top is at y = 0.
		var floor = Make ("floor", null, new Vector3 (0, -0.5f, 0), 8);
		Box (floor, new Vector3 (400, 1, 400));

		// LIGHT BEAM and its seven children
		var lightBeam = Make ("lightBeam", null, new Vector3 (path [0].x, 19.28f, path [0].z));
		// Children are made in this order, so their indices are fixed: 0 pointLight, 1
		// particleSystem, 2 impact, 3 endLight, 4 lightBeamMesh, 5 lightBeamImpact, 6
		// impactParticles.
		Add<AudioSource> (lightBeam);
		Add<Light> (Make ("pointLight", lightBeam.transform));
		Particles ("endParticles", Make ("particleSystem", lightBeam.transform).transform);
		Add<player_impact_script> (Rendered ("impact", lightBeam.transform));
		Add<Light> (Make ("endLight", lightBeam.transform)).intensity = 0;
		Rendered ("lightBeamMesh", lightBeam.transform);
		var beamImpact = Rendered ("lightBeamImpact", lightBeam.transform);
		beamImpact.GetComponent<Renderer> ().sharedMaterial = Blank (0.5f);
		Rendered ("lightBeamImpactChild", beamImpact.transform);
		Particles ("impactParticles", lightBeam.transform);
		// Added only after all seven children exist.
		Add<moveLight_script> (lightBeam).lightReached = Clips (2);

		// PLAYER
		var player = Make ("Player", null, new Vector3 (0, 2, -10), 9, "Player");
		// The player stands at y 2 and its box is 4 tall and centred on it, so the box runs from y
		// 0 to 4 and rests on the floor's top.
		Add<Rigidbody> (player);
		Box (player, new Vector3 (1.5f, 4, 1.5f));
		Add<AudioSource> (player);
		// The model is made first, so it is the player's child 0; Program.Status reads the
		// Animator state from GetChild(0).
		var model = Make ("model", player.transform);
		model.transform.localRotation = Quaternion.Euler (0, 180, 0);
		Make ("head", Make ("spine", model.transform).transform);
		Make ("feet", Make ("legs", model.transform).transform);
		var arms = Make ("arms", model.transform);
		Make ("shoulder", arms.transform);
		var armature = Make ("armature", arms.transform);
		var back = Make ("backEquipment", armature.transform);
		Rendered ("backSword", back.transform);
		Rendered ("backBow", back.transform);
		Make ("quiver", back.transform);
		Make ("swordGlow", back.transform);
		Make ("elbow", armature.transform);
		var hand = Make ("handR", armature.transform);
		Make ("elbowL", armature.transform);
		Make ("wrist", armature.transform);
		Make ("arrowSpawn", Make ("handL", armature.transform).transform);
		Make ("knee", Make ("hip", armature.transform).transform);
		// The sword sits 1.5 along local -z from the right hand, inside a 1 x 1 x 2 trigger box.
		var sword = Rendered ("sword", hand.transform, new Vector3 (0, 0, -1.5f));
		Box (sword, new Vector3 (1, 1, 2), true);
		Add<AudioSource> (sword);
		Add<swordHand_script> (sword).sounds = Clips (4);
		var bow = Rendered ("bow", hand.transform);
		Add<LineRenderer> (bow);
		Make ("middle", bow.transform);
		Add<bowString_script> (bow);
		var cape = Make ("cape", player.transform);
		var fakeGrab = Rendered ("fakeGrab", player.transform);
		Add<MeshFilter> (fakeGrab);
		Add<fakeGrab_script> (fakeGrab);
		fakeGrab.SetActive (false);

		// The Animator sends its clip events by SendMessage to the model, so the scripts that
		// handle them are added to this same object.
		var anim = Add<Animator> (model);
		anim.controller = Controller ();
		Add<SkinnedMeshRenderer> (model);
		Add<AudioSource> (model);
		var inAnim = Add<instantiate_in_anim_script> (model);
		var impact = Engine.Prefab (Rendered ("impact"));
		var dashGhost = Engine.Prefab (Rendered ("dashGhost"));
		Add<dashGhost_script> (dashGhost).dashGhostTxt = new[] { new Texture2D (), new Texture2D () };
		var mark = Engine.Prefab (Rendered ("exclamationMark"));
		Rendered ("point", mark.transform);
		Add<exclamationMark_script> (mark);
		inAnim.playerMat = new[] { Blank () };
		// Slot order is impact, dashGhost, an empty slot, exclamationMark, the shared smoke and an
		// arrow prefab built here.
		inAnim.go = new[] { impact, dashGhost, null, mark, smoke, Arrow () };
		inAnim.sword = sword.transform;
		Add<playSoundInAnim_script> (model).sounds = Clips (22);

		var move = Add<player_move_script> (player);
		// cape and robe get two separate Cloth components, both on the cape object.
		move.cape = Add<Cloth> (cape);
		move.robe = Add<Cloth> (cape);
		move.outOfScreenSounds = Clips (2);
		move.bounceSound = Clip ();
		move.wallHitSound = Clip ();
		move.runSmoke = smoke;

		// MAIN CAMERA, turned 30 degrees down, with the box of its view: at the player's height (2 above the floor),
		// less the player's own size, as boxes are not turned
		var cam = Make ("Main Camera", null, new Vector3 (path [0].x, cameraHeight, path [0].z - 68), 29, "MainCamera");
		// 39.26 / 68 is about tan 30 degrees, so the camera's axis meets y = 0 about 68 ahead of
		// it, over path[0]. This matches the z - 68 offset that cameraFollow_script keeps.
		cam.transform.rotation = Quaternion.Euler (30, 0, 0);
		Add<Camera> (cam).orthographicSize = cameraSize;
		// 1920 / 1200 is 1.6, so the width is 2 * 20 * 1.6 - 1.5 = 62.5. An ortho view 40 high,
		// seen at 30 degrees, covers 80 of floor in depth, which gives 4 * 20 - 1.5 = 78.5.
		var view = Box (cam, new Vector3 (2 * cameraSize * 1920 / 1200f - 1.5f, 200, 4 * cameraSize - 1.5f), true);
		// The center lies cameraHeight below the camera, at y 0. 2 / tan 30 is 3.46, so at height
		// 2 the axis falls 68 - 3.46 = 64.54 ahead.
		view.center = new Vector3 (0, -cameraHeight, 68 - 3.46f);
		Add<AudioSource> (cam);
		var follow = Add<cameraFollow_script> (cam);
		follow.target = lightBeam.transform;
		follow.endLevelSound = Clip ();
		Add<Camera> (Make ("playerCam", cam.transform)).orthographicSize = cameraSize;
		Make ("background", cam.transform);
		// Starts fully transparent, so the scene stays visible until a fade raises its alpha.
		var white = Make ("whiteSprite", cam.transform);
		Add<SpriteRenderer> (white).color = new Color (1, 1, 1, 0);
		Add<fade_script> (white).sprites = new[] { new Sprite { name = "white" } };
		Make ("foreground", cam.transform);
		Make ("cursorCube", cam.transform);

		// HEALTH BAR
		var hb = Make ("hb");
		// Program.Status finds "hb" by name and prints its healthBar_script health.
		Add<SpriteRenderer> (hb);
		Add<SpriteRenderer> (Make ("bar", hb.transform));
		Add<healthBar_script> (hb);

		// IN-GAME MENU
		var menu = Make ("menu");
		// Program.Menu finds "menu" when no mainMenu exists. All of its menus start inactive.
		Add<AudioSource> (menu);
		Add<menuFunction_script> (menu).sounds = Clips (2);
		Menu ("pauseMenu", menu.transform, "resume", "restart", "backToMainMenu", "quit");
		Menu ("deathMenu", menu.transform, "restart");
		// nextLevel, backToMainMenu and quit are children of "panel", so their onClick keys begin
		// with "panel/".
		var endLevel = Menu ("endLevelMenu", menu.transform);
		var panel = Make ("panel", endLevel.transform);
		Add<Animator> (UIButton ("nextLevel", panel.transform));
		UIButton ("backToMainMenu", panel.transform);
		UIButton ("quit", panel.transform);
		Make ("title", panel.transform);
		Add<EventSystem> (Make ("eventSystemHolder", panel.transform));
		Menu ("confirmMenu", menu.transform, "yes", "no");
		// This adds a second EventSystem beside the one under the panel.
		LoadingFade ();

		// EFFECTS
		Make ("PopUp");
		// Both emitters are built the same way: three particle children, smoke0 to smoke2, then a
		// distortImpact renderer, then landingSmoke_script on the emitter itself.
		foreach (var name in new[] { "smokeEmitter", "decorSmokeEmitter" }) {
			var emitter = Make (name);
			for (int i = 0; i < 3; i++) Particles ("smoke" + i, emitter.transform);
			Add<distortImpact_script> (Rendered ("distortImpact", emitter.transform));
			Add<landingSmoke_script> (emitter);
		}
		Make ("smokes");
		Make ("shadowPlayer");
		var ghostMaster = Make ("ghostMaster");
		// Each ghost gets twelve bone children and an empty renderer array. The master's two
		// scripts are added only after all four ghosts exist.
		foreach (var side in new[] { "up", "right", "down", "left" }) {
			var ghost = Make ("ghost_" + side, ghostMaster.transform);
			var bones = new Transform[12];
			for (int i = 0; i < 12; i++) bones [i] = Make ("bone" + i, ghost.transform).transform;
			var g = Add<ghost_script> (ghost);
			g.bones = bones;
			g.renderers = new Renderer[0];
		}
		Add<ghostMaster_script> (ghostMaster);
		Add<ghosts_script> (ghostMaster);
		Add<TrailRenderer> (Make ("player_trail"));
		Rendered ("dashFx_00");
		Rendered ("dashFx_01");
		Particles ("swordShatter");
		Rendered ("swordImpact");
		Rendered ("swordImpact2");
		Particles ("Particle_System_Screen_Transition");
		Particles ("Particle_System_Screen_Transition_solidDust");
		Particles ("Particle_System_Landing");
		Particles ("Particle_System_Cube_Smoke");

		// ONE PUSH CUBE
		var cubes = Make ("cubes");
		// Scale 3 on a unit box makes the collider 3 wide. Centred at y 1.5, it spans y 0 to 3,
		// resting on the floor, and x 13.5 to 16.5.
		var cube = Rendered ("pushCube", cubes.transform, new Vector3 (15, 1.5f, -5));
		cube.layer = 18;
		cube.tag = "pushable";
		cube.transform.localScale = new Vector3 (3, 3, 3);
		Add<MeshFilter> (cube).sharedMesh = new Mesh ();
		Box (cube, Vector3.one);
		Add<AudioSource> (cube).clip = Clip ();
		Add<cube_script> (cube).Smoke = smoke;

		// THE SWORD ON ITS SOCLE, raised, its box from its foot up: sword_obtainable lowers it, top at the floor
		var socle = Make ("Socle CameraTargettable", null, new Vector3 (-15, 0, 10), 14, "cameraTargettable");
		// The box is 5.95 tall and centred at 2.975, so it runs from the socle's foot at y 0 up to
		// 5.95.
		Box (socle, new Vector3 (3, 5.95f, 3)).center = new Vector3 (0, 2.975f, 0);
		Add<AudioSource> (socle);
		Rendered ("socleLight", socle.transform);
		Make ("stillPart", socle.transform);
		Add<turnOnCameraTargettableSocle> (socle).smoke = smoke;
		var obtainable = Rendered ("swordObtainable", null, new Vector3 (-15, 1, 5));
		Box (obtainable, new Vector3 (2, 3, 2), true);
		// The three shine children start inactive.
		for (int i = 0; i < 3; i++) Make ("shine" + i, obtainable.transform).SetActive (false);
		Add<sword_obtainable> (obtainable).socle = socle;
		// Level returns the player; the scene's other objects are reached by name.
		return player;
	}

	// THE PLAYER'S ANIMATOR: each state's length, the state after it and the events its clip fires
	public static Dictionary<string, AnimatorState> Controller ()
	{
		// Events at time 0 are sent on the frame the state is entered, since Advance checks the
		// first step with >=. A state with next null loops.
		AnimatorState S (float length, string next, params (float, string, object)[] events)
		{
			var s = new AnimatorState { length = length, next = next };
			foreach (var (time, method, arg) in events)
				s.events.Add (new AnimationEvent { time = time, functionName = method, parameter = arg });
			return s;
		}
		// For example, player_actions lasts 0.4 and then enters player_idle, sending
		// InstantiateGhost with 0.5 at 0.05 and with 0.3 at 0.15. player_bowBended has length 0,
		// which Advance never ends, so it holds until a transition.
		var c = new Dictionary<string, AnimatorState> {
			["player_idle"] = S (1f, null),
			["player_walking"] = S (0.6f, null, (0.3f, "playRandomSound", null)),
			["player_running"] = S (0.4f, null, (0.2f, "InstantiateRunSmoke", null), (0.2f, "playRandomSound", null)),
			["player_falling"] = S (1f, null),
			["player_actions"] = S (0.4f, "player_idle", (0f, "parentDashTrail", null), (0f, "InstantiateSmokeDash", null),
				(0f, "playDashSound", null), (0.05f, "InstantiateGhost", 0.5f), (0.15f, "InstantiateGhost", 0.3f), (0.2f, "resetCloth", null)),
			["player_events"] = S (0.6f, "player_idle", (0f, "emitLandingSmoke", null), (0f, "InstantiateImpactInAnim", null),
				(0f, "InstantiateExclamationMark", null), (0f, "damageMaterialBright", 2f), (0f, "playSound", 0)),
			["player_attacking"] = S (0.3f, "player_idle", (0f, "swooshSound", null)),
			["player_grab"] = S (1f, null),
			["player_bendingBow"] = S (0.3f, "player_bowBended", (0f, "playSound", 5)),
			["player_bowBended"] = S (0, null),
			["player_firingBow"] = S (0.2f, "player_idle", (0.02f, "instantiateArrow", null), (0.02f, "playSound", 6)),
			["player_dying"] = S (1f, "player_dead", (0f, "dyingParticle", null), (1f, "activeDeadMenu", null)),
			["player_dead"] = S (1f, null, (0f, "stopPlayer", null)),
			["player_end"] = S (1f, "player_leavingLevel", (0f, "materialToWhite", null)),
			["player_leavingLevel"] = S (1f, null),
		};
		// An unset Bool reads as false here. So player_grab goes back to idle on its first step
		// unless isGrabbing is already true.
		c ["player_grab"].transitions.Add (new AnimatorTransition { parameter = "isGrabbing", value = false, state = "player_idle" });
		c ["player_bowBended"].transitions.Add (new AnimatorTransition { parameter = "fireArrow", value = true, state = "player_firingBow" });
		// the moving states follow the Integer "state" that player_move_script sets: 0 idle, 1 walking, 2 running, 4 falling
		foreach (var moving in new[] { "player_idle", "player_walking", "player_running" })
			foreach (var (value, state) in new[] { (0, "player_idle"), (1, "player_walking"), (2, "player_running"), (4, "player_falling") })
				c [moving].transitions.Add (new AnimatorTransition { parameter = "state", value = value, state = state });
		// A moving state skips a transition to itself. An unset "state" reads as 0, which sends
		// walking or running back to idle. A value of 3 matches no transition.
		return c;
	}
}
