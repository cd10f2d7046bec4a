/*
 * Shows the player's PvP standing and a list of opponents for one event, and handles refreshing
 * that list. SetTargets fills the rank bar, lays out pooled PvpTargetItem rows and computes when
 * the next free refresh is due. Update advances a local clock about once a second and relabels the
 * refresh button as free or paid. OnRefresh posts a free or gem-paid refresh and on success asks
 * the list scene to reload. Recon hands a chosen opponent's record to the duel scene's shared
 * battle data.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

public class PvpTargetListScript : MonoBehaviour
{
	/// <summary>
	/// Row i sits at ITEM_START_Y + ITEM_INTERVAL_Y * i, so row 3 lands at -450 + 3 * -110 = -780.
	/// </summary>
	public const int ITEM_START_Y = -450;
	public const int ITEM_INTERVAL_Y = -110;

	public ScrollRect currentListScrollRect;
	public GameObject currentListCanvas;
	public GameObject instructionObj;
	public GameObject playerRankInfoBar;

	public PvpListSceneScript pvpListScene;

	public Text refreshPaidCostText;
	public Text freeRefreshText;
	public Text refreshCounterText;
	
	public Text playerRankInfoUsernameText;
	public Text playerRankInfoPointsText;
	public Text playerRankInfoTierText;
	public Image playerRankInfoFillBar;

	private TweenHandler instructionObjTweenHandler;
	private TweenHandler playerRankInfoBarTweenHandler;
	private TweenHandler currentListCanvasTweenHandler;

	private bool bSubmitting = false;

	private int pvpEventID;

	/// <summary>
	/// Set by UpdateRefreshButton and read by OnRefresh to pick the free or paid request.
	/// </summary>
	private bool bFreeRefresh;
	/// <summary>
	/// Seconds on the local clock, seeded in SetTargets and advanced only by Update.
	/// </summary>
	private double localTime;
	private double nextRefresh;
	private int refreshCost;
	private float elapsedCounter;
	private SimpleJSON.JSONClass progressionRanks;
	private MainThread mainThread;

	private List<PvpTargetItem> items = new List<PvpTargetItem>();

	void Awake()
	{
		mainThread = MainThread.GetInstance();
	}

	/// <summary>
	/// Adds time in steps just over one second, such as 1.02 s, so localTime follows real time and
	/// the button label is redrawn about once a second. Any exception raised here is swallowed.
	/// </summary>
	void Update()
	{
		try
		{
			elapsedCounter += Time.deltaTime;
			if (elapsedCounter > 1)
			{
				localTime += elapsedCounter;
				elapsedCounter = 0;
				UpdateRefreshButton();
			}
		}
		catch (Exception)
		{
		}
	}

	void FixedUpdate()
	{
		if (instructionObjTweenHandler != null)
			instructionObjTweenHandler.FixedUpdate();
		if (playerRankInfoBarTweenHandler != null)
			playerRankInfoBarTweenHandler.FixedUpdate();
		if (currentListCanvasTweenHandler != null)
			currentListCanvasTweenHandler.FixedUpdate();
	}

	/// <summary>
	/// Fills the list only once: if any rows are already held it returns without changes. The tier
	/// search and the 0.35 minimum fill work as in PvpTargetItem.SetData.
	/// </summary>
	public void SetTargets(string username, int pvpEventID, int points, SimpleJSON.JSONClass targets, SimpleJSON.JSONClass progressionRanks, double systemTime, double lastRefresh, double refreshTimeout,
		int refreshCost)
	{
		if (items.Count > 0)
			return;

		this.pvpEventID = pvpEventID;
		this.refreshCost = refreshCost;
		this.progressionRanks = progressionRanks;

		playerRankInfoUsernameText.text = username.ToUpper();
		playerRankInfoPointsText.text = "" + MainThread.formatLongCurrency(points) + " POINTS";
		int currentRank = progressionRanks.Count + 1;
		int minPoints = 0;
		int maxPoints = points;
		for (int i = 0; i < progressionRanks.Count; i++)
		{
			int progressPointsReq = int.Parse(progressionRanks["r" + i].Value);
			if (points < progressPointsReq)
			{
				if (i > 0)
					minPoints = int.Parse(progressionRanks["r" + (i - 1)].Value);
				maxPoints = progressPointsReq;
				currentRank = i + 1;
				break;
			}
		}

		playerRankInfoFillBar.fillAmount = Mathf.Max(0.35f, 1f * (points - minPoints) / (maxPoints - minPoints));
		refreshPaidCostText.text = "" + refreshCost;
		playerRankInfoTierText.text = TeamData.GetPvpTierTitle(currentRank);
		// targets is read by index, so entries are taken in order. Each value is a record in the
		// colon-separated format that PvpTargetItem.SetData parses.
		for (int i = 0; i < targets.Count; i++)
		{
			PvpTargetItem item = PvpTargetItem.GetInstance();
			item.targetList = this;
			item.SetData(targets[i].Value, progressionRanks);
			item.transform.SetParent(currentListCanvas.transform);
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = new Vector2(0, ITEM_START_Y + ITEM_INTERVAL_Y * i);
			item.gameObject.SetActive(true);
			items.Add(item);
		}

		// The next free refresh is the last refresh passed through MathLibrary.AdjustToLocalTime
		// with the local and server times, plus the timeout. UpdateRefreshButton compares it with
		// localTime.
		localTime = MathLibrary.GetNowInSeconds();
		nextRefresh = MathLibrary.AdjustToLocalTime(localTime, systemTime, lastRefresh) + refreshTimeout;
		
		UpdateRefreshButton(); 
	}

	/// <summary>
	/// Once localTime reaches nextRefresh, the free label and AVAILABLE NOW are shown. Before that,
	/// the gem cost and the remaining time are shown.
	/// </summary>
	public void UpdateRefreshButton()
	{
		if (localTime >= nextRefresh)
		{
			bFreeRefresh = true;
			refreshPaidCostText.gameObject.SetActive(false);
			freeRefreshText.gameObject.SetActive(true);
			refreshCounterText.text = "AVAILABLE NOW";
		}
		else
		{
			bFreeRefresh = false;
			refreshPaidCostText.gameObject.SetActive(true);
			freeRefreshText.gameObject.SetActive(false);
			refreshCounterText.text = "FREE IN " + MainThread.formatBigTime(nextRefresh - localTime);
		}
	}

	/// <summary>
	/// Returns each row to the pool through HideUI; the items list itself keeps its entries.
	/// </summary>
	public void Cleanup()
	{
		for (int i = 0; i < items.Count; i++)
		{
			items[i].HideUI();
		}
	}

	/// <summary>
	/// Staggered entry, each part taking 0.25 s. The rank bar slides in from a displacement of (0,
	/// 400) at once and the instructions do the same after 0.25 s. The list fades in from (0, -100)
	/// after 0.5 s.
	/// </summary>
	public void Show()
	{
		if (instructionObjTweenHandler == null)
			instructionObjTweenHandler = new TweenHandler(instructionObj);
		if (playerRankInfoBarTweenHandler == null)
			playerRankInfoBarTweenHandler = new TweenHandler(playerRankInfoBar);
		if (currentListCanvasTweenHandler == null)
			currentListCanvasTweenHandler = new TweenHandler(currentListCanvas);

		currentListScrollRect.normalizedPosition = new Vector2(0, 1);

		playerRankInfoBarTweenHandler.transition = 1;
		playerRankInfoBarTweenHandler.moveDuration = 0.25f;
		playerRankInfoBarTweenHandler.SetToOrigPos();
		playerRankInfoBarTweenHandler.DisplacePos(0, 400);
		playerRankInfoBarTweenHandler.GoToOrigPos();
		playerRankInfoBar.gameObject.SetActive(true);
		
		instructionObjTweenHandler.SetDelay(0.25f);
		instructionObjTweenHandler.transition = 1;
		instructionObjTweenHandler.moveDuration = 0.25f;
		instructionObjTweenHandler.SetToOrigPos();
		instructionObjTweenHandler.DisplacePos(0, 400);
		instructionObjTweenHandler.GoToOrigPos();
		
		currentListCanvasTweenHandler.SetDelay(0.5f);
		currentListCanvasTweenHandler.transition = 1;
		currentListCanvasTweenHandler.SetAlpha(0);
		currentListCanvasTweenHandler.SetTargetAlpha(1, 0.25f);
		currentListCanvasTweenHandler.moveDuration = 0.25f;
		currentListCanvasTweenHandler.SetToOrigPos();
		currentListCanvasTweenHandler.DisplacePos(0, -100);
		currentListCanvasTweenHandler.GoToOrigPos();
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Writes into the static PvpBattleData held by DuelSceneScript before switching scenes, so the
	/// duel scene reads the opponent record, event id and rank thresholds from there.
	/// </summary>
	public void Recon(string targetData)
	{
		PvpBattleData pvpBattleData = DuelSceneScript.PVP_BATTLE_DATA;
		pvpBattleData.SetData(targetData, pvpEventID, progressionRanks);
		pvpListScene.GoToPvpDuel();
	}

	/// <summary>
	/// Routes to the free request once the timer has run out, and to the paid one otherwise.
	/// </summary>
	public void OnRefresh()
	{
		if (bSubmitting)
			return;
		if (bFreeRefresh)
			OnNormalRefresh();
		else
			OnPaidRefresh();
	}

	/// <summary>
	/// Checks gems locally before posting; the request differs from the free one only by the extra
	/// p=1.
	/// </summary>
	public void OnPaidRefresh()
	{
		if (bSubmitting)
			return;
		if (mainThread.GetGems() < refreshCost)
		{
			mainThread.ShowError("REFRESH ERROR", "NOT ENOUGH GEMS", "You don't have enough gems to refresh your target list.");
			return;
		}

		mainThread.ShowNowLoading();

		bSubmitting = true;

		GameDataScript gameData = GameDataScript.GetInstance();
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("id", gameData.GetPData("_id"));
		data.Add("t", gameData.GetPData("_token"));
		data.Add("pvpeid", "" + pvpEventID);
		data.Add("p", "1");
		gameData.POST("https://game-server.example/api/pvp_refresh.php", data, OnRefreshSuccess, OnRefreshError);
	}

	public void OnNormalRefresh()
	{
		if (bSubmitting)
			return;

		mainThread.ShowNowLoading();

		bSubmitting = true;

		GameDataScript gameData = GameDataScript.GetInstance();
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("id", gameData.GetPData("_id"));
		data.Add("t", gameData.GetPData("_token"));
		data.Add("pvpeid", "" + pvpEventID);
		gameData.POST("https://game-server.example/api/pvp_refresh.php", data, OnRefreshSuccess, OnRefreshError);
	}

	/// <summary>
	/// On success the whole list scene is reloaded through pvpListScene.Reload instead of the rows
	/// being updated here.
	/// </summary>
	private void OnRefreshSuccess(WWW www)
	{
		mainThread.HideNowLoading();

		string str = www.text.Trim();

		if (str == string.Empty)
		{
			OnRefreshError(null);
			return;
		}

		SimpleJSON.JSONClass o = SimpleJSON.JSONNode.Parse(str).AsObject;

		// A server error clears the guard and shows the message, leaving the current list in
		// place.
		if (!o["error"].Value.Equals(string.Empty))
		{
			bSubmitting = false;
			mainThread.ShowError("REFRESH ERROR", "FAILED TO REFRESH TARGETS", o["error"].Value);
			return;
		}

		int gems = int.Parse(o["g"].Value);
		bSubmitting = false;
		pvpListScene.Reload();
	}

	/// <summary>
	/// Also handles empty bodies, and clears the guard so another refresh can be tried.
	/// </summary>
	private void OnRefreshError(WWW data)
	{
		bSubmitting = false;
		mainThread.HideNowLoading();
		mainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet " +
		                     "connection, or try again later.");
	}
}
