// Stand-in for the Unity player loop: messages, time, invokes, coroutines, scene loads, cloning and the
// placeholders that play the part of the scenes' and prefabs' inspector references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		public static float frameStep = 1f / 30f;
		public const float fixedStep = 0.02f;

		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> comps = new List<Component>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly Dictionary<Type, Object> prefabs = new Dictionary<Type, Object>();
		static readonly Dictionary<Type, MethodInfo[]> messages = new Dictionary<Type, MethodInfo[]>();
		static readonly Dictionary<(Type, Type), bool> backRefs = new Dictionary<(Type, Type), bool>();
		static readonly Dictionary<FieldInfo, bool> stored = new Dictionary<FieldInfo, bool>();
		static readonly List<Pending> invokes = new List<Pending>();
		static readonly List<Pending> coroutines = new List<Pending>();
		internal static string pendingScene;
		static double time, fixedTime;
		static int frame;
		static bool dirty;

		class Pending { public MonoBehaviour target; public Action call; public IEnumerator routine; public double due; public int frame; }

		public static void Frame()
		{
			frame++;
			// Each frame adds a fixed frameStep, 1/30 s by default, to the clock, where Unity uses
			// the real time that passed.
			time += frameStep;
			// a scene's fields are all set before any of its Awakes, hidden objects' too
			foreach (MonoBehaviour m in Snap())
				if (m.fresh && !m.woke && !m.destroyed) Fill(m);
			foreach (MonoBehaviour m in Snap())
				if (!m.woke && !m.destroyed)
				{
					m.fresh = false;
					if (m.go.activeInHierarchy) DoWake(m);
				}
			foreach (MonoBehaviour m in Snap())
				if (Runs(m) && !m.started) { m.started = true; Call(m.start); }
			fixedTime += frameStep;
			for (; fixedTime >= fixedStep - 1e-6; fixedTime -= fixedStep) { Time.deltaTime = fixedStep; Step(true); }
			Time.deltaTime = frameStep;
			Step(false);
			foreach (Pending p in invokes.ToArray())
				if (p.due <= time + 1e-6 && invokes.Remove(p) && !p.target.destroyed) Call(p.call);
			// A coroutine moves one step each frame whatever it yields, so yielding WaitForSeconds
			// or another coroutine waits one frame, where Unity waits for the time or for that
			// coroutine to end.
			foreach (Pending p in coroutines.ToArray())
			{
				if (p.target.destroyed) coroutines.Remove(p);
				else if (p.frame < frame) { p.frame = frame; if (!Advance(p.routine)) coroutines.Remove(p); }
			}
			if (pendingScene != null) LoadScene();
		}

		public static void Run(float seconds)
		{
			for (int n = (int)Math.Ceiling(seconds / frameStep - 1e-4); n > 0; n--) Frame();
		}

		public static List<Component> Live() { Compact(); return new List<Component>(comps); }
		public static List<GameObject> Roots() { Compact(); return objects.FindAll(g => g.parent == null); }

		public static void Clear()
		{
			foreach (GameObject g in objects.ToArray()) Kill(g);
			foreach (Object p in prefabs.Values) Kill(p is Component c ? c.go : (GameObject)p);
			prefabs.Clear();
			invokes.Clear();
			coroutines.Clear();
			pendingScene = null;
			SceneManager.activeSceneName = null;
			fixedTime = 0;
			Compact();
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour m in Snap())
				if (!m.destroyed && m.pause != null)
					try { m.pause(paused); } catch (Exception e) { Report(e); }
		}

		internal static void Report(Exception e)
		{
			Console.Error.WriteLine(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
		}

		static void Call(Action a)
		{
			if (a == null) return;
			try { a(); } catch (Exception e) { Report(e); }
		}

		static bool Advance(IEnumerator routine)
		{
			try { return routine.MoveNext(); } catch (Exception e) { Report(e); return false; }
		}

		static MonoBehaviour[] Snap() { Compact(); return behaviours.ToArray(); }
		static bool Runs(MonoBehaviour m) { return !m.destroyed && m.woke && m.enabled && m.go.activeInHierarchy; }

		static void Step(bool isFixed)
		{
			foreach (MonoBehaviour m in Snap())
			{
				if (!Runs(m)) continue;
				if (!m.started)
				{
					m.started = true;
					Call(m.start);
					if (!Runs(m)) continue;
				}
				Call(isFixed ? m.fixedUpdate : m.update);
			}
		}

		static void LoadScene()
		{
			string name = pendingScene;
			pendingScene = null;
			Action build;
			if (!SceneManager.sceneTable.TryGetValue(name, out build))
			{
				Console.Error.WriteLine("Scene '" + name + "' couldn't be loaded: it is not in SceneManager.sceneTable");
				return;
			}
			foreach (GameObject g in Roots()) if (!g.kept) Destroy(g);
			SceneManager.activeSceneName = name;
			Call(build);
		}

		// Objects

		internal static void Register(GameObject g)
		{
			if (!g.prefab) objects.Add(g);
		}

		internal static void Attach(GameObject g, Component c)
		{
			c.go = g;
			if (c != g.rt) g.comps.Add(c); else g.comps.Insert(0, c);
			if (g.prefab) return;
			comps.Add(c);
			MonoBehaviour m = c as MonoBehaviour;
			if (m == null) return;
			behaviours.Add(m);
			MethodInfo[] ms;
			if (!messages.TryGetValue(m.GetType(), out ms))
			{
				Type[] none = Type.EmptyTypes, flag = { typeof(bool) };
				// Only these five messages are looked up and bound here; Unity sends more, such as
				// LateUpdate and OnDestroy.
				messages[m.GetType()] = ms = new[] { Find(m.GetType(), "Awake", none), Find(m.GetType(), "Start", none),
					Find(m.GetType(), "Update", none), Find(m.GetType(), "FixedUpdate", none), Find(m.GetType(), "OnApplicationPause", flag) };
			}
			m.awake = Bind(ms[0], m);
			m.start = Bind(ms[1], m);
			m.update = Bind(ms[2], m);
			m.fixedUpdate = Bind(ms[3], m);
			if (ms[4] != null) m.pause = (Action<bool>)ms[4].CreateDelegate(typeof(Action<bool>), m);
		}

		static MethodInfo Find(Type t, string name, Type[] args)
		{
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo mi = t.GetMethod(name, Declared, null, args, null);
				if (mi != null) return mi;
			}
			return null;
		}

		static Action Bind(MethodInfo mi, MonoBehaviour m)
		{
			return mi == null ? null : (Action)mi.CreateDelegate(typeof(Action), m);
		}

		internal static Component Add(GameObject g, Type type, bool fresh)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return g.rt;
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(g, c);
			if (c is MonoBehaviour m) m.fresh = fresh;
			return c;
		}

		/// <summary>
		/// Tags are matched as plain strings, so an undefined tag gives an empty array here, unlike
		/// Unity, which throws.
		/// </summary>
		internal static GameObject[] WithTag(string tag)
		{
			Compact();
			return objects.FindAll(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}

		/// <summary>
		/// Leaves localPosition as it is; Unity's SetParent by default keeps the world position and
		/// so changes the local one.
		/// </summary>
		internal static void SetParent(GameObject g, GameObject p)
		{
			if (g.parent == p) return;
			GameObject root = g;
			while (root.parent != null) root = root.parent;
			if (g.parent != null) g.parent.kids.Remove(g);
			g.parent = p;
			if (p != null) p.kids.Add(g); else g.kept = root.kept;
			Wake(g);
		}

		/// <summary>
		/// Marks the object destroyed at once; Unity destroys it only after the current frame's
		/// updates.
		/// </summary>
		internal static void Destroy(Object o)
		{
			if ((object)o == null || o.destroyed || o is Transform) return;
			if (o is GameObject g)
			{
				if (g.parent != null) g.parent.kids.Remove(g);
				Kill(g);
			}
			else if (o is Component c)
			{
				c.destroyed = dirty = true;
				c.go.comps.Remove(c);
			}
			else o.destroyed = true;
		}

		static void Kill(GameObject g)
		{
			g.destroyed = dirty = true;
			foreach (Component c in g.comps) c.destroyed = true;
			foreach (GameObject k in g.kids) Kill(k);
		}

		static void Compact()
		{
			if (!dirty) return;
			dirty = false;
			objects.RemoveAll(g => g.destroyed);
			comps.RemoveAll(c => c.destroyed);
			behaviours.RemoveAll(m => m.destroyed);
		}

		// Waking: Awake when first active in the hierarchy, after the placeholders are filled in

		internal static void Wake(GameObject g)
		{
			if (g.prefab || g.destroyed || !g.activeInHierarchy) return;
			foreach (Component c in g.comps.ToArray())
				if (c is MonoBehaviour m && !m.woke && !m.fresh && !m.destroyed && g.activeInHierarchy) DoWake(m);
			foreach (GameObject k in g.kids.ToArray()) Wake(k);
		}

		static void DoWake(MonoBehaviour m)
		{
			m.woke = true;
			Fill(m);
			Call(m.awake);
		}

		static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

		/// <summary>
		/// Unity leaves a public reference that the scene or prefab does not assign as null. Here
		/// each null public field of a UnityEngine.Object type, or a List of one, gets a made-up
		/// value chosen by its type and by the field's name.
		/// </summary>
		static void Fill(MonoBehaviour m)
		{
			if (IsEngine(m.GetType())) return;
			foreach (FieldInfo f in m.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (f.GetValue(m) != null) continue;
				Type t = f.FieldType;
				object v;
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(t.GetGenericArguments()[0]))
					v = Activator.CreateInstance(t);
				else if (!typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t == typeof(Object)) continue;
				else if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t))
				{
					Object asset = (Object)Activator.CreateInstance(t, true);
					asset.name = f.Name;
					v = asset;
				}
				else if (f.Name.EndsWith("Prefab")) v = Prefab(t, f.Name);
				else if (t == typeof(GameObject)) v = Child(m.go, f.Name);
				else if (IsEngine(t)) v = Add(Child(Under(m, f.Name), f.Name), t, false);
				else v = Link(m, f);
				f.SetValue(m, v);
			}
		}

		static Object Prefab(Type t, string name)
		{
			Object p;
			if (prefabs.TryGetValue(t, out p)) return p;
			GameObject g = new GameObject(name, true);
			prefabs[t] = p = t == typeof(GameObject) ? g : Add(g, t, false);
			if (p is MonoBehaviour m) Fill(m);
			return p;
		}

		// a button's text named after its GameObject field (dontShowButton, dontShowButtonText) lies under it
		static GameObject Under(MonoBehaviour m, string name)
		{
			foreach (FieldInfo f in m.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				if (name.EndsWith("Text") && name.StartsWith(f.Name) && f.GetValue(m) is GameObject g && g.name == f.Name) return g;
			return m.go;
		}

		static GameObject Child(GameObject owner, string name)
		{
			GameObject g = new GameObject(name, owner.prefab);
			g.cloned = owner.cloned;
			g.parent = owner;
			owner.kids.Add(g);
			return g;
		}

		// A game-type field: the nearest such component up the hierarchy, else one in the scene (then among
		// the kept objects), else a new child. In prefabs and clones a field whose type holds the owner's type
		// (a list panel holding its items), or that the game's code sets (a scene handing a pooled item its
		// popup), is left for the code to set: a prefab cannot refer to a scene's object.
		static Component Link(MonoBehaviour m, FieldInfo field)
		{
			Type t = field.FieldType;
			string name = field.Name;
			for (GameObject g = m.go; g != null; g = g.parent)
				foreach (Component c in g.comps)
					if (c != m && t.IsInstanceOfType(c)) return c;
			if (!m.go.prefab)
			{
				Component kept = null;
				foreach (MonoBehaviour c in Snap())
				{
					if (c == m || !t.IsInstanceOfType(c)) continue;
					GameObject root = c.go;
					while (root.parent != null) root = root.parent;
					if (!root.kept) return c;
					if (kept == null) kept = c;
				}
				if (kept != null) return kept;
			}
			if ((m.go.prefab || m.go.cloned) && (HoldsOwner(t, m.GetType()) || SetByCode(field))) return null;
			Component k = Add(Child(m.go, name), t, false);
			if (m.go.prefab) Fill((MonoBehaviour)k); else Wake(k.go);
			return k;
		}

		// whether a method of the field's assembly stores into it (an stfld with its token)
		static bool SetByCode(FieldInfo field)
		{
			bool r;
			if (stored.TryGetValue(field, out r)) return r;
			foreach (Type t in field.Module.GetTypes())
				foreach (MethodBase mb in t.GetMethods(Declared | BindingFlags.Static).Concat<MethodBase>(t.GetConstructors(Declared | BindingFlags.Static)))
				{
					byte[] il = mb.GetMethodBody()?.GetILAsByteArray();
					for (int i = 0; il != null && !r && i + 4 < il.Length; i++)
						r = il[i] == 0x7D && BitConverter.ToInt32(il, i + 1) == field.MetadataToken;
				}
			return stored[field] = r;
		}

		static bool HoldsOwner(Type t, Type owner)
		{
			bool r;
			if (backRefs.TryGetValue((t, owner), out r)) return r;
			for (Type b = t; b != null && b != typeof(MonoBehaviour) && !r; b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(Declared))
				{
					Type y = f.FieldType;
					foreach (Type e in y.IsArray ? new[] { y.GetElementType() } : y.IsGenericType ? y.GetGenericArguments() : new[] { y })
						if (typeof(MonoBehaviour).IsAssignableFrom(e) && !IsEngine(e) && e.IsAssignableFrom(owner)) r = true;
				}
			return backRefs[(t, owner)] = r;
		}

		// Instantiate: a deep copy of the hierarchy; fields copied, references inside it pointed at the copies

		internal static Object Clone(Object original)
		{
			GameObject src = original as GameObject ?? ((Component)original).go;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject dst = CloneObject(src, null, map);
			dst.name = src.name + "(Clone)";
			foreach (KeyValuePair<object, object> kv in map)
				if (kv.Key is Component c) CopyFields(c, (Component)kv.Value, map);
			Wake(dst);
			return (Object)map[original];
		}

		static GameObject CloneObject(GameObject s, GameObject parent, Dictionary<object, object> map)
		{
			GameObject d = new GameObject(s.name, false);
			d.active = s.active;
			d.tag = s.tag;
			d.cloned = true;
			if (parent != null) { d.parent = parent; parent.kids.Add(d); }
			map[s] = d;
			map[s.rt] = d.rt;
			foreach (Component c in s.comps) if (c != s.rt) map[c] = Add(d, c.GetType(), false);
			foreach (GameObject k in s.kids) CloneObject(k, d, map);
			return d;
		}

		/// <summary>
		/// Copies every declared field, including private ones and those Unity does not serialize,
		/// where Unity's Instantiate copies only serialized fields.
		/// </summary>
		static void CopyFields(Component s, Component d, Dictionary<object, object> map)
		{
			for (Type t = s.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					object v = f.GetValue(s), w;
					// Each UnityEvent starts empty in the copy; Unity's Instantiate keeps its
					// persistent listeners.
					if (v is Events.UnityEvent) v = new Events.UnityEvent();
					else if (v != null && map.TryGetValue(v, out w)) v = w;
					f.SetValue(d, v);
				}
			if (s is Behaviour b) ((Behaviour)d).enabled = b.enabled;
		}

		// Invoke and coroutines

		internal static void Invoke(MonoBehaviour m, string methodName, float delay)
		{
			MethodInfo mi = Find(m.GetType(), methodName, Type.EmptyTypes);
			if (mi == null) { Console.Error.WriteLine("Trying to Invoke method: " + m.GetType().Name + "." + methodName + " couldn't be called."); return; }
			invokes.Add(new Pending { target = m, call = Bind(mi, m), due = time + delay });
		}

		internal static void CancelInvoke(MonoBehaviour m) { invokes.RemoveAll(p => p.target == (object)m); }

		internal static void StartCoroutine(MonoBehaviour m, IEnumerator routine)
		{
			if (Advance(routine)) coroutines.Add(new Pending { target = m, routine = routine, frame = frame });
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static Dictionary<string, Action> sceneTable = new Dictionary<string, Action>();
		public static string activeSceneName;
		public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
	}
}
