/*
 * Holds a fixed table of 29 trophies keyed 1 to 29, prices the next trophy, and picks which trophy
 * a player receives. GetInstance creates one shared instance on first call, and its constructor
 * fills the private dictionary that GetTrophyData reads. RollForTrophy reads the owned trophies
 * and their levels from MainThread to script the first three draws, then searches for an unowned
 * id. GetNextTrophyCost uses the same max-of-exponential-and-linear curve as tech costs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

///////////////////////////////////////////////////////////////////////////////////////////
public class TrophyDB {
	/// <summary>
	/// Equals the highest trophy id and the number of entries. RollForTrophy wraps and scans only
	/// ids 1 to MAX_TROPHIES, so a trophy added above 29 is never rolled unless this value rises.
	/// </summary>
	public const int MAX_TROPHIES = 29;

	/// <summary>
	/// Named ids for the two blueprint trophies. TROPHY_ID_HOSPITAL_BLUPRINTS (28) is also the
	/// upper bound passed for the random start in RollForTrophy.
	/// </summary>
	public const int TROPHY_ID_HOSPITAL_BLUPRINTS		= 28;
	public const int TROPHY_ID_HOSPITAL_TRAINING_CENTER	= 29;

	private static TrophyDB INSTANCE;

	//Id number : TrophyData
	private Dictionary<int, TrophyData> DATABASE = new Dictionary<int, TrophyData> ();

	///////////////////////////////////////////////////////////////////////////////////
	public TrophyDB ()
	{
		// Keys are the trophy ids used by GetTrophyData and RollForTrophy. Dictionary.Add throws
		// on a repeated key, so each id may appear only once.
		DATABASE.Add (1, new TrophyData ("Ultimate Survival Manual", "Details various techniques on how to survive an apocalypse. Includes ways to deal with zombies, ghosts, and werewolves.", 0, 0, 0,				5.0f, 0.50f));
		DATABASE.Add (2, new TrophyData ("7-Hour Energy Drink", "A power drink that keeps survivors energized! So they can keep going, and going, and going, and going...", 1, 1, 0,						2.0f, 0.25f));
		DATABASE.Add (3, new TrophyData ("Solar Power Generator", "Stores electricity in the daytime, and keeps the camp powered up all throughout the night.", 1, 2, 0,								2.0f, 0.20f));
		DATABASE.Add (4, new TrophyData ("Zombie Whistle", "An unusual whistle that can be used to train zombie dogs to attack other zombies.", 2, 1, 0,										3.0f, 0.35f));
		DATABASE.Add (5, new TrophyData ("Zombait Food", "A box of of soft spongy marshmallows that emit an incredibly foul, decomposing odor. Use it to distract zombies as you escape.", 3, 1, 0,	3.0f, 0.35f));
		DATABASE.Add (6, new TrophyData ("Anti-Zombie Pills", "When bitten by a zombie, take one pill to prevent zombification. Beware, multiple bites can nullify its effects.", 4, 1, 0,					3.0f, 0.35f));
		DATABASE.Add (7, new TrophyData ("Utility Belt", "A belt that contains all sorts of gadgets. Includes a knife, a hammer, transceiver, wires, a medkit, pliers, etc.", 5, 1, 0,					3.0f, 0.35f));
		DATABASE.Add (8, new TrophyData ("Chemical Grenade", "A gas bomb that kills zombies on contact. Also turns the corpses into eco-friendly plant fertilizers.", 2, 2, 0,							2.0f, 0.25f));
		DATABASE.Add (9, new TrophyData ("Junkyard Mechsuit", "Robot built from various materials found in some landfill. Equipped with a harpoon, pitchforks, and shotguns instead of arms.", 3, 2, 0,		2.0f, 0.25f));
		DATABASE.Add (10, new TrophyData ("Tyrant Booster", "This injection can temporarily boost your strength and vitality. However, an overdose can result into you becoming a monster.", 4, 2, 0,			2.0f, 0.25f));
		DATABASE.Add (11, new TrophyData ("Lucky Zombie Teeth", "A string of zombie teeth held together by a wire. When worn, it is said to render you invisible to zombies.", 5, 2, 0,					2.0f, 0.25f));

		DATABASE.Add (12, new TrophyData ("Ziplock Solutions", "A machine that produces reusable air-tight plastic bags. Great for storing perishable goods without a refrigerator.", 11, 10, 0,			1.5f, 0.25f));
		DATABASE.Add (13, new TrophyData ("Pet Mutant Tiger", "It mutated after feeding on zombie flesh for years. It now only hunts zombies and is friendly towards living people.", 2, 3, 0,				2.0f, 0.20f));
		DATABASE.Add (14, new TrophyData ("Undead Detector", "A radar-like device that detects zombies in the nearby vicinity. Effective radius is only 60 feet.", 3, 3, 0,									2.0f, 0.20f));
		DATABASE.Add (15, new TrophyData ("Chemical X Bomb", "The substance known as Chemical X can kill the zombie virus, and is very effective in taking down evolved zombie bosses.", 4, 3, 0,				2.0f, 0.20f));
		DATABASE.Add (16, new TrophyData ("Screaming Doll", "A screaming human-sized robot doll. You can program it to walk great distances, luring herds of zombies away from camp.", 5, 3, 0,				2.0f, 0.20f));
		DATABASE.Add (17, new TrophyData ("Le Grand Atlas", "A book containing maps of multiple cities all over the world. Very handy if you're planning to look for a new camp to start over.", 0, 0, 0,	4.5f, 0.50f));
		DATABASE.Add (18, new TrophyData ("Spider Queen's Crown", "These are her horns, actually. It is infused with a very potent venom that even zombie hounds keep their distance.", 0, 0, 0,					6.0f, 0.75f));
		DATABASE.Add (19, new TrophyData ("Titanium Safehouse", "This bomb shelter can withstand a nuclear holocaust, but instead used to safeguard food and supplies from non-friendly survivors.", 11, 10, 0,		1.5f, 0.25f));
		DATABASE.Add (20, new TrophyData ("Undead Landfill", "Evolved zombies that refuse to die despite being shot in the head are paralyzed using Chemical X, and buried here for safety.", 11, 10, 0,	1.5f, 0.25f));

		DATABASE.Add (21, new TrophyData ("Mysterious Heart Locket", "A gold-laced locket containing a picture of a little girl. Behind the picture are scribbles - clues to the zombie cure formula.", 6, 5, 0,	0.5f, 0.25f));
		DATABASE.Add (22, new TrophyData ("Zombie Control Box", "Using Chemical X, this handheld device can be used to mind-control up to three zombies to protect yourself.", 7, 6, 0,					0.5f, 0.25f));
		DATABASE.Add (23, new TrophyData ("Hunter Wasp Hive", "Insects infused with Chemical X. These insects will instinctively seek out and attack zombies that approach their territory.", 8, 7, 0,			0.5f, 0.25f));
		DATABASE.Add (24, new TrophyData ("Buster of the Undead", "A big sword that secretes Chemical X. It causes major 3rd degree chemical burns when in contact with zombie flesh.", 9, 8, 0,					0.5f, 0.25f));
		DATABASE.Add (25, new TrophyData ("Quiet Whisperer", "Customized sniper rifle. The bullets contain heavy doses of Chemical X. Used to take out zombie bosses from a quiet, safe distance.", 10, 9, 0,		0.5f, 0.25f));
		DATABASE.Add (26, new TrophyData ("Shrink Ray Gun", "You can shrink things to half their size, and restore them to full-size later. It doubles as a Death Ray gun, so only shrink inanimate stuff.", 11, 10, 0, 1.35f, 0.30f));
		DATABASE.Add (27, new TrophyData ("Lackluster Lockbox", "An ordinary-looking lockbox that contains a secret compartment, and can hold more space inside than it looks from the outside.", 11, 10, 0,	1.5f, 0.25f));

		DATABASE.Add (TROPHY_ID_HOSPITAL_BLUPRINTS,			new TrophyData ("Hospital Blueprints", "Architectural designs that reduces time required to level up Hospitals after Lv.1. Can reduce upgrade time down to 15 secs.", 12, 11, 0,		1800, 300));
		DATABASE.Add (TROPHY_ID_HOSPITAL_TRAINING_CENTER,	new TrophyData ("Training Center Blueprints", "Architectural designs that reduces time required to level up Training Centers after Lv.1. Can reduce upgrade time down to 15 secs.", 13, 11, 0,	900, 120));
	}

	///////////////////////////////////////////////////////////////////////////////////
	public TrophyData GetTrophyData(int trophyID)
	{
		// An unknown id returns null instead of throwing, so callers must check the result.
		if (!DATABASE.ContainsKey (trophyID))
			return null;
		return DATABASE [trophyID];
	}

	///////////////////////////////////////////////////////////////////////////////////
	public double GetNextTrophyCost(int totalTrophies)
	{
		// The level is totalTrophies + 1, with base 10, pow 1.55 and flat 10. With 0 owned the
		// cost is 10, with 3 owned it is max(37.2, 40) = 40, and with 4 owned it is max(57.7, 50)
		// = 58. The linear term sets the price of the first four trophies and the exponential term
		// sets it after that, and the result never drops below 10.
		float level = totalTrophies + 1;
		float baseValue = 10;
		double growthPow = 1.55f;
		double growthFlat = 10;
		double result = Math.Ceiling(Math.Max(baseValue * Math.Pow(growthPow, Math.Max(0f, level - 1)),  baseValue + Math.Max(0f, level-1) * growthFlat));

		return Math.Max (10, result);
	}

	///////////////////////////////////////////////////////////////////////////////////
	public int RollForTrophy()
	{
		// The first three draws are scripted by how many trophies are owned and do not check
		// ownership. From the fourth draw on, it starts at a random id and returns the first id
		// whose level is below 1.
		MainThread thread = MainThread.GetInstance ();

		if (thread.GetTrophies ().Count == 0) {
			return MathLibrary.Randomize (1, 3);
		} else if (thread.GetTrophies ().Count == 1) {
			return MathLibrary.Randomize (19, 20);
		} else if (thread.GetTrophies ().Count == 2) {
			return MathLibrary.Randomize (13, 16);
		} else {
			// The random start is 0-based. Adding 1 and wrapping modulo 29 keep every probe within
			// ids 1 to 29. For example, a start of 27 probes 28, then 29, then 1.
			int randomTrophy = MathLibrary.Randomize (0, TROPHY_ID_HOSPITAL_BLUPRINTS);
			int count = 0;
			// At most ten consecutive ids are tried before falling back to the full scan.
			while (count < 10) {
				int trophyID = randomTrophy + 1;
				if (thread.GetTrophyLevel (trophyID) < 1) {
					return trophyID;
				}
				randomTrophy = (randomTrophy + 1) % MAX_TROPHIES;
				++count;
			}

			// Fallback that returns the lowest unowned id when all ten probes hit owned trophies.
			for (int i = 0; i < MAX_TROPHIES; ++i) {
				int trophyID = i + 1;
				if (thread.GetTrophyLevel (trophyID) < 1) {
					return trophyID;
				}
			}

			// Reached only when every id from 1 to 29 is owned; id 1 is returned again.
			return 1;
		}
	}

	///////////////////////////////////////////////////////////////////////////////////
	public static TrophyDB GetInstance()
	{
		// Built on the first call and reused by every later call.
		if (INSTANCE == null)
			INSTANCE = new TrophyDB ();
		return INSTANCE;
	}

	///////////////////////////////////////////////////////////////////////////////////
	public static Sprite GetTrophyPhoto(int trophyID)
	{
		AssetManager assetManager = AssetManager.GetInstance();
		switch (trophyID)
		{
		case 1:
			return assetManager.unknownPhoto;
		}
		return assetManager.unknownPhoto;
	}
}
