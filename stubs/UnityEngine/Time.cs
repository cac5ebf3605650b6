// Stand-in for the Unity engine: Time (one frame is 1/60 s, scaled by timeScale).
namespace UnityEngine
{
	public static class Time
	{
		const float Frame = 1f / 60f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; } = Frame;
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; } = Frame;
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int captureFramerate { get; set; }

		/// <summary>
		/// Ignores captureFramerate, which in Unity, when nonzero, fixes every frame's step at
		/// 1/captureFramerate.
		/// </summary>
		internal static void Advance()
		{
			frameCount++;
			deltaTime = Frame * timeScale;
			time += deltaTime;
			unscaledTime += Frame;
		}

		internal static void Reset()
		{
			time = unscaledTime = 0;
			deltaTime = Frame;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			captureFramerate = 0;
		}
	}
}
