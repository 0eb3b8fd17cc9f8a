// Stand-in for the game engine itself (no such class in the real API): the frame loop, the lifecycle messages,
// coroutines, invokes, deferred destroys and scene loading. The start (Player) and the tests drive it.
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
		/// <summary>Game time of one frame (Time.deltaTime at timeScale 1).</summary>
		public const float FrameTime = 0.02f;
		const double Eps = 1e-4;

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, double>> s_destroys = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static readonly List<string> s_sceneOrder = new List<string>();
		static string s_pendingLevel;
		static bool s_anyLevelLoaded;

		internal static double time;
		internal static double unscaledTime;
		internal static float timeScale = 1f;
		internal static int frameCount;

		/// <summary>Set by Application.Quit: the host stops its loop and exits with code 0.</summary>
		public static bool QuitRequested { get; set; }
		/// <summary>Exceptions thrown by game code inside messages, coroutines and invokes (also logged to stderr).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// <summary>Where Debug.Log and LogWarning write (null: Console.Out).</summary>
		public static TextWriter Log { get; set; }
		/// <summary>Where Debug.LogError and LogException write (null: Console.Error).</summary>
		public static TextWriter ErrorLog { get; set; }

		// ---------------------------------------------------------------- host API

		/// <summary>Registers the builder of a scene name (Application.LoadLevel runs it).</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!s_scenes.ContainsKey(name)) s_sceneOrder.Add(name);
			s_scenes[name] = build;
		}

		/// <summary>Loads a scene now: destroys the objects not kept by DontDestroyOnLoad, runs the builder, sends OnLevelWasLoaded.</summary>
		public static void LoadLevel(string name)
		{
			Action build;
			if (name == null || !s_scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in SceneObjects())
				if (go.transform.parentRef == null && !go.keepOnLoad) DestroyNow(go);
			int index = s_sceneOrder.IndexOf(name);
			Application.loadedLevelNameValue = name;
			Application.loadedLevelValue = index;
			try { build(); }
			catch (Exception e) { Report(e); }
			if (s_anyLevelLoaded)
			{
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
					if (!mb.destroyed && mb.gameObject.activeInHierarchy) CallMessage(mb, "OnLevelWasLoaded", index);
			}
			s_anyLevelLoaded = true;
			// As the engine does at the end of the loading frame: what an Awake destroyed is gone before any Start.
			RunDestroys();
		}
		internal static void RequestLoad(string name) { s_pendingLevel = name; }

		/// <summary>One frame: Start, FixedUpdate, Update, coroutines and invokes, LateUpdate, end-of-frame coroutines,
		/// deferred destroys, a requested scene load; then the one-frame input is cleared.</summary>
		public static void Step()
		{
			frameCount++;
			// Each frame adds a fixed 0.02 s times timeScale to game time, unlike Unity, where the
			// length of a frame follows the real time that has passed.
			time += FrameTime * timeScale;
			unscaledTime += FrameTime;

			RunStarts();
			// FixedUpdate is sent exactly once per frame here, unlike Unity, which sends it zero
			// or more times per frame depending on the time that has passed.
			Broadcast("FixedUpdate");
			RunStarts();
			Broadcast("Update");
			RunCoroutines(Coroutine.Wait.Frame);
			RunInvokes();
			Broadcast("LateUpdate");
			RunCoroutines(Coroutine.Wait.EndOfFrame);
			RunDestroys();
			if (s_pendingLevel != null)
			{
				string level = s_pendingLevel;
				s_pendingLevel = null;
				LoadLevel(level);
			}
			Input.EndFrame();
		}
		/// <summary>Runs frames until the given game time has passed (at least one frame).</summary>
		public static void Run(float seconds)
		{
			double end = time + seconds;
			do { Step(); } while (time + Eps < end && !QuitRequested);
		}
		/// <summary>Runs the given number of frames.</summary>
		public static void Steps(int frames)
		{
			for (int i = 0; i < frames && !QuitRequested; i++) Step();
		}

		/// <summary>The scene's root objects (active or not), in creation order.</summary>
		public static GameObject[] Roots() { return SceneObjects().Where(go => go.transform.parentRef == null).ToArray(); }

		/// <summary>Destroys every object (kept ones too) and clears time, input, queues and the resource cache: a fresh start for tests.
		/// The scene registrations stay.</summary>
		public static void Reset()
		{
			foreach (GameObject go in SceneObjects())
				if (go.transform.parentRef == null) DestroyNow(go);
			s_objects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroys.Clear();
			s_pendingLevel = null;
			s_anyLevelLoaded = false;
			time = unscaledTime = 0;
			timeScale = 1f;
			frameCount = 0;
			QuitRequested = false;
			Exceptions.Clear();
			Application.loadedLevelNameValue = "";
			Application.loadedLevelValue = -1;
			Input.Clear();
			Resources.ClearCache();
			PlayerPrefs.Reload();
		}

		// ---------------------------------------------------------------- objects

		internal static GameObject[] SceneObjects()
		{
			s_objects.RemoveAll(go => go.destroyed);
			return s_objects.ToArray();
		}
		internal static IEnumerable<Transform> Subtree(Transform t)
		{
			yield return t;
			foreach (Transform c in t.children.ToArray())
				foreach (Transform d in Subtree(c)) yield return d;
		}
		internal static IEnumerable<Object> FindAll(Type type)
		{
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) { yield return go; continue; }
				foreach (Component c in go.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		// Puts an object tree into the scene (new GameObject, Instantiate) and wakes it if active.
		internal static void Adopt(GameObject root)
		{
			foreach (Transform t in Subtree(root.transform))
			{
				GameObject go = t.gameObject;
				if (go.inScene) continue;
				go.inScene = true;
				s_objects.Add(go);
				foreach (Component c in go.components)
					if (c is MonoBehaviour) s_behaviours.Add((MonoBehaviour)c);
			}
			if (root.activeInHierarchy) Activate(root);
		}

		internal static void ComponentAdded(Component c)
		{
			GameObject go = c.gameObject;
			if (!go.inScene) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			s_behaviours.Add(mb);
			if (go.activeInHierarchy) Wake(mb);
		}

		internal static void ActivationChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now && !wasActive) Activate(go);
			else if (!now && wasActive) Deactivate(go, true);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken && !mb.destroyed)
			{
				mb.awoken = true;
				CallMessage(mb, "Awake");
			}
			if (mb.enabledFlag && !mb.enabledState && !mb.destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.enabledState = true;
				CallMessage(mb, "OnEnable");
			}
		}

		static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
			{
				if (!go.activeInHierarchy) return;
				if (c is MonoBehaviour) Wake((MonoBehaviour)c);
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelfFlag) Activate(child.gameObject);
		}

		static void Deactivate(GameObject go, bool root)
		{
			if (!root && !go.activeSelfFlag) return;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				StopCoroutines(mb, x => true);
				if (mb.enabledState)
				{
					mb.enabledState = false;
					CallMessage(mb, "OnDisable");
				}
			}
			foreach (Transform child in go.transform.children.ToArray()) Deactivate(child.gameObject, false);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.awoken || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			if (mb.enabledFlag && !mb.enabledState)
			{
				mb.enabledState = true;
				CallMessage(mb, "OnEnable");
			}
			else if (!mb.enabledFlag && mb.enabledState)
			{
				mb.enabledState = false;
				CallMessage(mb, "OnDisable");
			}
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_destroys.Add(new KeyValuePair<Object, double>(obj, time + Math.Max(0f, t)));
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, double> e in s_destroys.ToArray())
			{
				if (e.Value > time + Eps) continue;
				s_destroys.Remove(e);
				DestroyNow(e.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.activeInHierarchy) Deactivate(go, true);
				foreach (Transform t in Subtree(go.transform).ToArray())
				{
					foreach (Component c in t.gameObject.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null)
						{
							StopCoroutines(mb, x => true);
							CancelInvoke(mb, null);
							if (mb.awoken && !mb.destroyed) CallMessage(mb, "OnDestroy");
						}
						c.destroyed = true;
					}
					t.gameObject.destroyed = true;
				}
				if (go.transform.parentRef != null) go.transform.parentRef.children.Remove(go.transform);
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + comp.name + "'.");
					return;
				}
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null)
				{
					StopCoroutines(mb, x => true);
					CancelInvoke(mb, null);
					if (mb.enabledState)
					{
						mb.enabledState = false;
						CallMessage(mb, "OnDisable");
					}
					if (mb.awoken) CallMessage(mb, "OnDestroy");
				}
				comp.destroyed = true;
				comp.gameObject.components.Remove(comp);
				return;
			}
			obj.destroyed = true;
		}

		// ---------------------------------------------------------------- messages

		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> s_methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

		// Methods of that name (0 or 1 parameter) declared by the most derived class that has any; private ones too.
		internal static MethodInfo[] FindMethods(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo[] found;
			if (s_methods.TryGetValue(key, out found)) return found;
			found = new MethodInfo[0];
			for (Type k = type; k != null && k.Assembly != typeof(Engine).Assembly; k = k.BaseType)
			{
				MethodInfo[] ms = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1).ToArray();
				if (ms.Length > 0) { found = ms; break; }
			}
			s_methods[key] = found;
			return found;
		}

		static MethodInfo Pick(MethodInfo[] ms, bool hasArg)
		{
			if (ms.Length == 0) return null;
			foreach (MethodInfo m in ms)
				if ((m.GetParameters().Length == 1) == hasArg) return m;
			return ms[0];
		}

		static object Invoke(Object target, MethodInfo m, object arg, bool hasArg)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = new object[ps.Length];
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				args[0] = hasArg && (arg == null ? !pt.IsValueType : pt.IsInstanceOfType(arg)) ? arg
					: (pt.IsValueType ? Activator.CreateInstance(pt) : null);
			}
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
			catch (Exception e) { Report(e); }
			return null;
		}

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		// A lifecycle message to one object. Start returning IEnumerator runs as a coroutine.
		internal static object CallMessage(Object target, string name) { return CallMessage(target, name, null, false); }
		internal static object CallMessage(Object target, string name, object arg) { return CallMessage(target, name, arg, true); }
		static object CallMessage(Object target, string name, object arg, bool hasArg)
		{
			MethodInfo m = Pick(FindMethods(target.GetType(), name), hasArg);
			if (m == null) return null;
			object r = Invoke(target, m, arg, hasArg);
			MonoBehaviour mb = target as MonoBehaviour;
			if (mb != null && r is IEnumerator && m.ReturnType == typeof(IEnumerator)) StartCoroutine(mb, (IEnumerator)r, null);
			return r;
		}

		// Calls a method by name on a behaviour (StartCoroutine(string), Invoke); returns its result.
		internal static object CallByName(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = Pick(FindMethods(mb.GetType(), name), arg != null);
			if (m == null)
			{
				Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
				return null;
			}
			return Invoke(mb, m, arg, arg != null);
		}

		// SendMessage: every behaviour of an active object with a method of that name (enabled or not).
		internal static bool Message(GameObject go, string name, object arg)
		{
			if (go == null || !go.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = Pick(FindMethods(c.GetType(), name), arg != null);
				if (m == null) continue;
				any = true;
				Invoke(c, m, arg, arg != null);
			}
			return any;
		}

		static void RunStarts()
		{
			bool again = true;
			while (again)
			{
				again = false;
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
				{
					if (mb.started || !mb.enabledState || mb.destroyed) continue;
					mb.started = true;
					again = true;
					CallMessage(mb, "Start");
				}
			}
		}

		static void Broadcast(string message)
		{
			s_behaviours.RemoveAll(b => b.destroyed);
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!mb.started || !mb.enabledState || mb.destroyed) continue;
				MethodInfo m = Pick(FindMethods(mb.GetType(), message), false);
				if (m != null && m.GetParameters().Length == 0) Invoke(mb, m, null, false);
			}
		}

		// ---------------------------------------------------------------- coroutines and invokes

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!mb.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(mb, routine, methodName);
			s_coroutines.Add(c);
			c.Advance();
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
				if (c.owner == mb && !c.done && which(c)) c.done = true;
		}

		static void RunCoroutines(Coroutine.Wait phase)
		{
			s_coroutines.RemoveAll(c => c.done);
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				if (c.Ready(phase)) c.Advance();
			}
		}

		internal static bool TimeReached(double due) { return time + Eps >= due; }

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
			public float repeat;
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat)
		{
			s_invokes.Add(new InvokeEntry { owner = mb, method = method, due = time + Math.Max(0f, delay), repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			s_invokes.RemoveAll(e => e.owner == (object)mb && (method == null || e.method == method));
		}
		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(e)) continue;
				if (e.owner.destroyed) { s_invokes.Remove(e); continue; }
				if (!TimeReached(e.due)) continue;
				if (e.repeat > 0f) e.due += e.repeat;
				else s_invokes.Remove(e);
				CallByName(e.owner, e.method, null);
			}
		}
	}
}
