/*
 * Drifts a cloud toward a destination, then snaps it back to its start and sets off again,
 * looping.
 */
using UnityEngine;

public class CloudScript : MonoBehaviour {

	public float duration = 0;
	public float startX = 0;
	public float startY = 0;

	public float destX = 0;
	public float destY = 0;

	private TweenHandler tweenHandler;

	private void Awake() {
		tweenHandler = new TweenHandler (gameObject);
	}

	private void Start() {
		Travel ();
	}

	private void Travel() {
		// Duration scales with the share of the path still ahead: x 100, destX 400 and duration 20
		// give 0.75 × 20 = 15 s. The factor never drops below 0.1.
		tweenHandler.moveDuration = Mathf.Max(0.1f, 1-(tweenHandler.GetPos().x / destX)) * duration;
		tweenHandler.SetTargetPos (destX, destY);
		tweenHandler.onCompleteCallback = Reset;
	}

	private void Reset() {
		tweenHandler.SetPosX (startX);
		tweenHandler.SetPosY (startY);
		Travel ();
	}

	private void FixedUpdate() {
		tweenHandler.FixedUpdate ();
	}
}
