// Stand-in for the engine's SceneManager (UnityEngine.SceneManagement): a scene load takes effect at
// the start of the next frame; scene contents are engine assets, so sceneLoaded (stand-in: a plain
// event) is where a start program or a test puts a scene's objects in place.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		struct Request
		{
			public string name;
			public LoadSceneMode mode;
			public AsyncOperation operation;
		}

		static readonly List<Request> s_Pending = new List<Request>();
		static Scene s_Active = new Scene { name = "" };

		// Stand-in: raised after a requested scene has become loaded (and, for Single, active).
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene()
		{
			return s_Active;
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			LoadSceneAsync(sceneName, mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			s_Pending.Add(new Request { name = sceneName, mode = mode, operation = op });
			return op;
		}

		// A Single load destroys every root object not kept by DontDestroyOnLoad.
		internal static void ProcessPending()
		{
			Request[] requests = s_Pending.ToArray();
			s_Pending.Clear();
			foreach (Request request in requests)
			{
				Scene scene = new Scene { name = request.name };
				if (request.mode == LoadSceneMode.Single)
				{
					foreach (GameObject go in EngineHost.AllGameObjects())
					{
						if (Object.IsAlive(go) && ReferenceEquals(go.transform.parent, null) && !go.m_DontDestroyOnLoad)
							EngineHost.DestroyNow(go);
					}
					s_Active = scene;
				}
				Action<Scene, LoadSceneMode> handler = sceneLoaded;
				if (handler != null)
				{
					try
					{
						handler(scene, request.mode);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
				request.operation.isDone = true;
			}
		}

		internal static void Reset()
		{
			s_Pending.Clear();
			s_Active = new Scene { name = "" };
		}
	}
}
