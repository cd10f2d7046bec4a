/*
 * Offers a rewarded-video coffee booster through a button that a poll every 15 seconds shows or
 * hides. Update drives Check. OnTap builds a confirm popup whose callback is OnConfirm, which
 * plays the ad. OnAdComplete then adds booster time, refreshes the room and queues a notification.
 * The static cooldown is shared by every instance, and bHasReward links an ad result to a
 * confirmed tap.
 */
using UnityEngine;

public class BoosterButtonScript : MonoBehaviour {
	public const int CHECK_TIMEOUT = 15;
	public const int BOOSTER_COOLDOWN = 60;
	public const int BOOSTER_EFFECT_DURATION = 3600;

	public GameObject boosterButtonContainer;
	public RoomScript roomScript;

	/// <summary>
	/// Seconds left before checks resume; it is static, so all instances share it. Update counts it
	/// down each frame and ResetCooldown sets it to BOOSTER_COOLDOWN.
	/// </summary>
	private static float cooldown = 0;
	private TweenHandler tweenHandler;

	private MainThread mainThread;
	private VideoAdHandler videoAdHandler;

	private float counter = 0;
	/// <summary>
	/// Only OnConfirm sets this; OnAdComplete grants the booster only while it is true, and OnTap
	/// and OnAdFailed clear it.
	/// </summary>
	private bool bHasReward = false;

	private void Awake() {
		tweenHandler = new TweenHandler (gameObject);
	}

	private void Start() {
		mainThread = MainThread.GetInstance ();
		videoAdHandler = mainThread.GetVideoAdHandler ();

		boosterButtonContainer.gameObject.SetActive (false);
	}

	private void FixedUpdate() {
		tweenHandler.FixedUpdate ();
	}

	private void Update() {
		// Any exception raised while polling is caught and ignored.
		try {
			// In tutorial mode neither the counter nor the cooldown advances.
			if (mainThread.IsTutorialMode ()) {
				return;
			}

			counter += Time.deltaTime;
			if (cooldown > 0) {
				cooldown -= Time.deltaTime;
			}

			// A check runs once 15 seconds have built up, but only if the cooldown has run out;
			// the counter restarts either way.
			if (counter >= CHECK_TIMEOUT) {
				counter = 0;
				if (cooldown <= 0) {
					Check ();
				}
			}
		} catch (System.Exception) {
		}
	}

	private void Check() {
		// BUTTON VISIBLE
		if (videoAdHandler.IsLoadedRewardedVideo ()==false) {
			boosterButtonContainer.SetActive (false);
			return;
		}

		// While more than 3600 - 900 = 2700 seconds of boost remain, the button is left as it is.
		// With 3000 seconds left nothing changes; with 2000 left it can appear.
		if (mainThread.GetBoostedTimeLeftInSeconds () > (BOOSTER_EFFECT_DURATION - (60 * 15))) {
			return;
		}

		// ANIMATE IF NOT VISIBLE
		if (boosterButtonContainer.activeSelf == false) {
			// The pop-in from zero scale runs only when the button was hidden, so later checks do
			// not restart the animation.
			tweenHandler.SetScale (0, 0, 0); 
			tweenHandler.SetTargetScale (1, 1, 1, 0.25f);
			boosterButtonContainer.SetActive (true);
		}
	}

	public void OnTap() {
		AssetManager.PlayClickSFX ();

		// GENERATE MESSAGE
		AssetManager assetManager = AssetManager.GetInstance();
		// The multiplier becomes a rounded percentage, so 1.5 turns into 150 before formatting.
		double val = System.Math.Round(mainThread.GetBoostMultiplier() * 100);
		string boostValue = "x" + MainThread.formatShortCurrency (val) + "%";
		bHasReward = false;

		// BUILD POPUP
		BasicConfirmPopupScript script = BasicConfirmPopupScript.GetInstance();
		script.popupIcon.sprite = assetManager.iconBooster;
		script.popupTitle.text = "COFFEE BOOSTER!";
		script.popupPortrait.sprite = assetManager.coffeeBoosterPhoto;
		script.popupSubtitle.text = "USE A COFFEE BOOSTER?";
		script.confirmButtonText.text = "WATCH\nVIDEO";
		script.declineButtonText.text = "DECLINE";
		script.popupDesc.text = "You can use a Coffee Booster to boost all your production by <color=#00FF00>" + boostValue + "</color> for <color=#00FF00>+60 minutes.</color>";
		script.cancelButton.SetActive (false);
		script.transform.SetParent (roomScript.gameObject.transform);
		script.gameObject.SetActive (true);
		script.Show (new BasicConfirmPopupScript.BasicConfirmPopupCallback (OnConfirm));
	}

	public void OnConfirm() {
		if (BGMManager.GetInstance () != null) {
			BGMManager.GetInstance ().Pause ();
		}

		bHasReward = true;
		// If the ad is gone by the time the player confirms, the button is hidden and the cooldown
		// starts, with no reward.
		if (videoAdHandler.IsLoadedRewardedVideo () == true) {
			videoAdHandler.ShowRewardedVideo (OnAdComplete, OnAdFailed);
		} else {
			// RESET COUNTER
			ResetCooldown ();
		}
	}

	private void OnAdFailed() {
		if (BGMManager.GetInstance () != null) {
			BGMManager.GetInstance ().Unpause ();
		}

		bHasReward = false;
		mainThread.GetVideoAdHandler ().Clear ();
	}

	private void OnAdComplete() {
		if (BGMManager.GetInstance () != null) {
			BGMManager.GetInstance ().Unpause ();
		}

		// An ad that finishes without a confirmed tap grants nothing.
		if (bHasReward == false) {
			return;
		}

		bHasReward = false;
		mainThread.GetVideoAdHandler ().Clear ();

		// RESET COUNTER
		ResetCooldown ();

		double val = System.Math.Round(mainThread.GetBoostMultiplier() * 100);
		string boostValue = "x" + MainThread.formatShortCurrency (val) + "%";
		AssetManager assetManager = AssetManager.GetInstance();

		// Adds 3600 seconds, matching the +60 minutes shown in the popup and the notification.
		mainThread.AddBooster (BOOSTER_EFFECT_DURATION);

		// RESET DISPLAY IF NECESSARY
		roomScript.Refresh ();

		// QUEUE REWARD
		mainThread.AddNotification (new NotificationData (2,"USED COFFEE BOOSTER!",assetManager.iconBooster, assetManager.coffeeBoosterPhoto, "ALL SURVIVORS ARE BOOSTED!!", "Your food and material production is boosted by <color=#00FF00>" + boostValue + "</color> for an extra <color=#00FF00>+60 minutes!</color>"));
	}

	private void ResetCooldown() {
		cooldown = BOOSTER_COOLDOWN;
		boosterButtonContainer.SetActive (false);
	}
}
