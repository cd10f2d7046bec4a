/*
 * Describes one upgrade ("tech") and turns its stored numbers into a per-level cost, a per-level
 * power and UI text. Integer constants name each tech type: ids under 1000 are shared types, and
 * ids of the form classType * 1000 + slot belong to one class, the same layout GetClassTechID
 * builds. GetCost and GetPower depend only on the fields and a level. GetTypeText and
 * SetPowerIconAndText choose wording, an icon and a color by techType, and format GetPower for the
 * current and the next level. GetMultiplicativeBonus and GetAdditiveBonus read the owned level
 * from MainThread.GetInstance() and the definition from TechDB.GetInstance(), and return a neutral
 * value when the level is 0.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

////////////////////////////////////////////////////////////////////////////////////////////////////
public class TechData
{
	/// <summary>
	/// Shared tech types sit below 1000. GetTypeText and SetPowerIconAndText match techType against
	/// these exact values, so a new constant reads "Unknown" and leaves the icon unchanged until it
	/// is added to both switches.
	/// </summary>
	public const int TECH_TYPE_TAP_PLUS_1 					= 1;//Engineering: Increases all taps by M%.  Square root scaling.Post-infinity: Increases all taps by M% per level. 
	public const int TECH_TYPE_ENERGY_PLUS 					= 2;//Increases max Gas by M.
	public const int TECH_TYPE_FOOD_PLUS_BASIC 				= 3;//Farming : Increases tap income by M% per level for Leader class only. Post-infinity: The last X survivors still produce M% more food per tap.
	public const int TECH_TYPE_MATERIAL_PLUS_BASIC 			= 4;//Increases Material production for Builder class only. Post-infinity: The last X survivors still produce M% more materials per minute.
	public const int TECH_TYPE_TECH_PLANS_PLUS 				= 5;//Increases tech plans of class by M%. Post-infinity: The last X survivors still produce M% more techs.
	public const int TECH_TYPE_TAP_PLUS_2 					= 6;//Increases tap income for Leader by M% per level.
	public const int TECH_TYPE_POPULATION_COST_DOWN 		= 7;//Engineering: Reduces hiring cost of survivors for ALL classes by M% per level.  Square root scaling.
	public const int TECH_TYPE_AP_PLUS_BASIC 				= 8;//Increases AP regen for all survivors by M% per level.
	public const int TECH_TYPE_EXPANSION_COST_DOWN 			= 9;//Reduces camp expansion and island clear costs by M%.
	public const int TECH_TYPE_DISCOUNT 					= 10;//10% discount from chemical purchases. Max 4 levels.
	public const int TECH_TYPE_NEW_GAME_PLUS 				= 11;//Chemical Mix: Increases the amount of chemical x you get per mix by M% per level.
	public const int TECH_TYPE_LEVEL_CAP_PLUS 				= 12;//Levelup: Increases survivor level cap by M in bulk.
	public const int TECH_TYPE_TAP_PLUS_3 					= 13;//Increases all taps by M% per level.
	public const int TECH_TYPE_TECH_PLANS_FLAT 				= 14;//Defensive: Gives survivors of this class M tech plans just for having them on the team.
																 //All subtypes can use this one while using the battle type as the class type.
																 //Special Builders only
	public const int TECH_TYPE_FOOD_PLUS_1 					= 1 * 1000 + 1;//Food+1
	public const int TECH_TYPE_FOOD_LIMIT_1 				= 1 * 1000 + 2;//Food Limit+1
	public const int TECH_TYPE_FOOD_PLUS_ALL 				= 1 * 1000 + 6;
	public const int TECH_TYPE_FOOD_OFFLINE_BONUS 			= 1 * 1000 + 7;//Food Offline Bonus
	public const int TECH_TYPE_FOOD_LIMIT_2 				= 1 * 1000 + 9;//Food Limit+2
	public const int TECH_TYPE_FOOD_PLUS_2 					= 1 * 1000 + 11;//Food+2
	public const int TECH_TYPE_MISSION_SUCCESS_1			= 1 * 1000 + 12;
	public const int TECH_TYPE_FARM_PLUS					= 1 * 1000 + 13;//Increases production of Farm

	/// <summary>
	/// Each class block uses classType * 1000 + slot. Here the class is 2, so slot 1 is 2001, the
	/// value GetClassTechID(1, 2) returns. Every block uses the same slots (1, 2, 6, 7, 9, 11, 12,
	/// 13), so an id is not a running count of the techs in a class.
	/// </summary>
	public const int TECH_TYPE_MATERIAL_PLUS_1 				= 2 * 1000 + 1;//Material+1
	public const int TECH_TYPE_MATERIAL_LIMIT 				= 2 * 1000 + 2;//Material Limit+1
	public const int TECH_TYPE_MATERIAL_PLUS_ALL			= 2 * 1000 + 6;
	public const int TECH_TYPE_MATERIAL_OFFLINE_BONUS 		= 2 * 1000 + 7;//Material Offline Bonus
	public const int TECH_TYPE_MATERIAL_PLUS_2 				= 2 * 1000 + 9;//Material+2
	public const int TECH_TYPE_BUILD_COST_DOWN 				= 2 * 1000 + 11;//Camp build cost down 10% per tech level.
	public const int TECH_TYPE_MISSION_SUCCESS_2			= 2 * 1000 + 12;
	public const int TECH_TYPE_WORKSHOP_PLUS				= 2 * 1000 + 13;//Increases production of Workshop

	public const int TECH_TYPE_AP_PLUS_1 					= 3 * 1000 + 1;//Medics: AP+1
	public const int TECH_TYPE_TEAM_AP_PLUS_1 				= 3 * 1000 + 2;
	public const int TECH_TYPE_AP_PLUS_ALL 					= 3 * 1000 + 6;//Medics
	public const int TECH_TYPE_TEAM_AP_PLUS_2 				= 3 * 1000 + 7;
	public const int TECH_TYPE_AP_PLUS_2 					= 3 * 1000 + 9;//Medics
	public const int TECH_TYPE_MISSION_SUCCESS_ALL 			= 3 * 1000 + 11;
	public const int TECH_TYPE_MISSION_SUCCESS_3 			= 3 * 1000 + 12;
	public const int TECH_TYPE_AP_PLUS_3 					= 3 * 1000 + 13;//Medics

	public const int TECH_TYPE_MISSION_RESOURCE_PLUS 		= 4 * 1000 + 1;//Scavengers: Increases chance of Materials, Food, and Chemicals in mission rewards.
	public const int TECH_TYPE_STORAGE_PLUS 				= 4 * 1000 + 2;//Scavengers -> Storage Boost
	public const int TECH_TYPE_SPY_PLUS_1 					= 4 * 1000 + 6;//Team name copy (Slots 4 to 6) chance up by M%.
	public const int TECH_TYPE_SUB_MAT_PLUS 				= 4 * 1000 + 7;//Increases reward of subdue missions by M%.
	public const int TECH_TYPE_BOOSTER 						= 4 * 1000 + 9;//Increases Coffee Booster effects by M%.
	public const int TECH_TYPE_SPY_PLUS_2 					= 4 * 1000 + 11;//Team name copy (Slots 7 to 9) chance up by M%
	public const int TECH_TYPE_MISSION_SUCCESS_4 			= 4 * 1000 + 12;
	public const int TECH_TYPE_SPY_PLUS_3 					= 4 * 1000 + 13;

	public string name;
	public string description;
	/// <summary>
	/// Class number that GetTypeText and SetPowerIconAndText map to a label, a tech plan icon and a
	/// class color for 0 to 4. Other values give "Unknown", or leave the icon and color as they
	/// were.
	/// </summary>
	public int classType;
	/// <summary>
	/// Selects the case in both GetTypeText and SetPowerIconAndText. Only the TECH_TYPE_ constants
	/// listed in those switches produce text.
	/// </summary>
	public int techType;
	public int techReqID;
	public int techReqLevel;
	/// <summary>
	/// baseCost, costGrowthPow and costGrowthFlat are passed unchanged to GetCostValue, which
	/// charges the larger of an exponential curve and a linear one.
	/// </summary>
	public double baseCost;
	public double costGrowthPow;
	public double costGrowthFlat;
	/// <summary>
	/// Power at level 1. GetPower multiplies it by the level, so it is also the per-level step.
	/// Most displays treat it as a fraction (0.05 shows as 5%), while Gas and mission success print
	/// it unscaled.
	/// </summary>
	public double baseBonus;
	/// <summary>
	/// GetPower clamps the level to this value when it is positive, so power stops growing at
	/// maxLevel while GetCost keeps rising. Zero or less means no cap.
	/// </summary>
	public int maxLevel;// Higher than 0: Once the level goes beyond this number it will produce a custom formula, used for extra resources towards max level in infinity mode.

	///////////////////////////////////////////////////////////////////////////////////
	public TechData (string name, string description, int classType, int techType, int techReqID, int techReqLevel, double baseCost, double costGrowthPow, double costGrowthFlat, double baseBonus, int maxLevel)
	{
		this.name = name;
		this.description = description;
		this.classType = classType;
		this.techType = techType;
		this.techReqID = techReqID;
		this.techReqLevel = techReqLevel;
		this.baseCost = baseCost;
		this.costGrowthPow = costGrowthPow;
		this.costGrowthFlat = costGrowthFlat;
		this.baseBonus = baseBonus;
		this.maxLevel = maxLevel;
	}

	///////////////////////////////////////////////////////////////////////////////////
	public double GetCost(int level)
	{
		return GetCostValue(baseCost, costGrowthPow, costGrowthFlat, level + 1);
	}

	///////////////////////////////////////////////////////////////////////////////////
	public double GetPower(int level)
	{
		if (maxLevel > 0)
		{
			level = Mathf.Min (level, maxLevel);
		}
		// Negative levels also land here and return baseBonus instead of a negative power.
		if (level < 2)
		{
			return baseBonus;
		}
		return baseBonus * level;
	}

	///////////////////////////////////////////////////////////////////////////////////
	private static double GetCostValue(double baseValue, double growthPow, double growthFlat, double level)
	{
		// Math.Max(0, level - 1) gives any level below 1 the level-1 price, instead of a negative
		// exponent or a negative linear step.
		double result = Math.Ceiling(Math.Max(baseValue * Math.Pow(growthPow, Math.Max(0, level - 1)),  baseValue + Math.Max(0, level-1) * growthFlat));

		return Math.Max (0, result);
	}

	///////////////////////////////////////////////////////////////////////////////////
	private static double GetLevelValue(double baseValue, double growthFlat, double level)
	{
		double result = Math.Ceiling(baseValue + (Math.Max(0, level-1) * growthFlat));

		return Math.Max (0, result);
	}

	///////////////////////////////////////////////////////////////////////////////////
	public string GetTypeText()
	{
		switch (techType)
		{
			case TECH_TYPE_MATERIAL_PLUS_BASIC:
			{
				switch (classType)
				{
					case 1:
						return "Affects all Harvesters";
					case 2:
						return "Affects all Builders";
					case 3:
						return "Affects all Guardians";
					case 4:
						return "Affects all Scavengers";
					case 0:
						return "Affects all Survivors";
				}
				// This break leaves the outer switch, so a classType outside 0 to 4 reaches the
				// final return "Unknown". The same holds for the other class-dependent groups.
				break;
			}
			case TECH_TYPE_FOOD_PLUS_BASIC:
			case TECH_TYPE_AP_PLUS_BASIC:
			case TECH_TYPE_DISCOUNT:
			case TECH_TYPE_FOOD_PLUS_1:
			case TECH_TYPE_FOOD_PLUS_2:
			case TECH_TYPE_MATERIAL_PLUS_1:
			case TECH_TYPE_MATERIAL_PLUS_2:
			case TECH_TYPE_AP_PLUS_1:
			case TECH_TYPE_AP_PLUS_2:
			case TECH_TYPE_AP_PLUS_3:
			case TECH_TYPE_SPY_PLUS_1:
			case TECH_TYPE_SUB_MAT_PLUS:
			case TECH_TYPE_SPY_PLUS_2:
			case TECH_TYPE_SPY_PLUS_3:
			{
				switch (classType)
				{
					case 1:
						return "Affects all Harvesters";
					case 2:
						return "Affects all Builders";
					case 3:
						return "Affects all Guardians";
					case 4:
						return "Affects all Scavengers";
					case 0:
						return "Affects all Camp Leaders";
				}
				break;
			}
			case TECH_TYPE_FOOD_OFFLINE_BONUS:
			case TECH_TYPE_MATERIAL_OFFLINE_BONUS:
			{
				return "Increases production offline";
			}
			case TECH_TYPE_TAP_PLUS_1:
			case TECH_TYPE_TAP_PLUS_2:
			case TECH_TYPE_TAP_PLUS_3:
			{
				return "Increases all taps";
			}
			case TECH_TYPE_ENERGY_PLUS:
			{
				return "Increases max Gas";
			}
			// The label color follows the class: 1 green, 2 blue, 3 red, 4 pink and 0 teal.
			// SetPowerIconAndText uses the same mapping to pick the tech plan icons.
			case TECH_TYPE_TECH_PLANS_PLUS:
			case TECH_TYPE_TECH_PLANS_FLAT:
			{
				switch (classType)
				{
					case 1:
						return "More Green Tech Plans";
					case 2:
						return "More Blue Tech Plans";
					case 3:
						return "More Red Tech Plans";
					case 4:
						return "More Pink Tech Plans";
					case 0:
						return "More Teal Tech Plans";
				}
				break;
			}
			case TECH_TYPE_FOOD_PLUS_ALL:
			case TECH_TYPE_MATERIAL_PLUS_ALL:
			case TECH_TYPE_AP_PLUS_ALL:
			{
				return "Affects all Survivors";
			}
			case TECH_TYPE_LEVEL_CAP_PLUS:
			{
				return "Increase Max Survivor Level";
			}
			case TECH_TYPE_BOOSTER:
			{
				return "Increases Coffee Booster";
			}
			case TECH_TYPE_MISSION_SUCCESS_1:
			case TECH_TYPE_MISSION_SUCCESS_2:
			case TECH_TYPE_MISSION_SUCCESS_ALL:
			case TECH_TYPE_MISSION_SUCCESS_3:
			case TECH_TYPE_MISSION_SUCCESS_4:
			{
				return "Increases success rate";
			}
			case TECH_TYPE_BUILD_COST_DOWN:
			{
				return "Reduces building cost";
			}
			case TECH_TYPE_EXPANSION_COST_DOWN:
			{
				return "Reduces expansion cost";
			}
			case TECH_TYPE_POPULATION_COST_DOWN:
			{
				return "Reduces population cost";
			}
			case TECH_TYPE_FOOD_LIMIT_1:
			case TECH_TYPE_FOOD_LIMIT_2:
			{
				return "Bonus food capacity";
			}
			case TECH_TYPE_MATERIAL_LIMIT:
			{
				return "Bonus material capacity";
			}
			case TECH_TYPE_TEAM_AP_PLUS_1:
			case TECH_TYPE_TEAM_AP_PLUS_2:
			{
				return "Affects team heroes";
			}
			case TECH_TYPE_FARM_PLUS:
			case TECH_TYPE_WORKSHOP_PLUS:
			case TECH_TYPE_STORAGE_PLUS:
			{
				return "Affects specific buildings";
			}
			case TECH_TYPE_MISSION_RESOURCE_PLUS:
			{
				return "Increases mission resources";
			}
			case TECH_TYPE_NEW_GAME_PLUS:
			{
				return "More Chemical X yield";
			}
		}
		return "Unknown";
	}

	///////////////////////////////////////////////////////////////////////////////////
	public static void SetPowerIconAndText(TechData data, Image powerIcon, Text powerText, int techLevel, bool bShowNextLevel, int classID)
	{
		AssetManager assetMananger = AssetManager.GetInstance();
		switch (data.techType)
		{
			case TECH_TYPE_FOOD_PLUS_BASIC:
			case TECH_TYPE_FOOD_PLUS_1:
			case TECH_TYPE_FOOD_PLUS_ALL:
			case TECH_TYPE_FOOD_PLUS_2:
			{
				powerIcon.sprite = assetMananger.iconFood;
				powerText.color = UpgradeSurvivorMenuItem.FOOD_COLOR_NORMAL;
				double value1 = Math.Round(data.GetPower (techLevel) * 100);
				double value2 = Math.Round(data.GetPower (techLevel + 1) * 100);

				// classID, not data.classType, chooses the unit: the leader class gains per tap
				// and every other class per minute. classID is read only in this case.
				if (classID == Utilities.CLASS_LEADER)
					powerText.text = "+" + MainThread.formatShortCurrency(value1) + "% / tap " + (bShowNextLevel ? "<color=#00FF00>=> +" + MainThread.formatShortCurrency(value2) + "% / tap</color>" : string.Empty);
				else
					powerText.text = "+" + MainThread.formatShortCurrency(value1) + "% / min " + (bShowNextLevel ? "<color=#00FF00>=> +" + MainThread.formatShortCurrency(value2) + "% / min</color>" : string.Empty);
				break;
			}
			case TECH_TYPE_MATERIAL_PLUS_BASIC:
			case TECH_TYPE_MATERIAL_PLUS_1:
			case TECH_TYPE_MATERIAL_PLUS_ALL:
			case TECH_TYPE_MATERIAL_PLUS_2:
			case TECH_TYPE_SUB_MAT_PLUS:
			{
				powerIcon.sprite = assetMananger.iconMaterial;
				powerText.color = UpgradeSurvivorMenuItem.MATERIALS_COLOR_NORMAL;
				double value1 = Math.Round(data.GetPower (techLevel) * 100);
				double value2 = Math.Round(data.GetPower (techLevel + 1) * 100);
				powerText.text = "+" + MainThread.formatShortCurrency(value1) + "% / min " + (bShowNextLevel ? "<color=#00FF00>=> +" + MainThread.formatShortCurrency(value2) + "% / min</color>" : string.Empty);
				break;
			}
			case TECH_TYPE_SPY_PLUS_1:
			case TECH_TYPE_SPY_PLUS_2:
			case TECH_TYPE_SPY_PLUS_3:
			{
				powerIcon.sprite = assetMananger.iconSpy;
				powerText.color = Color.yellow;
				double value1 = Math.Round(data.GetPower (techLevel) * 100);
				double value2 = Math.Round(data.GetPower (techLevel + 1) * 100);
				powerText.text = "+" + MainThread.formatShortCurrency(value1) + "% " + (bShowNextLevel ? "<color=#00FF00>=> +" + MainThread.formatShortCurrency(value2) + "%</color>" : string.Empty);
				break;
			}
			case TECH_TYPE_TAP_PLUS_1:
			case TECH_TYPE_TAP_PLUS_2:
			case TECH_TYPE_TAP_PLUS_3:
			{
				powerIcon.sprite = assetMananger.iconFood;
				powerText.color = UpgradeSurvivorMenuItem.FOOD_COLOR_NORMAL;
				double value1 = Math.Round(data.GetPower (techLevel) * 100);
				double value2 = Math.Round(data.GetPower (techLevel + 1) * 100);
				powerText.text = "+" + MainThread.formatShortCurrency(value1) + "% per tap " + (bShowNextLevel ? "<color=#00FF00>=> +" + MainThread.formatShortCurrency(value2) + "% per tap</color>" : string.Empty);
				break;
			}
			case TECH_TYPE_FOOD_OFFLINE_BONUS:
			case TECH_TYPE_FARM_PLUS:
			{
				powerIcon.sprite = assetMananger.iconFood;
				powerText.color = UpgradeSurvivorMenuItem.FOOD_COLOR_NORMAL;
				double value1 = Math.Round(data.GetPower (techLevel) * 100);
				double value2 = Math.Round(data.GetPower (techLevel + 1) * 100);
				powerText.text = "+" + MainThread.formatShortCurrency(value1) + "% " + (bShowNextLevel ? "<color=#00FF00>=> +" + MainThread.formatShortCurrency(value2) + "%</color>" : string.Empty);
				break;
			}
			case TECH_TYPE_MATERIAL_OFFLINE_BONUS:
			case TECH_TYPE_WORKSHOP_PLUS:
			{
				powerIcon.sprite = assetMananger.iconMaterial;
				powerText.color = UpgradeSurvivorMenuItem.MATERIALS_COLOR_NORMAL;
				double value1 = Math.Round(data.GetPower (techLevel) * 100);
				double value2 = Math.Round(data.GetPower (techLevel + 1) * 100);
				powerText.text = "+" + MainThread.formatShortCurrency(value1) + "% " + (bShowNextLevel ? "<color=#00FF00>=> +" + MainThread.formatShortCurrency(value2) + "%</color>" : string.Empty);
				break;
			}
			case TECH_TYPE_LEVEL_CAP_PLUS:
			{
				powerIcon.sprite = assetMananger.iconLevelUp;
				powerText.color = UpgradeSurvivorMenuItem.LEVELUP_COLOR_NORMAL;
				// Level cap and flat tech plans are counts, so they are rounded without the * 100
				// percent scaling.
				double value1 = Math.Round(data.GetPower (techLevel));
				double value2 = Math.Round(data.GetPower (techLevel + 1));
				powerText.text = "+" + MainThread.formatShortCurrency(value1) + " " + (bShowNextLevel ? "<color=#00FF00>=> +" + MainThread.formatShortCurrency(value2) + "</color>" : string.Empty);
				break;
			}
			case TECH_TYPE_POPULATION_COST_DOWN:
			case TECH_TYPE_DISCOUNT:
			{
				powerIcon.sprite = assetMananger.iconFood;
				powerText.color = UpgradeSurvivorMenuItem.FOOD_COLOR_NORMAL;
				double value1 = Math.Round(data.GetPower (techLevel) * 100);
				double value2 = Math.Round(data.GetPower (techLevel + 1) * 100);
				// Cost reductions print without a leading "+", though the number is still GetPower
				// * 100.
				powerText.text = MainThread.formatShortCurrency(value1) + "% cost " + (bShowNextLevel ? "<color=#00FF00>=> " + MainThread.formatShortCurrency(value2) + "% cost</color>" : string.Empty);
				break;
			}
			case TECH_TYPE_EXPANSION_COST_DOWN:
			case TECH_TYPE_BUILD_COST_DOWN:
			{
				powerIcon.sprite = assetMananger.iconMaterial;
				powerText.color = UpgradeSurvivorMenuItem.MATERIALS_COLOR_NORMAL;
				double value1 = Math.Round(data.GetPower (techLevel) * 100);
				double value2 = Math.Round(data.GetPower (techLevel + 1) * 100);
				powerText.text = MainThread.formatShortCurrency(value1) + "% cost " + (bShowNextLevel ? "<color=#00FF00>=> " + MainThread.formatShortCurrency(value2) + "% cost</color>" : string.Empty);
				break;
			}
			case TECH_TYPE_AP_PLUS_BASIC:
			case TECH_TYPE_AP_PLUS_1:
			case TECH_TYPE_AP_PLUS_ALL:
			case TECH_TYPE_AP_PLUS_2:
			case TECH_TYPE_AP_PLUS_3:
			{
				powerIcon.sprite = assetMananger.iconAP;
				powerText.color = UpgradeSurvivorMenuItem.AP_COLOR_NORMAL;
				double value1 = Math.Round(data.GetPower (techLevel) * 100);
				double value2 = Math.Round(data.GetPower (techLevel + 1) * 100);
				powerText.text = "+" + MainThread.formatShortCurrency(value1) + "% " + (bShowNextLevel ? "<color=#00FF00>=> +" + MainThread.formatShortCurrency(value2) + "%</color>" : string.Empty);
				break;
			}
			case TECH_TYPE_ENERGY_PLUS:
			{
				powerIcon.sprite = assetMananger.iconGas;
				powerText.color = Color.green;
				// Gas is shown as the raw GetPower value, neither scaled nor rounded, so any
				// fraction in baseBonus * level reaches formatShortCurrency.
				double value1 = data.GetPower (techLevel);
				double value2 = data.GetPower (techLevel + 1);
				powerText.text = "+" + MainThread.formatShortCurrency(value1) + " max " + (bShowNextLevel ? "<color=#00FF00>=> +" + MainThread.formatShortCurrency(value2) + " max</color>" : string.Empty);
				break;
			}
			case TECH_TYPE_TECH_PLANS_PLUS:
			{
				// A classType outside 0 to 4 keeps the previous icon and color, but the text below
				// is still set.
				switch (data.classType)
				{
					case 3:
						powerIcon.sprite = assetMananger.iconRedTechPlan;
						powerText.color = SurvivorData.GetClassColor (3);
						break;
					case 2:
						powerIcon.sprite = assetMananger.iconBlueTechPlan;
						powerText.color = SurvivorData.GetClassColor (2);
						break;
					case 1:
						powerIcon.sprite = assetMananger.iconGreenTechPlan;
						powerText.color = SurvivorData.GetClassColor (1);
						break;
					case 4:
						powerIcon.sprite = assetMananger.iconPinkTechPlan;
						powerText.color = SurvivorData.GetClassColor (4);
						break;
					case 0:
						powerIcon.sprite = assetMananger.iconTealTechPlan;
						powerText.color = SurvivorData.GetClassColor (0);
						break;
				}

				double value1 = Math.Round(data.GetPower (techLevel) * 100);
				double value2 = Math.Round(data.GetPower (techLevel + 1) * 100);
				powerText.text = "+" + MainThread.formatShortCurrency(value1) + "% more " + (bShowNextLevel ? "<color=#00FF00>=> +" + MainThread.formatShortCurrency(value2) + "% more</color>" : string.Empty);
				break;
			}
			case TECH_TYPE_TECH_PLANS_FLAT:
			{
				switch (data.classType)
				{
					case 3:
						powerIcon.sprite = assetMananger.iconRedTechPlan;
						powerText.color = SurvivorData.GetClassColor (3);
						break;
					case 2:
						powerIcon.sprite = assetMananger.iconBlueTechPlan;
						powerText.color = SurvivorData.GetClassColor (2);
						break;
					case 1:
						powerIcon.sprite = assetMananger.iconGreenTechPlan;
						powerText.color = SurvivorData.GetClassColor (1);
						break;
					case 4:
						powerIcon.sprite = assetMananger.iconPinkTechPlan;
						powerText.color = SurvivorData.GetClassColor (4);
						break;
					case 0:
						powerIcon.sprite = assetMananger.iconTealTechPlan;
						powerText.color = SurvivorData.GetClassColor (0);
						break;
				}
				double value1 = Math.Round(data.GetPower (techLevel));
				double value2 = Math.Round(data.GetPower (techLevel + 1));
				powerText.text = "+" + MainThread.formatShortCurrency(value1) + " " + (bShowNextLevel ? "<color=#00FF00>=> +" + MainThread.formatShortCurrency(value2) + "</color>" : string.Empty);
				break;
			}
			case TECH_TYPE_NEW_GAME_PLUS:
			{
				powerIcon.sprite = assetMananger.iconChemical;
				powerText.color = Color.green;
				double value1 = Math.Round(data.GetPower (techLevel) * 100);
				double value2 = Math.Round(data.GetPower (techLevel + 1) * 100);
				powerText.text = "+" + MainThread.formatShortCurrency(value1) + "% " + (bShowNextLevel ? "<color=#00FF00>=> +" + MainThread.formatShortCurrency(value2) + "%</color>" : string.Empty);
				break;
			}
			case TECH_TYPE_BOOSTER:
			{
				powerIcon.sprite = assetMananger.iconBooster;
				powerText.color = Color.green;
				double value1 = Math.Round(data.GetPower (techLevel) * 100);
				double value2 = Math.Round(data.GetPower (techLevel + 1) * 100);
				powerText.text = "+" + MainThread.formatShortCurrency(value1) + "% " + (bShowNextLevel ? "<color=#00FF00>=> +" + MainThread.formatShortCurrency(value2) + "%</color>" : string.Empty);
				break;
			}
			case TECH_TYPE_MISSION_SUCCESS_1:
			case TECH_TYPE_MISSION_SUCCESS_2:
			case TECH_TYPE_MISSION_SUCCESS_ALL:
			case TECH_TYPE_MISSION_SUCCESS_3:
			case TECH_TYPE_MISSION_SUCCESS_4:
			{
				powerIcon.sprite = assetMananger.iconSuccess;
				powerText.color = Color.green;
				// The raw GetPower value is printed before "%", so a baseBonus of 5 reads "+5%
				// success". This differs from the cases that scale a fraction by 100.
				double value1 = data.GetPower (techLevel);
				double value2 = data.GetPower (techLevel + 1);
				powerText.text = "+" + MainThread.formatShortCurrency(value1) + "% success " + (bShowNextLevel ? "<color=#00FF00>=> +" + MainThread.formatShortCurrency(value2) + "% success</color>" : string.Empty);
				break;
			}
			case TECH_TYPE_TEAM_AP_PLUS_1:
			case TECH_TYPE_TEAM_AP_PLUS_2:
			{
				powerIcon.sprite = assetMananger.iconAP;
				powerText.color = UpgradeSurvivorMenuItem.AP_COLOR_NORMAL;
				double value1 = Math.Round(data.GetPower (techLevel) * 100);
				double value2 = Math.Round(data.GetPower (techLevel + 1) * 100);
				powerText.text = "+" + MainThread.formatShortCurrency(value1) + "% " + (bShowNextLevel ? "<color=#00FF00>=> +" + MainThread.formatShortCurrency(value2) + "%</color>" : string.Empty);
				break;
			}
			case TECH_TYPE_MISSION_RESOURCE_PLUS:
			{
				powerIcon.sprite = assetMananger.iconSuccess;
				powerText.color = Color.green;
				double value1 = Math.Round(data.GetPower (techLevel) * 100);
				double value2 = Math.Round(data.GetPower (techLevel + 1) * 100);
				powerText.text = "+" + MainThread.formatShortCurrency(value1) + "% " + (bShowNextLevel ? "<color=#00FF00>=> +" + MainThread.formatShortCurrency(value2) + "%</color>" : string.Empty);
				break;
			}
			case TECH_TYPE_STORAGE_PLUS:
			{
				powerIcon.sprite = assetMananger.iconStorage;
				powerText.color = UpgradeSurvivorMenuItem.STORAGE_COLOR_NORMAL;
				double value1 = Math.Round(data.GetPower (techLevel) * 100);
				double value2 = Math.Round(data.GetPower (techLevel + 1) * 100);
				powerText.text = "+" + MainThread.formatShortCurrency(value1) + "% " + (bShowNextLevel ? "<color=#00FF00>=> +" + MainThread.formatShortCurrency(value2) + "%</color>" : string.Empty);
				break;
			}
			case TECH_TYPE_FOOD_LIMIT_1:
			case TECH_TYPE_FOOD_LIMIT_2:
			{
				powerIcon.sprite = assetMananger.iconFood;
				powerText.color = UpgradeSurvivorMenuItem.FOOD_COLOR_NORMAL;
				double value1 = Math.Round(data.GetPower (techLevel) * 100);
				double value2 = Math.Round(data.GetPower (techLevel + 1) * 100);
				powerText.text = "+" + MainThread.formatShortCurrency(value1) + "% max " + (bShowNextLevel ? "<color=#00FF00>=> +" + MainThread.formatShortCurrency(value2) + "% max</color>" : string.Empty);
				break;
			}
			case TECH_TYPE_MATERIAL_LIMIT:
			{
				powerIcon.sprite = assetMananger.iconMaterial;
				powerText.color = UpgradeSurvivorMenuItem.MATERIALS_COLOR_NORMAL;
				double value1 = Math.Round(data.GetPower (techLevel) * 100);
				double value2 = Math.Round(data.GetPower (techLevel + 1) * 100);
				powerText.text = "+" + MainThread.formatShortCurrency(value1) + "% max " + (bShowNextLevel ? "<color=#00FF00>=> +" + MainThread.formatShortCurrency(value2) + "% max</color>" : string.Empty);
				break;
			}
		}
	}

	///////////////////////////////////////////////////////////////////////////////////
	public static int GetClassTechID(int techID, int classType)
	{
		// Uses the same classType * 1000 + slot layout as the constants: GetClassTechID(9, 3) is
		// 3009, which is TECH_TYPE_AP_PLUS_2. For classType 0 it returns techID unchanged, so
		// class 0 shares the range of the shared types.
		return classType * 1000 + techID;
	}

	///////////////////////////////////////////////////////////////////////////////////
	public static double GetMultiplicativeBonus(int techID)
	{
		int techLevel = MainThread.GetInstance().GetTechLevel(techID);
		// This check is needed because GetPower returns baseBonus at level 0. Without it, an
		// unowned tech would still grant its level-1 bonus.
		if (techLevel > 0) {
			TechData data = TechDB.GetInstance ().GetTechData (techID);
			return 1.0f + data.GetPower(techLevel);
		}
		return 1.0f;
	}

	///////////////////////////////////////////////////////////////////////////////////
	public static double GetAdditiveBonus(int techID)
	{
		int techLevel = MainThread.GetInstance().GetTechLevel(techID);
		if (techLevel > 0) {
			TechData data = TechDB.GetInstance ().GetTechData (techID);
			return data.GetPower(techLevel);
		}
		return 0.0f;
	}
}
