/*
 * Drives the invite-friends screen. On the first show it hides its content and posts the player's
 * id and token to the friends endpoint. Only a reply whose error field is empty fills in the
 * friend code and friend count and reveals the content with slide-in tweens. Adding a friend posts
 * the same fields plus an eight-character code, and success refreshes the same labels and shows a
 * popup. bInit separates the first, loading show from later ones, and bSubmitting blocks
 * overlapping add requests.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class InviteFriendsPanel : MonoBehaviour
{
	public Text gemsText;
	public Text eliteTokensText;
	public Text superTokensText;
	public Text fpText;
	public Text totalFriendsText;
	public Text friendCodeText;
	public GameObject scrollCanvas;
	public GameObject descriptionObj;
	public ScrollRect container;
	public MoreOptionsPanel moreOptionsPanel;
	public InputField enterFriendCodeInput;

	private MainThread mainThread;
	private TweenHandler scrollCanvasTweenHandler;
	private TweenHandler descriptionObjTweenHandler;
	/// <summary>
	/// Set true only in PostInitialize after a successful friends reply; until then ShowUI starts a
	/// request instead of showing content.
	/// </summary>
	private bool bInit = false;
	/// <summary>
	/// Set while an add-friend request is in flight and cleared by both its success and error
	/// callbacks, so OnAddFriend ignores taps meanwhile.
	/// </summary>
	private bool bSubmitting = false;

	/// <summary>
	/// Advances both tweens on the physics tick; the null checks cover ticks before Initialize has
	/// built the handlers.
	/// </summary>
	void FixedUpdate()
	{
		if(scrollCanvasTweenHandler != null)
		{
			scrollCanvasTweenHandler.FixedUpdate();
		}

		if(descriptionObjTweenHandler != null)
		{
			descriptionObjTweenHandler.FixedUpdate();
		}
	}

    /// <summary>
    /// Finishes the first load by marking the panel initialized and re-entering ShowUI, which now
    /// takes its animated branch instead of requesting again.
    /// </summary>
    void PostInitialize(WWW data)
    {
    	mainThread.HideNowLoading();
    	bInit = true;
    	ShowUI();
    }
    
    /// <summary>
    /// Handlers are built only once. mainThread must be assigned before Refresh reads balances from
    /// it, and the reply lands in OnInitializeSuccess or OnInitializeError.
    /// </summary>
    void Initialize()
    {
        if(scrollCanvasTweenHandler == null)
		{
			scrollCanvasTweenHandler = new TweenHandler(scrollCanvas);
			descriptionObjTweenHandler = new TweenHandler(descriptionObj);
		}
	
		mainThread = MainThread.GetInstance();
		Refresh();
		mainThread.ShowNowLoading();
		
		GameDataScript gameData = GameDataScript.GetInstance();
		Dictionary<string,string> postData = new Dictionary<string, string>();
		postData.Add("id", gameData.GetPData("_id"));
		postData.Add("t", gameData.GetPData("_token"));
		gameData.POST("https://game-server.example/cotd/friends.php", postData, OnInitializeSuccess, OnInitializeError);
    }

    /// <summary>
    /// An empty body is treated as a connection failure. Otherwise the reply is JSON: a non-empty
    /// error field is shown and the panel closes; else fc fills the friend code and q the count, so
    /// q of 3 gives "3/50 TOTAL FRIENDS".
    /// </summary>
    void OnInitializeSuccess(WWW www)
    {
    	string strResults = www.text.Trim();
        if(strResults == string.Empty)
        {
        	OnInitializeError(null);
        	return;
        }

        JSONClass N = JSONNode.Parse(strResults).AsObject;
        if(!N["error"].Value.Equals(string.Empty))
        {
        	mainThread.HideNowLoading();
        	mainThread.ShowError("CONNECTION ERROR", "THERE WAS AN ERROR", N["error"].Value);
        	OnBack();
        	return;
        }

        //Codes
        friendCodeText.text = N["fc"].Value;
        totalFriendsText.text = N["q"].Value + "/50 TOTAL FRIENDS";
        PostInitialize(null);
    }
    
    /// <summary>
    /// With no response or an empty body, shows a generic unavailable message; otherwise shows the
    /// server's error field. Either way the panel is left through OnBack.
    /// </summary>
    void OnInitializeError(WWW www)
    {
    	mainThread.HideNowLoading();
    	string strResults = (www == null) ? string.Empty : www.text.Trim();
        if(www == null || strResults == string.Empty)
        {
        	mainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "This feature requires a stable internet connection. Please check your internet, or try again later.");
        	OnBack();
        	return;
        }
        
        JSONClass N = JSONNode.Parse(strResults).AsObject;
        mainThread.ShowError("CONNECTION ERROR", "THERE WAS AN ERROR", N["error"].Value);
        OnBack();
    }

    /// <summary>
    /// Writes the four currency balances through the long formatter; prefixing string.Empty turns
    /// each result into the label text.
    /// </summary>
    public void Refresh()
    {
    	gemsText.text = string.Empty + MainThread.formatLongCurrency(mainThread.GetGems());
        fpText.text = string.Empty + MainThread.formatLongCurrency(mainThread.GetFP());
        eliteTokensText.text = string.Empty + MainThread.formatLongCurrency(mainThread.GetEliteTokens());
        superTokensText.text = string.Empty + MainThread.formatLongCurrency(mainThread.GetSuperTokens());
    }

    /// <summary>
    /// On the first call, the panel is activated with its content hidden so only the loading
    /// indicator shows, and Initialize later loops back here through PostInitialize. Later calls
    /// refresh balances, scroll to the top and replay the entrance tweens.
    /// </summary>
    public void ShowUI()
	{
		if(!bInit)
		{
			container.gameObject.SetActive(false);
			descriptionObj.SetActive(false);
			gameObject.SetActive(true);
			
			Initialize();
			return;
		}
		
		Refresh();
		
    	container.gameObject.SetActive(true);
		descriptionObj.SetActive(true);
    	// (0,1) is the top-left of the scroll range, so the list reopens at its top.
    	container.normalizedPosition = new Vector2(0,1);
		gameObject.SetActive(true);

		// The scroll canvas waits 0.15, fades from alpha 0 to 1 and slides back from a 100-unit
		// horizontal offset.
		scrollCanvasTweenHandler.SetDelay(0.15f);
		scrollCanvasTweenHandler.ResetOrigPos();
		scrollCanvasTweenHandler.SetToOrigPos();
		scrollCanvasTweenHandler.transition = 1;
		scrollCanvasTweenHandler.moveDuration = 0.5f;
		scrollCanvasTweenHandler.SetAlpha(0f);
		scrollCanvasTweenHandler.SetTargetAlpha(1f, 0.25f);
		scrollCanvasTweenHandler.DisplacePos(100,0f);
		scrollCanvasTweenHandler.GoToOrigPos();
		
		// The description slides back from a 200-unit vertical offset over 0.25.
		descriptionObjTweenHandler.transition = 1;
		descriptionObjTweenHandler.moveDuration = 0.25f;
		descriptionObjTweenHandler.ResetOrigPos();
		descriptionObjTweenHandler.SetToOrigPos();
		descriptionObjTweenHandler.DisplacePos(0f, 200f);
		descriptionObjTweenHandler.GoToOrigPos();
	}

	/// <summary>
	/// The static redirect flag sends the player to the tokens screen instead of the options menu.
	/// It is cleared first, so the next back press returns to the menu.
	/// </summary>
	public void OnBack()
	{
		AssetManager.PlayClickSFX();
		HideUI();
		if(MoreOptionsPanel.REDIRECT_FROM_TOKEN_SCENE)
		{
			MoreOptionsPanel.REDIRECT_FROM_TOKEN_SCENE = false;
			mainThread.GoToTokens();	
		}
		else
		{
			moreOptionsPanel.Show();
		}
	}

	public void HideUI()
	{
		scrollCanvasTweenHandler.Stop();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Hands over to the options panel's friends-list view, which also deactivates that options
	/// panel.
	/// </summary>
	public void OnGoToFriendsList()
	{
		HideUI();
		moreOptionsPanel.OnShowFriendsList();
	}

	/// <summary>
	/// Blank input is ignored silently, and any other trimmed length but 8 shows an invalid-code
	/// error without a request. The code is sent trimmed and lowercased, so " AB12CD34 " is posted
	/// as "ab12cd34".
	/// </summary>
	public void OnAddFriend()
	{
		if(bSubmitting)
			return;
		
		//Make sure the code has 8 characters.
		if(enterFriendCodeInput.text.Trim().Length == 0)
			return;
		if(enterFriendCodeInput.text.Trim().Length != 8)
		{
			mainThread.ShowError("INVITE ERROR", "INVALID FRIEND CODE", "The friend code you have entered is invalid. Please double check the code and try again.");
			return;
		}
		
		bSubmitting = true;
		mainThread.ShowNowLoading();
		
		GameDataScript gameData = GameDataScript.GetInstance();
		Dictionary<string,string> postData = new Dictionary<string, string>();
		postData.Add("id", gameData.GetPData("_id"));
		postData.Add("t", gameData.GetPData("_token"));
		postData.Add("fc", enterFriendCodeInput.text.Trim().ToLower());
		
		gameData.POST("https://game-server.example/cotd/friends.php", postData, OnAddFriendSuccess, OnAddFriendError);
	}
	

	/// <summary>
	/// Clears the submit lock first, so every exit path leaves adding usable again. Unlike the
	/// initialization path, a non-empty error field shows its message but keeps the panel open.
	/// </summary>
	void OnAddFriendSuccess(WWW www)
    {
		bSubmitting = false;
		mainThread.HideNowLoading();
    	string strResults = www.text.Trim();
    	
        if(strResults == string.Empty)
        {
        	OnAddFriendError(null);
        	return;
        }

        JSONClass N = JSONNode.Parse(strResults).AsObject;

        if(!N["error"].Value.Equals(string.Empty))
        {
        	mainThread.ShowError("INVITE ERROR", "THERE WAS AN ERROR", N["error"].Value);
        	return;
        }

        // u holds the new friend's name, shown uppercased in the popup subtitle.
        string friendName = N["u"].Value;
        //Codes
        friendCodeText.text = N["fc"].Value;
        totalFriendsText.text = N["q"].Value + "/50 TOTAL FRIENDS";

        AssetManager.PlayAchievementSFX();
	    AssetManager assetManager = AssetManager.GetInstance();
	    BasicPopupScript popup = BasicPopupScript.GetInstance();
	    popup.popupIcon.sprite = assetManager.iconBooster;
	    popup.popupTitle.text = "ADDED NEW FRIEND";
        popup.popupSubtitle.text = "BEFRIENDED " + friendName.ToUpper();
        popup.popupDesc.text = "Invite more friends and increase your <color=#99FF99>FRIEND POINTS</color> per collect!";
	    popup.popupPortrait.sprite = assetManager.startQuestPhoto;
	    // The shared popup is reparented under this panel and reset to unit scale and zero local
	    // position, so it appears centred on it.
	    popup.transform.SetParent(gameObject.transform);
		popup.transform.localScale = Vector3.one;
		popup.transform.localPosition = Vector3.zero;
		popup.Show(null, null);
        popup.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Uses the same split as OnInitializeError, but the panel stays open after the message.
    /// </summary>
    void OnAddFriendError(WWW www)
    {
    	bSubmitting = false;
    	mainThread.HideNowLoading();
    	string strResults = (www == null) ? string.Empty : www.text.Trim();
        if(www == null || strResults == string.Empty)
        {
        	mainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
        	return;
        }
        JSONClass N = JSONNode.Parse(strResults).AsObject;

        mainThread.ShowError("CONNECTION ERROR", "THERE WAS AN ERROR", N["error"].Value);
    }
}
