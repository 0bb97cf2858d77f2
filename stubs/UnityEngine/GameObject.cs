// Stand-in for the engine's GameObject (UnityEngine): a transform plus a list of components, with
// activation over the transform hierarchy.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal Transform m_Transform;
		internal List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroyOnLoad;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, null)
		{
		}

		public GameObject(string name, params Type[] components)
		{
			m_Name = name;
			bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
			Transform t = rect ? new RectTransform() : new Transform();
			t.m_GameObject = this;
			m_Transform = t;
			m_Components.Add(t);
			EngineHost.Register(this);
			if (components != null)
			{
				foreach (Type type in components)
				{
					if (!typeof(Transform).IsAssignableFrom(type))
						AddComponent(type);
				}
			}
		}

		// Used by Instantiate: an empty object whose transform is set by the caller.
		internal GameObject(Transform t, string name)
		{
			m_Name = name;
			t.m_GameObject = this;
			m_Transform = t;
			m_Components.Add(t);
			EngineHost.Register(this);
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public string tag
		{
			get { return m_Tag; }
			// Any string is accepted; Unity throws when the tag is not defined in its tag list.
			set { m_Tag = value; }
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_ActiveSelf)
					return false;
				Transform parent = m_Transform.m_Parent;
				return ReferenceEquals(parent, null) || parent.m_GameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_ActiveSelf == value)
				return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			bool now = activeInHierarchy;
			if (!was && now)
				EngineHost.Activate(this);
			else if (was && !now)
				EngineHost.Deactivate(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(m_Transform is RectTransform))
					m_Transform.ReplaceWith(new RectTransform());
				return m_Transform;
			}
			if (type.IsAbstract)
			{
				Debug.LogError("Cannot add component of abstract type " + type.Name);
				return null;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type needed in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (needed != null && !needed.IsAbstract && GetComponent(needed) == null)
						AddComponent(needed);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (!ReferenceEquals(mb, null))
			{
				EngineHost.RegisterBehaviour(mb);
				if (activeInHierarchy)
					EngineHost.AwakeAndEnable(mb);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
			{
				if (c is T && IsAlive(c))
					return (T)(object)c;
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c) && IsAlive(c))
					return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			Collect(list, false, true);
			return list.ToArray();
		}

		void Collect<T>(List<T> list, bool children, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in m_Components)
			{
				if (c is T && IsAlive(c))
					list.Add((T)(object)c);
			}
			if (children)
			{
				foreach (Transform child in m_Transform.m_Children.ToArray())
					child.m_GameObject.Collect(list, true, includeInactive);
			}
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			Collect(list, true, includeInactive);
			return list.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy)
					continue;
				T found = t.m_GameObject.GetComponent<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		public void SendMessage(string methodName, object value = null)
		{
			bool received = false;
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (!IsAlive(mb))
					continue;
				MethodInfo m = EngineHost.FindMessage(mb.GetType(), methodName, value);
				if (m == null)
					continue;
				received = true;
				object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
				EngineHost.Invoke(mb, m, args);
			}
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineHost.AllGameObjects())
			{
				// Matches the whole name only; Unity's Find reads a name containing '/' as a path
				// through the hierarchy.
				if (go.activeInHierarchy && go.name == name)
					return go;
			}
			return null;
		}
	}
}
