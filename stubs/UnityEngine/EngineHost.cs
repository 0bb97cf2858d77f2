// Stand-in only: drives the player loop that the engine runs (frames, Unity messages, coroutines,
// deferred destruction, Instantiate's copying).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		static List<GameObject> s_GameObjects = new List<GameObject>();
		static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static List<Coroutine> s_Coroutines = new List<Coroutine>();
		static List<Action> s_Posted = new List<Action>();
		static List<Object> s_PendingDestroy = new List<Object>();
		static HashSet<Object> s_Destroying = new HashSet<Object>();
		static Dictionary<string, MethodInfo> s_Messages = new Dictionary<string, MethodInfo>();
		static bool s_InFrame;

		const BindingFlags kInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static string DataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Cribbage");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		static float FrameRate
		{
			get { return Application.targetFrameRate > 0 ? Application.targetFrameRate : 30; }
		}

		// Runs action at the start of the next frame; actions run in the order they were posted.
		public static void Post(Action action)
		{
			lock (s_Posted)
				s_Posted.Add(action);
		}

		// Runs one frame: posted actions, scene switch, Start, FixedUpdate, Update, coroutines,
		// LateUpdate, the rebuild of dirty UI meshes, then the destructions asked for during the frame.
		public static void Step()
		{
			if (s_InFrame)
				throw new InvalidOperationException("EngineHost.Step called inside a frame");
			s_InFrame = true;
			try
			{
				// Time advances by the nominal frame length, 1/30 s at the default rate, however
				// long the frame really took; Unity measures the real time between frames.
				Time.Advance(1f / FrameRate);
				List<Action> posted;
				lock (s_Posted)
				{
					posted = new List<Action>(s_Posted);
					s_Posted.Clear();
				}
				foreach (Action action in posted)
				{
					try
					{
						action();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
				SceneManager.ProcessPending();

				MonoBehaviour[] behaviours = s_Behaviours.ToArray();
				foreach (MonoBehaviour mb in behaviours)
				{
					if (mb.m_OnEnableCalled && !mb.m_Started && !mb.m_Destroyed)
					{
						mb.m_Started = true;
						CallMessage(mb, "Start");
					}
				}
				// FixedUpdate runs exactly once per frame here; Unity runs it zero or more times
				// per frame to keep a fixed timestep.
				CallUpdates(behaviours, "FixedUpdate");
				CallUpdates(behaviours, "Update");
				foreach (Coroutine co in s_Coroutines.ToArray())
				{
					if (!co.m_Done && co.IsReady())
						Resume(co);
				}
				CallUpdates(behaviours, "LateUpdate");
				UI.Graphic.RebuildDirty();
				ProcessDestroys();
			}
			finally
			{
				s_InFrame = false;
			}
		}

		static void CallUpdates(MonoBehaviour[] behaviours, string message)
		{
			foreach (MonoBehaviour mb in behaviours)
			{
				if (mb.m_OnEnableCalled && mb.m_Started && !mb.m_Destroyed)
					CallMessage(mb, message);
			}
		}

		// Steps frames paced in real time at Application.targetFrameRate until Quit() or the time is up.
		public static void Run(double seconds)
		{
			Stopwatch clock = Stopwatch.StartNew();
			double next = 0;
			while (!Application.s_QuitRequested && clock.Elapsed.TotalSeconds < seconds)
			{
				Step();
				double now = clock.Elapsed.TotalSeconds;
				next = Math.Max(next + 1.0 / FrameRate, now - 1.0 / FrameRate);
				double wait = Math.Min(next, seconds) - now;
				if (wait > 0)
					System.Threading.Thread.Sleep((int)Math.Ceiling(wait * 1000));
			}
		}

		// Steps frames in virtual time (no sleeping) until done() holds or maxFrames have run.
		public static bool RunUntil(Func<bool> done, int maxFrames = 100000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done())
					return true;
				Step();
			}
			return done();
		}

		// The player's end (after Run, or a test's launch): every object is destroyed, the newest
		// first, with OnDisable and OnDestroy, as when the application quits.
		public static void Shutdown()
		{
			// No OnApplicationQuit is sent; Unity sends it to every behaviour before the objects
			// are destroyed on quit.
			List<GameObject> roots = s_GameObjects.FindAll(go => ReferenceEquals(go.transform.m_Parent, null));
			for (int i = roots.Count - 1; i >= 0; i--)
				DestroyNow(roots[i]);
		}

		// For tests: destroys every object and clears queues, the PlayerPrefs cache, time and the quit flag.
		public static void Reset()
		{
			foreach (GameObject go in s_GameObjects.ToArray())
			{
				if (ReferenceEquals(go.transform.m_Parent, null))
					DestroyNow(go);
			}
			foreach (GameObject go in s_GameObjects)
				go.m_Destroyed = true;
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			lock (s_Posted)
				s_Posted.Clear();
			s_PendingDestroy.Clear();
			s_Destroying.Clear();
			s_InFrame = false;
			PlayerPrefs.ClearCache();
			UI.Graphic.ClearDirty();
			Time.Reset();
			Application.Reset();
			SceneManager.Reset();
			Camera.s_Main = null;
		}

		// ---- registry ----

		internal static void Register(GameObject go)
		{
			s_GameObjects.Add(go);
		}

		internal static void RegisterBehaviour(MonoBehaviour mb)
		{
			s_Behaviours.Add(mb);
		}

		internal static List<GameObject> AllGameObjects()
		{
			return new List<GameObject>(s_GameObjects);
		}

		// ---- messages ----

		static MethodInfo FindMethod(Type type, string name, Type argType)
		{
			string key = type.AssemblyQualifiedName + ":" + name + ":" + (argType == null ? "" : argType.FullName);
			MethodInfo found;
			lock (s_Messages)
			{
				if (s_Messages.TryGetValue(key, out found))
					return found;
			}
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(kInstance))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
						continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 || (ps.Length == 1 && argType != null && ps[0].ParameterType.IsAssignableFrom(argType)))
					{
						found = m;
						if (ps.Length == (argType == null ? 0 : 1))
							break;
					}
				}
			}
			lock (s_Messages)
				s_Messages[key] = found;
			return found;
		}

		internal static MethodInfo FindMessage(Type type, string name, object arg)
		{
			return FindMethod(type, name, arg == null ? typeof(object) : arg.GetType());
		}

		internal static void CallMessage(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, null);
			if (m != null)
				Invoke(mb, m, null);
		}

		internal static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			object result;
			try
			{
				result = m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return;
			}
			IEnumerator routine = result as IEnumerator;
			if (routine != null && !mb.m_Destroyed)
				StartCoroutine(mb, routine);
		}

		// ---- activation ----

		internal static void Activate(GameObject go)
		{
			if (!go.m_ActiveSelf || go.m_Destroyed)
				return;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (!ReferenceEquals(mb, null))
					AwakeAndEnable(mb);
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
				Activate(child.m_GameObject);
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (ReferenceEquals(mb, null))
					continue;
				StopCoroutines(mb);
				UpdateEnabledState(mb);
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
			{
				if (child.m_GameObject.m_ActiveSelf)
					Deactivate(child.m_GameObject);
			}
		}

		internal static void AwakeAndEnable(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || !mb.gameObject.activeInHierarchy)
				return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				CallMessage(mb, "Awake");
			}
			UpdateEnabledState(mb);
		}

		internal static void UpdateEnabledState(MonoBehaviour mb)
		{
			bool should = mb.m_Awoken && mb.enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy;
			if (should && !mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = true;
				CallMessage(mb, "OnEnable");
			}
			else if (!should && mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = false;
				CallMessage(mb, "OnDisable");
			}
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object obj)
		{
			if (Object.IsAlive(obj) && !s_PendingDestroy.Contains(obj))
				s_PendingDestroy.Add(obj);
		}

		static void ProcessDestroys()
		{
			while (s_PendingDestroy.Count > 0)
			{
				Object obj = s_PendingDestroy[0];
				s_PendingDestroy.RemoveAt(0);
				DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj) || !s_Destroying.Add(obj))
				return;
			try
			{
				GameObject go = obj as GameObject;
				Component component = obj as Component;
				if (!ReferenceEquals(go, null))
					DestroyGameObject(go);
				else if (component is Transform)
					Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
				else if (!ReferenceEquals(component, null))
				{
					MonoBehaviour mb = component as MonoBehaviour;
					if (!ReferenceEquals(mb, null))
						TearDown(mb);
					component.m_GameObject.m_Components.Remove(component);
					component.m_Destroyed = true;
				}
				else
					obj.m_Destroyed = true;
			}
			finally
			{
				s_Destroying.Remove(obj);
			}
		}

		static void TearDown(MonoBehaviour mb)
		{
			StopCoroutines(mb);
			if (mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = false;
				CallMessage(mb, "OnDisable");
			}
			if (mb.m_Awoken)
				CallMessage(mb, "OnDestroy");
			s_Behaviours.Remove(mb);
		}

		static void DestroyGameObject(GameObject go)
		{
			List<GameObject> tree = new List<GameObject>();
			CollectTree(go, tree);
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (!ReferenceEquals(mb, null) && !mb.m_Destroyed)
						TearDown(mb);
				}
			}
			Transform parent = go.transform.m_Parent;
			if (!ReferenceEquals(parent, null))
				parent.m_Children.Remove(go.transform);
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.m_Components)
					c.m_Destroyed = true;
				g.m_Destroyed = true;
				s_GameObjects.Remove(g);
			}
		}

		static void CollectTree(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.m_Children)
				CollectTree(child.m_GameObject, tree);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine);
			s_Coroutines.Add(co);
			Resume(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (ReferenceEquals(co.m_Owner, owner))
					co.Stop();
			}
		}

		internal static void Unschedule(Coroutine co)
		{
			s_Coroutines.Remove(co);
		}

		static void Resume(Coroutine co)
		{
			while (true)
			{
				bool more;
				try
				{
					more = co.m_Routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
				}
				if (co.m_Done)
					return;
				if (!more)
				{
					co.Stop();
					// A coroutine waiting for this one carries on in the same frame.
					foreach (Coroutine waiter in s_Coroutines.ToArray())
					{
						if (!waiter.m_Done && ReferenceEquals(waiter.m_Wait, co))
							Resume(waiter);
					}
					return;
				}
				object current = co.m_Routine.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					current = StartCoroutine(co.m_Owner, nested);
					if (co.m_Done)
						return;
				}
				co.Wait(current);
				return;
			}
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!Object.IsAlive(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if (ReferenceEquals(source, null) && original is Component)
				source = ((Component)original).gameObject;
			if (ReferenceEquals(source, null))
			{
				Object asset = original.CloneShallow();
				asset.m_Name = original.name + "(Clone)";
				return asset;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(source, map);
			copy.m_Name = source.name + "(Clone)";
			foreach (object c in new List<object>(map.Values))
			{
				if (c is Component && !(c is Transform))
					RemapFields(c, map, 0);
			}

			Transform t = copy.transform;
			Transform st = source.transform;
			if (position.HasValue)
			{
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			else
			{
				t.position = st.position;
				t.rotation = st.rotation;
			}

			foreach (object c in map.Values)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (!ReferenceEquals(mb, null))
					s_Behaviours.Add(mb);
			}
			if (copy.activeInHierarchy)
				Activate(copy);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			Transform st = source.transform;
			Transform t = st is RectTransform ? new RectTransform() : new Transform();
			st.CopyTo(t);
			GameObject go = new GameObject(t, source.m_Name);
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.tag = source.tag;
			go.hideFlags = source.hideFlags;
			map[source] = go;
			map[st] = t;
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || c.m_Destroyed)
					continue;
				Component cc = (Component)c.CloneShallow();
				cc.m_GameObject = go;
				cc.OnCloned();
				MonoBehaviour mb = cc as MonoBehaviour;
				if (!ReferenceEquals(mb, null))
				{
					mb.m_Awoken = false;
					mb.m_Started = false;
					mb.m_OnEnableCalled = false;
				}
				go.m_Components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in st.m_Children)
			{
				GameObject childCopy = CopyTree(child.m_GameObject, map);
				childCopy.transform.m_Parent = t;
				t.m_Children.Add(childCopy.transform);
			}
			return go;
		}

		static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		// Remaps references into the copied hierarchy. Serialized fields (public or [SerializeField])
		// get their own copies of lists, arrays and [Serializable] data, as the engine's copy gives;
		// other fields keep the shared value, with references and lists of references remapped.
		static void RemapFields(object target, Dictionary<object, object> map, int depth)
		{
			for (Type t = target.GetType(); t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(kInstance))
				{
					if (f.IsLiteral || f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string))
						continue;
					object value = f.GetValue(target);
					if (value == null || f.Name == "m_GameObject")
						continue;
					// Unity copies only serialized fields. A Unity clone's other fields hold what
					// its constructor and field initializers give, not the source's values.
					bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false);
					object copy = CopyValue(value, map, serialized, depth);
					if (!ReferenceEquals(copy, value))
						f.SetValue(target, copy);
				}
			}
		}

		static object CopyValue(object value, Dictionary<object, object> map, bool serialized, int depth)
		{
			if (value == null)
				return null;
			object mapped;
			if (map.TryGetValue(value, out mapped))
				return mapped;
			if (value is Object)
				return value;
			// The copy of a serialized event starts with no listeners; Unity's copy keeps the
			// persistent listeners and drops only those added at runtime.
			if (value is UnityEngine.Events.UnityEventBase)
				return serialized ? Activator.CreateInstance(value.GetType()) : value;
			Type type = value.GetType();
			if (depth > 6 || type.IsPrimitive || type.IsEnum || value is string || value is Delegate)
				return value;
			Type element = null;
			if (type.IsArray)
				element = type.GetElementType();
			else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				element = type.GetGenericArguments()[0];
			if (element != null)
			{
				if (!serialized && !typeof(Object).IsAssignableFrom(element))
					return value;
				IList source = (IList)value;
				IList list = type.IsArray ? (IList)Array.CreateInstance(element, source.Count) : (IList)Activator.CreateInstance(type);
				map[value] = list;
				for (int i = 0; i < source.Count; i++)
				{
					object item = CopyValue(source[i], map, serialized, depth + 1);
					if (type.IsArray)
						list[i] = item;
					else
						list.Add(item);
				}
				return list;
			}
			if (serialized && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && !(type.Namespace ?? "").StartsWith("System"))
			{
				object clone = s_MemberwiseClone.Invoke(value, null);
				if (!type.IsValueType)
					map[value] = clone;
				RemapFields(clone, map, depth + 1);
				return clone;
			}
			return value;
		}
	}
}
