/*
 * Shows a popup with fifteen daily reward slots. It greys and check-marks every slot up to the
 * given day and writes that day's reward text. Instances come from a static pool: InitPool must
 * run first, since pool and actives are created only there. GetInstance then moves an instance
 * into actives, and Show scales it in through a TweenHandler. OnClose runs the caller's callback
 * and scales the popup out, with HideUI as the tween's completion callback to put it back in the
 * pool.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// One reward slot. Claimed means a grey portrait with the check mark shown; unclaimed means a
/// white portrait with the check mark hidden.
/// </summary>
public class DailyRewardItem : MonoBehaviour {

	public Image portrait;
	public GameObject checkMark;

	private bool bClaimed;

	public void SetClaimed (bool bClaimed) {
		 this.bClaimed = bClaimed;

		if(bClaimed) {
			portrait.color = Color.gray;
			checkMark.SetActive (true);
		} else {
			portrait.color = Color.white;
			checkMark.SetActive (false);
		}
	}
}

public class DailyRewardPopup : MonoBehaviour {

	/// <summary>
	/// Size of the batch that InitPool adds whenever the pool holds fewer instances than this.
	/// </summary>
	public const int POOL_SIZE = 1;
	/// <summary>
	/// Holds inactive instances that are ready to hand out, while actives holds the ones
	/// GetInstance has handed out. Both stay null until InitPool runs.
	/// </summary>
	public static ArrayList pool;
	public static ArrayList actives;
	
	public Text rewardDescText;
	public DailyRewardItem rewardItem1;
	public DailyRewardItem rewardItem2;
	public DailyRewardItem rewardItem3;
	public DailyRewardItem rewardItem4;
	public DailyRewardItem rewardItem5;
	public DailyRewardItem rewardItem6;
	public DailyRewardItem rewardItem7;
	public DailyRewardItem rewardItem8;
	public DailyRewardItem rewardItem9;
	public DailyRewardItem rewardItem10;
	public DailyRewardItem rewardItem11;
	public DailyRewardItem rewardItem12;
	public DailyRewardItem rewardItem13;
	public DailyRewardItem rewardItem14;
	public DailyRewardItem rewardItem15;

	protected TweenHandler tweenHandler;

	public delegate void BasicPopupCallback();
	private BasicPopupCallback onCloseCallback;

	/// <summary>
	/// The day is zero-based: slot n is claimed when day &gt;= n-1. For example, day 3 checks slots
	/// 1 to 4 and shows the DAY 4 text. A negative day unchecks every slot, and any day outside 0
	/// to 14 leaves the description text as it was.
	/// </summary>
	public void SetRewardDay (int day) {

		rewardItem1.SetClaimed( day >= 0);
		rewardItem2.SetClaimed( day >= 1);
		rewardItem3.SetClaimed( day >= 2);
		rewardItem4.SetClaimed( day >= 3);
		rewardItem5.SetClaimed( day >= 4);
		rewardItem6.SetClaimed( day >= 5);
		rewardItem7.SetClaimed( day >= 6);

		rewardItem8.SetClaimed( day >= 7);
		rewardItem9.SetClaimed( day >= 8);
		rewardItem10.SetClaimed( day >= 9);
		rewardItem11.SetClaimed( day >= 10);
		rewardItem12.SetClaimed( day >= 11);
		rewardItem13.SetClaimed( day >= 12);
		rewardItem14.SetClaimed( day >= 13);
		rewardItem15.SetClaimed( day >= 14);

		switch(day) {
		case 0:
			rewardDescText.text = "DAY 1 REWARD: 100 FRIEND POINTS";
			break;
		case 1:
			rewardDescText.text = "DAY 2 REWARD: 10 BLUE GEMS";
			break;
		case 2:
			rewardDescText.text = "DAY 3 REWARD: 50 ELITE TOKENS";
			break;
		case 3:
			rewardDescText.text = "DAY 4 REWARD: 15 BLUE GEMS";
			break;
		case 4:
			rewardDescText.text = "DAY 5 REWARD: 150 FRIEND POINTS";
			break;
		case 5:
			rewardDescText.text = "DAY 6 REWARD: 20 BLUE GEMS";
			break;
		case 6:
			rewardDescText.text = "DAY 7 REWARD: 50 SUPER TOKENS";
			break;
		case 7:
			rewardDescText.text = "DAY 8 REWARD: 200 FRIEND POINTS";
			break;
		case 8:
			rewardDescText.text = "DAY 9 REWARD: 75 ELITE TOKENS";
			break;
		case 9:
			rewardDescText.text = "DAY 10 REWARD: 25 BLUE GEMS";
			break;
		case 10:
			rewardDescText.text = "DAY 11 REWARD: 250 FRIEND POINTS";
			break;
		case 11:
			rewardDescText.text = "DAY 12 REWARD: 100 ELITE TOKENS";
			break;
		case 12:
			rewardDescText.text = "DAY 13 REWARD: 35 BLUE GEMS";
			break;
		case 13:
			rewardDescText.text = "DAY 14 REWARD: 50 SUPER TOKENS";
			break;
		case 14:
			rewardDescText.text = "DAY 15 REWARD: 50 BLUE GEMS";
			break;
		}
	}

	/// <summary>
	/// Only MakeInstance calls this. DontDestroyOnLoad keeps the pooled popup alive across scene
	/// loads.
	/// </summary>
	private void OnCreate () {
		DontDestroyOnLoad (gameObject);
		Init ();
	}

	protected void Init () {
		
		// Creates the tween handler lazily, so Show works even on an instance that never went
		// through OnCreate.
		if(tweenHandler == null)
			tweenHandler = new TweenHandler (gameObject);
	}

	void FixedUpdate () {
		
		// Advances the tween once per physics step; without this the scale never changes.
		if(tweenHandler != null)
			tweenHandler.FixedUpdate ();
	}

	public void Show (BasicPopupCallback onCloseCallback) {
		
		Init ();
		this.onCloseCallback = onCloseCallback;
		
		// Zero offsets stretch the popup to fill its anchors.
		RectTransform rt = gameObject.GetComponent<RectTransform> ();
		rt.offsetMax = new Vector2 (0, 0);
		rt.offsetMin = new Vector2 (0, 0);
		
		tweenHandler.transition = 4;
		// Starts at zero scale and grows to full size over 0.25.
		tweenHandler.SetScale (0, 0, 0);
		tweenHandler.SetTargetScale (1, 1, 1, 0.25f);
		gameObject.SetActive (true);
	}
	
	public void OnClose() {
		AssetManager.PlayClickSFX ();
		
		// The callback fires at once, before the shrink animation starts. HideUI returns the popup
		// to the pool only after the tween completes.
		if(onCloseCallback != null)
			onCloseCallback.Invoke ();
		
		tweenHandler.transition = 2;
		tweenHandler.SetTargetScale (0, 0, 0, 0.25f);
		tweenHandler.onCompleteCallback = new TweenHandler.OnTweenHandlerComplete (HideUI);
	}
	
	/// <summary>
	/// Needs InitPool to have run. If the pool is empty, a fresh instance is made first. The chosen
	/// instance leaves pool and joins actives until HideUI moves it back.
	/// </summary>
	public static DailyRewardPopup GetInstance() {
		
		if (pool.Count < 1) {
			pool.Add(MakeInstance());
		}
		
		DailyRewardPopup result = (DailyRewardPopup)pool[0];
		
		pool.Remove(result);
		actives.Add(result);
		return result;
	}
	
	/// <summary>
	/// Instantiates the prefab inactive and parents it under the AssetManager. It is not added to
	/// either list; the caller does that.
	/// </summary>
	public static DailyRewardPopup MakeInstance() {
		AssetManager assetManager = AssetManager.GetInstance();
		GameObject instance = GameObject.Instantiate(assetManager.dailyRewardPopupPrefab.gameObject);
		DailyRewardPopup item = instance.GetComponent<DailyRewardPopup>();
		item.OnCreate ();
		item.gameObject.SetActive(false);
		item.gameObject.transform.SetParent (assetManager.transform);
		
		return item;
	}	
	
	public static void InitPool() {
		if(pool == null) {
			pool = new ArrayList();
			actives = new ArrayList();
		}
		
		// Adds a whole POOL_SIZE batch whenever the pool is below that size, so an empty pool ends
		// up holding one instance.
		if(pool.Count < POOL_SIZE) {
			for(int i = 0; i < POOL_SIZE; i++) {
				pool.Add(MakeInstance());
			}
		}
	}
	
	public virtual void HideUI() {
		gameObject.SetActive(false);
		gameObject.transform.SetParent (AssetManager.GetInstance().gameObject.transform);
		// The Contains checks keep repeated HideUI calls from adding the same popup to the pool
		// twice.
		if(actives.Contains(this))
			actives.Remove(this);
		
		if(!pool.Contains(this))
			pool.Add(this);
	}
	
	public static void Cleanup() {
		if(actives == null)
			return;
		while(actives.Count > 0) {
			DailyRewardPopup item = ((DailyRewardPopup)actives[0]);
			// Each entry is removed before it is hidden, so the loop ends even when entries are
			// skipped. Unity's null check skips popups whose objects were destroyed.
			actives.RemoveAt (0);
			
			if(item == null || item.gameObject == null)
				continue;
			
			item.HideUI();
		}	
	}
	
	/// <summary>
	/// Destroys only pooled instances and leaves actives untouched, so Cleanup should run first to
	/// bring those back into the pool.
	/// </summary>
	public static void DestroyPool() {
		
		if(pool == null) 
			return;
		
		while(pool.Count > 0) {
			DailyRewardPopup item = ((DailyRewardPopup)pool[0]);
			pool.RemoveAt (0);
			Destroy(item.gameObject);
		}
	}
}
