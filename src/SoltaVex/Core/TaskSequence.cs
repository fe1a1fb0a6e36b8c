using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Core
{
	/// <summary>
	/// Tasks run one after another: each starts when the one before it has finished. A single task
	/// converts to a sequence of one.
	/// </summary>
	public class TaskSequence
	{
		private List<TaskManager.TaskState> _tasks = new List<TaskManager.TaskState>();

		public TaskSequence(params TaskManager.TaskState[] tasks)
		{
			_tasks.AddRange(tasks);
		}

		public void Add(TaskManager.TaskState task)
		{
			_tasks.Add(task);
		}

		/// <summary>
		/// Returns a coroutine that ends once the last task has finished.
		/// </summary>
		public Coroutine Start()
		{
			return TaskManager.CreateTask(RunSequence()).Start();
		}

		private IEnumerator RunSequence()
		{
			foreach (TaskManager.TaskState task in _tasks)
			{
				yield return task.Start();
			}
		}

		public static implicit operator TaskSequence(TaskManager.TaskState task)
		{
			return new TaskSequence(task);
		}
	}
}
