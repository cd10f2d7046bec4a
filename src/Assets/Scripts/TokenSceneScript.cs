/*
 * Drives the token shop scene, which is built as a small state machine: hidden until the first
 * server sync, then a pack list, then the details of one pack. Awake asks the server for the
 * hero-for-hire offer, wallet balances and free-FP cooldown, stores them in MainThread, then draws
 * them. Every purchase or collect posts to the server and guards against overlap with the shared
 * bPurchasing flag, then writes the returned balances back into MainThread. Newly gained heroes go
 * into a queue and are shown one popup at a time. Update redraws the balances and timers about
 * once a second.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class TokenSceneScript : MonoBehaviour
{
	/// <summary>
	/// Static, so it keeps its value across scene loads; Awake flips it between 1 and 0 on every
	/// visit.
	/// </summary>
	public static int BANNER_COUNTER = 0;
	
	public const int STATE_INIT = 0;
	public const int STATE_PACK_LIST = 1;
	public const int STATE_PACK_DETAILS = 2;
	
	/// <summary>
	/// A hero-for-hire offer has this many copies in total; copies left is this minus the copies
	/// bought.
	/// </summary>
	public const int HERO_FOR_HIRE_MAX_BUY = 7;
	public const int HERO_FOR_HIRE_BASE_COST = 400;
	/// <summary>
	/// Each copy already bought raises the gem price by this amount. Refresh also uses it as the
	/// balance at which most notice badges appear, and the 100-token redeem handlers use it as
	/// their minimum.
	/// </summary>
	public const int HERO_FOR_HIRE_INC_COST = 100;
	
	/// <summary>
	/// Whole seconds from DateTime.MinValue to a fixed start date; compared directly with
	/// MathLibrary.GetNowInSeconds() values.
	/// </summary>
	public static double LIMITED_PACK_STARTS_ON = Math.Round(new DateTime(2018, 6, 1).Subtract(DateTime.MinValue).TotalSeconds);
	/// <summary>
	/// End of the limited pack window, in the same units; GetLimitedPackExpiresIn subtracts the
	/// current time from it.
	/// </summary>
	public static double LIMITED_PACK_ENDS_ON = Math.Round(new DateTime(2018, 7, 1).Subtract(DateTime.MinValue).TotalSeconds);
	
	public Text gemsText;
	public Text eliteTokensText;
	public Text superTokensText;
	public Text fpText;
	public CanvasGroup listCanvasGroup;
	public GameObject heroForHirePanel;
	public HeroDetailsItem heroForHirePortrait;
	public Text copiesLeftText;
	public Text heroForHireCostText;
	public Text heroForHireTimeLeftText;
	public GameObject heroForHireBuyButton;
	public GameObject heroForHireSoldOut;
	public GameObject heroForHireNotice;
	public GameObject packList;
	public PackDetailsScript packDetails;
	public HeroPackButton limitedPack;
	public HeroPackButton pack0;
	public HeroPackButton pack1;
	public HeroPackButton pack2;
	public HeroPackButton pack3;
	public HeroPackButton pack4;
	public HeroPackButton pack9;
	public HeroPackButton pack10;
	public Image fpCollectButton;
	public Sprite fpCollectButtonOn;
	public Sprite fpCollectButtonOff;
	public Text fpCollectTimerText;
	public GameObject fpCollectShimmer;
	public Text numOfFriendsText;
	public Text limitedPackExpiresText;
	
	public GameObject limitedPackNoticeBadge;
	public GameObject pack0NoticeBadge;
	public GameObject pack1NoticeBadge;
	public GameObject pack2NoticeBadge;
	public GameObject pack3NoticeBadge;
	public GameObject pack4NoticeBadge;
	public GameObject pack9NoticeBadge;
	public GameObject pack10NoticeBadge;
	public GameObject fp1NoticeBadge;
	public GameObject fp6NoticeBadge;
	public GameObject eliteToken1NoticeBadge;
	public GameObject superToken1NoticeBadge;
	
	public GameObject inviteFriendsButton;
	public GameObject reviewButton;
	
	/// <summary>
	/// Seconds since the last periodic Refresh in Update.
	/// </summary>
	private float counter;
	/// <summary>
	/// Cooldown that makes OnBack ignore presses for 0.5 s after each change of screen, so one tap
	/// cannot skip two screens.
	/// </summary>
	private float backCounter = 0.5f;
	
	private TweenHandler heroForHireTweenHandler;
	/// <summary>
	/// Starts at 0 (STATE_INIT), so the first ShowList call is never skipped by its own state
	/// check.
	/// </summary>
	private int state;
	/// <summary>
	/// Shared by hero-for-hire buys, pack buys and FP collects, so only one of these requests runs
	/// at a time; every success and fail callback clears it.
	/// </summary>
	private bool bPurchasing;
	private MainThread mainThread;
	
	/// <summary>
	/// Cached by InitHeroForHire and read by OnPurchaseHeroForHire for the gem check.
	/// </summary>
	private int heroForHireCost;
	
	/// <summary>
	/// FIFO queue of heroes still waiting for a popup; ShowNewHero takes from the front.
	/// </summary>
	private List<NewHeroData> newHeroes = new List<NewHeroData>();
	/// <summary>
	/// Move tokens from the last pack response; announced once the hero queue is empty, then reset
	/// to 0.
	/// </summary>
	private int moveTokensFound;
	
	private void Awake()
	{
		mainThread = MainThread.GetInstance();
		
		NewHeroPopup.InitPool();
		
		heroForHireTweenHandler = new TweenHandler(heroForHirePanel);
		
		// hide lists
		listCanvasGroup.alpha = 0;
		
		// Alternates which banner is shown on each visit: 0 becomes 1 (invite button), and on the
		// next visit 1 becomes 0 (review button).
		BANNER_COUNTER = (BANNER_COUNTER + 1) % 2;
		if (BANNER_COUNTER == 1)
		{
			inviteFriendsButton.SetActive(true);
			reviewButton.SetActive(false);
		}
		else
		{
			inviteFriendsButton.SetActive(false);
			reviewButton.SetActive(true);
		}
		
		// The lists stay transparent until PostInitialize runs ShowList after the server replies.
		Initialize();
	}
	
	/// <summary>
	/// Ends the first load on every path: success, server error, empty reply, and the request's own
	/// fail callback. It draws whatever data MainThread holds, so the scene still opens with cached
	/// values when the request fails.
	/// </summary>
	private void PostInitialize(WWW data)
	{
		mainThread.HideNowLoading();
		
		Refresh();
		
		InitHeroForHire();
		
		ShowList();
	}
	
	public void Initialize()
	{
		mainThread.ShowNowLoading();
		
		GameDataScript gameData = GameDataScript.GetInstance();
		
		Dictionary<string, string> parameters = new Dictionary<string, string> ();
		parameters.Add ("id", gameData.GetPData("_id"));
		parameters.Add ("t", gameData.GetPData("_token"));
		parameters.Add ("c", "view");
		
		// Passes PostInitialize as the failure callback, so a failed request still hides the
		// loading screen and shows the list.
		gameData.POST("https://game-server.example/cotd/hero_for_hire.php", parameters, OnInitializeSuccess, PostInitialize);
	}
	
	private void OnInitializeSuccess(WWW www)
	{
		string outStr = www.text.Trim ();
		
		// An empty reply is treated as no update, and the scene opens with the cached data.
		if (outStr == string.Empty)
		{
			PostInitialize(null);
			return;
		}
		
		JSONClass json = JSONNode.Parse (outStr).AsObject;
		
		if (!json["error"].Value.Equals(string.Empty))
		{
			mainThread.ShowError ("CONNECTION ERROR", "THERE WAS AN ERROR", json["error"].Value);
			PostInitialize(null);
			return;
		}
		
		int heroID = int.Parse (json["hid"].Value);
		int heroCopiesBought = int.Parse (json["c"].Value);
		// The server sends the seconds left in the sale ("sl"); adding the local time now turns
		// this into an absolute local end time, which Refresh counts down against.
		double heroSaleEndTime = MathLibrary.GetNowInSeconds () + double.Parse (json["sl"].Value);
		int gems = int.Parse(json["g"].Value);
		int eliteTokens = int.Parse(json["et"].Value);
		int superTokens = int.Parse(json["st"].Value);
		int fp = int.Parse(json["fp"].Value);
		int numOfFriends = int.Parse((string) json["nof"]);
		
		double fpLastRedeem = double.Parse (json["fplr"].Value);
		double fpCollectCooldown = double.Parse (json["fpt"].Value);
		double serverTime = double.Parse (json["syt"].Value);
		
		double localTime = MathLibrary.GetNowInSeconds ();
		// The last redeem time comes from the server clock; AdjustToLocalTime shifts it using the
		// server time ("syt") against local time, so the cooldown is measured on the local clock.
		double fpCollectTime = MathLibrary.AdjustToLocalTime (localTime, serverTime, fpLastRedeem);
		
		// Shows at most 50 friends, for example 73 friends shows as "50/50 FRIENDS".
		numOfFriendsText.text = Math.Min (50, numOfFriends) + "/50 FRIENDS";
		
		mainThread.SetHeroForHire (heroID, heroSaleEndTime, heroCopiesBought);
		mainThread.SetFPCollectData (fpCollectTime, fpCollectCooldown);
		mainThread.SetGems (gems);
		mainThread.SetWallet (fp, eliteTokens, superTokens);
		mainThread.SaveData ();
		
		PostInitialize(null);
	}
	
	/// <summary>
	/// Fills the hero-for-hire panel from the data in MainThread and decides whether the limited
	/// pack is visible. ShowList and Refresh read that visibility later, so this must run before
	/// them.
	/// </summary>
	private void InitHeroForHire()
	{
		int heroID = mainThread.GetHeroForHireID ();
		int heroCopiesBought = mainThread.GetHeroForHireCopiesBought ();
		int heroCopiesLeft = HERO_FOR_HIRE_MAX_BUY - heroCopiesBought;
		
		// A hero id of 0 means there is no offer. The panel then shows hero 12 with zero copies
		// left, so the buy button is hidden and the sold-out marker is shown.
		if (heroID == 0)
		{
			heroID = 12;
			heroCopiesLeft = 0;
		}
		
		heroForHirePortrait.parentStage = gameObject;
		heroForHirePortrait.SetHeroID (heroID);
		heroForHirePortrait.SetSize (152, 152, 184, 184);
		
		copiesLeftText.text = heroCopiesLeft + "/" + HERO_FOR_HIRE_MAX_BUY + " COPIES LEFT";
		
		// For example, 3 copies bought gives 400 + 3 * 100 = 700 gems, with 4/7 copies left.
		heroForHireCost = HERO_FOR_HIRE_BASE_COST + (heroCopiesBought * HERO_FOR_HIRE_INC_COST);
		heroForHireCostText.text = "" + heroForHireCost;
		
		heroForHireNotice.SetActive (heroCopiesBought < 1);
		heroForHireBuyButton.SetActive (heroCopiesLeft > 0);
		heroForHireSoldOut.SetActive (heroCopiesLeft < 1);
		
		// The limited pack is visible only inside its window: the start has passed and the end has
		// not.
		limitedPack.gameObject.SetActive (
			MathLibrary.GetNowInSeconds() >= LIMITED_PACK_STARTS_ON && 
			GetLimitedPackExpiresIn() > 0
		);
		
		Refresh ();
	}
	
	/// <summary>
	/// Redraws balances, timers and notice badges from MainThread. It runs about once a second from
	/// Update and after every change to the data.
	/// </summary>
	public void Refresh()
	{
		gemsText.text = "" + MainThread.formatLongCurrency (mainThread.GetGems ());
		fpText.text = "" + MainThread.formatLongCurrency (mainThread.GetFP ());
		eliteTokensText.text = "" + MainThread.formatLongCurrency (mainThread.GetEliteTokens ());
		superTokensText.text = "" + MainThread.formatLongCurrency (mainThread.GetSuperTokens ());
		
		// A negative time left is clamped to 0, so the collect button switches to its ready state.
		double remainingSecs = Math.Max (0, mainThread.GetFPCollectIn ());
		
		if (remainingSecs > 0)
		{
			fpCollectShimmer.SetActive (false);
			fpCollectButton.sprite = fpCollectButtonOff;
			
			fpCollectTimerText.text = MainThread.formatShortTime (remainingSecs);
		}
		else
		{
			fpCollectShimmer.SetActive (true);
			fpCollectButton.sprite = fpCollectButtonOn;
			
			fpCollectTimerText.text = "READY NOW!";
		}
		
		double saleEndTime = MainThread.GetInstance().GetHeroForHireEndTime();
		
		// An end time below 1 means no sale time was set, so the countdown is hidden.
		if (saleEndTime < 1)
		{
			heroForHireTimeLeftText.gameObject.SetActive(false);
		}
		else
		{
			heroForHireTimeLeftText.gameObject.SetActive(true);
			
			double timeLeft = Math.Max(0, saleEndTime - MathLibrary.GetNowInSeconds());
			heroForHireTimeLeftText.text = "Ends in " + MainThread.formatBigTime(timeLeft);
		}
		
		// Each badge appears when the balance that pays for that pack reaches 100; the six-pull FP
		// badge needs 500.
		limitedPackNoticeBadge.gameObject.SetActive(mainThread.GetSuperTokens() >= HERO_FOR_HIRE_INC_COST);
		pack0NoticeBadge.gameObject.SetActive(mainThread.GetFP() >= HERO_FOR_HIRE_INC_COST);
		pack1NoticeBadge.gameObject.SetActive(mainThread.GetEliteTokens() >= HERO_FOR_HIRE_INC_COST);
		pack2NoticeBadge.gameObject.SetActive(mainThread.GetSuperTokens() >= HERO_FOR_HIRE_INC_COST);
		pack3NoticeBadge.gameObject.SetActive(mainThread.GetEliteTokens() >= HERO_FOR_HIRE_INC_COST);
		pack4NoticeBadge.gameObject.SetActive(mainThread.GetSuperTokens() >= HERO_FOR_HIRE_INC_COST);
		pack9NoticeBadge.gameObject.SetActive(mainThread.GetEliteTokens() >= HERO_FOR_HIRE_INC_COST);
		pack10NoticeBadge.gameObject.SetActive(mainThread.GetSuperTokens() >= HERO_FOR_HIRE_INC_COST);
		
		fp1NoticeBadge.gameObject.SetActive(mainThread.GetFP() >= HERO_FOR_HIRE_INC_COST);
		fp6NoticeBadge.gameObject.SetActive(mainThread.GetFP() >= 500);
		eliteToken1NoticeBadge.gameObject.SetActive(mainThread.GetEliteTokens() >= HERO_FOR_HIRE_INC_COST);
		superToken1NoticeBadge.gameObject.SetActive(mainThread.GetSuperTokens() >= HERO_FOR_HIRE_INC_COST);
		
		if (limitedPack.gameObject.activeSelf)
		{
			// Only updated while the limited pack is visible; its visibility itself is set only in
			// InitHeroForHire.
			limitedPackExpiresText.text = "Ends In: " + MainThread.formatBigTime(Math.Max(0, GetLimitedPackExpiresIn()), true);
		}
	}
	
	/// <summary>
	/// Static, so it can be checked without this scene loaded: it is true once the free FP collect
	/// is ready, or less than a second away.
	/// </summary>
	public static bool HasNotice()
	{
		return (MainThread.GetInstance().GetFPCollectIn() < 1);
	}
	
	private void Update()
	{
		// Any exception from the countdown or Refresh is caught and dropped, so the once-a-second
		// loop keeps running.
		try
		{
			if (backCounter > 0)
			{
				backCounter -= Time.deltaTime;
			}
			
			counter += Time.deltaTime;
			
			// For example, frames of 0.4 s redraw on the third frame, when counter reaches 1.2,
			// and counter then goes back to 0.
			if (counter > 1.0f)
			{
				counter = 0;
				Refresh();
			}
		}
		catch (Exception)
		{
			
		}
	}
	
	private void FixedUpdate()
	{
		heroForHireTweenHandler.FixedUpdate();
	}
	
	/// <summary>
	/// Switches to the pack list, placing each pack and animating the hero-for-hire panel in. It
	/// does nothing if the list is already shown.
	/// </summary>
	public void ShowList()
	{
		if (state == STATE_PACK_LIST)
		{
			return;
		}
		
		state = STATE_PACK_LIST;
		
		// When the limited pack is visible, every pack below it moves 200 units down to leave it
		// room; pack1 sits at -1090 instead of -890.
		if (limitedPack.gameObject.activeSelf)
		{
			pack1.tweenHandler.SetPos(0, -1090);     pack1.tweenHandler.ResetOrigPos();
			pack2.tweenHandler.SetPos(0, -1290);     pack2.tweenHandler.ResetOrigPos();
			pack3.tweenHandler.SetPos(0, -1490);     pack3.tweenHandler.ResetOrigPos();
			pack4.tweenHandler.SetPos(0, -1690);     pack4.tweenHandler.ResetOrigPos();
			pack9.tweenHandler.SetPos(0, -1890);     pack9.tweenHandler.ResetOrigPos();
			pack10.tweenHandler.SetPos(0, -2090);    pack10.tweenHandler.ResetOrigPos();
		}
		else
		{
			pack1.tweenHandler.SetPos(0, -890);      pack1.tweenHandler.ResetOrigPos();
			pack2.tweenHandler.SetPos(0, -1090);     pack2.tweenHandler.ResetOrigPos();
			pack3.tweenHandler.SetPos(0, -1290);     pack3.tweenHandler.ResetOrigPos();
			pack4.tweenHandler.SetPos(0, -1490);     pack4.tweenHandler.ResetOrigPos();
			pack9.tweenHandler.SetPos(0, -1690);     pack9.tweenHandler.ResetOrigPos();
			pack10.tweenHandler.SetPos(0, -1890);    pack10.tweenHandler.ResetOrigPos();
		}
		
		listCanvasGroup.alpha = 1;
		
		// heroForHire anim panel
		heroForHireTweenHandler.transition = 3;
		heroForHireTweenHandler.moveDuration = 0.25f;
		// The panel starts 200 units to the side and fully transparent, then tweens back to its
		// home position and fades in.
		heroForHireTweenHandler.DisplacePos(200, 0);
		heroForHireTweenHandler.GoToOrigPos();
		
		heroForHireTweenHandler.SetAlpha(0);
		heroForHireTweenHandler.SetTargetAlpha(1, 1);
		
		pack0.Show();
		if (limitedPack.gameObject.activeSelf)
		{
			limitedPack.Show();
		}
		pack1.Show();
		pack2.Show();
		pack3.Show();
		pack4.Show();
		pack9.Show();
		pack10.Show();
		
		// Hides the details view and shows the list, undoing ShowPack.
		packDetails.gameObject.SetActive(false);
		packList.gameObject.SetActive(true);
		
		backCounter = 0.5f;
	}
	
	/// <summary>
	/// Opens the details view for one pack. The pack id stored in packDetails is what the redeem
	/// and purchase handlers send to the server later.
	/// </summary>
	public void ShowPack(int heroPackID)
	{
		if (state == STATE_PACK_DETAILS)
		{
			return;
		}
		
		state = STATE_PACK_DETAILS;
		
		packList.gameObject.SetActive(false);
		
		packDetails.SetPackID(heroPackID);
		packDetails.gameObject.SetActive(true);
		packDetails.Show();
		
		backCounter = 0.5f;
	}
	
	/// <summary>
	/// Negative once the window has ended; callers compare it with 0 or clamp it.
	/// </summary>
	public static double GetLimitedPackExpiresIn()
	{
		return LIMITED_PACK_ENDS_ON - MathLibrary.GetNowInSeconds();
	}
	
	public void OnBack()
	{
		// Returns before the click sound, so presses during the 0.5 s cooldown are silent.
		if (backCounter > 0)
		{
			return;
		}
		
		// Goes from details back to the list, and from the list back to the rooms. In STATE_INIT
		// nothing happens except the click sound.
		switch (state)
		{
			case STATE_PACK_DETAILS:
				ShowList();
				break;
			
			case STATE_PACK_LIST:
				GoToRooms();
				break;
		}
		
		AssetManager.PlayClickSFX ();
	}
	
	public void GoToRooms()
	{
		mainThread.GoToRoom();
	}
	
	public void OnGoToInviteFriends()
	{
		// The static flag is set before leaving the scene, so the more-options panel can tell
		// where it was opened from.
		MoreOptionsPanel.REDIRECT_FROM_TOKEN_SCENE = true;
		mainThread.GoToMoreOptions();
	}
	
	/// <summary>
	/// Shows the next queued hero in a popup and passes itself as the popup's close callback, so
	/// popups chain until the queue is empty. Once the queue is empty, it posts at most one
	/// move-token notice and clears the count.
	/// </summary>
	private void ShowNewHero()
	{
		if (newHeroes.Count < 1)
		{
			if (moveTokensFound > 0)
			{
				AssetManager assetManager = AssetManager.GetInstance ();
				mainThread.AddNotification(new NotificationData(
					NotificationData.TYPE_REWARD,
					"GOT MOVE TOKENS",
					assetManager.iconEventPoints,
					assetManager.moveTokensPhoto,
					"FOUND " + MainThread.formatLongCurrency(moveTokensFound) + " MOVE TOKENS",
					"Use these tokens to move around the map in the <color=#FF00FF>Biker's Revenge Event!</color>"
				));
				
				moveTokensFound = 0;
			}
			return;
		}
		
		// Takes from the front, so heroes are shown in the order the server returned them.
		NewHeroData nextHero = newHeroes[0];
		newHeroes.RemoveAt(0);
		
		NewHeroPopup heroPopup = NewHeroPopup.GetInstance ();
		heroPopup.SetHeroID (nextHero.heroID, nextHero.heroXp, nextHero.heroXpGained);
		// The popup is parented to this scene, and its scale and position are reset so it appears
		// centred.
		heroPopup.gameObject.transform.SetParent(gameObject.transform);
		heroPopup.transform.localScale = Vector3.one;
		heroPopup.transform.localPosition = Vector3.zero;
		
		heroPopup.Show(ShowNewHero);
		
		heroPopup.gameObject.SetActive (true);
	}
	
	public void OnPurchaseHeroForHire()
	{
		// The gem check runs before the overlap guard, so a player without enough gems sees the
		// error even while another request is running.
		if (mainThread.GetGems () < heroForHireCost)
		{
			mainThread.ShowError ("PURCHASE ERROR", "NOT ENOUGH GEMS", "You don't have enough gems to buy this Hero For Hire.");
			return;
		}
		
		if (bPurchasing)
		{
			return;
		}
		
		mainThread.ShowNowLoading ();
		
		AssetManager.PlayClickSFX ();
		bPurchasing = true;
		
		GameDataScript gameData = GameDataScript.GetInstance();
		
		Dictionary<string, string> parameters = new Dictionary<string, string> ();
		parameters.Add ("id", gameData.GetPData("_id"));
		parameters.Add ("t", gameData.GetPData("_token"));
		parameters.Add ("c", "buy");
		
		gameData.POST("https://game-server.example/cotd/hero_for_hire.php", parameters, OnPurchaseHeroForHireSuccess, OnPurchaseFail);
	}
	
	/// <summary>
	/// Applies a successful hero-for-hire purchase and queues the new copy for its popup.
	/// </summary>
	private void OnPurchaseHeroForHireSuccess(WWW www)
	{
		mainThread.HideNowLoading ();
		
		bPurchasing = false;
		
		string outStr = www.text.Trim ();
		
		if (outStr == string.Empty)
		{
			mainThread.ShowError ("PURCHASE ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
			return;
		}
		
		JSONClass json = JSONNode.Parse (outStr).AsObject;
		
		if (!json["error"].Value.Equals(string.Empty))
		{
			mainThread.ShowError ("PURCHASE ERROR", "PURCHASE UNSUCCESSFUL", json["error"].Value);
			return;
		}
		
		int heroID = int.Parse (json["hid"].Value);
		int heroCopiesBought = int.Parse (json["c"].Value);
		double heroSaleEndTime = MathLibrary.GetNowInSeconds () + double.Parse (json["sl"].Value);
		int gems = int.Parse(json["g"].Value);
		int eliteTokens = int.Parse(json["et"].Value);
		int superTokens = int.Parse(json["st"].Value);
		int fp = int.Parse(json["fp"].Value);
		
		// The hero's XP is read before AddHeroXp, so the popup gets the value before the gain and
		// a gain of 1.
		newHeroes.Add(new NewHeroData(heroID, mainThread.GetHeroXp(heroID), 1));
		
		mainThread.AddHeroXp(heroID, 1);
		mainThread.SetHeroForHire (heroID, heroSaleEndTime, heroCopiesBought);
		mainThread.SetGems (gems);
		mainThread.SetWallet (fp, eliteTokens, superTokens);
		mainThread.SaveData ();
		
		// Redraws copies left and the next cost from the new bought count before the popup opens.
		InitHeroForHire();
		
		ShowNewHero();
		
		Refresh ();
	}
	
	/// <summary>
	/// Each redeem and purchase handler checks the balance locally, so a player who cannot pay gets
	/// an error without a request. The payment code then decides the price and currency on the
	/// server.
	/// </summary>
	public void OnRedeemFP1()
	{
		if (mainThread.GetFP() < HERO_FOR_HIRE_INC_COST)
		{
			mainThread.ShowError ("PURCHASE ERROR", "NOT ENOUGH FRIEND POINTS", "You don't have enough friend points to buy this hero pack.");
			return;
		}
		
		PurchaseHeroPack(packDetails.GetPackID(), "fp100");
	}

	public void OnRedeemFP6()
	{
		if (mainThread.GetFP() < 500)
		{
			mainThread.ShowError ("PURCHASE ERROR", "NOT ENOUGH FRIEND POINTS", "You don't have enough friend points to buy this hero pack.");
			return;
		}
		
		PurchaseHeroPack(packDetails.GetPackID(), "fp500");
	}
	
	public void OnRedeemElite1()
	{
		if (mainThread.GetEliteTokens() < HERO_FOR_HIRE_INC_COST)
		{
			mainThread.ShowError ("PURCHASE ERROR", "NOT ENOUGH ELITE TOKENS", "You don't have enough elite tokens to buy this hero pack.");
			return;
		}
		
		PurchaseHeroPack(packDetails.GetPackID(), "et100");
	}
	
	public void OnPurchaseElite1()
	{
		if (mainThread.GetGems() < 50)
		{
			mainThread.ShowError ("PURCHASE ERROR", "NOT ENOUGH GEMS", "You don't have enough gems to buy this hero pack.");
			return;
		}
		
		PurchaseHeroPack(packDetails.GetPackID(), "ge50");
	}
	
	public void OnPurchaseElite6()
	{
		if (mainThread.GetGems() < 250)
		{
			mainThread.ShowError ("PURCHASE ERROR", "NOT ENOUGH GEMS", "You don't have enough gems to buy this hero pack.");
			return;
		}
		
		PurchaseHeroPack(packDetails.GetPackID(), "ge250");
	}
	
	public void OnRedeemSuper1()
	{
		if (mainThread.GetSuperTokens() < HERO_FOR_HIRE_INC_COST)
		{
			mainThread.ShowError ("PURCHASE ERROR", "NOT ENOUGH SUPER TOKENS", "You don't have enough super tokens to buy this hero pack.");
			return;
		}
		
		PurchaseHeroPack(packDetails.GetPackID(), "st100");
	}
	
	public void OnPurchaseSuper1()
	{
		if (mainThread.GetGems() < 100)
		{
			mainThread.ShowError ("PURCHASE ERROR", "NOT ENOUGH GEMS", "You don't have enough gems to buy this hero pack.");
			return;
		}
		
		PurchaseHeroPack(packDetails.GetPackID(), "ge100");
	}
	
	public void OnPurchaseSuper6()
	{
		if (mainThread.GetGems() < 500)
		{
			mainThread.ShowError ("PURCHASE ERROR", "NOT ENOUGH GEMS", "You don't have enough gems to buy this hero pack.");
			return;
		}
		
		PurchaseHeroPack(packDetails.GetPackID(), "ge500");
	}

	/// <summary>
	/// Posts a pack purchase for the pack open in the details view. The handlers above do the
	/// balance checks; this method guards only against a request already running.
	/// </summary>
	private void PurchaseHeroPack(int packageID, string paymentType)
	{
		if (bPurchasing)
		{
			return;
		}
		
		mainThread.ShowNowLoading ();
		
		AssetManager.PlayClickSFX ();
		bPurchasing = true;
		
		GameDataScript gameData = GameDataScript.GetInstance();
		
		Dictionary<string, string> parameters = new Dictionary<string, string> ();
		parameters.Add ("id", gameData.GetPData("_id"));
		parameters.Add ("t", gameData.GetPData("_token"));
		parameters.Add ("pid", "" + packageID);
		parameters.Add ("pt", "" + paymentType);
		
		gameData.POST("https://game-server.example/cotd/tokens.php", parameters, OnPurchaseHeroPackSuccess, OnPurchaseFail);
	}
	
	/// <summary>
	/// Applies a pack purchase. It updates balances, queues every hero gained for a popup, and may
	/// add points for the get-heroes mini event.
	/// </summary>
	private void OnPurchaseHeroPackSuccess(WWW www)
	{
		mainThread.HideNowLoading ();
		
		bPurchasing = false;
		
		string outStr = www.text.Trim ();
		
		if (outStr == string.Empty)
		{
			mainThread.ShowError ("PURCHASE ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
			return;
		}
		
		JSONClass json = JSONNode.Parse (outStr).AsObject;
		
		if (!json["error"].Value.Equals(string.Empty))
		{
			mainThread.ShowError ("PURCHASE ERROR", "PURCHASE UNSUCCESSFUL", json["error"].Value);
			return;
		}
		
		int gems = int.Parse(json["g"].Value);
		int eliteTokens = int.Parse(json["et"].Value);
		int superTokens = int.Parse(json["st"].Value);
		int fp = int.Parse(json["fp"].Value);
		
		// "mtf" is optional, and moveTokensFound keeps its value when the field is absent.
		if (json["mtf"] != null)
		{
			moveTokensFound = int.Parse (json["mtf"].Value);
		}
		
		mainThread.SetGems (gems);
		mainThread.SetWallet (fp, eliteTokens, superTokens);
		
		// Each field is a colon-separated list. An empty value splits into one empty string, which
		// the loops below skip.
		string[] rids = json["rid"].Value.Split (':');  // resource UNSCANNED hero ids
		string[] hids = json["hid"].Value.Split (':');  // scanned hero ids
		string[] xpsStr = json["xp"].Value.Split (':');  // hero new xp
		
		for (int i = 0; i < rids.Length; i ++)
		{
			if (rids[i].Equals(string.Empty))
			{
				continue;
			}
			
			int rid = int.Parse (rids[i]);
			
			// Resource heroes are queued with XP 1 and a gain of 1, then credited through
			// HeroDetailsItem.
			newHeroes.Add(new NewHeroData(rid, 1, 1));
			HeroDetailsItem.CreditResource (rid);
	    }
		
		for (int i = 0; i < hids.Length; i ++)
		{
			if (hids[i].Equals(string.Empty))
			{
				continue;
			}
			
			int hid = int.Parse (hids[i]);
			// The i-th XP entry is used as the gain for the i-th hero id, so both lists are read
			// by the same position.
			double heroXpGained = double.Parse (xpsStr[i]);
			
			// The current XP is captured before AddHeroXp, so the popup can show the value before
			// the gain.
			newHeroes.Add(new NewHeroData(hid, mainThread.GetHeroXp(hid), heroXpGained));
			
			mainThread.AddHeroXp(hid, heroXpGained);
	    }
		
		// Only while a get-heroes mini event is active and not yet complete. Points are summed
		// over every queued entry with an id of 1 or more: common 50, uncommon 125, rare 500,
		// legendary 2000. For example, one common and one rare give 550. Other rarities add
		// nothing.
		if (mainThread.HasMiniEvent() && !mainThread.IsMiniEventComplete() && mainThread.GetMiniEventType() == MiniEventSceneScript.MINI_EVENT_TYPE_GET_HEROES)
		{
			HeroDB heroDB = HeroDB.GetInstance ();
			
			int collected = 0;
			for (int i = 0; i < newHeroes.Count; i ++)
			{
				NewHeroData heroData = newHeroes[i];
				
				if (heroData.heroID < 1)
				{
					continue;   // skip move tokens
				}
				
				HeroData hData = heroDB.GetHeroData (heroData.heroID);
				
				switch (hData.rarity)
				{
					case HeroData.RARITY_COMMON:
						collected += 50;
						break;
					
					case HeroData.RARITY_UNCOMMON:
						collected += 125;
						break;
					
					case HeroData.RARITY_RARE:
						collected += 500;
						break;
					
					case HeroData.RARITY_LEGENDARY:
						collected += 2000;
						break;
				}
			}
			
			if (collected > 0)
			{
				// pass resource heroID -7 (move tokens) with xpGained being the amount of move tokens found
				newHeroes.Add(new NewHeroData(-7, 0, collected));
				// The entry with id -7 is added after the loop, so it is never counted toward its
				// own total.
				mainThread.AddItem (10001, collected);
			}
		}
		
		mainThread.SaveData ();
		
		// Starts the popup chain after the data is saved.
		ShowNewHero ();

		Refresh ();
	}
	
	/// <summary>
	/// Shared failure callback for both purchase requests. It clears the guard and shows the
	/// server's error text, or the unavailable message if the body is empty.
	/// </summary>
	private void OnPurchaseFail(WWW www)
	{
		mainThread.HideNowLoading ();
		
		bPurchasing = false;
		
		string outStr = www.text.Trim ();
		
		if (outStr == string.Empty)
		{
			mainThread.ShowError ("PURCHASE ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
			return;
		}
		
		JSONClass json = JSONNode.Parse (outStr).AsObject;
		
		mainThread.ShowError ("PURCHASE ERROR", "PURCHASE UNSUCCESSFUL", json["error"].Value);
	}
	
	public void OnFPCollect()
	{
		// Checks the cooldown locally first, using the same collect time that Refresh shows.
		if (mainThread.GetFPCollectIn () > 0)
		{
			mainThread.ShowError("COLLECT UNAVAILABLE", "FP COLLECT UNAVAILABLE", "Your free FRIEND POINTS is not yet available. Please try again later.");
			return;
		}
		
		if (bPurchasing)
		{
			return;
		}
		
		mainThread.ShowNowLoading();
		
		AssetManager.PlayClickSFX();
		bPurchasing = true;
		
		GameDataScript gameData = GameDataScript.GetInstance ();
		
		Dictionary<string, string> parameters = new Dictionary<string, string> ();
		parameters.Add ("id", gameData.GetPData("_id"));
		parameters.Add ("t", gameData.GetPData("_token"));
		parameters.Add ("c", "buy");
		
		gameData.POST("https://game-server.example/cotd/fp_collect.php", parameters, OnFPCollectSuccess, OnFPCollectFail);
	}
	
	/// <summary>
	/// Applies a free FP collect. It stores the new balance and the next cooldown, then shows a
	/// popup with the amount earned.
	/// </summary>
	private void OnFPCollectSuccess(WWW www)
	{
		mainThread.HideNowLoading ();
		
		bPurchasing = false;
		
		string outStr = www.text.Trim ();
		
		if (outStr == string.Empty)
		{
			mainThread.ShowError ("FP COLLECT ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
			return;
		}
		
		JSONClass json = JSONNode.Parse (outStr).AsObject;
		
		if (!json["error"].Value.Equals(string.Empty))
		{
			mainThread.ShowError ("FP COLLECT ERROR", "THERE WAS AN ERROR", json["error"].Value);
			return;
		}
		
		int fp = int.Parse(json["fp"].Value);
		int fpEarned = int.Parse(json["fpe"].Value);
		
		double fpLastRedeem = double.Parse (json["fplr"].Value);
		double fpCollectCooldown = double.Parse (json["fpt"].Value);
		double serverTime = double.Parse (json["syt"].Value);
		
		double localTime = MathLibrary.GetNowInSeconds ();
		double fpCollectTime = MathLibrary.AdjustToLocalTime (localTime, serverTime, fpLastRedeem);
		
		mainThread.SetFP (fp);
		mainThread.SetFPCollectData (fpCollectTime, fpCollectCooldown);
		mainThread.SaveData ();
		// Refresh runs before the popup opens, so the button already shows the new countdown
		// behind it.
		Refresh ();
		
		AssetManager assetManager = AssetManager.GetInstance ();
		
		BasicPopupScript basicPopup = BasicPopupScript.GetInstance ();
		basicPopup.popupIcon.sprite = assetManager.iconBooster;
		basicPopup.popupTitle.text = "FP COLLECTED";
		basicPopup.popupSubtitle.text = "GOT " + MainThread.formatLongCurrency(fpEarned) + " FRIEND POINTS";
		basicPopup.popupDesc.text = "Invite more friends to increase the amount of FRIEND POINTS you earn per each collect!";
		basicPopup.popupPortrait.sprite = assetManager.fpPhoto;
		// The popup is parented to this scene, and its scale and position are reset so it appears
		// centred.
		basicPopup.gameObject.transform.SetParent(gameObject.transform);
		basicPopup.gameObject.transform.localScale = Vector3.one;
		basicPopup.gameObject.transform.localPosition = Vector3.zero;
		
		basicPopup.Show(null, null);
		
		basicPopup.gameObject.SetActive (true);
		
		AssetManager.PlayAchievementSFX ();
	}
	
	/// <summary>
	/// Clears the shared guard, then shows the server's error text, or the unavailable message if
	/// the body is empty.
	/// </summary>
	private void OnFPCollectFail(WWW www)
	{
		mainThread.HideNowLoading ();
		
		bPurchasing = false;
		
		string outStr = www.text.Trim ();
		
		if (outStr == string.Empty)
		{
			mainThread.ShowError ("FP COLLECT ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
			return;
		}
		
		JSONClass json = JSONNode.Parse (outStr).AsObject;
		
		mainThread.ShowError ("FP COLLECT ERROR", "THERE WAS AN ERROR", json["error"].Value);
	}
	
	public void OnLeaveReview()
	{
		AssetManager.PlayClickSFX ();
		Application.OpenURL("market://details?id=com.examplestudio.cotd");
	}
	
	/// <summary>
	/// One queued popup entry. heroXp is the XP before the gain, and heroXpGained is the gain; for
	/// the -7 entry it holds the move-token points instead.
	/// </summary>
	public class NewHeroData
	{
		public int heroID;
		public double heroXp;
		public double heroXpGained;
		
		public NewHeroData(int heroID, double heroXp, double heroXpGained)
		{
			this.heroID = heroID;
			this.heroXp = heroXp;
			this.heroXpGained = heroXpGained;
		}
	}
}
