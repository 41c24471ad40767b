// A plain stand-in for the Unity engine: objects, game objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		string objectName = "";
		public virtual string name { get => objectName; set => objectName = value; }

		static bool IsNull (Object o) => o is null || o.destroyed;
		public static bool operator == (Object a, Object b) => IsNull (a) || IsNull (b) ? IsNull (a) && IsNull (b) : ReferenceEquals (a, b);
		public static bool operator != (Object a, Object b) => !(a == b);
		public static implicit operator bool (Object o) => !IsNull (o);

		public static T Instantiate<T> (T original) where T : Object
		{
			if (original is GameObject go)
				return (T)(Object)Engine.Clone (go, null, null);
			// A non-GameObject original is copied field by field on its own here, unlike Unity,
			// which clones a component's whole game object and returns the matching component of
			// the copy.
			var copy = (Object)original.MemberwiseClone ();
			copy.destroyed = false;
			return (T)copy;
		}

		/// <summary>
		/// The original is cast to GameObject, so passing a component throws InvalidCastException
		/// in this stub, unlike Unity, which accepts any object here.
		/// </summary>
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object =>
			(T)(Object)Engine.Clone ((GameObject)(Object)original, position, rotation);

		public static void Destroy (Object obj, float t = 0)
		{
			if (!IsNull (obj))
				Engine.destroys.Add ((obj, Time.time + t));
		}
	}

	[AttributeUsage (AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage (AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component> ();
		[NonSerialized] internal bool inScene = true;
		public readonly Transform transform;
		public string tag = "Untagged";
		public int layer;
		bool active = true;

		public GameObject (string name = "New Game Object")
		{
			this.name = name;
			// Every game object gets a RectTransform in this stub, unlike Unity, where game
			// objects outside a UI get a plain Transform.
			transform = new RectTransform ();
			transform.gameObject = this;
			components.Add (transform);
			Engine.objects.Add (this);
		}

		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive (bool value)
		{
			if (value == active) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy)
				Engine.ActiveChanged (this, !was);
		}

		public T AddComponent<T> () where T : Component, new() => (T)AddComponent (typeof (T));

		internal Component AddComponent (Type type)
		{
			var c = (Component)Activator.CreateInstance (type, true);
			c.gameObject = this;
			components.Add (c);
			if (inScene) Engine.pending.Add (c);
			return c;
		}

		public T GetComponent<T> () => (T)(object)components.FirstOrDefault (c => c is T && !c.destroyed);

		public void SendMessage (string methodName, object value = null) => Engine.SendMessage (this, methodName, value);

		/// <summary>
		/// Only the whole name is compared here, unlike Unity, which also reads a name containing
		/// slashes as a path through the hierarchy.
		/// </summary>
		public static GameObject Find (string name) => Engine.Active ().FirstOrDefault (g => g.name == name);

		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag (string tag) => Engine.Active ().Where (g => g.tag == tag).ToArray ();
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject owner;
		public GameObject gameObject { get => owner; internal set => owner = value; }
		public Transform transform => owner.transform;
		public string tag { get => owner.tag; set => owner.tag = value; }
		public override string name { get => owner.name; set => owner.name = value; }
		public T GetComponent<T> () => owner.GetComponent<T> ();
		public void SendMessage (string methodName, object value = null) => owner.SendMessage (methodName, value);
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled {
			get => isEnabled;
			set {
				if (value == isEnabled) return;
				isEnabled = value;
				// Only enabling calls OnEnable; setting enabled to false calls no OnDisable here,
				// unlike Unity, which calls it when an enabled behaviour on an active object is
				// disabled.
				if (value && this is MonoBehaviour mb && mb.awoken && owner.activeInHierarchy)
					Engine.Call (mb, "OnEnable");
			}
		}
	}

	public class Coroutine
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal object wait;
		internal float until;
		internal int frame;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;

		public Coroutine StartCoroutine (IEnumerator routine) => Engine.StartCoroutine (this, routine);

		public Coroutine StartCoroutine (string methodName, object value = null)
		{
			var m = Engine.FindMethod (GetType (), methodName, value == null ? 0 : 1);
			return StartCoroutine ((IEnumerator)m.Invoke (this, value == null ? null : new[] { Engine.Convert (value, m.GetParameters ()[0].ParameterType) }));
		}

		public void StopCoroutine (IEnumerator routine)
		{
			foreach (var c in Engine.routines)
				if (c.routine == routine) c.done = true;
		}

		public void Invoke (string methodName, float time) => Engine.invokes.Add ((this, methodName, Time.time + time));

		public static void print (object message) => Debug.Log (message);
	}

	public class Transform : Component
	{
		[NonSerialized] internal Transform parentTransform;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal Transform () { }

		public Transform parent {
			get => parentTransform;
			set {
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				parentTransform?.children.Remove (this);
				bool was = owner.activeInHierarchy;
				parentTransform = value;
				value?.children.Add (this);
				position = p;
				rotation = r;
				Vector3 ps = value is null ? Vector3.one : value.lossyScale;
				localScale = new Vector3 (Div (s.x, ps.x), Div (s.y, ps.y), Div (s.z, ps.z));
				if (was != owner.activeInHierarchy)
					Engine.ActiveChanged (owner, !was);
			}
		}

		static float Div (float a, float b) => b == 0 ? 0 : a / b;

		public int childCount => children.Count;
		public Transform GetChild (int index) => children [index];

		internal Vector3 lossyScale => parentTransform is null ? localScale : Vector3.Scale (parentTransform.lossyScale, localScale);

		public Vector3 position {
			get => parentTransform is null ? localPosition : parentTransform.position + parentTransform.rotation * Vector3.Scale (parentTransform.lossyScale, localPosition);
			set {
				if (parentTransform is null) { localPosition = value; return; }
				Vector3 l = Quaternion.Inverse (parentTransform.rotation) * (value - parentTransform.position), s = parentTransform.lossyScale;
				localPosition = new Vector3 (Div (l.x, s.x), Div (l.y, s.y), Div (l.z, s.z));
			}
		}

		public Quaternion rotation {
			get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
			set => localRotation = parentTransform is null ? value : Quaternion.Inverse (parentTransform.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler (value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler (value); }
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 TransformDirection (Vector3 direction) => rotation * direction;
		public void Translate (Vector3 translation) => position += rotation * translation;
		public void Rotate (float x, float y, float z) => localRotation = localRotation * Quaternion.Euler (x, y, z);
		public void LookAt (Transform target) => LookAt (target.position);

		public void LookAt (Vector3 worldPosition)
		{
			if (worldPosition - position != Vector3.zero)
				rotation = Quaternion.LookRotation (worldPosition - position);
		}
	}

	public class RectTransform : Transform
	{
		internal RectTransform () { }
	}
}
