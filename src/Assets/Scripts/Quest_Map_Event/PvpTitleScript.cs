/*
 * Drives the tournament title panel. SetComingSoonData or SetData picks the mode, and Show
 * animates the background, title bar and join button into place. Update then rewrites the
 * countdown text about once a second from season times tracked on the local clock. Pressing join
 * either opens the username popup first or posts at once; the server reply either reloads the
 * attached list or shows an error. The tween handlers are built lazily in Show and stepped from
 * FixedUpdate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class PvpTitleScript : MonoBehaviour
{
	public PvpListSceneScript pvpList;
	public GameObject titleBar;
	public GameObject joinButton;
	public GameObject titleBg;
	public Text seasonEndsInText;
	
	public NewUsernamePopupScript newUsernamePopup;
	public InputField usernameInput;

	public GameObject rewardsText;
	public GameObject listMenuBar;

	private TweenHandler titleBarTweenHandler;
	private TweenHandler joinButtonTweenHandler;
	private TweenHandler titleBgTweenHandler;
	/// <summary>
	/// Season start and end in seconds on the local clock, filled by SetData. After that, localTime
	/// is not re-read from the clock; Update advances it from frame deltas.
	/// </summary>
	private double localDateStart;
	private double localDateEnd;
	private double localTime;
	private bool bSubmitting;
	private int pvpEventID;
	/// <summary>
	/// While true, Update returns at once, so the coming-soon text is never overwritten by a
	/// countdown.
	/// </summary>
	private bool bComingSoon;
	
	/// <summary>
	/// Starts at one second, so the first Update after SetData already passes the threshold and
	/// writes the text without waiting.
	/// </summary>
	private float elapsed = 1.0f;
	private string username = string.Empty;

	public PvpTitleScript()
	{
	}

	void FixedUpdate()
	{
		if (titleBarTweenHandler != null)
		{
			titleBarTweenHandler.FixedUpdate();
		}

		if (joinButtonTweenHandler != null)
		{
			joinButtonTweenHandler.FixedUpdate();
		}

		if (titleBgTweenHandler != null)
		{
			titleBgTweenHandler.FixedUpdate();
		}
	}

	public void SetComingSoonData()
	{
		bComingSoon = true;
		joinButton.gameObject.SetActive(false);
		seasonEndsInText.text = "THIS EVENT IS COMING SOON...";
	}

	/// <summary>
	/// The server start is mapped onto the local clock through MathLibrary.AdjustToLocalTime, using
	/// the local now and the server's systemTime. The end is that start plus duration, so a start
	/// of 1000 with duration 600 ends at 1600. The same values are also handed to MainThread.
	/// </summary>
	public void SetData(string username, int pvpEventID, double systemTime, double dateStart, double duration)
	{
		bComingSoon = false;
		this.username = username;
		this.pvpEventID = pvpEventID;

		localTime = MathLibrary.GetNowInSeconds();
		localDateStart = MathLibrary.AdjustToLocalTime(localTime, systemTime, dateStart);
		localDateEnd = localDateStart + duration;
		MainThread.GetInstance().SetPvpDateStart(localDateStart, duration);
	}

	void Update()
	{
		try
		{
			if (bComingSoon)
			{
				return;
			}

			elapsed += Time.deltaTime;
			
			// localTime grows by the whole accumulated elapsed, so a 1.2 s gap moves it by 1.2 s
			// and the counter restarts from zero.
			if (elapsed > 1.0f)
			{
				localTime += elapsed;
				elapsed = 0.0f;
				// There are three windows. Before start, the button is hidden and a start
				// countdown shows. Between start and end, the button shows with an end countdown.
				// After end, the rewards text and list menu bar appear.
				if (localDateStart > localTime)
				{
					if (joinButton.activeSelf)
					{
						joinButton.gameObject.SetActive(false);
					}
					seasonEndsInText.text = "NEW SEASON STARTS IN <color=#00FF00>"+MainThread.formatBigTime(localDateStart - localTime, true)+"</color>";
					
					rewardsText.SetActive(false);
					listMenuBar.SetActive(false);
				}
				else if (localDateEnd > localTime)
				{
					if (!joinButton.activeSelf)
					{
						joinButton.gameObject.SetActive(true);
					}
					seasonEndsInText.text = "THIS SEASON ENDS IN <color=#00FF00>"+MainThread.formatBigTime(localDateEnd - localTime, true)+"</color>";

					rewardsText.SetActive(false);
					listMenuBar.SetActive(false);
				}
				else
				{
					if (joinButton.activeSelf)
					{
						joinButton.gameObject.SetActive(false);
					}
					seasonEndsInText.text = "<color=#25C254>THE TOURNAMENT HAS ENDED</color>";

					rewardsText.SetActive(true);
					listMenuBar.SetActive(true);
				}
			}
		}
		catch (System.Exception)
		{
		}
	}

	/// <summary>
	/// Each handler is built once and reused. Every element is reset, made transparent, displaced
	/// by (0, -100) and sent back to its original position while fading to alpha 1. Delays of 0,
	/// 0.5 and 1.0 s stagger the background, title bar and button.
	/// </summary>
	public void Show()
	{
		if (titleBarTweenHandler == null)
		{
			titleBarTweenHandler = new TweenHandler(this.titleBar);
		}

		if (joinButtonTweenHandler == null)
		{
			joinButtonTweenHandler = new TweenHandler(this.joinButton);
		}

		if (titleBgTweenHandler == null)
		{
			titleBgTweenHandler = new TweenHandler(this.titleBg);
		}
		
		titleBgTweenHandler.SetToOrigPos();
		titleBgTweenHandler.SetAlpha(0);
		titleBgTweenHandler.transition = 3;
		titleBgTweenHandler.moveDuration = 1.0f;
		titleBgTweenHandler.DisplacePos(0, -100);
		titleBgTweenHandler.GoToOrigPos();
		titleBgTweenHandler.SetTargetAlpha(1, 0.5f);
		
		titleBarTweenHandler.SetDelay(0.5f);
		titleBarTweenHandler.SetToOrigPos();
		titleBarTweenHandler.SetAlpha(0);
		titleBarTweenHandler.transition = 3;
		titleBarTweenHandler.moveDuration = 1.0f;
		titleBarTweenHandler.DisplacePos(0, -100);
		titleBarTweenHandler.GoToOrigPos();
		titleBarTweenHandler.SetTargetAlpha(1, 0.5f);

		joinButtonTweenHandler.SetDelay(1.0f);
		joinButtonTweenHandler.SetToOrigPos();
		joinButtonTweenHandler.SetAlpha(0);
		joinButtonTweenHandler.transition = 3;
		joinButtonTweenHandler.moveDuration = 0.5f;
		joinButtonTweenHandler.DisplacePos(0, -100);
		joinButtonTweenHandler.GoToOrigPos();
		joinButtonTweenHandler.SetTargetAlpha(1, 0.5f);

		// The button starts inactive; Update turns it on only inside the season window.
		joinButton.gameObject.SetActive(false);
		gameObject.SetActive(true);
	}

	public void OnJoin()
	{
		AssetManager.PlayClickSFX();

		// A blank or whitespace-only stored username opens the popup, whose submit callback sends
		// the request that includes the typed name. Otherwise the request goes out without the "u"
		// field.
		if (username.Trim().Equals(string.Empty))
		{
			newUsernamePopup.Show(OnSubmitUsername, null);
		}
		else
		{
			OnJoinWithNoUsername();
		}
	}

	public void OnSubmitUsername()
	{
		OnJoinWithUsername();
	}

	private void OnJoinWithUsername()
	{
		// bSubmitting drops repeat taps while a request is pending; OnJoinSuccess and OnJoinError
		// both clear it.
		if (bSubmitting)
		{
			return;
		}

		bSubmitting = true;
		MainThread.GetInstance().ShowNowLoading();
		GameDataScript game = GameDataScript.GetInstance();
		Dictionary<string, string> post = new Dictionary<string, string> ();
		post.Add("id", game.GetPData("_id"));
		post.Add("t", game.GetPData("_token"));
		post.Add("pvpeid", string.Empty + pvpEventID);
		// The name is taken from the input field at send time, not from the stored username.
		post.Add("u", usernameInput.text);
		post.Add("d", MainThread.GetInstance().GetPvpTeamDataString());
		post.Add("vt", string.Empty+6);
		game.POST("https://api.example/cotd/pvp_join.php", post, OnJoinSuccess, OnJoinError);
	}

	private void OnJoinWithNoUsername()
	{
		if (bSubmitting)
		{
			return;
		}

		bSubmitting = true;
		MainThread.GetInstance().ShowNowLoading();
		GameDataScript game = GameDataScript.GetInstance();
		Dictionary<string, string> post = new Dictionary<string, string> ();
		post.Add("id", game.GetPData("_id"));
		post.Add("t", game.GetPData("_token"));
		post.Add("pvpeid", string.Empty + pvpEventID);
		post.Add("d", MainThread.GetInstance().GetPvpTeamDataString());
		post.Add("vt", string.Empty+6);
		game.POST("https://api.example/cotd/pvp_join.php", post, OnJoinSuccess, OnJoinError);
	}

	private void OnJoinSuccess(WWW www)
	{
		MainThread tMainThread = MainThread.GetInstance();
		tMainThread.HideNowLoading();
		bSubmitting = false;

		// The checks run in order. An empty body is a connection error, a non-empty "error" string
		// is shown as is, and an "s" value below 1 is a generic failure. Only a reply that passes
		// all three reaches pvpList.Reload.
		string response = www.text.Trim();
		if (response == string.Empty)
		{
			tMainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
			return;
		}

		JSONClass jsonObject = JSON.Parse(response).AsObject;
		if (!jsonObject["error"].Value.Equals(string.Empty))
		{
			tMainThread.ShowError("UNABLE TO JOIN", "UNABLE TO JOIN TOURNAMENT", jsonObject["error"].Value);
			return;
		}
		
		int success = int.Parse(jsonObject["s"].Value);
		if (success < 1)
		{
			tMainThread.ShowError("UNABLE TO JOIN", "UNABLE TO JOIN TOURNAMENT", "There was a problem enountered when trying to join the tournament. Please try again later.");
			return;
		}

		pvpList.Reload();
	}
	
	private void OnJoinError(WWW data)
	{
		bSubmitting = false;

		MainThread tMainThread = MainThread.GetInstance();
		tMainThread.HideNowLoading();
		tMainThread.ShowError("CONNECTION ERROR", "CAN'T CONNECT TO SERVER", "Please check your internet connection, or try again later.");
	}
}
