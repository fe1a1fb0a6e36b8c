using System.Collections;
using UnityEngine;

namespace SoltaVex.Core
{
	/// <summary>
	/// A coroutine run by the TaskManager that can be kept, stopped and yielded on: yielding a Task
	/// waits until its coroutine has ended or been stopped.
	/// </summary>
	public class Task : CustomYieldInstruction
	{
		private TaskManager.TaskState _task;

		public Task(IEnumerator coroutine, bool autoStart = true)
		{
			_task = TaskManager.CreateTask(coroutine);
			_task.Finished += HandleFinished;
			if (autoStart)
			{
				Start();
			}
		}

		public delegate void FinishedHandler(bool manual);

		/// <summary>
		/// Raised once the coroutine ends; manual is true when it was stopped.
		/// </summary>
		public event FinishedHandler Finished;

		public bool Running
		{
			get { return _task.Running; }
		}

		public bool Paused
		{
			get { return _task.Paused; }
		}

		public override bool keepWaiting
		{
			get { return _task.Running; }
		}

		public Coroutine Start()
		{
			return _task.Start();
		}

		public void Stop()
		{
			_task.Stop();
		}

		public void Pause()
		{
			_task.Pause();
		}

		public void Unpause()
		{
			_task.Unpause();
		}

		private void HandleFinished(bool manual)
		{
			FinishedHandler handler = Finished;
			if (handler != null)
			{
				handler(manual);
			}
		}
	}
}
