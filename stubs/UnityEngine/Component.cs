// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour, Transform and RectTransform.
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.rt; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool woke, started, fresh;
		internal System.Action awake, start, update, fixedUpdate;
		internal System.Action<bool> pause;

		public Coroutine StartCoroutine(IEnumerator routine) { Engine.StartCoroutine(this, routine); return new Coroutine(); }
		public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
		public void CancelInvoke() { Engine.CancelInvoke(this); }
	}

	public sealed class Coroutine { }

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return go.parent == null ? null : go.parent.rt; } set { SetParent(value); } }
		public void SetParent(Transform parent) { Engine.SetParent(go, parent == null ? null : parent.go); }
		public int childCount { get { return go.kids.Count; } }
		public Transform GetChild(int index) { return go.kids[index].rt; }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100f, 100f), offsetMin, offsetMax;
		/// <summary>
		/// The rect always starts at 0, 0 here; Unity offsets it by the pivot, so a centred 100 by
		/// 100 rect starts at -50, -50.
		/// </summary>
		public Rect rect { get { return new Rect(0f, 0f, sizeDelta.x, sizeDelta.y); } }
	}
}
