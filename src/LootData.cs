/*
 * Describes one loot item: its name, text, rarity, type and power codes, a base bonus and a class
 * id, plus shared code constants and display colors. The two compute methods scale baseBonus by
 * item count, either as a flat amount or as a multiplier on a caller-supplied base amount, chosen
 * by lootPower.
 */
using UnityEngine;

public class LootData
{	
	public string name;
	public string description;

	public int lootRarity;
	public int lootType;
	public int lootPower;
	
	/// <summary>
	/// Used as the per-item amount for flat powers, or as the per-item factor on baseAmount for
	/// every other power code.
	/// </summary>
	public double baseBonus;
	
	public int classID;

	/// <summary>
	/// Built once when the type is first used, through MathLibrary.HexToColor; the string fields
	/// further down keep hex text separately.
	/// </summary>
	public static Color NAME_COLOR_COMMON = Color.white;
	public static Color NAME_COLOR_UNCOMMON = MathLibrary.HexToColor("00FFFFFF"); 
	public static Color NAME_COLOR_RARE = MathLibrary.HexToColor("EBBD07FF"); 
	public static Color NAME_COLOR_SPECIAL = MathLibrary.HexToColor("FD4AFFFF");
	public static Color NAME_COLOR_BONUS = MathLibrary.HexToColor("25C254FF");

	public static Color RARITY_COLOR_COMMON = MathLibrary.HexToColor("737373");
	public static Color RARITY_COLOR_UNCOMMON = MathLibrary.HexToColor("00FFFFFF"); 
	public static Color RARITY_COLOR_RARE = MathLibrary.HexToColor("EBBD07FF"); 
	public static Color RARITY_COLOR_SPECIAL = MathLibrary.HexToColor("FD4AFFFF");
	public static Color RARITY_COLOR_BONUS = MathLibrary.HexToColor("25C254FF");

	public static string NAME_HEX_COLOR_COMMON = "737373";
	public static string NAME_HEX_COLOR_UNCOMMON = "00FFFFFF"; 
	public static string NAME_HEX_COLOR_RARE = "EBBD07FF"; 
	public static string NAME_HEX_COLOR_SPECIAL = "FD4AFFFF";
	public static string NAME_HEX_COLOR_BONUS = "25C254FF";
	
	public static string RARITY_HEX_COLOR_COMMON = "737373";
	public static string RARITY_HEX_COLOR_UNCOMMON = "00FFFFFF"; 
	public static string RARITY_HEX_COLOR_RARE = "EBBD07FF"; 
	public static string RARITY_HEX_COLOR_SPECIAL = "FD4AFFFF";
	public static string RARITY_HEX_COLOR_BONUS = "25C254FF";
	
	/// <summary>
	/// Rarity codes run consecutively from 0 to 5.
	/// </summary>
	public const int RARITY_COMMON = 0;
	public const int RARITY_UNCOMMON = 1;
	public const int RARITY_RARE = 2;
	public const int RARITY_SPECIAL = 3;
	public const int RARITY_BONUS = 4;
	public const int RARITY_EXTRA = 5;
	
	public const int TYPE_FOOD = 0;
	public const int TYPE_BOOK = 1;
	public const int TYPE_TRINKET = 2;
	public const int TYPE_TOOL = 3;
	public const int TYPE_GEAR = 4;
	public const int TYPE_TEAL_TECH_PLAN = 10101;
	public const int TYPE_RED_TECH_PLAN = 10102;
	public const int TYPE_BLUE_TECH_PLAN = 10103;
	public const int TYPE_GREEN_TECH_PLAN = 10104;
	public const int TYPE_PINK_TECH_PLAN = 10105;
	public const int TYPE_GEM = 10106;
	
	public const int TYPE_RADIO_CALL_COMMON = 10007;
	public const int TYPE_RADIO_CALL_UNCOMMON = 10008;
	public const int TYPE_RADIO_CALL_RARE = 10009;
	public const int TYPE_RADIO_CALL_SUPER = 10010;
	
	public const int TYPE_RESOURCE_FOOD = -1001;
	public const int TYPE_RESOURCE_MATERIALS = -1002;
	
	public const int TYPE_EVENT_ITEM_FIREWORKS = 10200;
	public const int TYPE_EVENT_ITEM_SKULL_RINGS = 10202;
	public const int TYPE_EVENT_ITEM_CANNED_CARROTS = 10203;

	/// <summary>
	/// Only the two flat codes for attack and spy are checked by name below; every other code takes
	/// the multiplier path.
	/// </summary>
	public const int POWER_FOOD_FLAT = 0;
	public const int POWER_MATERIALS_FLAT = 1;
	public const int POWER_ATTACK_POWER_FLAT = 2;
	public const int POWER_FOOD_PERCENT = 3;
	public const int POWER_MATERIALS_PERCENT = 4;
	public const int POWER_ATTACK_POWER_PERCENT = 5;
	public const int POWER_SPY_POWER_FLAT = 6;        
	public const int POWER_SPY_POWER_PERCENT = 7;     

	public LootData (string name, string description, int lootRarity, int lootType, int lootPower, double baseBonus, int classID)
	{
		this.name = name;
		this.description = description;
		
		this.lootRarity = lootRarity;
		this.lootType = lootType;
		this.lootPower = lootPower;
		
		this.baseBonus = baseBonus;
		
		this.classID = classID;
	}
	
	/// <summary>
	/// With baseBonus 0.1, qty 3 and baseAmount 200, a non-flat power gives 200 * 0.1 * 3 = 60;
	/// with POWER_ATTACK_POWER_FLAT and baseBonus 5, qty 3 gives 15 and baseAmount is ignored.
	/// </summary>
	public double ComputeAttackPowerBonus(double qty, double baseAmount)
	{
		// Quantities below one, fractional or negative, contribute nothing.
		if(qty < 1)
		{
			return 0;
		}
		
		//Effects players men only
		if(lootPower == POWER_ATTACK_POWER_FLAT)
		{
			return baseBonus * qty;
		}
		
		return baseAmount * baseBonus * qty;
	}
	
	/// <summary>
	/// Same rules as the attack version, but the flat case is POWER_SPY_POWER_FLAT.
	/// </summary>
	public double ComputeSpyPowerBonus(double qty, double baseAmount)
	{
		if(qty < 1)
		{
			return 0;
		}
		
		//Effects players spies only
		if(lootPower == POWER_SPY_POWER_FLAT)
		{
			return baseBonus * qty;
		}
		
		return baseAmount * baseBonus * qty;
	}
	
	/// <summary>
	/// Has no quantity check and ignores lootPower: baseBonus 0.1 with qty 4 gives 0.4.
	/// </summary>
	public double GetBonus(double qty)
	{
		return baseBonus * qty;
	}
}
