// Stand-in for Unity's Animator: a plain state machine that moves nothing. Its controller (a
// RuntimeAnimatorController asset) names the states (length, loop, StateMachineBehaviour types, the state that
// follows at the end) and the transitions taken on a parameter (a trigger, a bool, an int). Time advances each
// frame by deltaTime * speed (or by Update(deltaTime)); entering and leaving a state calls its behaviours'
// OnStateEnter/OnStateExit. Without a controller the animator has one unnamed state of length 1, and Play enters
// a state of the given name and length 1. As the state's time passes each of its events, the event's method is
// sent to the MonoBehaviours of the animator's GameObject.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string _name;
		internal float _normalizedTime, _length, _speed;
		internal bool _loop;

		public float normalizedTime => _normalizedTime;
		public float length => _length;
		public float speed => _speed;
		public bool loop => _loop;
		public bool IsName(string name) => name == _name || name == "Base Layer." + _name;
	}

	public class Animator : Behaviour
	{
		[SerializeField] RuntimeAnimatorController _controller;
		readonly HashSet<int> _triggers = new HashSet<int>();
		readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
		readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
		readonly Dictionary<string, StateMachineBehaviour[]> _behaviours = new Dictionary<string, StateMachineBehaviour[]>();
		[NonSerialized] RuntimeAnimatorController.State _state;
		[NonSerialized] float _time;
		[NonSerialized] bool _entered;

		public float speed { get; set; } = 1f;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get => _controller;
			set { _controller = value; _state = null; _entered = false; _time = 0f; }
		}

		public static int StringToHash(string name)
		{
			unchecked
			{
				uint h = 2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return (int)h;
			}
		}

		public void SetTrigger(string name) => SetTrigger(StringToHash(name));
		public void SetTrigger(int id) => _triggers.Add(id);
		public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
		public void SetBool(int id, bool value) => _bools[id] = value;
		public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
		public void SetInteger(int id, int value) => _ints[id] = value;
		public int GetInteger(string name) => GetInteger(StringToHash(name));
		public int GetInteger(int id) => _ints.TryGetValue(id, out int v) ? v : 0;

		RuntimeAnimatorController.State Current
		{
			get
			{
				if (_state == null) _state = _controller != null ? _controller.DefaultState() : null;
				return _state ?? (_state = new RuntimeAnimatorController.State());
			}
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			RuntimeAnimatorController.State s = Current;
			return new AnimatorStateInfo { _name = s.name, _length = s.length, _loop = s.loop, _speed = speed, _normalizedTime = s.length > 0f ? _time / s.length : 1f };
		}

		// jumps to the named state at the given normalized time
		public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
		{
			RuntimeAnimatorController.State to = _controller != null ? _controller.Find(stateName) : new RuntimeAnimatorController.State { name = stateName };
			if (to == null) { Debug.LogWarning("Animator.Play: state '" + stateName + "' not found on " + name); return; }
			EnterState(to, float.IsInfinity(normalizedTime) ? 0f : normalizedTime * to.length);
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
		{
			RuntimeAnimatorController.State to = _controller != null ? _controller.Find(stateNameHash) : null;
			if (to != null) EnterState(to, normalizedTime * to.length);
		}

		static readonly List<Animator> _all = new List<Animator>();

		public Animator()
		{
			_all.Add(this);
		}

		// the frame tick of every enabled Animator on an active GameObject
		internal static void TickAll(float deltaTime)
		{
			_all.RemoveAll(a => a._destroyed);
			foreach (Animator a in _all.ToArray())
				if (a.isActiveAndEnabled) a.Update(deltaTime);
		}

		// advances the state machine by deltaTime (times speed), taking every transition that comes due
		public void Update(float deltaTime)
		{
			if (!_entered) EnterState(Current, _time);
			float dt = deltaTime * speed;
			for (int guard = 0; guard < 64; guard++)
			{
				RuntimeAnimatorController.State s = Current;
				if (TakeParameterTransition()) continue;
				if (!s.loop && !string.IsNullOrEmpty(s.next) && s.length - _time <= dt && _controller?.Find(s.next) is RuntimeAnimatorController.State next)
				{
					dt -= Mathf.Max(0f, s.length - _time);
					SendEvents(s, _time, s.length);
					EnterState(next, 0f);
					continue;
				}
				SendEvents(s, _time, _time + dt);
				_time += dt;
				return;
			}
		}

		// the events whose time lies in (from, to] (from 0 on, at the state's start), each loop of a looping state
		void SendEvents(RuntimeAnimatorController.State s, float from, float to)
		{
			if (s.events == null) return;
			foreach (RuntimeAnimatorController.Event e in s.events)
				for (float t = e.time; t <= to; t += s.length)
				{
					if (t > from || t == 0f && from == 0f) Messages.SendToAll(gameObject, e.functionName);
					if (!s.loop || s.length <= 0f) break;
				}
		}

		bool TakeParameterTransition()
		{
			if (_controller == null) return false;
			foreach (RuntimeAnimatorController.Transition t in _controller.Transitions)
			{
				if (!string.IsNullOrEmpty(t.from) && t.from != Current.name) continue;
				int id = StringToHash(t.parameter ?? "");
				bool met;
				if (_triggers.Contains(id)) { met = true; _triggers.Remove(id); }
				else if (_bools.TryGetValue(id, out bool b)) met = b == (t.value != 0f);
				else if (_ints.TryGetValue(id, out int i)) met = i == (int)t.value;
				else met = false;
				if (!met) continue;
				RuntimeAnimatorController.State to = _controller.Find(t.to);
				if (to == null) continue;
				EnterState(to, 0f);
				return true;
			}
			return false;
		}

		void EnterState(RuntimeAnimatorController.State to, float time)
		{
			if (_entered && _state != null) Call(_state, false);
			_state = to;
			_time = time;
			_entered = true;
			Call(to, true);
		}

		void Call(RuntimeAnimatorController.State s, bool enter)
		{
			if (s.behaviours == null || s.behaviours.Length == 0) return;
			if (!_behaviours.TryGetValue(s.name, out StateMachineBehaviour[] list))
			{
				list = new StateMachineBehaviour[s.behaviours.Length];
				for (int i = 0; i < list.Length; i++) list[i] = (StateMachineBehaviour)ScriptableObject.CreateInstance(s.behaviours[i]);
				_behaviours[s.name] = list;
			}
			AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
			foreach (StateMachineBehaviour b in list)
			{
				if (enter) b.OnStateEnter(this, info, 0);
				else b.OnStateExit(this, info, 0);
			}
		}
	}
}
