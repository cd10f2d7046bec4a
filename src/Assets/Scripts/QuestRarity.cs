// QuestData.rarity: 0 common, 1 uncommon, 2 midboss, 3 boss, 10 event missions
public enum QuestRarity
{
    TUTORIAL = 0,
    STORY = 1,
    UNCOMMON = 2,
    MYTHIC = 3,
    MINI_EVENT = 10
}
