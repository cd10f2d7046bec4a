/*
 * A pooled information popup with a close button and an optional "don't show again" button.
 * InitPool must run before GetInstance, which hands out a popup with the don't-show button hidden
 * and its label reset. SetData fills the contents and decides whether that button is shown, and
 * Show stores the callbacks and scales the popup in. Either button scales the popup out, and
 * HideUI then puts it back in the pool. The notification type given to SetData is passed back to
 * the don't-show callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class BasicPopupScript : MonoBehaviour {
	public const int DEFAULT_PORTRAIT_WIDTH = 200;
	public const int DEFAULT_PORTRAIT_HEIGHT = 200;
	/// <summary>
	/// This many popups are made ahead of time by InitPool, and GetInstance makes another one on
	/// demand.
	/// </summary>
	public const int POOL_SIZE = 1; 

	public delegate void BasicPopupCallback();
	/// <summary>
	/// This receives the notification type of the popup that was dismissed, so the caller knows
	/// which kind to stop showing.
	/// </summary>
	public delegate void DontShowCallback(int notificationType);

	public Image popupIcon;
	public Image popupPortrait;
	public Text popupTitle;
	public Text popupSubtitle;
	public Text popupDesc;
	public GameObject dontShowButton;
	public Text dontShowButtonText;

	protected TweenHandler tweenHandler;

	private BasicPopupCallback onCloseCallback;
	private DontShowCallback onDontShowCallback;

	/// <summary>
	/// Set by SetData; popups filled only through their public fields keep whatever value they had
	/// before.
	/// </summary>
	private int notificationType = 0;

	/// <summary>
	/// These static lists are shared by every popup: pool holds the hidden free ones and actives
	/// holds the ones in use. GetInstance needs InitPool to have created them.
	/// </summary>
	public static ArrayList pool;
	public static ArrayList actives;

	private void OnCreate() {
		DontDestroyOnLoad(gameObject);

		Init();
	}

	protected void Init() {
		if(tweenHandler == null) {
			tweenHandler = new TweenHandler(gameObject);
		}
	}

	private void FixedUpdate() {
		if(tweenHandler != null) {
			tweenHandler.FixedUpdate();
		}
	}

	public void SetData(int notificationType, string title, Sprite titleIcon, Sprite portrait, string subTitle, string desc) {
		this.notificationType = notificationType;
		popupIcon.sprite = titleIcon;
		popupTitle.text = title;
		popupPortrait.sprite = portrait;
		// The portrait goes back to a 200 by 200 size each time, undoing any resize from an
		// earlier use of this pooled popup.
		popupPortrait.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(DEFAULT_PORTRAIT_WIDTH, DEFAULT_PORTRAIT_HEIGHT);
		popupSubtitle.text = subTitle;
		popupDesc.text = desc;

		// Types listed here hide the don't-show button, and every other type shows it through the
		// default branch.
		switch(notificationType) {
			default:
				dontShowButton.SetActive(true);
				break;
			case NotificationData.TYPE_ERROR:
			case NotificationData.TYPE_DEFAULT:
			case NotificationData.TYPE_REWARD:
			case NotificationData.TYPE_NEW_STUFF_UNLOCKED:
			case NotificationData.TYPE_NEW_TECH_UNLOCKED:
			case NotificationData.TYPE_NEW_TROPHY_UNLOCKED:
			case NotificationData.TYPE_HELP:
				dontShowButton.SetActive(false);
				break;
		}
	}

	/// <summary>
	/// Both callbacks are optional and replace any callbacks left from an earlier use of this
	/// pooled popup.
	/// </summary>
	public void Show(BasicPopupCallback onCloseCallback = null, DontShowCallback onDontShowCallback = null) {
		Init();

		this.onCloseCallback = onCloseCallback;
		this.onDontShowCallback = onDontShowCallback;

		RectTransform _rectTransform = gameObject.GetComponent<RectTransform>();
		// Zero offsets make the rect match its anchors in whatever parent the caller has set.
		_rectTransform.offsetMax = new Vector2(0f, 0f);
		_rectTransform.offsetMin = new Vector2(0f, 0f);

		tweenHandler.transition = 4;
		tweenHandler.SetScale(0f, 0f, 0f);
		// The popup grows from zero to full scale over 0.25 seconds.
		tweenHandler.SetTargetScale(1f, 1f, 1f, 0.25f);

		gameObject.SetActive(true);
	}

	public void OnClose() {
		AssetManager.PlayClickSFX();

		if(onCloseCallback != null) {
			onCloseCallback.Invoke();
		}

		tweenHandler.transition = 2;
		tweenHandler.SetTargetScale(0f, 0f, 0f, 0.25f);
		tweenHandler.onCompleteCallback = new TweenHandler.OnTweenHandlerComplete(HideUI);
	}

	/// <summary>
	/// The popup's notificationType is passed on, so the listener can tell which kind of notice to
	/// stop showing.
	/// </summary>
	public void OnDontShow() {
		AssetManager.PlayClickAltSFX();

		if(onDontShowCallback != null) {
			onDontShowCallback.Invoke(notificationType);
		}

		tweenHandler.transition = 2;
		tweenHandler.SetTargetScale(0f, 0f, 0f, 0.25f);
		tweenHandler.onCompleteCallback = new TweenHandler.OnTweenHandlerComplete(HideUI);
	}


	/// <summary>
	/// This takes pool[0], making one first if the pool is empty. It hides the don't-show button
	/// and resets its label, so a popup filled without SetData shows only the close button.
	/// </summary>
	public static BasicPopupScript GetInstance() {
		if(pool.Count < 1) {
			pool.Add(MakeInstance());
		}

		BasicPopupScript _scrpt = (BasicPopupScript)pool[0];
		_scrpt.dontShowButton.SetActive(false);
		_scrpt.dontShowButtonText.text = "Don't show\nagain";
		pool.Remove(_scrpt);
		actives.Add(_scrpt);

		return _scrpt;
	}

	/// <summary>
	/// The new copy starts hidden and sits under AssetManager, the same place HideUI puts it back.
	/// </summary>
	public static BasicPopupScript MakeInstance() {
		AssetManager _assetManager = AssetManager.GetInstance();

		GameObject _go = MonoBehaviour.Instantiate(_assetManager.basicPopupPrefab.gameObject);
		BasicPopupScript _script = _go.GetComponent<BasicPopupScript>();
		_script.OnCreate();
		_script.gameObject.SetActive(false);
		_script.gameObject.transform.SetParent(_assetManager.transform);
		return _script;
	}

	/// <summary>
	/// The lists are created once. A short pool is topped up by adding a full POOL_SIZE more
	/// popups.
	/// </summary>
	public static void InitPool() {
		if(pool == null) {
			pool = new ArrayList();
			actives = new ArrayList();
		}

		if(pool.Count < POOL_SIZE) {
			for(int i = 0; i < POOL_SIZE; i++) {
				pool.Add(MakeInstance());
			}
		}
	}

	/// <summary>
	/// The Contains checks keep repeated calls from adding the popup to the pool twice.
	/// </summary>
	public virtual void HideUI() {
		gameObject.SetActive(false);
		gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);

		if(actives.Contains(this)) {
			actives.Remove(this);
		}

		if(!pool.Contains(this)) {
			pool.Add(this);
		}
	}

	/// <summary>
	/// Each entry is removed before HideUI runs, and entries whose object has been destroyed are
	/// skipped.
	/// </summary>
	public static void Cleanup() {
		if(actives == null) {
			return;
		}

		while(actives.Count > 0) {
			BasicPopupScript _script = (BasicPopupScript)actives[0];
			actives.RemoveAt(0);

			if(_script == null || _script.gameObject == null) {
				continue;
			}

			_script.HideUI();
		}
	}

	/// <summary>
	/// Only pooled popups are destroyed; popups still in actives are not touched.
	/// </summary>
	public static void DestroyPool() {
		if(pool == null) {
			return;
		}

		while(pool.Count > 0) {
			BasicPopupScript _script = (BasicPopupScript)pool[0];
			pool.RemoveAt(0);

			Destroy(_script.gameObject);
		}
	}
}
