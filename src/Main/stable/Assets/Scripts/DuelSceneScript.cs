/*
 * Runs the PVP duel screen against the target held in the static PVP_BATTLE_DATA, which must be
 * set before the scene starts because Start reads it at once. The Cripple and Attack buttons each
 * spend battle tokens: PvpBattleData decides the outcome locally, and the outcome is then posted
 * to the server. The server's reply sets tokens, points and unclaimed rewards in MainThread.
 * Attack results also move the win counters that drive the health bars and the button set. The
 * bSubmitting flag and backCounter together keep one request in flight and debounce repeated taps.
 * A gem-paid token refill is offered whenever an action lacks tokens.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using SimpleJSON;
using UnityEngine.Purchasing;

public class DuelSceneScript : MonoBehaviour
{
	/// <summary>
	/// Either side is beaten after this many lost rounds; it is a float so the health-bar division
	/// is not integer division.
	/// </summary>
	public const float WINS_FOR_VICTORY = 3f;

	public Animator duelActionResultsPanel;
	public Text actionLabel;
	public GameObject crippleButton;
	public GameObject attackButton;
	public GameObject fleeButton;
	public GameObject returnButton;
	public GameObject retreatButton;
	public Text actionBattlePointsEarnedText;
	public Text battlePointsText;
	public Text gemsText;
	public Text energyText;
	public Text nextEnergyCounterText;
	public Text tokensText;
	public Text tokensCounterText;
	public Text playerUsernameText;
	public Text playerTierText;
	public Image playerHealthBar;
	public Image playerHero1;
	public Image playerHero2;
	public Image playerHero2Frame;
	public Image playerHero3;
	public Image playerHero3Frame;
	public Image playerHero4;
	public Image playerHero4Frame;
	public Text playerStatus;
	public Text targetUsernameText;
	public Text targetTierText;
	public Image targetHealthBar;
	public Image targetHero1;
	public Image targetHero2;
	public Image targetHero2Frame;
	public Image targetHero3;
	public Image targetHero3Frame;
	public Image targetHero4;
	public Image targetHero4Frame;
	public Text targetStatus;

	private MainThread mainThread;
	public static PvpBattleData PVP_BATTLE_DATA = new PvpBattleData();
	/// <summary>
	/// Debounce timer: it starts at 1 second so taps are ignored right after the scene opens, and
	/// every action or back press sets it to 0.5 seconds.
	/// </summary>
	private float backCounter = 1f;
	private float refreshCounter;

	private TweenHandler duelActionResultsPanelTweenHandler;

	private Boolean bSubmitting;
	private Boolean bActionSuccess;

	void Start()
	{
		mainThread = MainThread.GetInstance();
		HeroDB heroDB = HeroDB.GetInstance();
		TeamData teamData = mainThread.GetTeamData();

		// Writes the clamp back into the shared team data, so hero slot 1 always has a portrait to
		// show.
		if(teamData.heroID1 < 1)
		{
			teamData.heroID1 = 1;
		}

		playerUsernameText.text = mainThread.GetUsername().ToUpper();
		playerTierText.text = TeamData.GetPvpTierTitle(PVP_BATTLE_DATA.playerTier);
		playerHero1.sprite = HeroDB.GetHeroPortraitInvade(teamData.heroID1);
		playerHero1.SetNativeSize();

		// Slots 2 to 4 are drawn only when a hero is assigned, and an empty slot keeps the
		// prefab's sprites.
		if(teamData.heroID2 > 0)
		{
			HeroData heroData = heroDB.GetHeroData(teamData.heroID2);
			playerHero2.sprite = HeroDB.GetHeroPortrait(teamData.heroID2);
			playerHero2Frame.sprite = HeroDB.GetHeroFrame(heroData.rarity);
		}

		if(teamData.heroID3 > 0)
		{
			HeroData heroData = heroDB.GetHeroData(teamData.heroID3);
			playerHero3.sprite = HeroDB.GetHeroPortrait(teamData.heroID3);
			playerHero3Frame.sprite = HeroDB.GetHeroFrame(heroData.rarity);
		}

		if(teamData.heroID4 > 0)
		{
			HeroData heroData = heroDB.GetHeroData(teamData.heroID4);
			playerHero4.sprite = HeroDB.GetHeroPortrait(teamData.heroID4);
			playerHero4Frame.sprite = HeroDB.GetHeroFrame(heroData.rarity);
		}

		targetUsernameText.text = PVP_BATTLE_DATA.targetUsername.ToUpper();
		targetTierText.text = TeamData.GetPvpTierTitle(PVP_BATTLE_DATA.targetTier);
		targetHero1.sprite = HeroDB.GetHeroPortraitInvade(PVP_BATTLE_DATA.heroID1);
		targetHero1.SetNativeSize();

		if(PVP_BATTLE_DATA.heroID2 > 0)
		{
			HeroData heroData = heroDB.GetHeroData(PVP_BATTLE_DATA.heroID2);
			targetHero2.sprite = HeroDB.GetHeroPortrait(PVP_BATTLE_DATA.heroID2);
			targetHero2Frame.sprite = HeroDB.GetHeroFrame(heroData.rarity);
		}

		if(PVP_BATTLE_DATA.heroID3 > 0)
		{
			HeroData heroData = heroDB.GetHeroData(PVP_BATTLE_DATA.heroID3);
			targetHero3.sprite = HeroDB.GetHeroPortrait(PVP_BATTLE_DATA.heroID3);
			targetHero3Frame.sprite = HeroDB.GetHeroFrame(heroData.rarity);
		}

		if(PVP_BATTLE_DATA.heroID4 > 0)
		{
			HeroData heroData = heroDB.GetHeroData(PVP_BATTLE_DATA.heroID4);
			targetHero4.sprite = HeroDB.GetHeroPortrait(PVP_BATTLE_DATA.heroID4);
			targetHero4Frame.sprite = HeroDB.GetHeroFrame(heroData.rarity);
		}

		PVP_BATTLE_DATA.Recon();
		playerStatus.text = PVP_BATTLE_DATA.status;
		targetStatus.text = PVP_BATTLE_DATA.targetStatus;

		Refresh();

		duelActionResultsPanelTweenHandler = new TweenHandler(duelActionResultsPanel.gameObject);
		duelActionResultsPanel.gameObject.SetActive(false);
	}

	void Update()
	{
		try
		{
			// Exceptions are swallowed so a failed refresh does not stop the timers on later
			// frames.
			if(backCounter > 0)
			{
				backCounter -= Time.deltaTime;
			}

			refreshCounter += Time.deltaTime;

			// Counters and bars are redrawn about once per second rather than every frame.
			if(refreshCounter > 1)
			{
				refreshCounter = 0;

				Refresh();
			}
		}
		catch(Exception)
		{
		
		}
	}

	void FixedUpdate()
	{
		if(duelActionResultsPanelTweenHandler != null)
		{
			duelActionResultsPanelTweenHandler.FixedUpdate();
		}
	}

	void Refresh()
	{
		battlePointsText.text = "" + MainThread.formatLongCurrency(mainThread.GetBattlePoints());
		gemsText.text = "" + MainThread.formatLongCurrency(mainThread.GetGems());

		energyText.text = mainThread.GetEnergy() + "/" + mainThread.GetMaxEnergy();

		if(mainThread.GetEnergy() >= mainThread.GetMaxEnergy())
		{
			nextEnergyCounterText.text = "MAXED OUT";
		}
		else
		{
			nextEnergyCounterText.text = "NEXT IN " + MainThread.formatTinyTime(mainThread.GetNextEnergyIn());
		}

		// Recomputes regenerated tokens before they are displayed, so the count and the countdown
		// agree.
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

		// Example: with winsAgainstPlayer = 1, the player bar fills to (3-1)/3 ≈ 0.67, and at 3 it
		// is empty.
		playerHealthBar.fillAmount = (WINS_FOR_VICTORY - PVP_BATTLE_DATA.winsAgainstPlayer) / WINS_FOR_VICTORY;
		targetHealthBar.fillAmount = (WINS_FOR_VICTORY - PVP_BATTLE_DATA.winsAgainstTarget) / WINS_FOR_VICTORY;

		// The player's defeat is checked first, so if both counters reached 3, only Retreat is
		// shown.
		if(PVP_BATTLE_DATA.winsAgainstPlayer >= WINS_FOR_VICTORY)
		{
			crippleButton.gameObject.SetActive(false);
			attackButton.gameObject.SetActive(false);
			fleeButton.gameObject.SetActive(false);
			returnButton.gameObject.SetActive(false);
			retreatButton.gameObject.SetActive(true);
		}
		else if(PVP_BATTLE_DATA.winsAgainstTarget >= WINS_FOR_VICTORY)
		{
			crippleButton.gameObject.SetActive(false);
			attackButton.gameObject.SetActive(false);
			fleeButton.gameObject.SetActive(false);
			returnButton.gameObject.SetActive(true);
			retreatButton.gameObject.SetActive(false);
		}
		else
		{
			crippleButton.gameObject.SetActive(true);
			attackButton.gameObject.SetActive(true);
			fleeButton.gameObject.SetActive(true);
			returnButton.gameObject.SetActive(false);
			retreatButton.gameObject.SetActive(false);
		}
	}

	public PvpBattleData GetPvpBattleData()
	{
		return PVP_BATTLE_DATA;
	}

	public void SetPvpBattleData(PvpBattleData battleData)
	{
		PVP_BATTLE_DATA = battleData;
	}

	public void OnCripple()
	{
		if(bSubmitting)
		{
			return;
		}

		if(backCounter > 0)
		{
			return;
		}

		// Cripple costs 5 tokens; when the player has fewer, the refill prompt is offered instead
		// of submitting.
		if(mainThread.GetBattleTokens() < 5)
		{
			ConfirmTokenRefill();
			return;
		}

		//going to the battle
		mainThread.ShowNowLoading();

		//submit
		bSubmitting = true;
		backCounter = 0.5f;
		// The outcome is rolled on the client, and only the win flag w is sent to the server.
		bActionSuccess = PVP_BATTLE_DATA.Cripple();
		
		GameDataScript gameData = GameDataScript.GetInstance();
		Dictionary<string, string> parms = new Dictionary<string, string>();

		parms.Add("id", gameData.GetPData("_id"));
		parms.Add("t", gameData.GetPData("_token"));
		parms.Add("pvpeid", "" + PVP_BATTLE_DATA.pvpEventID);
		parms.Add("tid", "" + PVP_BATTLE_DATA.targetUserID);
		parms.Add("w", "" + (bActionSuccess ? 1 : 0));

		gameData.POST("https://game-server.example/cotd/pvp_cripple.php", parms, OnCrippleResultsSuccess, OnCrippleResultsFail);
	}

	private void OnCrippleResultsSuccess(WWW www)
	{
		//hide loading in any case
		mainThread.HideNowLoading();
		bSubmitting = false;

		string data = www.text.Trim();

		// An empty body is handled the same as a connection failure.
		if(data == string.Empty)
		{
			OnCrippleResultsFail(null);
			return;
		}
		
		MainThread mThread = MainThread.GetInstance();
		JSONClass dataNode = JSONNode.Parse(data).AsObject;
		
		if(!dataNode["error"].Value.Equals(string.Empty))
		{
			mThread.ShowError("CRIPPLE FAILED", "CRIPPLE INTERRUPTED", dataNode["error"].Value);
			return;
		}

		int battlePointsEarned = int.Parse(dataNode["p"].Value);
		int pointsEarned = int.Parse(dataNode["pe"].Value);
		int playerWins = int.Parse(dataNode["w"].Value);

		int battleTokens = int.Parse(dataNode["bt"].Value);
		double serverTime = double.Parse(dataNode["st"].Value);
		double lastTime = double.Parse(dataNode["lt"].Value);
		int nextTokenTimeout = int.Parse(dataNode["tt"].Value);

		double timeAtStart = MathLibrary.GetNowInSeconds();

		// The token regeneration time is converted from server time to local time, so the local
		// countdown stays consistent.
		double localTime = MathLibrary.AdjustToLocalTime(timeAtStart, serverTime, lastTime);
		bool hasUnclaimedRewards = int.Parse(dataNode["ur"].Value) > 0;

		mThread.SetBattleTokens(battleTokens, localTime, nextTokenTimeout);
		// The value under p replaces the stored battle points outright; pe is only the gain shown
		// in the panel.
		mThread.SetBattlePoints(battlePointsEarned);
		
		if(hasUnclaimedRewards)
		{
			mThread.SetHasUnclaimedRewards(true);
		}

		actionBattlePointsEarnedText.text = "+" + pointsEarned;
		playerStatus.text = PVP_BATTLE_DATA.status;
		targetStatus.text = PVP_BATTLE_DATA.targetStatus;
		actionLabel.text = "CRIPPLE";

		// The panel starts transparent, and the played animation is expected to fade it in.
		duelActionResultsPanelTweenHandler.SetAlpha(0);
		duelActionResultsPanel.gameObject.SetActive(true);

		if(bActionSuccess)
		{
			actionLabel.color = Color.green;
			duelActionResultsPanel.Play("DuelActionResultsSuccess");
		}
		else
		{
			actionLabel.color = Color.red;
			duelActionResultsPanel.Play("DuelActionResultsFail");
		}

		Refresh();

		mThread.SaveData();
		AssetManager.PlayExplosionSFX();
	}

	private void OnCrippleResultsFail(WWW www)
	{
		//hide loading in any case
		mainThread.HideNowLoading();
		bSubmitting = false;

		mainThread.ShowError("CRIPPLE FAILED", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
	}

	public void OnAttack()
	{
		if(bSubmitting)
		{
			return;
		}

		if(backCounter > 0)
		{
			return;
		}

		// Attack costs 10 tokens, twice the cost of Cripple.
		if(mainThread.GetBattleTokens() < 10)
		{
			ConfirmTokenRefill();
			return;
		}

		//going to the battle
		mainThread.ShowNowLoading();

		//submit
		bSubmitting = true;
		backCounter = 0.5f;
		bActionSuccess = PVP_BATTLE_DATA.Attack();

		GameDataScript gameData = GameDataScript.GetInstance();
		Dictionary<string, string> parms = new Dictionary<string, string>();

		parms.Add("id", gameData.GetPData("_id"));
		parms.Add("t", gameData.GetPData("_token"));
		parms.Add("pvpeid", "" + PVP_BATTLE_DATA.pvpEventID);
		parms.Add("tid", "" + PVP_BATTLE_DATA.targetUserID);
		parms.Add("w", "" + (bActionSuccess ? 1 : 0));
		// Unlike Cripple, Attack also sends the player's team data string.
		parms.Add("d", mainThread.GetPvpTeamDataString());

		gameData.POST("https://game-server.example/cotd/pvp_attack.php", parms, OnAttackResultsSuccess, OnAttackResultsFail);
	}

	private void OnAttackResultsSuccess(WWW www)
	{
		//hide loading in any case
		mainThread.HideNowLoading();
		bSubmitting = false;

		string data = www.text.Trim();

		if(data == string.Empty)
		{
			OnAttackResultsFail(null);
			return;
		}
		
		MainThread mThread = MainThread.GetInstance();
		JSONClass dataNode = JSONNode.Parse(data).AsObject;
		
		if(!dataNode["error"].Value.Equals(string.Empty))
		{
			mThread.ShowError("ATTACK FAILED", "ATTACK INTERRUPTED", dataNode["error"].Value);
			return;
		}

		int battlePointsEarned = int.Parse(dataNode["p"].Value);
		int pointsEarned = int.Parse(dataNode["pe"].Value);

		int playerWins = int.Parse(dataNode["w"].Value);

		int battleTokens = int.Parse(dataNode["bt"].Value);
		double serverTime = double.Parse(dataNode["st"].Value);
		double lastTime = double.Parse(dataNode["lt"].Value);
		int nextTokenTimeout = int.Parse(dataNode["tt"].Value);

		double timeAtStart = MathLibrary.GetNowInSeconds();
		
		double localTime = MathLibrary.AdjustToLocalTime(timeAtStart, serverTime, lastTime);

		bool hasUnclaimedRewards = int.Parse(dataNode["ur"].Value) > 0;

		// Move-token notifications are raised only when the response has an mtf field with a
		// positive count.
		if(dataNode["mtf"] != null)
		{
			int moveTokensFound = int.Parse(dataNode["mtf"].Value);
			
			//check for special event items
			if(moveTokensFound > 0)
			{
				AssetManager assetManager = AssetManager.GetInstance();
				mThread.AddNotification(new NotificationData(NotificationData.TYPE_REWARD, "GOT MOVE TOKENS", assetManager.iconEventPoints, assetManager.moveTokensPhoto, "FOUND " + MainThread.formatLongCurrency(moveTokensFound) + " MOVE TOKENS", "Use these tokens to move around the map in the <color=#FF00FF>Biker's Revenge Event!</color>"));
				moveTokensFound = 0;
			}
		}

		mThread.SetBattleTokens(battleTokens, localTime, nextTokenTimeout);
		mThread.SetBattlePoints(battlePointsEarned);
		
		if(hasUnclaimedRewards)
		{
			mThread.SetHasUnclaimedRewards(true);
		}

		actionBattlePointsEarnedText.text = "+" + pointsEarned;
		playerStatus.text = PVP_BATTLE_DATA.status;
		targetStatus.text = PVP_BATTLE_DATA.targetStatus;
		actionLabel.text = "ATTACK";

		duelActionResultsPanelTweenHandler.SetAlpha(0);
		duelActionResultsPanel.gameObject.SetActive(true);

		// Only Attack results change the win counters; Cripple changes just the statuses and
		// points.
		if(bActionSuccess)
		{
			PVP_BATTLE_DATA.winsAgainstTarget++;

			actionLabel.color = Color.green;

			if(PVP_BATTLE_DATA.winsAgainstTarget >= WINS_FOR_VICTORY)
			{
				duelActionResultsPanel.Play("DuelActionResultsVictory");

				// The equality check grants the gas-siphon bonus only on the win that reaches
				// victory, not on any later one.
				if(PVP_BATTLE_DATA.winsAgainstTarget == WINS_FOR_VICTORY)
				{
					TeamData teamData = mThread.GetTeamData();

					if(teamData.HasPower(HeroData.POWER_GAS_SIPHON))
					{
						int gain = (int)teamData.GetPowerValue(HeroData.POWER_GAS_SIPHON);

						// The gain is capped at the missing energy: with 95 of 100 energy and a
						// gain of 10, only 5 is added, and never less than 0.
						if(mThread.GetEnergy() + gain > mThread.GetMaxEnergy())
						{
							gain = Mathf.Max(0, (int)(mThread.GetMaxEnergy() - mThread.GetEnergy()));
						}

						mThread.AddEnergy(gain);

						mThread.SaveData();
					}
				}
			}
			else
			{
				duelActionResultsPanel.Play("DuelActionResultsSuccess");
			}
			
		}
		else
		{
			PVP_BATTLE_DATA.winsAgainstPlayer++;

			actionLabel.color = Color.red;
			duelActionResultsPanel.Play("DuelActionResultsFail");
		}

		Refresh();

		mThread.SaveData();
		AssetManager.PlayGunfireSFX();
	}

	private void OnAttackResultsFail(WWW www)
	{
		//hide loading in any case
		mainThread.HideNowLoading();
		bSubmitting = false;

		mainThread.ShowError("ATTACK FAILED", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
	}

	public void OnFlee()
	{
		OnBack();
	}

	/// <summary>
	/// Closes the results panel; once either side has reached the victory count, it leaves the duel
	/// instead.
	/// </summary>
	public void OnContinue()
	{
		if(backCounter > 0)
		{
			return;
		}

		if(PVP_BATTLE_DATA.winsAgainstPlayer >= WINS_FOR_VICTORY || PVP_BATTLE_DATA.winsAgainstTarget >= WINS_FOR_VICTORY)
		{
			OnBack();
			return;
		}

		duelActionResultsPanel.gameObject.SetActive(false);
	}

	public void OnBack()
	{
		if(backCounter > 0)
		{
			return;
		}

		backCounter = 0.5f;

		MainThread mThread = MainThread.GetInstance();
		mThread.GoToPvpList();
		AssetManager.PlayClickSFX();
	}

	public void ConfirmTokenRefill()
	{
		// The refill needs at least 25 gems; with fewer, only an error is shown, with no purchase
		// option.
		if(mainThread.GetGems() >= 25)
		{
			AssetManager.PlayClickAltSFX();
			AssetManager assetManager = AssetManager.GetInstance();
			BasicConfirmPopupScript popup = BasicConfirmPopupScript.GetInstance();
			popup.popupTitle.text = "OUT OF TOKENS";
			popup.popupIcon.sprite = assetManager.iconGem;
			popup.popupPortrait.sprite = assetManager.battleTokenPhoto;
			popup.popupSubtitle.text = "PURCHASE A TOKEN REFILL?";
			popup.confirmButtonText.text = "REFILL";
			popup.declineButtonText.text = "DECLINE";
			popup.popupDesc.text = "You are out of Battle Tokens. Would you like to spend <color=#FF00FF>25 GEMS</color> to refill your tokens?";
			popup.cancelButton.SetActive(false);
			// The popup is parented under this screen, and its confirm button runs
			// PurchaseTokenRefill.
			popup.transform.parent = gameObject.transform;
			popup.gameObject.SetActive(true);
			popup.Show(PurchaseTokenRefill, null, null);
		}
		else
		{
			mainThread.ShowError("OUT OF TOKENS", "NOT ENOUGH TOKENS", "You don't have enough tokens for this action. Battle Tokens will recover over time.");
		}
	}

	private void PurchaseTokenRefill()
	{
		// Blocks Cripple and Attack until the shop response arrives.
		bSubmitting = true;
		mainThread.ShowNowLoading();

		GameDataScript gameData = GameDataScript.GetInstance();
		Dictionary<string, string> parms = new Dictionary<string, string>();
		
		parms.Add("id", gameData.GetPData("_id"));
		parms.Add("t", gameData.GetPData("_token"));
		// Shop item 7 is the token refill, and the same index is credited on success.
		parms.Add("si", ShopMenuItem.GetSKU(7));
		
		gameData.POST("https://game-server.example/cotd/shop.php", parms, OnPurchaseTokenRefillSuccess, OnPurchaseTokenRefillFail);
	}

	private void OnPurchaseTokenRefillSuccess(WWW www)
	{
		bSubmitting = false;
		//hide loading in any case
		mainThread.HideNowLoading();
		
		string data = www.text.Trim();
		
		if(data == string.Empty)
		{
			mainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
			return;
		}

		JSONClass dataNode = JSONNode.Parse(data).AsObject;
		
		if(!dataNode["error"].Value.Equals(string.Empty))
		{
			mainThread.ShowError("CONNECTION ERROR", "THERE WAS AN ERROR", dataNode["error"].Value);
			OnBack();
			return;
		}

		// The gem balance comes from the server after the purchase rather than being reduced
		// locally.
		int currentGems = int.Parse(dataNode["g"].Value);
		
		mainThread.SetGems(currentGems);
		
		ShopMenuItem.Credit(7, gameObject);
	}

	private void OnPurchaseTokenRefillFail(WWW www)
	{
		bSubmitting = false;
		//hide loading in any case
		mainThread.HideNowLoading();
		
		// An empty failure body is treated as no connection and leaves the duel; otherwise the
		// server's error text is shown.
		string data = www.text.Trim();
		
		if(data == string.Empty)
		{
			mainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
			OnBack();
			return;
		}
		
		JSONClass dataNode = JSONNode.Parse(data).AsObject;
		
		mainThread.ShowError("CONNECTION ERROR", "THERE WAS AN ERROR", dataNode["error"].Value);
	}
}
