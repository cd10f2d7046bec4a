// Stand-in for UnityEngine assets, audio, animation, canvas, GUI and sign-in: values are kept, nothing is
// drawn or played, and no one signs in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public class Sprite : Object { }
	public class AudioClip : Object { }
	public class Texture : Object { public FilterMode filterMode; }
	public class Material : Object { public Texture mainTexture = new Texture(); }
	public class Font : Object { public Material material = new Material(); }
	public enum FilterMode { Point }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		/// <summary>
		/// isPlaying is always false here, even right after Play(), while Unity reports true as
		/// long as a clip is playing.
		/// </summary>
		public bool isPlaying { get { return false; } }
		public void Play() { }
		public void Stop() { }
		public void Pause() { }
		public void UnPause() { }
		public void PlayOneShot(AudioClip clip) { }
	}

	public class Animator : Behaviour
	{
		public string state;
		public void Play(string stateName) { state = stateName; }
	}

	public class Camera : Behaviour { }
	public class Canvas : Behaviour { public Camera worldCamera; }
	public class CanvasGroup : Component { public float alpha = 1f; }

	public enum TextAnchor { UpperLeft }
	public class GUIStyleState { public Color textColor; }
	public class GUIStyle { public TextAnchor alignment; public int fontSize; public GUIStyleState normal = new GUIStyleState(); }
	public static class GUI { public static void Label(Rect position, string text, GUIStyle style) { } }

	public sealed class ExecuteInEditMode : Attribute { }

	public static class Social
	{
		public static readonly ILocalUser localUser = new LocalUser();

		class LocalUser : ILocalUser
		{
			public void Authenticate(Action<bool> callback) { callback(false); }
			public string id { get { return ""; } }
			public string userName { get { return ""; } }
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		string id { get; }
		string userName { get; }
	}
}
