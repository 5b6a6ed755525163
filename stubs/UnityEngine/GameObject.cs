// Stand-in of the Unity engine: GameObject, the holder of components in the scene's hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal readonly Transform m_Transform;
		internal bool m_ActiveSelf = true;
		/// A prefab or resource: outside the scene, never active.
		internal bool m_IsAsset;
		internal bool m_KeepOnLoad;

		/// <summary>
		/// Any string is taken as a tag and any int as a layer here; Unity throws when a tag is set
		/// that the project doesn't define, and logs an error for a layer outside 0 to 31.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (var t in components) AddComponent(t);
		}
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_IsAsset = asset;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (!asset) EngineLoop.AddRoot(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_ActiveSelf) return false;
				var p = m_Transform.m_Parent;
				return p == null ? !m_IsAsset : p.gameObject.activeInHierarchy;
			}
		}
		/// The old form: reads as activeInHierarchy, sets as SetActive.
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was != activeInHierarchy) EngineLoop.ActivationChanged(this, !was);
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			EngineLoop.Attached(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>()
		{
			foreach (var c in m_Components) if (c is T) return (T)(object)c;
			return default(T);
		}
		public Component GetComponent(string type)
		{
			foreach (var c in m_Components) if (c.GetType().Name == type) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var c in m_Components) if (c is T) list.Add((T)(object)c);
			return list.ToArray();
		}
		public Component[] GetComponents(Type type)
		{
			var list = new List<Component>();
			foreach (var c in m_Components) if (type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public Component GetComponentInChildren(Type type)
		{
			var list = new List<Component>();
			Collect(this, type, false, list);
			return list.Count > 0 ? list[0] : null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<Component>();
			Collect(this, typeof(T), includeInactive, list);
			var result = new T[list.Count];
			for (int i = 0; i < result.Length; i++) result[i] = (T)(object)list[i];
			return result;
		}

		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !go.activeInHierarchy && !go.m_IsAssetTree()) return;
			foreach (var c in go.m_Components) if (type.IsInstanceOfType(c)) list.Add(c);
			foreach (var child in go.m_Transform.m_Children) Collect(child.gameObject, type, includeInactive, list);
		}

		/// Inside a prefab nothing is active, yet Unity searches a prefab's own children as if it were.
		internal bool m_IsAssetTree()
		{
			var t = m_Transform;
			while (t.m_Parent != null) { if (!t.gameObject.m_ActiveSelf) return false; t = t.m_Parent; }
			return t.gameObject.m_IsAsset && m_ActiveSelf;
		}

		public void SendMessage(string methodName) { EngineLoop.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { EngineLoop.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { EngineLoop.SendMessage(this, methodName, null, false, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { EngineLoop.SendMessage(this, methodName, value, true, options); }

		/// Finds an active object by name, or by path ("a/b/c", "/root/child").
		public static GameObject Find(string name) { return EngineLoop.FindByName(name); }
	}
}
