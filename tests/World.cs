// Helpers of the tests: each test starts from a fresh world, with the example's scenes, and plays the host's part.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public abstract class World
{
	protected World ()
	{
		// the scripts' statics live on from scene to scene, as in the engine; each test starts a fresh game
		foreach (var f in typeof (sceneData).GetFields (System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public))
			f.SetValue (null, f.FieldType.IsValueType ? Activator.CreateInstance (f.FieldType) : null);
		// Demo mode makes level one's end menu thank the player instead of going on.
		sceneData.music = sceneData.demo = true;
		Scenes.Start ();
	}

	protected static GameObject Find (string name) => GameObject.Find (name);
	protected static T Script<T> (string name) => GameObject.Find (name).GetComponent<T> ();
	protected static GameObject Player => GameObject.Find ("Player");
	protected static Animator PlayerAnim => Player.transform.GetChild (0).GetComponent<Animator> ();
	protected static moveLight_script Light => Script<moveLight_script> ("lightBeam");

	/// <summary>Loads a level and steps until the player has fallen in and landed.</summary>
	protected static void Level (int index = 1)
	{
		// One step first so the level's objects exist before the player's state is read; then up
		// to 300 frames (6 s) for the landing.
		SceneManager.LoadScene (index);
		Engine.Step (1);
		for (int i = 0; i < 300 && PlayerAnim.currentState != "player_idle"; i++) Engine.Step (1);
	}

	/// <summary>
	/// Held for `frames`, then released with one more step so the release is seen.
	/// </summary>
	protected static void Press (string button, int frames = 1)
	{
		Engine.Hold (button);
		Engine.Step (frames);
		Engine.Hold ();
		Engine.Step (1);
	}

	protected static void Stick (float x, float y, int frames)
	{
		Engine.SetAxis ("Horizontal", x);
		Engine.SetAxis ("Vertical", y);
		Engine.Step (frames);
		// The axes are reset so that later steps do not keep moving the player.
		Engine.SetAxis ("Horizontal", 0);
		Engine.SetAxis ("Vertical", 0);
	}

	/// <summary>Pushes the stick toward a point until the player stands on it (x and z).</summary>
	protected static void WalkTo (Vector3 target, Func<bool> until = null)
	{
		// `until` is checked before each step; at most 600 frames.
		for (int i = 0; i < 600 && !(until?.Invoke () ?? false); i++) {
			var p = Player.transform.position;
			var d = new Vector2 (target.x - p.x, target.z - p.z);
			if (d.magnitude < 0.5f) break;
			// Within 3 units half stick is used, whose top speed of 3 keeps the player from
			// overshooting.
			var s = d.magnitude > 3 ? d.normalized : d.normalized * 0.5f;
			Engine.SetAxis ("Horizontal", s.x);
			Engine.SetAxis ("Vertical", s.y);
			Engine.Step (1);
		}
		Stick (0, 0, 1);
	}

	/// <summary>
	/// Joined errors, so a failure shows every one of them.
	/// </summary>
	protected static void NoErrors () => Assert.Equal ("", string.Join ("\n", Engine.errors));
}
