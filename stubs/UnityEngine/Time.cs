// Stand-in for the Unity engine (UnityEngine): Time, driven by the engine's fixed frame length.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; }

		static Time() { ResetState(); }

		/// <summary>
		/// Each frame lasts exactly frame seconds here; Unity measures real frame time.
		/// </summary>
		internal static void Advance(float frame)
		{
			frameCount++;
			unscaledDeltaTime = deltaTime = frame;
			time += deltaTime;
		}

		internal static void ResetState()
		{
			time = fixedTime = 0f;
			deltaTime = unscaledDeltaTime = Engine.FrameTime;
			frameCount = 0;
			fixedDeltaTime = 0.02f;
		}
	}
}
