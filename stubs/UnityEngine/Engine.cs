// Stand-in for UnityEngine (Unity is not on this machine): the frame loop that Unity's player would run.
//
// How a host drives the stand-in:
//   Engine.ResourceRoot = ".../001_Bellalin/Resources";      // where Resources.Load reads "<path>.*"
//   Engine.PersistentDataPath = ...; Engine.TemporaryCachePath = ...;   // default: under the temp folder
//   Engine.LoadScene(() => { new GameObject(...), AddComponent ... }) builds the scene; its scripts wake
//   (Awake, OnEnable) after the whole scene is built, as in Unity (outside LoadScene they wake at once);
//   scripts the host adds stand for scene content, so their empty serialized fields get placeholders;
//   Engine.NewPrefab(name, types) makes an object outside the scene (no life cycle until Instantiate);
//   GameObject.IsPlaceholder marks blank content whose missing children/components are made on demand;
//   Camera.main is the camera on an object named "Main Camera" (else the first camera);
//   Engine.Input.SetButton/SetAxis/PressKey(...) for the next frame, then Engine.RunFrame(1f / 60f);
//   Engine.LevelLoader = index => ... builds a level that Application.LoadLevelAdditiveAsync asked for;
//   Engine.SendApplicationQuit(); read Engine.QuitRequested, Engine.JavaCalls; Engine.RootObjects lists
//   the scene's top objects; Engine.Reset() clears the scene and clock before the next game in one process.
// Engine.Verbose writes Debug.Log* to stderr.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// The frame loop and settings of the Unity stand-in. Each <see cref="RunFrame"/>: advance the clock,
	/// latch input, Start new behaviours, Update, step coroutines, LateUpdate, then carry out Destroy calls.
	/// </summary>
	public static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<int, AsyncOperation>> pendingLevels = new List<KeyValuePair<int, AsyncOperation>>();
		static string persistentDataPath;
		static string temporaryCachePath;

		/// <summary>How many script calls are running (0: the host itself is calling).</summary>
		internal static int scriptDepth;
		internal static bool loadingScene;

		/// <summary>The folder that Resources.Load reads from (a path "a/b" is the file "a/b.*" in it).</summary>
		public static string ResourceRoot { get; set; } = "Resources";

		/// <summary>Application.persistentDataPath (made on first use).</summary>
		public static string PersistentDataPath
		{
			get { return MakeFolder(persistentDataPath ?? Path.Combine(Path.GetTempPath(), "Bellalin", "persistent")); }
			set { persistentDataPath = value; }
		}

		/// <summary>Application.temporaryCachePath (made on first use).</summary>
		public static string TemporaryCachePath
		{
			get { return MakeFolder(temporaryCachePath ?? Path.Combine(Path.GetTempPath(), "Bellalin", "cache")); }
			set { temporaryCachePath = value; }
		}

		/// <summary>Write Debug.Log* messages to standard error.</summary>
		public static bool Verbose { get; set; }

		/// <summary>Set when the game called Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Static Java calls the game made (AndroidJavaClass.CallStatic), as "Class.Method(arg | arg)".</summary>
		public static List<string> JavaCalls { get; } = new List<string>();

		/// <summary>
		/// Builds the objects of a level the game asked to load (by index), called by RunFrame at the end
		/// of the frame of the request inside LoadScene; the load operation is done after it. Null: levels
		/// load empty.
		/// </summary>
		public static Action<int> LevelLoader { get; set; }

		/// <summary>Application.systemLanguage (English unless set).</summary>
		public static SystemLanguage SystemLanguage { get; set; } = SystemLanguage.English;

		static string MakeFolder(string path)
		{
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>Input for the next frame; held values last one frame.</summary>
		public static class Input
		{
			/// <summary>Hold a named button (e.g. "Joy1-Fire") during the next frame.</summary>
			public static void SetButton(string name)
			{
				UnityEngine.Input.next.buttons.Add(name);
			}

			/// <summary>Set a named axis (e.g. "Joy1-Horizontal1") during the next frame.</summary>
			public static void SetAxis(string name, float value)
			{
				UnityEngine.Input.next.axes[name] = value;
			}

			/// <summary>Hold a key during the next frame.</summary>
			public static void PressKey(KeyCode key)
			{
				UnityEngine.Input.next.keys.Add(key);
			}
		}

		/// <summary>Runs one frame of the game.</summary>
		public static void RunFrame(float deltaTime)
		{
			Time.Advance(deltaTime);
			UnityEngine.Input.Latch();
			foreach (MonoBehaviour b in behaviours.ToList())
			{
				if (!b.started && !b.destroyed && b.isActiveAndEnabled)
				{
					b.started = true;
					object result = Messaging.CallLifecycle(b, "Start");
					if (result is System.Collections.IEnumerator routine)
					{
						b.StartCoroutine(routine);
					}
				}
			}
			RunEach("Update");
			bool ended = true;
			for (int pass = 0; ended && pass < 10; pass++)
			{
				// Another pass when a coroutine ended: one that waits on it resumes in the same frame.
				ended = false;
				foreach (MonoBehaviour b in behaviours.ToList())
				{
					if (!b.destroyed && b.coroutines.Count > 0)
					{
						ended |= b.StepCoroutines();
					}
				}
			}
			RunEach("LateUpdate");
			foreach (KeyValuePair<Object, float> pending in pendingDestroys.ToList())
			{
				if (pending.Value <= Time.time)
				{
					pendingDestroys.RemoveAt(pendingDestroys.FindIndex(p => ReferenceEquals(p.Key, pending.Key) && p.Value == pending.Value));
					DestroyNow(pending.Key);
				}
			}
			foreach (KeyValuePair<int, AsyncOperation> level in pendingLevels.ToList())
			{
				pendingLevels.Remove(level);
				if (LevelLoader != null)
				{
					LoadScene(() => LevelLoader(level.Key));
				}
				level.Value.done = true;
			}
		}

		internal static AsyncOperation RequestLevel(int index)
		{
			AsyncOperation operation = new AsyncOperation();
			operation.done = false;
			pendingLevels.Add(new KeyValuePair<int, AsyncOperation>(index, operation));
			return operation;
		}

		static void RunEach(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToList())
			{
				if (b.started && !b.destroyed && b.isActiveAndEnabled)
				{
					Messaging.CallLifecycle(b, message);
				}
			}
		}

		/// <summary>Sends OnApplicationQuit to every behaviour, as Unity does before closing.</summary>
		public static void SendApplicationQuit()
		{
			foreach (MonoBehaviour b in behaviours.ToList())
			{
				if (!b.destroyed)
				{
					Messaging.CallLifecycle(b, "OnApplicationQuit");
				}
			}
		}

		/// <summary>
		/// Builds scene objects as Unity loads a scene: nothing wakes while <paramref name="build"/> runs;
		/// then every active object's scripts get Awake and OnEnable, parents first, so each Awake can
		/// find the whole scene.
		/// </summary>
		public static void LoadScene(Action build)
		{
			bool outer = !loadingScene;
			loadingScene = true;
			int depth = scriptDepth;
			scriptDepth = 0;
			try
			{
				build();
			}
			finally
			{
				scriptDepth = depth;
				if (outer)
				{
					loadingScene = false;
				}
			}
			if (outer)
			{
				foreach (GameObject root in roots.ToList())
				{
					RefreshActive(root);
				}
			}
		}

		/// <summary>The objects at the top of the scene, in the order made (walk down with Transform.GetChild).</summary>
		public static GameObject[] RootObjects
		{
			get { return roots.ToArray(); }
		}

		/// <summary>Makes an object outside the scene (like a prefab asset): no life cycle until it is instantiated.</summary>
		public static GameObject NewPrefab(string name, params Type[] components)
		{
			return new GameObject(name, false, components);
		}

		/// <summary>Empties the scene and resets clock, input, quit flag, log handlers and the resource cache.</summary>
		public static void Reset()
		{
			foreach (GameObject go in AllSceneObjects().ToList())
			{
				go.destroyed = true;
				foreach (Component c in go.components)
				{
					c.destroyed = true;
				}
			}
			roots.Clear();
			behaviours.Clear();
			scriptDepth = 0;
			loadingScene = false;
			pendingDestroys.Clear();
			pendingLevels.Clear();
			Time.Reset();
			UnityEngine.Input.Reset();
			Resources.ClearCache();
			QuitRequested = false;
			JavaCalls.Clear();
			Application.ClearLogHandlers();
		}

		/// <summary>Removes that very item (destroyed objects compare equal to each other, as in Unity).</summary>
		internal static void RemoveRef<T>(List<T> list, T item) where T : class
		{
			int i = list.FindIndex(x => ReferenceEquals(x, item));
			if (i >= 0)
			{
				list.RemoveAt(i);
			}
		}

		/// <summary>The first object that is not a placeholder, else the first one.</summary>
		internal static GameObject Prefer(IEnumerable<GameObject> objects)
		{
			List<GameObject> list = objects.ToList();
			return list.FirstOrDefault(go => !go.IsPlaceholder) ?? list.FirstOrDefault();
		}

		/// <summary>Every scene object, depth first from the roots.</summary>
		internal static IEnumerable<GameObject> AllSceneObjects()
		{
			Stack<Transform> stack = new Stack<Transform>();
			for (int i = roots.Count - 1; i >= 0; i--)
			{
				stack.Push(roots[i].transform);
			}
			while (stack.Count > 0)
			{
				Transform t = stack.Pop();
				yield return t.gameObject;
				for (int i = t.children.Count - 1; i >= 0; i--)
				{
					stack.Push(t.children[i]);
				}
			}
		}

		/// <summary>Logs an exception thrown by a script.</summary>
		internal static void ReportException(Exception e)
		{
			if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}
			Debug.LogException(e);
		}

		/// <summary>Brings the life cycle of an object and its children in line with their active state (not while a scene loads).</summary>
		internal static void RefreshActive(GameObject go)
		{
			if (loadingScene)
			{
				return;
			}
			bool active = go.activeInHierarchy;
			bool changed = active != go.activeCached;
			go.activeCached = active;
			foreach (Component c in go.components.ToList())
			{
				if (c.destroyed || go.activeCached != active)
				{
					continue;
				}
				if (active)
				{
					if (!c.awoken)
					{
						Awaken(c);
					}
					else if (changed && c is Behaviour b && b.enabled)
					{
						Messaging.CallLifecycle(b, "OnEnable");
					}
				}
				else if (changed)
				{
					if (c.awoken && c is Behaviour b && b.enabled)
					{
						Messaging.CallLifecycle(b, "OnDisable");
					}
					if (c is MonoBehaviour mb)
					{
						mb.StopAllCoroutines();
					}
				}
			}
			foreach (Transform child in go.transform.children.ToList())
			{
				RefreshActive(child.gameObject);
			}
		}

		/// <summary>First wake of a component on an active object: placeholders for empty fields, Awake, OnEnable.</summary>
		internal static void Awaken(Component c)
		{
			c.awoken = true;
			if (c is MonoBehaviour mb)
			{
				behaviours.Add(mb);
				Placeholders.Fill(mb);
			}
			Messaging.CallLifecycle(c, "Awake");
			if (c is Behaviour b && b.enabled && c.gameObject.activeCached && !c.destroyed)
			{
				Messaging.CallLifecycle(b, "OnEnable");
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if ((object)obj != null)
			{
				pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
			}
		}

		/// <summary>Destroys at once: OnDisable and OnDestroy, children first removed with their parent.</summary>
		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed)
			{
				return;
			}
			if (obj is GameObject go)
			{
				foreach (Component c in go.components.ToList())
				{
					if (c.awoken && go.activeCached && c is Behaviour b && b.enabled)
					{
						Messaging.CallLifecycle(b, "OnDisable");
					}
				}
				foreach (Transform child in go.transform.children.ToList())
				{
					DestroyNow(child.gameObject);
				}
				foreach (Component c in go.components.ToList())
				{
					Forget(c);
				}
				if (go.transform.parentValue != null)
				{
					RemoveRef(go.transform.parentValue.children, go.transform);
				}
				RemoveRef(roots, go);
				go.activeCached = false;
				go.destroyed = true;
			}
			else if (obj is Transform t)
			{
				DestroyNow(t.gameObject);
			}
			else if (obj is Component c)
			{
				if (c.awoken && c.gameObject.activeCached && c is Behaviour b && b.enabled)
				{
					Messaging.CallLifecycle(b, "OnDisable");
				}
				Forget(c);
				RemoveRef(c.gameObject.components, c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void Forget(Component c)
		{
			if (c.awoken)
			{
				Messaging.CallLifecycle(c, "OnDestroy");
			}
			if (c is MonoBehaviour mb)
			{
				mb.StopAllCoroutines();
				RemoveRef(behaviours, mb);
			}
			c.destroyed = true;
		}
	}
}
