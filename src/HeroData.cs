/// <summary>
/// Describes one hero: the values fixed by the constructor, plus the formulas that turn experience
/// into a level and a level into attack power and power strength. GetHeroLevel maps XP to a level
/// on a doubling scale capped at MAX_LEVEL, and GetXPNeeded is its inverse. GetPowerValue gives the
/// strength of the hero's power at a level. GetAbilityDescription places that value in a rich-text
/// sentence chosen by powerID, so both the name and the description depend on which POWER_ constant
/// the hero was given.
/// </summary>
public class HeroData
{
    /// <summary>
    /// Upper bound applied in GetHeroLevel. Level 12 begins at 2048 XP per GetXPNeeded, and any
    /// larger XP still yields 12.
    /// </summary>
    public const int MAX_LEVEL = 12;

    // hero rarities
    public const int RARITY_RESOURCE = 0;
    public const int RARITY_COMMON = 1;
    public const int RARITY_UNCOMMON = 2;
    public const int RARITY_RARE = 3;
    public const int RARITY_LEGENDARY = 4;

    // hero power ids
    public const int POWER_PLUS_TOTAL_AP_FLAT = 0;
	public const int POWER_PLUS_TOTAL_SP_FLAT = 1;
	public const int POWER_PLUS_TOTAL_FOOD_PER_MIN_FLAT = 2;
	public const int POWER_PLUS_TOTAL_MATERIALS_PER_MIN_FLAT = 3;
	public const int POWER_PLUS_GAS = 4;
	public const int POWER_PLUS_STORAGE_FLAT = 5;
	public const int POWER_PLUS_TEAM_AP_PERCENT = 6;
	public const int POWER_PLUS_TOTAL_AP_PERCENT = 7;
	public const int POWER_PLUS_TOTAL_SP_PERCENT = 8;
	public const int POWER_PLUS_GAS_ICE = 9;
	public const int POWER_PLUS_TOTAL_AP_FLAT_ICE = 10;
    public const int POWER_PLUS_REDUCE_SP_PERCENT = 11;
    public const int POWER_PLUS_GAS_ATTACK = 12;
    public const int POWER_PLUS_TOTAL_AP_PER_HERO = 13;
    public const int POWER_PLUS_TOTAL_SP_PER_HERO = 14;
    public const int POWER_PLUS_TOTAL_AP_PASSIVE = 15;
    public const int POWER_PLUS_TOTAL_SP_PASSIVE = 16;
    public const int POWER_HEARTBREAKER = 17;
    public const int POWER_PLUS_TOTAL_AP_SP_PERCENT = 18;
    public const int POWER_PLUS_TOTAL_AP_SP_PASSIVE = 19;
    public const int POWER_PLUS_REDUCE_AP_PERCENT = 20;
    public const int POWER_GAS_SIPHON = 21;

	public int heroID;
	public string name; // name of hero
	public int rarity;

	/// <summary>
	/// Attack power gained per hero level; GetAttackPower multiplies it by the level derived from
	/// XP.
	/// </summary>
	private double baseAPMultiplier;
	private double excessAP;

	public int powerID; // which power to check below
	/// <summary>
	/// Together with powerPerLevel this defines a straight line: GetPowerValue returns basePower at
	/// level 1 and adds powerPerLevel for each level above it. Percent-type powers hold a fraction
	/// here, which the descriptions multiply by 100.
	/// </summary>
	private double basePower; // power value at level 1
    private double powerPerLevel; // how much power per level

	public string job; // for description
	public string flavorText; // for description

	public HeroData(int heroID, string name, int rarity, double baseAPMultiplier, double excessAP, int powerID, double basePower, double powerPerLevel, string job, string flavorText)
	{
		this.heroID = heroID;
        this.name = name;
        this.rarity = rarity;
        this.baseAPMultiplier = baseAPMultiplier;
        this.excessAP = excessAP;
        this.powerID = powerID;
        this.basePower = basePower;
        this.powerPerLevel = powerPerLevel;
        this.job = job;
        this.flavorText = flavorText;
	}

