/*
 * Presents the new-colony screen, which performs a soft reset. ShowUI builds the tweens once,
 * fills every label from the main thread's current totals and bonus values, and animates in. The
 * reset button shows only when total rooms reach the minimum, and a lock button shows otherwise.
 * The lock explains the requirement in a popup. Reset opens a confirmation whose confirm action
 * performs the reset and moves to the room with a reward notification showing the chemicals
 * gained.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoftResetPanel : MonoBehaviour 
{
	public const double SPECIAL_MIGRATION_BASE_COST = 100d;
	public const double SPECIAL_MIGRATION_COST_PER_BATCH = 20d;
	public GameObject descriptionObj;
	public GameObject scrollCanvas;
	public GameObject lockButton;
	public GameObject normalResetButton;
	public MoreOptionsPanel moreOptionsPanel;
	public Text totalChemicalsText;
	public Text totalGemsText;
	public Text batchNumberText;
	public Text totalSurvivorBonusLabel;
	public Text totalSurvivorBonusText;
	public Text totalSurvivorLevelsBonusLabel;
	public Text totalSurvivorLevelsBonusText;
	public Text questsCompletedLabel;
	public Text questsCompletedText;
	public Text bonusValueLabel;
	public Text bonusValueText;
	public Text totalValueOnClaimText;
	
	private TweenHandler scrollCanvasTweenHandler;
	private TweenHandler descriptionObjTweenHandler;

	/// <summary>
	/// Both handlers are created together in Init, so checking one covers both.
	/// </summary>
	private void FixedUpdate()
	{
		if(scrollCanvasTweenHandler != null)
		{
			scrollCanvasTweenHandler.FixedUpdate();
			descriptionObjTweenHandler.FixedUpdate();
		}
	}
	
	public void Init()
	{
		if(scrollCanvasTweenHandler == null)
		{
			scrollCanvasTweenHandler = new TweenHandler(scrollCanvas);
			descriptionObjTweenHandler = new TweenHandler(descriptionObj);
		}
	}
	
	public void ShowUI()
	{
		Init();
		Refresh();
		
		gameObject.SetActive(true);
		scrollCanvasTweenHandler.SetDelay(0.15f);
		scrollCanvasTweenHandler.ResetOrigPos();
		scrollCanvasTweenHandler.SetToOrigPos();
		scrollCanvasTweenHandler.transition = 1;
		scrollCanvasTweenHandler.moveDuration = 0.5f;
		scrollCanvasTweenHandler.SetAlpha(0f);
		scrollCanvasTweenHandler.SetTargetAlpha(1f, 0.25f);
		scrollCanvasTweenHandler.DisplacePos(100,0f);
		scrollCanvasTweenHandler.GoToOrigPos();
		
		ShowDescription();
	}
	
	private void Refresh()
	{
		MainThread mainThread = MainThread.GetInstance();
		// Exactly one of the lock and reset buttons is active, chosen by the same room threshold
		// the options menu uses for its badge.
		if(mainThread.GetTotalRooms() >= MainThread.MINIMUM_ROOMS_TO_SOFT_RESET)
		{
			lockButton.SetActive(false);
			normalResetButton.SetActive(true);
		}
		else
		{
			lockButton.SetActive(true);
			normalResetButton.SetActive(false);
		}
		
		totalChemicalsText.text = string.Empty + MainThread.formatLongCurrency(mainThread.GetChemicals());
        totalGemsText.text = string.Empty + MainThread.formatLongCurrency(mainThread.GetGems());
		// Shows the upcoming colony, one past the resets done, so after 2 resets it reads "#3".
		batchNumberText.text = "SURVIVOR COLONY #" + MainThread.formatLongCurrency(mainThread.GetTotalSoftResets() + 1d);
		totalSurvivorBonusLabel.text = "Total Survivors In Camps: " +  MainThread.formatShortCurrency(mainThread.GetTotalSurvivors());
		totalSurvivorBonusText.text =  string.Empty + MainThread.formatLongCurrency(mainThread.GetTotalSurvivorSoftResetBonusValue());
		totalSurvivorLevelsBonusLabel.text = "Per 50 Survivor Levels: (Total Lv." +  MainThread.formatShortCurrency(mainThread.GetTotalSurvivorLevels()) + ")";
		totalSurvivorLevelsBonusText.text =  string.Empty + MainThread.formatLongCurrency(mainThread.GetTotalSurvivorLevelsSoftResetBonusValue());
		questsCompletedLabel.text = "Total Missions Completed: " +  MainThread.formatShortCurrency(mainThread.GetQuestsCompleted());
		questsCompletedText.text =  string.Empty + MainThread.formatLongCurrency(mainThread.GetQuestsCompletedMedalBonusValue());
		bonusValueLabel.text = "Execute Decisions Bonus: +" +  MainThread.formatShortCurrency(mainThread.GetTechSoftResetBonus()) + "%";
		bonusValueText.text =  string.Empty + MainThread.formatLongCurrency(mainThread.GetTechSoftResetBonusValue());
		totalValueOnClaimText.text = string.Empty + MainThread.formatLongCurrency(mainThread.GetSoftResetValueOnClaim());
	}

	/// <summary>
	/// Snaps the description to its stored position, offsets it 200 units vertically and tweens it
	/// back over 0.25.
	/// </summary>
	public void ShowDescription()
	{
		descriptionObjTweenHandler.transition = 1;
		descriptionObjTweenHandler.moveDuration = 0.25f;
		descriptionObjTweenHandler.SetToOrigPos();
		descriptionObjTweenHandler.DisplacePos(0f, 200f);
		descriptionObjTweenHandler.GoToOrigPos();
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
	/// Error-type notification naming the minimum camp count from the main thread's constant.
	/// </summary>
	public void OnTapLock()
	{
		AssetManager.PlayClickAltSFX();
		AssetManager assetManager = AssetManager.GetInstance();
	    BasicPopupScript popup = MainThread.MakeNotificationPopup(NotificationData.TYPE_ERROR,
	    	"BUILD MORE CAMPS",
			assetManager.iconChemical,
			assetManager.newRoomPhoto,
			"NEEDS " + MainThread.MINIMUM_ROOMS_TO_SOFT_RESET + " CAMPS MINIMUM",
			"Not enough camps. Build more buildings and expand your camps to unlock a new colony.");
	    popup.transform.SetParent(gameObject.transform);
		popup.gameObject.SetActive(true);
		popup.Show(null, null);
	}
	
	/// <summary>
	/// The claim amount here is concatenated raw rather than run through the formatters used for
	/// the labels. Confirming runs OnNormalSoftReset, and the cancel button is hidden.
	/// </summary>
	public void OnTapNormalSoftReset()
	{
		AssetManager.PlayClickSFX();
		AssetManager assetManager = AssetManager.GetInstance();
	    MainThread mainThread = MainThread.GetInstance();
	    BasicConfirmPopupScript popup = BasicConfirmPopupScript.GetInstance();
	    popup.popupIcon.sprite = assetManager.iconChemical;
	    popup.popupTitle.text = "START NEW COLONY";
	    popup.popupPortrait.sprite = assetManager.newRoomPhoto;
	    popup.popupSubtitle.text = "FINDING A NEW COLONY";
	    popup.confirmButtonText.text = "COLLECT NOW";
	    popup.declineButtonText.text = "CANCEL";
	    popup.popupDesc.text = "Collect <color=#00FF00>" + mainThread.GetSoftResetValueOnClaim() +  " CHEMICAL X</color> now? You will <color=red>LEAVE YOUR CAMPS</color> behind!";
	    popup.transform.SetParent(gameObject.transform);
	    popup.cancelButton.SetActive(false);
		popup.gameObject.SetActive(true);
		popup.Show(OnNormalSoftReset, null, null);
	}
	
	/// <summary>
	/// PerformSoftReset returns the chemicals gained, which become the short-formatted figure in
	/// the notification handed to GoToRoom with 0 as its first argument.
	/// </summary>
	private void OnNormalSoftReset()
	{
		AssetManager assetManager = AssetManager.GetInstance();
	    MainThread mainThread = MainThread.GetInstance();
	    double gainedChems = mainThread.PerformSoftReset(true);
	    mainThread.GoToRoom(0,
	    	new NotificationData(NotificationData.TYPE_REWARD,
	    	"FOUND NEW COLONY",
			assetManager.iconChemical,
			assetManager.freeChemicalPhoto,
			"GOT " + MainThread.formatShortCurrency(gainedChems) + " CHEMICAL X",
			"You have left your old camps behind, and have founded a new colony!"));
	}
}
