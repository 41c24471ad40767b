/*
 * Tests scripted level events: fences rising near the moving player, the level six light dimming,
 * a socle toggling whether the light follows targets, and birds released when the light index or
 * the camera reaches them. Fence builds planks one unit apart at y 0.69, each with a sound child
 * holding an AudioSource. Birds builds two birds with Animators under a birdSender_script that is
 * given the light index to wait for.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelEventTests : World
{
	static GameObject Fence (Vector3 at, int planks = 3)
	{
		var fence = Scenes.Make ("fence", null, at);
		for (int i = 0; i < planks; i++)
			Scenes.Make ("sound", Scenes.Make ("plank" + i, fence.transform, new Vector3 (i, 0.69f, 0)).transform).AddComponent<AudioSource> ();
		fence.AddComponent<fencesDistanceTriggered_Script> ();
		return fence;
	}

	[Fact]
	public void FencesRiseWhenThePlayerHavingMovedComesNear ()
	{
		Level (1);
		var fence = Fence (new Vector3 (0, 0, 15), 12);
		Engine.Step (60);
		var plank = fence.transform.GetChild (0);
		// Before the player moves, the planks sit 6.4 below their height, at 0.69 - 6.4.
		Assert.Equal (0.69f - 6.4f, plank.position.y, 2);
		Time.timeScale = 2; // frames of 0.04 s, as at 25 frames a second
		// A short stick input of 0.3 moves the player and starts player_events within two steps.
		Stick (0.3f, 0, 3);
		Engine.Step (2);
		Assert.Equal ("player_events", PlayerAnim.currentState);
		Engine.Step (28);
		// Within 30 more steps all twelve planks are up at 0.69, the first and last sounds are
		// playing, and the script has disabled itself.
		Assert.All (Enumerable.Range (0, 12), i => Assert.Equal (0.69f, fence.transform.GetChild (i).position.y, 2));
		Assert.True (plank.GetChild (0).GetComponent<AudioSource> ().isPlaying && fence.transform.GetChild (11).GetChild (0).GetComponent<AudioSource> ().isPlaying);
		Assert.False (fence.GetComponent<fencesDistanceTriggered_Script> ().enabled);
		NoErrors ();
	}

	[Fact]
	public void FencesWaitForThePlayerToMoveAndToComeNear ()
	{
		Level (1);
		// The far fence at (-40,0,30) stays down while the near one at z 15 rises, so distance
		// matters as well as movement.
		var far = Fence (new Vector3 (-40, 0, 30));
		var near = Fence (new Vector3 (0, 0, 15));
		Engine.Step (100);
		Assert.Equal (0.69f - 6.4f, near.transform.GetChild (0).position.y, 2);
		Stick (0.3f, 0, 3);
		Engine.Step (30);
		Assert.Equal (0.69f, near.transform.GetChild (0).position.y, 2);
		Assert.Equal (0.69f - 6.4f, far.transform.GetChild (0).position.y, 2);
	}

	[Fact]
	public void OnLevelSixTheLightDimsAsThePlayerComesNearThenStopsFollowingThePath ()
	{
		Level (6);
		var stop = Scenes.Make ("stop", null, new Vector3 (0, 0, 45));
		stop.AddComponent<Level6_turnOffLight_StopLightBeam_script> ();
		var light = Find ("lightBeam").transform.GetChild (0).GetComponent<UnityEngine.Light> ();
		Engine.Step (1);
		var before = light.intensity;
		// Moving along the stick's second axis dims the light and turns followingTarget off.
		// Walking toward z -4 turns following back on, hides beam child 4 and restores intensity
		// 1.
		Stick (0, 0.3f, 20);
		Assert.True (light.intensity < before);
		Assert.False (Light.followingTarget);
		WalkTo (new Vector3 (0, 0, -4), () => Light.followingTarget);
		Assert.True (Light.followingTarget);
		Assert.False (Find ("lightBeam").transform.GetChild (4).gameObject.activeSelf);
		Assert.Equal (1, light.intensity);
		NoErrors ();
	}

	[Theory]
	[InlineData (true)]
	[InlineData (false)]
	public void ASocleSwitchesTheLightBetweenThePathAndThePlayersTargets (bool following)
	{
		Level (2);
		Light.followingTarget = following;
		// The socle is a layer-14 child of path point 2, placed 3 units from the player in x.
		// Within 3 steps it flips followingTarget and removes its own script.
		var socle = Scenes.Make ("socle", Find ("Path").transform.GetChild (2), default, 14);
		socle.transform.position = Player.transform.position + new Vector3 (3, 0, 0);
		socle.AddComponent<socle_followingTargetSwitch> ();
		Engine.Step (3);
		Assert.Equal (!following, Light.followingTarget);
		Assert.Null (socle.GetComponent<socle_followingTargetSwitch> ());
		// When following is turned off, the light goes to the socle's path point, index 2, and the
		// camera returns to the beam.
		if (following) {
			Assert.Equal (2, Light.index);
			Assert.Equal (Find ("lightBeam").transform, Camera.main.GetComponent<cameraFollow_script> ().target);
		}
	}

	static GameObject Birds (int index)
	{
		var sender = Scenes.Make ("birds", null, new Vector3 (0, 5, 0));
		for (int i = 0; i < 2; i++) {
			var bird = Scenes.Make ("bird" + i, sender.transform, new Vector3 (i * 3, 0, 0));
			bird.AddComponent<Animator> ();
			bird.AddComponent<bird_script> ();
		}
		sender.AddComponent<birdSender_script> ().index = index;
		return sender;
	}

	[Fact]
	public void BirdsAppearAndFlyOffWhenTheLightReachesTheirIndex ()
	{
		Level (2);
		var birds = Birds (1);
		// Birds stay hidden until the light index reaches 1, then show and move more than 1 unit
		// toward -z within 20 steps.
		Engine.Step (2);
		var bird = birds.transform.GetChild (0);
		Assert.False (bird.gameObject.activeSelf);
		WalkTo (Scenes.path [0], () => Light.index == 1);
		Engine.Step (2);
		Assert.True (bird.gameObject.activeSelf);
		var at = bird.position;
		Engine.Step (20);
		Assert.True (bird.position.z < at.z - 1);
		NoErrors ();
	}

	[Fact]
	public void OnLevelFiveBirdsWaitForTheCameraOnTheThirteenthSocle ()
	{
		Level (5);
		var birds = Birds (0);
		Engine.Step (5);
		Assert.False (birds.transform.GetChild (0).gameObject.activeSelf);
		var socle = Scenes.Make ("Socle CameraTargettable (13)", null, new Vector3 (5, 0, 5));
		// On level 5 the birds with index 0 stay hidden until the camera targets an object named
		// Socle CameraTargettable (13).
		Camera.main.GetComponent<cameraFollow_script> ().setTarget (socle.transform);
		Engine.Step (2);
		Assert.True (birds.transform.GetChild (0).gameObject.activeSelf);
	}
}
