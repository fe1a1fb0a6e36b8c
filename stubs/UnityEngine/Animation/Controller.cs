// Stand-in for Unity's RuntimeAnimatorController, AnimationClip and StateMachineBehaviour. A controller asset
// (JSON of its serialized fields) lists its states and transitions for the stand-in Animator, and each state's
// animation events (a time in seconds and the method that the Animator's GameObject receives then).
using System;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		[Serializable]
		public class State
		{
			public string name = "";
			public float length = 1f;
			public bool loop;
			public string next = "";
			public string[] behaviours = new string[0];
			public Event[] events = new Event[0];
		}

		[Serializable]
		public class Event
		{
			public float time;
			public string functionName = "";
		}

		// from "" = any state; parameter is a trigger, or a bool (value 1 = true, 0 = false) or int equal to value
		[Serializable]
		public class Transition
		{
			public string from = "";
			public string to = "";
			public string parameter = "";
			public float value;
		}

		[SerializeField] string _defaultState = "";
		[SerializeField] State[] _states = new State[0];
		[SerializeField] Transition[] _transitions = new Transition[0];

		internal Transition[] Transitions => _transitions ?? new Transition[0];

		internal State DefaultState() => Find(_defaultState) ?? (_states != null && _states.Length > 0 ? _states[0] : null);

		internal State Find(string stateName)
		{
			if (_states == null || stateName == null) return null;
			if (stateName.StartsWith("Base Layer.")) stateName = stateName.Substring("Base Layer.".Length);
			return Array.Find(_states, s => s.name == stateName);
		}

		internal State Find(int hash) => _states == null ? null : Array.Find(_states, s => Animator.StringToHash(s.name) == hash);
	}

	public class Motion : Object { }

	public sealed class AnimationClip : Motion
	{
		[SerializeField] float _length;
		public float length => _length;
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
