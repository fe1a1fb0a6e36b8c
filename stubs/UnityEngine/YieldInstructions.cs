// Stand-in for Unity's yield instructions: what a coroutine may yield to wait (seconds, a condition, the end of
// the frame, an async operation). The stand-in's coroutine scheduler (StandIn/Coroutines) reads them.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	// the handle StartCoroutine returns; the scheduler keeps its state inside
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly StandIn.Coroutines.Routine _routine;
		internal Coroutine(StandIn.Coroutines.Routine routine) { _routine = routine; }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> _predicate;
		public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
		public override bool keepWaiting => !_predicate();
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> _predicate;
		public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
		public override bool keepWaiting => _predicate();
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float _until = -1;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }

		public override bool keepWaiting
		{
			get
			{
				if (_until < 0) _until = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup < _until) return true;
				_until = -1;
				return false;
			}
		}
	}

	// base of scene loads, resource and bundle requests, web requests: done once a subclass calls SetDone
	public class AsyncOperation : YieldInstruction
	{
		bool _isDone;
		float _progress;
		Action<AsyncOperation> _completed;

		public bool isDone => _isDone;

		public float progress
		{
			get => _isDone ? 1f : _progress;
			protected internal set => _progress = value;
		}

		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }

		public event Action<AsyncOperation> completed
		{
			add
			{
				if (_isDone) value?.Invoke(this);
				else _completed += value;
			}
			remove => _completed -= value;
		}

		// marks the operation finished and raises completed (once)
		protected internal void SetDone()
		{
			if (_isDone) return;
			_isDone = true;
			_progress = 1f;
			Action<AsyncOperation> c = _completed;
			_completed = null;
			c?.Invoke(this);
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object _asset;
		public Object asset => _asset;
	}
}
