/*
 * Tests visual effects and small helper scripts: dash and landing animation events, run and dash
 * smoke, landing smoke scaled by force, cloner_script rows, floor placement and following, cursor
 * hiding, and layer switching by camera bounds. Count counts only the objects in Engine.objects
 * that have the given name and are active in the hierarchy. PlayerMat is the first material in
 * playerMat of the model's instantiate_in_anim_script.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectsTests : World
{
	static int Count (string name) => Engine.objects.Count (o => o.name == name && o.activeInHierarchy);
	static Material PlayerMat => Player.transform.GetChild (0).GetComponent<instantiate_in_anim_script> ().playerMat [0];

	[Fact]
	public void TheAnimationEventsOfADashAndOfALandingRaiseTheirEffectsAndSounds ()
	{
		Level (1);
		// With actionIndex 0, player_actions makes the trail a child of the player and shows
		// dashFx_00 within 4 steps.
		PlayerAnim.SetFloat ("actionIndex", 0);
		PlayerAnim.Play ("player_actions");
		Engine.Step (4);
		Assert.Equal (Player.transform, Find ("player_trail").transform.parent);
		Assert.True (Find ("player_trail").GetComponent<TrailRenderer> ().enabled);
		Assert.True (Find ("dashFx_00").activeSelf);
		var fade = Find ("dashFx_00").GetComponent<Renderer> ().material;
		float alpha = fade.GetColor ("_TintColor").a;
		Engine.Step (1);
		// The tint alpha of dashFx_00 drops by 0.09 in one step.
		Assert.Equal (alpha - 0.09f, fade.GetColor ("_TintColor").a, 3);
		Assert.Equal (1, Count ("dashGhost(Clone)"));
		Assert.Equal (0.5f, Find ("dashGhost(Clone)").GetComponent<Renderer> ().material.GetColor ("_TintColor").a);
		var model = Player.transform.GetChild (0).gameObject;
		// The clip played must be entry 19, 20 or 21 of the model's sounds array.
		Assert.Contains (System.Array.IndexOf (model.GetComponent<playSoundInAnim_script> ().sounds, model.GetComponent<AudioSource> ().clip), new[] { 19, 20, 21 });
		Engine.Step (30);
		// Thirty steps later the trail has been handed to PopUp.
		Assert.Equal (Find ("PopUp").transform, Find ("player_trail").transform.parent);
		int impacts = Count ("impact(Clone)");
		// Playing player_events adds one impact and one exclamation mark and starts the smoke. It
		// also pushes the player's emission above 1.5, which settles near 0.7 within 60 steps.
		PlayerAnim.Play ("player_events");
		Engine.Step (2);
		Assert.Equal (impacts + 1, Count ("impact(Clone)"));
		Assert.Equal (1, Count ("exclamationMark(Clone)"));
		Assert.True (Find ("smokeEmitter").transform.GetChild (0).GetComponent<ParticleSystem> ().isPlaying);
		Assert.True (PlayerMat.GetColor ("_EmissionColor").r > 1.5f);
		Engine.Step (60);
		Assert.Equal (0.7f, PlayerMat.GetColor ("_EmissionColor").r, 1);
		NoErrors ();
	}

	[Fact]
	public void RunSmokeGrowsFadesAndGoesAndDashSmokeAndGhostsGoByThemselves ()
	{
		Level (1);
		Stick (1, 0, 40);
		var smoke = Find ("smokes").transform.GetChild (0);
		Assert.Equal ("smoke(Clone)", smoke.name);
		Stick (0, 0, 60);
		// smoke == null uses Unity's overloaded equality, which is true for a destroyed object, so
		// this shows the run smoke is gone after 60 idle steps.
		Assert.True (smoke == null);
		var dash = Scenes.Make ("dashSmoke", null, new Vector3 (0, 1, 0));
		dash.AddComponent<dashSmoke_script> ().dir = new Vector3 (1, 0, 0);
		Engine.Step (3);
		// dir (1,0,0) moves the dash smoke toward +x, and 8 steps in all are enough for it to be
		// destroyed.
		Assert.True (dash.transform.position.x > 0);
		Engine.Step (5);
		Assert.True (dash == null);
		PlayerAnim.Play ("player_actions");
		Engine.Step (5);
		Assert.Equal (1, Count ("dashGhost(Clone)"));
		Engine.Step (15);
		Assert.Equal (0, Count ("dashGhost(Clone)"));
	}

	[Theory]
	[InlineData (10, 0.8f, 4)]
	[InlineData (40, 2, 16)]
	[InlineData (200, 3.5f, 55)]
	public void TheLandingSmokeSizeAndImpactFollowTheLandingsForce (float force, float size, float bump)
	{
		Level (1);
		var emitter = Find ("smokeEmitter");
		emitter.SendMessage ("SetIntensity", force);
		emitter.SendMessage ("emitSmokes");
		Assert.Equal (size, emitter.transform.GetChild (0).GetComponent<ParticleSystem> ().startSize, 3);
		Assert.Equal (bump, emitter.transform.GetChild (3).GetComponent<Renderer> ().material.GetFloat ("_BumpAmt"), 0);
	}

	[Theory]
	[InlineData (cloner_script.Axis.x, 0)]
	[InlineData (cloner_script.Axis.y, 1)]
	[InlineData (cloner_script.Axis.z, 2)]
	public void ClonesLineUpAlongTheirAxis (cloner_script.Axis axis, int index)
	{
		Engine.Step (1);
		var row = Scenes.Make ("row", null, new Vector3 (1, 2, 3));
		row.transform.localScale = new Vector3 (2, 3, 4);
		row.AddComponent<MeshRenderer> ();
		for (int i = 0; i < 3; i++) Scenes.Make ("clone" + i, row.transform);
		var cloner = row.AddComponent<cloner_script> ();
		cloner.axis = axis;
		cloner.minusOffSet = 0.5f;
		Engine.Step (1);
		float[] start = { 1, 2, 3 }, size = { 2, 3, 4 };
		for (int i = 0; i < 3; i++) {
			var p = row.transform.GetChild (i).position;
			// Child i is expected at start + (scale - minusOffSet) * (i + 1) on the chosen axis.
			// For axis y, start 2 and scale 3 give 4.5, 7 and 9.5.
			Assert.Equal (start [index] + (size [index] - 0.5f) * (i + 1), new[] { p.x, p.y, p.z } [index], 3);
		}
	}

	[Fact]
	public void ObjectsSitOnTheFloorFollowOthersOnXAndZAndTheCursorHides ()
	{
		Engine.Step (1);
		var block = Scenes.Make ("block", null, new Vector3 (3, 7, 3));
		block.transform.localScale = new Vector3 (1, 5, 1);
		block.AddComponent<MeshRenderer> ();
		block.AddComponent<putOnFloor_script> ();
		var follower = Scenes.Make ("follower", null, new Vector3 (0, 9, 0));
		follower.AddComponent<followObject_script> ().objectToFollow = block.transform;
		Scenes.Make ("camera").AddComponent<noCursor_Camera_script> ();
		Engine.Step (1);
		// The block, 5 units tall, ends with its centre at 2.5, half its height above y 0. The
		// follower takes the block's x and z but keeps its own y of 9.
		Assert.Equal (new Vector3 (3, 2.5f, 3), block.transform.position);
		Assert.Equal (new Vector3 (3, 9, 3), follower.transform.position);
		Assert.False (Cursor.visible);
	}

	[Fact]
	public void AColliderKeepsItsLayerOnlyWhileTheCamerasBoxHoldsIt ()
	{
		Level (1);
		var rock = Scenes.Make ("rock", null, new Vector3 (0, 1, 0), 23);
		Scenes.Box (rock, Vector3.one);
		rock.AddComponent<Rigidbody> ().isKinematic = true;
		rock.AddComponent<collider_outOfScreen_script> ();
		Engine.Step (3);
		// The rock keeps layer 23 while in view. Moved to x 200 it is switched to 16, and back at
		// x 5 it returns to 23.
		Assert.Equal (23, rock.layer);
		rock.transform.position = new Vector3 (200, 1, 0);
		Engine.Step (2);
		Assert.Equal (16, rock.layer);
		rock.transform.position = new Vector3 (5, 1, 0);
		Engine.Step (2);
		Assert.Equal (23, rock.layer);
	}
}
