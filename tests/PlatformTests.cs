/*
 * Builds moving platforms in code on level 1, whose floor is shrunk to an island, and checks how
 * each kind starts, stops, carries the player and lights its child lines. Platform assembles what
 * moving_plat_script reads and steps one frame so the script starts. Moved measures how far a
 * platform travels over some frames, and Glow reads the red emission of one line.
 */
using UnityEngine;
using Xunit;

public class PlatformTests : World
{
	// a platform whose top is at the floor's height (0): its box is 2 high, centred `lift` above its position
	static GameObject Platform (string name, Vector3 at, float lift = 0)
	{
		// the object is lowered by lift while the box centre is raised by lift, so the box stays
		// centred on at; with at.y of -1 and a height of 2, its top sits at 0.
		var plat = Scenes.Make (name, null, at - new Vector3 (0, lift, 0), 8, "movingPlat");
		plat.AddComponent<Rigidbody> ();
		Scenes.Box (plat, new Vector3 (8, 2, 6)).center = new Vector3 (0, lift, 0);
		plat.AddComponent<MeshFilter> ().sharedMesh = new Mesh { bounds = new Bounds (Vector3.zero, new Vector3 (8, 2, 6)) };
		plat.AddComponent<MeshRenderer> ();
		plat.AddComponent<AudioSource> ();
		for (int i = 0; i < 36; i++) {
			var line = Scenes.Make ("line" + i, plat.transform);
			line.AddComponent<MeshRenderer> ();
			line.AddComponent<AudioSource> ();
		}
		var script = plat.AddComponent<moving_plat_script> ();
		script.matMat = Scenes.Blank ();
		script.matMat.SetColor ("_EmissionColor", new Color (0, 0, 0));
		script.lightMat = Scenes.Blank ();
		script.lightMat.SetColor ("_EmissionColor", new Color (1, 1, 1));
		// smoke is borrowed from the scene's pushCube.
		script.smoke = Find ("pushCube").GetComponent<cube_script> ().Smoke;
		script.audioClipLines = new AudioClip[10];
		Engine.Step (1);
		return plat;
	}

	// a level with the player on a small island of floor, the rest over the void
	static void Island ()
	{
		Level (1);
		var floor = Find ("floor");
		// a 6 by 6 floor centred on (0, -0.5, -10), top at 0; anything outside it is over the
		// void.
		floor.transform.position = new Vector3 (0, -0.5f, -10);
		floor.GetComponent<BoxCollider> ().size = new Vector3 (6, 1, 6);
	}

	static float Moved (GameObject plat, int frames = 20)
	{
		// distance is measured straight between the two positions, so a platform that goes and
		// comes back within the frames reads as short.
		var before = plat.transform.position;
		Engine.Step (frames);
		return Vector3.Distance (before, plat.transform.position);
	}

	static float Glow (GameObject plat, int line) => plat.transform.GetChild (line).GetComponent<Renderer> ().material.GetColor ("_EmissionColor").r;

	/// <summary>
	/// height 2 is the player's standing height on a surface at 0.
	/// </summary>
	static void StepOn (GameObject plat) => Player.transform.position = new Vector3 (plat.transform.position.x, 2, plat.transform.position.z);

	[Fact]
	public void AMovingPlatformMovesCarriesThePlayerAndTurnsBackOnAWallWithAQuakeSmokeAndItsLinesLit ()
	{
		Island ();
		var plat = Platform ("moving_01", new Vector3 (15, -1, -10));
		// the wall spans x 6 to 8; the platform starts at x 15 with half width 4, so its edge
		// reaches the wall face near centre 12.
		Scenes.Box (Scenes.Make ("wall", null, new Vector3 (7, -1, -10), 22), new Vector3 (2, 2, 20));
		StepOn (plat);
		Engine.Step (2);
		// standing on the platform makes the player its child, which is how it is carried.
		Assert.Equal (plat.transform, Player.transform.parent);
		var start = plat.transform.position.x;
		// at most 300 frames, stopping once the centre reaches 12.1.
		for (int i = 0; i < 300 && plat.transform.position.x > 12.1f; i++) Engine.Step (1);
		Assert.Equal (plat.transform.position.x, Player.transform.position.x, 1);
		var camera = Camera.main.transform.position;
		Engine.Step (2);
		// the camera moving after the hit is the quake.
		Assert.NotEqual (camera, Camera.main.transform.position);
		Assert.Equal (100, Find ("smokes").transform.childCount);
		Engine.Step (60);
		// after bouncing off the wall, the platform is back past 12.2.
		Assert.True (plat.transform.position.x > 12.2f);
		Assert.Equal (1, Glow (plat, 0), 2);
		Assert.Equal (1, Glow (plat, 15), 2);
		NoErrors ();
	}

	/// <summary>
	/// the name prefix decides the behaviour: moving_ always moves, movingOnStep_ moves only while
	/// stood on, movingOffStep_ only while not.
	/// </summary>
	[Theory]
	[InlineData ("moving_01", true, true)]
	[InlineData ("movingOnStep_01", false, true)]
	[InlineData ("movingOffStep_01", true, false)]
	public void EachPlatformTypeStartsAndStopsByItsName (string name, bool movesAlone, bool movesStepped)
	{
		Island ();
		var plat = Platform (name, new Vector3 (20, -1, 10));
		Assert.Equal (movesAlone, Moved (plat) > 0.05f);
		StepOn (plat);
		Engine.Step (20);
		Assert.Equal (movesStepped, Moved (plat) > 0.05f);
		// putting the player back on the island steps them off the platform.
		Player.transform.position = new Vector3 (0, 2, -10);
		Engine.Step (20);
		Assert.Equal (movesAlone, Moved (plat) > 0.05f);
	}

	[Fact]
	public void TheFirstPlatformStartsWhenSteppedOnOnceItsLinesAreLit ()
	{
		Island ();
		// its box grows to 15 x 6.7 x 20 around its position when it starts, with its top still at the floor's height
		var plat = Platform ("first_01", new Vector3 (-194.65f, -1, 10), 2.35f);
		Assert.True (Moved (plat) < 0.05f);
		// the camera is aimed at the platform and placed 68 units behind it at camera height
		// before the step.
		Camera.main.GetComponent<cameraFollow_script> ().setTarget (plat.transform);
		Camera.main.transform.position = new Vector3 (-194.65f, Scenes.cameraHeight, 10 - 68);
		StepOn (plat);
		Engine.Step (2);
		Assert.Equal ("player_events", PlayerAnim.currentState);
		Assert.True (Moved (plat) < 0.05f);
		Assert.True (Glow (plat, 35) > 0.9f);
		Assert.True (Glow (plat, 0) < 0.1f);
		Engine.Step (300);
		Assert.True (Glow (plat, 0) > 0.9f);
		Assert.True (Moved (plat) > 0.05f);
		NoErrors ();
	}
}
