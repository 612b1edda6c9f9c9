// The stand-in engine's own host-facing runner (not a Unity type): frames, object registry, lifecycle messages, destroy queue, scene switching.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		static readonly object sync = new object();
		static readonly List<GameObject> sceneObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static readonly Dictionary<string, Func<string, object[], object>> javaClasses = new Dictionary<string, Func<string, object[], object>>();
		static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();
		static readonly List<string> levels = new List<string>();
		static readonly List<AsyncOperation> sceneOps = new List<AsyncOperation>();
		static string pendingScene;
		static double fixedTime;
		static int mainThreadId;
		static int pendingWork;
		static long activeHttp;
		static MeterListener httpWatch;

		public static float TimeStep = 1f / 30f;

		// Called with the scene name when a scene is switched in, after the old objects are gone; the host places the new scene's objects.
		public static Action<string> OnSceneLoad;

		// Set by Application.Quit.
		public static bool QuitRequested;

		// The page the game last asked the device's browser to open (Application.OpenURL).
		public static string OpenedUrl;

		public static string DataFolder { get; private set; } = "data";

		public static void Init(string dataFolder, string persistentDataPath)
		{
			DataFolder = Path.GetFullPath(dataFolder);
			Application.persistentPath = Path.GetFullPath(persistentDataPath);
			Directory.CreateDirectory(Application.persistentPath);
			mainThreadId = Thread.CurrentThread.ManagedThreadId;
		}

		internal static bool OnMainThread
		{
			get { return mainThreadId == 0 || Thread.CurrentThread.ManagedThreadId == mainThreadId; }
		}

		// Scene level list for Application.loadedLevel / OnLevelWasLoaded; unknown names are appended.
		public static void SetLevelNames(params string[] names)
		{
			levels.Clear();
			levels.AddRange(names);
		}

		internal static int LevelIndex(string name)
		{
			int i = levels.IndexOf(name);
			if (i < 0)
			{
				// Any name is accepted and appended with the next index, so the switch always goes
				// ahead, unlike Unity, which refuses a level that was not added to the build
				// settings.
				levels.Add(name);
				i = levels.Count - 1;
			}
			return i;
		}

		internal static string LevelName(int index)
		{
			// An index outside the list becomes a scene named by its digits, so 7 with a shorter
			// list gives "7", which LevelIndex later appends; Unity refuses an index past its
			// build list.
			return index >= 0 && index < levels.Count ? levels[index] : index.ToString();
		}

		// Run on the main thread at the next Step (thread-safe).
		public static void Post(Action a)
		{
			posted.Enqueue(a);
		}

		// Other stand-ins mark real I/O in flight so RunUntil gives it time.
		public static void WorkStarted()
		{
			Interlocked.Increment(ref pendingWork);
		}

		public static void WorkEnded()
		{
			Interlocked.Decrement(ref pendingWork);
		}

		public static void RegisterJavaClass(string className, Func<string, object[], object> handler)
		{
			lock (javaClasses)
			{
				javaClasses[className] = handler;
			}
		}

		internal static object CallJava(string className, string method, object[] args)
		{
			Func<string, object[], object> handler;
			lock (javaClasses)
			{
				javaClasses.TryGetValue(className, out handler);
			}
			if (handler == null)
			{
				Debug.Log("Java class " + className + " has no handler; " + method + " ignored");
				return null;
			}
			return handler(method, args ?? new object[0]);
		}

		// ---- frames ----

		public static void Step()
		{
			if (mainThreadId == 0)
			{
				mainThreadId = Thread.CurrentThread.ManagedThreadId;
			}
			int count = posted.Count;
			Action a;
			while (count-- > 0 && posted.TryDequeue(out a))
			{
				try
				{
					a();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			Time.frameCount++;
			// Game time moves by TimeStep times timeScale each frame however much wall time has
			// passed, unlike Unity, where deltaTime measures the real frame; a TimeStep of 1/30 at
			// timeScale 2 gives a delta of 1/15.
			Time.delta = TimeStep * Time.timeScale;
			Time.now += Time.delta;
			RunStarts();
			if (Time.fixedDeltaTime > 0f)
			{
				Time.inFixedUpdate = true;
				// Catch-up steps have no cap here, unlike Unity's Time.maximumDeltaTime; a
				// TimeStep of 1/30 with a fixedDeltaTime of 0.02 gives one call in the first frame
				// (0.0333 covers 0.02) and two in the second (0.0667 covers 0.04 and 0.06).
				while (fixedTime + Time.fixedDeltaTime <= Time.now)
				{
					fixedTime += Time.fixedDeltaTime;
					RunAll("FixedUpdate", null, true);
				}
				Time.inFixedUpdate = false;
			}
			RunAll("Update", null, true);
			Scheduler.RunInvokes();
			Scheduler.RunCoroutines();
			RunAll("LateUpdate", null, true);
			ProcessDestroyQueue();
			if (pendingScene != null)
			{
				SwitchScene();
			}
		}

		// Pending real work: WWW and marked work, HTTP requests in flight (the framework's own count of them, so the
		// game's own web requests are seen too), thread-pool items queued, actions posted; and a second of frames after.
		// On a loaded machine a reply can be scheduled late: the limit ends only when a quarter of it has passed in wall
		// time too, so frames go on (slowly) past the game-time limit until then.
		public static bool RunUntil(Func<bool> done, float maxGameSeconds)
		{
			WatchHttp();
			int frames = (int)Math.Ceiling(maxGameSeconds / TimeStep);
			System.Diagnostics.Stopwatch wall = System.Diagnostics.Stopwatch.StartNew();
			int tail = 0;
			for (int i = 0; i < frames || wall.Elapsed.TotalSeconds < maxGameSeconds / 4f; i++)
			{
				if (done())
				{
					return true;
				}
				Step();
				if (Busy)
				{
					tail = (int)(1f / TimeStep);
				}
				if (tail > 0 || i >= frames)
				{
					tail--;
					Thread.Sleep(1);
				}
			}
			return done();
		}

		// True while real work is pending (see RunUntil).
		public static bool Busy
		{
			get { return Volatile.Read(ref pendingWork) > 0 || Interlocked.Read(ref activeHttp) > 0 || ThreadPool.PendingWorkItemCount > 0 || !posted.IsEmpty; }
		}

		static void WatchHttp()
		{
			if (httpWatch != null)
			{
				return;
			}
			httpWatch = new MeterListener();
			httpWatch.InstrumentPublished = delegate(Instrument inst, MeterListener l)
			{
				if (inst.Meter.Name == "System.Net.Http" && inst.Name == "http.client.active_requests")
				{
					l.EnableMeasurementEvents(inst);
				}
			};
			httpWatch.SetMeasurementEventCallback<long>(delegate(Instrument inst, long value, ReadOnlySpan<KeyValuePair<string, object>> tags, object state)
			{
				Interlocked.Add(ref activeHttp, value);
			});
			httpWatch.Start();
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in Behaviours())
				{
					if (mb.started || !mb.awoken || !mb.isEnabled || Object.IsNull(mb) || !mb.gameObject.Live)
					{
						continue;
					}
					mb.started = true;
					any = true;
					System.Collections.IEnumerator routine = Messages.Call(mb, "Start", null, false) as System.Collections.IEnumerator;
					if (routine != null && !Object.IsNull(mb))
					{
						mb.StartCoroutine(routine);
					}
				}
				if (!any)
				{
					break;
				}
			}
		}

		// Sends a message to every script on active objects (started and enabled ones only when startedOnly).
		static void RunAll(string message, object arg, bool startedOnly)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (Object.IsNull(mb) || !mb.gameObject.Live || (startedOnly && (!mb.started || !mb.isEnabled)) || !Messages.Has(mb, message))
				{
					continue;
				}
				Messages.Call(mb, message, arg, false);
			}
		}

		public static void SendApplicationPause(bool paused)
		{
			RunAll("OnApplicationPause", paused, false);
		}

		public static void SendApplicationFocus(bool focus)
		{
			RunAll("OnApplicationFocus", focus, false);
		}

		public static void SendApplicationQuit()
		{
			RunAll("OnApplicationQuit", null, false);
		}

		// ---- scenes ----

		internal static AsyncOperation RequestScene(string name)
		{
			pendingScene = name;
			AsyncOperation op = new AsyncOperation();
			sceneOps.Add(op);
			return op;
		}

		static void SwitchScene()
		{
			string name = pendingScene;
			pendingScene = null;
			foreach (GameObject go in SceneObjects())
			{
				if (ReferenceEquals(go.transform.parent, null) && !go.dontDestroyOnLoad)
				{
					DestroyNow(go);
				}
			}
			ProcessDestroyQueue();
			int index = LevelIndex(name);
			Application.loadedLevelName = name;
			Application.loadedLevel = index;
			Time.levelStart = Time.now;
			if (OnSceneLoad != null)
			{
				try
				{
					OnSceneLoad(name);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			RunAll("OnLevelWasLoaded", index, false);
			foreach (AsyncOperation op in sceneOps)
			{
				op.done = true;
			}
			sceneOps.Clear();
		}

		// Destroys every object (DontDestroyOnLoad ones too) and clears timers, coroutines and the scene name.
		public static void Reset()
		{
			foreach (GameObject go in SceneObjects())
			{
				if (ReferenceEquals(go.transform.parent, null))
				{
					DestroyNow(go);
				}
			}
			destroyQueue.Clear();
			Scheduler.Clear();
			Action a;
			while (posted.TryDequeue(out a))
			{
			}
			pendingScene = null;
			sceneOps.Clear();
			Application.loadedLevelName = "";
			Application.loadedLevel = 0;
			Application.logHandler = null;
			QuitRequested = false;
			Time.timeScale = 1f;
			Resources.Clear();
		}

		// ---- registry ----

		internal static void Register(GameObject go)
		{
			lock (sync)
			{
				sceneObjects.Add(go);
			}
		}

		internal static GameObject[] SceneObjects()
		{
			lock (sync)
			{
				return sceneObjects.ToArray();
			}
		}

		static MonoBehaviour[] Behaviours()
		{
			lock (sync)
			{
				return behaviours.ToArray();
			}
		}

		internal static List<GameObject> Subtree(GameObject go)
		{
			List<GameObject> list = new List<GameObject>();
			AddSubtree(go.transform, list);
			return list;
		}

		static void AddSubtree(Transform t, List<GameObject> list)
		{
			list.Add(t.gameObject);
			foreach (Transform c in t.children.ToArray())
			{
				AddSubtree(c, list);
			}
		}

		internal static Type FindType(string name)
		{
			lock (typesByName)
			{
				Type found;
				if (typesByName.TryGetValue(name, out found))
				{
					return found;
				}
				List<Assembly> assemblies = new List<Assembly>();
				assemblies.Add(typeof(Object).Assembly);
				assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
				foreach (Assembly asm in assemblies)
				{
					Type[] types;
					try
					{
						types = asm.GetTypes();
					}
					catch (ReflectionTypeLoadException e)
					{
						types = e.Types;
					}
					foreach (Type t in types)
					{
						if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
						{
							found = t;
							break;
						}
					}
					if (found != null)
					{
						break;
					}
				}
				if (found != null)
				{
					typesByName[name] = found;
				}
				return found;
			}
		}

		internal static IEnumerable<Type> RequiredComponents(Type type)
		{
			foreach (object attr in type.GetCustomAttributes(true))
			{
				if (attr.GetType().Name != "RequireComponent")
				{
					continue;
				}
				foreach (FieldInfo f in attr.GetType().GetFields())
				{
					Type t = f.GetValue(attr) as Type;
					if (t != null)
					{
						yield return t;
					}
				}
			}
		}

		internal static Component CreateComponent(Type type)
		{
			return (Component)Activator.CreateInstance(type, true);
		}

		// A script added to an object: registered, and woken at once when the object is active in the scene.
		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (ReferenceEquals(mb, null))
			{
				return;
			}
			lock (sync)
			{
				behaviours.Add(mb);
			}
			if (c.gameObject.Live)
			{
				Wake(mb);
			}
		}

		internal static void ComponentsRegistered(GameObject go)
		{
			lock (sync)
			{
				foreach (Component c in go.ComponentList)
				{
					if (c is MonoBehaviour)
					{
						behaviours.Add((MonoBehaviour)c);
					}
				}
			}
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Messages.Call(mb, "Awake", null, false);
			}
			if (mb.isEnabled && !mb.enableSent && !Object.IsNull(mb) && mb.gameObject.Live)
			{
				mb.enableSent = true;
				Messages.Call(mb, "OnEnable", null, false);
			}
		}

		internal static bool[] LiveStates(List<GameObject> tree)
		{
			bool[] states = new bool[tree.Count];
			for (int i = 0; i < tree.Count; i++)
			{
				states[i] = tree[i].Live;
			}
			return states;
		}

		// After an activation change: Awake/OnEnable for objects that came alive, OnDisable (and coroutines stopped) for those that went inactive.
		internal static void ApplyActivation(List<GameObject> tree, bool[] before)
		{
			for (int i = 0; i < tree.Count; i++)
			{
				GameObject go = tree[i];
				bool now = go.Live;
				if (now == before[i])
				{
					continue;
				}
				foreach (Component c in go.ComponentList.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (Object.IsNull(mb))
					{
						continue;
					}
					if (now && go.Live)
					{
						Wake(mb);
					}
					else if (!now && mb.enableSent)
					{
						mb.enableSent = false;
						Scheduler.StopAll(mb);
						Messages.Call(mb, "OnDisable", null, false);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (ReferenceEquals(mb, null) || !mb.awoken || Object.IsNull(mb) || !mb.gameObject.Live)
			{
				return;
			}
			if (mb.isEnabled && !mb.enableSent)
			{
				mb.enableSent = true;
				Messages.Call(mb, "OnEnable", null, false);
			}
			else if (!mb.isEnabled && mb.enableSent)
			{
				mb.enableSent = false;
				Messages.Call(mb, "OnDisable", null, false);
			}
		}

		// ---- destroying ----

		internal static void QueueDestroy(Object obj)
		{
			if (Object.IsNull(obj))
			{
				return;
			}
			lock (sync)
			{
				if (!destroyQueue.Contains(obj))
				{
					destroyQueue.Add(obj);
				}
			}
		}

		static void ProcessDestroyQueue()
		{
			while (true)
			{
				Object[] batch;
				lock (sync)
				{
					if (destroyQueue.Count == 0)
					{
						return;
					}
					batch = destroyQueue.ToArray();
					destroyQueue.Clear();
				}
				foreach (Object o in batch)
				{
					DestroyNow(o);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj))
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (!ReferenceEquals(go, null))
			{
				DestroyTree(go);
				return;
			}
			Component c = obj as Component;
			if (ReferenceEquals(c, null))
			{
				obj.destroyed = true;
				return;
			}
			if (c is Transform)
			{
				Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead");
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (!ReferenceEquals(mb, null))
			{
				if (mb.enableSent)
				{
					mb.enableSent = false;
					Messages.Call(mb, "OnDisable", null, false);
				}
				if (mb.awoken && !mb.destroyed)
				{
					mb.awoken = false;
					Messages.Call(mb, "OnDestroy", null, false);
				}
				lock (sync)
				{
					behaviours.Remove(mb);
				}
			}
			c.gameObject.ComponentList.Remove(c);
			c.destroyed = true;
		}

		static void DestroyTree(GameObject root)
		{
			if (root.destroyQueued)
			{
				return;
			}
			List<GameObject> tree = Subtree(root);
			foreach (GameObject go in tree)
			{
				go.destroyQueued = true;
			}
			List<MonoBehaviour> scripts = new List<MonoBehaviour>();
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.ComponentList)
				{
					if (c is MonoBehaviour)
					{
						scripts.Add((MonoBehaviour)c);
					}
				}
			}
			foreach (MonoBehaviour mb in scripts)
			{
				if (mb.enableSent && !mb.destroyed)
				{
					mb.enableSent = false;
					Messages.Call(mb, "OnDisable", null, false);
				}
			}
			foreach (MonoBehaviour mb in scripts)
			{
				if (mb.awoken && !mb.destroyed)
				{
					mb.awoken = false;
					Messages.Call(mb, "OnDestroy", null, false);
				}
			}
			root.transform.SetParentRaw(null);
			lock (sync)
			{
				foreach (GameObject go in tree)
				{
					go.destroyed = true;
					foreach (Component c in go.ComponentList)
					{
						c.destroyed = true;
					}
					sceneObjects.Remove(go);
				}
				foreach (MonoBehaviour mb in scripts)
				{
					behaviours.Remove(mb);
				}
			}
		}
	}
}
