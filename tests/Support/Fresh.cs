using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

namespace Tests.Support
{
	/// <summary>
	/// Runs a test body as a freshly started program: the game, the stand-ins and the tests are
	/// loaded anew, so no static state is left from another test, and the data folder is the one
	/// given (a new empty one by default). The body must be a lambda that captures nothing.
	/// </summary>
	public static class Fresh
	{
		public static string NewDataFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "cribbage-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		public static void Run(Action body)
		{
			Run(NewDataFolder(), body);
		}

		public static void Run(string dataFolder, Action body)
		{
			MethodInfo method = body.Method;
			if (body.Target != null && body.Target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Length > 0)
			{
				throw new ArgumentException("The body must not capture variables.");
			}
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataFolder);

			ProgramContext context = new ProgramContext();
			// Type names nested in others (a generic's arguments) then resolve in the program too.
			using IDisposable scope = context.EnterContextualReflection();
			Assembly tests = context.LoadFromAssemblyPath(typeof(Fresh).Assembly.Location);
			Type type = tests.GetType(method.DeclaringType.FullName, true);
			MethodInfo copy = type.GetMethod(method.Name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			object target = copy.IsStatic ? null : Activator.CreateInstance(type, true);
			try
			{
				copy.Invoke(target, null);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		private class ProgramContext : AssemblyLoadContext
		{
			protected override Assembly Load(AssemblyName name)
			{
				string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
				// Newtonsoft.Json too: it caches the types it resolves from type names in stored JSON.
				if (name.Name == "Game" || name.Name == "Stubs" || name.Name == "Host" || name.Name == "Tests" || name.Name == "Newtonsoft.Json")
				{
					return LoadFromAssemblyPath(path);
				}
				return null;
			}
		}
	}
}
