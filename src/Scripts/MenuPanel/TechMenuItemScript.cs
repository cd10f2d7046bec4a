/*
 * Shows one tech entry in a tech menu list and keeps it in step with game state. SetClassType
 * picks the class, builds the tech ID and reads that class's tech plan balance, then calls
 * Refresh. Refresh reads the tech's level and data and redraws the name, level, scope, cost,
 * icons, requirement state and notice badge. A click passes the tech ID back to the owning
 * TechMenuPanelScript.
 */
using UnityEngine;
using UnityEngine.UI;

public class TechMenuItemScript : MonoBehaviour {

	static public Color BAR_COLOR_ENABLED = MathLibrary.HexToColor("6753FFC8");
	static public Color BAR_COLOR_DISABLED = MathLibrary.HexToColor("66666666");

    /// <summary>
    /// Added to classType * 1000 to form techID: classType 2 with techIndex 3 gives techID 2003.
    /// </summary>
    public int techIndex = 1;

	public Text techNameText;
	public Text levelText;
    public Text scopeText;
    public Text powerText;
	public Image powerIcon;
    public Text costText;
	public Image costIcon;

    public Sprite itemBgOn;
    public Sprite itemBgOff;
    public Image itemBg;

	public CanvasGroup canvasGroup;
    public GameObject noticeBadge;

    public Image reqBar;

	public TechMenuPanelScript techMenuPanel;

    private int classType;
    private int techID;
    private int techLevel;
    private TechData data;
    private double upgradeCost;

    /// <summary>
    /// Plan balance of the current class, read in SetClassType. Refresh compares it with
    /// upgradeCost for the notice badge, so it is only as fresh as the last SetClassType call.
    /// </summary>
    private double currentTechPlans;

    // Use this for initialization
    void Start () {
        // Class 0 is used until a caller picks another, and SetClassType also does the first
        // Refresh.
        SetClassType(0);
    }

    public void SetClassType(int classType)
    {
        this.classType = classType;
        this.techID = this.classType * 1000 + techIndex;

        MainThread mainThread = MainThread.GetInstance();

        // A classType that matches no case leaves currentTechPlans at its previous value.
        switch (classType)
        {
            case Utilities.CLASS_LEADER:
                this.currentTechPlans = mainThread.GetTealTechPlans();
                break;

            case Utilities.CLASS_GUARDIAN:
                this.currentTechPlans = mainThread.GetRedTechPlans();
                break;

            case Utilities.CLASS_BUILDER:
                this.currentTechPlans = mainThread.GetBlueTechPlans();
                break;

            case Utilities.CLASS_HARVESTER:
                this.currentTechPlans = mainThread.GetGreenTechPlans();
                break;

            case Utilities.CLASS_SCAVENGER:
                this.currentTechPlans = mainThread.GetPinkTechPlans();
                break;
        }

        Refresh();
    }

    private void Refresh()
    {
        AssetManager assetManager = AssetManager.GetInstance();
        MainThread mainThread = MainThread.GetInstance();

        this.techLevel = mainThread.GetTechLevel(techID);

        TechDB techDB = TechDB.GetInstance();

        this.data = techDB.GetTechData(techID);

        bool bMeetsReqs = false;

        // A tech with techReqID above 0 needs that other tech at techReqLevel or higher. Below
        // that level, the item is drawn half transparent with a grey name and the disabled bar
        // color.
        if (this.data.techReqID > 0 && mainThread.GetTechLevel(data.techReqID) < this.data.techReqLevel)
        {
            this.canvasGroup.alpha = .5f;

            this.techNameText.color = Color.gray;

            if (reqBar != null)
            {
                reqBar.color = BAR_COLOR_DISABLED;
            }
        }
        else
        {
            bMeetsReqs = true;

            this.canvasGroup.alpha = 1f;

            this.techNameText.color = Color.cyan;

            if (reqBar != null)
            {
                reqBar.color = BAR_COLOR_ENABLED;
            }
        }

        // Priced by TechData.GetCost at the current level. The notice badge check below also uses
        // this value.
        this.upgradeCost = this.data.GetCost(this.techLevel);

        this.techNameText.text = this.data.name.ToUpper();

        // A maxLevel of 0 or less means no cap. A level-3 tech shows "Lv.3/5" with maxLevel 5 and
        // "Lv.3" with no cap, and an unowned tech shows an empty level.
        if (this.techLevel < 1)
        {
            this.levelText.text = "";
        }
        else if (this.data.maxLevel > 0)
        {
            this.levelText.text = "Lv." + this.techLevel + "/" + this.data.maxLevel;
        }
        else
        {
            this.levelText.text = "Lv." + this.techLevel;
        }

        this.scopeText.text = this.data.GetTypeText();

        this.costText.gameObject.SetActive(true);

        // A capped tech that has reached its cap shows MAX in place of a price.
        if (this.data.maxLevel > 0 && this.techLevel >= this.data.maxLevel)
        {
            this.costText.text = "MAX";
        }
        else
        {
            this.costText.text = "" + MainThread.formatTinyCurrency(upgradeCost);
        }

        switch (this.classType)
        {
            case Utilities.CLASS_LEADER:
                this.costIcon.sprite = assetManager.iconTealTechPlan;
                break;

            case Utilities.CLASS_GUARDIAN:
                this.costIcon.sprite = assetManager.iconRedTechPlan;
                break;

            case Utilities.CLASS_BUILDER:
                this.costIcon.sprite = assetManager.iconBlueTechPlan;
                break;

            case Utilities.CLASS_HARVESTER:
                this.costIcon.sprite = assetManager.iconGreenTechPlan;
                break;

            case Utilities.CLASS_SCAVENGER:
                this.costIcon.sprite = assetManager.iconPinkTechPlan;
                break;
        }

        if (this.techLevel > 0)
        {
            this.itemBg.sprite = itemBgOn;
        }
        else
        {
            this.itemBg.sprite = itemBgOff;
        }

        this.powerIcon.gameObject.SetActive(true);

        TechData.SetPowerIconAndText(this.data, this.powerIcon, this.powerText, this.techLevel, false, this.data.classType);

        // The badge shows only for a tech whose requirement is met, that is not at its cap and is
        // not yet owned, and whose cost the class's plans cover; 40 plans against a cost of 30
        // turns it on.
        if (!bMeetsReqs || (data.maxLevel > 0 && techLevel >= data.maxLevel))
        {
            this.noticeBadge.SetActive(false);
        }
        else
        {
            this.noticeBadge.SetActive(this.techLevel < 1 && this.currentTechPlans >= this.upgradeCost);
        }
    }

    //Button Callbacks

    public void OnShowDetails()
    {
        AssetManager.PlayClickAltSFX();
        this.techMenuPanel.ShowTechDetails(this.techID);
    }
}
