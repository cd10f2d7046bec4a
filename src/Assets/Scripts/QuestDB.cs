/*
 * Holds the nineteen missions by id in a per-instance table and picks one for a given attack
 * power. The public RollForMonster rolls a rarity. The private overload then keeps the missions of
 * that rarity the power reaches and draws one at random, stepping down a rarity when none fit.
 * GetMonsterPhoto maps ids to AssetManager's pictures in id order.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestDB
{
    private Dictionary<int, QuestData> DATABASE = new Dictionary<int, QuestData>();

    public QuestDB()
    {
        // id, name, rarity, class, duration, gas, attack power per level
        Add(new QuestData(1, "Lone Walker", 0, 0, 60, 5, 10));
        Add(new QuestData(2, "Zombie Stragglers", 0, 1, 300, 3, 5));
        Add(new QuestData(3, "Rotting Crawlers", 0, 2, 300, 3, 5));
        Add(new QuestData(4, "Feral Hounds", 0, 3, 600, 3, 5));
        Add(new QuestData(5, "Looter Gang", 0, 4, 600, 3, 5));
        Add(new QuestData(6, "Sewer Rats", 0, 1, 900, 3, 5));
        Add(new QuestData(7, "Bloated Walkers", 0, 2, 900, 3, 5));
        Add(new QuestData(8, "Zombie Horde", 1, 3, 1800, 5, 50));
        Add(new QuestData(9, "Raider Outpost", 1, 4, 1800, 5, 50));
        Add(new QuestData(10, "Infected Bear", 1, 1, 1800, 5, 50));
        Add(new QuestData(11, "Mutant Crows", 1, 2, 1800, 5, 50));
        Add(new QuestData(12, "The Butcher", 2, 3, 3600, 8, 500));
        Add(new QuestData(13, "Toxic Brute", 2, 4, 3600, 8, 500));
        Add(new QuestData(14, "Hive Mother", 2, 1, 3600, 8, 500));
        Add(new QuestData(15, "The Abomination", 3, 2, 7200, 12, 5000));
        Add(new QuestData(16, "Warlord Kane", 3, 3, 7200, 12, 5000));
        Add(new QuestData(17, "Spider Broodlings", 10, 4, 1200, 5, 100));
        Add(new QuestData(18, "Web Crawlers", 10, 1, 1200, 5, 100));
        Add(new QuestData(19, "The Spider Queen", 10, 3, 3600, 10, 1000));
    }

    private void Add(QuestData data)
    {
        DATABASE.Add(data.questID, data);
    }

    public QuestData GetQuestData(int questID)
    {
        return DATABASE[questID];
    }

    // a mission for the attack power: common ones most often, event ones while the gather event runs
    public QuestData RollForMonster(double estimatedAttackPower)
    {
        int roll = MathLibrary.Randomize(1, 100);
        // A roll of 3 gives rarity 3, 12 gives 2, 30 gives 1, and anything over 40 gives 0.
        int rarity = roll <= 5 ? 3 : roll <= 15 ? 2 : roll <= 40 ? 1 : 0;
        // While the gather event runs, a second roll of 30 or less replaces that rarity with the
        // event missions' 10.
        if (MainThread.GetInstance().HasGatherEvent() && MathLibrary.Randomize(1, 100) <= 30)
        {
            rarity = 10;
        }
        return RollForMonster(estimatedAttackPower, rarity);
    }

    // a mission of that rarity the attack power reaches at least level 1 of, else of a lower rarity; null if none
    private QuestData RollForMonster(double attackPower, int rarity)
    {
        List<QuestData> list = new List<QuestData>();
        foreach (QuestData data in DATABASE.Values)
        {
            // Mission 1 is never drawn. A power of at least levelIndex means a monster level of 1
            // or more; with a power of 40, no rarity 1 mission (levelIndex 50) fits.
            if (data.questID != 1 && data.rarity == rarity && data.levelIndex <= attackPower)
            {
                list.Add(data);
            }
        }
        if (list.Count > 0) return list[MathLibrary.Randomize(0, list.Count - 1)];
        if (rarity == 0) return null;
        // Falls from 3 to 2 to 1 to 0, and from 10 straight to 0; a power under 5 finds nothing
        // even at rarity 0 and gets null.
        return RollForMonster(attackPower, rarity == 10 ? 0 : rarity - 1);
    }

    public static Sprite GetMonsterPhoto(int questID)
    {
        AssetManager a = AssetManager.GetInstance();
        Sprite[] pics = { a.questPic1, a.questPic2, a.questPic3, a.questPic4, a.questPic5, a.questPic6, a.questPic7, a.questPic8, a.questPic9, a.questPic10,
            a.questPic11, a.questPic12, a.questPic13, a.questPic14, a.questPic15, a.questPic16, a.questPic17, a.questPic18, a.questPic19 };
        // Ids 1 to 19 map to indexes 0 to 18; any other id throws IndexOutOfRangeException.
        return pics[questID - 1];
    }
}
