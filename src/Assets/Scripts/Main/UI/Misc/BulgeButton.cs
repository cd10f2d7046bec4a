/*
 * Adds a pop effect to a UI button. A click grows the object to targetBulge over 0.1 seconds.
 * Update waits until that size is reached, then shrinks the object back to 1 and fires onButtonTap
 * when the shrink tween completes.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class BulgeButton : MonoBehaviour {
	public delegate void OnBulgeButtonTap();

	public OnBulgeButtonTap onButtonTap;
	public TweenHandler tweenHandler;

	private bool bEnlarge = false;

	public float targetBulge = 1.2f;

	void Awake() {
		tweenHandler = new TweenHandler(gameObject);

		Button _button = GetComponent<Button>();
		if(_button != null) {
			_button.onClick.AddListener(OnTap);
		}
	}

	void FixedUpdate () {
		tweenHandler.FixedUpdate();
	}

	void Update() {
		try {
			if(bEnlarge) {
				// The tap starts only once the tween has set the x scale to exactly targetBulge.
				if(transform.localScale.x == targetBulge) {
					bEnlarge = false;
					tweenHandler.SetTargetScale(1f, 1f, 1f, 0.1f);
					tweenHandler.onCompleteCallback = new TweenHandler.OnTweenHandlerComplete(Tap);
				}
			}
		} catch(Exception) {
			
		}
	}

	public void OnTap() {
		Bulge();
	}

	public void Bulge() {
		bEnlarge = true;
		tweenHandler.SetScale(gameObject.transform.localScale.x, gameObject.transform.localScale.y, gameObject.transform.localScale.z);
		tweenHandler.SetTargetScale(targetBulge, targetBulge, targetBulge, 0.1f);
	}

	private void Tap() {
		if(onButtonTap != null) {
			onButtonTap();
		}
	}

	/// <summary>
	/// This snaps the scale back to 1 and clears the completion callback, so a pending tap will not
	/// fire.
	/// </summary>
	public void Reset() {
		bEnlarge = false;

		if(tweenHandler != null) {
			tweenHandler.SetTargetScale(1f, 1f, 1f, 0f);
			tweenHandler.SetScale(1f, 1f, 1f);
			tweenHandler.onCompleteCallback = null;
		}
	}
}
