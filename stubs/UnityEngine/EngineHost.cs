// Stand-in for the engine's player loop (EngineHost is the host's handle on it), Time, Input and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The host's (example/ and tests) handle on the engine stand-in.</summary>
	public static class EngineHost
	{
		public static void RegisterScene(string name, Action build) { Engine.scenes[name] = build; }
		public static void LoadScene(string name) { Engine.LoadSceneNow(name); }
		/// <summary>A GameObject registered as content becomes an asset: it leaves the scene (no messages, physics or Find) and its clones start active if its own activeSelf is true.</summary>
		public static void RegisterResource(string path, Object asset) { Engine.MakeAsset(asset); Engine.resources[path] = asset; }
		public static void RegisterDownload(string url, AssetBundle bundle) { Engine.downloads[url] = bundle; }

		public static void Step() { Engine.Step(); }
		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / Time.unscaledDeltaTime);
			for (int i = 0; i < frames && !QuitRequested; i++) Engine.Step();
		}
		public static bool QuitRequested { get; internal set; }

		public static void PressKey(KeyCode key) { Input.pending.Add(key); }
		public static void SetAcceleration(Vector3 a) { Input.acceleration = a; }

		public static IEnumerable<GameObject> AllObjects => Engine.objects.Where(g => !g.destroyed).ToList();

		public static string PrefsFile { get; set; }
		public static void LoadPrefs() { PlayerPrefs.Load(); }

		/// <summary>Calls the [ContextMenu(menuName)] method of the component.</summary>
		public static void ContextMenu(Component c, string menuName)
		{
			for (Type t = c.GetType(); t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					foreach (UnityEngine.ContextMenu a in m.GetCustomAttributes<UnityEngine.ContextMenu>())
						if (a.menuItem == menuName)
						{
							try { m.Invoke(c, null); }
							catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
							return;
						}
			throw new ArgumentException("No [ContextMenu(\"" + menuName + "\")] on " + c.GetType().Name);
		}

		public static void Reset() { Engine.Reset(); }
	}

	/// <summary>Engine state and the frame loop.</summary>
	static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Rigidbody> bodies = new List<Rigidbody>();
		internal static List<Collider> colliders = new List<Collider>();
		internal static List<Object> pendingDestroy = new List<Object>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<AsyncOperation> operations = new List<AsyncOperation>();
		internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static Dictionary<string, AssetBundle> downloads = new Dictionary<string, AssetBundle>();
		static float fixedAccumulator;

		internal static void Register(Component c)
		{
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			else if (c is Rigidbody r) bodies.Add(r);
			else if (c is Collider col) colliders.Add(col);
		}

		internal static void Unregister(Component c)
		{
			if (c is MonoBehaviour mb) behaviours.Remove(mb);
			else if (c is Rigidbody r) bodies.Remove(r);
			else if (c is Collider col) colliders.Remove(col);
		}

		internal static void MakeAsset(Object o)
		{
			if (!(o is GameObject g) || !objects.Contains(g)) return;
			g.transform.DetachFromParent();
			Unlist(g.transform);
		}

		static void Unlist(Transform t)
		{
			objects.Remove(t.gameObject);
			foreach (Component c in t.gameObject.comps) Unregister(c);
			foreach (Transform ch in t.children) Unlist(ch);
		}

		internal static void RefreshTree(Transform root)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			Gather(root, list);
			foreach (MonoBehaviour mb in list) mb.Refresh();
		}

		static void Gather(Transform t, List<MonoBehaviour> into)
		{
			foreach (Component c in t.gameObject.comps) if (c is MonoBehaviour mb) into.Add(mb);
			foreach (Transform ch in t.children) Gather(ch, into);
		}

		internal static void Reset()
		{
			foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.comps) c.destroyed = true; }
			objects.Clear(); behaviours.Clear(); bodies.Clear(); colliders.Clear(); pendingDestroy.Clear();
			coroutines.Clear(); operations.Clear(); scenes.Clear(); resources.Clear(); downloads.Clear();
			fixedAccumulator = 0;
			Time.Reset();
			Input.pending.Clear(); Input.down.Clear(); Input.acceleration = Vector3.zero;
			PlayerPrefs.DeleteAll();
			EngineHost.PrefsFile = null;
			EngineHost.QuitRequested = false;
			Physics.Reset();
			QualitySettings.level = 0;
		}

		internal static void LoadSceneNow(string name)
		{
			if (!scenes.TryGetValue(name, out Action build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			foreach (GameObject g in objects.ToArray()) if (g.transform.parent == null && !g.persistent) g.DestroyNow();
			pendingDestroy.Clear();
			Time.levelStart = Time.time;
			// Unlike Unity, where SceneManager.LoadScene finishes in the next frame, this stub
			// runs the scene's build at once, right after the root objects not marked persistent
			// are destroyed.
			build();
		}

		internal static void ProcessDestroys()
		{
			while (pendingDestroy.Count > 0)
			{
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list) Object.DestroyImmediate(o);
			}
		}

		static void Broadcast(string message, bool needStarted = true)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.running && !mb.destroyed && (mb.started || !needStarted)) Messages.Call(mb, message);
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.running && !mb.started && !mb.destroyed) { mb.started = true; Messages.Call(mb, "Start"); }
		}

		internal static void Step()
		{
			Time.frameCount++;
			Time.unscaledTime += Time.unscaledDeltaTime;
			Time.scaledTime += Time.unscaledDeltaTime * Time.timeScale;
			Input.down = Input.pending;
			Input.pending = new HashSet<KeyCode>();
			foreach (AsyncOperation op in operations.ToArray()) op.Tick();
			ProcessDestroys();
			RunStarts();
			fixedAccumulator += Time.unscaledDeltaTime * Time.timeScale;
			while (fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.fixedTime += Time.fixedDeltaTime;
				Time.inFixed = true;
				Broadcast("FixedUpdate");
				ProcessDestroys();
				Physics.Step(Time.fixedDeltaTime);
				ProcessDestroys();
				ResumeCoroutines(c => c.wait is WaitForFixedUpdate);
				ProcessDestroys();
				Time.inFixed = false;
			}
			RunStarts();
			Broadcast("Update");
			ProcessDestroys();
			ResumeCoroutines(c => c.wait switch
			{
				null => Time.frameCount > c.waitFrame,
				WaitForSeconds _ => Time.time >= c.waitUntil - 1e-4f,
				WaitForFixedUpdate _ => false,
				WaitForEndOfFrame _ => false,
				_ => Time.frameCount > c.waitFrame
			});
			ProcessDestroys();
			Broadcast("LateUpdate");
			ProcessDestroys();
			ResumeCoroutines(c => c.wait is WaitForEndOfFrame);
			ProcessDestroys();
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines) if (c.owner == (object)owner) c.done = true;
			coroutines.RemoveAll(c => c.done);
		}

		static void Advance(Coroutine c)
		{
			try
			{
				if (!c.routine.MoveNext()) { c.done = true; return; }
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
				c.done = true;
				return;
			}
			object w = c.routine.Current;
			c.waitFrame = Time.frameCount;
			if (w is WaitForSeconds s) c.waitUntil = Time.time + s.seconds;
			c.wait = w;
		}

		static void ResumeCoroutines(Func<Coroutine, bool> ready)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
				if (ready(c)) Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
		}
	}

	public static class Time
	{
		internal static float scaledTime, fixedTime, levelStart;
		public static float unscaledTime { get; internal set; }
		internal static bool inFixed;
		public static float timeScale { get; set; } = 1f;
		public static float deltaTime => inFixed ? fixedDeltaTime : unscaledDeltaTime * timeScale;
		/// <summary>
		/// Fixed at 0.02 seconds in this stub, unlike Unity, which measures the real time of each
		/// frame, so each Step moves time on by 0.02 times timeScale and Run turns seconds into
		/// seconds / 0.02 frames.
		/// </summary>
		public static float unscaledDeltaTime => 0.02f;
		/// <summary>
		/// Read-only here, unlike Unity, where fixedDeltaTime can be set; with both steps at 0.02
		/// and timeScale 1, each Step runs one FixedUpdate.
		/// </summary>
		public static float fixedDeltaTime => 0.02f;
		public static float time => inFixed ? fixedTime : scaledTime;
		public static float timeSinceLevelLoad => time - levelStart;
		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			scaledTime = fixedTime = unscaledTime = levelStart = 0;
			inFixed = false;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	/// <summary>
	/// Only two keys exist in this stub, with Unity's codes, while Unity's KeyCode covers the whole
	/// keyboard, mouse and joystick set.
	/// </summary>
	public enum KeyCode { Escape = 27, K = 107 }

	public static class Input
	{
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>(), pending = new HashSet<KeyCode>();
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static Vector3 acceleration { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		/// <summary>
		/// The context object is dropped in this stub; Unity uses it to point at that object in the
		/// editor.
		/// </summary>
		public static void Log(object message, Object context) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception ex)
		{
			// Unlike Unity, which logs the whole exception with its stack trace, this keeps only
			// the type, the message and at most the first four stack frames, joined on one line.
			string[] frames = (ex.StackTrace ?? "").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).Take(4).ToArray();
			Console.Error.WriteLine(ex.GetType().Name + ": " + ex.Message + (frames.Length > 0 ? " (" + string.Join(" < ", frames) + ")" : ""));
		}
	}
}
