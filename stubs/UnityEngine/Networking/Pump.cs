// Part of the Unity stand-in: steps run once a frame on the main thread until they report done (web requests,
// scene loads and bundle loads complete through them). The player loop runs them after Update.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	internal static class Pump
	{
		static readonly List<Func<bool>> _steps = new List<Func<bool>>();

		// step runs each frame until it returns true
		internal static void Add(Func<bool> step)
		{
			lock (_steps) _steps.Add(step);
		}

		internal static void Tick()
		{
			Func<bool>[] steps;
			lock (_steps) steps = _steps.ToArray();
			foreach (Func<bool> step in steps)
			{
				bool done;
				try { done = step(); }
				catch (Exception e) { Debug.LogException(e); done = true; }
				if (done) lock (_steps) _steps.Remove(step);
			}
		}
	}
}
