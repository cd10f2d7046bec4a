/*
 * Acts as the hub menu that opens each sub-panel and returns to the room. Start prepares the
 * tween, picks a random promoted game and shows the menu, then jumps straight to invite-friends
 * when the redirect flag is set. Show sets the badges from current game state and replays the
 * entrance tween. Each OnShow handler plays a click, deactivates this menu and calls the target
 * panel's ShowUI, and those panels call Show again when they go back. The other handlers open
 * pages, an email, daily rewards, techs or an autosave restore prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MoreOptionsPanel : MonoBehaviour 
{
	public ScrollRect container;
	public LootPanel lootPanel;
	public TrophyPanel trophyPanel;
	public SoftResetPanel softResetPanel;
	public SettingsPanel settingsPanel;
	public UnclaimedRewardPanel unclaimedRewardPanel;
	public InviteFriendsPanel inviteFriendsPanel;
	public FriendListPanel friendsListPanel;
	public GameObject scrollCanvas;
	public GameObject lootNotice;
	public GameObject softResetNotice;
	public GameObject trophyNotice;
	public GameObject unclaimedRewardNotice;
	public Image newGameIcon;
	public Sprite newGameIcon1;
	public Sprite newGameIcon2;
	public Sprite newGameIcon3;
	
	/// <summary>
	/// Read in Start and by InviteFriendsPanel.OnBack, which clears it after routing to the tokens
	/// screen.
	/// </summary>
	public static bool REDIRECT_FROM_TOKEN_SCENE = false;
	
	/// <summary>
	/// Store link chosen by InitNewGameLink and opened by OnShowNewGame.
	/// </summary>
	private string newGameLink;
	private string newGameLink1 = "market://details?id=com.gamestudio.dvh2";
	private string newGameLink2 = "market://details?id=com.gamestudio.dragonkeepers";
	private string newGameLink3 = "market://details?id=com.gamestudio.cryptcritters";

	private TweenHandler scrollCanvasTweenHandler;

	public void Start()
	{
		Init();
		Show();
		if(REDIRECT_FROM_TOKEN_SCENE)
			OnShowInviteFriends();
	}
	
	/// <summary>
	/// The tween handler doubles as the initialized marker, so the random game pick happens once
	/// per component even though Show calls Init every time.
	/// </summary>
	private void Init()
	{
		if(scrollCanvasTweenHandler != null)
			return;
		scrollCanvasTweenHandler = new TweenHandler(scrollCanvas);
		InitNewGameLink();
	}
	
	/// <summary>
	/// Results 0 and 1 pick the first two icon-and-link pairs, and any other result falls to the
	/// third, so sprite and link always change together.
	/// </summary>
	private void InitNewGameLink()
	{
		switch(MathLibrary.Randomize(0,3))
		{
			case 0:
				newGameIcon.sprite = newGameIcon1;
				newGameLink = newGameLink1;
				break;
			case 1:
				newGameIcon.sprite = newGameIcon2;
				newGameLink = newGameLink2;
				break;
			default:
				newGameIcon.sprite = newGameIcon3;
				newGameLink = newGameLink3;
				break;
		}
	}
	
	public void FixedUpdate()
	{
		if(scrollCanvasTweenHandler != null)
		{
			scrollCanvasTweenHandler.FixedUpdate();
		}
	}

	/// <summary>
	/// Badges show for flagged new loot, chemicals reaching the next trophy cost, rooms reaching
	/// the soft-reset minimum, and any unclaimed rewards. The tween is stopped first so a
	/// half-finished animation does not carry over, then fades in over 0.25 from a 100-unit offset.
	/// </summary>
	public void Show()
	{
		Init();
		MainThread mainThread = MainThread.GetInstance();
		lootNotice.SetActive(mainThread.HasNewLoot());
		trophyNotice.SetActive(mainThread.GetChemicals() >= TrophyPanel.GetNextTrophyCost() );
		softResetNotice.SetActive(mainThread.GetTotalRooms() >= MainThread.MINIMUM_ROOMS_TO_SOFT_RESET );
		unclaimedRewardNotice.SetActive(mainThread.HasUnclaimedRewards() );
		container.normalizedPosition = new Vector2(0,1);
		
		scrollCanvasTweenHandler.Stop();
		scrollCanvasTweenHandler.SetToOrigPos();
		scrollCanvasTweenHandler.transition = 3;
		scrollCanvasTweenHandler.moveDuration = 0.25f;
		scrollCanvasTweenHandler.SetAlpha(0f);
		scrollCanvasTweenHandler.SetTargetAlpha(1f, 0.25f);
		scrollCanvasTweenHandler.DisplacePos(100,0f);
		scrollCanvasTweenHandler.GoToOrigPos();
		
		container.gameObject.SetActive(true);
		gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Only starts a fade to zero and leaves the object active, since OnBack moves on to the room
	/// right after.
	/// </summary>
	private void Hide()
	{
		scrollCanvasTweenHandler.transition = 3;
		scrollCanvasTweenHandler.SetTargetAlpha(0f, 0.25f);
	}

	public void OnBack()
	{
		AssetManager.PlayClickSFX();
		Hide();
		Cleanup();
		MainThread.GetInstance().GoToRoom();
	}
	
	/// <summary>
	/// Calls the static Cleanup of the loot, trophy and unclaimed-reward item types.
	/// </summary>
	public void Cleanup()
	{
		LootMenuItem.Cleanup();
		TrophyMenuItem.Cleanup();
		UnclaimedRewardItem.Cleanup();
	}

	/// <summary>
	/// Opening loot also clears the new-loot flag, so the loot badge is off on the next Show.
	/// </summary>
	public void OnShowLoot()
	{
		AssetManager.PlayClickSFX();
		gameObject.SetActive(false);
		lootPanel.ShowUI();
		MainThread mainThread = MainThread.GetInstance();
		mainThread.MarkHasNewLoot(false);
	}

	public void OnShowSoftReset()
	{
		AssetManager.PlayClickSFX();
		gameObject.SetActive(false);
		softResetPanel.ShowUI();
	}
	
	public void OnShowTrophies()
	{
		AssetManager.PlayClickSFX();
		gameObject.SetActive(false);
		trophyPanel.ShowUI();
	}
	
	public void OnShowUnclaimedRewards()
	{
		AssetManager.PlayClickSFX();
		gameObject.SetActive(false);
		unclaimedRewardPanel.ShowUI();
	}

	public void OnShowTechs()
	{
		AssetManager.PlayClickSFX();
		MainThread mainThread = MainThread.GetInstance();
		mainThread.GoToTechs();	
	}

	public void OnShowInviteFriends()
	{
		AssetManager.PlayClickSFX();
		gameObject.SetActive(false);
		inviteFriendsPanel.ShowUI();
	}
	
	public void OnShowFriendsList()
	{
		AssetManager.PlayClickSFX();
		gameObject.SetActive(false);
		friendsListPanel.ShowUI();
	}
	
	public void OnShowSettings()
	{
		AssetManager.PlayClickSFX();
		gameObject.SetActive(false);
		settingsPanel.ShowUI();
	}

	/// <summary>
	/// The device's unique identifier goes into the subject line along with the game title.
	/// </summary>
	public void OnEmailSupport()
	{
		AssetManager.PlayClickSFX();
		string deviceID = SystemInfo.deviceUniqueIdentifier;
		GameDataScript.SendEmail("support@game-studio.example", "TECH SUPPORT: Clicker of the Dead #" + deviceID, "Enter message here.\n\nNOTE: Please keep the subject the same so we can track your account properly. Thanks!");
	}

	public void OnGoToForums()
	{
		AssetManager.PlayClickSFX();
		Application.OpenURL("http://forums.game-studio.example/");
	}
	
	public void OnPrivacy()
	{
		AssetManager.PlayClickSFX();
		Application.OpenURL("http://game-studio.example/privacy");
	}

	public void OnShowDailyRewards()
	{
		AssetManager.PlayClickSFX();
		MainThread mainThread = MainThread.GetInstance();
		mainThread.ShowDailyRewards();
	}

	public void OnFacebook()
	{
		AssetManager.PlayClickSFX();
		Application.OpenURL("https://www.facebook.com/ExampleGameStudio");
	}

	public void OnMoreGames()
	{
		AssetManager.PlayClickSFX();
		Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Game+Studio");
	}

	/// <summary>
	/// The date label uses the stored autosave time, parsed as seconds and converted, or the
	/// current time when none is stored. Confirming calls the main thread's autosave-load
	/// transition, and the cancel button is hidden.
	/// </summary>
	public void OnRestore()
	{
		AssetManager.PlayClickSFX();
		DateTime autosaveDate = DateTime.Now;
		if(GameDataScript.GetInstance().GetPData("_lastUpdatedAutosave") != null)
			autosaveDate = MathLibrary.ConvertSecondsToDateTime(double.Parse(GameDataScript.GetInstance().GetPData("_lastUpdatedAutosave")));
		string dateStr = autosaveDate.ToString("MMMM dd, yyyy H:mm");
		
		AssetManager assetManager = AssetManager.GetInstance();
		BasicConfirmPopupScript popup = BasicConfirmPopupScript.GetInstance();
	    popup.popupIcon.sprite = assetManager.iconMonsterPower;
	    popup.popupTitle.text = "RESTORE AUTOSAVE?";
	    popup.popupPortrait.sprite = assetManager.startQuestPhoto;
	    popup.popupSubtitle.text = "FILE " + dateStr + " PST";
	    popup.confirmButtonText.text = "RESTORE";
	    popup.declineButtonText.text = "CANCEL";
	    popup.popupDesc.text = "Are you sure you want to load this autosave file? Your current progress will be lost!";
	    popup.cancelButton.SetActive(false);
	    popup.transform.SetParent(gameObject.transform);
		popup.gameObject.SetActive(true);
		popup.Show(MainThread.GetInstance().GoToLoadAutosaveScene, null, null);
	}

	public void OnCredits()
	{
		AssetManager.PlayClickSFX();
		Application.OpenURL("http://game-studio.example/creditscotd");
	}
	
	/// <summary>
	/// Static badge check with no instance needed. It runs the same tests as Show for trophies,
	/// unclaimed rewards and new loot, but not soft reset, and returns at the first true.
	/// </summary>
	public static bool HasNotice()
	{
		MainThread mainThread = MainThread.GetInstance();
		if(mainThread.GetChemicals() >= TrophyPanel.GetNextTrophyCost() )
		{
			return true;
		}
		
		if(mainThread.HasUnclaimedRewards())
		{
			return true;
		}
		
		return mainThread.HasNewLoot();
	}
	
	public void OnShowNewGame()
	{
		Application.OpenURL(newGameLink);
	}
}
