// Stand-in for the engine's Android bridge (UnityEngine): a Java class name is looked up as a C#
// class of the same full name in the Stubs assembly, and its methods are called by reflection.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message)
		{
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		internal readonly Type m_Class;
		internal object m_Instance;

		internal AndroidJavaObject(Type type)
		{
			m_Class = type;
		}

		public AndroidJavaObject(string className, params object[] args) : this(FindClass(className))
		{
			try
			{
				m_Instance = Activator.CreateInstance(m_Class, Convert(args, m_Class.GetConstructors()));
			}
			catch (TargetInvocationException e)
			{
				throw new AndroidJavaException(e.InnerException.Message);
			}
		}

		internal static Type FindClass(string className)
		{
			Type type = typeof(AndroidJavaObject).Assembly.GetType(className);
			if (type == null)
				throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
			return type;
		}

		// Picks the method with the name and number of arguments, converting the arguments to its parameter types.
		internal object Dispatch(string methodName, bool isStatic, object[] args)
		{
			BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			args = args ?? new object[0];
			foreach (MethodInfo m in m_Class.GetMethods(flags))
			{
				if (m.Name != methodName || m.GetParameters().Length != args.Length)
					continue;
				try
				{
					return m.Invoke(isStatic ? null : m_Instance, Convert(args, new MethodBase[] { m }));
				}
				catch (TargetInvocationException e)
				{
					throw new AndroidJavaException(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
				}
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: no " + (isStatic ? "static " : "") + "method " + methodName + " in " + m_Class.FullName);
		}

		static object[] Convert(object[] args, MethodBase[] candidates)
		{
			args = args ?? new object[0];
			foreach (MethodBase m in candidates)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length != args.Length)
					continue;
				object[] converted = new object[args.Length];
				for (int i = 0; i < args.Length; i++)
				{
					Type pt = ps[i].ParameterType;
					converted[i] = args[i] == null || pt.IsInstanceOfType(args[i]) ? args[i] : System.Convert.ChangeType(args[i], pt);
				}
				return converted;
			}
			return args;
		}

		static T Result<T>(object value)
		{
			if (value == null || value is T)
				return (T)value;
			return (T)System.Convert.ChangeType(value, typeof(T));
		}

		public void Call(string methodName, params object[] args)
		{
			Dispatch(methodName, false, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Result<T>(Dispatch(methodName, false, args));
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Dispatch(methodName, true, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Result<T>(Dispatch(methodName, true, args));
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(FindClass(className))
		{
		}

		// Stand-in only: what the engine's UnitySendMessage does for a plugin; delivers the message
		// on the next frame to the active GameObject of that name.
		public static void UnitySendMessage(string objectName, string methodName, string message)
		{
			EngineHost.Post(delegate
			{
				GameObject go = GameObject.Find(objectName);
				if (go != null)
					go.SendMessage(methodName, message);
				else
					Debug.LogWarning("UnitySendMessage: no active GameObject named " + objectName);
			});
		}
	}
}
