// Stand-in for Unity: UnityEngine.Debug, writing to standard output.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// False as in a release build; only a test sets it.
		public static bool isDebugBuild { get; set; }

		public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + (message ?? "Null")); }
		public static void LogError(object message) { Console.WriteLine("Error: " + (message ?? "Null")); }
	}
}
