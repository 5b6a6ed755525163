// Stand-in of the Unity engine: the bridge to the device's Java side. There is no Java side:
// calls do nothing and answer empty values (an empty string, a blank Java object, else the
// type's default), so callers that chain calls or read a string go on. The host (the player) may
// give the answers a device would, by method name, in Answers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		/// What the device's Java side answers, by method name; the host fills it.
		public static readonly Dictionary<string, object> Answers = new Dictionary<string, object>();

		public AndroidJavaObject(string className, params object[] args) { }

		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
		public T Get<T>(string fieldName) { return Empty<T>(); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
		public T GetStatic<T>(string fieldName) { return Empty<T>(); }
		public void Dispose() { }

		static T Answer<T>(string methodName)
		{
			object answer;
			return Answers.TryGetValue(methodName, out answer) && answer is T ? (T)answer : Empty<T>();
		}

		static T Empty<T>()
		{
			if (typeof(T) == typeof(string)) return (T)(object)"";
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("java.lang.Object");
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
	}
}
