/*
 * Slides a menu panel in from 50 units below its authored position while fading it in, and
 * reverses that on hide before deactivating it.
 */
using UnityEngine;

public class MenuPanel : MonoBehaviour {
	public GameObject container;

	private TweenHandler tweenHandler;
	private Vector3 targetPosition;

	public void Awake() {
		Init ();
	}

	/// <summary>
	/// Show also calls this, since Unity skips Awake on an inactive object. The first call captures
	/// the container's original local position.
	/// </summary>
	private void Init() {
		if (tweenHandler != null) {
			return;
		}

		targetPosition = container.transform.localPosition;
		tweenHandler = new TweenHandler (container);
	}

	private void FixedUpdate() {
		if (tweenHandler != null) {
			tweenHandler.FixedUpdate ();
		}
	}

	public void Show() {
		Init ();
		MainThread.GetInstance ().GetCurrentRoom ().Refresh ();
		tweenHandler.SetPos (targetPosition.x, targetPosition.y);
		tweenHandler.SetAlpha (0);
		tweenHandler.DisplacePos (0, -50);
		tweenHandler.DisplaceTargetPos (0, 50);
		tweenHandler.SetTargetAlpha (1, 0.25f);

		this.gameObject.SetActive (true);
		AssetManager.PlayClickSFX ();
	}

	public void Hide() {
		AssetManager.PlayClickSFX ();
		tweenHandler.SetTargetAlpha (0, 0.25f);
		tweenHandler.DisplaceTargetPos (0, -50);
		tweenHandler.onCompleteCallback = HideUI;
	}

	public void HideUI() {
		tweenHandler.SetAlpha (0);
		this.gameObject.SetActive (false);
	}
}