    /// <summary>
    /// Picks a display name by powerID; each listed power ID has its own name, and any ID not
    /// listed falls to Lucky Strike.
    /// </summary>
    public string GetAbilityName(double heroLevel)
    {
        switch (powerID)
        {
            case HeroData.POWER_PLUS_TOTAL_AP_FLAT:
                return "AP Plus";
            case HeroData.POWER_PLUS_TOTAL_AP_FLAT_ICE:
                return "Chill Touch";
            case HeroData.POWER_PLUS_TOTAL_SP_FLAT:
                return "SP Plus";
            case HeroData.POWER_PLUS_TOTAL_FOOD_PER_MIN_FLAT:
                return "Food Bonus";
            case HeroData.POWER_PLUS_TOTAL_MATERIALS_PER_MIN_FLAT:
                return "Mats Bonus";
            case HeroData.POWER_PLUS_GAS:
                return "Gas Bonus";
            case HeroData.POWER_PLUS_GAS_ICE:
                return "Icy Vigor";
            case HeroData.POWER_PLUS_STORAGE_FLAT:
                return "Storage Plus";
            case HeroData.POWER_PLUS_TEAM_AP_PERCENT:
                return "Rally Team";
            case HeroData.POWER_PLUS_TOTAL_AP_PERCENT:
                return "Bull Rage";
            case HeroData.POWER_PLUS_TOTAL_SP_PERCENT:
                return "Master Spy";
            case HeroData.POWER_PLUS_REDUCE_SP_PERCENT:
                return "SP Down";
            case HeroData.POWER_PLUS_GAS_ATTACK:
                return "Gas Attack";
            case HeroData.POWER_PLUS_TOTAL_AP_PER_HERO:
                return "AP Per Hero";
            case HeroData.POWER_PLUS_TOTAL_SP_PER_HERO:
                return "SP Per Hero";
            case HeroData.POWER_PLUS_TOTAL_AP_PASSIVE:
                return "Passive AP";
            case HeroData.POWER_PLUS_TOTAL_SP_PASSIVE:
                return "Passive SP";
            case HeroData.POWER_HEARTBREAKER:
                return "Heartbreaker";
            case HeroData.POWER_PLUS_TOTAL_AP_SP_PERCENT:
                return "Overdrive";
            case HeroData.POWER_PLUS_TOTAL_AP_SP_PASSIVE:
                return "Super Passive";
            case HeroData.POWER_PLUS_REDUCE_AP_PERCENT:
                return "AP Down";
            case HeroData.POWER_GAS_SIPHON:
                return "Gas Siphon";
            default:
                return "Lucky Strike";
        }
    }

