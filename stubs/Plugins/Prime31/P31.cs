// Stand-in for Prime31's shared helpers (P31RestKit): the error type, the JSON object type and
// the object logger.
using System.Collections.Generic;

namespace Prime31
{
	public class P31Error
	{
		public string message;
		public string domain;
		public int code;
		public Dictionary<string, object> userInfo;
	}

	public class JsonObject : Dictionary<string, object> { }

	public static class Utils
	{
		public static void logObject(object obj) { UnityEngine.Debug.Log(obj); }
	}
}
