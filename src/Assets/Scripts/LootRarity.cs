// LootData.RARITY_* ids
public enum LootRarity
{
    /// <summary>
    /// Values are explicit, so reordering members keeps each stored id.
    /// </summary>
    COMMON = 0,
    UNCOMMON = 1,
    MYTHIC = 2,
    LEGENDARY = 3
}
