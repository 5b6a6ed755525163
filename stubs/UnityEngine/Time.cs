// Stand-in of the Unity engine: time as the frame loop advances it (no real seconds pass).
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float deltaTime { get { return EngineLoop.FrameSeconds * timeScale; } }
		public static float unscaledDeltaTime { get { return EngineLoop.FrameSeconds; } }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static int frameCount { get; internal set; }
		public static float timeScale = 1f;
	}
}
