using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace SoltaVex.Core
{
	/// <summary>
	/// Lets code on worker threads touch engine objects. On the main thread the work runs at once.
	/// From another thread it is queued for the runner's next Update: an Action returns at once, a
	/// Func waits for its result.
	/// </summary>
	public class ThreadUtility : MonoBehaviour
	{
		private static int _mainThreadId = -1;
		private static ThreadUtility _runner;
		private static readonly Queue<Action> _queue = new Queue<Action>();
		private static readonly object _lock = new object();

		/// <summary>
		/// Must be called from the main thread before any worker thread uses this class. It records
		/// the main thread and creates the hidden runner that empties the queue.
		/// </summary>
		public static void Initialize()
		{
			_mainThreadId = Thread.CurrentThread.ManagedThreadId;
			if (_runner == null)
			{
				GameObject go = new GameObject("ThreadUtility");
				DontDestroyOnLoad(go);
				_runner = go.AddComponent<ThreadUtility>();
			}
		}

		public static bool isMainThread
		{
			get
			{
				if (_mainThreadId == -1)
				{
					Initialize();
				}
				return Thread.CurrentThread.ManagedThreadId == _mainThreadId;
			}
		}

		public static void RunOnMainThread(Action action)
		{
			if (isMainThread)
			{
				action();
				return;
			}
			lock (_lock)
			{
				_queue.Enqueue(action);
			}
		}

		public static T RunOnMainThread<T>(Func<T> func)
		{
			if (isMainThread)
			{
				return func();
			}

			T result = default(T);
			Exception error = null;
			using (ManualResetEvent done = new ManualResetEvent(false))
			{
				lock (_lock)
				{
					_queue.Enqueue(() =>
					{
						try
						{
							result = func();
						}
						catch (Exception e)
						{
							error = e;
						}
						finally
						{
							done.Set();
						}
					});
				}
				done.WaitOne();
			}
			if (error != null)
			{
				throw error;
			}
			return result;
		}

		private void Update()
		{
			while (true)
			{
				Action action;
				lock (_lock)
				{
					if (_queue.Count == 0)
					{
						return;
					}
					action = _queue.Dequeue();
				}
				try
				{
					action();
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogException(e);
				}
			}
		}
	}
}
