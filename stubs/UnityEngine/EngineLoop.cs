// Stand-in of the Unity engine: the player loop. It holds the scene, calls the scripts' messages
// frame by frame, runs coroutines and Invoke, destroys at the end of the frame and copies objects
// for Instantiate. Time advances by FrameSeconds a frame; no real time passes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// FixedUpdate goes out exactly once a frame, after Start and before Update, whereas Unity
	/// calls it zero or more times a frame to keep pace with Time.fixedDeltaTime, whatever the
	/// frame length.
	/// </summary>
	public static class EngineLoop
	{
		/// Game seconds one frame lasts.
		public static float FrameSeconds = 1f / 30f;
		/// Exceptions the scripts threw; the loop logs them and goes on, as Unity does.
		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// Fills a scene that LoadScene opens (the player's part: the scenes aren't files here).
		public static Action<string> SceneLoader;
		public static event Action<string> SceneLoaded;
		public static string ActiveScene { get; private set; } = "";
		public static bool QuitRequested { get; private set; }

		static readonly List<GameObject> s_Roots = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Scripts = new List<MonoBehaviour>();
		static readonly List<Routine> s_Routines = new List<Routine>();
		static readonly List<Invocation> s_Invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo[]> s_Methods = new Dictionary<string, MethodInfo[]>();
		static string s_PendingScene;

		sealed class Routine
		{
			public MonoBehaviour Owner;
			public IEnumerator Root;
			public string Method;
			public readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
			public readonly Coroutine Handle = new Coroutine();
			public int ReadyFrame;
			public float WaitUntil;
			public bool EndOfFrame;
			public Coroutine WaitCoroutine;
			public AsyncOperation WaitOperation;
		}

		sealed class Invocation
		{
			public MonoBehaviour Target;
			public string Method;
			public float At;
		}

		public static IList<GameObject> RootObjects { get { return s_Roots.FindAll(g => !g.m_Destroyed).AsReadOnly(); } }

		/// Empties the scene and the loop, and sets the clock to zero.
		public static void Reset()
		{
			foreach (var go in s_Roots.ToArray()) DestroyNow(go);
			s_Roots.Clear(); s_Scripts.Clear(); s_Routines.Clear(); s_Invokes.Clear(); s_Destroys.Clear();
			Exceptions.Clear();
			s_PendingScene = null; ActiveScene = ""; QuitRequested = false;
			Time.time = 0f; Time.unscaledTime = 0f; Time.frameCount = 0; Time.timeScale = 1f;
			Resources.Clear();
		}

		public static void RunFrames(int frames)
		{
			for (int i = 0; i < frames && !QuitRequested; i++) Step();
		}

		/// Runs frames until the condition holds; false if it still doesn't after maxFrames.
		public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Step();
			}
			return condition();
		}

		/// Runs as many frames as the given game seconds take.
		public static void RunSeconds(float seconds) { RunFrames(Mathf.CeilToInt(seconds / FrameSeconds)); }

		public static void Step()
		{
			Time.frameCount++;
			Time.time += FrameSeconds * Time.timeScale;
			Time.unscaledTime += FrameSeconds;
			s_Scripts.RemoveAll(s => s.m_Destroyed);
			foreach (var mb in s_Scripts.ToArray())
			{
				if (mb.m_Destroyed || mb.m_Started || !mb.m_Awoken || !mb.isActiveAndEnabled) continue;
				mb.m_Started = true;
				var routine = Call(mb, "Start") as IEnumerator;
				if (routine != null) StartRoutine(mb, routine, null);
			}
			Broadcast("FixedUpdate");
			Broadcast("Update");
			Resume(false);
			RunInvokes();
			Broadcast("LateUpdate");
			Resume(true);
			foreach (var d in s_Destroys.ToArray())
			{
				if (d.Value > Time.time) continue;
				s_Destroys.Remove(d);
				DestroyNow(d.Key);
			}
			if (s_PendingScene != null) OpenScene(s_PendingScene);
		}

		static void Broadcast(string message)
		{
			foreach (var mb in s_Scripts.ToArray())
				if (!mb.m_Destroyed && mb.m_Started && mb.isActiveAndEnabled) Call(mb, message);
		}

		/// Sends a message with one argument to every active script (OnApplicationPause...).
		static void SendToAll(string message, object value, bool hasValue)
		{
			foreach (var mb in s_Scripts.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken && mb.gameObject.activeInHierarchy) CallByName(mb, message, value, hasValue);
		}

		public static void Pause(bool paused) { SendToAll("OnApplicationPause", paused, true); }
		public static void Quit()
		{
			SendToAll("OnApplicationQuit", null, false);
			QuitRequested = true;
		}

		/// Loads a scene at the end of the frame (Application.LoadLevel).
		public static void LoadScene(string name) { s_PendingScene = name; }

		/// Opens a scene now: every root not kept on load goes, then SceneLoader fills the scene.
		public static void OpenScene(string name)
		{
			s_PendingScene = null;
			foreach (var go in s_Roots.ToArray()) if (!go.m_KeepOnLoad) DestroyNow(go);
			ActiveScene = name;
			if (SceneLoader != null) SceneLoader(name);
			if (SceneLoaded != null) SceneLoaded(name);
		}

		// ---- scene and hierarchy ----

		internal static void AddRoot(GameObject go) { if (!go.m_IsAsset && !s_Roots.Contains(go)) s_Roots.Add(go); }
		internal static void RemoveRoot(GameObject go) { s_Roots.Remove(go); }

		internal static void MakeAsset(GameObject go)
		{
			if (go.transform.parent != null) go.transform.SetParent(null, false);
			bool was = go.activeInHierarchy;
			RemoveRoot(go);
			go.m_IsAsset = true;
			if (was) ActivationChanged(go, false);
			go.m_ActiveSelf = true;
		}

		internal static void KeepOnLoad(Object target)
		{
			var go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null) go.transform.root.gameObject.m_KeepOnLoad = true;
		}

		static void Subtree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (var c in go.transform.m_Children) Subtree(c.gameObject, list);
		}

		internal static IEnumerable<Object> FindAll(Type type)
		{
			var all = new List<GameObject>();
			foreach (var r in s_Roots.ToArray()) if (!r.m_Destroyed) Subtree(r, all);
			foreach (var go in all)
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				else foreach (var c in go.m_Components.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static GameObject FindByName(string name)
		{
			if (name.IndexOf('/') >= 0)
			{
				string path = name.TrimStart('/');
				int cut = path.IndexOf('/');
				string first = cut < 0 ? path : path.Substring(0, cut);
				foreach (GameObject go in FindAll(typeof(GameObject)))
				{
					if (go.name != first || (name[0] == '/' && go.transform.parent != null)) continue;
					var t = cut < 0 ? go.transform : go.transform.Find(path.Substring(cut + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in FindAll(typeof(GameObject))) if (go.name == name) return go;
			return null;
		}

		// ---- script messages ----

		internal static void Attached(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null) return;
			s_Scripts.Add(mb);
			if (!c.gameObject.activeInHierarchy) return;
			Awake(mb);
			if (mb.m_Enabled && !mb.m_Destroyed) Enable(mb);
		}

		static void Awake(MonoBehaviour mb) { mb.m_Awoken = true; Call(mb, "Awake"); }
		static void Enable(MonoBehaviour mb) { mb.m_Enabled_Sent = true; Call(mb, "OnEnable"); }
		static void Disable(MonoBehaviour mb) { mb.m_Enabled_Sent = false; Call(mb, "OnDisable"); }

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			var tree = new List<GameObject>();
			Subtree(go, tree);
			foreach (var g in tree)
			{
				if (g.m_Destroyed || g.activeInHierarchy != nowActive) continue;
				foreach (var c in g.m_Components.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed) continue;
					if (nowActive)
					{
						if (!mb.m_Awoken) Awake(mb);
						if (mb.m_Enabled && !mb.m_Enabled_Sent && !mb.m_Destroyed) Enable(mb);
					}
					else
					{
						if (mb.m_Enabled_Sent) Disable(mb);
						StopRoutines(mb, null, null, null);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b, bool value)
		{
			var mb = b as MonoBehaviour;
			if (mb == null || mb.gameObject == null || !mb.gameObject.activeInHierarchy) return;
			if (value) { if (!mb.m_Awoken) Awake(mb); if (!mb.m_Enabled_Sent) Enable(mb); }
			else if (mb.m_Enabled_Sent) Disable(mb);
		}

		static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + ":" + name;
			MethodInfo[] found;
			if (s_Methods.TryGetValue(key, out found)) return found;
			var list = new List<MethodInfo>();
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && !list.Exists(o => SameSignature(o, m))) list.Add(m);
			return s_Methods[key] = list.ToArray();
		}

		static bool SameSignature(MethodInfo a, MethodInfo b)
		{
			var pa = a.GetParameters(); var pb = b.GetParameters();
			if (pa.Length != pb.Length) return false;
			for (int i = 0; i < pa.Length; i++) if (pa[i].ParameterType != pb[i].ParameterType) return false;
			return true;
		}

		/// The method a message with no or one argument calls: by argument count, then by type.
		static MethodInfo Pick(Type type, string name, object value, bool hasValue)
		{
			MethodInfo none = null;
			foreach (var m in Methods(type, name))
			{
				var ps = m.GetParameters();
				if (ps.Length == 0) none = m;
				else if (hasValue && ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return m;
			}
			return none;
		}

		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
			return null;
		}

		static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		static object Call(MonoBehaviour mb, string name)
		{
			var m = Pick(mb.GetType(), name, null, false);
			return m == null ? null : Invoke(m, mb, null);
		}

		internal static object CallByName(MonoBehaviour mb, string name, object value, bool hasValue)
		{
			var m = Pick(mb.GetType(), name, value, hasValue);
			if (m == null) return null;
			return Invoke(m, mb, m.GetParameters().Length == 0 ? null : new[] { value });
		}

		internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			if (go.activeInHierarchy)
			{
				foreach (var c in go.m_Components.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed) continue;
					var m = Pick(mb.GetType(), name, value, hasValue);
					if (m == null) continue;
					received = true;
					// A message whose method is a coroutine runs as one on that behaviour, as Start does.
					var routine = Invoke(m, mb, m.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
					if (routine != null) StartRoutine(mb, routine, null);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (owner != null && owner.gameObject != null && !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var r = new Routine { Owner = owner, Root = routine, Method = method };
			r.Stack.Push(routine);
			s_Routines.Add(r);
			Advance(r);
			return r.Handle;
		}

		internal static void StopRoutines(MonoBehaviour owner, IEnumerator routine, Coroutine handle, string method)
		{
			foreach (var r in s_Routines.ToArray())
			{
				if (r.Owner != owner) continue;
				if (routine != null && r.Root != routine) continue;
				if (handle != null && r.Handle != handle) continue;
				if (method != null && r.Method != method) continue;
				Finish(r);
			}
		}

		static void Finish(Routine r)
		{
			r.Handle.m_Done = true;
			s_Routines.Remove(r);
		}

		static void Resume(bool endOfFrame)
		{
			foreach (var r in s_Routines.ToArray())
			{
				if (r.Handle.m_Done) continue;
				if (r.Owner != null && r.Owner.m_Destroyed) { Finish(r); continue; }
				if (endOfFrame != r.EndOfFrame) continue;
				if (!endOfFrame)
				{
					if (r.ReadyFrame > Time.frameCount || r.WaitUntil > Time.time) continue;
					if (r.WaitCoroutine != null && !r.WaitCoroutine.m_Done) continue;
					if (r.WaitOperation != null && !r.WaitOperation.isDone) continue;
				}
				Advance(r);
			}
		}

		static void Advance(Routine r)
		{
			r.EndOfFrame = false; r.WaitCoroutine = null; r.WaitOperation = null; r.WaitUntil = 0f;
			while (!r.Handle.m_Done)
			{
				if (r.Stack.Count == 0) { Finish(r); ResumeWaiting(r.Handle); return; }
				var top = r.Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Report(e); Finish(r); return; }
				if (!moved) { r.Stack.Pop(); continue; }
				object current = top.Current;
				r.ReadyFrame = Time.frameCount + 1;
				if (current is IEnumerator) { r.Stack.Push((IEnumerator)current); continue; }
				if (current is WaitForSeconds) r.WaitUntil = Time.time + ((WaitForSeconds)current).m_Seconds;
				else if (current is WaitForEndOfFrame) r.EndOfFrame = true;
				else if (current is Coroutine) { if (((Coroutine)current).m_Done) continue; r.WaitCoroutine = (Coroutine)current; }
				else if (current is AsyncOperation) r.WaitOperation = (AsyncOperation)current;
				return;
			}
		}

		/// A routine that waits on one that has run to its end goes on in the same frame, as the engine's do.
		static void ResumeWaiting(Coroutine done)
		{
			foreach (var r in s_Routines.ToArray())
				if (r.WaitCoroutine == done && !r.Handle.m_Done && (r.Owner == null || !r.Owner.m_Destroyed)) Advance(r);
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float time)
		{
			s_Invokes.Add(new Invocation { Target = target, Method = method, At = Time.time + time });
		}

		static void RunInvokes()
		{
			foreach (var i in s_Invokes.ToArray())
			{
				if (i.Target.m_Destroyed) { s_Invokes.Remove(i); continue; }
				if (i.At > Time.time) continue;
				s_Invokes.Remove(i);
				CallByName(i.Target, i.Method, null, false);
			}
		}

		// ---- destroy ----

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (obj == null) return;
			s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
			var go = obj as GameObject;
			if (go != null)
			{
				var tree = new List<GameObject>();
				Subtree(go, tree);
				foreach (var g in tree)
					foreach (var c in g.m_Components.ToArray())
						if (c is MonoBehaviour && ((MonoBehaviour)c).m_Enabled_Sent) Disable((MonoBehaviour)c);
				foreach (var g in tree)
					foreach (var c in g.m_Components.ToArray())
						if (c is MonoBehaviour && ((MonoBehaviour)c).m_Awoken && !c.m_Destroyed) Call((MonoBehaviour)c, "OnDestroy");
				if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
				else RemoveRoot(go);
				MarkDestroyed(go);
				return;
			}
			var comp = obj as Component;
			if (comp is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
			if (comp != null)
			{
				var mb = comp as MonoBehaviour;
				if (mb != null && mb.m_Enabled_Sent) Disable(mb);
				if (mb != null && mb.m_Awoken) Call(mb, "OnDestroy");
				if (comp.gameObject != null) comp.gameObject.m_Components.Remove(comp);
				comp.m_Destroyed = true;
				if (mb != null) StopRoutines(mb, null, null, null);
				return;
			}
			obj.m_Destroyed = true;
		}

		static void MarkDestroyed(GameObject go)
		{
			var tree = new List<GameObject>();
			Subtree(go, tree);
			foreach (var g in tree)
			{
				g.m_Destroyed = true;
				foreach (var c in g.m_Components)
				{
					c.m_Destroyed = true;
					if (c is MonoBehaviour) StopRoutines((MonoBehaviour)c, null, null, null);
				}
			}
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (ReferenceEquals(original, null) || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (srcGo == null) return original.CloneAsset();
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var root = CopyTree(srcGo, map);
			root.name = srcGo.name + "(Clone)";
			foreach (var pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
			if (parent != null)
			{
				// With worldStays only the position is carried over, taken from the original's
				// local values; rotation and scale stay local to the new parent, whereas Unity's
				// Instantiate in world space keeps world rotation and scale as well.
				Vector3 world = root.transform.localPosition;
				root.transform.m_Parent = parent;
				parent.m_Children.Add(root.transform);
				if (worldStays) root.transform.position = world;
			}
			else AddRoot(root);
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			if (root.activeInHierarchy) ActivationChanged(root, true);
			return map[original] as Object;
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, true);
			go.m_IsAsset = false;
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (var comp in src.m_Components)
			{
				if (comp is Transform) continue;
				var c = (Component)Activator.CreateInstance(comp.GetType(), true);
				c.m_GameObject = go;
				if (c is Behaviour) ((Behaviour)c).m_Enabled = ((Behaviour)comp).m_Enabled;
				go.m_Components.Add(c);
				map[comp] = c;
				if (c is MonoBehaviour) s_Scripts.Add((MonoBehaviour)c);
			}
			foreach (var child in src.transform.m_Children)
			{
				var cc = CopyTree(child.gameObject, map);
				cc.transform.m_Parent = go.transform;
				go.transform.m_Children.Add(cc.transform);
			}
			return go;
		}

		static readonly object Keep = new object();

		/// Copies what the inspector would hold: references into the copied tree point at the copies.
		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			// Every instance field below the engine base types is copied, private and
			// [NonSerialized] ones included; Unity's Instantiate copies only serialized fields
			// (public or [SerializeField]) and leaves the rest of the clone at its initial values.
			for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var v = CopyValue(f.GetValue(src), map, depth);
					if (v != Keep) f.SetValue(dst, v);
				}
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			// A null reference stays null in the copy; Unity's serializer instead gives a clone an
			// empty array or list and a fresh object for a null field of a serializable class.
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			// Beyond nesting depth 4 the clone keeps its own initial value for the field, or the
			// original element where the value sits inside an array or list; Unity's serialization
			// depth limit is 10 levels.
			if (v is Delegate || depth > 4) return Keep;
			var type = v.GetType();
			if (v is Array)
			{
				var a = (Array)v;
				var copy = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { var e = CopyValue(a.GetValue(i), map, depth + 1); copy.SetValue(e == Keep ? a.GetValue(i) : e, i); }
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)v) { var e = CopyValue(item, map, depth + 1); list.Add(e == Keep ? item : e); }
				return list;
			}
			if (type.IsSerializable && !(v is IEnumerable))
			{
				var copy = RuntimeHelpers.GetUninitializedObject(type);
				CopyFields(v, copy, map, depth + 1);
				return copy;
			}
			return Keep;
		}
	}
}
