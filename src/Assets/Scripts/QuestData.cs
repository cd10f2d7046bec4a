/*
 * Holds a mission's fixed stats, plus the monster level and success chance worked out from attack
 * power.
 */
using System;

public class QuestData
{
    public int questID;
    public string name;
    public int rarity;          // 0 common, 1 uncommon, 2 midboss, 3 boss, 10 event
    public int classType;
    public double duration;     // seconds
    public double energyCost;
    public double levelIndex;   // attack power per monster level

    public QuestData(int questID, string name, int rarity, int classType, double duration, double energyCost, double levelIndex)
    {
        this.questID = questID;
        this.name = name;
        this.rarity = rarity;
        this.classType = classType;
        this.duration = duration;
        this.energyCost = energyCost;
        this.levelIndex = levelIndex;
    }

    public double GetMonsterLevel(double attackPower)
    {
        // Whole levels, never below 1: power 120 against levelIndex 50 gives floor(2.4) = 2, and
        // power 30 still gives 1.
        return Math.Max(1, Math.Floor(attackPower / levelIndex));
    }

    // percent; above 100 when the survivors outmatch the monster
    public static int GetSuccessChance(double playerAP, double monsterAP)
    {
        // Floored: player 99.5 against monster 100 gives 99, and player 150 gives 150.
        return (int)Math.Floor(100 * playerAP / monsterAP);
    }
}
