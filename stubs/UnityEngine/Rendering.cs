// A plain stand-in for the Unity engine: orthographic cameras, renderers and materials holding their state. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public int cullingMask = -1;
		public float aspect => Screen.width / (float)Screen.height;

		public static Camera main => Engine.Live<Camera> ().FirstOrDefault (c => c.enabled && c.tag == "MainCamera");

		public Vector3 WorldToScreenPoint (Vector3 position)
		{
			// The projection is always orthographic in this stub, unlike Unity, where a camera is
			// perspective by default.
			Vector3 l = Quaternion.Inverse (transform.rotation) * (position - transform.position);
			return new Vector3 ((l.x / (orthographicSize * aspect) + 1) * 0.5f * Screen.width, (l.y / orthographicSize + 1) * 0.5f * Screen.height, l.z);
		}

		public Vector3 ScreenToWorldPoint (Vector3 position)
		{
			Vector3 l = new Vector3 ((position.x / Screen.width * 2 - 1) * orthographicSize * aspect, (position.y / Screen.height * 2 - 1) * orthographicSize, position.z);
			return transform.position + transform.rotation * l;
		}
	}

	public class Texture2D : Object { }

	public class Sprite : Object { }

	public class Mesh : Object
	{
		public Bounds bounds = new Bounds (Vector3.zero, Vector3.one);
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color> ();
		readonly Dictionary<string, float> floats = new Dictionary<string, float> ();
		readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D> ();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2> ();
		public Vector2 mainTextureScale = new Vector2 (1, 1);

		public Material () { }

		public Material (Material source)
		{
			name = source.name;
			colors = new Dictionary<string, Color> (source.colors);
			floats = new Dictionary<string, float> (source.floats);
			textures = new Dictionary<string, Texture2D> (source.textures);
			offsets = new Dictionary<string, Vector2> (source.offsets);
			mainTextureScale = source.mainTextureScale;
		}

		public Color color { get => GetColor ("_Color"); set => SetColor ("_Color", value); }
		public Color GetColor (string name) => colors.TryGetValue (name, out var c) ? c : name == "_Color" ? Color.white : Color.clear;
		public void SetColor (string name, Color value) => colors [name] = value;
		public float GetFloat (string name) => floats.TryGetValue (name, out var f) ? f : 0;
		public void SetFloat (string name, float value) => floats [name] = value;
		public Texture2D GetTexture (string name) => textures.TryGetValue (name, out var t) ? t : null;
		public void SetTexture (string name, Texture2D value) => textures [name] = value;
		public Vector2 GetTextureOffset (string name) => offsets.TryGetValue (name, out var o) ? o : new Vector2 ();
		public void SetTextureOffset (string name, Vector2 value) => offsets [name] = value;

		// sets the colours and floats between start's and end's
		public void Lerp (Material start, Material end, float t)
		{
			foreach (var key in start.colors.Keys.Union (end.colors.Keys).ToList ())
				colors [key] = Color.Lerp (start.GetColor (key), end.GetColor (key), t);
			foreach (var key in start.floats.Keys.Union (end.floats.Keys).ToList ())
				floats [key] = Mathf.Lerp (start.GetFloat (key), end.GetFloat (key), t);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		[NonSerialized] Material instance;

		// reading gives the renderer its own copy of its shared material
		public Material material {
			get => instance ??= sharedMaterial is null ? new Material () : new Material (sharedMaterial);
			set { sharedMaterial = value; instance = null; }
		}

		public Bounds bounds {
			get {
				// Rotation is ignored here, unlike Unity, whose renderer bounds enclose the
				// rotated mesh.
				Bounds b = GetComponent<MeshFilter> ()?.sharedMesh?.bounds ?? new Bounds (Vector3.zero, Vector3.one);
				Vector3 s = transform.lossyScale, v = Vector3.Scale (b.size, s);
				return new Bounds (transform.position + Vector3.Scale (b.center, s), new Vector3 (Math.Abs (v.x), Math.Abs (v.y), Math.Abs (v.z)));
			}
		}

		// its bounds' centre on the main camera's screen
		public bool isVisible {
			get {
				var cam = Camera.main;
				// Unity instead counts a renderer seen by any camera, the editor's scene view
				// included, and tests its whole bounds rather than one point.
				if (!enabled || destroyed || cam is null || !gameObject.activeInHierarchy || !gameObject.inScene) return false;
				Vector3 p = cam.WorldToScreenPoint (bounds.center);
				return p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class TrailRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		[NonSerialized] internal Vector3[] positions = new Vector3[2];

		public void SetPosition (int index, Vector3 position)
		{
			if (index >= positions.Length) Array.Resize (ref positions, index + 1);
			positions [index] = position;
		}
	}
}
