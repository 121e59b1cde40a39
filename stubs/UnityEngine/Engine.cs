// Stand-in for Unity 4's UnityEngine: the player loop, as the Engine class the host drives (not Unity API). It keeps
// the objects, the scenes' builders and the log, and runs a frame: scene load, input, Start, fixed steps, Update,
// Invoke, animations, LateUpdate, destroys, time. Messages are found by reflection like Unity's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<(Object, double)> delayedDestroys = new List<(Object, double)>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static List<string> log = new List<string>();
		static string pendingScene;
		static AsyncOperation pendingLoad;
		static bool deferAwake;

		class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public double due;
		}

		public static int FrameCount { get; private set; }

		// Every live GameObject, in creation order, active or not.
		public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

		// Destroys every object at once (no OnDestroy) and puts every engine service back to its start.
		public static void Reset()
		{
			foreach (GameObject g in objects)
			{
				g.destroyed = true;
				foreach (Component c in g.components)
				{
					c.destroyed = true;
				}
			}
			objects.Clear();
			scenes.Clear();
			invokes.Clear();
			toDestroy.Clear();
			delayedDestroys.Clear();
			log = new List<string>();
			pendingScene = null;
			pendingLoad = null;
			deferAwake = false;
			FrameCount = 0;
			Time.Reset();
			Input.Reset();
			Random.Reset();
			PlayerPrefs.Reload();
			Physics.Reset();
			Screen.width = 1024;
			Screen.height = 768;
			Application.QuitRequested = false;
			Application.loadedLevelName = null;
		}

		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		public static void Log(string line)
		{
			log.Add(line);
		}

		// The lines logged since the last call.
		public static List<string> TakeLog()
		{
			List<string> lines = log;
			log = new List<string>();
			return lines;
		}

		public static void Frame()
		{
			FrameCount++;
			if (pendingScene != null)
			{
				LoadScene();
			}
			Input.BeginFrame();

			foreach (MonoBehaviour mb in Behaviours())
			{
				if (!mb.destroyed && mb.awoken && !mb.started && mb.enabled && mb.go.activeInHierarchy)
				{
					mb.started = true;
					Send(mb, "Start");
				}
			}

			FixedSteps();

			foreach (MonoBehaviour mb in Behaviours())
			{
				if (Updating(mb))
				{
					Send(mb, "Update");
				}
			}
			RunInvokes();
			foreach (GameObject g in objects.ToArray())
			{
				Animation a = g.GetComponent<Animation>();
				if ((object)a != null && a.enabled && g.activeInHierarchy)
				{
					a.Advance(Time.deltaTime);
				}
			}

			foreach (MonoBehaviour mb in Behaviours())
			{
				if (Updating(mb))
				{
					Send(mb, "LateUpdate");
				}
			}

			foreach ((Object o, double due) in delayedDestroys.ToArray())
			{
				if (due <= Time.now + 1e-6)
				{
					delayedDestroys.Remove((o, due));
					toDestroy.Add(o);
				}
			}
			while (toDestroy.Count > 0)
			{
				Object[] batch = toDestroy.ToArray();
				toDestroy.Clear();
				foreach (Object o in batch)
				{
					DestroyNow(o);
				}
			}

			float dt = Time.FrameLength * Time.timeScale;
			Time.now += dt;
			Time.deltaTime = dt;
			Time.realNow += Time.FrameLength;
		}

		// Fixed steps of fixedDeltaTime on scaled time while the fixed time is behind the frame's time.
		static void FixedSteps()
		{
			float frameDelta = Time.deltaTime;
			int steps = 0;
			try
			{
				while (Time.fixedNow < Time.now - 1e-7 && Time.fixedDeltaTime > 0f)
				{
					if (++steps > 1000)
					{
						Time.fixedNow = Time.now;
						break;
					}
					float dt = Time.fixedDeltaTime;
					Time.deltaTime = dt;
					Physics.Step(dt);
					foreach (MonoBehaviour mb in Behaviours())
					{
						if (Updating(mb))
						{
							Send(mb, "FixedUpdate");
						}
					}
					Time.fixedNow += dt;
				}
			}
			finally
			{
				Time.deltaTime = frameDelta;
			}
		}

		static void LoadScene()
		{
			string name = pendingScene;
			AsyncOperation op = pendingLoad;
			pendingScene = null;
			pendingLoad = null;
			foreach (GameObject g in objects.ToArray())
			{
				if (!g.destroyed && (object)g.transform.parentTransform == null && !g.keepOnLoad)
				{
					DestroyObject(g);
				}
			}
			Application.loadedLevelName = name;
			deferAwake = true;
			try
			{
				scenes[name]();
			}
			finally
			{
				deferAwake = false;
			}
			foreach (GameObject g in objects.ToArray())
			{
				AwakeObject(g);
			}
			op.isDone = true;
		}

		internal static AsyncOperation RequestLoad(string name)
		{
			if (!scenes.ContainsKey(name))
			{
				throw new ArgumentException("Level '" + name + "' couldn't be loaded: no scene of that name is registered.");
			}
			pendingScene = name;
			pendingLoad = new AsyncOperation();
			return pendingLoad;
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in objects)
			{
				foreach (Component c in g.components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null)
					{
						list.Add(mb);
					}
				}
			}
			return list;
		}

		static bool Updating(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.started && mb.enabled && mb.go.activeInHierarchy;
		}

		// Awake on the not-yet-awoken MonoBehaviours of the object, if it is active in hierarchy.
		internal static void AwakeObject(GameObject g)
		{
			if (deferAwake)
			{
				return;
			}
			foreach (Component c in g.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && !mb.awoken && !mb.destroyed && g.activeInHierarchy)
				{
					mb.awoken = true;
					Send(mb, "Awake");
				}
			}
		}

		internal static void AwakeTree(GameObject root)
		{
			if (deferAwake || !root.activeInHierarchy)
			{
				return;
			}
			AwakeObject(root);
			foreach (Transform child in root.transform.children.ToArray())
			{
				AwakeTree(child.go);
			}
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float delay)
		{
			invokes.Add(new Invocation { target = target, method = method, due = Time.now + delay });
		}

		static void RunInvokes()
		{
			List<Invocation> due = invokes.Where(i => i.due <= Time.now + 1e-6).OrderBy(i => i.due).ToList();
			foreach (Invocation i in due)
			{
				invokes.Remove(i);
			}
			foreach (Invocation i in due)
			{
				if (i.target.destroyed)
				{
					continue;
				}
				if (FindMethod(i.target.GetType(), i.method, 0) == null)
				{
					Log("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
					continue;
				}
				Send(i.target, i.method);
			}
		}

		// Trigger messages reach every MonoBehaviour of the object, enabled or not (as in Unity).
		internal static void SendTriggerEnter(GameObject g, Collider other)
		{
			foreach (Component c in g.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && !mb.destroyed)
				{
					Send(mb, "OnTriggerEnter", other);
				}
			}
		}

		// Calls the message if the behaviour has it; as in Unity, an exception is logged and the next script goes on.
		static void Send(MonoBehaviour mb, string message, params object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), message, args.Length);
			if (m != null)
			{
				try
				{
					// A message method that returns an IEnumerator, such as a Start written as a
					// coroutine, only builds the enumerator here and its body never runs. Unity
					// runs such a Start as a coroutine.
					m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
				}
				catch (Exception e)
				{
					Log("exception: " + e);
				}
			}
		}

		// Public or private instance method, most-derived type first.
		static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			(Type, string, int) key = (type, name, parameters);
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
			{
				return found;
			}
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				found = t.GetMethods(flags).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
			}
			methods[key] = found;
			return found;
		}

		internal static void DestroyLater(Object o, float delay)
		{
			if ((object)o == null || o.destroyed)
			{
				return;
			}
			if (delay > 0f)
			{
				delayedDestroys.Add((o, Time.now + delay));
			}
			else
			{
				toDestroy.Add(o);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if ((object)o == null || o.destroyed)
			{
				return;
			}
			GameObject g = o as GameObject;
			Component c = o as Component;
			if ((object)g != null)
			{
				DestroyObject(g);
			}
			else if ((object)c != null)
			{
				// A Transform is left alone here without a word, while Unity refuses the same call
				// with a logged error. In both, only destroying its GameObject removes it.
				if (!(c is Transform))
				{
					DestroyComponent(c);
				}
			}
			else
			{
				o.destroyed = true;
			}
		}

		// OnDestroy on the awoken behaviours of the object and its descendants, then they are gone.
		static void DestroyObject(GameObject root)
		{
			if (root.dying)
			{
				return;
			}
			List<GameObject> tree = new List<GameObject>();
			Collect(root, tree);
			foreach (GameObject g in tree)
			{
				g.dying = true;
			}
			try
			{
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if ((object)mb != null && mb.awoken && !mb.destroyed)
						{
							Send(mb, "OnDestroy");
						}
					}
				}
			}
			finally
			{
				Transform parent = root.transform.parentTransform;
				if ((object)parent != null)
				{
					parent.children.Remove(root.transform);
					root.transform.parentTransform = null;
				}
				foreach (GameObject g in tree)
				{
					g.destroyed = true;
					foreach (Component c in g.components)
					{
						c.destroyed = true;
					}
				}
				objects.RemoveAll(g => g.destroyed);
			}
		}

		static void Collect(GameObject g, List<GameObject> tree)
		{
			tree.Add(g);
			foreach (Transform child in g.transform.children)
			{
				Collect(child.go, tree);
			}
		}

		static void DestroyComponent(Component c)
		{
			try
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && mb.awoken)
				{
					Send(mb, "OnDestroy");
				}
			}
			finally
			{
				c.destroyed = true;
				c.go.components.Remove(c);
			}
		}
	}
}
