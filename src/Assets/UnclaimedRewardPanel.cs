/*
 * Shows the player's unclaimed rewards and lets them claim one reward or all of them. On the first
 * ShowUI, Init fetches the list from the server. The success handler sets the wallet, rebuilds the
 * pooled rows, shows the panel and marks it initialized. Each claim request ends with a re-fetch,
 * so the rows and balances are always redrawn from the server's answer. bSubmitting allows one
 * request at a time. Hero rewards wait in two parallel lists until Show opens them as popups.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;



public class UnclaimedRewardPanel : MonoBehaviour
{
	/// <summary>
	/// Row n sits at y = ITEM_START_Y - ITEM_INTERVAL_Y * n, so row 2 is at -255 - 270 = -525.
	/// </summary>
	public const int ITEM_START_Y = -255;
	public const int ITEM_INTERVAL_Y = 135;

	public MoreOptionsPanel moreOptionsPanel;
	public Text gemsText;
	public Text eliteTokensText;
	public Text superTokensText;
	public Text fpText;
	public GameObject scrollCanvas;
    public ScrollRect container;
	public GameObject descriptionObj;

	/// <summary>
	/// Kept in step with lastHeroIDQtyObtained: the same index holds a hero id and its quantity.
	/// </summary>
	public List<int> lastHeroIDObtained = new List<int>();	// list of all hero's obtained through claiming a reward
	public List<int> lastHeroIDQtyObtained = new List<int>();	// list of all qty obtained per hero id reward claim

	private MainThread mainThread;
	private TweenHandler scrollCanvasTweenHandler;
	private TweenHandler descriptionObjTweenHandler;


	private bool bInit = false;		// has the panel been initialized yet?
	private bool bSubmitting = false;	// prevent further operations b/c panel is still processing and loading data

	private List<UnclaimedRewardItem> items;


	
	/// <summary>
	/// The tween handlers have no update of their own, so this advances them every physics step.
	/// </summary>
	public void FixedUpdate()
	{
		if (scrollCanvasTweenHandler != null)
			scrollCanvasTweenHandler.FixedUpdate();
		if (descriptionObjTweenHandler != null)
			descriptionObjTweenHandler.FixedUpdate();
	}

	// public
	public void ShowUI()
	{
		// bInit becomes true only after a successful fetch, so after a failed fetch the next open
		// runs Init again.
		if (bInit)
			Show();
		else
			Init();
	}

	// private
	private void Show()
	{
		if (scrollCanvasTweenHandler == null)
		{
			scrollCanvasTweenHandler = new TweenHandler(scrollCanvas);
			descriptionObjTweenHandler = new TweenHandler(descriptionObj);
			descriptionObjTweenHandler.ResetOrigPos();
		}

		// Scrolls the list back to the top.
		container.normalizedPosition = new Vector2(0, 1);
		// The canvas height grows with the row count. For 3 rows it is 545 + 405 = 950.
		scrollCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 545 + Mathf.Abs(ITEM_INTERVAL_Y * items.Count));

		// description obj
		descriptionObjTweenHandler.transition = 1;
		descriptionObjTweenHandler.moveDuration = 0.25f;
		descriptionObjTweenHandler.SetToOrigPos();
		descriptionObjTweenHandler.DisplacePos(0, 200);
		descriptionObjTweenHandler.GoToOrigPos();

		// canvas
		scrollCanvasTweenHandler.SetDelay(0.15f);
		scrollCanvasTweenHandler.ResetOrigPos();
		scrollCanvasTweenHandler.SetToOrigPos();
		scrollCanvasTweenHandler.transition = 1;
		scrollCanvasTweenHandler.moveDuration = 0.5f;
		scrollCanvasTweenHandler.SetAlpha(0);
		scrollCanvasTweenHandler.SetTargetAlpha(1, 0.5f);
		// The canvas starts 100 units to the left and fully transparent. After a 0.15 s delay it
		// slides back while fading in, and the description header drops in from 200 units above.
		scrollCanvasTweenHandler.DisplacePos(-100, 0);
		scrollCanvasTweenHandler.GoToOrigPos();


        // Shows the first queued hero reward, if any. Popups for later heroes follow one after
        // another.
        ShowNewHero();

		gameObject.SetActive(true);
	}

	public void Refresh()
	{
		gemsText.text = string.Empty + MainThread.formatLongCurrency(mainThread.GetGems());
		fpText.text = string.Empty + MainThread.formatLongCurrency(mainThread.GetFP());
		eliteTokensText.text = string.Empty + MainThread.formatLongCurrency(mainThread.GetEliteTokens());
		superTokensText.text = string.Empty + MainThread.formatLongCurrency(mainThread.GetSuperTokens());
	}

	// private
	private void Init()
	{
		UnclaimedRewardItem.InitPool();
		
		mainThread = MainThread.GetInstance();

		GetUnclaimedRewardList();
	}


	private void GetUnclaimedRewardList()
	{
		// A second request is ignored while one is still pending; each callback clears the flag.
		if (bSubmitting)
			return;

		bSubmitting = true;

		mainThread.ShowNowLoading();

		GameDataScript glsm = GameDataScript.GetInstance();

		Dictionary<string, string> form = new Dictionary<string, string>();
		form.Add("id", glsm.GetPData("_id"));
		form.Add("t", glsm.GetPData("_token"));
		form.Add("c", "view");

		glsm.POST("https://rewards.example/cotd/unclaimed.php", form, GetUnclaimedRewardListSuccess, GetUnclaimedRewardListError);

	}

	private void GetUnclaimedRewardListSuccess(WWW www)
	{
		mainThread.HideNowLoading();
		bSubmitting = false;

		string result = www.text.Trim();

		if (result == string.Empty)
		{
			mainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
			return;
		}

		SimpleJSON.JSONClass o = SimpleJSON.JSONNode.Parse(result).AsObject;
		// A non-empty "error" field is the server's way of refusing the request. On this path and
		// on the empty-response path, the panel is not shown and bInit stays false.
		if (!o["error"].Value.Equals(string.Empty))
		{
			mainThread.ShowError("CONNECTION ERROR", "THERE WAS AN ERROR", o["error"].Value);
			return;
		}

		int gems = int.Parse(o["g"].Value);
		int eliteTokens = int.Parse(o["et"].Value);
		int superTokens = int.Parse(o["st"].Value);
		int fp = int.Parse(o["fp"].Value);
		double systemTime = double.Parse(o["syt"].Value);

		mainThread.SetGems(gems);
		mainThread.SetWallet(fp, eliteTokens, superTokens);

		// The "r" field holds a JSON string, so it is parsed a second time. Its entries are read
		// by the keys "r0" to "r{count-1}".
		SimpleJSON.JSONClass data = SimpleJSON.JSONNode.Parse(o["r"].Value).AsObject;

		if (items == null)
			items = new List<UnclaimedRewardItem>();

		// destroy
		for (int i = 0; i < items.Count; i++)
		{
			items[i].HideUI();
		}
		items.Clear();


		if (data != null)
		{
			for (int a = 0; a < data.Count; a++)
			{
				string unclaimedReward = data["r" + a].Value;
				UnclaimedRewardItem cl = UnclaimedRewardItem.GetInstance();
				cl.unclaimedRewardPanel = this; 
				cl.SetData(systemTime, unclaimedReward);
				cl.transform.SetParent(scrollCanvas.transform);
				cl.transform.localScale = Vector3.one;
				cl.transform.localPosition = new Vector3(0, ITEM_START_Y - ITEM_INTERVAL_Y * a);
				cl.gameObject.SetActive(true);

				items.Add(cl);
			}
			mainThread.SetHasUnclaimedRewards(data.Count > 0);
		}
		else
		{
			mainThread.SetHasUnclaimedRewards(false);
		}


		// Saves the new balances and the unclaimed flag.
		mainThread.SaveData();
		Refresh();

		Show();

		bInit = true;

	}

	private void GetUnclaimedRewardListError(WWW www)
	{
		mainThread.HideNowLoading();
		bSubmitting = false;

		mainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "This feature requires a stable internet connection. Please check your internet, or try again later.");
		// A failed first fetch leaves nothing to show, so the player goes back to the options
		// panel.
		OnBack();

	}



	// called by items when claimed
	public void Claim(int unclaimedRewardID)
	{
		if (bSubmitting)
			return;

		bSubmitting = true;

		mainThread.ShowNowLoading();

		GameDataScript glsm = GameDataScript.GetInstance();

		Dictionary<string, string> form = new Dictionary<string, string>();
		form.Add("id", glsm.GetPData("_id"));
		form.Add("t", glsm.GetPData("_token"));
		form.Add("c", "claim");
		form.Add("urid", string.Empty + unclaimedRewardID);

		glsm.POST("https://rewards.example/cotd/unclaimed.php", form, GetClaimSuccess, GetClaimError);
	}

	private void GetClaimSuccess(WWW www)
	{
		// Clearing the flag first matters: the re-fetch below checks it and would otherwise return
		// at once. The loading indicator stays up on success because the re-fetch shows it again
		// and hides it when it finishes.
		bSubmitting = false;

		string result = www.text.Trim();

		if (result == string.Empty)
		{
			mainThread.HideNowLoading();
			mainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
			return;
		}
			
		SimpleJSON.JSONClass o = SimpleJSON.JSONNode.Parse(result).AsObject;
		if (!o["error"].Value.Equals(string.Empty))
		{
			mainThread.HideNowLoading();
			mainThread.ShowError("CLAIM REWARD", "THERE WAS AN ERROR", o["error"].Value);
			return;
		}

		AssetManager.PlayAchievementSFX();


		GetUnclaimedRewardList();

	}

	public void ClaimAll()
	{
		if (bSubmitting)
			return;

		// With nothing to claim, only a click sound plays and no request is sent.
		if (items.Count < 1)
		{
			AssetManager.PlayClickAltSFX();
			return;
		}

		bSubmitting = true;

		mainThread.ShowNowLoading();

		GameDataScript glsm = GameDataScript.GetInstance();

		Dictionary<string, string> form = new Dictionary<string, string>();
		form.Add("id", glsm.GetPData("_id"));
		form.Add("t", glsm.GetPData("_token"));
		form.Add("c", "all");

		glsm.POST("https://rewards.example/cotd/unclaimed.php", form, GetClaimAllSuccess, GetClaimError);
	}

	private void GetClaimAllSuccess(WWW www)
	{
		bSubmitting = false;


		string result = www.text.Trim();

		if (result == string.Empty)
		{
			mainThread.HideNowLoading();
			mainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
			return;
		}

		SimpleJSON.JSONClass o = SimpleJSON.JSONNode.Parse(result).AsObject;
		if (!o["error"].Value.Equals(string.Empty))
		{
			mainThread.HideNowLoading();
			mainThread.ShowError("CLAIM REWARD", "THERE WAS AN ERROR", o["error"].Value);
			return;
		}

		AssetManager.PlayAchievementSFX();

		// Queues every hero reward before the re-fetch clears the rows that hold them.
		for (int i = 0; i < items.Count; i++)
		{
			items[i].ApplyReward();
		}

		GetUnclaimedRewardList();
	}

	/// <summary>
	/// Shared by the single-claim and claim-all requests; the panel stays open.
	/// </summary>
	private void GetClaimError(WWW www)
	{
		mainThread.HideNowLoading();
		bSubmitting = false;
		mainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
	}

	private void ShowNewHero()
	{
		if (lastHeroIDObtained.Count < 1)
			return;

		NewHeroPopup.InitPool();

		// Takes the oldest queued reward and adds its quantity to that hero's XP. The XP before
		// the change is passed on so the popup can show both values.
		int heroID = lastHeroIDObtained[0];
		lastHeroIDObtained.RemoveAt(0);
		int qtyObtained = lastHeroIDQtyObtained[0];
		lastHeroIDQtyObtained.RemoveAt(0);
		double xpBefore = mainThread.GetHeroXp(heroID);
		mainThread.AddHeroXp(heroID, qtyObtained);

		NewHeroPopup ep = NewHeroPopup.GetInstance();
		ep.SetHeroID(heroID, xpBefore, qtyObtained);
		ep.gameObject.transform.SetParent(gameObject.transform);
		ep.transform.localScale = Vector3.one;
		ep.transform.localPosition = Vector3.zero;
		// The popup gets ShowNewHero as its callback. Each call removes one entry, so the queue is
		// worked through until it is empty.
		ep.Show(ShowNewHero);

		ep.gameObject.SetActive(true);
	}

	// buttons
	public void OnBack()
	{
		AssetManager.PlayClickSFX();
		HideUI();
		moreOptionsPanel.Show();
	}


	public void HideUI()
	{
		// Stops any tween in progress before the panel is hidden.
		if (scrollCanvasTweenHandler != null)
			scrollCanvasTweenHandler.Stop();
		if (descriptionObjTweenHandler != null)
			descriptionObjTweenHandler.Stop();
		gameObject.SetActive(false);
	}


}
