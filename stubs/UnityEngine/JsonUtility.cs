// Stand-in of the Unity engine: JsonUtility, writing an object's serialized fields (public fields
// and those marked SerializeField, not properties) as JSON, as Unity does.
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions s_Compact = Options(false), s_Pretty = Options(true);

		static JsonSerializerOptions Options(bool pretty)
		{
			var resolver = new DefaultJsonTypeInfoResolver();
			resolver.Modifiers.Add(FieldsOnly);
			return new JsonSerializerOptions { IncludeFields = true, WriteIndented = pretty, TypeInfoResolver = resolver };
		}

		static void FieldsOnly(JsonTypeInfo info)
		{
			if (info.Kind != JsonTypeInfoKind.Object) return;
			for (int i = info.Properties.Count - 1; i >= 0; i--)
			{
				var field = info.Properties[i].AttributeProvider as FieldInfo;
				if (field == null || field.IsDefined(typeof(NonSerializedAttribute), false)) info.Properties.RemoveAt(i);
			}
			foreach (FieldInfo f in info.Type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
			{
				if (!f.IsDefined(typeof(SerializeField), false)) continue;
				JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
				p.Get = f.GetValue;
				info.Properties.Add(p);
			}
		}

		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			// Unity writes nested objects only of [Serializable] types and skips dictionaries;
			// System.Text.Json here writes both.
			return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? s_Pretty : s_Compact);
		}
	}
}
