/*
 * Builds and updates the scrolling list of survivor rows for the current room, followed by a
 * summon row and a population upgrade row. Init snapshots the room's population figures, returns
 * old rows to the pool, takes one pooled row per survivor and stacks the rows downward from
 * START_Y. Refresh rebuilds through Init when the population or its level has changed; otherwise
 * it only refreshes the rows through UpdateUI, which also combines their notice flags.
 * ToggleMultiplier cycles the shared purchase multiplier that the rows read.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UpgradeSurvivorMenuPanel : MenuPanel
{
    /// <summary>
    /// Row spacing in local units. Row i sits at START_Y - INTERVAL_Y * i, so row 2 is at -112 -
    /// 260 = -372.
    /// </summary>
    public const int INTERVAL_Y = 130;
    public const int START_Y = -112;
    public const int SCROLL_PADDING = 375;

    public bool bShowPopulationItem = true;

    public Canvas panelCanvas;
    public Text multiplierText;
    public Text totalSurvivorsText;
    public Text maxSurvivorLevelText;

    public GameObject upgradesMenuNotice;
    public GameObject upgradesButtonNotice;

    private List<UpgradeSurvivorMenuItem> upgradeSurvivorItems;
    private SummonSurvivorMenuItem summonNewSurvivorItem;
    private UpgradePopulationMenuItem upgradePopulationItem;
    private RoomData roomData;
    /// <summary>
    /// Values seen by the last Init. Refresh compares against them to decide whether to rebuild.
    /// </summary>
    private int lastPopulationLevelChecked;
    private double lastPopulationChecked;
    private double lastMaxPopulationChecked;

    private MainThread mainThread;

    /// <summary>
    /// Needs a current room in MainThread, and UpgradeSurvivorMenuItem.InitPool must already have
    /// run.
    /// </summary>
    public void Init()
    {
        if (mainThread == null)
        {
            mainThread = MainThread.GetInstance();
        }

        int multiplier = mainThread.GetUpgradePanelMultiplier();
        int roomID = mainThread.GetCurrentRoom().roomID;

        roomData = mainThread.GetRoomData(roomID);

        lastPopulationLevelChecked = roomData.populationLevel;
        lastPopulationChecked = mainThread.GetPopulation(roomID);
        lastMaxPopulationChecked = mainThread.GetMaxPopulation(roomID);

        totalSurvivorsText.text = lastPopulationChecked + "/" + lastMaxPopulationChecked;

        List<string> survivors = mainThread.GetRoomSurvivors(roomID);

        //Protagonist

        if (survivors == null)
        {
            // A room with no survivor list gets its protagonist before rows are built, with ID
            // "roomID:0", such as "3:0" for room 3.
            string s = roomID + ":" + 0;
            SurvivorData survivorData = SurvivorDB.GetInstance().MakeSurvivor(s, 0, 0);//< First one is protagonist

            mainThread.AddSurvivor(survivorData);

            survivors = mainThread.GetRoomSurvivors(roomID);
        }

        if (upgradeSurvivorItems == null)
        {
            upgradeSurvivorItems = new List<UpgradeSurvivorMenuItem>();
        }
        else
        {
            // Old rows go back to the pool before new ones are taken, so a rebuild may hand back
            // the same objects.
            for (int j = 0; j < upgradeSurvivorItems.Count; ++j)
            {
                upgradeSurvivorItems[j].HideUI();
            }

            upgradeSurvivorItems.Clear();
        }

        //Populate upgrade items

        for (int i = 0; i < lastPopulationChecked; ++i)
        {
            // One row per counted survivor, so the survivor list must hold at least that many IDs.
            UpgradeSurvivorMenuItem upgradeSurvivorMenuItem = UpgradeSurvivorMenuItem.GetInstance();
            upgradeSurvivorMenuItem.SetSurvivorData(i + 1, mainThread.GetSurvivorData(survivors[i]));

            upgradeSurvivorMenuItem.transform.SetParent(panelCanvas.transform);
            upgradeSurvivorMenuItem.transform.localScale = Vector3.one;
            upgradeSurvivorMenuItem.transform.localPosition = new Vector3(0, START_Y - (INTERVAL_Y * i), 0);
            upgradeSurvivorMenuItem.gameObject.SetActive(true);

            upgradeSurvivorItems.Add(upgradeSurvivorMenuItem);
        }

        int itemIndex = upgradeSurvivorItems.Count;

        // The summon row appears only while there is room for another survivor, and it takes the
        // next slot.
        if (lastPopulationChecked < lastMaxPopulationChecked)
        {
            if (summonNewSurvivorItem == null)
            {
                summonNewSurvivorItem = SummonSurvivorMenuItem.GetInstance();
            }

            summonNewSurvivorItem.transform.SetParent(panelCanvas.transform);
            summonNewSurvivorItem.transform.localScale = Vector3.one;
            summonNewSurvivorItem.transform.localPosition = new Vector3(0, START_Y - (INTERVAL_Y * itemIndex), 0);
            summonNewSurvivorItem.gameObject.SetActive(true);

            itemIndex++;
        }
        else
        {
            if (summonNewSurvivorItem != null)
            {
                summonNewSurvivorItem.HideUI();
            }
        }

        // The population row always takes the slot after the last shown row.
        if (upgradePopulationItem == null)
        {
            upgradePopulationItem = UpgradePopulationMenuItem.GetInstance();
        }

        {
            upgradePopulationItem.transform.SetParent(panelCanvas.transform);
            upgradePopulationItem.transform.localScale = Vector3.one;
            upgradePopulationItem.transform.localPosition = new Vector3(0, START_Y - (INTERVAL_Y * itemIndex), 0);
            upgradePopulationItem.gameObject.SetActive(true);
        }

        // The height leaves one spare interval plus padding: 3 survivors and the summon row give
        // itemIndex 4, and 130 * 5 + 375 = 1025.
        panelCanvas.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(640, Mathf.Abs(INTERVAL_Y * (itemIndex + 1)) + SCROLL_PADDING);

        //Multiplier

        if (multiplier == -1)
        {
            multiplierText.text = "PERK";
        }
        else
        {
            multiplierText.text = "x" + multiplier;
        }

        UpdateUI();
    }

    public void Refresh()
    {
        // Needs Init to have run, since it uses mainThread and roomData.
        int roomID = mainThread.GetCurrentRoom().roomID;

        if (roomData.populationLevel != lastPopulationLevelChecked || lastPopulationChecked != mainThread.GetPopulation(roomID))
        {
            Init();
        }
        else
        {
            UpdateUI();
        }
    }

    private void UpdateUI()
    {
        maxSurvivorLevelText.text = "Lv." + roomData.GetMaxSurvivorLevel();

        bool bHasNotice = false;

        // Every row is refreshed, but once one row reports a notice, the rest are no longer asked.
        for (int i = 0; i < upgradeSurvivorItems.Count; ++i)
        {
            UpgradeSurvivorMenuItem ui = upgradeSurvivorItems[i];

            ui.Refresh();

            if (!bHasNotice)
            {
                bHasNotice = ui.HasNotice();
            }
        }

        if (summonNewSurvivorItem != null)
        {
            summonNewSurvivorItem.Refresh();

            // A hidden summon row's notice is ignored.
            if (!bHasNotice && summonNewSurvivorItem.gameObject.activeSelf)
            {
                bHasNotice = summonNewSurvivorItem.HasNotice();
            }
        }

        if (upgradePopulationItem != null)
        {
            // When bShowPopulationItem is false, the population row is hidden and its notice is
            // ignored.
            if (!bShowPopulationItem)
            {
                upgradePopulationItem.gameObject.SetActive(false);
            }
            else
            {
                upgradePopulationItem.gameObject.SetActive(true);

                upgradePopulationItem.Refresh();

                if (!bHasNotice)
                {
                    bHasNotice = upgradePopulationItem.HasNotice();
                }
            }
        }

        if (upgradesMenuNotice != null)
        {
            upgradesMenuNotice.SetActive(bHasNotice);
        }

        if (upgradesButtonNotice != null)
        {
            upgradesButtonNotice.SetActive(bHasNotice);
        }
    }

    /// <summary>
    /// Cycles 1, 5, 10, 25, 50, 100, PERK (-1), then back to 1; any other stored value restarts at
    /// 1. It looks MainThread up itself, so it does not rely on the field that Init sets.
    /// </summary>
    public void ToggleMultiplier()
    {
        AssetManager.PlayClickAltSFX();

        MainThread mainThread = MainThread.GetInstance();

        int x = mainThread.GetUpgradePanelMultiplier();

        switch (x)
        {
            case 1:
                x = 5;
                break;
            case 5:
                x = 10;
                break;
            case 10:
                x = 25;
                break;
            case 25:
                x = 50;
                break;
            case 50:
                x = 100;
                break;
            case 100:
                x = -1;
                break;
            default:
                x = 1;
                break;
        }

        if (x == -1)
        {
            multiplierText.text = "PERK";
        }
        else
        {
            multiplierText.text = "x" + x;
        }

        // Stored in MainThread, where rows read it in Refresh and PurchaseUpgrade. The current
        // room is refreshed afterwards.
        mainThread.SetUpgradePanelMultiplier(x);

        mainThread.GetCurrentRoom().Refresh();
    }
}
