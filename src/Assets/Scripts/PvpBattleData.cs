/*
 * Holds one PvP fight against one target. SetData parses the target's colon-separated record and
 * resets the fight. Cripple and Attack each roll the player's power against the target's, then
 * call Recon to rebuild the status text for both sides. The two private flags last across calls on
 * the same object. A successful cripple halves the target's attack power, and a heartbreaker proc
 * multiplies the player's attack power by 2.5 for every later Attack until SetData runs again.
 */
using SimpleJSON;

public class PvpBattleData
{
	public int pvpEventID;
	public int targetUserID;
	public string targetUsername = string.Empty;
	public int playerTier;
	public int targetTier;

	public int heroID1;
	public int heroID2;
	public int heroID3;
	public int heroID4;

	public string status = string.Empty;
	public string targetStatus = string.Empty;

	public int winsAgainstPlayer;
	public int winsAgainstTarget;

	private double targetAttackPower;
	private double targetSpyPower;
	private bool bCrippled;
	private bool bHeartbreaker;

	// targetData: AP:SP:h1:l1:h2:l2:h3:l3:h4:l4:username:points:wins:userID
	public void SetData(string targetData, int pvpEventID, JSONClass progressionRanks)
	{
		// Hero ids come from fields 2, 4, 6 and 8, and username, points, wins and user id from
		// fields 10 to 13, so a record with fewer than 14 fields throws here.
		string[] split = targetData.Split(':');
		this.pvpEventID = pvpEventID;
		targetAttackPower = double.Parse(split[0]);
		targetSpyPower = double.Parse(split[1]);
		heroID1 = int.Parse(split[2]);
		heroID2 = int.Parse(split[4]);
		heroID3 = int.Parse(split[6]);
		heroID4 = int.Parse(split[8]);
		targetUsername = split[10];
		targetTier = GetTier(int.Parse(split[11]), progressionRanks);
		// The player's own battle points are ranked against the same thresholds as the target's,
		// so both tiers share one scale.
		playerTier = GetTier(MainThread.GetInstance().GetBattlePoints(), progressionRanks);
		winsAgainstTarget = int.Parse(split[12]);
		winsAgainstPlayer = 0;
		targetUserID = int.Parse(split[13]);
		// Clearing both flags makes each new target start uncrippled and without heartbreaker.
		bCrippled = false;
		bHeartbreaker = false;
	}

	// tier i + 1 below the i-th points threshold
	private static int GetTier(int points, JSONClass progressionRanks)
	{
		// Keys r0 to r(Count-1) must all exist. Example with r0 = 100 and r1 = 500: 300 points is
		// not below 100 but is below 500, giving tier 2; 600 points is below neither and gets
		// Count + 1 = 3.
		for(int i = 0; i < progressionRanks.Count; i++)
		{
			if(points < int.Parse(progressionRanks["r" + i].Value))
			{
				return i + 1;
			}
		}
		return progressionRanks.Count + 1;
	}

	public double GetPlayerAttackPower()
	{
		return MainThread.GetInstance().GetTotalAttackPower() * (bHeartbreaker ? 2.5 : 1);
	}

	public double GetPlayerSpyPower()
	{
		return MainThread.GetInstance().GetTotalSpyPower();
	}

	// the team's hero powers 20 / 11 lower the enemy's AP / SP; a cripple halves its AP
	public double GetTargetAttackPower()
	{
		TeamData teamData = MainThread.GetInstance().GetTeamData();
		double power = targetAttackPower * (bCrippled ? 0.5 : 1);
		if(teamData.HasPower(HeroData.POWER_PLUS_REDUCE_AP_PERCENT)) power *= 1 - teamData.GetPowerValue(HeroData.POWER_PLUS_REDUCE_AP_PERCENT);
		return power;
	}

	public double GetTargetSpyPower()
	{
		TeamData teamData = MainThread.GetInstance().GetTeamData();
		double power = targetSpyPower;
		if(teamData.HasPower(HeroData.POWER_PLUS_REDUCE_SP_PERCENT)) power *= 1 - teamData.GetPowerValue(HeroData.POWER_PLUS_REDUCE_SP_PERCENT);
		return power;
	}

	public void Recon()
	{
		status = "AP " + MainThread.formatLongCurrency(GetPlayerAttackPower()) + "\nSP " + MainThread.formatLongCurrency(GetPlayerSpyPower()) + (bHeartbreaker ? "\nHEARTBREAKER" : string.Empty);
		targetStatus = "AP " + MainThread.formatLongCurrency(GetTargetAttackPower()) + "\nSP " + MainThread.formatLongCurrency(GetTargetSpyPower()) + (bCrippled ? "\nCRIPPLED" : string.Empty);
	}

	// spy power against spy power; a success cripples the target for the rest of the fight
	public bool Cripple()
	{
		bool bWin = Roll(GetPlayerSpyPower(), GetTargetSpyPower());
		if(bWin) bCrippled = true;
		TeamData teamData = MainThread.GetInstance().GetTeamData();
		// This roll is independent of the cripple result, so heartbreaker can proc on a failed
		// cripple.
		if(teamData.HasPower(HeroData.POWER_HEARTBREAKER) && MathLibrary.randGen.NextDouble() < teamData.GetPowerValue(HeroData.POWER_HEARTBREAKER)) bHeartbreaker = true;
		Recon();
		return bWin;
	}

	// attack power against attack power
	public bool Attack()
	{
		bool bWin = Roll(GetPlayerAttackPower(), GetTargetAttackPower());
		Recon();
		return bWin;
	}

	// wins with the chance power / (power + enemyPower)
	public static bool Roll(double power, double enemyPower)
	{
		// Example: power 30 against 10 wins when the draw in [0, 40) falls under 30, a 75% chance;
		// a power of 0 never wins.
		return MathLibrary.randGen.NextDouble() * (power + enemyPower) < power;
	}
}
