// Stands in for UnityEngine.SceneManagement: scenes are the lists of root components the start registered
// (EngineHost.RegisterScene). Loading one destroys every object not kept by DontDestroyOnLoad, builds one GameObject
// per root component, fills the serialized references the missing scene file would have set (see SceneBuilder),
// then runs Awake/OnEnable and raises sceneLoaded. LoadScene loads at the end of the current frame; LoadSceneAsync
// on a later frame, through an AsyncOperation.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Scene in this stub has only name, buildIndex, IsValid and equality by handle. UnityEngine's
	/// Scene also has isLoaded, path, rootCount and GetRootGameObjects, so code that uses those
	/// does not build against this stub.
	/// </summary>
	public struct Scene
	{
		internal int m_Handle;

		internal Scene(int handle) { m_Handle = handle; }

		public string name
		{
			get { var r = SceneManager.Record(m_Handle); return r == null ? null : r.name; }
		}

		public int buildIndex
		{
			get { var r = SceneManager.Record(m_Handle); return r == null ? -1 : r.buildIndex; }
		}

		public bool IsValid()
		{
			return SceneManager.Record(m_Handle) != null;
		}

		public override int GetHashCode() { return m_Handle; }
		public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Handle == m_Handle; }
		public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
	}

	public enum LoadSceneMode { Single = 0, Additive = 1 }

	/// <summary>
	/// This stub has no SetActiveScene, UnloadSceneAsync, sceneCount, sceneUnloaded or
	/// activeSceneChanged, all of which UnityEngine.SceneManagement.SceneManager has. Only a Single
	/// load makes the loaded scene the active one.
	/// </summary>
	public static class SceneManager
	{
		internal sealed class SceneRecord
		{
			public string name;
			public int buildIndex;
			public bool loaded;
		}

		sealed class LoadRequest
		{
			public int buildIndex;
			public LoadSceneMode mode;
			public AsyncOperation op;
			public int frame;
		}

		sealed class SceneLoadOperation : AsyncOperation
		{
			internal void Progress(float p) { SetProgress(p); }
			internal void Done() { SetDone(); }
		}

		internal const int DontDestroyOnLoadHandle = -1;
		const int UntitledHandle = 1;

		static readonly List<KeyValuePair<string, Type[]>> s_Registered = new List<KeyValuePair<string, Type[]>>();
		static readonly Dictionary<int, SceneRecord> s_Records = new Dictionary<int, SceneRecord>();
		static readonly List<LoadRequest> s_Requests = new List<LoadRequest>();
		static int s_NextHandle = UntitledHandle + 1;
		static int s_ActiveHandle = UntitledHandle;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		static SceneManager()
		{
			ResetRecords();
		}

		static void ResetRecords()
		{
			s_Records.Clear();
			s_Records[UntitledHandle] = new SceneRecord { name = "", buildIndex = -1, loaded = true };
			s_Records[DontDestroyOnLoadHandle] = new SceneRecord { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
			s_ActiveHandle = UntitledHandle;
		}

		internal static SceneRecord Record(int handle)
		{
			SceneRecord r;
			return s_Records.TryGetValue(handle, out r) ? r : null;
		}

		internal static int ActiveHandle { get { return s_ActiveHandle; } }

		internal static void Register(string sceneName, Type[] roots)
		{
			for (int i = 0; i < s_Registered.Count; i++)
				if (s_Registered[i].Key == sceneName) { s_Registered[i] = new KeyValuePair<string, Type[]>(sceneName, roots ?? new Type[0]); return; }
			s_Registered.Add(new KeyValuePair<string, Type[]>(sceneName, roots ?? new Type[0]));
		}

		internal static void ResetAll()
		{
			sceneLoaded = EngineHost.WithoutObjectHandlers(sceneLoaded);
			s_Registered.Clear();
			s_Requests.Clear();
			ResetRecords();
			s_NextHandle = UntitledHandle + 1;
		}

		public static Scene GetActiveScene()
		{
			return new Scene(s_ActiveHandle);
		}

		static int IndexOf(string sceneName)
		{
			for (int i = 0; i < s_Registered.Count; i++)
				if (s_Registered[i].Key == sceneName) return i;
			// A path ("Assets/Scenes/X.unity") names the scene by its file name.
			string shortName = System.IO.Path.GetFileNameWithoutExtension(sceneName ?? "");
			for (int i = 0; i < s_Registered.Count; i++)
				if (s_Registered[i].Key == shortName) return i;
			return -1;
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			int i = IndexOf(sceneName);
			if (i < 0) { NotInBuild("'" + sceneName + "'"); return; }
			Request(i, mode, null);
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
		{
			if (sceneBuildIndex < 0 || sceneBuildIndex >= s_Registered.Count) { NotInBuild("with build index " + sceneBuildIndex); return; }
			Request(sceneBuildIndex, mode, null);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			int i = IndexOf(sceneName);
			if (i < 0) { NotInBuild("'" + sceneName + "'"); return null; }
			var op = new SceneLoadOperation();
			Request(i, mode, op);
			return op;
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
		{
			if (sceneBuildIndex < 0 || sceneBuildIndex >= s_Registered.Count) { NotInBuild("with build index " + sceneBuildIndex); return null; }
			var op = new SceneLoadOperation();
			Request(sceneBuildIndex, mode, op);
			return op;
		}

		static void NotInBuild(string what)
		{
			Debug.LogError("Scene " + what + " couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
		}

		static void Request(int buildIndex, LoadSceneMode mode, AsyncOperation op)
		{
			s_Requests.Add(new LoadRequest { buildIndex = buildIndex, mode = mode, op = op, frame = Time.frameCount });
		}

		// Called by the frame loop at the end of each frame.
		internal static void ProcessLoads()
		{
			if (s_Requests.Count == 0) return;
			var batch = s_Requests.ToArray();
			foreach (var r in batch)
			{
				if (!s_Requests.Contains(r)) continue;
				var op = r.op as SceneLoadOperation;
				if (op != null)
				{
					if (r.frame >= Time.frameCount) continue;
					op.Progress(0.9f);
					if (!op.allowSceneActivation) continue;
				}
				s_Requests.Remove(r);
				Load(r.buildIndex, r.mode);
				if (op != null) op.Done();
			}
		}

		static void Load(int buildIndex, LoadSceneMode mode)
		{
			var entry = s_Registered[buildIndex];
			if (mode == LoadSceneMode.Single)
			{
				foreach (var go in EngineHost.s_GameObjects.ToArray())
				{
					if (go.m_Destroyed || go.m_Transform.m_Parent != null || go.m_SceneHandle == DontDestroyOnLoadHandle) continue;
					EngineHost.DestroyNow(go);
				}
				foreach (var kv in s_Records)
					if (kv.Key != DontDestroyOnLoadHandle) kv.Value.loaded = false;
			}
			int handle = s_NextHandle++;
			s_Records[handle] = new SceneRecord { name = entry.Key, buildIndex = buildIndex, loaded = true };
			if (mode == LoadSceneMode.Single) s_ActiveHandle = handle;
			var scene = new Scene(handle);
			SceneBuilder.Build(entry.Value, handle);
			if (mode == LoadSceneMode.Single) Time.LevelLoaded();
			var loaded = sceneLoaded;
			if (loaded != null)
				foreach (Action<Scene, LoadSceneMode> h in loaded.GetInvocationList())
					Safe(() => h(scene, mode));
		}

		static void Safe(Action a)
		{
			try { a(); } catch (Exception e) { EngineHost.LogException(e); }
		}
	}
}
