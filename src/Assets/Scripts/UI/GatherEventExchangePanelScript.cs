/*
 * Trades the player's whole stock of one event item for event points on the server. Show animates
 * the instruction and list into view and refreshes the badge, and OnExchangeItems posts the
 * quantity. OnExchangeSuccess or OnExchangeError then clear bSubmitting, which blocks repeat posts
 * while a request is pending. The local item count drops only after the server reports no error,
 * and the success popup's callback asks the event scene to reload.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class GatherEventExchangePanelScript : MonoBehaviour
{

    public ScrollRect exchangeListScrollRect;

    public GameObject exchangeListCanvas;
    public GameObject instructionObj;
    public GameObject exchangeNoticeBadge;

    public GatherEventSceneScript gatherEventScene;

    private TweenHandler instructionObjTweenHandler;
    private TweenHandler exchangeListCanvasTweenHandler;

    private bool bSubmitting;
    private int gatherEventID;
    /// <summary>
    /// Item whose name appears in the error text; SetGatherEventID resets it to 10000, the same id
    /// Refresh and OnExchangeItems read as a literal.
    /// </summary>
    private int itemID = 10000;
    private JSONClass progressionRanks;

    private MainThread mainThread;

    private double numberOfItemsExchanged;

    void Awake()
    {
        mainThread = MainThread.GetInstance();
    }

    void FixedUpdate()
    {
        if (instructionObjTweenHandler != null)
        {
            instructionObjTweenHandler.FixedUpdate();
        }

        if (exchangeListCanvasTweenHandler != null)
        {
            exchangeListCanvasTweenHandler.FixedUpdate();
        }
    }

    public void SetGatherEventID(int gatherEventID)
    {
        this.gatherEventID = gatherEventID;
        this.itemID = 10000;
    }

    public void Show()
    {
        if (instructionObjTweenHandler == null) {
            instructionObjTweenHandler = new TweenHandler(instructionObj);
        }

        if (exchangeListCanvasTweenHandler == null) {
            exchangeListCanvasTweenHandler = new TweenHandler(exchangeListCanvas);
        }

        // (0, 1) scrolls the list back to its top each time the panel opens.
        exchangeListScrollRect.normalizedPosition = new Vector2(0, 1);

        // The instruction starts after 0.25 s, offset 400 up, and heads back to its original spot.
        // The list follows after 0.5 s, fading in from alpha 0 as it rises from 100 below.
        instructionObjTweenHandler.SetDelay(0.25f);
        instructionObjTweenHandler.transition = 1;
        instructionObjTweenHandler.moveDuration = 0.25f;
        instructionObjTweenHandler.SetToOrigPos();
        instructionObjTweenHandler.DisplacePos(0, 400);
        instructionObjTweenHandler.GoToOrigPos();

        exchangeListCanvasTweenHandler.SetDelay(0.5f);
        exchangeListCanvasTweenHandler.transition = 1;
        exchangeListCanvasTweenHandler.SetAlpha(0);
        exchangeListCanvasTweenHandler.SetTargetAlpha(1, 0.25f);
        exchangeListCanvasTweenHandler.moveDuration = 0.25f;
        exchangeListCanvasTweenHandler.SetToOrigPos();
        exchangeListCanvasTweenHandler.DisplacePos(0, -100);
        exchangeListCanvasTweenHandler.GoToOrigPos();

        Refresh();

        gameObject.SetActive(true);
    }

    public void Refresh()
    {
        exchangeNoticeBadge.SetActive(mainThread.GetItemQty(10000) > 0);
    }

    public void OnExchangeItems()
    {
        if (bSubmitting)
        {
            return;
        }

        // The held quantity, rounded up to a whole number, is both what the request sends and what
        // success later subtracts.
        numberOfItemsExchanged = Math.Ceiling(mainThread.GetItemQty(10000));

        if (numberOfItemsExchanged < 1) {
            mainThread.ShowError("EXCHANGE ERROR", "NOT ENOUGH EVENT ITEMS", "You don't have enough " + ItemDB.GetInstance().GetItemData(this.itemID).name.ToUpper() + " to exchange. Gather more from event missions.");
            return;
        }

        mainThread.ShowNowLoading();
        bSubmitting = true;

        var gameDataScript = GameDataScript.GetInstance();
        
        var postData = new Dictionary<string, string>();
        postData.Add("id", gameDataScript.GetPData("_id"));
        postData.Add("t", gameDataScript.GetPData("_token"));
        postData.Add("geid", "" + this.gatherEventID);
        postData.Add("noi", "" + numberOfItemsExchanged);

        gameDataScript.POST("https://game-server.example/cotd/ge_exchange.php", postData, OnExchangeSuccess, OnExchangeError);
    }

    private void OnExchangeSuccess(WWW www)
    {
        mainThread.HideNowLoading();

        string data = www.text.Trim();

        // An empty body is handled as a connection failure, which also clears bSubmitting.
        if (data == string.Empty) {
            this.OnExchangeError(null);
            return;
        }

        var N = JSON.Parse(data).AsObject;

        if (!N["error"].Value.Equals(string.Empty)) {
            bSubmitting = false;
            mainThread.ShowError("EXCHANGE ERROR", "FAILED TO EXCHANGE ITEMS", N["error"].Value);
            return;
        }

        // Uses the amount that was sent, not a fresh read of the stock.
        mainThread.AddItem(this.itemID, -numberOfItemsExchanged);
        
        int newPoints = int.Parse(N["p"].Value);

        int epEarned = int.Parse(N["pe"].Value);

        bool bHasUnclaimedRewards = int.Parse(N["ur"].Value) > 0;

        // Only ever sets the flag; a zero count leaves what MainThread already holds.
        if (bHasUnclaimedRewards) {
            mainThread.SetHasUnclaimedRewards(true);
        }

        bSubmitting = false;

        var assetManager = AssetManager.GetInstance();

        AssetManager.PlayAchievementSFX();

        var notificationData = new NotificationData(NotificationData.TYPE_DEFAULT, "EXCHANGE SUCCESS", assetManager.iconSuccess, assetManager.startQuestPhoto, "EARNED " + MainThread.formatLongCurrency(epEarned) + " EVENT POINTS!", "Keep on collecting more items and exchange them for awesome rewards!");

        BasicPopupScript notif = MainThread.MakeNotificationPopup(notificationData);

        notif.transform.SetParent(this.gameObject.transform);
        notif.gameObject.SetActive(true);
        // Reload goes in as the popup's first callback and asks the event scene to reload.
        notif.Show(Reload, null);

        Refresh();
    }

    private void Reload()
    {
        this.gatherEventScene.Reload();
    }

    private void OnExchangeError(WWW data)
    {
        bSubmitting = false;

        mainThread.HideNowLoading();

        mainThread.ShowError("EXCHANGE ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
    }

}
