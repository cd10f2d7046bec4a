/*
 * Shows one constructible building with its photo, bonus, material cost and buy button, and
 * recycles these rows through a static pool shared by every instance. InitPool fills the pool and
 * GetInstance moves an item into actives. HideUI or Cleanup move items back, and DestroyPool
 * destroys only pooled ones. SetBuildingID triggers Refresh, which masks buildings whose
 * soft-reset requirement is unmet. PurchaseUpgrade rechecks that requirement before passing the ID
 * to the owning ConstructPopup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class ConstructMenuItem : MonoBehaviour
{

    //Constants
    public const int POOL_SIZE = 4;
    /// <summary>
    /// Both lists stay null until InitPool runs. GetInstance and HideUI dereference them without a
    /// check.
    /// </summary>
    public static ArrayList pool;
    public static ArrayList actives;

    // Info text
    public Image portrait;
    public Text buildingNameText;
    public Text buildingDescText;
    public Image buildingNameBar;
    public Text bonusText;
    public Image bonusIcon;
    public Text costText;
    public Image upgradeButton;
    public Sprite upgradeButtonOn;
    public Sprite upgradeButtonOff;
    public ConstructPopup constructPopup;

    private int buildingID;
    private int cost;
    private MainThread mainThread;
    private float elapsedCounter;
    private BuildingData buildingData;
    // Use this for initialization
    private void OnCreate()
    {
        DontDestroyOnLoad(gameObject);
        Init();
    }

    private void Init()
    {
       mainThread = MainThread.GetInstance();
    }

    public void SetBuildingID(int buildingID)
    {
        this.buildingID = buildingID;
        Refresh();
    }

	private void Reset()
	{
	}
       
    public void Refresh()
    {
		AssetManager assetManager = AssetManager.GetInstance ();
        buildingData = BuildingDB.GetInstance().GetBuildingData(buildingID);

        // Level 1 and a count of 1 price the first level of a new building in the current room.
        int level = 1;
        int roomID = mainThread.GetCurrentRoomID();

        portrait.sprite = BuildingDB.GetBuildingPhoto(buildingID);
        buildingNameText.text = buildingData.name.ToUpper();
		UpgradeBuildingMenuItem.SetBonusDetails(buildingData, level, bonusIcon, bonusText,false);
        // Set cost
        double purchaseCost = buildingData.GetCost(level, roomID, 1);
        double matAmt = mainThread.GetMaterials();
        bool getsblue = matAmt >= purchaseCost;
        costText.text = MainThread.formatShortCurrency(purchaseCost);

		// Locked branch: it overwrites the photo, name, colours and cost set above. If
		// softResetsReq is 2, the text reads "Colony #3".
		if (mainThread.GetTotalSoftResets () < buildingData.softResetsReq)
		{
			portrait.sprite = assetManager.unknownPhoto;
			buildingNameText.text = "??????";
			buildingNameText.color = SurvivorData.RARITY_COLOR_COMMON;
			buildingNameBar.color = SurvivorData.RARITY_COLOR_COMMON;
			getsblue = false;
			costText.text = "LOCKED";
			buildingDescText.text = "Unlocked after founding Survivor Colony #" + (buildingData.softResetsReq + 1) + ".";
			upgradeButton.sprite = upgradeButtonOff;
			bonusIcon.gameObject.SetActive (false);
		}
		else
		{
			// Colours are reset and the icon is shown again because a pooled item may still hold
			// the locked state from its last use.
			buildingNameText.color = Color.cyan;
			buildingNameBar.color = Color.cyan;
			buildingDescText.text = buildingData.description;
			if (getsblue)
			{
				upgradeButton.sprite = upgradeButtonOn;

			}
			else
			{
				upgradeButton.sprite = upgradeButtonOff;
			}
			bonusIcon.gameObject.SetActive (true);
		}
    }

    public void PurchaseUpgrade()
    {
		// Checks the buildingData cached by the last Refresh, so Refresh must have run first.
		if (mainThread.GetTotalSoftResets() < buildingData.softResetsReq)
		{
			AssetManager.PlayClickAltSFX ();
			return;
		}

        constructPopup.PurchaseUpgrade(buildingID);
    }
		
    public static ConstructMenuItem GetInstance()
    {
        if (pool.Count < 1)
        {
            pool.Add(MakeInstance());
        }

        // The returned item is still inactive and parented under the AssetManager. Showing and
        // reparenting it is left to the caller.
        ConstructMenuItem script = (ConstructMenuItem)pool[0];
        pool.Remove(script);
        actives.Add(script);

        return script;
    }

    public static ConstructMenuItem MakeInstance()
    {
        AssetManager assetManager = AssetManager.GetInstance();
        GameObject itemObj = Instantiate(assetManager.constructMenuItemPrefab.gameObject);
        ConstructMenuItem script = itemObj.GetComponent<ConstructMenuItem>();

        script.OnCreate();

        // Hide the item
        itemObj.SetActive(false);

        // Put the item in the asset manager
        itemObj.transform.SetParent(assetManager.transform);

        return script;
    }

    public static void InitPool()
    {
        if (pool == null)
        {
            // Initialize the pool and actives array lists
            pool = new ArrayList();
            actives = new ArrayList();
        }

        if (pool.Count < POOL_SIZE)
        {
            for (int i = 0; i < POOL_SIZE; i++)
            {
                pool.Add(MakeInstance());
            }
        }
    }

    //Hide the UI Instance
    public void HideUI()
    {
        gameObject.SetActive(false);
        gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);

        // The Contains checks make repeated HideUI calls harmless and prevent duplicate pool
        // entries.
        if (actives.Contains(this))
        {
            actives.Remove(this);
        }

        if (!pool.Contains(this))
        {
            pool.Add(this);
        }
    }

    // Hides all the currently active menu items
    public static void Cleanup()
    {
        if (actives == null)
            return;

        while (actives.Count > 0)
        {
            ConstructMenuItem script = (ConstructMenuItem)actives[0];
            // The item is removed before HideUI so each pass shrinks the list and the loop ends.
            // Destroyed entries are dropped and not returned to the pool.
            actives.RemoveAt(0);
            if (script == null || script.gameObject == null)
            {
                continue;
            }
            script.Reset();
            script.HideUI();
        }
    }

    public static void DestroyPool()
    {
        if (pool == null)
            return;

        while (pool.Count > 0)
        {
            ConstructMenuItem script = (ConstructMenuItem)pool[0];
            pool.RemoveAt(0);
            // Items in actives are left alone. The pool ends empty but not null, so a later
            // InitPool adds POOL_SIZE new items.
            Destroy(script.gameObject);
        }
    }
}
