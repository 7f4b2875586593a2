// Stand-in for the Unity engine: the frame loop (Host), the scene registry and the life-cycle calls found by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The entry the start and the tests call: step frames, reset the scene and quit.</summary>
	public static class Host
	{
		public const float FrameTime = 1f / 60f;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, double>> timedDestroys = new List<KeyValuePair<Object, double>>();
		static bool dirty;

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; set; }

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Frame();
		}

		/// <summary>Steps frames until this much unscaled time has passed.</summary>
		public static void RunSeconds(float seconds)
		{
			double end = Time.unscaled + seconds - 1e-6;
			while (Time.unscaled < end) Frame();
		}

		static void Frame()
		{
			// Every frame lasts exactly 1/60 s of unscaled time, whatever real time has passed,
			// unlike Unity, where deltaTime measures the actual frame.
			Time.Advance(FrameTime);
			Input.NextFrame();
			int n = behaviours.Count;
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (!b.live || b.started) continue;
				b.started = true;
				if (Call(b, b.cb.Start) is IEnumerator e && Object.Alive(b)) b.StartCoroutine(e);
			}
			while (Time.NextFixedStep())
			{
				for (int i = 0; i < n; i++)
				{
					MonoBehaviour b = behaviours[i];
					if (b.live && b.started && b.cb.FixedUpdate != null) Run(b.fixedUpdateFn ??= Bind(b, b.cb.FixedUpdate));
				}
				Time.EndFixedStep();
				Coroutines.Run(Coroutines.Phase.Fixed);
			}
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (b.live && b.started && b.cb.Update != null) Run(b.updateFn ??= Bind(b, b.cb.Update));
			}
			for (int i = 0; i < timedDestroys.Count; i++)
				if (timedDestroys[i].Value <= Time.timeExact)
				{
					DestroyAtEndOfFrame(timedDestroys[i].Key);
					timedDestroys.RemoveAt(i--);
				}
			Coroutines.RunInvokes();
			Coroutines.Run(Coroutines.Phase.Update);
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (b.live && b.started && b.cb.LateUpdate != null) Run(b.lateUpdateFn ??= Bind(b, b.cb.LateUpdate));
			}
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (b.live && b.started && b.cb.OnGUI != null) Run(b.onGuiFn ??= Bind(b, b.cb.OnGUI));
			}
			Coroutines.Run(Coroutines.Phase.EndOfFrame);
			FlushDestroys();
		}

		internal static void FlushDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] q = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in q) DestroyNow(o);
			}
			if (dirty)
			{
				dirty = false;
				objects.RemoveAll(g => g.destroyed);
				behaviours.RemoveAll(b => b.destroyed);
				Coroutines.Compact();
			}
		}

		/// <summary>Destroys every object at once (no callbacks) and clears time, input, coroutines and caches.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects)
			{
				foreach (Component c in g.components) c.destroyed = true;
				g.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			destroyQueue.Clear();
			timedDestroys.Clear();
			Coroutines.Clear();
			Time.Reset();
			Input.Reset();
			QuitRequested = false;
			Application.ReadSettings();
			PlayerPrefs.DropCache();
			Resources.ClearCache();
			// Each reset seeds Random with 0, so runs repeat the same numbers, unlike a Unity
			// player, which starts from a varying seed.
			Random.InitState(0);
		}

		/// <summary>Sends OnApplicationQuit to every script.</summary>
		public static void Quit()
		{
			// Only OnApplicationQuit is sent, so unlike quitting in Unity, no OnDisable or
			// OnDestroy follows and the objects stay in the scene.
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.awoken && Object.Alive(b)) Call(b, b.cb.OnApplicationQuit);
		}

		// ---- registry ----
		internal static void Register(GameObject g) { objects.Add(g); }
		internal static IEnumerable<GameObject> Objects()
		{
			for (int i = 0; i < objects.Count; i++) if (!objects[i].destroyed) yield return objects[i];
		}
		internal static IEnumerable<Object> FindAll(Type type, bool first)
		{
			bool goType = type == typeof(GameObject);
			foreach (GameObject g in Objects())
			{
				if (!g.activeInHierarchy) continue;
				if (goType) { yield return g; continue; }
				foreach (Component c in g.components)
					if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
			}
		}

		// ---- life cycle ----
		internal sealed class Callbacks
		{
			public MethodInfo Awake, OnEnable, OnDisable, Start, Update, FixedUpdate, LateUpdate, OnGUI, OnDestroy, OnApplicationQuit;
		}
		static readonly Dictionary<Type, Callbacks> callbacks = new Dictionary<Type, Callbacks>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && (found == null || m.GetParameters().Length == 0)) found = m;
				if (found != null) break;
			}
			methods[(type, name)] = found;
			return found;
		}

		static Callbacks CallbacksOf(Type t)
		{
			if (callbacks.TryGetValue(t, out Callbacks c)) return c;
			c = new Callbacks();
			foreach (FieldInfo f in typeof(Callbacks).GetFields()) f.SetValue(c, FindMethod(t, f.Name));
			foreach (FieldInfo f in new[] { typeof(Callbacks).GetField("Update"), typeof(Callbacks).GetField("FixedUpdate"), typeof(Callbacks).GetField("LateUpdate"), typeof(Callbacks).GetField("OnGUI") })
				if (f.GetValue(c) is MethodInfo m && (m.ReturnType != typeof(void) || m.GetParameters().Length > 0)) f.SetValue(c, null);
			callbacks[t] = c;
			return c;
		}

		static Action Bind(MonoBehaviour b, MethodInfo m) { return (Action)Delegate.CreateDelegate(typeof(Action), b, m); }

		static void Run(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static object Call(object target, MethodInfo m, object arg = null)
		{
			if (m == null) return null;
			try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		/// <summary>Calls a method by name (any visibility) on target; false if it has none.</summary>
		internal static bool CallByName(object target, string name, object arg = null)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			if (m == null) return false;
			Call(target, m, arg);
			return true;
		}

		internal static object InvokeMethod(object target, string name, object arg)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			if (m == null) { Debug.LogError("Method " + name + " not found on " + target.GetType().Name); return null; }
			return Call(target, m, arg);
		}

		internal static void AddBehaviour(MonoBehaviour b)
		{
			if (b.registered) return;
			b.registered = true;
			b.cb = CallbacksOf(b.GetType());
			behaviours.Add(b);
			Refresh(b);
		}

		/// <summary>Brings Awake/OnEnable/OnDisable up to date with the object's state.</summary>
		internal static void Refresh(MonoBehaviour b)
		{
			if (!b.registered || b.destroyed || b.dying) return;
			bool active = b.go.activeInHierarchy;
			if (active && !b.awoken)
			{
				b.awoken = true;
				Call(b, b.cb.Awake);
				if (b.destroyed) return;
				active = b.go.activeInHierarchy;
			}
			bool should = active && b.enabled;
			if (should == b.live) return;
			b.live = should;
			Call(b, should ? b.cb.OnEnable : b.cb.OnDisable);
		}

		internal static void Tree(GameObject g, List<GameObject> into)
		{
			into.Add(g);
			foreach (Transform t in g.transform.ChildList()) Tree(t.go, into);
		}

		internal static void RefreshHierarchy(GameObject g)
		{
			if (g.isAsset || g.building) return;
			var all = new List<GameObject>();
			Tree(g, all);
			foreach (GameObject o in all)
				foreach (Component c in o.components.ToArray())
					if (c is MonoBehaviour b)
					{
						Refresh(b);
						if (!o.activeInHierarchy) Coroutines.Stop(b, x => true);
					}
		}

		/// <summary>Registers a freshly built hierarchy (instantiated or loaded) and runs Awake/OnEnable.</summary>
		internal static void Activate(GameObject root)
		{
			var all = new List<GameObject>();
			Tree(root, all);
			foreach (GameObject o in all) { o.building = false; o.isAsset = false; objects.Add(o); }
			foreach (GameObject o in all)
				foreach (Component c in o.components.ToArray())
					if (c is MonoBehaviour b && !b.destroyed) AddBehaviour(b);
		}

		// ---- destroying ----
		internal static void DestroyLater(Object o, double time) { timedDestroys.Add(new KeyValuePair<Object, double>(o, time)); }
		internal static void DestroyAtEndOfFrame(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }

		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj) || obj.dying) return;
			if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
			obj.dying = true;
			dirty = true;
			if (obj is GameObject g)
			{
				var all = new List<GameObject>();
				Tree(g, all);
				foreach (GameObject o in all) o.dying = true;
				foreach (GameObject o in all)
					foreach (Component c in o.components.ToArray())
						if (c is MonoBehaviour b) { b.dying = true; if (b.live) { b.live = false; Call(b, b.cb.OnDisable); } }
				foreach (GameObject o in all)
					foreach (Component c in o.components.ToArray())
						if (c is MonoBehaviour b && b.awoken) Call(b, b.cb.OnDestroy);
				foreach (GameObject o in all)
				{
					foreach (Component c in o.components) c.destroyed = true;
					o.destroyed = true;
				}
				g.transform.DetachInternal();
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour b)
				{
					if (b.live) { b.live = false; Call(b, b.cb.OnDisable); }
					if (b.awoken) Call(b, b.cb.OnDestroy);
				}
				c.destroyed = true;
				c.go.components.Remove(c);
			}
			else obj.destroyed = true;
		}
	}
}
