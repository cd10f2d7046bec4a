/*
 * Shows one reward milestone on the mini-event progress bar. SetData parses the reward string sent
 * by the server, and SetReward shows the reward's portrait, its quantity and the points icon for
 * the event type. SetIsRedeemed shows or hides the check mark to match the player's points.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniEventPointMarkerScript : MonoBehaviour
{
	public Image portrait;
	public Text qtyText;
	public Image pointsIcon;
    public GameObject checkMark;

	/// <summary>
	/// Expects "A:B#C#D". The colon separates a leading number from a '#'-separated triple of
	/// reward ID, quantity and counter. For example, "1000:4#50#1" gives reward ID 4 (the gems
	/// portrait) and shows "x50". A missing part or a non-numeric field makes the indexing or Parse
	/// throw before any sprite changes.
	/// </summary>
	public void SetData(int miniEventType,string rewardData){
		string[] rewardTypeData = rewardData.Split(new char[]{':'});
		double rewardQty = double.Parse(rewardTypeData[0]);
		string[] rewardDataArray = rewardTypeData[1].Split(new char[]{'#'});
		int rewardID = int.Parse(rewardDataArray[0]);
		int qty = int.Parse (rewardDataArray [1]);
		int counter = int.Parse (rewardDataArray [2]);
		SetReward (miniEventType, rewardID, qty, counter);
	}

	/// <summary>
	/// Reward IDs outside 1–4 leave the portrait sprite as it was, although the quantity text is
	/// still set. An unknown event type likewise leaves the points icon unchanged.
	/// </summary>
	private void SetReward(int miniEventType,int rewardID,int qty, int counter){
		AssetManager a = AssetManager.GetInstance ();
		switch (rewardID)
        {
            case 1: portrait.sprite = a.resourceFpTokensPhoto; break;
            case 2: portrait.sprite = a.resourceEliteTokensPhoto; break;
            case 3: portrait.sprite = a.resourceSuperTokensPhoto; break;
            case 4: portrait.sprite = a.resourceGemsPhoto;break;
		}
		qtyText.text = "x" + qty;
		switch (miniEventType)
        {
            case MiniEventSceneScript.MINI_EVENT_TYPE_GET_HEROES: pointsIcon.sprite = a.iconMiniEventPoints1; break;
            case MiniEventSceneScript.MINI_EVENT_TYPE_MISSIONS: pointsIcon.sprite = a.iconMiniEventPoints2; break;
            case MiniEventSceneScript.MINI_EVENT_TYPE_TOOLS: pointsIcon.sprite = a.iconMiniEventPoints3; break;
            case MiniEventSceneScript.MINI_EVENT_TYPE_BUILDERS: pointsIcon.sprite = a.iconMiniEventPoints4; break;
            case MiniEventSceneScript.MINI_EVENT_TYPE_RADIO_CALLS: pointsIcon.sprite = a.iconMiniEventPoints5; break;
		}
	}

    /// <summary>
    /// The scene's Refresh calls this with each marker's point threshold already compared against
    /// the player's points.
    /// </summary>
    public void SetIsRedeemed(bool bRedeemed)
    {
        checkMark.SetActive(bRedeemed);
    }
}
