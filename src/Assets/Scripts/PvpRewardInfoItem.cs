/*
 * Shows one row of PvP reward info: a points or leaderboard-rank requirement and up to four reward
 * slots, all read from one delimited string. Instances are kept in two static lists. InitPool
 * creates the lists and pre-fills the idle one. GetInstance moves an instance from idle to active,
 * and HideUI moves it back. Cleanup hides every active instance, and DestroyPool destroys the idle
 * ones. InitPool must run before any other pool call, because both lists stay null until it does.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PvpRewardInfoItem : MonoBehaviour
{
    /// <summary>
    /// Number of instances InitPool creates up front; GetInstance makes more on demand when the
    /// idle list is empty.
    /// </summary>
    public const int POOL_SIZE = 1;

    /// <summary>
    /// Idle instances; with actives, this partitions every instance handed out, and HideUI moves
    /// entries from actives back here.
    /// </summary>
    public static ArrayList pool;
    public static ArrayList actives;

    public Text rankNameText;
    public Text pointsReqText;

    public GameObject reward1;
    public Image reward1Portrait;
    public Image reward1Frame;
    public Text reward1Qty;

    public GameObject reward2;
    public Image reward2Portrait;
    public Image reward2Frame;
    public Text reward2Qty;

    public GameObject reward3;
    public Image reward3Portrait;
    public Image reward3Frame;
    public Text reward3Qty;

    public GameObject reward4;
    public Image reward4Portrait;
    public Image reward4Frame;
    public Text reward4Qty;

    public GameObject checkMark;
    public Image pointsIcon;

    // private infos
    int rewardID1;
    int rewardQty1;
    int rewardCounter1;

    int rewardID2;
    int rewardQty2;
    int rewardCounter2;

    int rewardID3;
    int rewardQty3;
    int rewardCounter3;

    int rewardID4;
    int rewardQty4;
    int rewardCounter4;

    /// <summary>
    /// Set by SetData on every call; true shows a battle-point threshold with a check mark, false
    /// shows a leaderboard rank.
    /// </summary>
    bool bProgressionReward = true;

    /// <summary>
    /// Called by MakeInstance straight after instantiation rather than by Unity; DontDestroyOnLoad
    /// keeps the object when scenes change.
    /// </summary>
    void OnCreate()
    {
        MonoBehaviour.DontDestroyOnLoad(gameObject);

        Init();
    }

    void Init()
    {
    }

    void Reset()
    {
    }

    /// <summary>
    /// Example: "5000:3#100#0:5#1#12" gives requirement 5000, slot 1 id 3 qty 100 counter 0, and
    /// slot 2 id 5 qty 1 counter 12; slots 3 and 4 get zeros and are hidden. At least two colon
    /// fields and three numeric '#' parts per reward are required, or indexing or int.Parse throws.
    /// </summary>
    public void SetData(bool bProgressionReward, int tier, int currentBattlePoints, string data)
    {
        this.bProgressionReward = bProgressionReward;

        // expected data: battle_points:rewardid#qty#counter:rewardid#qty#counter
        string[] cols = data.Split(':');

        int requirement = int.Parse(cols[0]);

        // progression rewards
        if (bProgressionReward)
        {
            // With 5000 current points against a requirement of 5000 the check mark shows; at 4999
            // it is hidden.
            checkMark.gameObject.SetActive((currentBattlePoints >= requirement) ? (true) : (false));

            pointsReqText.text = "<color=#00FF4C>" + MainThread.formatLongCurrency(requirement) + " POINTS</color> NEEDED";
            rankNameText.text = TeamData.GetPvpTierTitle(tier).ToUpper();
        }
        // end event rewards
        else
        {
            checkMark.gameObject.SetActive(false);

            // In this mode the requirement is a rank: 1 reads "AT SEASON END", and any larger
            // number reads "AND ABOVE".
            if (requirement > 1)
                pointsReqText.text = "<color=#00FF4C>RANK #" + requirement + "</color> AND ABOVE";
            else
                pointsReqText.text = "<color=#00FF4C>RANK #" + requirement + "</color> AT SEASON END";
            rankNameText.text = TeamData.GetPvpLeaderboardTitle(requirement).ToUpper();
        }

        // reward 1
        string[] chunks = cols[1].Split('#');
        rewardID1 = int.Parse(chunks[0]); rewardQty1 = int.Parse(chunks[1]); rewardCounter1 = int.Parse(chunks[2]);
        SetReward(1, rewardID1, rewardQty1, rewardCounter1);

        if (cols.Length > 2)
        {
            chunks = cols[2].Split('#');
            rewardID2 = int.Parse(chunks[0]); rewardQty2 = int.Parse(chunks[1]); rewardCounter2 = int.Parse(chunks[2]);
        }
        else
        {
            // Zeroing a missing slot makes SetReward hide it, so a reused pooled row never keeps a
            // reward from its previous data.
            rewardID2 = 0; rewardQty2 = 0; rewardCounter2 = 0;
        }
        SetReward(2, rewardID2, rewardQty2, rewardCounter2);

        if (cols.Length > 3)
        {
            chunks = cols[3].Split('#');
            rewardID3 = int.Parse(chunks[0]); rewardQty3 = int.Parse(chunks[1]); rewardCounter3 = int.Parse(chunks[2]);
        }
        else
        {
            rewardID3 = 0; rewardQty3 = 0; rewardCounter3 = 0;
        }
        SetReward(3, rewardID3, rewardQty3, rewardCounter3);

        if (cols.Length > 4)
        {
            chunks = cols[4].Split('#');
            rewardID4 = int.Parse(chunks[0]); rewardQty4 = int.Parse(chunks[1]); rewardCounter4 = int.Parse(chunks[2]);
        }
        else
        {
            rewardID4 = 0; rewardQty4 = 0; rewardCounter4 = 0;
        }
        SetReward(4, rewardID4, rewardQty4, rewardCounter4);
    }

    /// <summary>
    /// Picks the portrait from the reward id and writes it to the slot chosen by rewardIndex.
    /// Unlisted ids keep a null portrait with the default frame. Ids below 1 hide the slot instead.
    /// </summary>
    void SetReward(int rewardIndex, int rewardID, int qty, int counter)
    {
        AssetManager am = AssetManager.GetInstance();
        Sprite portrait = null;
        // Default frame for every non-hero reward; only the hero case replaces it with the hero's
        // rarity frame.
        Sprite frame = HeroDB.GetHeroFrame(1);

        switch (rewardID)
        {

            case TeamData.PVP_REWARD_FP:
                portrait = am.resourceFpTokensPhoto;
                break;
            case TeamData.PVP_REWARD_ELITE_TOKENS:
                portrait = am.resourceEliteTokensPhoto;
                break;
            case TeamData.PVP_REWARD_SUPER_TOKENS:
                portrait = am.resourceSuperTokensPhoto;
                break;
            case TeamData.PVP_REWARD_GEMS:
                portrait = am.resourceGemsPhoto;
                break;
            case TeamData.PVP_REWARD_HERO_ID:
                // For hero rewards the counter field carries the hero id used for both portrait
                // and rarity.
                HeroDB hDB = HeroDB.GetInstance();
                HeroData hData = hDB.GetHeroData(counter);

                portrait = HeroDB.GetHeroPortrait(counter);
                frame = HeroDB.GetHeroFrame(hData.rarity);
                break;
        }

        switch (rewardIndex)
        {
            case 1:
                // Zero ids come from the missing columns in SetData.
                if (rewardID < 1)
                {
                    reward1.gameObject.SetActive(false);
                }
                else
                {
                    reward1.gameObject.SetActive(true);
                    reward1Portrait.sprite = portrait;
                    reward1Frame.sprite = frame;

                    reward1Qty.text = "x" + qty;
                }
                break;
            case 2:
                if (rewardID < 1)
                {
                    reward2.gameObject.SetActive(false);
                }
                else
                {
                    reward2.gameObject.SetActive(true);
                    reward2Portrait.sprite = portrait;
                    reward2Frame.sprite = frame;

                    reward2Qty.text = "x" + qty;
                }
                break;
            case 3:
                if (rewardID < 1)
                {
                    reward3.gameObject.SetActive(false);
                }
                else
                {
                    reward3.gameObject.SetActive(true);
                    reward3Portrait.sprite = portrait;
                    reward3Frame.sprite = frame;

                    reward3Qty.text = "x" + qty;
                }
                break;
            case 4:
                if (rewardID < 1)
                {
                    reward4.gameObject.SetActive(false);
                }
                else
                {
                    reward4.gameObject.SetActive(true);
                    reward4Portrait.sprite = portrait;
                    reward4Frame.sprite = frame;

                    reward4Qty.text = "x" + qty;
                }
                break;
        }

    }

    // Object pooling

    public static PvpRewardInfoItem GetInstance()
    {
        // The idle list grows by one when empty, so a caller always gets an instance.
        if (pool.Count < 1)
        {
            pool.Add(MakeInstance());
        }

        // Returned instance is still inactive and parented under AssetManager; the caller must
        // reparent and activate it.
        PvpRewardInfoItem instance = (PvpRewardInfoItem)pool[0];
        pool.Remove(instance);
        actives.Add(instance);

        return instance;
    }

    public static PvpRewardInfoItem MakeInstance()
    {
        AssetManager am = AssetManager.GetInstance();
        // Each copy starts inactive under the AssetManager transform until GetInstance hands it
        // out.
        GameObject go = GameObject.Instantiate(am.pvpRewardInfoItemPrefab.gameObject);
        PvpRewardInfoItem itemScript = go.GetComponent<PvpRewardInfoItem>();
        itemScript.OnCreate();
        itemScript.gameObject.SetActive(false);

        itemScript.gameObject.transform.SetParent(am.transform);

        return itemScript;
    }

    public static void InitPool()
    {
        // if there is no static pool yet, create one
        // a static pool persists over scenes
        if (pool == null)
        {
            pool = new ArrayList();
            actives = new ArrayList();
        }

        // fill up the pool with instances of this object
        if (pool.Count < POOL_SIZE)
        {
            for (int i = 0; i < POOL_SIZE; i++)
                pool.Add(MakeInstance());
        }
    }

    /// <summary>
    /// Returns this row to the idle list. The Contains checks make a second call harmless, so both
    /// Cleanup and callers can use it.
    /// </summary>
    public void HideUI()
    {
        gameObject.SetActive(false);
        gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);

        if (actives.Contains(this))
            actives.Remove(this);

        if (!pool.Contains(this))
            pool.Add(this);
    }

    public static void Cleanup()
    {
        if (actives == null)
            return;

        // Each entry is removed before HideUI runs, so HideUI's own removal finds nothing and the
        // loop shrinks actives by exactly one per pass.
        while (actives.Count > 0)
        {
            PvpRewardInfoItem instance = (PvpRewardInfoItem)actives[0];
            actives.RemoveAt(0);

            // sanity check
            if (instance == null || instance.gameObject == null)
                continue;

            instance.Reset();
            instance.HideUI();
        }
    }

    /// <summary>
    /// Destroys only idle instances; the lists stay non-null, so a later InitPool refills without
    /// recreating them.
    /// </summary>
    public static void DestroyPool()
    {
        if (pool == null)
            return;

        while (pool.Count > 0)
        {
            PvpRewardInfoItem instance = (PvpRewardInfoItem)pool[0];
            pool.RemoveAt(0);

            Destroy(instance.gameObject);
        }
    }
}
