/*
 * Shows the player's friend list. The first ShowUI call activates the panel with its contents
 * hidden and runs Initialize, which creates the tween helpers, shows currencies and requests the
 * friend list. On success the usernames become one newline-separated text, the scroll canvas is
 * sized to fit, bInit is set and ShowUI runs again to play the entry tweens. Later ShowUI calls
 * skip the request because bInit stays true. FixedUpdate advances both tweens, and any failure
 * shows an error and goes back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSON;


public class FriendListPanel : MonoBehaviour {
	/// <summary>
	/// Scroll canvas height is INTERVAL_Y × friend count + SCROLL_PADDING. For example, 10 friends
	/// give 32 × 10 + 500 = 820.
	/// </summary>
	public const int INTERVAL_Y = 32;
	public const int SCROLL_PADDING = 500;

	public Text gemsText;
	public Text eliteTokensText;
	public Text superTokensText;
	public Text fpText;
	public Text totalFriendsText;
	public Text friendUsernamesText;

	public GameObject scrollCanvas;
	public GameObject descriptionObj;
	public ScrollRect container;
	public MoreOptionsPanel moreOptionsPanel;

	private MainThread mainThread;
	private TweenHandler scrollCanvasTweenHandler;
	private TweenHandler descriptionObjTweenHandler;
	private bool bInit;

	/// <summary>
	/// The tween helpers are plain objects advanced by this loop. They stay null until Initialize
	/// creates them.
	/// </summary>
	void FixedUpdate(){
		if(scrollCanvasTweenHandler != null){
			scrollCanvasTweenHandler.FixedUpdate ();
		}
		if(descriptionObjTweenHandler != null){
			descriptionObjTweenHandler.FixedUpdate ();
		}
	}

	private void PostInitialize (WWW data)
	{
		mainThread.HideNowLoading ();
		bInit = true;
		ShowUI ();
	}

	/// <summary>
	/// The tween helpers are created only once. mainThread is also first assigned here, so Refresh
	/// and the other handlers depend on Initialize having run.
	/// </summary>
	private void Initialize(){
		if (scrollCanvasTweenHandler == null) {
			scrollCanvasTweenHandler = new TweenHandler (scrollCanvas);
			descriptionObjTweenHandler = new TweenHandler (descriptionObj);
		}
		mainThread = MainThread.GetInstance ();
		this.Refresh ();
		mainThread.ShowNowLoading ();
		GameDataScript gs = GameDataScript.GetInstance ();
		Dictionary<string, string> formData = new Dictionary<string, string>();
		formData.Add ("id", gs.GetPData ("_id"));
		formData.Add ("t", gs.GetPData ("_token"));
        gs.POST("https://game-server.example/cotd/friends_list.php", formData, new GameDataScript.HttpCallbackDelegate(OnInitializeSuccess), new GameDataScript.HttpCallbackDelegate(OnInitializeError));
	}

	private void OnInitializeSuccess(WWW www){
		string resultData = www.text.Trim();
		if (resultData == string.Empty) {
			OnInitializeError (null);
			return;
		}
		string friends = string.Empty;
		JSONClass returnData = JSONNode.Parse(resultData).AsObject;
		if(!returnData["error"].Value.Equals(string.Empty)){
			mainThread.HideNowLoading ();
			mainThread.ShowError("CONNECTION ERROR", "THERE WAS AN ERROR", returnData["error"].Value);
			OnBack ();
			return;
		}
		// The object's total key count sets both the r0…rN index range and the friend total shown
		// below.
		for(int i=0;i<returnData.Count;i++){
			friends += returnData ["r" + i].Value.ToUpper () + "\n";
		}
		friendUsernamesText.text = friends;
		totalFriendsText.text = returnData.Count + "/50 TOTAL FRIENDS";
		scrollCanvas.gameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (0, Mathf.Abs (INTERVAL_Y * returnData.Count) + SCROLL_PADDING);
		PostInitialize (null);
	}

	/// <summary>
	/// A null response or an empty body gives the generic connection message. Otherwise the body is
	/// parsed and its "error" text is shown. Both paths then go back.
	/// </summary>
	private void OnInitializeError(WWW www){
		mainThread.HideNowLoading ();
		string resultData = (www == null) ? string.Empty : www.text.Trim();
		if (www == null || resultData == string.Empty) {
			mainThread.ShowError ("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "This feature requires a stable internet connection. Please check your internet, or try again later.");
			OnBack ();
			return;
		}
		JSONClass returnData = JSONNode.Parse(resultData).AsObject;
		mainThread.ShowError("CONNECTION ERROR", "THERE WAS AN ERROR", returnData["error"].Value);
		OnBack ();
	}

	public void Refresh(){
		gemsText.text = "" + MainThread.formatLongCurrency (mainThread.GetGems());
		fpText.text = "" + MainThread.formatLongCurrency(mainThread.GetFP());
		eliteTokensText.text = "" + MainThread.formatLongCurrency(mainThread.GetEliteTokens());
		superTokensText.text = "" + MainThread.formatLongCurrency (mainThread.GetSuperTokens ());
	}

	/// <summary>
	/// Before init, this only activates the panel with its contents hidden and starts loading;
	/// PostInitialize calls it again once the data is in.
	/// </summary>
	public void ShowUI(){
		if (!bInit) {
			container.gameObject.SetActive (false);
			descriptionObj.SetActive (false);
			this.gameObject.SetActive (true);
			Initialize ();
			return;
		}
		this.Refresh ();
		container.gameObject.SetActive (true);
		descriptionObj.SetActive (true);
		// (0, 1) scrolls the list to its top each time the panel opens.
		this.container.normalizedPosition = new Vector2 (0, 1);
		this.gameObject.SetActive (true);
		scrollCanvasTweenHandler.SetDelay (0.15f);
		scrollCanvasTweenHandler.ResetOrigPos ();
		scrollCanvasTweenHandler.SetToOrigPos ();
		scrollCanvasTweenHandler.transition = 1;
		scrollCanvasTweenHandler.moveDuration = 0.5f;
		// The list fades from alpha 0 to 1 and is offset by (100, 0) before moving back to its
		// original position. The description is offset by (0, 200) and moves back the same way.
		scrollCanvasTweenHandler.SetAlpha (0);
		scrollCanvasTweenHandler.SetTargetAlpha (1, 0.25f);
		scrollCanvasTweenHandler.DisplacePos(100, 0);
		scrollCanvasTweenHandler.GoToOrigPos ();
		descriptionObjTweenHandler.transition = 1;
		descriptionObjTweenHandler.moveDuration = 0.25f;
		descriptionObjTweenHandler.ResetOrigPos ();
		descriptionObjTweenHandler.SetToOrigPos ();
		descriptionObjTweenHandler.DisplacePos(0, 200);
		descriptionObjTweenHandler.GoToOrigPos ();
	}

	/// <summary>
	/// REDIRECT_FROM_TOKEN_SCENE is used up once: when it is set, it is cleared and back leads to
	/// the tokens screen instead of the more-options panel.
	/// </summary>
	public void OnBack(){
		AssetManager.PlayClickSFX ();
		this.HideUI ();
		if (MoreOptionsPanel.REDIRECT_FROM_TOKEN_SCENE) {
			MoreOptionsPanel.REDIRECT_FROM_TOKEN_SCENE = false;
			mainThread.GoToTokens ();
		}else {
			moreOptionsPanel.Show ();
		}
	}

	/// <summary>
	/// Stops only the scroll canvas tween before deactivating the panel.
	/// </summary>
	public void HideUI(){
		scrollCanvasTweenHandler.Stop ();
		this.gameObject.SetActive (false);
	}

	public void OnGoToInviteFriends(){
		this.HideUI ();
		moreOptionsPanel.OnShowInviteFriends ();
	}
}
