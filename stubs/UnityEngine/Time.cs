// Stand-in for UnityEngine (Unity is not on this machine): the game clock, advanced by Engine.RunFrame.
namespace UnityEngine
{
	/// <summary>The game clock; Engine.RunFrame advances it.</summary>
	public static class Time
	{
		/// <summary>Seconds the last frame took.</summary>
		public static float deltaTime { get; private set; }

		/// <summary>Seconds since the start (at the beginning of this frame).</summary>
		public static float time { get; private set; }

		/// <summary>Frames run so far.</summary>
		public static int frameCount { get; private set; }

		public static float unscaledDeltaTime
		{
			get { return deltaTime; }
		}

		internal static void Advance(float seconds)
		{
			deltaTime = seconds;
			time += seconds;
			frameCount++;
		}

		internal static void Reset()
		{
			deltaTime = 0f;
			time = 0f;
			frameCount = 0;
		}
	}
}
