// Stand-in for the engine's application, time, debug log, screen and device classes (UnityEngine):
// an Android player on plain .NET; Debug writes to the console and raises logMessageReceived.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor,
		OSXPlayer,
		WindowsPlayer,
		IPhonePlayer,
		Android,
		WebGLPlayer
	}

	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public enum HideFlags
	{
		None,
		HideAndDontSave
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		internal static bool s_QuitRequested;

		// Stand-in only: whether the game asked to quit (the player loop then stops).
		public static bool QuitRequested
		{
			get { return s_QuitRequested; }
		}

		// Stand-in only: every URL the game asked to open, in order (nothing is opened).
		public static readonly List<string> OpenedURLs = new List<string>();

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static string temporaryCachePath
		{
			get
			{
				string path = Path.Combine(EngineHost.DataPath, "cache");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void Quit()
		{
			s_QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			OpenedURLs.Add(url);
			Debug.Log("Application.OpenURL: " + url);
		}

		[ThreadStatic]
		static bool s_InLogHandler;

		// A handler's own exceptions and log calls do not come back to it.
		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler == null || s_InLogHandler)
				return;
			s_InLogHandler = true;
			try
			{
				handler(condition, stackTrace, type);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
			}
			finally
			{
				s_InLogHandler = false;
			}
		}

		internal static bool HasLogListeners
		{
			get { return logMessageReceived != null; }
		}

		internal static void Reset()
		{
			s_QuitRequested = false;
			targetFrameRate = -1;
			OpenedURLs.Clear();
		}
	}

	public static class Time
	{
		static double s_Time;
		static float s_TimeScale = 1f;

		public static float time
		{
			get { return (float)s_Time; }
		}

		public static float deltaTime { get; private set; }
		public static float smoothDeltaTime { get; private set; }
		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = Math.Max(0f, value); }
		}

		internal static void Advance(float unscaled)
		{
			frameCount++;
			deltaTime = unscaled * s_TimeScale;
			s_Time += deltaTime;
			smoothDeltaTime = frameCount == 1 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
		}

		internal static void Reset()
		{
			s_Time = 0;
			s_TimeScale = 1f;
			deltaTime = 0f;
			smoothDeltaTime = 0f;
			frameCount = 0;
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild
		{
			get { return false; }
		}

		static void Write(LogType type, string message)
		{
			if (type == LogType.Log)
				Console.Out.WriteLine(message);
			else
				Console.Error.WriteLine((type == LogType.Warning ? "Warning: " : "Error: ") + message);
			if (Application.HasLogListeners)
				Application.RaiseLog(message, new System.Diagnostics.StackTrace(2, false).ToString(), type);
		}

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message)
		{
			Write(LogType.Log, Text(message));
		}

		public static void LogFormat(string format, params object[] args)
		{
			Write(LogType.Log, string.Format(format, args));
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, Text(message));
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, Text(message));
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			Write(LogType.Error, string.Format(format, args));
		}

		public static void LogException(Exception exception)
		{
			Console.Error.WriteLine(exception);
			if (Application.HasLogListeners)
				Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen
	{
		static int s_Width = 1080;
		static int s_Height = 1920;

		public static int width
		{
			get { return s_Width; }
		}

		public static int height
		{
			get { return s_Height; }
		}

		public static Resolution currentResolution
		{
			get { return new Resolution { width = s_Width, height = s_Height }; }
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			// Applies at once; Unity applies a new resolution only when the current frame ends.
			s_Width = width;
			s_Height = height;
		}
	}

	public enum DeviceType
	{
		Unknown,
		Handheld,
		Console,
		Desktop
	}

	public static class SystemInfo
	{
		public static string deviceModel
		{
			get { return "Desktop " + RuntimeInformation.ProcessArchitecture; }
		}

		public static string deviceName
		{
			get { return Environment.MachineName; }
		}

		public static string operatingSystem
		{
			get { return RuntimeInformation.OSDescription; }
		}

		public static DeviceType deviceType
		{
			get { return DeviceType.Handheld; }
		}

		public static int maxTextureSize
		{
			get { return 4096; }
		}
	}

	public static class QualitySettings
	{
		static int s_Level = 2;

		public static string[] names
		{
			get { return new string[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; }
		}

		public static int maxQueuedFrames { get; set; } = 2;

		public static int GetQualityLevel()
		{
			return s_Level;
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			s_Level = Math.Max(0, Math.Min(index, names.Length - 1));
		}

		public static void IncreaseLevel(bool applyExpensiveChanges)
		{
			SetQualityLevel(s_Level + 1, applyExpensiveChanges);
		}

		public static void DecreaseLevel(bool applyExpensiveChanges)
		{
			SetQualityLevel(s_Level - 1, applyExpensiveChanges);
		}
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	// There is no keyboard or touch input in this stand-in.
	public static class Input
	{
		public static bool GetKeyDown(KeyCode key)
		{
			return false;
		}
	}

	public static class GUI
	{
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			// Returns value unchanged; Unity's slider returns the value the user dragged to.
			return value;
		}
	}

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options)
		{
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			// Always false; Unity returns true in the frame the button is clicked.
			return false;
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}
	}

	public sealed class GUILayoutOption
	{
	}

	public class GUIUtility
	{
		/// <summary>
		/// Held in memory only; Unity's property reads and writes the system clipboard.
		/// </summary>
		public static string systemCopyBuffer { get; set; } = "";
	}

	public static class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawSphere(Vector3 center, float radius)
		{
		}
	}

	public class Collider2D : Behaviour
	{
	}

	public static class Physics2D
	{
		public static Collider2D[] OverlapPointAll(Vector2 point)
		{
			// Always empty; Unity returns every 2D collider that overlaps the point.
			return new Collider2D[0];
		}
	}

	public sealed class Camera : Behaviour
	{
		internal static Camera s_Main;

		public float nearClipPlane { get; set; } = 0.3f;

		// A single camera, made on first use and kept across scene loads.
		public static Camera main
		{
			get
			{
				// Unity never creates a camera here: it gives null when no enabled camera is
				// tagged MainCamera.
				if (!IsAlive(s_Main))
				{
					GameObject go = new GameObject("Main Camera");
					go.tag = "MainCamera";
					go.transform.position = new Vector3(0f, 0f, -10f);
					DontDestroyOnLoad(go);
					s_Main = go.AddComponent<Camera>();
				}
				return s_Main;
			}
		}

		// Screen pixels are world units here; z is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return new Vector3(position.x, position.y, transform.position.z + position.z);
		}
	}
}
