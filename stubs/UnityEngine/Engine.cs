// Stand-in for the Unity engine: the host interface, the frame loop, life cycle calls and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		// ---- host interface ----
		public static string PersistentDataPath { get; set; } = DefaultDataPath;
		public static bool QuitRequested { get; set; }
		public static event Action<string> SceneLoaded;
		public static Action<string> LogHandler = Console.WriteLine;

		static string DefaultDataPath => Path.Combine(Path.GetTempPath(), "UnityEngineData");

		public static void RegisterScene(string name, Action builder) => scenes[name] = builder;

		// Loads a scene at once (the host's start); SceneManager.LoadScene waits for the end of the frame.
		public static void LoadScene(string name) { if (CheckScene(name)) ApplyLoad(name); }

		public static void Run(int frames)
		{
			for (int i = 0; i < frames && !QuitRequested; i++) Step();
		}

		public static void Press(KeyCode key) => Input.held.Add(key);
		public static void Release(KeyCode key) => Input.held.Remove(key);
		public static void Seed(int seed) => Random.InitState(seed);

		// A GameObject that is an asset: its tree gets no life cycle calls, is not found and survives scene loads.
		public static GameObject CreatePrefab(string name) => new GameObject(name) { prefab = true };

		public static void RegisterResource(string path, Object asset) => Resources.registered[path] = asset;

		// Live components of type T on active scene objects (grouped by class, each in creation order).
		public static IEnumerable<T> AllComponents<T>()
		{
			foreach (List<Component> list in ListsOf(typeof(T)))
				for (int i = 0; i < list.Count; i++)
					if (!list[i].destroyed && list[i].go.Live) yield return (T)(object)list[i];
		}

		// Forgets every object (without callbacks), scene, resource, key, coroutine, time and handler.
		public static void Reset()
		{
			foreach (GameObject g in objects) g.destroyed = true;
			foreach (Component c in components) c.destroyed = true;
			objects.Clear();
			components.Clear();
			byClass.Clear();
			listsOf.Clear();
			scenes.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			Resources.registered.Clear();
			Resources.made.Clear();
			Input.Clear();
			Time.Reset();
			Settings.Reset();
			activeScene = "";
			pendingScene = null;
			pendingOp = null;
			QuitRequested = false;
			SceneLoaded = null;
			LogHandler = Console.WriteLine;
			PersistentDataPath = DefaultDataPath;
		}

		// One frame: time, input, Start, Update, coroutines, LateUpdate, destroys, scene load.
		public static void Step()
		{
			Time.Advance();
			Input.Next();
			for (bool any = true; any;)
			{
				any = false;
				foreach (Component c in components.ToArray())
					if (!c.started && c.awoken && Runs(c)) { c.started = true; Call(c, START); any = true; }
			}
			// As in the engine, a behaviour switched on during the Update pass gets its first Update next frame.
			foreach (Component c in components.Where(c => c.started && Runs(c)).ToArray()) if (Runs(c)) Call(c, UPDATE);
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.startFrame == Time.frameCount) continue;
				if (co.owner.destroyed || !co.owner.go.Live) co.done = true;
				else Advance(co);
			}
			coroutines.RemoveAll(co => co.done);
			foreach (Component c in components.ToArray()) if (c.started && Runs(c)) Call(c, LATEUPDATE);
			for (int i = 0; i < destroyQueue.Count; i++)
			{
				if (destroyQueue[i].time > Time.time) continue;
				Object o = destroyQueue[i].obj;
				destroyQueue.RemoveAt(i--);
				if (!o.destroyed) DestroyNow(o);
			}
			if (pendingScene != null)
			{
				string s = pendingScene;
				pendingScene = null;
				ApplyLoad(s);
			}
			else if (pendingOp != null && pendingOp.allowSceneActivation)
			{
				AsyncOperation op = pendingOp;
				pendingOp = null;
				ApplyLoad(op.scene);
				op.isDone = true;
			}
			Compact();
		}

		// ---- state ----
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		static readonly Dictionary<Type, List<Component>> byClass = new Dictionary<Type, List<Component>>();
		static readonly Dictionary<Type, List<Component>[]> listsOf = new Dictionary<Type, List<Component>[]>();
		static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static string activeScene = "";
		static string pendingScene;
		static AsyncOperation pendingOp;

		internal static void Register(Component c)
		{
			components.Add(c);
			if (!byClass.TryGetValue(c.GetType(), out List<Component> list))
			{
				byClass[c.GetType()] = list = new List<Component>();
				listsOf.Clear();
			}
			list.Add(c);
		}

		// The per-class lists of components whose class derives from (or implements) type.
		internal static List<Component>[] ListsOf(Type type)
		{
			if (listsOf.TryGetValue(type, out List<Component>[] lists)) return lists;
			var found = new List<List<Component>>();
			foreach (KeyValuePair<Type, List<Component>> kv in byClass) if (type.IsAssignableFrom(kv.Key)) found.Add(kv.Value);
			return listsOf[type] = found.ToArray();
		}

		static void Compact()
		{
			objects.RemoveAll(g => g.destroyed);
			components.RemoveAll(c => c.destroyed);
			foreach (List<Component> list in byClass.Values) list.RemoveAll(c => c.destroyed);
		}

		// ---- scenes ----
		internal static bool CheckScene(string name)
		{
			if (scenes.ContainsKey(name)) return true;
			Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.\nTo add a scene to the build settings use the menu File->Build Settings...");
			return false;
		}

		internal static void RequestLoad(string name) { if (CheckScene(name)) pendingScene = name; }

		internal static AsyncOperation RequestLoadAsync(string name)
		{
			if (!CheckScene(name)) return null;
			return pendingOp = new AsyncOperation { scene = name };
		}

		static void ApplyLoad(string name)
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.tr.parent == null && !g.prefab && !g.keep) DestroyNow(g);
			Compact();
			activeScene = name;
			// As in the engine, a scene's objects are all in place, fields set, before any of them wakes.
			building = true;
			try { scenes[name](); }
			finally { building = false; }
			foreach (GameObject g in objects.ToArray()) if (!g.destroyed && g.tr.parent == null) Sync(g);
			SceneLoaded?.Invoke(name);
		}

		// ---- life cycle ----
		const int AWAKE = 0, ONENABLE = 1, START = 2, UPDATE = 3, LATEUPDATE = 4, ONDISABLE = 5, ONDESTROY = 6;
		/// <summary>
		/// FixedUpdate is not among these hooks, so it is never called here, unlike Unity, which
		/// calls it on its fixed time step.
		/// </summary>
		static readonly string[] hookNames = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnDisable", "OnDestroy" };
		static readonly Dictionary<Type, MethodInfo[]> hooks = new Dictionary<Type, MethodInfo[]>();

		static MethodInfo[] Hooks(Type type)
		{
			if (hooks.TryGetValue(type, out MethodInfo[] ms)) return ms;
			ms = new MethodInfo[hookNames.Length];
			for (int i = 0; i < ms.Length; i++)
				for (Type t = type; ms[i] == null && t != typeof(Component); t = t.BaseType)
					ms[i] = t.GetMethod(hookNames[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
			return hooks[type] = ms;
		}

		// An exception in a script is logged and the frame goes on, as in the engine.
		static void Call(Component c, int hook)
		{
			MethodInfo m = Hooks(c.GetType())[hook];
			if (m == null) return;
			// The returned value is discarded, so a Start declared to return IEnumerator is only
			// created here and its body never runs, while Unity runs such a Start as a coroutine.
			try { m.Invoke(c, null); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
		}

		static bool Runs(Component c) => !c.destroyed && !c.dying && c.On && c.go.Live;

		// Brings the components of a tree in line with its state: Awake (once) and OnEnable when it becomes
		// live, OnDisable when it stops (parents first).
		internal static void Sync(GameObject g)
		{
			foreach (Component c in g.components.ToArray()) SyncComponent(c);
			foreach (Transform child in g.tr.children.ToArray()) Sync(child.go);
		}

		static bool building;

		internal static void SyncComponent(Component c)
		{
			if (c.destroyed || building) return;
			if (!c.awoken && !c.dying && c.go.Live) { c.awoken = true; Call(c, AWAKE); }
			bool run = c.awoken && Runs(c);
			if (run && !c.enabledCalled) { c.enabledCalled = true; Call(c, ONENABLE); }
			else if (!run && c.enabledCalled)
			{
				c.enabledCalled = false;
				if (c.dying || !c.go.Live) StopCoroutines(c);
				Call(c, ONDISABLE);
			}
		}

		internal static void QueueDestroy(Object o, float delay) => destroyQueue.Add((o, Time.time + delay));

		internal static void DestroyNow(Object o)
		{
			// Destroying a Transform is skipped silently here; Unity also refuses to destroy a
			// Transform, but it logs an error saying so.
			if (o is GameObject g) DestroyTree(g);
			else if (o is Component c && !(c is Transform)) DestroyComponent(c);
			else if (!(o is Component)) o.destroyed = true;
		}

		static void DestroyTree(GameObject g)
		{
			if (g.destroyed || g.dying) return;
			g.dying = true;
			Sync(g);
			var all = new List<GameObject>();
			Gather(g, all);
			foreach (GameObject x in all)
				foreach (Component c in x.components.ToArray()) if (c.awoken) { c.awoken = false; Call(c, ONDESTROY); }
			g.tr.Attach(null);
			foreach (GameObject x in all)
			{
				foreach (Component c in x.components) { c.destroyed = true; StopCoroutines(c); }
				x.destroyed = true;
			}
		}

		static void Gather(GameObject g, List<GameObject> all)
		{
			all.Add(g);
			foreach (Transform child in g.tr.children) Gather(child.go, all);
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed || c.dying) return;
			c.dying = true;
			SyncComponent(c);
			if (c.awoken) Call(c, ONDESTROY);
			c.go.components.Remove(c);
			c.destroyed = true;
			StopCoroutines(c);
		}

		internal static MissingReferenceException Missing(Object o) =>
			new MissingReferenceException("The object of type '" + o.GetType().Name + "' has been destroyed but you are still trying to access it.\nYour script should either check if it is null or you should not destroy the object.");

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.go.Live)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.go.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, startFrame = Time.frameCount };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void StopCoroutines(Component c)
		{
			foreach (Coroutine co in coroutines) if (co.owner == (object)c) co.done = true;
		}

		// Runs a coroutine to its next yield: null waits a frame, an IEnumerator runs nested, an
		// AsyncOperation waits until it is done.
		static void Advance(Coroutine co)
		{
			while (!co.done && co.stack.Count > 0)
			{
				if (co.wait != null)
				{
					if (!co.wait.isDone) return;
					co.wait = null;
				}
				IEnumerator top = co.stack.Peek();
				try
				{
					if (!top.MoveNext()) { co.stack.Pop(); continue; }
				}
				catch (Exception e)
				{
					Debug.LogError(e);
					co.done = true;
					return;
				}
				if (top.Current is IEnumerator inner) co.stack.Push(inner);
				else
				{
					// A yielded value that is neither an IEnumerator nor an AsyncOperation leaves
					// wait null, so the coroutine just resumes next frame, whatever the value is;
					// Unity's own yield instructions, such as WaitForSeconds, wait for as long as
					// they describe.
					co.wait = top.Current as AsyncOperation;
					return;
				}
			}
			co.done = true;
		}
	}
}
