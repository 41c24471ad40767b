/*
 * Tests a pressure button that drives a door Animator's isTriggered flag, and a door mat that
 * reacts to animation events. Button builds a door group at (20,0,10) holding a door Animator, a
 * frame and a trigger box with a button_script whose timerLimit and index come from the arguments.
 * Tests then move bodies or the player onto the button and step the engine. The door mat test
 * gives an Animator an "open" state whose events all fire at time 0 and call the mat script's
 * methods, then checks glow, smoke and sound.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ButtonTests : World
{
	/// <summary>
	/// Returns both the button object and the door Animator, so a test can move things onto the
	/// button and read isTriggered from the door.
	/// </summary>
	static (GameObject button, Animator door) Button (float timerLimit, string name = "button", int index = 0)
	{
		var group = Scenes.Make ("doorGroup", null, new Vector3 (20, 0, 10));
		var door = Scenes.Make ("door", group.transform).AddComponent<Animator> ();
		Scenes.Make ("frame", group.transform);
		var button = Scenes.Make (name, group.transform);
		Scenes.Box (button, new Vector3 (3, 1, 3), true);
		button.AddComponent<AudioSource> ();
		Scenes.Make ("line", button.transform).AddComponent<MeshRenderer> ();
		var b = button.AddComponent<button_script> ();
		b.timerLimit = timerLimit;
		b.index = index;
		b.mat = Scenes.Blank ();
		b.white = Scenes.Blank ();
		return (button, door);
	}

	[Fact]
	public void ABodyOnTheButtonOpensItsDoorUntilTimerLimitAfterItLeaves ()
	{
		Level (1);
		var (button, door) = Button (1);
		var body = Scenes.Make ("body", null, new Vector3 (40, 1, 10));
		body.AddComponent<Rigidbody> ();
		Scenes.Box (body, Vector3.one);
		Engine.Step (2);
		Assert.False (door.GetBool ("isTriggered"));
		// Moving the body from x 40 to the button's x 20 puts it inside the 3x1x3 trigger box.
		body.transform.position = new Vector3 (20, 1, 10);
		Engine.Step (100);
		Assert.True (door.GetBool ("isTriggered"));
		body.transform.position = new Vector3 (40, 1, 10);
		// With timerLimit 1 the door is still triggered 45 steps after the body leaves and has
		// closed 10 steps later, so the hold ends between those two checks.
		Engine.Step (45);
		Assert.True (door.GetBool ("isTriggered"));
		Engine.Step (10);
		Assert.False (door.GetBool ("isTriggered"));
		NoErrors ();
	}

	[Fact]
	public void TheFirstButtonTurnsThePlayerToItsDoor ()
	{
		Level (1);
		var (button, door) = Button (1, "firstButton");
		door.transform.position = new Vector3 (20, 0, 30);
		// The walk stops as soon as the door opens. The player's yaw is then compared with Atan2
		// of the x and z offsets to the door, which was moved to z 30.
		WalkTo (new Vector3 (20, 0, 10), () => door.GetBool ("isTriggered"));
		Engine.Step (5);
		Assert.Equal ("player_events", PlayerAnim.currentState);
		var p = Player.transform.position;
		Assert.Equal (Mathf.Atan2 (20 - p.x, 30 - p.z) * Mathf.Rad2Deg, Player.transform.eulerAngles.y, 1);
		NoErrors ();
	}

	[Fact]
	public void AButtonWhoseIndexTheLightHasReachedStaysOpen ()
	{
		Level (2);
		var (button, door) = Button (1, "button", 1);
		// With index 1, 110 steps alone do not open the door. It opens only after the light's
		// index reaches 1, and the button is then found sunk to y -0.3.
		Engine.Step (110);
		Assert.False (door.GetBool ("isTriggered"));
		WalkTo (Scenes.path [0], () => Light.index == 1);
		Engine.Step (300);
		Assert.True (door.GetBool ("isTriggered"));
		Assert.Equal (-0.3f, button.transform.position.y, 2);
	}

	[Fact]
	public void ADoorMatLerpsItsGlowRaisesSmokeAndPlaysItsSoundsOnItsAnimationEvents ()
	{
		Level (1);
		var mat = Scenes.Make ("doorMat", null, new Vector3 (-20, 0, 20));
		for (int side = 0; side < 2; side++) {
			var t = Scenes.Make ("side" + side, mat.transform).transform;
			for (int i = 0; i < 4; i++) Scenes.Make ("part" + i, t).AddComponent<MeshRenderer> ();
			Scenes.Make ("glow", t.GetChild (3)).AddComponent<MeshRenderer> ();
		}
		mat.AddComponent<AudioSource> ();
		var script = mat.AddComponent<doorMat_script> ();
		script.mat = Scenes.Blank ();
		// mat starts with black emission and white with full emission, so the glow read later is
		// expected to lie between them while setTargetLerp(1) moves it.
		script.mat.SetColor ("_EmissionColor", new Color (0, 0, 0));
		script.white = Scenes.Blank ();
		script.white.SetColor ("_EmissionColor", new Color (1, 1, 1));
		script.smoke = Find ("pushCube").GetComponent<cube_script> ().Smoke;
		script.sound = new[] { new AudioClip () };
		var open = new AnimatorState { length = 1 };
		foreach (var (time, method, arg) in new (float, string, object)[] { (0, "setTargetLerp", 1f), (0, "StartEmittingSmoke", null), (0, "quake", null), (0, "playSound", 0) })
			open.events.Add (new AnimationEvent { time = time, functionName = method, parameter = arg });
		var anim = mat.AddComponent<Animator> ();
		anim.controller ["open"] = open;
		Engine.Step (1);
		anim.Play ("open");
		Engine.Step (5);
		// Five glow renderers are sampled, using the glow child where a part has one and the part
		// itself otherwise. A single distinct value shows that they all share one lerped colour.
		var glows = new[] { (0, 1), (0, 2), (1, 1), (1, 2), (1, 3) }.Select (p => mat.transform.GetChild (p.Item1).GetChild (p.Item2))
			.Select (t => (t.childCount > 0 ? t.GetChild (0) : t).GetComponent<Renderer> ().material.GetColor ("_EmissionColor").r).ToArray ();
		Assert.Single (glows.Distinct ());
		Assert.InRange (glows [0], 0.05f, 0.5f);
		Engine.Step (25);
		var glow = mat.transform.GetChild (1).GetChild (3).GetChild (0).GetComponent<Renderer> ().material.GetColor ("_EmissionColor").r;
		Assert.InRange (glow, 0.5f, 1f);
		// The 60 objects under smokes and the playing AudioSource show that the StartEmittingSmoke
		// and playSound events fired.
		Assert.Equal (60, Find ("smokes").transform.childCount);
		Assert.True (mat.GetComponent<AudioSource> ().isPlaying);
		// The shared white material keeps its green emission at 1.
		Assert.Equal (0, script.white.GetColor ("_EmissionColor").g - 1, 3);
		NoErrors ();
	}
}
