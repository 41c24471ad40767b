/*
 * Checks the ambient scripts. Each test loads a level, adds objects with Scenes.Make and the
 * script under test, steps frames with Engine.Step, then asserts on positions, material values,
 * lights, animator parameters and destroyed objects. Input and setup go through helpers inherited
 * from World.
 */
using UnityEngine;
using Xunit;

public class AmbientTests : World
{
	[Fact]
	public void AButterflyFleesFromThePlayerAndIsGoneOffScreen ()
	{
		Level (1);
		// The wings object is made first, so it is child 0, where the Animator state is read.
		var butterfly = Scenes.Make ("butterfly", null, new Vector3 (-5, 3, 5));
		butterfly.AddComponent<MeshRenderer> ();
		butterfly.AddComponent<AudioSource> ();
		Scenes.Make ("wings", butterfly.transform).AddComponent<Animator> ();
		butterfly.AddComponent<butterfly_script> ();
		Engine.Step (5);
		Assert.Equal (-5, butterfly.transform.position.x, 2);
		Stick (0, 0.5f, 20);
		Engine.Step (2);
		Assert.True (butterfly.transform.position.x < -5.5f);
		Assert.Equal (270, butterfly.transform.eulerAngles.y, 1);
		Assert.Equal ("butterly_flying", butterfly.transform.GetChild (0).GetComponent<Animator> ().currentState);
		Engine.Step (100);
		// Unity's == null is true for a destroyed object, so this checks that the butterfly
		// removed itself within 100 frames.
		Assert.True (butterfly == null);
		NoErrors ();
	}

	[Fact]
	public void SparklesTwinkleAndStayOnScreen ()
	{
		Level (1);
		var sparkle = Scenes.Make ("sparkle", null, new Vector3 (0, 1, 0));
		sparkle.AddComponent<SpriteRenderer> ();
		sparkle.AddComponent<shiningParticle_script> ().sprites = new[] { new Sprite (), new Sprite (), new Sprite () };
		Engine.Step (30);
		// Alpha is sampled after 30 frames and must differ after 10 more.
		var alpha = sparkle.GetComponent<Renderer> ().material.color.a;
		Engine.Step (10);
		Assert.NotEqual (alpha, sparkle.GetComponent<Renderer> ().material.color.a);
		sparkle.transform.position = new Vector3 (0, 1, 0);
		Engine.Step (1);
		// After a jump to x 500, two frames must bring the sparkle back to within ±45 of the
		// camera on x and between -6 and +120 on z.
		sparkle.transform.position = new Vector3 (500, 1, 0);
		Engine.Step (2);
		var cam = Camera.main.transform.position;
		Assert.InRange (sparkle.transform.position.x, cam.x - 45, cam.x + 45);
		Assert.InRange (sparkle.transform.position.z, cam.z - 6, cam.z + 120);
	}

	[Fact]
	public void ARosaceGlowsNearThePlayerOrTheLight ()
	{
		Level (2);
		Engine.Step (110);
		Material Mat (float r) { var m = new Material (); m.SetColor ("_EmissionColor", new Color (r, r, r)); return m; }
		var near = Scenes.Make ("rosace", null, Player.transform.position + new Vector3 (2, 0, 0));
		near.AddComponent<MeshRenderer> ();
		var script = near.AddComponent<rosaceMaterialLerp_script> ();
		script.noReflectionMat = Mat (0);
		script.lightMat = Mat (1);
		// The copies carry the script and both materials. lit sits at path[0], under the light
		// beam's start, and far is away from both the player and the light.
		var far = Object.Instantiate (near, new Vector3 (-20, 0, 30), Quaternion.identity);
		var lit = Object.Instantiate (near, Scenes.path [0], Quaternion.identity);
		Engine.Step (100);
		float Glow (GameObject g) => g.GetComponent<Renderer> ().material.GetColor ("_EmissionColor").r;
		Assert.True (Glow (near) > 0.5f);
		Assert.True (Glow (lit) > 0.5f);
		Assert.Equal (0, Glow (far));
	}

