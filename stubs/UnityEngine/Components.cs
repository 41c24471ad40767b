// A plain stand-in for the Unity engine: sound, particles, lights, cloth and the UI, holding their state.
using System;
using System.Linq;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1;
		public float volume = 1;
		[NonSerialized] bool playing;
		[NonSerialized] float started;

		// playing until Stop, or until its clip's length has passed when it has one
		public bool isPlaying => playing;
		public void Play () { playing = true; started = Time.time; }
		public void Stop () => playing = false;

		internal void Advance ()
		{
			// The clip ends after its length whatever the pitch, unlike Unity, where pitch changes
			// the playing time.
			if (playing && clip != null && clip.length > 0 && Time.time - started >= clip.length) playing = false;
		}
	}

	public class ParticleSystem : Component
	{
		public float startSize = 1;
		public float startLifetime = 1;
		[NonSerialized] bool playing;
		[NonSerialized] int count;
		internal bool emissionEnabled = true;
		internal float emissionRate = 10;
		internal float shapeRadius = 1;
		internal SkinnedMeshRenderer shapeRenderer;

		public bool isPlaying => playing;
		public int particleCount => count;
		public void Play () => playing = true;
		public void Stop () => playing = false;
		/// <summary>
		/// Emit only raises a count that never falls and Play spawns nothing, unlike Unity, where
		/// particles follow the emission rate and die with their lifetime.
		/// </summary>
		public void Emit (int n) => count += n;
		public EmissionModule emission => new EmissionModule (this);
		public ShapeModule shape => new ShapeModule (this);

		public struct EmissionModule
		{
			readonly ParticleSystem system;
			internal EmissionModule (ParticleSystem s) { system = s; }
			public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
			public float rate { get => system.emissionRate; set => system.emissionRate = value; }
		}

		public struct ShapeModule
		{
			readonly ParticleSystem system;
			internal ShapeModule (ParticleSystem s) { system = s; }
			public float radius { get => system.shapeRadius; set => system.shapeRadius = value; }
			public SkinnedMeshRenderer skinnedMeshRenderer { get => system.shapeRenderer; set => system.shapeRenderer = value; }
		}
	}

	public class Light : Behaviour
	{
		public float intensity = 1;
		public float range = 10;
		public float shadowStrength = 1;
	}

	public class Cloth : Component
	{
		public bool enabled = true;
	}
}

namespace UnityEngine.UI
{
	public class Button : Behaviour
	{
		public bool interactable = true;
	}

	public class Text : Behaviour
	{
		public string text = "";
		public Color color = Color.white;
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour
	{
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject (GameObject selected) => currentSelectedGameObject = selected;
	}
}
