// A plain stand-in for the Unity engine: time, input, PlayerPrefs, the application, the log, the screen and the cursor.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale = 1;
		internal static void Reset () { deltaTime = time = fixedTime = 0; frameCount = 0; timeScale = 1; }
	}

	public enum KeyCode { Return, Escape, T, I }

	public static class Input
	{
		static HashSet<string> down = new HashSet<string> (), up = new HashSet<string> ();

		internal static void NewFrame ()
		{
			down = new HashSet<string> (Engine.held.Except (Engine.lastHeld));
			up = new HashSet<string> (Engine.lastHeld.Except (Engine.held));
			Engine.lastHeld = new HashSet<string> (Engine.held);
		}

		public static float GetAxis (string axisName) => Engine.axes.TryGetValue (axisName, out var v) ? v : 0;
		public static bool GetButton (string buttonName) => Engine.lastHeld.Contains (buttonName);
		public static bool GetButtonDown (string buttonName) => down.Contains (buttonName);
		public static bool GetButtonUp (string buttonName) => up.Contains (buttonName);
		public static bool GetKey (KeyCode key) => GetButton (key.ToString ());
		public static bool GetKeyDown (KeyCode key) => GetButtonDown (key.ToString ());
		/// <summary>
		/// Always empty in this stub, unlike Unity, which lists the connected joysticks.
		/// </summary>
		public static string[] GetJoystickNames () => new string[0];
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object> ();

		internal static void Load ()
		{
			values.Clear ();
			if (Engine.prefsPath == null || !File.Exists (Engine.prefsPath)) return;
			foreach (var line in File.ReadAllLines (Engine.prefsPath)) {
				var p = line.Split ('\t');
				if (p.Length == 3)
					values [p [1]] = p [0] == "i" ? int.Parse (p [2]) : (object)float.Parse (p [2], CultureInfo.InvariantCulture);
			}
		}

		internal static void Save ()
		{
			if (Engine.prefsPath == null) return;
			File.WriteAllLines (Engine.prefsPath, values.Select (kv =>
				(kv.Value is int ? "i" : "f") + "\t" + kv.Key + "\t" + System.Convert.ToString (kv.Value, CultureInfo.InvariantCulture)));
		}

		public static int GetInt (string key) => values.TryGetValue (key, out var v) && v is int i ? i : 0;
		public static float GetFloat (string key) => values.TryGetValue (key, out var v) && v is float f ? f : 0;
		public static void SetInt (string key, int value) => values [key] = value;
		public static void SetFloat (string key, float value) => values [key] = value;
		public static void DeleteKey (string key) => values.Remove (key);
		public static void DeleteAll () => values.Clear ();
	}

	public static class Application
	{
		public static void Quit ()
		{
			PlayerPrefs.Save ();
			Engine.quit = true;
		}
	}

	public static class Debug
	{
		public static void Log (object message) => Console.WriteLine (message);
		/// <summary>
		/// Errors are kept in a list on the engine and not printed, unlike Unity, which writes them
		/// to the console.
		/// </summary>
		public static void LogError (object message) => Engine.errors.Add (message?.ToString ());
		/// <summary>
		/// Draws nothing, unlike Unity, which shows the line in the scene view.
		/// </summary>
		public static void DrawLine (Vector3 start, Vector3 end, Color color) { }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1200;
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex { get; internal set; }
		public string name { get; internal set; }
	}

	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		static Scene active;
		static int toLoad = -1;

		/// <summary>Raised when a scene was loaded: the host builds its objects here.</summary>
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		internal static void Reset ()
		{
			sceneLoaded = null;
			toLoad = -1;
			active = Make (0);
		}

		static Scene Make (int i) => new Scene { buildIndex = i, name = i < Engine.sceneNames.Length ? Engine.sceneNames [i] : "" };

		public static Scene GetActiveScene () => Make (active.buildIndex);

		public static void LoadScene (int sceneBuildIndex) => toLoad = sceneBuildIndex;

		internal static void LoadPending ()
		{
			if (toLoad < 0) return;
			foreach (var g in Engine.objects.ToList ())
				Engine.DestroyNow (g);
			Engine.destroys.Clear ();
			Engine.invokes.Clear ();
			Engine.contacts.Clear ();
			Engine.visible.Clear ();
			active = Make (toLoad);
			toLoad = -1;
			sceneLoaded?.Invoke (active, LoadSceneMode.Single);
		}
	}
}
