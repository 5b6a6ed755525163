// Stand-in of the Unity engine: Resources, reading assets from files under a resources folder.
// A prefab or piece of art that isn't there comes back as a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset() : this(new byte[0]) { }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return m_Bytes; } }
		public override string ToString() { return text; }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset { get { return m_Asset; } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		/// The resources folder: UNITY_RESOURCES_PATH, else "Resources" beside the program.
		public static string Root = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH")
			?? Path.Combine(AppContext.BaseDirectory, "Resources");

		/// Stands an object in for the asset at path, as a prefab saved there would be. The object
		/// leaves the scene and becomes an asset that Instantiate copies.
		public static void Register(string path, Object asset)
		{
			var go = asset as GameObject ?? (asset is Component ? ((Component)asset).gameObject : null);
			if (go != null) EngineLoop.MakeAsset(go);
			s_Loaded[path] = asset;
		}

		internal static void Clear() { s_Loaded.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object found;
			if (s_Loaded.TryGetValue(path, out found) && found)
			{
				var fit = Fit(found, systemTypeInstance);
				if (fit != null) return fit;
			}
			found = FromFile(path, systemTypeInstance) ?? Placeholder(path, systemTypeInstance);
			if (found != null) s_Loaded[path] = found;
			return found;
		}
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { m_Asset = Load(path, type) }; }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		static Object Fit(Object o, Type type)
		{
			if (type.IsInstanceOfType(o)) return o;
			return o is GameObject && typeof(Component).IsAssignableFrom(type) ? ((GameObject)o).GetComponent(type) : null;
		}

		static Object FromFile(string path, Type type)
		{
			if (!(type == typeof(Object) || type == typeof(TextAsset))) return null;
			string dir = Path.GetDirectoryName(Path.Combine(Root, path));
			if (!Directory.Exists(dir)) return null;
			foreach (var file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
			{
				var asset = new TextAsset(File.ReadAllBytes(file));
				asset.name = Path.GetFileName(path);
				return asset;
			}
			return null;
		}

		/// A blank stand-in for a prefab or art that isn't there; none for data (TextAsset).
		static Object Placeholder(string path, Type type)
		{
			string n = Path.GetFileName(path);
			if (type == typeof(Object) || type == typeof(GameObject))
			{
				return new GameObject(n, true);
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				var go = new GameObject(n, true);
				return go.AddComponent(type);
			}
			if (type == typeof(TextAsset) || type.IsAbstract) return null;
			try
			{
				var o = (Object)Activator.CreateInstance(type, true);
				o.name = n;
				return o;
			}
			catch (MissingMethodException) { return null; }
		}
	}
}
