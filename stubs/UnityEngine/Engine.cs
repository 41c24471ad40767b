// A plain stand-in for the Unity engine: the host's entry points (Reset, Prefab, SetAxis, Hold, Step, errors)
// and the frame loop that runs the scripts' callbacks in the engine's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<Component> pending = new List<Component> ();
		internal static List<Coroutine> routines = new List<Coroutine> ();
		internal static List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)> ();
		internal static List<(Object obj, float time)> destroys = new List<(Object, float)> ();
		internal static Dictionary<string, float> axes = new Dictionary<string, float> ();
		internal static HashSet<string> held = new HashSet<string> (), lastHeld = new HashSet<string> ();
		internal static HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)> ();
		internal static Dictionary<(Collider, Collider), (bool trigger, Vector3 normal)> contacts = new Dictionary<(Collider, Collider), (bool, Vector3)> ();
		internal static HashSet<Renderer> visible = new HashSet<Renderer> ();
		internal static string prefsPath;
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo> ();

		/// <summary>The errors logged since the world was reset: the scripts' exceptions and messages with no receiver.</summary>
		public static readonly List<string> errors = new List<string> ();
		/// <summary>The names of the scenes by build index.</summary>
		public static string[] sceneNames = new string[0];
		/// <summary>Set when a script called Application.Quit.</summary>
		public static bool quit;

		/// <summary>A fresh world: no objects, time 0, no input, PlayerPrefs read from the given file (none when null).</summary>
		public static void Reset (string playerPrefsPath = null)
		{
			objects.Clear (); pending.Clear (); routines.Clear (); invokes.Clear (); destroys.Clear ();
			axes.Clear (); held.Clear (); lastHeld.Clear (); ignored.Clear (); contacts.Clear (); visible.Clear ();
			errors.Clear (); quit = false;
			Time.Reset ();
			// Each reset seeds Random with 0, so runs repeat, unlike Unity, which seeds it
			// differently at each start.
			Random.InitState (0);
			Screen.width = 1920; Screen.height = 1200;
			Cursor.visible = true;
			SceneManager.Reset ();
			prefsPath = playerPrefsPath;
			PlayerPrefs.Load ();
		}

		/// <summary>Takes an object and its children out of the running scene, to be instantiated later.</summary>
		public static GameObject Prefab (GameObject go)
		{
			foreach (var g in Hierarchy (go)) {
				g.inScene = false;
				pending.RemoveAll (c => c.gameObject == g);
			}
			return go;
		}

		public static void SetAxis (string axis, float value) => axes [axis] = value;

		/// <summary>The buttons and keys held from the next frame on (all others are released).</summary>
		public static void Hold (params string[] names) => held = new HashSet<string> (names);

		public static void Step (int frames = 1)
		{
			for (int i = 0; i < frames && !quit; i++)
				Frame ();
		}

		static void Frame ()
		{
			SceneManager.LoadPending ();
			Time.frameCount++;
			// Every frame lasts 0.02 seconds of scaled time and holds exactly one FixedUpdate
			// step, unlike Unity, where deltaTime follows real frame time and a frame may hold
			// zero or several fixed steps.
			Time.deltaTime = 0.02f * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.NewFrame ();
			StartNew ();
			if (Time.timeScale > 0) {
				Time.fixedTime += Time.deltaTime;
				foreach (var b in Running ()) Call (b, "FixedUpdate");
				Physics.Simulate ();
				RunRoutines (true);
			}
			// This frame loop calls no LateUpdate, unlike Unity, which calls LateUpdate after
			// Update, the coroutines and the animation step.
			foreach (var b in Running ()) Call (b, "Update");
			foreach (var inv in invokes.Where (v => v.time <= Time.time).ToList ()) {
				invokes.Remove (inv);
				if (!inv.owner.destroyed) Call (inv.owner, inv.method);
			}
			RunRoutines (false);
			foreach (var a in Live<Animator> ()) a.Advance ();
			foreach (var a in Live<AudioSource> ()) a.Advance ();
			CheckVisibility ();
			foreach (var d in destroys.Where (d => d.time <= Time.time).ToList ()) {
				destroys.Remove (d);
				DestroyNow (d.obj);
			}
		}

		static void StartNew ()
		{
			for (int guard = 0; guard < 10 && pending.Count > 0; guard++) {
				var batch = pending.Where (c => !c.destroyed && c.gameObject.activeInHierarchy).Distinct ().ToList ();
				if (batch.Count == 0) break;
				pending.RemoveAll (batch.Contains);
				foreach (var c in batch.OfType<MonoBehaviour> ().Where (c => !c.awoken)) {
					c.awoken = true;
					Call (c, "Awake");
					if (c.enabled) Call (c, "OnEnable");
				}
				foreach (var c in batch.OfType<MonoBehaviour> ().Where (c => c.enabled && !c.destroyed)) {
					if (!c.gameObject.activeInHierarchy) { pending.Add (c); continue; }
					c.started = true;
					Call (c, "Start");
				}
			}
		}

		// the objects of the running scene that are active
		internal static IEnumerable<GameObject> Active () => objects.Where (g => g.inScene && !g.destroyed && g.activeInHierarchy);

		static List<MonoBehaviour> Running () => Live<MonoBehaviour> ().Where (b => b.started && b.enabled).ToList ();

		internal static List<T> Live<T> () where T : Component =>
			Active ().SelectMany (g => g.components.OfType<T> ()).Where (c => !c.destroyed).ToList ();

		internal static IEnumerable<GameObject> Hierarchy (GameObject go) =>
			new[] { go }.Concat (go.transform.children.SelectMany (t => Hierarchy (t.gameObject)));

		// COROUTINES -----------------------------------------------------------------
		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { routine = routine, owner = owner };
			routines.Add (c);
			Resume (c);
			return c;
		}

		static void Resume (Coroutine c)
		{
			try {
				if (!c.routine.MoveNext ()) { c.done = true; return; }
			} catch (Exception e) {
				LogException (c.owner, "coroutine", e);
				c.done = true;
				return;
			}
			c.wait = c.routine.Current;
			c.frame = Time.frameCount;
			if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
		}

		static void RunRoutines (bool fixedStep)
		{
			foreach (var c in routines.ToList ()) {
				if (c.done || c.owner.destroyed) { c.done = true; continue; }
				bool due = fixedStep ? c.wait is WaitForFixedUpdate && c.frame < Time.frameCount
					: c.wait is WaitForSeconds ? Time.time >= c.until - 1e-5f && c.frame < Time.frameCount
					: c.wait is Coroutine inner ? inner.done
					: !(c.wait is WaitForFixedUpdate) && c.frame < Time.frameCount;
				if (due) Resume (c);
			}
			routines.RemoveAll (c => c.done);
		}

		// CALLS AND MESSAGES -----------------------------------------------------------
		internal static MethodInfo FindMethod (Type type, string name, int args)
		{
			if (methods.TryGetValue ((type, name, args), out var found)) return found;
			for (var t = type; t != null && t != typeof (MonoBehaviour); t = t.BaseType) {
				var all = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where (m => m.Name == name).ToList ();
				found = all.FirstOrDefault (m => m.GetParameters ().Length == args)
					?? all.FirstOrDefault (m => m.GetParameters ().Length >= args && m.GetParameters ().Skip (args).All (p => p.IsOptional))
					?? all.FirstOrDefault (m => m.GetParameters ().Length == 0);
				if (found != null) break;
			}
			return methods [(type, name, args)] = found;
		}

		internal static object Convert (object value, Type type)
		{
			if (value == null || type.IsInstanceOfType (value)) return value;
			return System.Convert.ChangeType (value, type);
		}

		/// <summary>Calls a script's method by name; an exception is logged and the frame goes on. False when it has no such method.</summary>
		internal static bool Call (MonoBehaviour b, string name, params object[] args)
		{
			var m = FindMethod (b.GetType (), name, args.Length);
			if (m == null) return false;
			var ps = m.GetParameters ();
			var values = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
				values [i] = i < args.Length ? Convert (args [i], ps [i].ParameterType) : ps [i].HasDefaultValue ? ps [i].DefaultValue : null;
			try {
				m.Invoke (b, values);
			} catch (TargetInvocationException e) {
				LogException (b, name, e.InnerException);
			} catch (Exception e) {
				LogException (b, name, e);
			}
			return true;
		}

		static void LogException (MonoBehaviour b, string method, Exception e) =>
			Debug.LogError (b.GetType ().Name + "." + method + ": " + e.GetType ().Name + ": " + e.Message);

		internal static void SendMessage (GameObject go, string name, object value)
		{
			bool received = false;
			foreach (var b in go.components.OfType<MonoBehaviour> ().ToList ())
				received |= value == null ? Call (b, name) : Call (b, name, value);
			if (!received)
				Debug.LogError ("SendMessage " + name + " has no receiver!");
		}

		internal static void Broadcast (GameObject go, string name, object value)
		{
			foreach (var b in go.components.OfType<MonoBehaviour> ().ToList ())
				if (!b.destroyed && b.enabled && b.started) Call (b, name, value);
		}

		internal static void ActiveChanged (GameObject go, bool nowActive)
		{
			foreach (var g in Hierarchy (go).Where (g => g.activeSelf))
				foreach (var b in g.components.OfType<MonoBehaviour> ().ToList ()) {
					// Deactivating stops the behaviours' coroutines but calls no OnDisable, unlike
					// Unity, which calls OnDisable on each enabled script.
					if (!nowActive)
						routines.ForEach (c => c.done |= c.owner == b);
					else {
						if (b.awoken && b.enabled) Call (b, "OnEnable");
						if (!b.started && g.inScene) pending.Add (b);
					}
				}
		}

		// VISIBILITY -------------------------------------------------------------------
		static void CheckVisibility ()
		{
			var now = new HashSet<Renderer> (Live<Renderer> ().Where (r => r.isVisible));
			foreach (var r in visible.Where (r => !now.Contains (r) && !r.destroyed && !r.gameObject.destroyed).ToList ())
				Broadcast (r.gameObject, "OnBecameInvisible", null);
			visible = now;
		}

		// INSTANTIATE AND DESTROY --------------------------------------------------------
		internal static GameObject Clone (GameObject original, Vector3? position, Quaternion? rotation)
		{
			var map = new Dictionary<Object, Object> ();
			var root = CloneHierarchy (original, null, map);
			root.name = original.name + "(Clone)";
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			foreach (var pair in map.Where (p => p.Key is Component && !(p.Key is Transform)))
				CopyFields (pair.Key, pair.Value, map);
			return root;
		}

		static GameObject CloneHierarchy (GameObject g, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject (g.name) { tag = g.tag, layer = g.layer };
			copy.SetActive (g.activeSelf);
			map [g] = copy;
			map [g.transform] = copy.transform;
			if (parent != null) {
				copy.transform.parentTransform = parent;
				parent.children.Add (copy.transform);
			}
			copy.transform.localPosition = g.transform.localPosition;
			copy.transform.localRotation = g.transform.localRotation;
			copy.transform.localScale = g.transform.localScale;
			foreach (var c in g.components.Where (c => !(c is Transform) && !c.destroyed))
				map [c] = copy.AddComponent (c.GetType ());
			foreach (var t in g.transform.children.ToList ())
				CloneHierarchy (t.gameObject, copy.transform, map);
			return copy;
		}

		static void CopyFields (Object from, Object to, Dictionary<Object, Object> map)
		{
			bool engineType = from.GetType ().Assembly == typeof (Engine).Assembly;
			for (var t = from.GetType (); t != typeof (Component); t = t.BaseType)
				foreach (var f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					// For script types only public fields are copied, unlike Unity, which also
					// copies private fields marked SerializeField.
					if (f.IsDefined (typeof (NonSerializedAttribute)) || f.IsInitOnly || (!engineType && !f.IsPublic)) continue;
					f.SetValue (to, Map (f.GetValue (from), map));
				}
			if (to is Behaviour b) b.enabled = ((Behaviour)from).enabled;
		}

		static object Map (object value, Dictionary<Object, Object> map)
		{
			if (value is Object o && map.TryGetValue (o, out var mapped)) return mapped;
			if (value is Array a) {
				var copy = (Array)a.Clone ();
				for (int i = 0; i < copy.Length; i++) copy.SetValue (Map (copy.GetValue (i), map), i);
				return copy;
			}
			// Other values, lists included, are shared by reference between original and clone,
			// unlike Unity, which gives the clone its own copy of a serialized List.
			return value;
		}

		internal static void DestroyNow (Object obj)
		{
			if (obj.destroyed) return;
			// No OnDisable or OnDestroy is called on the removed scripts, unlike Unity.
			if (obj is GameObject go) {
				foreach (var g in Hierarchy (go).ToList ()) {
					g.destroyed = true;
					g.components.ForEach (c => c.destroyed = true);
					objects.Remove (g);
				}
				go.transform.parentTransform?.children.Remove (go.transform);
			} else if (obj is Component c) {
				c.destroyed = true;
				c.gameObject.components.Remove (c);
			} else
				obj.destroyed = true;
			routines.ForEach (r => r.done |= r.owner.destroyed);
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class WaitForFixedUpdate { }
}
