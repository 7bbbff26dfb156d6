// Stand-in for Unity's Application and Screen. dataPath is <repo>/Assets: the nearest folder up from the working
// directory that holds Assets/ (the player runs from the repo root).
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static string dataPath
		{
			get
			{
				var dir = new DirectoryInfo(Directory.GetCurrentDirectory());
				while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "Assets")))
					dir = dir.Parent;
				return Path.Combine(dir != null ? dir.FullName : Directory.GetCurrentDirectory(), "Assets").Replace('\\', '/');
			}
		}

		public static bool isEditor { get { return false; } }

		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static int targetFrameRate { get; set; }
	}

	public enum RuntimePlatform
	{
		OSXPlayer,
		LinuxPlayer,
		IPhonePlayer,
		Android
	}

	public static class Screen
	{
		public static int width { get; set; } = 720;

		public static int height { get; set; } = 1280;
	}
}
