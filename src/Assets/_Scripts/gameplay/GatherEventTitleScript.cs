/*
 * Runs the event's title screen: it converts the server-given start into local time, then each
 * second advances its own clock and switches between a before-start countdown, a running view with
 * a join button and an ended view. Show plays a staggered fade-and-slide-in of the background,
 * title bar and join button, driven by tween handlers stepped in FixedUpdate. Joining posts the
 * player's team data, adding a username from an input field when none is known yet. A flag blocks
 * a second request until the first one answers, and a good reply makes the scene reload.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GatherEventTitleScript : MonoBehaviour
{
	public GatherEventSceneScript gatherEventScene;
	public Image eventOverImage;
	public GameObject bossObject;
    public GameObject titleBar;
	public GameObject joinButton;
	public GameObject titleBg;
	public Text seasonEndsInText;

	public NewUsernamePopupScript newUsernamePopup;
	public InputField usernameInput;

	public GameObject rewardsText;
	public GameObject listMenuBar;

    /// <summary>
    /// Created in Show; FixedUpdate skips them while null.
    /// </summary>
    private TweenHandler titleBarTweenHandler;
	private TweenHandler joinButtonTweenHandler;
	private TweenHandler titleBgTweenHandler;

	/// <summary>
	/// Empty until SetData; while it is blank, OnJoin asks for a username first.
	/// </summary>
	private string username = string.Empty;
	private double localDateStart;
	private double localDateEnd;
	/// <summary>
	/// Local clock in seconds, set in SetData and then advanced by Update instead of being reread.
	/// </summary>
	private double localTime;
	/// <summary>
	/// True while a join request is waiting for its reply.
	/// </summary>
	private bool bSubmitting;
	private int gatherEventID;
	/// <summary>
	/// While true, Update does no refresh, so the coming-soon text stays.
	/// </summary>
	private bool bComingSoon = false;

	/// <summary>
	/// Starts at 1 so the first frame with any elapsed time refreshes straight away.
	/// </summary>
	private float elapsed = 1;

	private void FixedUpdate()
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

	/// <summary>
	/// Hides the join button and replaces the countdown text; Update stops refreshing until SetData
	/// clears the flag.
	/// </summary>
	public void SetComingSoonData()
	{
		bComingSoon = true;
		joinButton.gameObject.SetActive (false);
		seasonEndsInText.text = "THIS EVENT IS COMING SOON...";
	}

	public void SetData(string username, int gatherEventID, double systemTime, double dateStart, double duration)
	{
		bComingSoon = false;

		this.username = username;
		this.gatherEventID = gatherEventID;

		localTime = MathLibrary.GetNowInSeconds();

		// AdjustToLocalTime gets the local now, the server-reported time and the event start; its
		// result is the start that every Refresh compares with localTime.
		localDateStart = MathLibrary.AdjustToLocalTime(localTime, systemTime, dateStart);
		// Example: a local start of 1000 and a duration of 3600 give an end of 4600.
		localDateEnd = localDateStart + duration;

		// Publishes the event ID, local start and duration on MainThread, where the scene's
		// Refresh reads the start.
		MainThread.GetInstance().SetGatherEventDateStart (gatherEventID, localDateStart, duration);
	}

	private void Update()
	{
		try
		{
			if( bComingSoon )
			{
				//Do nothing
				return;
			}

			elapsed += Time.deltaTime;
			if (elapsed > 1.0f)
			{
				// Adds the whole elapsed span, a little over one second, so the clock keeps pace
				// without rereading system time.
				localTime += elapsed;
				elapsed = 0;

				Refresh();
			}
		}
		catch(Exception)
		{
		}
	}

	public void Refresh()
	{
		// Three phases by localTime: before localDateStart, between start and end, and after end.
		// With start 1000, end 4600 and localTime 2000, the middle branch shows 2600 seconds left.
		if (localDateStart > localTime)
		{
			if( joinButton.activeSelf )
			{
				joinButton.gameObject.SetActive(false);
			}
			
			seasonEndsInText.text = "THIS EVENT STARTS IN <color=#00FF00>" + MainThread.formatBigTime(localDateStart - localTime, true) + "</color>";
			
			rewardsText.SetActive(false);
			listMenuBar.SetActive(false);
			// The boss is put back at the origin in both live phases; the ended phase leaves it
			// where it is.
			bossObject.transform.localPosition = new Vector2(0, 0);
			this.eventOverImage.gameObject.SetActive(false);
		}
		else if (localDateEnd > localTime)
		{
			if( !joinButton.activeSelf )
			{
				joinButton.gameObject.SetActive(true);
			}
			
			seasonEndsInText.text = "THIS EVENT ENDS IN <color=#00FF00>" + MainThread.formatBigTime(localDateEnd - localTime, true) + "</color>";
			
			rewardsText.SetActive(false);
			listMenuBar.SetActive(false);
			bossObject.transform.localPosition = new Vector2(0, 0);
			this.eventOverImage.gameObject.SetActive(false);
		}
		else
		{
			if( joinButton.activeSelf )
			{
				joinButton.gameObject.SetActive(false);
			}
			
			seasonEndsInText.text = "<color=#25C254>THIS EVENT HAS ENDED</color>";
			
			// After the end, the rewards text, list menu bar and event-over image are shown.
			rewardsText.SetActive(true);
			listMenuBar.SetActive(true);
			this.eventOverImage.gameObject.SetActive(true);
		}
	}

	public void Show()
	{
		// Handlers are made once and reused on later calls.
		if (titleBarTweenHandler == null)
		{
			titleBarTweenHandler = new TweenHandler(titleBar);
		}

		if (joinButtonTweenHandler == null)
		{
			joinButtonTweenHandler = new TweenHandler(joinButton);
		}

		if (titleBgTweenHandler == null)
		{
			titleBgTweenHandler = new TweenHandler(titleBg);
		}


		// Each element is snapped to its original place and made transparent, moved 100 units
		// down, then tweened back up while fading in; delays of 0, 0.5 and 1.0 seconds stagger
		// background, title bar and join button.
		titleBgTweenHandler.SetToOrigPos();
		titleBgTweenHandler.SetAlpha(0);
		
		titleBgTweenHandler.transition = 3;
		titleBgTweenHandler.moveDuration = 1.0f;
		
		titleBgTweenHandler.DisplacePos(0, -100);
		titleBgTweenHandler.GoToOrigPos();

		titleBgTweenHandler.SetTargetAlpha(1f, 0.5f);

		titleBarTweenHandler.SetDelay(0.5f);
		titleBarTweenHandler.SetToOrigPos();
		titleBarTweenHandler.SetAlpha(0);

		titleBarTweenHandler.transition = 3;
		titleBarTweenHandler.moveDuration = 1.0f;

		titleBarTweenHandler.DisplacePos(0, -100);
		titleBarTweenHandler.GoToOrigPos();
		
		titleBarTweenHandler.SetTargetAlpha(1f, 0.5f);
		
		joinButtonTweenHandler.SetDelay(1.0f);
		joinButtonTweenHandler.SetToOrigPos();
		joinButtonTweenHandler.SetAlpha(0);
		
		joinButtonTweenHandler.transition = 3;
		joinButtonTweenHandler.moveDuration = 0.5f;
		
		joinButtonTweenHandler.DisplacePos(0, -100);
		joinButtonTweenHandler.GoToOrigPos();
		
		joinButtonTweenHandler.SetTargetAlpha(1f, 0.5f);

		// The button is hidden here, and Refresh turns it back on only while the event is running.
		joinButton.gameObject.SetActive (false);

		Refresh ();
		this.gameObject.SetActive (true);
	}

    public void OnJoin()
	{
		AssetManager.PlayClickSFX();

		// A blank or whitespace-only username opens the username popup, which calls
		// OnSubmitUsername on submit.
		if (username.Trim().Equals(string.Empty))
		{
			newUsernamePopup.Show(OnSubmitUsername, null);
            return;
		}

        OnJoinWithNoUsername();
	}

	public void OnSubmitUsername()
	{
		OnJoinWithUsername ();
	}

	private void OnJoinWithUsername()
	{
		// Ignored while a join is pending; OnJoinSuccess and OnJoinError clear the flag.
		if (bSubmitting)
		{
			return;
		}

		bSubmitting = true;
		
        //Join then go to next scene
        MainThread mainThread = MainThread.GetInstance();
        mainThread.ShowNowLoading();

        GameDataScript script = GameDataScript.GetInstance();

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("id", script.GetPData("_id"));
		parameters.Add("t", script.GetPData("_token"));
		parameters.Add("geid", string.Empty + gatherEventID);
		// The typed name is added here; otherwise the request matches OnJoinWithNoUsername.
		parameters.Add("u", usernameInput.text);
		parameters.Add("d", mainThread.GetPvpTeamDataString());

        //Version type
        //Version flag
        parameters.Add("vt", "" + 6);

        script.POST("https://game-server.example/cotd/ge_join.php", parameters, OnJoinSuccess, OnJoinError);
	}

	private void OnJoinWithNoUsername()
	{
		if (bSubmitting)
		{
			return;
		}
		
		bSubmitting = true;
		
		//Join then go to next scene
		MainThread mainThread = MainThread.GetInstance();
		mainThread.ShowNowLoading();
		
		GameDataScript script = GameDataScript.GetInstance();
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("id", script.GetPData("_id"));
		parameters.Add("t", script.GetPData("_token"));
		parameters.Add("geid", string.Empty + gatherEventID);
		parameters.Add("d", mainThread.GetPvpTeamDataString());
		
		//Version type
		//Version flag
		parameters.Add("vt", "" + 6);
		
		script.POST("https://game-server.example/cotd/ge_join.php", parameters, OnJoinSuccess, OnJoinError);
	}

    private void OnJoinSuccess(WWW www)
	{
        MainThread mainThread = MainThread.GetInstance();
        mainThread.HideNowLoading();

		// Cleared before the reply is parsed so the player can try again after any error below.
		bSubmitting = false;

        string text = www.text.Trim();

        if (text == string.Empty)
        {
            mainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
            return;
        }

        // A non-empty "error" value is shown as the message; failing that, an "s" value below 1
        // gives a generic failure message.
        SimpleJSON.JSONClass obj = SimpleJSON.JSONNode.Parse(text).AsObject;
        
        //Check for error
        if (!obj["error"].Value.Equals(string.Empty))
        {
            //Unable to connect error
            mainThread.ShowError("UNABLE TO JOIN", "UNABLE TO JOIN EVENT", obj["error"].Value);
            return;
        }
        
        
        int success = int.Parse(obj["s"].Value);
        
        if (success < 1)
        {
            //Unable to connect error
            mainThread.ShowError("UNABLE TO JOIN", "UNABLE TO JOIN EVENT", "There was a problem enountered when trying to join the event. Please try again later.");
            return;
        }
        
        
        // On success the scene script returns its pooled items and reloads the gather event.
        gatherEventScene.Reload();
    }
	
	
    private void OnJoinError(WWW data)
    {
		// Frees the guard so the player can retry.
		bSubmitting = false;

        MainThread mainThread = MainThread.GetInstance();
        mainThread.HideNowLoading();

        mainThread.ShowError("CONNECTION ERROR", "CAN'T CONNECT TO SERVER", "Please check your internet connection, or try again later.");
    }
}
