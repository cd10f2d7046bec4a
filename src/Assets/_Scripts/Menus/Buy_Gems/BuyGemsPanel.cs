/*
 * Runs the shop screen with two tabs, gem packs and items, and keeps its gem, energy and
 * battle-token readouts current by calling Refresh about once a second from Update. Awake creates
 * the tween handlers and caches MainThread before showing the gem tab, because the tab switchers
 * and FixedUpdate drive those handlers. Refresh also stacks the optional special-deal and
 * random-deal buttons above the gem pack buttons. Redeem spends gems on a shop item through a
 * server POST whose success and error callbacks clear the submitting flag, hide the loading
 * overlay and report the result.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.UI;

public class BuyGemsPanel : MonoBehaviour 
{
	/// <summary>
	/// Tab states; state starts at STATE_INIT (0), so the first ShowBuyGemsUI call from Awake plays
	/// no click sound.
	/// </summary>
	public const int STATE_INIT = 0;
	public const int STATE_BUY_GEMS = 1;
	public const int STATE_BUY_ITEMS = 2;

	public Text gemsText;
	public Text nextEnergyCounterText;
	public Text energyText;
	public Text tokensText;
	public Text tokensCounterText;

	public BuyGemsMenuItem buyItem1;
	public BuyGemsMenuItem buyItem2;
	public BuyGemsMenuItem buyItem3;
	public BuyGemsMenuItem buyItem4;
	public BuyGemsMenuItem buyItem5;
	public BuyGemsMenuItem buyItem6;

	public BuyGemsMenuItem specialDealButton;
	public Image specialDealButtonImage;
	public Text specialDealButtonTitle;
	public Text specialDealButtonDesc;
	
	public RandomDealGemsMenuItem randomDealButton;
	
	public Text specialDealExpireCounter;
	
	public GameObject buyGemButtonsContainer;
	public GameObject randomDealButtonContainer;
	
	public GameObject scrollCanvas;
	public GameObject buyGemsList;
	public GameObject buyItemsList;
	public Image buyGemsButton;
	public Image buyItemsButton; 
	public Sprite buttonOn;
	public Sprite buttonOff;

	private TweenHandler buyGemsListTweenHandler;
	private TweenHandler buyItemsListTweenHandler;

	/// <summary>
	/// Seconds during which OnBack is ignored; each tab switch sets it to 0.5, so a back tap right
	/// after switching tabs does nothing.
	/// </summary>
	private float backCounter = 0f;
	/// <summary>
	/// Starts at 1 so the first Update already passes the threshold and refreshes at once; after
	/// that it triggers a Refresh about once per second.
	/// </summary>
	private float counter = 1f;
	/// <summary>
	/// True while a shop request is in flight; Redeem returns early meanwhile, so a second tap
	/// cannot send a duplicate request.
	/// </summary>
	private bool bSubmitting = false;
	private MainThread mainThread;
	
	/// <summary>
	/// Remembers which item Redeem sent, because OnRedeemSuccess only receives the response and
	/// needs the ID to credit the item.
	/// </summary>
	private int curShopItemID = 0;

	private int state;

	void Awake()
	{
		Init();
		ShowBuyGemsUI();
	}

	public void Init()
	{
		if(buyGemsListTweenHandler == null)
		{
			buyGemsListTweenHandler = new TweenHandler(buyGemsList);
		}

		if(buyItemsListTweenHandler == null)
		{
			buyItemsListTweenHandler = new TweenHandler(buyItemsList);
		}

		if(mainThread == null)
		{
			mainThread = MainThread.GetInstance();
		}

		Refresh();
	}

	void Update()
	{
		// Any exception from the countdown or from Refresh is caught and dropped, so the timer
		// keeps running on later frames.
		try
		{
			if(backCounter > 0f) backCounter -= Time.deltaTime;
			counter += Time.deltaTime;

			if(counter > 1f)
			{
				this.counter = 0f;
				this.Refresh();
			}
		}
		catch(Exception)
		{

		}
	}

	void FixedUpdate()
	{
		if(buyGemsListTweenHandler != null)
			buyGemsListTweenHandler.FixedUpdate();

		if(buyItemsListTweenHandler != null)
			buyItemsListTweenHandler.FixedUpdate();
	}

	public void Refresh()
	{
		MainThread mainThread = MainThread.GetInstance();

		gemsText.text = "" + MainThread.formatLongCurrency(mainThread.GetGems());
		
		energyText.text = mainThread.GetEnergy() + "/" + mainThread.GetMaxEnergy();
		
		if(mainThread.GetEnergy() >= mainThread.GetMaxEnergy())
		{
			nextEnergyCounterText.text = "MAXED OUT";
		}
		else
		{
			nextEnergyCounterText.text ="NEXT IN " + MainThread.formatTinyTime(mainThread.GetNextEnergyIn());
		}
		
		
		mainThread.ComputeBattleTokens();
		tokensText.text = mainThread.GetBattleTokens() + "/" + MainThread.MAX_BATTLE_TOKENS;
		if(mainThread.GetBattleTokens() >= MainThread.MAX_BATTLE_TOKENS)
		{
			tokensCounterText.text = "MAXED OUT";
		}
		else
		{
			tokensCounterText.text = "NEXT IN " + MainThread.formatTinyTime(mainThread.GetNextBattleTokenIn());
		}
		
		// The first visible deal button sits at y -275, and each visible deal button pushes what
		// follows down by 250. With both deals shown, the random-deal container lands at -525 and
		// the gem buttons at -775; with neither shown, the gem buttons sit at -275.
		int posOffset = -275;
		
		if(BuyGemsPanel.HasSpecialDeal())
		{
			this.specialDealButton.gameObject.SetActive(true);
			// The remaining time is clamped to zero, so a deal that has just ended never shows a
			// negative countdown.
			this.specialDealExpireCounter.text = "Ends In: " + MainThread.formatBigTime(System.Math.Max(0d, GetSpecialDealExpiresIn()), true);
			posOffset -= 250;
		}
		else
		{
			this.specialDealButton.gameObject.SetActive(false);
		}
		
		this.randomDealButton.Refresh();
		
		// activeSelf is read after the random deal's Refresh, so the layout follows that button's
		// current visibility.
		if(randomDealButton.gameObject.activeSelf)
		{
			this.randomDealButtonContainer.transform.localPosition = new Vector2(0, posOffset);
			posOffset -= 250;
		}
		
		this.buyGemButtonsContainer.transform.localPosition = new Vector2(0, posOffset);

		
	}

	public static double GetSpecialDealExpiresIn()
	{
		// Seconds until the current special deal ends; the value goes negative once the end time
		// has passed, which HasSpecialDeal treats as no deal.
		return SpecialDealDB.GetInstance().GetCurrentSpecialDeal().endsOn - MathLibrary.GetNowInSeconds();
	}

	public void ShowBuyGemsUI()
	{
		if(state == STATE_BUY_GEMS) return;

		if(state != STATE_INIT)
		{
			AssetManager.PlayClickSFX();
		}

		this.state = BuyGemsPanel.STATE_BUY_GEMS;

		this.buyGemsButton.sprite = this.buttonOn;
		this.buyItemsButton.sprite = this.buttonOff;

		this.buyGemsList.gameObject.SetActive(true);
		this.buyItemsList.gameObject.SetActive(false);

		// The gem list is put at its original position offset by (400, 0), then tweened back over
		// 0.25 with transition style 1.
		this.buyGemsListTweenHandler.transition = 1;
		this.buyGemsListTweenHandler.moveDuration = 0.25f;
		this.buyGemsListTweenHandler.SetToOrigPos();
		this.buyGemsListTweenHandler.DisplacePos(400f, 0f);
		this.buyGemsListTweenHandler.GoToOrigPos();
		this.backCounter = 0.5f;
		
		this.buyItem1.Init();
		this.buyItem2.Init();
		this.buyItem3.Init();
		this.buyItem4.Init();
		this.buyItem5.Init();
		this.buyItem6.Init();

		if(BuyGemsPanel.HasSpecialDeal())
		{
			SpecialDealDB specialDealDB = SpecialDealDB.GetInstance();
			SpecialDealData specialDeal = specialDealDB.GetCurrentSpecialDeal();
			
			this.specialDealButtonImage.sprite = specialDealDB.GetBannerSprite(specialDeal.dealID);
			this.specialDealButtonTitle.text = specialDeal.title;
			this.specialDealButtonDesc.text = specialDeal.desc;
			// The deal's ID becomes the button's itemID before Init, so Init looks up this deal's
			// price; with no deal, Refresh hides the button and it keeps its previous itemID.
			this.specialDealButton.itemID = specialDeal.dealID;
		}

		this.specialDealButton.Init();
		this.randomDealButton.Init();
		
		this.Refresh();
	
	}

	public void ShowBuyItemsUI()
	{
		if(state == STATE_BUY_ITEMS) return;

		AssetManager.PlayClickSFX();

		this.state = BuyGemsPanel.STATE_BUY_ITEMS;

		this.buyGemsButton.sprite = this.buttonOff;
		this.buyItemsButton.sprite = this.buttonOn;
		
		this.buyGemsList.gameObject.SetActive(false);
		this.buyItemsList.gameObject.SetActive(true);

		this.buyItemsListTweenHandler.transition = 1;
		this.buyItemsListTweenHandler.moveDuration = 0.25f;
		this.buyItemsListTweenHandler.SetToOrigPos();
		this.buyItemsListTweenHandler.DisplacePos(400f, 0f);
		this.buyItemsListTweenHandler.GoToOrigPos();
		this.backCounter = 0.5f;
	}

	

	public void OnBack()
	{
		// Ignored while the tab-switch guard is still counting down.
		if(this.backCounter > 0f) return;

		AssetManager.PlayClickSFX();
		MainThread.GetInstance().GoToRoom();
	}

	public void HideUI()
	{
		if(this.buyGemsListTweenHandler != null)
			this.buyGemsListTweenHandler.Stop();

		if(this.buyItemsListTweenHandler != null)
			this.buyItemsListTweenHandler.Stop();

		this.gameObject.SetActive(false);
	}

	public void Redeem(int shopItemID)
	{
		if(bSubmitting) return;

		AssetManager assetManager = AssetManager.GetInstance();
		
		// The cost is checked locally first, so no request is sent when the balance is too low.
		if(mainThread.GetGems() < ShopMenuItem.GetCost(shopItemID))
		{
			AssetManager.PlayClickAltSFX();
			mainThread.AddNotification(
				new NotificationData(
					NotificationData.TYPE_ERROR,
					"NOT ENOUGH GEMS",
					assetManager.iconGem,
					assetManager.freeGemsPhoto,
					"REQUIRES " + MainThread.formatShortCurrency(ShopMenuItem.GetCost(shopItemID)) + " GEMS",
					"You need more gems to purchase this item."
				));

			return;
		}

		this.curShopItemID = shopItemID;
		
		bSubmitting = true;
		mainThread.ShowNowLoading();

		GameDataScript gameData = GameDataScript.GetInstance();
		Dictionary<string, string> param = new Dictionary<string, string>();
		
		param.Add("id",gameData.GetPData("_id"));
		param.Add("t",gameData.GetPData("_token"));
		param.Add("si",ShopMenuItem.GetSKU(shopItemID));
		
		// The player's id, token and the item's SKU go in the POST; either callback below clears
		// bSubmitting again.
		gameData.POST("https://game-server.example/cotd/shop.php", param, OnRedeemSuccess, OnRedeemError);
	}

	private void OnRedeemSuccess(WWW www)
	{
		bSubmitting = false;
		mainThread.HideNowLoading();

		string responseText = www.text.Trim();
		
		// An empty body is treated as an unreachable server.
		if(responseText == string.Empty)
		{
			mainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
			return;
		}
		JSONClass obj = JSON.Parse(responseText).AsObject;
		
		// A non-empty error field means the server rejected the purchase. The message is shown and
		// the panel tries to leave through OnBack, which does nothing while backCounter is still
		// positive.
		if(!obj["error"].Value.Equals(string.Empty))
		{
			mainThread.ShowError("CONNECTION ERROR", "THERE WAS AN ERROR", obj["error"].Value);
			OnBack();
			return;
		}
		
		// The server's gem count in g replaces the local balance rather than the cost being
		// subtracted here; the remembered item is then credited.
		int gems = int.Parse(obj["g"].Value);

		this.mainThread.SetGems(gems);
		ShopMenuItem.Credit(curShopItemID, this.gameObject);
	 }

	private void OnRedeemError(WWW www)
	{
		bSubmitting = false;
		mainThread.HideNowLoading();

		string responseText = www.text.Trim();
		
		// Unlike the success path, an empty body here leaves the panel, while a server error
		// message keeps the player on it.
		if(responseText == string.Empty)
		{
			mainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
			OnBack();
			return;
		}
		
		JSONClass obj = JSON.Parse(responseText).AsObject;
		mainThread.ShowError("CONNECTION ERROR", "THERE WAS AN ERROR", obj["error"].Value);
	}

	public static bool HasSpecialDeal()
	{
		SpecialDealDB specialDealDB = SpecialDealDB.GetInstance();
		// A deal counts only outside tutorial mode, when the player's last bought deal is not this
		// deal's product, and when now lies between startsOn and the end time.
		return !MainThread.GetInstance().IsTutorialMode()&& !MainThread.GetInstance().GetLastSpecialDealBought().Equals(specialDealDB.GetCurrentSpecialDeal().productID) &&
			(MathLibrary.GetNowInSeconds() >= specialDealDB.GetCurrentSpecialDeal().startsOn && GetSpecialDealExpiresIn() > 0);

	}

	public static bool HasRandomDeal()
	{
		// -1 from GetRandomDealItemID marks that no random deal exists.
		return RandomDealGemsMenuItem.GetRandomDealItemID() != -1;
	}
}
