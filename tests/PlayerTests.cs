/*
 * Plays level scenes with simulated stick and button input and checks turning, speed, animator
 * states, landing, screen wrapping and respawn. CrossWith treats any single frame that moves the
 * player more than 20 units as a wrap through a screen edge and returns that jump. Floor resizes
 * the scene's floor to create edges to leave.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlayerTests : World
{
	static Rigidbody Body => Player.GetComponent<Rigidbody> ();

	static void Floor (Vector3 center, Vector3 size)
	{
		var floor = Find ("floor");
		floor.transform.position = center;
		floor.GetComponent<BoxCollider> ().size = size;
	}

	// steps with the stick held until the player jumps (crosses the screen), returns the jump
	static Vector3 CrossWith (float x, float y)
	{
		// capped at 400 frames; a zero vector means no wrap happened.
		Engine.SetAxis ("Horizontal", x);
		Engine.SetAxis ("Vertical", y);
		for (int i = 0; i < 400; i++) {
			var before = Player.transform.position;
			Engine.Step (1);
			if (Vector3.Distance (before, Player.transform.position) > 20) {
				// this releases the stick but first steps one more frame with it held, so the
				// returned jump includes that frame's movement; the callers allow 1.5 units for
				// it.
				Stick (0, 0, 1);
				return Player.transform.position - before;
			}
		}
		return Vector3.zero;
	}

	[Fact]
	public void TheStickTurnsThePlayerAndSpeedsItUpToRunningWithSmokeAndLettingGoStopsIt ()
	{
		Level (1);
		Stick (1, 0, 6);
		// a stick pointing right turns the player to face 90 degrees around y.
		Assert.Equal (90, Player.transform.eulerAngles.y, 1);
		Assert.Equal ("player_walking", PlayerAnim.currentState);
		Stick (1, 0, 30);
		// 30 more frames of full stick reach at least 16 units per second, which counts as
		// running.
		Assert.True (Body.velocity.magnitude >= 16);
		Assert.Equal ("player_running", PlayerAnim.currentState);
		Assert.True (Find ("smokes").transform.childCount > 0);
		Stick (0, 0, 30);
		Assert.Equal (0, Body.velocity.magnitude, 2);
		Assert.Equal ("player_idle", PlayerAnim.currentState);
		NoErrors ();
	}

	[Theory]
	[InlineData (0.5f, 3)]
	[InlineData (1f, 23)]
	public void TheTopSpeedFollowsTheStickMagnitude (float stick, float speed)
	{
		Level (1);
		Stick (stick, 0, 50);
		Assert.Equal (speed, Body.velocity.magnitude, 1);
	}

	[Fact]
	public void ALevelStartsWithTheFallFromAboveAndALandingWithSmokeAndAnImpact ()
	{
		// this loads without Level's wait, so the fall is seen from its start, above y 14.
		SceneManager_Load (1);
		Assert.Equal ("player_falling", PlayerAnim.currentState);
		Assert.True (Player.transform.position.y > 14);
		// steps until the falling state ends (at most 200 frames), plus one frame for the landing
		// effects.
		for (int i = 0; i < 200 && PlayerAnim.currentState == "player_falling"; i++) Engine.Step (1);
		Engine.Step (1);
		Assert.Equal ("player_events", PlayerAnim.currentState);
		Assert.Equal (2, Player.transform.position.y, 2);
		var emitter = Find ("smokeEmitter").transform;
		Assert.True (emitter.GetChild (0).GetComponent<ParticleSystem> ().isPlaying);
		// child 3 of the emitter grows above scale 1 on landing.
		Assert.True (emitter.GetChild (3).localScale.x > 1);
		Assert.NotNull (Find ("impact(Clone)"));
		NoErrors ();
	}

	[Fact]
	public void ALevelWithALightCubeInPlaceOfTheBeamStartsThePlayerToo ()
	{
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => Find ("lightBeam").name = "lightBeamCube";
		Level (1);
		Assert.Equal ("player_idle", PlayerAnim.currentState);
		// only errors from player_move_script count here.
		Assert.DoesNotContain (Engine.errors, e => e.StartsWith ("player_move_script"));
	}

	static void SceneManager_Load (int i)
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene (i);
		Engine.Step (2);
	}

	[Fact]
	public void LeavingAnEdgeDashesThenFallsToTheFloorBelowAndLands ()
	{
		Level (1);
		// the floor covers z from -14 to 40; a lower ledge with its top at y -4 covers z -60 to
		// -14, so walking down drops the player 4 units.
		Floor (new Vector3 (0, -0.5f, 13), new Vector3 (400, 1, 54));
		Scenes.Box (Scenes.Make ("lower", null, new Vector3 (0, -4.5f, -37), 8), new Vector3 (400, 1, 46));
		var states = new HashSet<string> ();
		Engine.SetAxis ("Vertical", -1);
		for (int i = 0; i < 100; i++) {
			// the stick is held down for 30 frames, then released.
			if (i == 30) Engine.SetAxis ("Vertical", 0);
			Engine.Step (1);
			states.Add (PlayerAnim.currentState);
		}
		Assert.Contains ("player_actions", states);
		Assert.Contains ("player_falling", states);
		Assert.Equal (-2, Player.transform.position.y, 2);
		Assert.True (Player.transform.position.z < -20);
		NoErrors ();
	}

	[Fact]
	public void CrossingTheRightEdgeBringsThePlayerInThroughTheLeftWithParticlesASoundAndOnLevelOneTheBeam ()
	{
		Level (1);
		var beam = Find ("lightBeam").transform.GetChild (4).GetComponent<MeshRenderer> ();
		Assert.False (beam.enabled);
		var jump = CrossWith (1, 0);
		// twice cameraSize times 1920/1200 is one screen width; crossing right brings the player
		// in from the left, so the jump is negative.
		Assert.Equal (-2 * Scenes.cameraSize * 1920 / 1200.0, jump.x, 1.5);
		Assert.True (Player.GetComponent<AudioSource> ().isPlaying);
		Engine.Step (3);
		Assert.True (Find ("Particle_System_Screen_Transition").GetComponent<ParticleSystem> ().emission.enabled);
		Assert.True (beam.enabled);
		var ghosts = Find ("ghostMaster").transform;
		Engine.Step (1);
		Assert.Equal (Player.transform.position, ghosts.position);
		// ghost 1 sits one screen width to the right and ghost 2 sits 4 times cameraSize back in
		// z.
		Assert.Equal (Player.transform.position.x + 2 * Scenes.cameraSize * 1920 / 1200f, ghosts.GetChild (1).position.x, 2);
		Assert.Equal (Player.transform.position.z - 4 * Scenes.cameraSize, ghosts.GetChild (2).position.z, 2);
		NoErrors ();
	}

	[Fact]
	public void GrabbingAWallThatPutsThePlayerOverTheEdgeCrossesTheScreenToo ()
	{
		Level (1);
		// a stone wall near the right edge; holding yButton beside it grabs it and carries the
		// player over the edge, wrapping them to x below 0.
		Scenes.Box (Scenes.Make ("stoneWall", null, new Vector3 (39.6f, 2, -10), 13), new Vector3 (2, 4, 4));
		WalkTo (new Vector3 (41.4f, 0, -4));
		WalkTo (new Vector3 (41.4f, 0, -10));
		Stick (-0.3f, 0, 3);
		Engine.Step (10);
		Engine.Hold ("yButton");
		Engine.Step (2);
		Assert.True (Player.transform.position.x < 0);
		NoErrors ();
	}

	[Theory]
	[InlineData (1, 0, -64, 0)]
	[InlineData (-1, 0, 64, 0)]
	[InlineData (0, 1, 0, -80)]
	[InlineData (0, -1, 0, 80)]
	public void TheScreenWrapsThroughEachEdge (float x, float y, double dx, double dz)
	{
		Level (2);
		var jump = CrossWith (x, y);
		Assert.Equal (dx, jump.x, 1.5);
		Assert.Equal (dz, jump.z, 1.5);
	}

	[Fact]
	public void RepeatedFallsOutOfTheScreenRespawnThePlayerAtItsLastSafePlace ()
	{
		Level (1);
		// the floor spans x -5 to 5, so running right leaves it; the loop waits until the player
		// is back between 0 and 5, standing at y 2 with full health.
		Floor (new Vector3 (0, -0.5f, -7), new Vector3 (10, 1, 14));
		Stick (1, 0, 30);
		Assert.True (Player.transform.position.x > 5);
		for (int i = 0; i < 250 && Player.transform.position.x > 5; i++) Engine.Step (1);
		Assert.InRange (Player.transform.position.x, 0, 5);
		Assert.Equal (2, Player.transform.position.y, 2);
		Engine.Step (30);
		Assert.Equal (2, Player.transform.position.y, 2);
		Assert.Equal (100, Find ("hb").GetComponent<healthBar_script> ().health);
		NoErrors ();
	}
}
