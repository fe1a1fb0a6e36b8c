// Part of the Unity stand-in: the coroutine scheduler. A coroutine runs at once up to its first yield, then is
// resumed by the player loop according to what it yielded.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	public static class Coroutines
	{
		internal enum Wait { None, NextFrame, Seconds, EndOfFrame, Custom, Async, Routine }

		internal sealed class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator root;
			public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public Wait wait;
			public int frame;
			public float until;
			public object on;
			public bool done;
			public List<Routine> waiters = new List<Routine>();
		}

		static readonly List<Routine> _active = new List<Routine>();

		public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (Object.IsNull(owner) || owner.gameObject == null || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!");
				return null;
			}
			var r = new Routine { owner = owner, root = routine };
			r.stack.Push(routine);
			_active.Add(r);
			var handle = new Coroutine(r);
			Step(r);
			return handle;
		}

		// runs the routine until it yields something to wait for, or ends
		static void Step(Routine r)
		{
			while (!r.done)
			{
				IEnumerator top = r.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, r.owner);
					r.waiters.Clear(); // a parent waiting on a failed coroutine is not resumed
					End(r);
					return;
				}
				if (r.done) return;
				if (!moved)
				{
					r.stack.Pop();
					if (r.stack.Count == 0)
					{
						End(r);
						return;
					}
					continue;
				}
				r.frame = Time.frameCount;
				r.on = top.Current;
				switch (r.on)
				{
					case null:
						r.wait = Wait.NextFrame;
						return;
					case Coroutine c:
						if (c._routine.done) continue;
						r.wait = Wait.Routine;
						c._routine.waiters.Add(r);
						return;
					case WaitForSeconds s:
						r.wait = Wait.Seconds;
						r.until = Time.time + s._seconds;
						return;
					case WaitForEndOfFrame _:
						r.wait = Wait.EndOfFrame;
						return;
					case AsyncOperation a:
						if (a.isDone) continue;
						r.wait = Wait.Async;
						return;
					case CustomYieldInstruction _:
						// checked each frame from the next on, as Unity does, even when already met
						r.wait = Wait.Custom;
						return;
					case IEnumerator e:
						r.stack.Push(e);
						continue;
					default:
						r.wait = Wait.NextFrame;
						return;
				}
			}
		}

		static void End(Routine r)
		{
			r.done = true;
			r.wait = Wait.None;
			_active.Remove(r);
			List<Routine> waiters = r.waiters;
			r.waiters = new List<Routine>();
			foreach (Routine w in waiters)
				if (!w.done && w.wait == Wait.Routine && w.on is Coroutine c && c._routine == r) Step(w);
		}

		// after Update: the coroutines whose wait is over (not the ones that yielded in this very frame)
		internal static void ResumeAfterUpdate()
		{
			foreach (Routine r in _active.ToArray())
			{
				if (r.done || r.frame >= Time.frameCount) continue;
				bool go;
				switch (r.wait)
				{
					case Wait.NextFrame: go = true; break;
					case Wait.Seconds: go = Time.time >= r.until; break;
					case Wait.Async: go = ((AsyncOperation)r.on).isDone; break;
					case Wait.Custom:
						try { go = !((CustomYieldInstruction)r.on).keepWaiting; }
						catch (Exception e)
						{
							Debug.LogException(e, r.owner);
							r.waiters.Clear();
							End(r);
							continue;
						}
						break;
					default: go = false; break;
				}
				if (go) Step(r);
			}
		}

		internal static void ResumeAtEndOfFrame()
		{
			foreach (Routine r in _active.ToArray())
				if (!r.done && r.wait == Wait.EndOfFrame && r.frame <= Time.frameCount) Step(r);
		}

		static void Kill(Routine r)
		{
			r.done = true;
			r.wait = Wait.None;
			_active.Remove(r);
		}

		public static void Stop(Coroutine c)
		{
			if (c != null) Kill(c._routine);
		}

		public static void StopAll(MonoBehaviour owner)
		{
			foreach (Routine r in _active.ToArray())
				if (ReferenceEquals(r.owner, owner)) Kill(r);
		}

	}
}
