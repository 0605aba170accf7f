// Stand-in for the engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		static int nextId;
		internal readonly int id = ++nextId;
		internal bool destroyed;
		string objName = "";

		public virtual string name { get => objName; set => objName = value; }
		public int GetInstanceID() => id;

		static bool Alive(Object o) => (object)o != null && !o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == null && (object)b == null) return true;
			if ((object)a == null) return !Alive(b);
			if ((object)b == null) return !Alive(a);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => Alive(o);

		/// <summary>Deferred: the object goes at the end of the current phase of the frame.</summary>
		public static void Destroy(Object o)
		{
			if (Alive(o)) Engine.pendingDestroy.Add(o);
		}

		public static void DestroyImmediate(Object o)
		{
			if (!Alive(o)) return;
			if (o is GameObject g) g.DestroyNow();
			else if (o is Component c) c.DestroyNow();
			else o.destroyed = true;
		}

		/// <summary>Keeps the object's root when a scene loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			if (g == null) return;
			Transform t = g.transform;
			while (t.parent != null) t = t.parent;
			t.gameObject.persistent = true;
		}

		public static Object Instantiate(Object original) => Cloner.Clone(original, false, default, default);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, true, position, rotation);

		/// <summary>
		/// Uses the short type name, so a GameObject prints as "name (GameObject)", while Unity
		/// prints the full name, "name (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() => name + " (" + GetType().Name + ")";
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool selfActive = true, persistent;
		string objTag = "Untagged";
		/// <summary>
		/// Any int is kept in this stub; Unity takes only 0 to 31 and logs an error for other
		/// values.
		/// </summary>
		public int layer;
		public Transform transform { get; }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.go = this;
			comps.Add(transform);
			Engine.objects.Add(this);
		}

		/// <summary>
		/// Any string is taken as a tag in this stub, unlike Unity, which throws for a tag that is
		/// not defined in the project.
		/// </summary>
		public string tag { get => objTag; set => objTag = value; }
		public bool activeSelf => selfActive;
		public bool activeInHierarchy => !destroyed && selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			selfActive = value;
			Engine.RefreshTree(transform);
		}

		public T AddComponent<T>() where T : Component
		{
			Component c = AddSilently(typeof(T));
			if (c is MonoBehaviour mb) mb.Refresh();
			return (T)c;
		}

		internal Component AddSilently(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			Serialization.Fill(c, 0);
			comps.Add(c);
			Engine.Register(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in comps) if (c is T t && !c.destroyed) return t;
			return default;
		}
		public T GetComponentInChildren<T>()
		{
			List<T> all = new List<T>();
			Collect(transform, false, all, true);
			return all.Count > 0 ? all[0] : default;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> all = new List<T>();
			Collect(transform, includeInactive, all, false);
			return all.ToArray();
		}
		static void Collect<T>(Transform t, bool inactive, List<T> into, bool firstOnly)
		{
			if (!inactive && !t.gameObject.activeInHierarchy) return;
			foreach (Component c in t.gameObject.comps)
				if (c is T x && !c.destroyed) { into.Add(x); if (firstOnly) return; }
			foreach (Transform ch in t.children.ToArray())
			{
				Collect(ch, inactive, into, firstOnly);
				if (firstOnly && into.Count > 0) return;
			}
		}

		/// <summary>An active object by name; a path "a/b" goes through children.</summary>
		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			foreach (GameObject g in Engine.objects)
			{
				if (g.destroyed || !g.activeInHierarchy || g.name != path[path.Length - 1]) continue;
				Transform t = g.transform;
				bool ok = true;
				for (int i = path.Length - 2; i >= 0 && ok; i--) { t = t.parent; ok = t != null && t.name == path[i]; }
				if (ok) return g;
			}
			return null;
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			foreach (Component c in comps.ToArray())
				if (c is MonoBehaviour mb && !c.destroyed) any |= Messages.Call(mb, methodName, value, true);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		internal void DestroyNow()
		{
			if (destroyed) return;
			foreach (Transform ch in transform.children.ToArray()) ch.gameObject.DestroyNow();
			foreach (Component c in comps.ToArray()) c.DestroyNow();
			transform.DetachFromParent();
			destroyed = true;
			transform.destroyed = true;
			Engine.objects.Remove(this);
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		/// <summary>On this object or the nearest parent, active objects only.</summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T c) return c;
			return default;
		}

		internal virtual void DestroyNow()
		{
			// A Transform is skipped silently here; Unity refuses to destroy a Transform component
			// and logs an error.
			if (destroyed || this is Transform) return;
			if (this is MonoBehaviour mb) mb.Stop();
			destroyed = true;
			go.comps.Remove(this);
			Engine.Unregister(this);
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get => isEnabled;
			set { if (isEnabled == value) return; isEnabled = value; if (this is MonoBehaviour mb) mb.Refresh(); }
		}
		public bool isActiveAndEnabled => isEnabled && go != null && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, running, started;

		/// <summary>Awake on first activation, then OnEnable/OnDisable as the running state changes.</summary>
		internal void Refresh()
		{
			if (destroyed) return;
			if (!go.activeInHierarchy)
			{
				if (running) { running = false; Messages.Call(this, "OnDisable"); }
				Engine.StopCoroutines(this);
				return;
			}
			if (!awoken)
			{
				awoken = true;
				Messages.Call(this, "Awake");
				if (destroyed || !go.activeInHierarchy) return;
			}
			if (enabled && !running) { running = true; Messages.Call(this, "OnEnable"); }
			else if (!enabled && running) { running = false; Messages.Call(this, "OnDisable"); }
		}

		internal void Stop()
		{
			if (destroyed) return;
			if (running) { running = false; Messages.Call(this, "OnDisable"); }
			Engine.StopCoroutines(this);
			if (awoken) Messages.Call(this, "OnDestroy");
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartCoroutine(this, routine);
		}
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal object wait;
		internal int waitFrame;
		internal float waitUntil;
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>Finds and calls message methods (public or private) by reflection, as the engine does.</summary>
	static class Messages
	{
		static readonly Dictionary<(Type, string, bool), (MethodInfo, int)> cache = new Dictionary<(Type, string, bool), (MethodInfo, int)>();

		static (MethodInfo, int) Find(Type type, string name, bool withArg)
		{
			if (cache.TryGetValue((type, name, withArg), out (MethodInfo, int) found)) return found;
			MethodInfo best = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && best == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name) continue;
					int n = m.GetParameters().Length;
					if (withArg && n == 1) { best = m; break; }
					if (n == 0 && best == null) best = m;
				}
			found = (best, best == null ? 0 : best.GetParameters().Length);
			cache[(type, name, withArg)] = found;
			return found;
		}

		/// <summary>Calls the message if the component has it; an exception is logged, not thrown.</summary>
		internal static bool Call(MonoBehaviour b, string name, object arg = null, bool withArg = false)
		{
			(MethodInfo m, int n) = Find(b.GetType(), name, withArg || arg != null);
			if (m == null) return false;
			try
			{
				object r = m.Invoke(b, n == 1 ? new[] { arg } : null);
				if (r is IEnumerator e && b.go.activeInHierarchy) Engine.StartCoroutine(b, e);
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
			catch (ArgumentException ex) { Debug.LogException(ex); }
			return true;
		}
	}

	/// <summary>What the engine's serializer does to fields: null serializable classes, lists, arrays and strings get values.</summary>
	static class Serialization
	{
		internal static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object) && t.Namespace != "UnityEngine"; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly)
						yield return f;
		}

		internal static bool IsSerializableClass(Type t) =>
			t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
			&& !t.IsGenericType && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
			&& !typeof(Delegate).IsAssignableFrom(t);

		internal static void Fill(object o, int depth)
		{
			if (depth > 7) return;
			foreach (FieldInfo f in Fields(o.GetType()))
			{
				Type t = f.FieldType;
				object v = f.GetValue(o);
				if (v == null)
				{
					if (t == typeof(string)) v = "";
					else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
					else if (IsSerializableClass(t)) v = Activator.CreateInstance(t, true);
					else continue;
					f.SetValue(o, v);
				}
				if (IsSerializableClass(t)) Fill(v, depth + 1);
			}
		}
	}

	/// <summary>Instantiate: clones a hierarchy, copying serialized fields and remapping references inside it.</summary>
	static class Cloner
	{
		internal static Object Clone(Object original, bool place, Vector3 pos, Quaternion rot)
		{
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			// Only a GameObject or a Component can be cloned here: any other Object, such as a
			// PhysicMaterial, throws this error, while Unity's Instantiate copies it.
			if (srcRoot == null) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = Copy(srcRoot, null, map);
			root.selfActive = false;
			foreach (KeyValuePair<Object, Object> p in map)
				if (p.Key is Component sc && !(sc is Transform))
					CopyFields(sc, p.Value, map);
			Transform rt = root.transform;
			if (place) { rt.position = pos; rt.rotation = rot; }
			root.name = srcRoot.name + "(Clone)";
			root.SetActive(srcRoot.activeSelf);
			return original is GameObject ? root : map[original];
		}

		static GameObject Copy(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name);
			g.selfActive = src.selfActive;
			g.tag = src.tag;
			g.layer = src.layer;
			map[src] = g;
			map[src.transform] = g.transform;
			Transform t = g.transform;
			if (parent != null) { t.parent = null; t.AttachTo(parent); }
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			foreach (Component c in src.comps)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = g.AddSilently(c.GetType());
				map[c] = n;
				if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
			}
			foreach (Transform ch in src.transform.children) Copy(ch.gameObject, t, map);
			return g;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly) continue;
					bool engineData = t.Namespace == "UnityEngine" && !(f.Name == "go" || f.Name == "id" || f.Name == "destroyed" || f.Name == "awoken" || f.Name == "running" || f.Name == "started");
					if (!engineData && !(t.Namespace != "UnityEngine" && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized)) continue;
					f.SetValue(dst, Value(f.GetValue(src), map, 0));
				}
		}

		static object Value(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			Type t = v.GetType();
			if (v is Array a)
			{
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(Value(a.GetValue(i), map, depth), i);
				return na;
			}
			if (v is IList l && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object e in l) nl.Add(Value(e, map, depth));
				return nl;
			}
			if (Serialization.IsSerializableClass(t) && depth < 8)
			{
				object n = Activator.CreateInstance(t, true);
				foreach (FieldInfo f in Serialization.Fields(t)) f.SetValue(n, Value(f.GetValue(v), map, depth + 1));
				return n;
			}
			return v;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	/// <summary>
	/// These attributes drop their arguments, unlike Unity's, which keep them in public fields for
	/// the inspector (for example HeaderAttribute.header, RangeAttribute.min and max).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public readonly string menuItem;
		public ContextMenu(string itemName) { menuItem = itemName; }
	}
}
