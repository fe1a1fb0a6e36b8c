using System;

namespace SoltaVex.Core
{
	/// <summary>
	/// The game's logger. It hands each message to Unity's log, so it is printed and reaches
	/// Application.logMessageReceived listeners (Mentor, ReportBuilder, ErrorReportingService).
	/// </summary>
	public static class Debug
	{
		public static void LogError(object message)
		{
			UnityEngine.Debug.LogError(message);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			UnityEngine.Debug.LogErrorFormat(format, args);
		}

		public static void LogException(Exception exception)
		{
			UnityEngine.Debug.LogException(exception);
		}
	}
}
