// Stand-in for UnityEngine.Time: a deterministic game clock advanced by Engine.Frame (no wall clock).
namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }

		// One fixed step runs each frame, so the fixed step is the frame's scaled step.
		public static float fixedDeltaTime { get { return Engine.FrameStep * scale; } }

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		internal static void Advance(float step)
		{
			unscaledDeltaTime = step;
			deltaTime = step * scale;
			unscaledTime += step;
			time += deltaTime;
			fixedTime += deltaTime;
			frameCount++;
		}

		internal static void Reset()
		{
			scale = 1f;
			time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = 0f;
			frameCount = 0;
		}
	}
}
