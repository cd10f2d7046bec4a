/*
 * Holds one running quest's ID, attack power, success chance and end time, decides whether it
 * succeeds, and turns a finished quest into granted rewards. GenerateRewards looks up the quest's
 * rarity and class, computes a monster level and makes a series of random draws, each passed to
 * AddToRewardList. AddToRewardList grants the item to the MainThread singleton at once, applying
 * tech and trophy multipliers to some IDs. It then adds the granted amount to the caller's rewards
 * dictionary, a tally keyed by loot ID. Serialize and Parse convert the four fields to and from
 * one semicolon-separated string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActiveQuestData
{
    public int questID;
    public double attackPower;
    /// <summary>
    /// Percent chance. At 100 or more RollForSuccess succeeds without rolling, and GenerateRewards
    /// adds bonus draws at 100 for mini-event quests and above 100 for all other quests.
    /// </summary>
    public int successChance;
    /// <summary>
    /// Stored and serialized as a double; nothing in this class compares it to a clock.
    /// </summary>
    public double timeEnd;

    public ActiveQuestData(int questID, double attackPower, int successChance, double timeEnd)
    {
        this.questID = questID;
        this.attackPower = attackPower;
        this.successChance = successChance;
        this.timeEnd = timeEnd;
    }

    /// <summary>
    /// Scales the percent by 100 onto a roll between 1 and 10000, so a chance of 37 succeeds on
    /// rolls up to 3700.
    /// </summary>
    public bool RollForSuccess()
    {
        if (successChance >= 100)
        {
            return true;
        }

        int ranChance = MathLibrary.Randomize(1, 10000);

        if (ranChance <= (successChance * 100))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Grants qty of lootID to MainThread straight away, then adds the amount actually granted,
    /// after any bonus or rounding, to rewards[lootID], creating the entry if it is absent. For the
    /// five tech-plan IDs, qty becomes ceil(qty × (1 + tech bonus + trophy bonus)) plus a second
    /// flat tech bonus. For example, qty 10 with bonuses 0.2 and 0.1 and a flat 2 gives ceil(13) +
    /// 2 = 15.
    /// </summary>
    private void AddToRewardList(SortedDictionary<int, double> rewards, int lootID, double qty)
    {
        MainThread thread = MainThread.GetInstance();
        double techBonus = 1.0;
        double techXpBonus = 0.0;

        if (lootID == 10106)
        {
            thread.AddGems(qty);
        } else if (lootID == 10102)
        {
            // techXpBonus is added after the ceiling, so it is a flat amount that does not scale
            // with qty. The class tech index and trophy ID change per plan colour.
            techXpBonus = TechData.GetAdditiveBonus(TechData.GetClassTechID(14, 3));
            techBonus += TechData.GetAdditiveBonus(TechData.GetClassTechID(5, 3));
            int trophyID = 24;
            techBonus += TrophyData.GetAdditiveBonus(trophyID);
            qty = Math.Ceiling(qty * techBonus) + techXpBonus;
            thread.AddRedTechPlans(qty);
        } else if (lootID == 10105)
        {
            techXpBonus = TechData.GetAdditiveBonus(TechData.GetClassTechID(14, 4));
            techBonus += TechData.GetAdditiveBonus(TechData.GetClassTechID(5, 4));
            int trophyID = 25;
            techBonus += TrophyData.GetAdditiveBonus(trophyID);
            qty = Math.Ceiling(qty * techBonus) + techXpBonus;
            thread.AddPinkTechPlans(qty);
        } else if (lootID == 10103)
        {
            techXpBonus = TechData.GetAdditiveBonus(TechData.GetClassTechID(14, 2));
            techBonus += TechData.GetAdditiveBonus(TechData.GetClassTechID(5, 2));
            int trophyID = 23;
            techBonus += TrophyData.GetAdditiveBonus(trophyID);
            qty = Math.Ceiling(qty * techBonus) + techXpBonus;
            thread.AddBlueTechPlans(qty);
        } else if (lootID == 10104)
        {
            techXpBonus = TechData.GetAdditiveBonus(TechData.GetClassTechID(14, 1));
            techBonus += TechData.GetAdditiveBonus(TechData.GetClassTechID(5, 1));
            int trophyID = 22;
            techBonus += TrophyData.GetAdditiveBonus(trophyID);
            qty = Math.Ceiling(qty * techBonus) + techXpBonus;
            thread.AddGreenTechPlans(qty);
        } else if (lootID == 10101)
        {
            techXpBonus = TechData.GetAdditiveBonus(TechData.GetClassTechID(14, 0));
            techBonus += TechData.GetAdditiveBonus(TechData.GetClassTechID(5, 0));
            int trophyID = 21;
            techBonus += TrophyData.GetAdditiveBonus(trophyID);
            qty = Math.Ceiling(qty * techBonus) + techXpBonus;
            thread.AddTealTechPlans(qty);
        } else if (lootID == 10007)
        {
            // These four loot IDs are stored as item IDs 101–104, with qty passed unchanged and
            // unrounded.
            thread.AddItem(101, qty);
        } else if (lootID == 10008)
        {
            thread.AddItem(102, qty);
        } else if (lootID == 10009)
        {
            thread.AddItem(103, qty);
        } else if (lootID == 10010)
        {
            thread.AddItem(104, qty);
        } else if (lootID == -1001)
        {
            // Food and materials share tech 4001 as their multiplier: qty 500 with a 0.25 bonus
            // becomes ceil(625) = 625.
            techBonus += TechData.GetAdditiveBonus(4001);
            qty = Math.Ceiling(qty * techBonus);
            thread.AddFood(qty);
        } else if (lootID == -1002)
        {
            techBonus += TechData.GetAdditiveBonus(4001);
            qty = Math.Ceiling(qty * techBonus);
            thread.AddMaterials(qty);
        } else if (lootID == 10200)
        {
            // Mini-event point IDs are rounded up, so fractional amounts, such as rewardQty × qty
            // from the branch below, still grant whole items.
            qty = Math.Ceiling(qty);
            thread.AddItem(10000, qty);
        } else if (lootID == 10202)
        {
            thread.AddItem(10002, Math.Ceiling(qty));
        } else if (lootID == 10203)
        {
            thread.AddItem(10003, Math.Ceiling(qty));
        } else
        {
            // Any ID not matched above goes to the general loot store.
            thread.AddLoot(lootID, qty, false);

            // After adding, only a held quantity of exactly 1.0 sets the new-loot mark. Receiving
            // two copies at once into an empty stock therefore leaves the quantity at 2 and sets
            // no mark.
            if (thread.GetLootQuantity(lootID) == 1.0)
            {
                thread.MarkHasNewLoot(true);
            }

            // During an unfinished QUEST_SUCCESS mini event, each loot item also yields event
            // points scaled by its rarity; one mythic item adds 100 × 1 = 100 of ID 10203, and
            // unlisted rarities count as common (5). The recursive call lands in the 10203 branch,
            // so it never recurses further, and its tally entry is written before this item's.
            if (thread.HasMiniEvent() && !thread.IsMiniEventComplete() && thread.GetMiniEventType() == (int)MiniEvent.QUEST_SUCCESS)
            {
                LootData lootData = thread.GetLootDB().GetLootData(lootID);
                int rewardQty = 0;

                switch (lootData.lootRarity)
                {
                    default:
                    case (int)LootRarity.COMMON:
                        rewardQty = 5;
                        break;

                    case (int)LootRarity.UNCOMMON:
                        rewardQty = 25;
                        break;

                    case (int)LootRarity.MYTHIC:
                        rewardQty = 100;
                        break;

                    case (int)LootRarity.LEGENDARY:
                        rewardQty = 350;
                        break;
                }

                AddToRewardList(rewards, 10203, rewardQty * qty);
            }
        }

        // Every branch reaches here, so the tally records the post-bonus qty that MainThread
        // received. Repeated IDs accumulate: two grants of 1 give 2.
        double qty2 = qty;

        if (rewards.ContainsKey(lootID))
        {
            qty2 += rewards[lootID];
        }

        rewards[lootID] = qty2;
    }

    /// <summary>
    /// Grants every reward for a finished quest and records each in rewards, which may already hold
    /// entries. The monster level comes from the attackPower argument, not the field. The classType
    /// argument only steers some loot rolls, while XP, food and materials follow the quest's own
    /// classType. Mini-event quests take their own branch and return early. For the rest, the
    /// rarity blocks are not chained: rarity 3 or more gets the rarity-3, rarity-2 and rarity-1
    /// blocks plus the common tail, and lower rarities get fewer.
    /// </summary>
    public void GenerateRewards(SortedDictionary<int, double> rewards, double attackPower, int classType)
    {
        MainThread mainThread = MainThread.GetInstance();
        LootDB lootDB = mainThread.GetLootDB();
        QuestDB questDB = mainThread.GetQuestDB();
        QuestData questData = questDB.GetQuestData(questID);
        // level scales most random ranges below; at level 40, for example, the tail's XP draws
        // range from 90 to 135.
        double level = questData.GetMonsterLevel(attackPower);

        if (questData.rarity == (int)QuestRarity.MINI_EVENT)
        {
            // Quest 19 takes the larger branch, doubling both the fixed part and the level-scaled
            // range for ID 10200.
            if (questID != 19)
            {
                AddToRewardList(rewards, 10200, 150.0 + MathLibrary.Randomize(level, level * 2.0));

                if (successChance >= 100)
                {
                    //Bonus
                    AddToRewardList(rewards, 10200, 100.0);
                }

                // An else-if chain with a fresh roll per test, so at most one item drops. At level
                // 30 the mythic test is skipped, then the uncommon roll runs, and only if that
                // fails does the common roll run.
                if (level >= 100.0 && MathLibrary.Randomize(0, 100) >= 50)
                {
                    AddToRewardList(rewards, lootDB.RollForLoot((int)LootRarity.MYTHIC, 0), 1);
                } else if (level >= 25.0 && MathLibrary.Randomize(0, 100) >= 50)
                {
                    AddToRewardList(rewards, lootDB.RollForLoot((int)LootRarity.UNCOMMON, 0), 1);
                } else if (MathLibrary.Randomize(0, 100) >= 25)
                {
                    AddToRewardList(rewards, lootDB.RollForLoot((int)LootRarity.COMMON, 0), 1);
                }
            } else
            {
                AddToRewardList(rewards, 10200, 300.0 + MathLibrary.Randomize(level * 2.0, level * 4.0));

                if (successChance >= 100)
                {
                    //Bonus
                    AddToRewardList(rewards, 10200, 200.0);
                }

                // These two rolls yield at most one of IDs 10009 or 10008.
                if (MathLibrary.Randomize(0, 100) >= 30)
                {
                    AddToRewardList(rewards, 10009, 1);
                } else if (MathLibrary.Randomize(0, 100) >= 50)
                {
                    AddToRewardList(rewards, 10008, 1);
                }

                if (level >= 300.0 && MathLibrary.Randomize(0, 100) >= 75)
                {
                    AddToRewardList(rewards, lootDB.RollForLoot((int)LootRarity.LEGENDARY, 0), 1);
                } else if (MathLibrary.Randomize(0, 100) >= 50)
                {
                    AddToRewardList(rewards, lootDB.RollForLoot((int)LootRarity.MYTHIC, 0), 1);
                } else if (MathLibrary.Randomize(0, 100) >= 25)
                {
                    AddToRewardList(rewards, lootDB.RollForLoot((int)LootRarity.UNCOMMON, 0), 1);
                }

                // Quest 19 always adds one common item on top of any rarer drop above.
                AddToRewardList(rewards, lootDB.RollForLoot((int)LootRarity.COMMON, 0), 1);
            }
            
            // Both mini-event branches end here. They grant XP for class 0 and for a class from
            // Randomize(1, 4), plus one or two of ID 10007, and event points while a
            // QUEST_COMPLETE event is running; the return then skips everything below.
            AddToRewardList(rewards, GetClassXP(0), MathLibrary.Randomize(100.0 + (level * 2.0), 250.0 + (level * 5.0)));
            AddToRewardList(rewards, GetClassXP(MathLibrary.Randomize(1, 4)), MathLibrary.Randomize(100.0 + (level * 2.0), 150.0 + (level * 5.0)));

            AddToRewardList(rewards, 10007, MathLibrary.Randomize(1, 2));
            if (mainThread.HasMiniEvent() && !mainThread.IsMiniEventComplete() && mainThread.GetMiniEventType() == (int)MiniEvent.QUEST_COMPLETE)
            {
                AddToRewardList(rewards, 10202, 30);
            }
            return;
        } else if (questData.rarity >= 3)
        {
            // Bonus drops in this block and the lower ones need successChance above 100 and must
            // also pass their own roll.
            if (successChance > 100 && MathLibrary.Randomize(0, 100) >= 50)
            {
                //Bonus
                AddToRewardList(rewards, GetClassXP(questData.classType), MathLibrary.Randomize(100000.0, 150000.0));
            }

            AddToRewardList(rewards, GetClassXP(questData.classType), MathLibrary.Randomize(100000.0 + (level * 7.0), 100000.0 + (level * 12.0)));
            AddToRewardList(rewards, GetClassXP(0), MathLibrary.Randomize(100000.0 + (level * 7.0), 100000.0 + (level * 12.0)));

            // Builders and harvesters get an extra roll for ID 10010 on top of the guaranteed one
            // below.
            if (questData.classType == (int)SurvivorClass.BUILDER || questData.classType == (int)SurvivorClass.HARVESTER)
            {
                if (MathLibrary.Randomize(0, 100) >= 50)
                {
                    AddToRewardList(rewards, 10010, 1);
                }
            }

            AddToRewardList(rewards, 10010, 1);
            AddToRewardList(rewards, 10009, 1);
            AddToRewardList(rewards, 10007, 1);

            if (questData.classType == (int)SurvivorClass.HARVESTER || questData.classType == (int)SurvivorClass.SCAVENGER)
            {
                // The first factor runs from 1 to 1 + level/10, so at level 50 a 10000–20000 draw
                // can be multiplied by up to 6.
                AddToRewardList(rewards, -1001, (1.0 + MathLibrary.Randomize(0.0, level / 10.0)) * MathLibrary.Randomize(10000, 20000));
            }

            if (questData.classType == (int)SurvivorClass.HARVESTER || questData.classType == (int)SurvivorClass.GUARDIAN)
            {
                AddToRewardList(rewards, -1002, (1.0 + MathLibrary.Randomize(0.0, level / 10.0)) * 7500);
            }

            if (successChance > 100 && MathLibrary.Randomize(0, 100) >= 75)
            {
                //Bonus
                AddToRewardList(rewards, lootDB.RollForLoot((int)LootRarity.LEGENDARY, -1), 1);
            }

            if (MathLibrary.Randomize(0, 100) >= 75)
            {
                AddToRewardList(rewards, lootDB.RollForLoot((int)LootRarity.LEGENDARY, -1), 1);
            }

            if (MathLibrary.Randomize(0, 100) >= 50)
            {
                AddToRewardList(rewards, lootDB.RollForLoot((int)LootRarity.MYTHIC, classType), 1);
            }

            AddToRewardList(rewards, lootDB.RollForLoot((int)LootRarity.UNCOMMON, -1), 1);
        }

        // Not an else-if, so quests of rarity 3 or more also collect this block.
        if (questData.rarity >= 2)
        {
            if (successChance > 100 && MathLibrary.Randomize(0, 100) >= 50)
            {
                //Bonus
                AddToRewardList(rewards, GetClassXP(questData.classType), MathLibrary.Randomize(25000.0, 50000.0));
            }

            AddToRewardList(rewards, GetClassXP(questData.classType), MathLibrary.Randomize(25000.0 + (level * 5.0), 25000.0 + (level * 10.0)));
            AddToRewardList(rewards, GetClassXP(0), MathLibrary.Randomize(25000.0 + (level * 5.0), 25000.0 + (level * 10.0)));

            AddToRewardList(rewards, 10009, 1);
            AddToRewardList(rewards, 10008, 1);

            if (questData.classType == (int)SurvivorClass.BUILDER || questData.classType == (int)SurvivorClass.HARVESTER)
            {
                if (MathLibrary.Randomize(0, 100) >= 50)
                {
                    AddToRewardList(rewards, 10009, 1);
                }
            }

            if (questData.classType == (int)SurvivorClass.BUILDER || questData.classType == (int)SurvivorClass.HARVESTER)
            {
                AddToRewardList(rewards, 10007, 1);
            }

            if (questData.classType == (int)SurvivorClass.HARVESTER || questData.classType == (int)SurvivorClass.SCAVENGER)
            {
                AddToRewardList(rewards, -1001, (1.0 + MathLibrary.Randomize(0.0, level / 10.0)) * MathLibrary.Randomize(1000, 2000));
            }

            if (questData.classType == (int)SurvivorClass.HARVESTER || questData.classType == (int)SurvivorClass.GUARDIAN)
            {
                AddToRewardList(rewards, -1002, (1.0 + MathLibrary.Randomize(0.0, level / 10.0)) * 1200);
            }

            if (MathLibrary.Randomize(0, 100) >= 75)
            {
                AddToRewardList(rewards, lootDB.RollForLoot((int)LootRarity.MYTHIC, classType), 1);
            }

            AddToRewardList(rewards, lootDB.RollForLoot((int)LootRarity.UNCOMMON, -1), 1);
        }

        // Rarity 1 and above; every quest past the mini-event branch still reaches the common tail
        // after this block.
        if (questData.rarity >= 1)
        {
            if (successChance > 100 && MathLibrary.Randomize(0, 100) >= 50)
            {
                //Bonus
                AddToRewardList(rewards, GetClassXP(questData.classType), MathLibrary.Randomize(1000.0, 5000.0));
            }

            AddToRewardList(rewards, GetClassXP(questData.classType), MathLibrary.Randomize(1000.0 + (level * 2.0), 1000.0 + (level * 4.0)));
            AddToRewardList(rewards, GetClassXP(0), MathLibrary.Randomize(1000.0 + (level * 2.0), 1000.0 + (level * 4.0)));

            if (questData.classType == (int)SurvivorClass.HARVESTER || questData.classType == (int)SurvivorClass.SCAVENGER)
            {
                AddToRewardList(rewards, -1001, (1.0 + MathLibrary.Randomize(0.0, level / 10.0)) * MathLibrary.Randomize(700, 1000));
            }

            if (questData.classType == (int)SurvivorClass.HARVESTER || questData.classType == (int)SurvivorClass.GUARDIAN)
            {
                AddToRewardList(rewards, -1002, (1.0 + MathLibrary.Randomize(0.0, level / 10.0)) * 750);
            }

            if (questData.classType == (int)SurvivorClass.BUILDER || questData.classType == (int)SurvivorClass.HARVESTER)
            {
                // The first grant picks 10007 or 10008 by a roll below 50; the second always adds
                // 10007.
                AddToRewardList(rewards, MathLibrary.Randomize(0, 100) < 50 ? 10007 : 10008, MathLibrary.Randomize(1, 2));
                AddToRewardList(rewards, 10007, MathLibrary.Randomize(1, 2));
            }

            if (MathLibrary.Randomize(0, 100) >= 60)
            {
                AddToRewardList(rewards, lootDB.RollForLoot((int)LootRarity.UNCOMMON, classType), 1);
            }

            if (successChance > 100 && MathLibrary.Randomize(0, 100) >= 70)
            {
                //Bonus
                AddToRewardList(rewards, lootDB.RollForLoot((int)LootRarity.COMMON, -1), 1);
            }

            AddToRewardList(rewards, lootDB.RollForLoot((int)LootRarity.COMMON, classType), 1);
        }

        // The common tail that every non-mini-event quest receives, whatever its rarity.
        AddToRewardList(rewards, GetClassXP(questData.classType), MathLibrary.Randomize(50.0 + level, 75.0 + (level * 1.5)));
        AddToRewardList(rewards, GetClassXP(0), MathLibrary.Randomize(50.0 + level, 75.0 + (level * 1.5)));

        if (questData.classType == (int)SurvivorClass.BUILDER || questData.classType == (int)SurvivorClass.HARVESTER)
        {
            if (MathLibrary.Randomize(0, 100) >= 50)
            {
                AddToRewardList(rewards, MathLibrary.Randomize(0, 100) < 50 ? 10007 : 10008, 1);
            }
        }

        if (questData.classType == (int)SurvivorClass.BUILDER || questData.classType == (int)SurvivorClass.HARVESTER)
        {
            AddToRewardList(rewards, 10007, MathLibrary.Randomize(1, 2));
        }

        // Ensures item 101 is on hand, since ID 10007 is the loot ID that AddToRewardList converts
        // into item 101.
        if (mainThread.GetItemQty(101) < 1.0)
        {
            AddToRewardList(rewards, 10007, 1);
        }

        if (questData.classType == (int)SurvivorClass.HARVESTER || questData.classType == (int)SurvivorClass.SCAVENGER)
        {
            AddToRewardList(rewards, -1001, (1.0 + MathLibrary.Randomize(0.0, level / 10.0)) * MathLibrary.Randomize(500, 700));
        }

        if (questData.classType == (int)SurvivorClass.HARVESTER || questData.classType == (int)SurvivorClass.GUARDIAN)
        {
            AddToRewardList(rewards, -1002, (1.0 + MathLibrary.Randomize(0.0, level / 10.0)) * 500);
        }

        // Here a successChance above 100 makes the common drop certain rather than adding a
        // separate bonus roll.
        if (successChance > 100 || MathLibrary.Randomize(0, 100) >= 60)
        {
            AddToRewardList(rewards, lootDB.RollForLoot((int)LootRarity.COMMON, classType), 1);
        }

        // Event points depend on quest rarity; TUTORIAL and unlisted rarities get 15.
        if (mainThread.HasMiniEvent() && !mainThread.IsMiniEventComplete() && mainThread.GetMiniEventType() == (int)MiniEvent.QUEST_COMPLETE)
        {
            int miniEventQty = 0;

            switch(questData.rarity)
            {
                case (int)QuestRarity.TUTORIAL:
                default:
                    miniEventQty = 15;
                    break;

                case (int)QuestRarity.MINI_EVENT:
                case (int)QuestRarity.STORY:
                    miniEventQty = 30;
                    break;

                case (int)QuestRarity.UNCOMMON:
                    miniEventQty = 100;
                    break;

                case (int)QuestRarity.MYTHIC:
                    miniEventQty = 500;
                    break;
            }

            AddToRewardList(rewards, 10202, miniEventQty);
        }

        // Called once, after all the grants, rather than once per item.
        mainThread.Recalculate();
    }

    /// <summary>
    /// Maps a class to the loot ID that AddToRewardList sends to one of the tech-plan adders. A
    /// classType of -1 first draws a class with Randomize(0, 4), and class 0 or any unlisted value
    /// maps to 10101.
    /// </summary>
    public static int GetClassXP(int classType)
    {
        if (classType == -1)
        {
            //Randomize Class
            classType = MathLibrary.Randomize(0, 4);
        }

        switch (classType)
        {
            case (int)SurvivorClass.SCAVENGER:
                return 10105;

            case (int)SurvivorClass.GUARDIAN:
                return 10102;

            case (int)SurvivorClass.BUILDER:
                return 10103;

            case (int)SurvivorClass.HARVESTER:
                return 10104;

            default:
                return 10101;
        }
    }

    /// <summary>
    /// Joins the fields with ';' in constructor order. Default number formatting follows the
    /// current culture, so Parse must run under the same culture to read the doubles back.
    /// </summary>
    public string Serialize()
    {
        return questID + ";" + attackPower + ";" + successChance + ";" + timeEnd;
    }

    /// <summary>
    /// Expects exactly the four fields Serialize writes, in that order. A missing field throws
    /// IndexOutOfRangeException and a malformed number throws FormatException.
    /// </summary>
    public static ActiveQuestData Parse(string serialData)
    {
        string[] split = serialData.Split(';');
        return new ActiveQuestData(int.Parse(split[0]), double.Parse(split[1]), int.Parse(split[2]), double.Parse(split[3]));
    }
}
