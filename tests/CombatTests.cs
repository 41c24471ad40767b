/*
 * Exercises the sword, the bow, the arrow shooter, health and death. Move, Health and ArrowPrefab
 * are looked up afresh on each use: from the player, from the hb object, and from entry 5 of the
 * model's instantiate_in_anim_script.go array. Block makes a 2x4x1 box on a given layer and tag,
 * and Shooter places a shootAtPlayer_script at (0,2,20) that fires the same prefab. Tests press or
 * hold buttons, step the engine, and check animator state, light and camera targets, and health.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CombatTests : World
{
	static player_move_script Move => Player.GetComponent<player_move_script> ();
	static healthBar_script Health => Find ("hb").GetComponent<healthBar_script> ();
	/// <summary>
	/// The same go entry serves as the shooter's arrow and as the other socle's smoke prefab.
	/// </summary>
	static GameObject ArrowPrefab => Player.transform.GetChild (0).GetComponent<instantiate_in_anim_script> ().go [5];

	static GameObject Block (string name, Vector3 at, int layer, string tag = "Untagged")
	{
		var block = Scenes.Make (name, null, at, layer, tag);
		Scenes.Box (block, new Vector3 (2, 4, 1));
		return block;
	}

	static GameObject Shooter ()
	{
		var shooter = Scenes.Make ("shooter", null, new Vector3 (0, 2, 20));
		shooter.AddComponent<shootAtPlayer_script> ().arrow = ArrowPrefab;
		return shooter;
	}

	[Fact]
	public void TouchingTheSwordGivesItAndRaisesItsSocleThenASwingAtItLightsItAndTakesTheLightAndCamera ()
	{
		Level (1);
		var socle = Find ("Socle CameraTargettable").transform;
		// The socle starts sunk at y -5.95 and must stand at 0 within 300 steps of the sword being
		// picked up.
		Assert.Equal (-5.95f, socle.position.y, 2);
		Assert.Null (Find ("sword"));
		// Walking to (-15,0,5) stops once hasSword turns true. One more step lets the sword object
		// appear and swordObtainable disappear.
		WalkTo (new Vector3 (-15, 0, 5), () => Move.hasSword);
		Engine.Step (1);
		Assert.NotNull (Find ("sword"));
		Assert.Null (Find ("swordObtainable"));
		Engine.Step (300);
		Assert.Equal (0, socle.position.y, 2);
		WalkTo (new Vector3 (-15, 0, 6.5f));
		Stick (0, 0.5f, 2);
		Press ("xButton");
		Engine.Step (60);
		Assert.Equal (1, socle.GetChild (0).GetComponent<Renderer> ().material.GetColor ("_EmissionColor").r, 2);
		Assert.Equal (socle, Light.currentTarget);
		Assert.Equal (socle, Camera.main.GetComponent<cameraFollow_script> ().target);
		NoErrors ();
	}

	[Fact]
	public void XWithoutTheSwordAndBWithoutTheBowDoNothing ()
	{
		Level (1);
		Press ("xButton");
		Press ("bButton");
		Assert.Equal ("player_idle", PlayerAnim.currentState);
		Assert.Null (Find ("sword"));
		Assert.Null (Find ("arrow"));
	}

	[Fact]
	public void XSwingsInCombosOfTwo ()
	{
		Level (1);
		Move.hasSword = true;
		Press ("xButton");
		// attackIndex alternates 0 then 1 for presses 15 steps apart. A third press inside the
		// combo leaves it at 1, and after a 40-step pause it starts again at 0.
		Assert.Equal (0, PlayerAnim.GetFloat ("attackIndex"));
		Engine.Step (15);
		Press ("xButton");
		Assert.Equal (1, PlayerAnim.GetFloat ("attackIndex"));
		Engine.Step (15);
		Press ("xButton");
		Assert.Equal (1, PlayerAnim.GetFloat ("attackIndex"));
		Engine.Step (40);
		Press ("xButton");
		Assert.Equal (0, PlayerAnim.GetFloat ("attackIndex"));
	}

	[Fact]
	public void ASwordHitOnAWallThrowsThePlayerBackAndLeavesTheLightAndCamera ()
	{
		Level (1);
		// The block is placed on layer 23 at z -7.5, in reach of the swing. The hit gives
		// player_events with eventIndex 4 and a z velocity below -5, sends the light back to the
		// first path point, and puts the camera on the beam.
		Block ("wall", new Vector3 (0, 2, -7.5f), 23);
		Move.hasSword = true;
		Press ("xButton");
		Engine.Step (3);
		Assert.Equal ("player_events", PlayerAnim.currentState);
		Assert.Equal (4, PlayerAnim.GetFloat ("eventIndex"));
		Assert.True (Player.GetComponent<Rigidbody> ().velocity.z < -5);
		Assert.Equal (Find ("Path").transform.GetChild (0), Light.currentTarget);
		Assert.Equal (Find ("lightBeam").transform, Camera.main.GetComponent<cameraFollow_script> ().target);
	}

	[Fact]
	public void ASwordHitLightsASocleAndRaisesTheOtherSocles ()
	{
		Level (1);
		var socle = Find ("Socle CameraTargettable");
		socle.transform.position = new Vector3 (0, 0, -7.5f);
		var other = Block ("otherSocle", new Vector3 (20, 0, 10), 14, "cameraTargettable");
		other.AddComponent<AudioSource> ();
		Scenes.Make ("light", other.transform).AddComponent<MeshRenderer> ();
		Scenes.Make ("still", other.transform);
		other.AddComponent<turnOnCameraTargettableSocle> ().smoke = ArrowPrefab;
		// The trigger box at the socle's spot is what the swing touches, and its script holds the
		// other socle to raise.
		var switcher = Scenes.Make ("switch", null, new Vector3 (0, 2, -7.5f));
		Scenes.Box (switcher, Vector3.one, true);
		switcher.AddComponent<activateOtherCameraTargettable_script> ().cameraTargettable = new[] { other };
		Move.hasSword = true;
		Engine.Step (2);
		// Before the hit the other socle sits sunk at -5.95. It stands at 0 within 200 steps after
		// the first socle lights.
		Assert.Equal (-5.95f, other.transform.position.y, 2);
		Press ("xButton");
		Engine.Step (60);
		Assert.Equal (1, socle.transform.GetChild (0).GetComponent<Renderer> ().material.GetColor ("_EmissionColor").r, 2);
		Engine.Step (200);
		Assert.Equal (0, other.transform.position.y, 2);
	}

	[Fact]
	public void ASwordHitCutsABambooWhichFallsAwayAndFades ()
	{
		Level (1);
		var clump = Scenes.Make ("bamboos");
		var bamboo = Scenes.Make ("bamboo", clump.transform, new Vector3 (0, 2, -7.5f));
		Scenes.Box (bamboo, Vector3.one, true);
		bamboo.AddComponent<collider_outOfScreen_script> ();
		bamboo.AddComponent<bamboo_script> ();
		Move.hasSword = true;
		Engine.Step (2);
		Press ("xButton");
		// The cut detaches the bamboo from its clump during the press itself, before any step
		// runs.
		Assert.Null (bamboo.transform.parent);
		Engine.Step (40);
		// Forty steps later it has moved toward +z past -7.5 and has lost both its collider and
		// its script.
		Assert.True (bamboo.transform.position.z > -7.5f);
		Assert.Null (bamboo.GetComponent<Collider> ());
		Assert.Null (bamboo.GetComponent<bamboo_script> ());
		NoErrors ();
	}

	[Fact]
	public void BBendsTheBowWhileTheArrowSpeedGrowsAndLettingGoFiresAnArrowThatSendsTheLightToATarget ()
	{
		Level (1);
		var target = Block ("target", new Vector3 (0, 2, 20), 14, "cameraTargettable");
		Move.hasBow = true;
		Engine.Hold ("bButton");
		Engine.Step (30);
		Assert.Equal ("player_bowBended", PlayerAnim.currentState);
		// arrowSpeed reads 29 after 30 held steps. The arrow found 4 steps after release is
		// expected at 4 * 31 along z, that is, four times an arrowSpeed of 31.
		Assert.Equal (29, Move.arrowSpeed);
		Engine.Hold ();
		Engine.Step (4);
		var arrow = Find ("arrow");
		Assert.Equal (4 * 31, arrow.GetComponent<Rigidbody> ().velocity.z, 1);
		Assert.True (Engine.objects.Count (o => o.name == "traceParticle(Clone)") > 0);
		Engine.Step (20);
		Assert.Equal (target.transform, Camera.main.GetComponent<cameraFollow_script> ().target);
		Assert.Equal (target.transform, Light.currentTarget);
		NoErrors ();
	}

	[Fact]
	public void AShooterFacesAwayFromThePlayerAndItsArrowsEveryTwoSecondsHurtThePlayerWhoseBarShowsAndFades ()
	{
		Level (1);
		var shooter = Shooter ();
		Engine.Step (2);
		// The shooter at z 20 is expected to face yaw 0.
		Assert.Equal (0, shooter.transform.eulerAngles.y, 1);
		Engine.Step (25);
		// One arrow takes 10 health: 100 drops to 90 within 27 steps, shown as a bar child scaled
		// to 0.9. The bar is more than half opaque, is fully transparent 60 steps later, and the
		// next arrow brings health to 80.
		Assert.Equal (90, Health.health);
		Assert.Equal (0.9f, Find ("hb").transform.GetChild (0).localScale.x, 3);
		Assert.True (Find ("hb").GetComponent<SpriteRenderer> ().material.color.a > 0.5f);
		Engine.Step (60);
		Assert.Equal (0, Find ("hb").GetComponent<SpriteRenderer> ().material.color.a);
		Engine.Step (100);
		Assert.Equal (80, Health.health);
		NoErrors ();
	}

	[Fact]
	public void AtZeroHealthThePlayerDiesTheLightAndMusicGoOutAndTheDeathMenuRestartsTheLevel ()
	{
		Level (1);
		// From 10 health the first arrow brings health to 0, which mutes the camera's music at
		// once. The dying animation, the death menu at menu child 1 and the light fading to zero
		// follow over later steps.
		Health.health = 10;
		Shooter ();
		Engine.Step (40);
		Assert.Equal (0, Health.health);
		Assert.Equal (0, Camera.main.GetComponent<AudioSource> ().volume);
		Engine.Step (20);
		Assert.Equal ("player_dying", PlayerAnim.currentState);
		Engine.Step (60);
		Assert.True (Find ("menu").transform.GetChild (1).gameObject.activeSelf);
		var light = Find ("lightBeam").transform.GetChild (0).GetComponent<UnityEngine.Light> ();
		Assert.True (light.intensity < 1);
		Engine.Step (1500);
		Assert.Equal (0, light.intensity);
		// deathRestart reloads Level_1 with health back at 100.
		Find ("menu").GetComponent<menuFunction_script> ().deathRestart ();
		Engine.Step (60);
		Assert.Equal ("Level_1", SceneManager.GetActiveScene ().name);
		Assert.Equal (100, Health.health);
		NoErrors ();
	}

	[Fact]
	public void HealthIsCarriedFromLevelToLevel ()
	{
		Level (2);
		// Health set to 60 survives the trip to the main menu and back into Level_2 through
		// continueGame.
		Health.health = 60;
		Find ("menu").GetComponent<menuFunction_script> ().backToMainMenu ();
		Engine.Step (60);
		Find ("mainMenu").GetComponent<menuFunction_script> ().continueGame ();
		Engine.Step (60);
		Assert.Equal ("Level_2", SceneManager.GetActiveScene ().name);
		Assert.Equal (60, Health.health);
	}
}
