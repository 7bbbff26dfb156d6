// Stand-in for Unity's Time: a fixed step of 1/30 s per frame, scaled by timeScale for deltaTime and time.
namespace UnityEngine
{
	public static class Time
	{
		public const float step = 1f / 30f;

		public static float timeScale = 1f;

		public static float maximumDeltaTime = 0.3333333f;

		public static float deltaTime { get; private set; }

		public static float unscaledDeltaTime { get; private set; }

		public static float time { get; private set; }

		public static float unscaledTime { get; private set; }

		public static int frameCount { get; private set; }

		internal static void BeginFrame()
		{
			frameCount++;
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			time += deltaTime;
			unscaledTime += step;
		}

		internal static void Reset()
		{
			timeScale = 1f;
			deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
			frameCount = 0;
		}
	}
}
