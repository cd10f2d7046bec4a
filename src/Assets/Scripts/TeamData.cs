/*
 * Holds a four-slot team of hero IDs and derives combat figures from them. Recalculate looks up
 * each filled slot's hero record and current XP, then caches the records, a power value per slot
 * and a summed attack-power multiplier scaled by two tech bonuses. HasPower, GetPowerValue and
 * GetTeamAttackPowerMultiplier read only those cached values, so they stay stale until Recalculate
 * runs again after the heroID fields change. GetTeamPosition and GetHeroIDString read the IDs
 * directly. The static helpers turn a PvP tier number or leaderboard rank into a display title.
 */
using UnityEngine;

public class TeamData
{
	/// <summary>
	/// Five distinct reward-kind codes, 1 through 5; nothing inside this class reads them.
	/// </summary>
	public const int PVP_REWARD_FP = 1;
	public const int PVP_REWARD_ELITE_TOKENS = 2;
	public const int PVP_REWARD_SUPER_TOKENS = 3;
	public const int PVP_REWARD_GEMS = 4;
	public const int PVP_REWARD_HERO_ID = 5;

	/// <summary>
	/// A value of 0 or less marks an empty slot, which Recalculate and GetHeroIDString skip.
	/// </summary>
	public int heroID1;
	public int heroID2;
	public int heroID3;
	public int heroID4;

	/// <summary>
	/// Filled only by Recalculate; an empty slot's record stays null, which HasPower and
	/// GetPowerValue test before use.
	/// </summary>
	public HeroData heroData1;
	public HeroData heroData2;
	public HeroData heroData3;
	public HeroData heroData4;

	public double powerValue1;
	public double powerValue2;
	public double powerValue3;
	public double powerValue4;
	
	/// <summary>
	/// Sum of the team's hero attack powers times the tech bonus factor; 0 until Recalculate runs.
	/// </summary>
	private double baseAPMultiplier;
	
	public TeamData()
	{

	}

	public void Recalculate()
	{
		MainThread main = MainThread.GetInstance();
		HeroDB heroDB = HeroDB.GetInstance();
		// Every cached value is reset first because the slot blocks below add with +=, so a second
		// call would otherwise double the totals.
		baseAPMultiplier = 0f;
		powerValue1 = 0f;
		powerValue2 = 0f;
		powerValue3 = 0f;
		powerValue4 = 0f;
		heroData1 = heroData2 = heroData3 = heroData4 = null;
		if(heroID1 > 0)
		{
			heroData1 = heroDB.GetHeroData(heroID1);
			// Power value is taken at the level derived from the hero's XP, while attack power
			// below is given the raw XP.
			powerValue1 += heroData1.GetPowerValue(HeroData.GetHeroLevel(main.GetHeroXp(heroID1)));
			baseAPMultiplier += heroData1.GetAttackPower(main.GetHeroXp(heroID1));
		}
		if(heroID2 > 0)
		{
			heroData2 = heroDB.GetHeroData(heroID2);
			powerValue2 += heroData2.GetPowerValue(HeroData.GetHeroLevel(main.GetHeroXp(heroID2)));
			baseAPMultiplier += heroData2.GetAttackPower(main.GetHeroXp(heroID2));
		}
		if(heroID3 > 0)
		{
			heroData3 = heroDB.GetHeroData(heroID3);
			powerValue3 += heroData3.GetPowerValue(HeroData.GetHeroLevel(main.GetHeroXp(heroID3)));
			baseAPMultiplier += heroData3.GetAttackPower(main.GetHeroXp(heroID3));
		}
		if(heroID4 > 0)
		{
			heroData4 = heroDB.GetHeroData(heroID4);
			powerValue4 += heroData4.GetPowerValue(HeroData.GetHeroLevel(main.GetHeroXp(heroID4)));
			baseAPMultiplier += heroData4.GetAttackPower(main.GetHeroXp(heroID4));
		}
		// Example: slot attack powers summing to 10, with the two bonuses returning 0.05 and 0.03,
		// give 10 × 1.08 = 10.8. An all-empty team stays 0 whatever the bonuses are.
		baseAPMultiplier *= (1f + TechData.GetAdditiveBonus(3002) + TechData.GetAdditiveBonus(3007));
	}

	public double GetTeamAttackPowerMultiplier()
	{
		return baseAPMultiplier;
	}

