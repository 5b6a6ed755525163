// Stand-in of the Unity engine: the console log.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		/// Raised for every message, as Unity's log callback is.
		internal static event Action<string, string, LogType> LogMessage;

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			if (type == LogType.Log) Console.WriteLine(text);
			else Console.Error.WriteLine(type + ": " + text);
			var handler = LogMessage;
			if (handler != null) handler(text, Environment.StackTrace, type);
		}

		public static void Log(object message) { Write(LogType.Log, message); }
		/// <summary>
		/// The context argument is ignored here, unlike Unity, where it ties the console message to
		/// that object.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
	}
}
