/*
 * A pooled confirm dialog with confirm, decline and cancel buttons. InitPool must run first
 * because it creates the shared static lists, and GetInstance then moves a popup from the free
 * pool to the active list. The caller fills in the texts, and Show stores the callbacks and scales
 * the popup in. Any button runs its callback first and then scales the popup out. When that tween
 * finishes, HideUI hides the popup and puts it back in the pool.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class BasicConfirmPopupScript : MonoBehaviour {
	/// <summary>
	/// This many popups are made ahead of time by InitPool, and GetInstance makes another one when
	/// the pool is empty.
	/// </summary>
	public const int POOL_SIZE = 1; 

	private TweenHandler tweenHandler;

	public delegate void BasicConfirmPopupCallback();
	public Image popupIcon;
	public Image popupPortrait;
	public Text popupTitle;
	public Text popupSubtitle;
	public Text popupDesc;
	public Text confirmButtonText;
	public Text declineButtonText;
	public Text cancelButtonText;
	public GameObject cancelButton;

	private BasicConfirmPopupCallback onConfirmCallback;
	private BasicConfirmPopupCallback onDeclineCallback;
	private BasicConfirmPopupCallback onCancelCallback;

	/// <summary>
	/// These static lists are shared by every popup: pool holds the hidden free ones and actives
	/// holds the ones handed out. GetInstance needs both lists to exist already.
	/// </summary>
	public static ArrayList pool;
	public static ArrayList actives;

	/// <summary>
	/// MakeInstance calls this once, so each pooled popup lives on across scene loads.
	/// </summary>
	private void OnCreate() {
		DontDestroyOnLoad(gameObject);

		Init();
	}

	/// <summary>
	/// Calling this again does nothing, which lets Show call it every time.
	/// </summary>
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

	public void Show(BasicConfirmPopupCallback onConfirmCallback, BasicConfirmPopupCallback onDeclineCallback = null, BasicConfirmPopupCallback onCancelCallback = null) {
		Init();

		this.onConfirmCallback = onConfirmCallback;
		this.onDeclineCallback = onDeclineCallback;
		this.onCancelCallback = onCancelCallback;

		RectTransform _rectTransform = gameObject.GetComponent<RectTransform>();
		// Zero offsets make the rect match its anchors exactly, whatever parent the caller has
		// given it.
		_rectTransform.offsetMax = new Vector2(0f, 0f);
		_rectTransform.offsetMin = new Vector2(0f, 0f);

		tweenHandler.transition = 4;
		// The popup starts at zero scale and grows to full size over 0.25 seconds.
		tweenHandler.SetScale(0f, 0f, 0f);
		tweenHandler.SetTargetScale(1f, 1f, 1f, 0.25f);

		gameObject.SetActive(true);
	}

	public void OnConfirm() {
		AssetManager.PlayClickSFX();

		// Show must be given a confirm callback that is not null, because it is invoked here
		// directly. It runs before the closing tween starts.
		onConfirmCallback.Invoke();

		tweenHandler.transition = 2;
		tweenHandler.SetTargetScale(0f, 0f, 0f, 0.25f);
		// HideUI only runs after the scale-out finishes, so the popup goes back to the pool only
		// once it is fully shrunk.
		tweenHandler.onCompleteCallback = new TweenHandler.OnTweenHandlerComplete(HideUI);
	}

	public void OnDecline() {
		AssetManager.PlayClickSFX();

		if(onDeclineCallback != null) {
			onDeclineCallback.Invoke();
		}

		tweenHandler.transition = 2;
		tweenHandler.SetTargetScale(0f, 0f, 0f, 0.25f);
		tweenHandler.onCompleteCallback = new TweenHandler.OnTweenHandlerComplete(HideUI);
	}

	public void OnCancel() {
		AssetManager.PlayClickAltSFX();

		if(onCancelCallback != null) {
			onCancelCallback.Invoke();
		}

		tweenHandler.transition = 2;
		tweenHandler.SetTargetScale(0f, 0f, 0f, 0.25f);
		tweenHandler.onCompleteCallback = new TweenHandler.OnTweenHandlerComplete(HideUI);
	}

	/// <summary>
	/// This takes pool[0], making one first if the pool is empty. It turns the cancel button back
	/// on, because callers such as TrophyPanel hide it, so every fetch starts with all three
	/// buttons showing.
	/// </summary>
	public static BasicConfirmPopupScript GetInstance() {
		if(pool.Count < 1) {
			pool.Add(MakeInstance());
		}

		BasicConfirmPopupScript _scrpt = (BasicConfirmPopupScript)pool[0];
		_scrpt.cancelButton.SetActive(true);
		pool.Remove(_scrpt);
		actives.Add(_scrpt);

		return _scrpt;
	}

	/// <summary>
	/// A new copy of the prefab held by AssetManager starts hidden and sits under AssetManager, the
	/// same place HideUI puts popups back.
	/// </summary>
	public static BasicConfirmPopupScript MakeInstance() {
		AssetManager _assetManager = AssetManager.GetInstance();

		GameObject _go = MonoBehaviour.Instantiate(_assetManager.basicConfirmPopupPrefab.gameObject);
		BasicConfirmPopupScript _script = _go.GetComponent<BasicConfirmPopupScript>();
		_script.OnCreate();
		_script.gameObject.SetActive(false);
		_script.gameObject.transform.SetParent(_assetManager.transform);
		return _script;
	}

	/// <summary>
	/// Each list is created only on the first call. After that, a pool holding fewer than POOL_SIZE
	/// popups gets a full POOL_SIZE more; with a size of 1 and an empty pool, that adds one.
	/// </summary>
	public static void InitPool() {
		if(pool == null) {
			pool = new ArrayList();
			actives = new ArrayList();
		}

		if(pool.Count < BasicConfirmPopupScript.POOL_SIZE) {
			for(int i = 0; i < POOL_SIZE; i++) {
				pool.Add(MakeInstance());
			}
		}
	}

	/// <summary>
	/// The Contains checks make a repeated call harmless: the popup never ends up in the pool
	/// twice.
	/// </summary>
	public void HideUI() {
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
	/// Each entry is removed before HideUI runs, so HideUI's own removal finds nothing to do.
	/// Entries whose object has already been destroyed are dropped without being pooled.
	/// </summary>
	public static void Cleanup() {
		if(actives == null) {
			return;
		}

		while(actives.Count > 0) {
			BasicConfirmPopupScript _script = (BasicConfirmPopupScript)actives[0];
			actives.RemoveAt(0);

			if(_script == null || _script.gameObject == null) {
				continue;
			}

			_script.HideUI();
		}
	}

	/// <summary>
	/// Only idle popups in the pool are destroyed; popups still in actives are left alone.
	/// </summary>
	public static void DestroyPool() {
		if(pool == null) {
			return;
		}

		while(pool.Count > 0) {
			BasicConfirmPopupScript _script = (BasicConfirmPopupScript)pool[0];
			pool.RemoveAt(0);

			Destroy(_script.gameObject);
		}
	}
}
