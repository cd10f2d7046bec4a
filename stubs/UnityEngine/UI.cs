// Stand-in for UnityEngine.UI and UnityEngine.Events: the UI components keep their values; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
		/// <summary>
		/// Does nothing here, while Unity resizes the RectTransform to the image's native pixel
		/// size.
		/// </summary>
		public void SetNativeSize() { }
	}

	public class Text : Graphic
	{
		public string text = "";
		Font _font;
		public Font font { get { return _font ?? (_font = new Font()); } set { _font = value; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class ScrollRect : Behaviour
	{
		public Vector2 normalizedPosition;
	}

	public class InputField : Behaviour
	{
		public string text = "";
	}

	public class Button : Behaviour
	{
		public UnityEvent onClick = new UnityEvent();
	}
}
