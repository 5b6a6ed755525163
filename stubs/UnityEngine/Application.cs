// Stand-in of the Unity engine: the application (an Android player, the game's build target),
// its folders and log callback, a fixed portrait screen, and input from a device that is never
// touched (no touches, no keys, no on-screen keyboard input).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static LogCallback s_Registered;

		/// Every log message, as Unity raises it.
		public static event LogCallback logMessageReceived;

		static Application()
		{
			Debug.LogMessage += (condition, stackTrace, type) =>
			{
				LogCallback registered = s_Registered, received = logMessageReceived;
				if (registered != null) registered(condition, stackTrace, type);
				if (received != null) received(condition, stackTrace, type);
			};
		}

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isPlaying { get { return true; } }
		public static bool runInBackground { get; set; }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		/// Where PlayerPrefs and saved files go: UNITY_PERSISTENT_DATA_PATH (read on each use, so a
		/// test may point it at a folder of its own), else a folder under the user's temp folder.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "UnityPlayer", "persistent");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// The folder that holds the Resources folder (Resources.Root).
		public static string dataPath { get { return Path.GetDirectoryName(Path.GetFullPath(Resources.Root).TrimEnd('/', '\\')); } }

		/// One callback at a time, as in Unity: registering replaces the last; null removes it.
		public static void RegisterLogCallback(LogCallback handler) { s_Registered = handler; }

		public static void Quit() { EngineLoop.Quit(); }
		public static void LoadLevel(string name) { EngineLoop.LoadScene(name); }

		/// No browser: opening a page does nothing.
		public static void OpenURL(string url) { }
	}

	public enum ScreenOrientation { Portrait }

	/// A fixed portrait screen.
	public static class Screen
	{
		public static int width { get { return 640; } }
		public static int height { get { return 1136; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
	}

	public enum KeyCode { Backspace = 8, Escape = 27 }

	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// Nothing is ever pressed or touched.
	public static class Input
	{
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static int touchCount { get { return 0; } }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
	}

	public enum TouchScreenKeyboardType { ASCIICapable, NumberPad, NamePhonePad }

	/// The on-screen keyboard: it holds the text it was opened with; no one types or closes it.
	public class TouchScreenKeyboard
	{
		public string text { get; set; }
		public bool done { get; private set; }
		public bool active { get; set; }
		public static bool visible { get { return false; } }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
		{
			return new TouchScreenKeyboard { text = text, active = true };
		}
	}
}
