/*
 * Shows the settings screen, where on/off checkbox pairs reflect music, sound and two notification
 * settings. Each toggle flips the stored value and then redraws every pair from stored state.
 * ShowUI runs Init before using the tween and replays the entrance animation. Cloud sync starts an
 * autosave upload through the main thread and reports the outcome in a popup, with bSavingToCloud
 * blocking repeats until a callback runs. Back hides this panel and reshows the options menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour 
{	
	public GameObject checkboxMusicOn;
	public GameObject checkboxMusicOff;
	public GameObject checkboxSfxOn;
	public GameObject checkboxSfxOff;
	public GameObject checkboxPerksUnlockedNotificationsOn;
	public GameObject checkboxPerksUnlockedNotificationsOff;
	public GameObject checkboxNewSurvivorNotificationsOn;
	public GameObject checkboxNewSurvivorNotificationsOff;
	public Text socialUsernameText;
	public GameObject scrollCanvas;
	public MoreOptionsPanel moreOptionsPanel;
	public Text versionText;
	
	private TweenHandler scrollCanvasTweenHandler;
	/// <summary>
	/// Set by SyncToCloudSave and cleared at the end of both callbacks; while true, further sync
	/// taps are ignored.
	/// </summary>
	private bool bSavingToCloud = false;

	/// <summary>
	/// The social name label is replaced only when a name exists; otherwise its scene text stays.
	/// </summary>
	public void Start()
	{
		versionText.text = "Ver. 1.0.25";

		if(MainThread.GetInstance().GetSocialUserName() != null)
		{
			socialUsernameText.text = MainThread.GetInstance().GetSocialUserName();
		}
	}

	private void FixedUpdate()
	{
		scrollCanvasTweenHandler.FixedUpdate();
	}
	
	public void Init()
	{
		if(scrollCanvasTweenHandler == null)
		{
			scrollCanvasTweenHandler = new TweenHandler(scrollCanvas);
		}
	}
	
	public void ShowUI()
	{
		Init();
		gameObject.SetActive(true);
		UpdateSettingsCheckboxes();
		
		scrollCanvasTweenHandler.SetDelay(0.15f);
		scrollCanvasTweenHandler.ResetOrigPos();
		scrollCanvasTweenHandler.SetToOrigPos();
		scrollCanvasTweenHandler.transition = 1;
		scrollCanvasTweenHandler.moveDuration = 0.5f;
		scrollCanvasTweenHandler.SetAlpha(0f);
		scrollCanvasTweenHandler.SetTargetAlpha(1f, 0.25f);
		scrollCanvasTweenHandler.DisplacePos(100,0f);
		scrollCanvasTweenHandler.GoToOrigPos();
	}
	
	/// <summary>
	/// The stored flag is flipped first and read back afterwards, so the music player is started or
	/// stopped to match the new value.
	/// </summary>
	public void OnToggleMusic()
	{
		AssetManager.PlayClickAltSFX();
		GameDataScript gameData = GameDataScript.GetInstance();
		gameData.SetBGMEnabled(!GameDataScript.BGM_ENABLED);
		UpdateSettingsCheckboxes();
		if(GameDataScript.BGM_ENABLED)
			BGMManager.GetInstance().Play();
		else
			BGMManager.GetInstance().Stop();
	}
	
	/// <summary>
	/// Unlike the music toggle, the click plays after the new setting is stored.
	/// </summary>
	public void OnToggleSFX()
	{
		GameDataScript gameData = GameDataScript.GetInstance();
		gameData.SetSFXEnabled(!GameDataScript.SFX_ENABLED);
		UpdateSettingsCheckboxes();
		AssetManager.PlayClickAltSFX();
	}
	
	/// <summary>
	/// Each setting drives a pair of objects set to opposite activity, so exactly one of each pair
	/// is visible.
	/// </summary>
	private void UpdateSettingsCheckboxes()
	{
		MainThread mainThread = MainThread.GetInstance();
		checkboxMusicOn.SetActive(GameDataScript.BGM_ENABLED);
		checkboxMusicOff.SetActive(!GameDataScript.BGM_ENABLED);
		checkboxSfxOn.SetActive(GameDataScript.SFX_ENABLED);
		checkboxSfxOff.SetActive(!GameDataScript.SFX_ENABLED);
		checkboxPerksUnlockedNotificationsOn.SetActive(mainThread.IsPerksUnlockedNotificationsEnabled());
		checkboxPerksUnlockedNotificationsOff.SetActive(!mainThread.IsPerksUnlockedNotificationsEnabled());
		checkboxNewSurvivorNotificationsOn.SetActive(mainThread.IsNewSurvivorNotificationsEnabled());
		checkboxNewSurvivorNotificationsOff.SetActive(!mainThread.IsNewSurvivorNotificationsEnabled());
	}
	
	public void OnTogglePerksUnlockedNotifications()
	{
		AssetManager.PlayClickAltSFX();
		MainThread mainThread = MainThread.GetInstance();
		SetPerksUnlockedNotifications(!mainThread.IsPerksUnlockedNotificationsEnabled());
	}
	
	/// <summary>
	/// Stores the value through the main thread and then redraws all checkboxes; the toggle handler
	/// passes the inverse of the current value.
	/// </summary>
	public void SetPerksUnlockedNotifications(bool bEnabled)
	{
		MainThread mainThread = MainThread.GetInstance();
		mainThread.SetPerksUnlockedNotificationsEnabled(bEnabled);
		UpdateSettingsCheckboxes();
	}
	
	public void OnToggleNewSurvivorNotifications()
	{
		AssetManager.PlayClickAltSFX();
		MainThread mainThread = MainThread.GetInstance();
		SetNewSurvivorNotifications(!mainThread.IsNewSurvivorNotificationsEnabled());
	}
	
	public void SetNewSurvivorNotifications(bool bEnabled)
	{
		MainThread mainThread = MainThread.GetInstance();
		mainThread.SetNewSurvivorNotificationsEnabled(bEnabled);
		UpdateSettingsCheckboxes();
	}
	
	public void OnBack()
	{
		AssetManager.PlayClickSFX();
		HideUI();
		moreOptionsPanel.Show();
	}
	
	public void HideUI()
	{
		scrollCanvasTweenHandler.Stop();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The upload is started before the click sound plays, with false passed through to
	/// SaveAutosave and both callbacks attached.
	/// </summary>
	public void SyncToCloudSave()
	{
		if(bSavingToCloud)
			return;
		bSavingToCloud = true;
		MainThread.GetInstance().SaveAutosave(false, OnCloudSaveSuccess, OnCloudSaveFail);
		AssetManager.PlayClickSFX();
	}
	
	void OnCloudSaveSuccess(WWW data)
    {
    	AssetManager assetManager = AssetManager.GetInstance();
	    BasicPopupScript popup = MainThread.MakeNotificationPopup(NotificationData.TYPE_DEFAULT,
	    	"UPLOADING TO CLOUD",
			assetManager.iconSuccess,
			assetManager.startQuestPhoto,
			"UPLOADING SAVE SUCCESSFUL",
			"Your save file has been backed up in the cloud.");
	    popup.transform.SetParent(gameObject.transform);
		popup.gameObject.SetActive(true);
		popup.Show(null, null);
		bSavingToCloud = false;
    }
    
    /// <summary>
    /// Uses the same popup layout as the success case with the failure photo and text; both
    /// callbacks unlock syncing.
    /// </summary>
    void OnCloudSaveFail(WWW data)
    {
    	AssetManager assetManager = AssetManager.GetInstance();
	    BasicPopupScript popup = MainThread.MakeNotificationPopup(NotificationData.TYPE_DEFAULT,
	    	"UPLOADING TO CLOUD",
			assetManager.iconSuccess,
			assetManager.failQuestPhoto,
			"UPLOADING HAS FAILED",
			"Please make sure your internet is working properly. Otherwise, please try again later.");
	    popup.transform.SetParent(gameObject.transform);
		popup.gameObject.SetActive(true);
		popup.Show(null, null);
		bSavingToCloud = false;
    }
}
