// Stand-in of the Unity engine API (plain, written from the callers in src/): the engine loop.
// Not a Unity type: the host (and tests) drive the game through it. It keeps the scene's objects,
// sends the messages by reflection (Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnGUI,
// OnDisable, OnDestroy, trigger and collision callbacks), runs Invoke and coroutines, and destroys at
// the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Frame advances game time by one step. Pending Start calls run first, again inside each fixed
	/// step, and again before Update. The fixed steps repeat FixedUpdate, the physics step and
	/// WaitForFixedUpdate resumes until fixed time catches up. Then come Update, due Invoke calls,
	/// ready coroutines, LateUpdate, one OnGUI pass, end-of-frame coroutines and the timed destroy
	/// queue. Messages go through Call, which finds a method by name through a per-type cache and
	/// starts a coroutine when the method returns an IEnumerator. While sCloning is above zero,
	/// Awaken is held back until every field of the copy is set, so Awake sees the copied values.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_root;
		internal string m_methodName;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_waitFor;
		internal float m_resumeTime;
		internal int m_yieldFrame;
		internal bool m_done;
	}
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float m_seconds; public WaitForSeconds(float seconds) { m_seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public static class Engine
	{
		static List<GameObject> sObjects = new List<GameObject>();
		static List<MonoBehaviour> sStartPending = new List<MonoBehaviour>();
		static List<Coroutine> sCoroutines = new List<Coroutine>();
		static List<Invocation> sInvokes = new List<Invocation>();
		static List<KeyValuePair<float, Object>> sDestroyQueue = new List<KeyValuePair<float, Object>>();
		static readonly Dictionary<string, MethodInfo> sMethods = new Dictionary<string, MethodInfo>();
		static int sCloning;

		class Invocation { public MonoBehaviour owner; public string method; public float time; public float repeat; public Action action; }

		public const float kFrameTime = 1f / 60f;
		/// <summary>Called by Application.LoadLevel: the host rebuilds its scene.</summary>
		public static Action<string> LoadLevelHandler;
		/// <summary>Raised for every exception a message or coroutine throws (Unity logs and goes on).</summary>
		public static Action<Exception> ExceptionHandler = e => Debug.LogException(e);

		/// <summary>Unloads the whole scene (its objects are destroyed, as on loading a level) and resets
		/// time and input, as a fresh start of the player.</summary>
		public static void Reset()
		{
			foreach (GameObject g in sObjects.Where(x => x.transform != null && x.transform.parent == null).ToList()) DestroyNow(g);
			sObjects = new List<GameObject>(); sStartPending = new List<MonoBehaviour>(); sCoroutines = new List<Coroutine>();
			sInvokes = new List<Invocation>(); sDestroyQueue = new List<KeyValuePair<float, Object>>();
			Time.Reset(); Input.Reset(); Physics2D.Reset(); GUI.Reset(); Random.InitState(Environment.TickCount);
		}

		internal static void Register(GameObject g) { sObjects.Add(g); }
		internal static IEnumerable<GameObject> AllObjects() { return sObjects.Where(g => !g.m_destroyed); }

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				GameObject top = AllObjects().FirstOrDefault(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy);
				Transform t = top == null ? null : top.transform.Find(parts[1]);
				return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
			}
			return AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		internal static IEnumerable<Object> FindObjectsOfType(Type type)
		{
			if (typeof(GameObject).IsAssignableFrom(type)) return AllObjects().Where(g => g.activeInHierarchy).Cast<Object>().ToList();
			return AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_components).Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).Cast<Object>().ToList();
		}

		internal static IEnumerable<Component> InChildren(GameObject g, Type type, bool includeInactive)
		{
			if (!includeInactive && !g.activeInHierarchy) yield break;
			foreach (Component c in g.m_components)
				if (type.IsInstanceOfType(c)) yield return c;
			foreach (Transform child in g.transform.m_children.ToArray())
				foreach (Component c in InChildren(child.gameObject, type, includeInactive)) yield return c;
		}

		static IEnumerable<GameObject> Hierarchy(GameObject g)
		{
			yield return g;
			foreach (Transform child in g.transform.m_children.ToArray())
				foreach (GameObject d in Hierarchy(child.gameObject)) yield return d;
		}

		// ---- messages ----

		public static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (sMethods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
			sMethods[key] = m;
			return m;
		}

		/// <summary>Calls a message on a behaviour if it has one; returns whether it had.</summary>
		public static bool Call(Component c, string name, object arg = null)
		{
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null) return false;
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new[] { arg };
				object result = m.Invoke(c, args);
				if (result is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)result, name);
			}
			catch (TargetInvocationException e) { ExceptionHandler(e.InnerException); }
			return true;
		}

		internal static void SendMessage(GameObject g, string name, object arg, bool broadcast)
		{
			IEnumerable<GameObject> targets = broadcast ? Hierarchy(g).ToList() : new List<GameObject> { g };
			foreach (GameObject t in targets)
				if (t.activeInHierarchy)
					foreach (Component c in t.m_components.ToArray())
						if (c is MonoBehaviour && !c.m_destroyed) Call(c, name, arg);
		}

		static void Awaken(MonoBehaviour b)
		{
			if (b.m_awoken || b.m_destroyed) return;
			b.m_awoken = true;
			b.m_inAwake = true;
			Call(b, "Awake");
			b.m_inAwake = false;
			if (b.m_enabled && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
			if (!sStartPending.Contains(b)) sStartPending.Add(b);
		}

		internal static void ComponentAdded(Component c)
		{
			foreach (RequireComponent r in c.GetType().GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in r.m_Types)
					if (c.gameObject.GetComponent(t) == null) c.gameObject.AddComponent(t);
			if (c is MonoBehaviour && sCloning == 0 && c.gameObject.activeInHierarchy) Awaken((MonoBehaviour)c);
		}

		internal static void ActivationChanged(GameObject g, bool nowActive)
		{
			foreach (GameObject d in Hierarchy(g).ToList())
			{
				if (d != g && !d.m_activeSelf) continue;
				foreach (Component c in d.m_components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b == null) continue;
					if (nowActive)
					{
						if (!b.m_awoken) Awaken(b);
						else if (b.m_enabled) Call(b, "OnEnable");
					}
					else
					{
						if (b.m_enabled && b.m_awoken) Call(b, "OnDisable");
						StopCoroutines(b, x => true);
					}
				}
				if (!nowActive) Physics2D.ForgetContacts(d);
			}
		}

		internal static void EnabledChanged(Behaviour b, bool enabled)
		{
			if (!(b is MonoBehaviour) || !b.m_awoken || !b.gameObject.activeInHierarchy) return;
			Call(b, enabled ? "OnEnable" : "OnDisable");
			if (enabled && !sStartPending.Contains((MonoBehaviour)b) && !b.m_started) sStartPending.Add((MonoBehaviour)b);
		}

		// ---- instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
			var map = new Dictionary<Object, Object>();
			sCloning++;
			GameObject copy;
			try
			{
				copy = CloneObject(source, map);
				foreach (var pair in map.ToList())
					if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
			}
			finally { sCloning--; }
			copy.name = source.name + "(Clone)";
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			if (copy.activeInHierarchy)
				foreach (GameObject d in Hierarchy(copy).ToList())
					if (d.activeInHierarchy)
						foreach (Component c in d.m_components.ToArray())
							if (c is MonoBehaviour) Awaken((MonoBehaviour)c);
			return original is Component ? map[original] : copy;
		}

		static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, true);
			map[source] = copy;
			copy.m_activeSelf = source.m_activeSelf;
			copy.tag = source.tag; copy.layer = source.layer; copy.hideFlags = source.hideFlags;
			foreach (Component c in source.m_components)
			{
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.m_gameObject = copy;
				map[c] = cc;
				if (cc is Transform) copy.SetTransform((Transform)cc); else copy.m_components.Add(cc);
			}
			Transform t = copy.transform, st = source.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			foreach (Transform child in st.m_children)
			{
				GameObject cc = CloneObject(child.gameObject, map);
				cc.transform.SetParent(t, false);
			}
			return copy;
		}

		static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();
		static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] result;
			if (sFields.TryGetValue(type, out result)) return result;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					bool engineOwn = t.Assembly == typeof(Engine).Assembly;
					if (engineOwn || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
				}
			sFields[type] = result = list.ToArray();
			return result;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			if (from is Transform) return;
			foreach (FieldInfo f in SerializedFields(from.GetType()))
			{
				if (f.Name == "m_children" || f.Name == "m_gameObject" || f.Name == "m_awoken" || f.Name == "m_inAwake" || f.Name == "m_started") continue;
				f.SetValue(to, CopyValue(f.GetValue(from), map, f.DeclaringType.Assembly == typeof(Engine).Assembly));
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, bool engineOwn)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			Object o = v as Object;
			if (o != null) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
			Type t = v.GetType();
			if (t.IsArray)
			{
				Array a = (Array)v, b = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map, engineOwn), i);
				return b;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList a = (IList)v, b = (IList)Activator.CreateInstance(t);
				foreach (object x in a) b.Add(CopyValue(x, map, engineOwn));
				return b;
			}
			// A public or SerializeField field holding a class without Serializable keeps the
			// original's reference in the clone here, where Unity does not serialize that field
			// and the clone keeps its own initial value; a Serializable class is copied with all
			// its fields, private ones included, where Unity copies only those it serializes.
			if (t.IsValueType || engineOwn || !t.IsSerializable) return v;
			object copy = Activator.CreateInstance(t, true);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsNotSerialized) f.SetValue(copy, CopyValue(f.GetValue(v), map, false));
			return copy;
		}

		// ---- destroy ----

		internal static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			sDestroyQueue.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			GameObject g = obj as GameObject;
			if (g != null)
			{
				foreach (Transform child in g.transform.m_children.ToArray()) DestroyNow(child.gameObject);
				bool active = g.activeInHierarchy;
				foreach (Component c in g.m_components.ToArray()) DestroyComponent(c, active, false);
				foreach (Component c in g.m_components.ToArray()) c.m_destroyed = true;
				if (g.transform.parent != null) g.transform.parent.m_children.Remove(g.transform);
				g.m_destroyed = true;
				sObjects.Remove(g);
				return;
			}
			Component comp = obj as Component;
			if (comp != null) { DestroyComponent(comp, comp.gameObject.activeInHierarchy, true); comp.gameObject.m_components.Remove(comp); return; }
			obj.m_destroyed = true;
		}

		static void DestroyComponent(Component c, bool active, bool markGone)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && b.m_awoken)
			{
				if (active && b.m_enabled) Call(b, "OnDisable");
				Call(b, "OnDestroy");
			}
			if (b != null) { StopCoroutines(b, x => true); CancelInvoke(b, null); sStartPending.Remove(b); }
			Physics2D.Forget(c);
			if (markGone) c.m_destroyed = true;
		}

		// ---- invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			sInvokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time, repeat = repeat });
		}
		/// <summary>Runs an action after a delay of game time (animation events use it).</summary>
		public static void Schedule(float delay, Action action) { sInvokes.Add(new Invocation { time = Time.time + delay, repeat = -1f, action = action }); }
		internal static void CancelInvoke(MonoBehaviour owner, string method) { sInvokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method)); }
		internal static bool IsInvoking(MonoBehaviour owner, string method) { return sInvokes.Any(i => i.owner == owner && (method == null || i.method == method)); }

		static void RunInvokes()
		{
			foreach (Invocation i in sInvokes.Where(x => x.time <= Time.time).OrderBy(x => x.time).ToList())
			{
				if (!sInvokes.Contains(i)) continue;
				if (i.repeat > 0f) i.time += i.repeat; else sInvokes.Remove(i);
				if (i.action != null) { try { i.action(); } catch (Exception e) { ExceptionHandler(e); } continue; }
				if (i.owner == null) { sInvokes.Remove(i); continue; }
				if (i.owner.gameObject.activeInHierarchy) Call(i.owner, i.method);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var c = new Coroutine { m_owner = owner, m_root = routine, m_methodName = methodName };
			c.m_stack.Push(routine);
			sCoroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in sCoroutines.Where(x => x.m_owner == owner && which(x)).ToList()) { c.m_done = true; sCoroutines.Remove(c); }
		}

		static void Step(Coroutine c)
		{
			c.m_waitFor = null;
			while (!c.m_done)
			{
				IEnumerator top = c.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { ExceptionHandler(e); more = false; c.m_stack.Clear(); }
				if (!more)
				{
					if (c.m_stack.Count > 0) c.m_stack.Pop();
					if (c.m_stack.Count == 0) { c.m_done = true; sCoroutines.Remove(c); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { c.m_stack.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) c.m_resumeTime = Time.time + ((WaitForSeconds)y).m_seconds;
				c.m_waitFor = y;
				c.m_yieldFrame = Time.frameCount;
				return;
			}
		}

		static void ResumeCoroutines(Func<Coroutine, bool> ready)
		{
			foreach (Coroutine c in sCoroutines.ToList())
				if (!c.m_done && sCoroutines.Contains(c) && c.m_owner != null && ready(c)) Step(c);
		}

		static bool ReadyInUpdate(Coroutine c)
		{
			object w = c.m_waitFor;
			if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) return false;
			if (w is WaitForSeconds) return c.m_resumeTime <= Time.time + 1e-6f;
			if (w is Coroutine) return ((Coroutine)w).m_done;
			return c.m_yieldFrame < Time.frameCount;
		}

		// ---- the loop ----

		static IEnumerable<MonoBehaviour> LiveBehaviours()
		{
			foreach (GameObject g in sObjects.ToArray())
				if (!g.m_destroyed && g.activeInHierarchy)
					foreach (Component c in g.m_components.ToArray())
					{
						MonoBehaviour b = c as MonoBehaviour;
						if (b != null && b.m_enabled && !b.m_destroyed && b.m_awoken && g.activeInHierarchy) yield return b;
					}
		}

		static void RunStarts()
		{
			while (sStartPending.Count > 0)
			{
				var pending = sStartPending.ToList();
				sStartPending.Clear();
				foreach (MonoBehaviour b in pending)
				{
					if (b.m_started || b.m_destroyed) continue;
					if (!b.m_enabled || !b.gameObject.activeInHierarchy) continue;
					b.m_started = true;
					Call(b, "Start");
				}
			}
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour b in LiveBehaviours())
				if (b.m_enabled && !b.m_destroyed && b.gameObject.activeInHierarchy && b.m_started) Call(b, message);
		}

		/// <summary>Runs one frame of the given length of game time.</summary>
		public static void Frame(float dt = kFrameTime)
		{
			Time.BeginFrame(dt);
			Input.BeginFrame();
			RunStarts();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f && Time.timeScale > 0f)
			{
				Time.BeginFixed();
				RunStarts();
				Broadcast("FixedUpdate");
				Physics2D.Step(Time.fixedDeltaTime);
				ResumeCoroutines(c => c.m_waitFor is WaitForFixedUpdate);
				Time.EndFixed();
			}
			RunStarts();
			Broadcast("Update");
			RunInvokes();
			ResumeCoroutines(ReadyInUpdate);
			Broadcast("LateUpdate");
			GUI.BeginPass();
			// Unity calls OnGUI at least twice each frame, for a layout and a repaint event, plus
			// once for each input event; this stub calls it once per frame, so Button and
			// GUI.LastPassTexts see a single pass.
			Broadcast("OnGUI");
			GUI.EndPass();
			ResumeCoroutines(c => c.m_waitFor is WaitForEndOfFrame);
			foreach (var pair in sDestroyQueue.Where(p => p.Key <= Time.time + 1e-6f).ToList())
			{
				sDestroyQueue.Remove(pair);
				DestroyNow(pair.Value);
			}
		}

		/// <summary>Runs frames until the given seconds of game time have passed.</summary>
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / kFrameTime));
			for (int i = 0; i < frames; i++) Frame();
		}

		internal static void SendPhysicsMessage(Component c, string name, object arg)
		{
			if (!c.gameObject.activeInHierarchy) return;
			// Unity also delivers collision and trigger messages to disabled MonoBehaviours, so
			// that they can enable themselves in response; this stub skips disabled ones.
			foreach (Component b in c.gameObject.m_components.ToArray())
				if (b is MonoBehaviour && ((MonoBehaviour)b).m_enabled && !b.m_destroyed) Call(b, name, arg);
		}
	}
}
