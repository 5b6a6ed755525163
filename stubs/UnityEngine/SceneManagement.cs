// Stand-in of the Unity engine: SceneManager over the frame loop's one scene (EngineLoop.ActiveScene).
// There are no build settings: a loaded scene's build index is 0.
using System;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single }

	public struct Scene
	{
		readonly string m_Name;
		internal Scene(string name) { m_Name = name; }
		public string name { get { return m_Name ?? ""; } }
		public string path { get { return IsValid() ? "Assets/" + m_Name + ".unity" : ""; } }
		public int buildIndex { get { return IsValid() ? 0 : -1; } }
		public bool IsValid() { return !string.IsNullOrEmpty(m_Name); }
	}

	public static class SceneManager
	{
		static string s_Current = EngineLoop.ActiveScene;

		public static event Action<Scene, Scene> activeSceneChanged;
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;

		/// Raised, as Unity does, once a new scene has been filled: the old one unloaded, the
		/// active scene changed, the new one loaded.
		static SceneManager()
		{
			EngineLoop.SceneLoaded += name =>
			{
				Scene old = new Scene(s_Current), now = new Scene(name);
				s_Current = name;
				if (old.IsValid() && sceneUnloaded != null) sceneUnloaded(old);
				if (activeSceneChanged != null) activeSceneChanged(old, now);
				if (sceneLoaded != null) sceneLoaded(now, LoadSceneMode.Single);
			};
		}

		public static int sceneCount { get { return 1; } }
		public static Scene GetActiveScene() { return new Scene(EngineLoop.ActiveScene); }
		public static Scene GetSceneAt(int index)
		{
			if (index != 0) throw new ArgumentException("Invalid scene index " + index);
			return GetActiveScene();
		}
	}
}