	/// <summary>
	/// Builds a rich-text description by inserting GetPowerValue(heroLevel) into a fixed sentence.
	/// Flat powers show the value as is, percent powers show it times 100 with a % sign, and paired
	/// IDs such as the flat AP and ice variants share one text.
	/// </summary>
	public string GetAbilityDescription(double heroLevel)
	{
		switch(powerID)
		{
            case HeroData.POWER_PLUS_TOTAL_AP_FLAT:
            case HeroData.POWER_PLUS_TOTAL_AP_FLAT_ICE:
                // Flat amount, passed through MainThread.formatLongCurrency with no scaling.
                return "Increase your total <color=#99D9EA>ATTACK POWER</color> by <color=#00FF00>+" + MainThread.formatLongCurrency(GetPowerValue(heroLevel)) + "</color>.";

			case HeroData.POWER_PLUS_TOTAL_SP_FLAT:
			    return "Increase your total <color=#EEE246>SPY POWER</color> by <color=#00FF00>+" + MainThread.formatLongCurrency(GetPowerValue(heroLevel)) + "</color>.";

			case HeroData.POWER_PLUS_TOTAL_FOOD_PER_MIN_FLAT:
			    return "Increase the <color=#FF8400>FOOD</color> produced by your survivors by <color=#00FF00>+" + MainThread.formatLongCurrency(GetPowerValue(heroLevel)) + "/min</color>.";

			case HeroData.POWER_PLUS_TOTAL_MATERIALS_PER_MIN_FLAT:
			    return "Increase the <color=#00A0FF>MATERIALS</color> produced by your survivors by <color=#00FF00>+" + MainThread.formatLongCurrency(GetPowerValue(heroLevel)) + "/min</color>.";

			case HeroData.POWER_PLUS_GAS:
			case HeroData.POWER_PLUS_GAS_ICE:
			    return "Increase your maximum <color=#00FF00>GAS</color> by <color=#00FF00>+" + MainThread.formatLongCurrency(GetPowerValue(heroLevel)) + "</color>.";

            case HeroData.POWER_PLUS_STORAGE_FLAT:
                return "Increase your maximum <color=#B9824C>STORAGE</color> by <color=#00FF00>+" + MainThread.formatLongCurrency(GetPowerValue(heroLevel)) + "</color>, even when this hero is not assigned.";

            case HeroData.POWER_PLUS_TEAM_AP_PERCENT:
			    // The stored value is a fraction, so 0.15 becomes 15 before formatting and is
			    // shown with a % sign.
			    return "Increase the <color=#99D9EA>ATTACK POWER</color> of every assigned team member by <color=#00FF00>+" + MainThread.formatLongCurrency(GetPowerValue(heroLevel) * 100) +"%</color>.";

			case HeroData.POWER_PLUS_TOTAL_AP_PERCENT:
			    return "Increase your total <color=#99D9EA>ATTACK POWER</color> by <color=#00FF00>+" + MainThread.formatLongCurrency(GetPowerValue(heroLevel) * 100) + "%</color>.";

			case HeroData.POWER_PLUS_TOTAL_SP_PERCENT:
			    return "Increase your total <color=#EEE246>SPY POWER</color> by <color=#00FF00>+" + MainThread.formatLongCurrency(GetPowerValue(heroLevel) * 100) + "%</color>.";

            case HeroData.POWER_PLUS_REDUCE_SP_PERCENT:
                return "When invading players, reduce your enemy's <color=#EEE246>SPY POWER</color> by <color=#FF0000>-" + MainThread.formatLongCurrency(GetPowerValue(heroLevel) * 100d) + "%</color>.";

    		case HeroData.POWER_PLUS_GAS_ATTACK:
			    // Here the product is concatenated directly as a double rather than passed through
			    // formatLongCurrency, so it appears in the default double-to-string form. The same
			    // holds for the per-hero, passive, Heartbreaker and Super Passive texts.
			    return "For every <color=#00FF00>10 GAS</color> in your maximum total, gain <color=#00FF00>+" + (GetPowerValue(heroLevel) * 100d) + "%</color> <color=#99D9EA>ATTACK POWER</color>.";

            case HeroData.POWER_PLUS_TOTAL_AP_PER_HERO:
                return "Gain <color=#00FF00>+" + (GetPowerValue(heroLevel) * 100d) + "%</color> <color=#99D9EA>ATTACK POWER</color> for each unique hero in your collection.";

            case HeroData.POWER_PLUS_TOTAL_SP_PER_HERO:
                return "Gain <color=#00FF00>+" + (GetPowerValue(heroLevel) * 100d) + "%</color> <color=#EEE246>SPY POWER</color> for each unique hero in your collection.";

            case HeroData.POWER_PLUS_TOTAL_AP_PASSIVE:
                return "Increase your total <color=#99D9EA>ATTACK POWER</color> by <color=#00FF00>+" + (GetPowerValue(heroLevel) * 100d) + "%</color>, even when this hero is not assigned.";

            case HeroData.POWER_PLUS_TOTAL_SP_PASSIVE:
                return "Increase your total <color=#EEE246>SPY POWER</color> by <color=#00FF00>+" + (GetPowerValue(heroLevel) * 100d) + "%</color>, even when this hero is not assigned.";

            case HeroData.POWER_HEARTBREAKER:
                // Only the chance scales with level; the +150% bonus is fixed text.
                return "After a <color=#EEE246>CRIPPLE</color> attempt, you have a <color=#FFFFFF>" + (GetPowerValue(heroLevel) * 100d) + "%</color> chance to gain <color=#00FF00>+150%</color> <color=#99D9EA>ATTACK POWER</color> for the rest of the fight.";

            case HeroData.POWER_PLUS_TOTAL_AP_SP_PERCENT:
                return "Increase your total <color=#99D9EA>ATTACK POWER</color> and <color=#EEE246>SPY POWER</color> by <color=#00FF00>+" + MainThread.formatLongCurrency(GetPowerValue(heroLevel) * 100) + "%</color>.";

            case HeroData.POWER_PLUS_TOTAL_AP_SP_PASSIVE:
                return "Increase your total <color=#99D9EA>ATTACK POWER</color> and <color=#EEE246>SPY POWER</color> by <color=#00FF00>+" + (GetPowerValue(heroLevel) * 100d) + "%</color>, even when this hero is not assigned.";

            case HeroData.POWER_PLUS_REDUCE_AP_PERCENT:
                return "When invading players, reduce your enemy's <color=#99D9EA>ATTACK POWER</color> by <color=#FF0000>-" + MainThread.formatLongCurrency(GetPowerValue(heroLevel) * 100) + "%</color>.";

            case HeroData.POWER_GAS_SIPHON:
                // Shows the flat gas amount without scaling, unlike the percent-based invasion
                // powers above.
                return "When invading players, recover <color=#00FF00>" + MainThread.formatLongCurrency(GetPowerValue(heroLevel)) + " GAS</color> when you achieve a victory.";

            // Unlisted power IDs reuse the flat attack-power sentence, which pairs with the Lucky
            // Strike name from GetAbilityName.
            default:
                return "Increase your total <color=#99D9EA>ATTACK POWER</color> by <color=#00FF00>+" + MainThread.formatLongCurrency(GetPowerValue(heroLevel)) + "</color>.";
		}
	}