	[Fact]
	public void CascadesScrollAndLightsFlicker ()
	{
		Level (1);
		var cascade = Scenes.Make ("cascade");
		cascade.AddComponent<MeshRenderer> ();
		cascade.AddComponent<cascade_script> ();
		var lamp = Scenes.Make ("lamp");
		lamp.AddComponent<UnityEngine.Light> ();
		lamp.AddComponent<randomizeLightIntensity_script> ();
		// After 11 frames both texture offsets must read -0.1 on y, and the lamp's range must then
		// change within [8, 10].
		Engine.Step (11);
		Assert.Equal (-0.1f, cascade.GetComponent<Renderer> ().material.GetTextureOffset ("_MainTex").y, 3);
		Assert.Equal (-0.1f, cascade.GetComponent<Renderer> ().material.GetTextureOffset ("_BumpMap").y, 3);
		var l = lamp.GetComponent<UnityEngine.Light> ();
		Assert.Equal (0.6f, l.shadowStrength);
		var range = l.range;
		Engine.Step (5);
		Assert.NotEqual (range, l.range);
		Assert.InRange (l.range, 8, 10);
	}

	[Theory]
	[InlineData (0, 0)]
	[InlineData (150, 0.05f)]
	[InlineData (220, 0.1f)]
	[InlineData (300, 0.04f)]
	[InlineData (400, 0)]
	public void TheSunTurnsOnAsTheLightTravelsAlongThePath (float z, float intensity)
	{
		Level (2);
		var path = Find ("Path").transform;
		// Moving points 0 and 2 gives a straight path along z from 0 to 400. The beam's z picks a
		// point on it, and the sun peaks at 0.1 at z 220.
		path.GetChild (0).position = Vector3.zero;
		path.GetChild (2).position = new Vector3 (0, 0, 400);
		var sun = Scenes.Make ("sun").AddComponent<UnityEngine.Light> ();
		sun.gameObject.AddComponent<sunTuringOn_script> ();
		Find ("lightBeam").transform.position = new Vector3 (0, 19.28f, z);
		Engine.Step (2);
		Assert.Equal (intensity, sun.intensity, 3);
	}

	[Fact]
	public void TheControlHintPopsUpNearThePlayerAndGoesOnY ()
	{
		Level (1);
		// The pushCube spans x 13.5 to 16.5. At x 11.5, the player's box edge (0.75 half-width) is
		// 1.25 short of it.
		var hint = Scenes.Make ("hint", Find ("pushCube").transform, new Vector3 (0, 1, 0));
		var sprite = Scenes.Make ("sprite", hint.transform);
		sprite.AddComponent<Animator> ();
		sprite.AddComponent<SpriteRenderer> ();
		hint.AddComponent<control_info_popUp> ();
		var anim = sprite.GetComponent<Animator> ();
		Engine.Step (2);
		Assert.False (anim.GetBool ("isTriggered"));
		WalkTo (new Vector3 (11.5f, 0, -5));
		Assert.True (anim.GetBool ("isTriggered"));
		Stick (1, 0, 2);
		Engine.Step (20);
		Engine.Hold ("yButton");
		Engine.Step (2);
		Stick (1, 0, 20);
		Engine.Hold ();
		Engine.Step (30);
		Assert.False (anim.GetBool ("isTriggered"));
		Assert.True (sprite == null);
		Assert.Null (hint.GetComponent<control_info_popUp> ());
		NoErrors ();
	}

	[Fact]
	public void ExclamationMarksFadeAway ()
	{
		Level (1);
		// InstantiateExclamationMark fires at time 0 of player_events, so two frames are enough to
		// make the clone.
		PlayerAnim.Play ("player_events");
		Engine.Step (2);
		var mark = Find ("exclamationMark(Clone)");
		Assert.Equal (Player.transform, mark.transform.parent);
		Engine.Step (60);
		Assert.True (mark == null);
		var v2 = Scenes.Make ("mark");
		v2.AddComponent<MeshRenderer> ().sharedMaterial = Scenes.Blank ();
		Scenes.Make ("point", v2.transform).AddComponent<MeshRenderer> ();
		var script = v2.AddComponent<exclamationMark_V2_script> ();
		Engine.Step (1);
		// fadeCor is called directly, after one frame has passed.
		script.fadeCor ();
		Engine.Step (45);
		Assert.False (v2.activeSelf);
		v2.SetActive (true);
		// No frame is stepped after SetActive(true), so the alpha of 1 is restored on enable.
		Assert.Equal (1, v2.GetComponent<Renderer> ().material.GetColor ("_TintColor").a);
	}
}
