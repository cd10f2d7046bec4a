// Stand-in for UnityEngine.Object and GameObject: names, the hierarchy, destruction (== null), cloning.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public string name
		{
			get { return this is Component c ? c.gameObject.name : _name; }
			set { if (this is Component c) c.gameObject.name = value; else _name = value; }
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object obj) { Engine.Destroy(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? ((Component)target).gameObject;
			g.kept = true;
		}
		public static Object Instantiate(Object original) { return Engine.Clone(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original); }
	}

	public sealed class GameObject : Object
	{
		internal GameObject parent;
		internal readonly List<GameObject> kids = new List<GameObject>();
		internal readonly List<Component> comps = new List<Component>();
		/// <summary>
		/// Every object here gets a RectTransform, while a new GameObject in Unity gets a plain
		/// Transform.
		/// </summary>
		internal readonly RectTransform rt = new RectTransform();
		internal bool active = true, kept, prefab, cloned;
		public string tag = "Untagged";

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool prefab)
		{
			this.name = name;
			this.prefab = prefab;
			Engine.Register(this);
			Engine.Attach(this, rt);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return rt; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (parent == null || parent.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			if (value) Engine.Wake(this);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in comps) if (c is T t) return t;
			return default(T);
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return Engine.Add(this, componentType, true); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.WithTag(tag); }
	}
}