    /// <summary>
    /// Converts total XP to a level on a doubling scale, where level n starts at 2^(n-1) XP. XP
    /// below 1, including zero and negatives, gives level 0.
    /// </summary>
    public static double GetHeroLevel(double heroXp)
    {
        if(heroXp < 1)
        {
            return 0;
        }

        // Floor of log base 2, plus one. XP 1 gives 1, XP 5 gives floor(2.32)+1 = 3, and XP 2048
        // gives 12. XP 5000 would give 13 but is capped at MAX_LEVEL.
        return System.Math.Min(MAX_LEVEL, System.Math.Floor(System.Math.Log(heroXp, 2)) + 1);
    }

    /// <summary>
    /// Returns level times baseAPMultiplier. XP below 1 returns 0 early, which matches level 0 from
    /// GetHeroLevel.
    /// </summary>
    public double GetAttackPower(double heroXp)
    {
        if(heroXp < 1)
        {
            return 0;
        }

        double level = HeroData.GetHeroLevel(heroXp);
        return level * baseAPMultiplier;
    }

    /// <summary>
    /// Linear in level. With basePower 0.05 and powerPerLevel 0.01, level 3 gives 0.05 + 0.01 * 2 =
    /// 0.07. Level 1 returns basePower, and level 0 returns basePower minus one step.
    /// </summary>
    public double GetPowerValue(double heroLevel)
    {
        return (basePower + (powerPerLevel * (heroLevel - 1)));
    }

    /// <summary>
    /// Inverse of GetHeroLevel: the XP at which a level begins, 2^(level-1). Level 3 needs 4 XP and
    /// MAX_LEVEL needs 2048. Any level of 1 or less needs 1, including 0 and negatives.
    /// </summary>
    public static double GetXPNeeded(double level)
    {
        if(level <= 1)
        {
            return 1;
        }

        return System.Math.Pow(2, level - 1);
    }
}
