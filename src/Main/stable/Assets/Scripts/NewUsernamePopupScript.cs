/*
 * Popup that checks a trimmed nickname is 4 to 12 characters. If it is valid, the popup shrinks
 * away and passes the submission to the PVP title when one is set, otherwise to the gather-event
 * title.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using SimpleJSON;

public class NewUsernamePopupScript : BasicPopupScript
{
	public PvpTitleScript pvpTitle;
	public GatherEventTitleScript gatherTitle;

	public InputField usernameInput;

	public void OnValidateUsername()
	{
		MainThread mThread = MainThread.GetInstance();

		string username = usernameInput.text.Trim();

		if(username.Length < 4)
		{
			mThread.ShowError("UNABLE TO JOIN", "UNABLE TO JOIN TOURNAMENT", "The nickname is too short. Please pick a name within 4-12 characters long.");
			return;
		}

		if(username.Length > 12)
		{
			mThread.ShowError("UNABLE TO JOIN", "UNABLE TO JOIN TOURNAMENT", "The nickname is too long. Please pick a name within 4-12 characters long.");
			return;
		}

		// Scales the popup to zero over 0.25 seconds, then HideUI deactivates it.
		tweenHandler.transition = 2;
		tweenHandler.SetTargetScale(0f, 0f, 0f, 0.25f);
		tweenHandler.onCompleteCallback = HideUI;
		AssetManager.PlayClickSFX();

		if(pvpTitle == null)
		{
			gatherTitle.OnSubmitUsername();
		}
		else
		{
			pvpTitle.OnSubmitUsername();
		}
	}

	public override void HideUI()
	{
		gameObject.SetActive(false);
	}
}
