// Stand-in for Unity's Debug: every log line goes to standard error, so the screen on standard output stays readable.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }

		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }

		public static void LogWarning(object message) { Log("Warning: " + message); }

		public static void LogError(object message) { Log("Error: " + message); }

		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
	}
}