	public bool HasPower(int powerID)
	{
		if(heroData1 != null && heroData1.powerID == powerID)
		{
			return true;
		}
		if(heroData2 != null && heroData2.powerID == powerID)
		{
			return true;
		}
		if(heroData3 != null && heroData3.powerID == powerID)
		{
			return true;
		}
		if(heroData4 != null && heroData4.powerID == powerID)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Adds the cached values of every slot whose hero has this power, so two matching heroes
	/// stack. It returns 0 exactly when HasPower would return false.
	/// </summary>
	public double GetPowerValue(int powerID)
	{
		double powerValue = 0d;
		if(heroData1 != null && heroData1.powerID == powerID)
		{
			powerValue += powerValue1;
		}
		if(heroData2 != null && heroData2.powerID == powerID)
		{
			powerValue += powerValue2;
		}
		if(heroData3 != null && heroData3.powerID == powerID)
		{
			powerValue += powerValue3;
		}
		if(heroData4 != null && heroData4.powerID == powerID)
		{
			powerValue += powerValue4;
		}
		return powerValue;
	}

	/// <summary>
	/// Returns the first matching slot, 1 to 4, or 0 when none matches. Passing 0 matches the first
	/// empty slot whose ID field is 0, so a slot 2 left at 0 gives 2.
	/// </summary>
	public int GetTeamPosition(int heroID)
	{
		if(heroID == heroID1)
		{
			return 1;
		}
		if(heroID == heroID2)
		{
			return 2;
		}
		if(heroID == heroID3)
		{
			return 3;
		}
		if(heroID == heroID4)
		{
			return 4;
		}
		return 0;
	}

	/// <summary>
	/// Builds eight colon-separated fields, an "id:level" pair for each slot in order, with "0:0"
	/// for an empty slot. Example: hero 7 at level 3 in slot 1 and the rest empty gives
	/// "7:3:0:0:0:0:0:0".
	/// </summary>
	public string GetHeroIDString()
	{
		MainThread main = MainThread.GetInstance();
		string heroIDString = string.Empty;
		if(heroID1 > 0)
		{
			heroIDString += heroID1 + ":" + HeroData.GetHeroLevel(main.GetHeroXp(heroID1));
		}
		else
		{
			heroIDString += "0:0";
		}
		if(heroID2 > 0)
		{
			heroIDString += ":" + heroID2 + ":" + HeroData.GetHeroLevel(main.GetHeroXp(heroID2));
		}
		else
		{
			heroIDString += ":0:0";
		}
		if(heroID3 > 0)
		{
			heroIDString += ":" + heroID3 + ":" + HeroData.GetHeroLevel(main.GetHeroXp(heroID3));
		}
		else
		{
			heroIDString += ":0:0";
		}
		if(heroID4 > 0)
		{
			heroIDString += ":" + heroID4 + ":" + HeroData.GetHeroLevel(main.GetHeroXp(heroID4));
		}
		else
		{
			heroIDString += ":0:0";
		}
		return heroIDString;
	}

	/// <summary>
	/// Tiers 0 to 27 have fixed names, and anything else falls to the default case. Tier 28 gives
	/// "EX Tier 1", and -1 gives "EX Tier -28".
	/// </summary>
	public static string GetPvpTierTitle(int tier)
	{
		switch(tier)
		{
			case 0:
				return "Runt Tier";
			case 1:
				return "Punk Tier";
			case 2:
				return "Bully Tier";
			case 3:
				return "Initiate Tier";
			case 4:
				return "Tinkerer Tier";
			case 5:
				return "Hunter Tier";
			case 6:
				return "Marksman Tier";
			case 7:
				return "Scrapper Tier";
			case 8:
				return "Expert Tier";
			case 9:
				return "Rogue Tier";
			case 10:
				return "Warrior Tier";
			case 11:
				return "Assassin Tier";
			case 12:
				return "Titan Tier";
			case 13:
				return "Sage Tier";
			case 14:
				return "Veteran Tier";
			case 15:
				return "Monarch Tier";
			case 16:
				return "Tyrant Tier";
			case 17:
				return "Defiler Tier";
			case 18:
				return "Duke Tier";
			case 19:
				return "Warlord Tier";
			case 20:
				return "Exalted Tier";
			case 21:
				return "Savior Tier";
			case 22:
				return "Supreme Tier";
			case 23:
				return "Destroyer Tier";
			case 24:
				return "Annihilator Tier";
			case 25:
				return "Mastermind Tier";
			case 26:
				return "Overlord Tier";
			case 27:
				return "Ultimate Tier";
			default:
				return "EX Tier " + (tier - 27);
		}
	}

	/// <summary>
	/// Each check is an inclusive upper bound tested in rising order, so the first bound reached
	/// wins. Rank 4 gives "Master Rewards", any rank of 1 or below gives "Paragon Rewards", and
	/// ranks above 5000 give "Runt Rewards".
	/// </summary>
	public static string GetPvpLeaderboardTitle(int rank)
	{
		if(rank <= 1)
		{
			return "Paragon Rewards";
		}
		if(rank <= 3)
		{
			return "Champion Rewards";
		}
		if(rank <= 10)
		{
			return "Master Rewards";
		}	
		if(rank <= 25)
		{
			return "Duke Rewards";
		}	
		if(rank <= 50)
		{
			return "Elite Rewards";
		}
		if(rank <= 150)
		{
			return "Warrior Rewards";
		}
		if(rank <= 300)
		{
			return "Rogue Rewards";
		}
		if(rank <= 500)
		{
			return "Scrapper Rewards";
		}
		if(rank <= 1000)
		{
			return "Marksman Rewards";
		}
		if(rank <= 2500)
		{
			return "Hunter Rewards";
		}
		if(rank <= 5000)
		{
			return "Tinkerer Rewards";
		}
		return "Runt Rewards";
	}
}
