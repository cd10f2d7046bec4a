/*
 * Lazily builds a single registry of every item the game defines, keyed by integer ID, and hands
 * out ItemData records by lookup. IDs fall in three bands: tech plans 1 to 5, radio calls 101 to
 * 104, and event items from 10000 upward. The constructor is private, so GetInstance or Init is
 * the only way to create the table, and GetItemData then reads from it.
 */
using System.Collections.Generic;

public class ItemDB
{
	public const int ITEM_ID_TEAL_TECH_PLAN = 1;
	public const int ITEM_ID_GREEN_TECH_PLAN = 2;
	public const int ITEM_ID_BLUE_TECH_PLAN = 3;
	public const int ITEM_ID_RED_TECH_PLAN = 4;
	public const int ITEM_ID_PINK_TECH_PLAN = 5;
	
    public const int ITEM_ID_BASIC_RADIO_CALL = 101;
	public const int ITEM_ID_BLUE_RADIO_CALL = 102;
    public const int ITEM_ID_GOLDEN_RADIO_CALL = 103;
    public const int ITEM_ID_SUPER_RADIO_CALL = 104;

	public const int ITEM_ID_EVENT_ITEM_FIREWORKS = 10000;
	public const int ITEM_ID_EVENT_ITEM_DOG_TAGS = 10001;
	public const int ITEM_ID_EVENT_ITEM_SKULL_RINGS = 10002;
	public const int ITEM_ID_EVENT_ITEM_CANNED_CARROTS = 10003;
	public const int ITEM_ID_EVENT_ITEM_GOLD_HAMMERS = 10004;
	public const int ITEM_ID_EVENT_ITEM_KEYCHAIN_DOLLS = 10005;

	/// <summary>
	/// Set once by Init; stays null until GetInstance or Init is first called.
	/// </summary>
	public static ItemDB INSTANCE;
	private Dictionary<int, ItemData> DATABASE = new Dictionary<int, ItemData>();

	private ItemDB()
	{
		// The tech plans are keyed by literal numbers equal to the ITEM_ID constants above, and
		// each record's itemID matches its key.
		DATABASE.Add(1, new ItemData(1, "Teal Tech Plan", "Used to level up CAMP LEADER tech upgrades."));
		DATABASE.Add(2, new ItemData(2, "Green Tech Plan", "Used to level up HARVESTER tech upgrades."));
		DATABASE.Add(3, new ItemData(3, "Blue Tech Plan", "Used to level up BUILDER tech upgrades."));
		DATABASE.Add(4, new ItemData(4, "Red Tech Plan", "Used to level up GUARDIAN tech upgrades."));
		DATABASE.Add(5, new ItemData(5, "Pink Tech Plan", "Used to level up SCAVENGER tech upgrades."));

        DATABASE.Add(ItemDB.ITEM_ID_BASIC_RADIO_CALL, new ItemData(ItemDB.ITEM_ID_BASIC_RADIO_CALL, "Basic Radio Call", "Used to recruit a COMMON or better survivor."));
        DATABASE.Add(ItemDB.ITEM_ID_BLUE_RADIO_CALL, new ItemData(ItemDB.ITEM_ID_BLUE_RADIO_CALL, "Blue Radio Call", "Used to recruit an UNCOMMON or better survivor."));
        DATABASE.Add(ItemDB.ITEM_ID_GOLDEN_RADIO_CALL, new ItemData(ItemDB.ITEM_ID_GOLDEN_RADIO_CALL, "Golden Radio Call", "Used to recruit a RARE or better survivor."));
        DATABASE.Add(ItemDB.ITEM_ID_SUPER_RADIO_CALL, new ItemData(ItemDB.ITEM_ID_SUPER_RADIO_CALL, "Super Radio Call", "Used to recruit a HEROIC or better survivor."));

        DATABASE.Add(ItemDB.ITEM_ID_EVENT_ITEM_FIREWORKS, new ItemData(ItemDB.ITEM_ID_EVENT_ITEM_FIREWORKS, "Fireworks", "Used to fend off the Spider Queen's Invasion."));
        DATABASE.Add(ItemDB.ITEM_ID_EVENT_ITEM_DOG_TAGS, new ItemData(ItemDB.ITEM_ID_EVENT_ITEM_DOG_TAGS, "Dog Tags", "Used as an ID in the army."));
        DATABASE.Add(ItemDB.ITEM_ID_EVENT_ITEM_SKULL_RINGS, new ItemData(ItemDB.ITEM_ID_EVENT_ITEM_SKULL_RINGS, "Skull Rings", "A novelty ring with a big skull in the middle."));
        DATABASE.Add(ItemDB.ITEM_ID_EVENT_ITEM_CANNED_CARROTS, new ItemData(ItemDB.ITEM_ID_EVENT_ITEM_CANNED_CARROTS, "Canned Carrots", "Vegetables in a can. Rich in Vitamin A."));
        DATABASE.Add(ItemDB.ITEM_ID_EVENT_ITEM_GOLD_HAMMERS, new ItemData(ItemDB.ITEM_ID_EVENT_ITEM_GOLD_HAMMERS, "Gold Hammers", "Tiny decorative hammers wrapped in gold foil."));
        DATABASE.Add(ItemDB.ITEM_ID_EVENT_ITEM_KEYCHAIN_DOLLS, new ItemData(ItemDB.ITEM_ID_EVENT_ITEM_KEYCHAIN_DOLLS, "Keychain Dolls", "A soft plushie doll used as a keychain."));
	}
	
	/// <summary>
	/// Throws KeyNotFoundException for an ID not added in the constructor, for example 6 or 100.
	/// </summary>
	public ItemData GetItemData(int itemID)
	{
		return DATABASE[itemID];
	}
	
	/// <summary>
	/// Delegates creation to Init, so both entry points share the same null check.
	/// </summary>
	public static ItemDB GetInstance()
	{
		if(INSTANCE == null)
		{
			ItemDB.Init();
		}
		
		return INSTANCE;
	}
	
	/// <summary>
	/// Can be called ahead of GetInstance to build the table early; repeat calls leave the existing
	/// instance in place.
	/// </summary>
	public static void Init()
	{
		if(INSTANCE == null)
		{
			INSTANCE = new ItemDB();
		}
	}
}
