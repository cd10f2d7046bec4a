/*
 * Pools the popup that shows one survivor's stats, portrait and perk list, along with an exile
 * action. InitPool must run before GetInstance, which takes a pooled popup or makes a new one and
 * marks it active. SetData fills the popup from MainThread and the survivor record; Show stretches
 * it to its anchors, scales it up from 0 and resets its scroll. OnClose shrinks it, and its
 * completion callback runs HideUI to return it to the pool. OnExile asks for confirmation, and
 * OnConfirmExile removes the survivor, refreshes the current room and closes the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SurvivorDataPopup : MonoBehaviour
{
    public const int POOL_SIZE = 1;
    public static ArrayList pool, actives;

    public Text survivorNameText;
    public Text levelText;
    public Image classIcon;
    public Text classText;
    public Text foodText;
    public Text materialText;
    public GameObject materialIcon;
    public Text attackPowerText;
    public Text spyPowerText;
    public GameObject spyPowerIcon;
    public GameObject perkBar;
    public Image perkProgressBar;
    public Image portraitFrame;
    public Image portraitFace;
    public Image portraitHair;
    public Text statsBreakdownText;
    public ScrollRect scrollRect;
    public GameObject exileButton;

    private TweenHandler tweenHandler;
    private SurvivorData survivorData;

	/// <summary>
	/// Leaders and other classes take different branches. Leaders show food per tap and leader
	/// perks, and hide the exile button, material icon and spy power. Other classes show food and
	/// materials per minute, survivor perks and the exile button.
	/// </summary>
	public void SetData(SurvivorData survivorData) {
        this.survivorData = survivorData;

        MainThread mainThread = MainThread.GetInstance();
        string survivorID = survivorData.survivorID;
        int level = mainThread.GetSurvivorLevel(survivorData.survivorID);

        survivorNameText.text = survivorData.GetName().ToUpper();
        classIcon.sprite = survivorData.GetClassIcon();
        classText.text = survivorData.GetClassName();
        classText.color = survivorData.GetClassColor();

        levelText.gameObject.SetActive(true);
        levelText.text = "Lv."+level;

        portraitFrame.sprite = survivorData.GetFrameSprite();
        portraitHair.sprite = survivorData.GetHairSprite();
        portraitFace.sprite = survivorData.GetFaceSprite();

        // Each perk line becomes green rich text once the level reaches its requirement; bonuses
        // are fractions multiplied by 100, so 0.25 reads as +25%.
        string strBreakdown = "Perk Bonuses:\n\n";
        if (survivorData.classID == Utilities.CLASS_LEADER) {
            survivorNameText.color = SurvivorData.NAME_COLOR_LEADER;
            exileButton.gameObject.SetActive(false);
            materialIcon.gameObject.SetActive(false);

            foodText.text = "+"+MainThread.formatTinyCurrency(mainThread.GetLeaderFoodPerTap(survivorID))+"/tap";
            spyPowerIcon.gameObject.SetActive(false);

            for (int i = 0; i < SurvivorData.perkReqsLeader.Length; i++) {
                if (level >= SurvivorData.perkReqsLeader[i]) {
                    strBreakdown += "<color=#00FF00>Lv." + SurvivorData.perkReqsLeader[i] + ": +" + (SurvivorData.perkBonusesLeader[i] * 100) + "% Food per tap.</color>\n";
                } else {
                    strBreakdown += "Lv." + SurvivorData.perkReqsLeader[i] + ": +" + (SurvivorData.perkBonusesLeader[i] * 100) + "% Food per tap.\n";
                }
            }
        } else {
            survivorNameText.color = survivorData.GetNameColor();
            exileButton.gameObject.SetActive(true);
            materialIcon.gameObject.SetActive(true);

            foodText.text = "+" + MainThread.formatTinyCurrency(mainThread.GetSurvivorFoodPerMinute(survivorID)) + "/min";
            materialText.text = "+" + MainThread.formatTinyCurrency(mainThread.GetSurvivorMaterialPerMinute(survivorID)) + "/min";

            // Among non-leaders, only scavengers show spy power.
            if (survivorData.classID == Utilities.CLASS_SCAVENGER) {
                spyPowerIcon.gameObject.SetActive(true);
                spyPowerText.text = "" + MainThread.formatTinyCurrency(mainThread.GetSurvivorSpyPower(survivorID));
            } else {
                spyPowerIcon.gameObject.SetActive(false);
            }

            for (int i = 0; i < SurvivorData.perkReqsSurvivor.Length; i++) {
                if (level >= SurvivorData.perkReqsSurvivor[i]) {
                    strBreakdown += "<color=#00FF00>Lv." + SurvivorData.perkReqsSurvivor[i] + ": +" + (SurvivorData.perkBonusesSurvivor[i] * 100) + "% Food/Materials per min.</color>\n";
                } else {
                    strBreakdown += "Lv." + SurvivorData.perkReqsSurvivor[i] + ": +" + (SurvivorData.perkBonusesSurvivor[i] * 100) + "% Food/Materials per min.\n";
                }
            }
        }

        attackPowerText.text = "" + MainThread.formatTinyCurrency(mainThread.GetSurvivorAttackPower(survivorID));
        statsBreakdownText.text = strBreakdown;

        int nextPerkLevelReq = survivorData.GetNextPerkLevelReq();
        int lastPerkLevelReq = survivorData.GetLastPerkLevelReq();

        // int.MaxValue means there is no further perk, which hides the bar. Otherwise the fill is
        // the share of the way from the last requirement to the next: for example, last 5, next 10
        // and level 7 give 2/5 = 0.4, which is then clamped to the range 0 to 1.
        if (nextPerkLevelReq != int.MaxValue) {
            float fillPerk = ((float)(level - lastPerkLevelReq)) / ((float)(nextPerkLevelReq - lastPerkLevelReq));
            perkProgressBar.fillAmount = Mathf.Max(0, Mathf.Min(1, fillPerk));
            perkBar.gameObject.SetActive(true);
        } else {
            perkBar.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Called directly by MakeInstance rather than by Unity.
    /// </summary>
    void OnCreate()
    {
        DontDestroyOnLoad(this.gameObject);
        Init();
    }

    /// <summary>
    /// Creates the tween handler only once; Show calls this again so that a popup that never went
    /// through OnCreate still gets a handler.
    /// </summary>
    protected void Init() {
        if (tweenHandler == null) {
            tweenHandler = new TweenHandler(this.gameObject);
        }
    }

    void FixedUpdate() {
        // The null check keeps physics ticks harmless before Init has run.
        if (tweenHandler != null)
            tweenHandler.FixedUpdate();
    }

    public void Show() {
        Init();
        RectTransform rectTransform = this.gameObject.GetComponent<RectTransform>();
        // Zero offsets put the rect's edges exactly on its anchors.
        rectTransform.offsetMax = new Vector2(0, 0);
        rectTransform.offsetMin = new Vector2(0, 0);

        tweenHandler.transition = 4;
        tweenHandler.SetScale(0, 0, 0);
        tweenHandler.SetTargetScale(1, 1, 1, 0.25f);
        this.gameObject.SetActive(true);

        // ResetScrollRect is invoked by name after 0.1 seconds and sets the normalized position to
        // (0, 1), the top of the scroll content.
        Invoke("ResetScrollRect", 0.1f);
    }

    private void ResetScrollRect() {
        this.scrollRect.normalizedPosition = new Vector2(0, 1);
    }

    public void OnClose() {
        AssetManager.PlayClickSFX();
        // Shrinks to 0 over 0.25 with transition 2, and HideUI runs only when that tween
        // completes.
        tweenHandler.transition = 2;
        tweenHandler.SetTargetScale(0, 0, 0, 0.25f);
        tweenHandler.onCompleteCallback = new TweenHandler.OnTweenHandlerComplete(HideUI);
    }

    public void OnExile() {
        AssetManager.PlayClickAltSFX();
        AssetManager assetManager = AssetManager.GetInstance();
        // The shared confirm popup is configured field by field, reparented under this popup's
        // parent, and given OnConfirmExile as its confirm callback.
        BasicConfirmPopupScript basicPopup = BasicConfirmPopupScript.GetInstance();
        basicPopup.popupIcon.sprite = assetManager.iconFood;
        basicPopup.popupTitle.text = "EXILE SURVIVOR";
        basicPopup.popupPortrait.sprite = assetManager.failQuestPhoto;
        basicPopup.popupSubtitle.text = "REALLY EXILE THIS SURVIVOR?";
        basicPopup.confirmButtonText.text = "EXILE";
        basicPopup.declineButtonText.text = "CANCEL";
        basicPopup.popupDesc.text = "Are you sure you want to exile this survivor? This survivor will leave camp, never to return...";
        basicPopup.cancelButton.SetActive(false);
        basicPopup.transform.SetParent(this.gameObject.transform.parent.transform);
        basicPopup.gameObject.SetActive(true);
        basicPopup.Show(OnConfirmExile, null, null);
    }

    /// <summary>
    /// Removes the survivor first, then refreshes the current room, then closes this popup with its
    /// shrink animation.
    /// </summary>
    public void OnConfirmExile() {
        MainThread mainThread = MainThread.GetInstance();
        mainThread.RemoveSurvivor(survivorData);

        mainThread.GetCurrentRoom().Refresh();

        OnClose();
    }

    public static SurvivorDataPopup GetInstance() {
        // An empty pool gets a new instance, so GetInstance never runs out; each call moves the
        // first pooled popup into actives.
        if (SurvivorDataPopup.pool.Count < 1) {
            SurvivorDataPopup.pool.Add(MakeInstance());
        }
        SurvivorDataPopup script = (SurvivorDataPopup)SurvivorDataPopup.pool[0];
        SurvivorDataPopup.pool.Remove(script);
        SurvivorDataPopup.actives.Add(script);
        return script;
    }

    public static SurvivorDataPopup MakeInstance() {
        AssetManager assetManager = AssetManager.GetInstance();

        GameObject go = Instantiate(assetManager.survivorDataPopupPrefab.gameObject);
        SurvivorDataPopup script = go.GetComponent<SurvivorDataPopup>();
        script.OnCreate();
        script.gameObject.SetActive(false);
        script.gameObject.transform.SetParent(assetManager.transform);
        return script;
    }

    public static void InitPool() {
        if (SurvivorDataPopup.pool == null) {
            SurvivorDataPopup.pool = new ArrayList();
            SurvivorDataPopup.actives = new ArrayList();
        }
        if (SurvivorDataPopup.pool.Count < POOL_SIZE) {
            for (int i = 0; i < POOL_SIZE; i++) {
                SurvivorDataPopup.pool.Add(MakeInstance());
            }
        }
    }

    public void HideUI() {
        this.gameObject.SetActive(false);
        this.gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);
        // The Contains checks let HideUI run twice, or after Cleanup has removed the entry,
        // without duplicating pool entries.
        if (SurvivorDataPopup.actives.Contains(this))
            SurvivorDataPopup.actives.Remove(this);
        if (!SurvivorDataPopup.pool.Contains(this))
            SurvivorDataPopup.pool.Add(this);
    }

    /// <summary>
    /// Hides every active popup immediately, with no closing tween; each entry leaves actives
    /// before HideUI runs, and destroyed ones are skipped and dropped.
    /// </summary>
    public static void Cleanup() {
        if (SurvivorDataPopup.actives == null) {
            return;
        }
        while (SurvivorDataPopup.actives.Count > 0) {
            SurvivorDataPopup script = (SurvivorDataPopup)SurvivorDataPopup.actives[0];
            SurvivorDataPopup.actives.RemoveAt(0);
            if (script == null || script.gameObject == null) {
                continue;
            }
            script.HideUI();
        }
    }

    /// <summary>
    /// Destroys only pooled popups and leaves active ones alone. The emptied pool list remains, so
    /// a later InitPool refills it rather than recreating the lists.
    /// </summary>
    public static void DestroyPool() {
        if (SurvivorDataPopup.pool == null) {
            return;
        }
        while (SurvivorDataPopup.pool.Count > 0) {
            SurvivorDataPopup script = (SurvivorDataPopup)SurvivorDataPopup.pool[0];
            SurvivorDataPopup.pool.RemoveAt(0);
            Destroy(script.gameObject);
        }
    }
}
