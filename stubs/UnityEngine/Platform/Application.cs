// Stand-in for Unity: UnityEngine.Application and RuntimePlatform, set through environment variables; the
// game is built for Android (UNITY_ANDROID), so that is the platform unless OFFROAD_PLATFORM names another.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		IPhonePlayer = 8,
		Android = 11
	}

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("OFFROAD_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "OffroadSurvival");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static RuntimePlatform platform
		{
			get
			{
				return Enum.TryParse(Environment.GetEnvironmentVariable("OFFROAD_PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.Android;
			}
		}

		public static string identifier
		{
			get
			{
				string id = Environment.GetEnvironmentVariable("OFFROAD_APP_ID");
				return string.IsNullOrEmpty(id) ? "com.example.offroadsurvival" : id;
			}
		}

		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}
}
