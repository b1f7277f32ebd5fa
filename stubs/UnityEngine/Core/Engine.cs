// The stand-in engine's player loop and scene loader. Not a Unity API: the host and the tests
// drive the game through it (register scenes, load the first one, tick frames).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<string> s_SceneNames = new List<string>();
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static string s_PendingScene;
		static AsyncOperation s_PendingOperation;
		static float s_FixedAccumulator;
		static bool s_Paused;
		internal static bool s_DeferAwake;
		internal static readonly List<MonoBehaviour> s_PendingAwake = new List<MonoBehaviour>();
		internal static bool CreatingAssets;

		/// <summary>Exceptions thrown by the game's messages and coroutines, which the engine logs and survives.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// <summary>Sets the data folder (holding Resources/) and the writable persistent folder.</summary>
		public static void Configure(string dataPath, string persistentDataPath)
		{
			Application.s_DataPath = dataPath;
			Application.s_PersistentDataPath = persistentDataPath;
			System.IO.Directory.CreateDirectory(persistentDataPath);
			PlayerPrefs.Reload();
		}

		/// <summary>Registers a scene: its build index is the order of registration; build creates its objects.</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!s_Scenes.ContainsKey(name)) s_SceneNames.Add(name);
			s_Scenes[name] = build;
		}

		/// <summary>Creates a prefab: a GameObject outside the scene that gets no messages until instantiated.</summary>
		public static GameObject CreatePrefab(string name, params Type[] components)
		{
			bool was = CreatingAssets;
			CreatingAssets = true;
			try
			{
				GameObject go = new GameObject(name);
				foreach (Type t in components) go.AddComponent(t);
				foreach (Component c in go.m_Components) Serialization.FillPlaceholders(c);
				return go;
			}
			finally { CreatingAssets = was; }
		}

		/// <summary>Whether the object is a prefab made by CreatePrefab (outside the scene).</summary>
		public static bool IsPrefab(GameObject go) { return go.m_IsAsset; }

		/// <summary>Loads a scene at once, as the engine does for the first scene.</summary>
		public static void LoadScene(string name) { DoLoadScene(name, false); }

		/// <summary>Runs one frame of dt seconds (scaled by Time.timeScale); none while the app is in the background.</summary>
		public static void Tick(float dt)
		{
			if (s_Paused) return;
			Time.BeginFrame(dt);
			Input.BeginFrame();
			// Start runs before the first Update, also for objects that a Start creates.
			for (bool started = true; started; )
			{
				started = false;
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				{
					if (mb.m_Started || !mb.m_Awoken || !mb.isActiveAndEnabled || Object.IsNull(mb)) continue;
					mb.m_Started = true;
					started = true;
					Messages.Send(mb, "Start");
				}
			}
			s_FixedAccumulator += Time.deltaTime;
			float frameDelta = Time.deltaTime;
			while (Time.fixedDeltaTime > 0f && s_FixedAccumulator >= Time.fixedDeltaTime)
			{
				s_FixedAccumulator -= Time.fixedDeltaTime;
				Time.s_DeltaTime = Time.fixedDeltaTime;
				Each("FixedUpdate");
			}
			Time.s_DeltaTime = frameDelta;
			Each("Update");
			Invokes.Run();
			Coroutines.Resume(false);
			Each("LateUpdate");
			FrameUpdate?.Invoke();
			// The immediate-mode GUI, once a frame; a button played in through GUI.Press holds for this pass.
			Each("OnGUI");
			GUI.EndPass();
			Coroutines.Resume(true);
			EndOfFrame();
		}

		/// <summary>Ticks frames of dt seconds until the condition holds or timeoutSeconds of real time pass.</summary>
		public static bool RunUntil(Func<bool> condition, float timeoutSeconds, float dt = 1f / 60f)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.Elapsed.TotalSeconds > timeoutSeconds) return false;
				Tick(dt);
				Thread.Sleep(1);
			}
			return true;
		}

		/// <summary>Runs the player loop in real time until the token is cancelled.</summary>
		public static void Run(CancellationToken token, Action beforeFrame = null, int framesPerSecond = 60)
		{
			Stopwatch watch = Stopwatch.StartNew();
			double last = 0;
			while (!token.IsCancellationRequested)
			{
				double now = watch.Elapsed.TotalSeconds;
				beforeFrame?.Invoke();
				Tick((float)Math.Min(now - last, 0.1));
				last = now;
				int sleep = (int)(1000.0 / framesPerSecond - (watch.Elapsed.TotalSeconds - now) * 1000.0);
				if (sleep > 0) Thread.Sleep(sleep);
			}
			Quit();
		}

		/// <summary>Sends OnApplicationQuit and saves PlayerPrefs, as the engine does on exit.</summary>
		public static void Quit()
		{
			Each("OnApplicationQuit", false);
			PlayerPrefs.Save();
		}

		/// <summary>Not a Unity API: the app goes to the background (true), where it runs no frames, or comes back (false); sends OnApplicationPause as the engine does.</summary>
		public static void Pause(bool paused)
		{
			s_Paused = paused;
			Each("OnApplicationPause", true, paused);
		}

		/// <summary>Destroys every object and forgets every scene, for a fresh start in one process.</summary>
		public static void Reset()
		{
			// What an OnDestroy makes while everything goes (a singleton looked up again) goes too.
			for (int pass = 0; pass < 3; pass++)
				foreach (GameObject go in s_GameObjects.ToArray()) if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			s_DestroyQueue.Clear();
			s_Scenes.Clear();
			s_SceneNames.Clear();
			s_PendingScene = null;
			s_PendingOperation = null;
			s_Paused = false;
			Coroutines.s_Running.Clear();
			Invokes.Clear();
			Exceptions.Clear();
			Time.Reset();
			Input.Reset();
			Application.s_LoadedLevelName = "";
			Application.s_LoadedLevel = -1;
		}

		internal static event Action FrameUpdate;

		/// <summary>Not a Unity API: logs an exception as the engine logs one thrown by a message handler.</summary>
		public static void LogException(Exception e)
		{
			Exceptions.Add(e);
			Console.Error.WriteLine("Exception: " + e);
		}

		internal static void Register(GameObject go) { s_GameObjects.Add(go); }

		internal static void RegisterBehaviour(MonoBehaviour mb) { s_Behaviours.Add(mb); }

		internal static IEnumerable<GameObject> LiveGameObjects() { return s_GameObjects.Where(g => !g.m_Destroyed && !g.m_IsAsset).ToArray(); }

		static void Each(string message, bool startedOnly = true, params object[] args)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (Object.IsNull(mb) || (startedOnly && !mb.m_Started) || !mb.isActiveAndEnabled) continue;
				Messages.Send(mb, message, args);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void EndOfFrame()
		{
			foreach (KeyValuePair<Object, float> e in s_DestroyQueue.ToArray())
			{
				if (e.Value > Time.time) continue;
				s_DestroyQueue.Remove(e);
				if (!Object.IsNull(e.Key)) DestroyNow(e.Key);
			}
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			s_GameObjects.RemoveAll(g => g.m_Destroyed);
			if (s_PendingScene != null)
			{
				string name = s_PendingScene;
				AsyncOperation op = s_PendingOperation;
				s_PendingScene = null;
				s_PendingOperation = null;
				DoLoadScene(name, true);
				// A coroutine waiting on the load goes on at once, before the new scene's Start, as in the engine.
				if (op != null) { op.progress = 1f; op.isDone = true; Coroutines.ResumeWaitingOn(op); }
			}
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.activeInHierarchy) Lifecycle.HierarchyActivationChanged(go, false);
				List<GameObject> all = go.SelfAndDescendants().ToList();
				foreach (GameObject g in all)
					foreach (Component c in g.m_Components.ToArray())
						if (c is MonoBehaviour mb && mb.m_Awoken && !c.m_Destroyed) Messages.Send(mb, "OnDestroy");
				foreach (GameObject g in all)
				{
					Coroutines.StopAllOn(g);
					foreach (Component c in g.m_Components) c.m_Destroyed = true;
					g.m_Destroyed = true;
				}
				if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform) { DestroyNow(comp.m_GameObject); return; }
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null && mb.m_Awoken)
				{
					if (mb.enabled && mb.m_GameObject.activeInHierarchy) Messages.Send(mb, "OnDisable");
					Messages.Send(mb, "OnDestroy");
					Coroutines.StopAll(mb);
				}
				comp.m_Destroyed = true;
				comp.m_GameObject.m_Components.Remove(comp);
				return;
			}
			obj.m_Destroyed = true;
		}

		internal static AsyncOperation RequestLoad(string name, bool async)
		{
			s_PendingScene = name;
			s_PendingOperation = async ? new AsyncOperation() : null;
			return s_PendingOperation;
		}

		static void DoLoadScene(string name, bool sendLevelWasLoaded)
		{
			Action build;
			if (!s_Scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in LiveGameObjects().Where(g => g.m_Transform.m_Parent == null && !g.m_DontDestroyOnLoad).ToArray())
				DestroyNow(go);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			s_GameObjects.RemoveAll(g => g.m_Destroyed);
			Application.s_LoadedLevelName = name;
			Application.s_LoadedLevel = s_SceneNames.IndexOf(name);
			s_DeferAwake = true;
			try { build(); }
			catch (Exception e) { LogException(e); }
			finally { s_DeferAwake = false; }
			List<MonoBehaviour> pending = s_PendingAwake.ToList();
			s_PendingAwake.Clear();
			foreach (MonoBehaviour mb in pending) Serialization.FillPlaceholders(mb);
			foreach (MonoBehaviour mb in pending) Lifecycle.Wake(mb);
			if (!sendLevelWasLoaded) return;
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!Object.IsNull(mb) && mb.isActiveAndEnabled) Messages.Send(mb, "OnLevelWasLoaded", Application.s_LoadedLevel);
		}
	}
}
