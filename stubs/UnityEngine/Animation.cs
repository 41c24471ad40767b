// A plain stand-in for the Unity engine: the Animator, with parameters and a current state, and the plain controller a
// host may give it in place of the animator controller and clip assets that the project does not hold.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>A state of the plain controller: its length, the state that follows when it ends (with none it loops), the
	/// transitions taken as soon as a parameter (a Bool or an Integer) has their value, and the events its clip fires.</summary>
	public class AnimatorState
	{
		public float length;
		public string next;
		public List<AnimatorTransition> transitions = new List<AnimatorTransition> ();
		public List<AnimationEvent> events = new List<AnimationEvent> ();
	}

	public class AnimatorTransition
	{
		public string parameter;
		public object value;
		public string state;
	}

	/// <summary>A method sent by SendMessage to the Animator's object when the state's time passes `time`.</summary>
	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public object parameter;
	}

	public struct AnimatorStateInfo
	{
		public int fullPathHash { get; internal set; }
	}

	public class Animator : Behaviour
	{
		public float speed = 1;
		public Dictionary<string, AnimatorState> controller = new Dictionary<string, AnimatorState> ();
		[System.NonSerialized] string state = "";
		[System.NonSerialized] float stateTime;
		[System.NonSerialized] bool entered;
		[System.NonSerialized] string playing;
		[System.NonSerialized] float playingTime;
		[System.NonSerialized] Dictionary<string, object> parameters = new Dictionary<string, object> ();

		public static int StringToHash (string name)
		{
			unchecked {
				int h = (int)2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return h;
			}
		}

		/// <summary>The current state's name.</summary>
		public string currentState => state;

		// as in the engine, the state becomes current in the Animator's step of this frame, after Update
		public void Play (string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			if (stateName == (playing ?? state) && float.IsNegativeInfinity (normalizedTime)) return;
			playing = stateName;
			playingTime = float.IsNegativeInfinity (normalizedTime) ? 0 : normalizedTime;
		}

		void Enter (string stateName, float normalizedTime)
		{
			state = stateName;
			stateTime = normalizedTime * (controller.TryGetValue (stateName, out var s) ? s.length : 0);
			entered = true;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo (int layerIndex) =>
			new AnimatorStateInfo { fullPathHash = StringToHash ("BaseLayer." + state) };

		T Get<T> (string name) => parameters.TryGetValue (name, out var v) ? (T)v : default;
		public float GetFloat (string name) => Get<float> (name);
		public bool GetBool (string name) => Get<bool> (name);
		public int GetInteger (string name) => Get<int> (name);
		public void SetFloat (string name, float value) => parameters [name] = value;
		public void SetBool (string name, bool value) => parameters [name] = value;
		public void SetInteger (string name, int value) => parameters [name] = value;

		// one frame: the state's time passes, its events are sent and it may end
		internal void Advance ()
		{
			if (!enabled) return;
			if (playing != null) {
				Enter (playing, playingTime);
				playing = null;
			}
			if (!controller.TryGetValue (state, out var s)) return;
			float from = stateTime, to = stateTime + Time.deltaTime * speed;
			bool first = entered;
			entered = false;
			stateTime = to;
			foreach (var e in s.events.Where (e => (first ? e.time >= from : e.time > from) && e.time <= to).ToList ()) {
				if (playing != null || destroyed) return;
				Engine.SendMessage (gameObject, e.functionName, e.parameter);
			}
			if (playing != null) return;
			foreach (var t in s.transitions)
				if (t.state != state && Equals (parameters.TryGetValue (t.parameter, out var v) ? v : System.Activator.CreateInstance (t.value.GetType ()), t.value)) {
					Enter (t.state, 0);
					return;
				}
			if (s.length > 0 && to >= s.length) {
				if (s.next != null) Enter (s.next, 0);
				else { stateTime -= s.length; entered = true; }
			}
		}
	}
}
