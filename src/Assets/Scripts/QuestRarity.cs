// QuestData.rarity: common, uncommon, midboss, boss missions and event missions
public enum QuestRarity
{
    TUTORIAL = 0,
    STORY = 1,
    UNCOMMON = 2,
    MYTHIC = 3,
    MINI_EVENT = 10
}
