using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Core
{
	/// <summary>
	/// Runs coroutines that belong to no scene object. Every task runs on one hidden runner object
	/// that survives scene loads, so a task keeps going when the object that started it is
	/// destroyed. Tasks may be put in a named group and stopped together.
	/// </summary>
	public class TaskManager : MonoBehaviour
	{
		/// <summary>
		/// One coroutine run by the TaskManager. Stop and Pause take effect at the coroutine's next
		/// step; Finished is then raised with true when it was stopped and false when it ran to its
		/// end. Yielding a TaskState waits until it has finished, starting it first if needed.
		/// </summary>
		public class TaskState : IEnumerator
		{
			public delegate void FinishedHandler(bool manual);

			/// <summary>
			/// Raised once, when the coroutine ends or is stopped.
			/// </summary>
			public event FinishedHandler Finished;

			private IEnumerator _coroutine;
			private string _group;
			private bool _running;
			private bool _paused;
			private bool _stopped;
			private bool _started;
			private Coroutine _handle;

			public TaskState(IEnumerator coroutine, string group = null)
			{
				_coroutine = coroutine;
				_group = group;
			}

			public bool Running
			{
				get { return _running; }
			}

			public bool Paused
			{
				get { return _paused; }
			}

			public string group
			{
				get { return _group; }
			}

			public void Pause()
			{
				_paused = true;
			}

			public void Unpause()
			{
				_paused = false;
			}

			/// <summary>
			/// Starting a task twice returns the first run's coroutine.
			/// </summary>
			public Coroutine Start()
			{
				if (_started)
				{
					return _handle;
				}
				_started = true;
				_running = true;
				TaskManager.Register(this);
				_handle = TaskManager.runner.StartCoroutine(CallWrapper());
				return _handle;
			}

			public void Stop()
			{
				_stopped = true;
				_running = false;
			}

			private IEnumerator CallWrapper()
			{
				IEnumerator e = _coroutine;
				while (_running)
				{
					if (_paused)
					{
						yield return null;
					}
					else if (e != null && e.MoveNext())
					{
						yield return e.Current;
					}
					else
					{
						_running = false;
					}
				}

				TaskManager.Unregister(this);

				FinishedHandler handler = Finished;
				if (handler != null)
				{
					handler(_stopped);
				}
			}

			#region IEnumerator
			object IEnumerator.Current
			{
				get { return null; }
			}

			bool IEnumerator.MoveNext()
			{
				if (!_started)
				{
					Start();
				}
				return _running;
			}

			void IEnumerator.Reset()
			{
			}
			#endregion
		}

		private static TaskManager _runner;
		private static readonly List<TaskState> _tasks = new List<TaskState>();

		/// <summary>
		/// The hidden object the tasks run on; created on first use.
		/// </summary>
		private static TaskManager runner
		{
			get
			{
				if (_runner == null)
				{
					GameObject go = new GameObject("TaskManager");
					DontDestroyOnLoad(go);
					_runner = go.AddComponent<TaskManager>();
				}
				return _runner;
			}
		}

		public static TaskState CreateTask(IEnumerator coroutine, string group = null)
		{
			return new TaskState(coroutine, group);
		}

		/// <summary>
		/// Stops every running task that was created with this group name.
		/// </summary>
		public static void StopAllTasksInGroup(string group)
		{
			foreach (TaskState task in _tasks.ToArray())
			{
				if (task.group == group)
				{
					task.Stop();
				}
			}
		}

		/// <summary>
		/// Stops every running task, as when the game restarts.
		/// </summary>
		public static void Reset()
		{
			foreach (TaskState task in _tasks.ToArray())
			{
				task.Stop();
			}
		}

		private static void Register(TaskState task)
		{
			_tasks.Add(task);
		}

		private static void Unregister(TaskState task)
		{
			_tasks.Remove(task);
		}
	}
}
