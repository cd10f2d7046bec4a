/*
 * Builds, once per process through GetInstance, a lookup table of 70 TechData entries keyed by
 * integer ID and hands them out by key. The keys form five blocks, 0 to 14, 1001 to 1014, and so
 * on up to 4014, and each block holds every offset from 1 to 14. The first number in each entry
 * matches its block index, 0 to 4. Each entry's third number is another key in the same block, or
 * 0 in the block's offset-1 entry. TeamData.Recalculate depends on keys 3002 and 3007 existing
 * here through TechData.GetAdditiveBonus.
 */
using UnityEngine;
using System.Collections.Generic;

public class TechDB
{
	/// <summary>
	/// Shared instance created lazily by GetInstance.
	/// </summary>
	private static TechDB INSTANCE;

	/// <summary>
	/// Filled entirely by the constructor and only read afterwards through GetTechData.
	/// </summary>
	private Dictionary<int, TechData> DATABASE = new Dictionary<int, TechData>();
	
	/// <summary>
	/// Dictionary.Add throws ArgumentException on a repeated key, so adding an entry whose key
	/// already exists makes this constructor, and so the first GetInstance call, throw. Entries are
	/// grouped for reading only; insertion order does not affect lookups.
	/// </summary>
	public TechDB()
	{
		// The rows from here through the 14 group add one entry per block for each of offsets 3,
		// 4, 5, 8, 10, 12 and 14. Siblings share their cost-like doubles, and their second number
		// is the bare offset.
		DATABASE.Add(3, new TechData(
			"City Planning II",
			"Further increases the food per tap of all Camp Leaders.",
			0, 3, 14, 5,
			500d, 1.1d, 125d,
			0.1d, 0));
		DATABASE.Add(1003, new TechData(
			"Seedling Cultivation II",
			"Further increases the food production of all Harvesters.",
			1, 3, 1014, 5,
			500d, 1.1d, 125d,
			0.15d, 0));
		DATABASE.Add(2003, new TechData(
			"Herb Preservation",
			"Increases the food production of all Builders.",
			2, 3, 2014, 5,
			500d, 1.1d, 125d,
			0.1d, 0));
		DATABASE.Add(3003, new TechData(
			"Big Game Hunting",
			"Increases the food production of all Guardians.",
			3, 3, 3014, 5,
			500d, 1.1d, 125d,
			0.1d, 0));
		DATABASE.Add(4003, new TechData(
			"Pocket Flashlights",
			"Increases the food production of all Scavengers.",
			4, 3, 4014, 5,
			500d, 1.1d, 125d,
			0.1d, 0));

		// Within this group, key 2004 is the only row whose fourth double, 0.1, differs from its
		// siblings' 0.05.
		DATABASE.Add(4, new TechData(
			"Maximize Efficiency",
			"Increases the material production of all survivors.",
			0, 4, 1, 10,
			1000d, 1.1d, 100d,
			0.05d, 0));
		DATABASE.Add(1004, new TechData(
			"Irrigation System",
			"Increases the material production of all Harvesters.",
			1, 4, 1001, 10,
			1000d, 1.1d, 100d,
			0.05d, 0));
		DATABASE.Add(2004, new TechData(
			"Metallurgy II",
			"Further increases the material production of all Builders.",
			2, 4, 2001, 10,
			1000d, 1.1d, 100d,
			0.1d, 0));
		DATABASE.Add(3004, new TechData(
			"Weapons Armory",
			"Increases the material production of all Guardians.",
			3, 4, 3001, 10,
			1000d, 1.1d, 100d,
			0.05d, 0));
		DATABASE.Add(4004, new TechData(
			"Forest Foraging",
			"Increases the material production of all Scavengers.",
			4, 4, 4001, 10,
			1000d, 1.1d, 100d,
			0.05d, 0));

		// The third numbers here point to each block's offset-4 key, so these rows reference the
		// group added just above.
		DATABASE.Add(5, new TechData(
			"Leadership Training",
			"Increases TEAL Tech Plans gained from missions by a percent amount.",
			0, 5, 4, 5,
			1500d, 1.2d, 500d,
			0.1d, 0));
		DATABASE.Add(1005, new TechData(
			"Harvester Training",
			"Increases GREEN Tech Plans gained from missions by a percent amount.",
			1, 5, 1004, 5,
			1500d, 1.2d, 500d,
			0.1d, 0));
		DATABASE.Add(2005, new TechData(
			"Builder Training",
			"Increases BLUE Tech Plans gained from missions by a percent amount.",
			2, 5, 2004, 5,
			1500d, 1.2d, 500d,
			0.1d, 0));
		DATABASE.Add(3005, new TechData(
			"Guardian Training",
			"Increases RED Tech Plans gained from missions by a percent amount.",
			3, 5, 3004, 5,
			1500d, 1.2d, 500d,
			0.1d, 0));
		DATABASE.Add(4005, new TechData(
			"Scavenger Training",
			"Increases PINK Tech Plans gained from missions by a percent amount.",
			4, 5, 4004, 5,
			1500d, 1.2d, 500d,
			0.1d, 0));

		// Key 8 carries 0.35 as its fourth double against 0.1 for the other four blocks.
		DATABASE.Add(8, new TechData(
			"Basic Gun Training",
			"Increases the attack power of all Camp Leaders.",
			0, 8, 4, 10,
			50000d, 1.25d, 10000d,
			0.35d, 0));
		DATABASE.Add(1008, new TechData(
			"Farming Techniques",
			"Increases the attack power of all Harvesters.",
			1, 8, 1004, 10,
			50000d, 1.25d, 10000d,
			0.1d, 0));
		DATABASE.Add(2008, new TechData(
			"Engine Schematics",
			"Increases the attack power of all Builders.",
			2, 8, 2004, 10,
			50000d, 1.25d, 10000d,
			0.1d, 0));
		DATABASE.Add(3008, new TechData(
			"Sniper Training II",
			"Further increases the attack power of all Guardians.",
			3, 8, 3004, 10,
			50000d, 1.25d, 10000d,
			0.1d, 0));
		DATABASE.Add(4008, new TechData(
			"Proper Knife Handling",
			"Increases the attack power of all Scavengers.",
			4, 8, 4004, 10,
			50000d, 1.25d, 10000d,
			0.1d, 0));

		// These are the first rows with a negative fourth double paired with a last number of 15.
		// The same pairing recurs at keys 7, 9 and 2011, and every row with it is described as
		// lowering a cost.
		DATABASE.Add(10, new TechData(
			"Pep Talk",
			"Decreases the level up cost of all Camp Leaders.",
			0, 10, 9, 1,
			200000d, 1.1d, 100000d,
			-0.05d, 15));
		DATABASE.Add(1010, new TechData(
			"Plant Fertilizers",
			"Decreases the level up cost of all Harvesters.",
			1, 10, 1009, 1,
			200000d, 1.1d, 100000d,
			-0.05d, 15));
		DATABASE.Add(2010, new TechData(
			"Medical Training",
			"Decreases the level up cost of all Builders.",
			2, 10, 2009, 1,
			200000d, 1.1d, 100000d,
			-0.05d, 15));
		DATABASE.Add(3010, new TechData(
			"Organized Defense",
			"Decreases the level up cost of all Guardians.",
			3, 10, 3009, 1,
			200000d, 1.1d, 100000d,
			-0.05d, 15));
		DATABASE.Add(4010, new TechData(
			"The Buddy System",
			"Decreases the level up cost of all Scavengers.",
			4, 10, 4009, 1,
			200000d, 1.1d, 100000d,
			-0.05d, 15));

		// Key 12 breaks from its siblings: its second number is 12 rather than its full key, its
		// fourth double is 25 rather than 1, and its last number is 0 rather than 10.
		DATABASE.Add(12, new TechData(
			"Health Program",
			"Increases the max level cap of all survivors.",
			0, 12, 9, 5,
			150000d, 1.1d, 60000d,
			25d, 0));
		// From here the second number equals the entry's full key, as it does for every offset-1,
		// 2, 6, 7, 9, 11 and 13 row added later. The groups above use the bare offset instead.
		DATABASE.Add(1012, new TechData(
			"Melee Combat Practice",
			"Increases the success rate of Harvester type Missions.",
			1, 1012, 1009, 5,
			150000d, 1.1d, 60000d,
			1d, 10));
		DATABASE.Add(2012, new TechData(
			"Wall Security System",
			"Increases the success rate of Builder type Missions.",
			2, 2012, 2009, 5,
			150000d, 1.1d, 60000d,
			1d, 10));
		DATABASE.Add(3012, new TechData(
			"Repaired Army Tank",
			"Increases the success rate of Guardian type Missions.",
			3, 3012, 3009, 5,
			150000d, 1.1d, 60000d,
			1d, 10));
		DATABASE.Add(4012, new TechData(
			"City Road Maps",
			"Increases the success rate of Scavenger type Missions.",
			4, 4012, 4009, 5,
			150000d, 1.1d, 60000d,
			1d, 10));

		// Following third numbers from key 3 gives 14, then 2, then 1, then 0, and the same chain
		// holds in each block with the block base added.
		DATABASE.Add(14, new TechData(
			"Leadership Practice",
			"Increases TEAL Tech Plans gained from missions by a flat amount.",
			0, 14, 2, 1,
			250d, 1.1d, 100d,
			20d, 0));
		DATABASE.Add(1014, new TechData(
			"Harvester Practice",
			"Increases GREEN Tech Plans gained from missions by a flat amount.",
			1, 14, 1002, 1,
			250d, 1.1d, 100d,
			20d, 0));
		DATABASE.Add(2014, new TechData(
			"Builder Practice",
			"Increases BLUE Tech Plans gained from missions by a flat amount.",
			2, 14, 2002, 1,
			250d, 1.1d, 100d,
			20d, 0));
		DATABASE.Add(3014, new TechData(
			"Guardian Practice",
			"Increases RED Tech Plans gained from missions by a flat amount.",
			3, 14, 3002, 1,
			250d, 1.1d, 100d,
			20d, 0));
		DATABASE.Add(4014, new TechData(
			"Scavenger Practice",
			"Increases PINK Tech Plans gained from missions by a flat amount.",
			4, 14, 4002, 1,
			250d, 1.1d, 100d,
			20d, 0));

		// The offset-1 row of each block, here key 1, is the only kind with 0 for both its third
		// and fourth numbers. GetTechData(0) finds nothing because no entry uses key 0.
		DATABASE.Add(1, new TechData(
			"City Planning I",
			"Increases the food per tap of all Camp Leaders.",
			0, 1, 0, 0,
			50d, 1.2d, 50d,
			0.05d, 0));
		DATABASE.Add(2, new TechData(
			"Large Gas Tanks",
			"Increases your maximum gas capacity.",
			0, 2, 1, 5,
			200d, 1.2d, 100d,
			1d, 0));
		DATABASE.Add(6, new TechData(
			"City Planning III",
			"Greatly increases the food production of all Camp Leaders.",
			0, 6, 5, 1,
			5000d, 1.1d, 1000d,
			0.5d, 0));
		DATABASE.Add(7, new TechData(
			"Makeshift Clinic",
			"Reduces the cost of increasing a camp's population limit.",
			0, 7, 6, 5,
			12500d, 1.1d, 1500d,
			-0.05d, 15));
		DATABASE.Add(9, new TechData(
			"Solid Metal Fencing",
			"Reduces the cost of expanding your camp's territory to include more buildings.",
			0, 9, 8, 5,
			150000d, 1.1d, 20000d,
			-0.05d, 15));
		DATABASE.Add(11, new TechData(
			"Executive Decisions",
			"Ups Chemical X received when starting a new colony.",
			0, 11, 8, 10,
			250000d, 1.25d, 100000d,
			0.25d, 0));
		DATABASE.Add(13, new TechData(
			"City Planning IV",
			"Massively increases the food production of all Camp Leaders.",
			0, 13, 12, 1,
			500000d, 1.2d, 250000d,
			10d, 0));

		// Block 1 follows the same offset layout as block 0, with keys 1001 to 1014.
		DATABASE.Add(1001, new TechData(
			"Seedling Cultivation I",
			"Increases the food production of all Harvesters.",
			1, 1001, 0, 0,
			50d, 1.2d, 50d,
			0.05d, 0));
		DATABASE.Add(1002, new TechData(
			"Insulated Coolers",
			"Increases the maximum capacity of food resources.",
			1, 1002, 1001, 5,
			200d, 1.2d, 150d,
			0.2d, 0));
		DATABASE.Add(1006, new TechData(
			"Harvest Accounting",
			"Increases the food production of all survivors.",
			1, 1006, 1005, 1,
			5000d, 1.1d, 1000d,
			0.1d, 0));
		DATABASE.Add(1007, new TechData(
			"Hydrogen Coolant",
			"Increases the maximum food you can generate when you're offline.",
			1, 1007, 1006, 5,
			12500d, 1.1d, 1500d,
			0.1d, 0));
		DATABASE.Add(1009, new TechData(
			"Repaired Mini Fridge",
			"Further increases the maximum capacity of food resources.",
			1, 1009, 1008, 5,
			150000d, 1.1d, 20000d,
			2d, 0));
		DATABASE.Add(1011, new TechData(
			"Seedling Cultivation III",
			"Greatly increases the food production of all Harvesters.",
			1, 1011, 1008, 10,
			250000d, 1.25d, 100000d,
			1d, 0));
		DATABASE.Add(1013, new TechData(
			"Crop Rotation",
			"Increases food production of all Farm Orchards and Restaurants.",
			1, 1013, 1012, 1,
			500000d, 1.25d, 250000d,
			0.05d, 0));

		// Block 2 follows the same layout, with keys 2001 to 2014.
		DATABASE.Add(2001, new TechData(
			"Metallurgy I",
			"Increases the material production of all Builders.",
			2, 2001, 0, 0,
			50d, 1.2d, 50d,
			0.05d, 0));
		DATABASE.Add(2002, new TechData(
			"Cargo Transport",
			"Increases the maximum capacity of material resources.",
			2, 2002, 2001, 5,
			200d, 1.2d, 150d,
			0.2d, 0));
		DATABASE.Add(2006, new TechData(
			"Work Rotation System",
			"Increases the material production of all survivors.",
			2, 2006, 2005, 1,
			5000d, 1.1d, 1000d,
			0.2d, 0));
		DATABASE.Add(2007, new TechData(
			"Factory Warehouse",
			"Increases the maximum materials you can generate when you're offline.",
			2, 2007, 2006, 5,
			12500d, 1.1d, 1500d,
			0.1d, 0));
		DATABASE.Add(2009, new TechData(
			"Metallurgy III",
			"Greatly increases the material production of all Builders.",
			2, 2009, 2008, 5,
			150000d, 1.1d, 20000d,
			1d, 0));
		DATABASE.Add(2011, new TechData(
			"Low-cost Housing",
			"Reduces the cost of upgrading buildings.",
			2, 2011, 2008, 10,
			250000d, 1.25d, 100000d,
			-0.05d, 15));
		DATABASE.Add(2013, new TechData(
			"Chemical Laboratory",
			"Increases material production of all Workshops and Research Centers.",
			2, 2013, 2012, 1,
			500000d, 1.25d, 250000d,
			0.05d, 0));

		// Block 3 follows the same layout, with keys 3001 to 3014.
		DATABASE.Add(3001, new TechData(
			"Sniper Training I",
			"Increases the attack power of all Guardians.",
			3, 3001, 0, 0,
			50d, 1.25d, 50d,
			0.05d, 0));
		// Key 3002 is one of the two IDs TeamData.Recalculate passes to TechData.GetAdditiveBonus
		// when scaling team attack power. Renumbering it changes that result without any error
		// here.
		DATABASE.Add(3002, new TechData(
			"United Assault I",
			"Increases the attack power of all assigned team Heroes.",
			3, 3002, 3001, 5,
			200d, 1.2d, 150d,
			0.01d, 0));
		DATABASE.Add(3006, new TechData(
			"Memorial Shrine",
			"Increases the attack power of all survivors.",
			3, 3006, 3005, 1,
			5000d, 1.25d, 1000d,
			0.05d, 0));
		// Key 3007 is the second ID read by TeamData.Recalculate, added alongside 3002 inside the
		// factor (1 + bonus + bonus).
		DATABASE.Add(3007, new TechData(
			"United Assault II",
			"Further increases the attack power of all assigned team Heroes.",
			3, 3007, 3006, 5,
			12500d, 1.2d, 1500d,
			0.03d, 0));
		DATABASE.Add(3009, new TechData(
			"Sniper Training III",
			"Greatly increases the attack power of all Guardians.",
			3, 3009, 3008, 5,
			150000d, 1.25d, 20000d,
			0.15d, 0));
		// Key 3011 takes the success-rate pattern of the offset-12 rows, a fourth double of 1, but
		// ends with 5 where those rows end with 10.
		DATABASE.Add(3011, new TechData(
			"Winning Streak",
			"Increases the success rate of all missions.",
			3, 3011, 3008, 10,
			250000d, 1.25d, 100000d,
			1d, 5));
		DATABASE.Add(3013, new TechData(
			"Ammunition Factory",
			"Massively increases the attack power of all Guardians.",
			3, 3013, 3012, 1,
			500000d, 1.25d, 250000d,
			0.35d, 0));

		// Block 4 follows the same layout, with keys 4001 to 4014.
		DATABASE.Add(4001, new TechData(
			"Organized Planning",
			"Increases the food and materials collected from successful missions.",
			4, 4001, 0, 0,
			50d, 1.2d, 50d,
			0.1d, 0));
		DATABASE.Add(4002, new TechData(
			"Packaging Solutions",
			"Increases resource storage capacity from buildings that produce storage.",
			4, 4002, 4001, 5,
			200d, 1.2d, 150d,
			0.2d, 0));
		DATABASE.Add(4006, new TechData(
			"Reconnaissance I",
			"Increases the spy power of all Scavengers.",
			4, 4006, 4005, 1,
			5000d, 1.1d, 1000d,
			0.05d, 0));
		DATABASE.Add(4007, new TechData(
			"Recycling",
			"Further increases the material production of all Scavengers.",
			4, 4007, 4006, 10,
			12500d, 1.1d, 1500d,
			0.15d, 0));
		DATABASE.Add(4009, new TechData(
			"Espresso Maker",
			"Increases the bonus effect of your Coffee Booster.",
			4, 4009, 4008, 5,
			150000d, 1.25d, 20000d,
			0.25d, 0));
		DATABASE.Add(4011, new TechData(
			"Reconnaissance II",
			"Further increases the spy power of all Scavengers.",
			4, 4011, 4008, 10,
			250000d, 1.25d, 100000d,
			0.25d, 0));
		DATABASE.Add(4013, new TechData(
			"Spy Network",
			"Massively increases the spy power of all Scavengers.",
			4, 4013, 4012, 1,
			500000d, 1.25d, 250000d,
			0.35d, 0));
	}

	/// <summary>
	/// Returns null instead of throwing for an unknown key, so callers must check the result.
	/// ContainsKey followed by the indexer looks the key up twice.
	/// </summary>
	public TechData GetTechData(int techID)
	{
		if(!DATABASE.ContainsKey(techID))
		{
			return null;
		}
		return DATABASE[techID];
	}

	/// <summary>
	/// The first call runs the constructor and later calls return that same table. The constructor
	/// is public, so new TechDB() builds a separate copy that GetInstance never returns.
	/// </summary>
	public static TechDB GetInstance()
	{
        if(INSTANCE == null)
        {
			INSTANCE = new TechDB();
		}
        return INSTANCE;
    }
}
