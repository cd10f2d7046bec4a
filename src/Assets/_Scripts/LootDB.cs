/*
 * Builds a fixed, in-memory catalogue of loot entries and the lookups derived from it. The
 * constructor fills a dictionary keyed by loot ID with hard-coded LootData objects, then calls
 * InitLootRarities. That method groups every ID by the entry's classID and lootRarity and flattens
 * the groups into one ordered list. The instance methods read those structures to fetch an entry,
 * list the IDs of a class or pick a random ID for a class and rarity. The static helpers turn type
 * and rarity values into display strings and into sprites taken from the AssetManager singleton,
 * and need no instance.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Every collection is filled inside the constructor, and no method here adds or removes entries
/// afterwards. The lookups stay as built unless a caller edits one of the lists returned by
/// GetLootIDsOf or GetAllLootIDs.
/// </summary>
public class LootDB {
	// Database containing all the loot objects, keyed by loot ID.
	private Dictionary<int, LootData> DATABASE = new Dictionary<int, LootData> ();

	// Loot IDs sorted according to class ID
	private Dictionary<int, List<int>> CLASS_LOOT_IDS = new Dictionary<int, List<int>>();

	// All loot IDs, ordered by class ID -> loot rarity
	private List<int> ALL_LOOT_IDS = new List<int>();

	// Loot IDs sorted according to class ID -> loot rarity
	private Dictionary<int, Dictionary<int, List<int>>> LOOT_RARITIES = new Dictionary<int, Dictionary<int, List<int>>> ();

	// Constructor for LootDB
	public LootDB() {

		// Each Add uses the loot ID as the key, and Dictionary.Add throws ArgumentException when a
		// key is already present, so a new entry needs an ID unused anywhere in this table. IDs
		// run 1–29, 1001–1029, 2001–2029 and 3001–3029, added in interleaved blocks of four such
		// as 1, 1001, 2001, 3001. In every entry, the first number after the description equals
		// the thousands digit of its ID: 0 here, 3 for 3001.
		DATABASE.Add (1, new LootData (
			"Box of Cookies",
			"An unopened box of mildly sweet, chocolate chip cookies. Kids love it.",
			0,
			0,
			0,
			2f,
			1
		));

		// Within a block, the four IDs sharing the same last two digits also share the final
		// argument. For example, 1, 1001, 2001 and 3001 all pass 1, while 3, 1003, 2003 and 3003
		// all pass 2.
		DATABASE.Add (1001, new LootData (
			"Potted Plant",
			"This plant has white flowers that have a mild, fragrant scent. It can help keep your mind off zombies, even just for a bit.",
			1,
			2,
			0,
			10f,
			1
		));

		// The float argument falls in a separate band for each ID range across the whole table:
		// 2f–10f below 1000, 5f–50f for the 1000s, 0.01f–0.05f for the 2000s and 0.1f–0.5f for the
		// 3000s.
		DATABASE.Add (2001, new LootData (
			"Iron Shovel",
			"A long shovel that is indispensible around the farm. No gardener should leave home without one.",
			2,
			3,
			3,
			0.01f,
			1
		));

		DATABASE.Add (3001, new LootData (
			"Hunting 505",
			"A book on how to survive in the wild on your own. Teaches you how to hunt and feed yourself.",
			3,
			1,
			3,
			0.1f,
			1
		));

		DATABASE.Add (2, new LootData (
			"Agriculture 101",
			"Teaches you how to properly take care of your orchard. Also includes tips on pulling out weeds and all-natural insecticides.",
			0,
			1,
			0,
			5f,
			1
		));

		DATABASE.Add (1002, new LootData (
			"Saltine Crackers",
			"Lightly salted, thin square crackers. It is very dry, flaky and crispy.",
			1,
			0,
			0,
			25f,
			1
		));

		DATABASE.Add (2002, new LootData (
			"Fishing 606",
			"Book on how to fish without using a hook or lure. Mostly teaches on how to build fish traps.",
			2,
			1,
			3,
			0.02f,
			1
		));

		DATABASE.Add (3002, new LootData (
			"Hunting Crossbow",
			"You can use this to hunt deer or squirrels when food is scarce. Or for self-defense.",
			3,
			3,
			3,
			0.15f,
			1
		));

		DATABASE.Add (3, new LootData (
			"Bar of Soap",
			"Hygiene is still important, even during the zombie apocalypse! Make sure to wash both hands before eating dinner.",
			0,
			2,
			0,
			2f,
			2
		));

		DATABASE.Add (1003, new LootData (
			"Can of Carrots",
			"A tall can of diced carrots. High in Vitamin A, to help you see zombies roaming at night.",
			1,
			0,
			0,
			10f,
			2
		));

		DATABASE.Add (2003, new LootData (
			"Telescope",
			"Previously used to see the stars. Now it's used for keeping a lookout for approaching zombies.",
			2,
			2,
			3,
			0.01f,
			2
		));

		DATABASE.Add (3003, new LootData (
			"Fishing Gear",
			"A box containing a fishing pole and some lures. Very important when the farm's harvest is poor.",
			3,
			3,
			3,
			0.1f,
			2
		));

		DATABASE.Add (4, new LootData (
			"Twinkie Bars",
			"A sweet snack consisting of a sponge cake filled with creamy filling on the inside.",
			0,
			0,
			0,
			5f,
			2
		));

		DATABASE.Add (1004, new LootData (
			"Box of Detergent",
			"It's hard to do laundry when you're busy surviving the zombies apocalypse. But if possible, it's nice to have clean clothes.",
			1,
			2,
			0,
			25f,
			2
		));

		DATABASE.Add (2004, new LootData (
			"AM/FM Radio",
			"Every now and then, survivors broadcast a message over the radio to see if anyone would respond. Sometimes, surprisingly, someone does.",
			2,
			3,
			3,
			0.02f,
			2
		));

		DATABASE.Add (3004, new LootData (
			"Solar Panels",
			"A large solar panel that can produce electricity during the daytime. Exceedingly useful for many reasons.",
			3,
			3,
			3,
			0.15f,
			2
		));

		DATABASE.Add (5, new LootData (
			"Reading Glasses",
			"Aside from its intended use, it can also be used like a magnifying glass to help start camp fires.",
			0,
			4,
			0,
			2f,
			4
		));

		DATABASE.Add (1005, new LootData (
			"Peppermint Rolls",
			"Minty fresh rolls. Grab a piece before you go on a date to guarantee a minty, fresh breath.",
			1,
			0,
			0,
			10f,
			4
		));

		DATABASE.Add (2005, new LootData (
			"Flare Gun",
			"If ambushed, you can use this to distract zombies at night as you flee for your dear life.",
			2,
			3,
			3,
			0.01f,
			4
		));

		DATABASE.Add (3005, new LootData (
			"Lockpicking 202",
			"Teaches you how to lockpick doors. Helps scavengers find more food during an exploration.",
			3,
			1,
			3,
			0.1f,
			4
		));

		DATABASE.Add (6, new LootData (
			"Lozenges",
			"Helps medicate a sore throat. You'll need to be able to shout in case you spot an incoming zombie herd approaching your camp.",
			0,
			0,
			0,
			5f,
			4
		));

		DATABASE.Add (1006, new LootData (
			"Makeshift Shiv",
			"A makeshift knife made by sharpening a toothbrush. When you're up against zombies, it's better than having no weapon at all.",
			1,
			3,
			0,
			25f,
			4
		));

		DATABASE.Add (2006, new LootData (
			"Potato Chips",
			"An all-time favorite snack. Comes in a variety of flavors like sour cream, cheese and ranch flavor.",
			2,
			0,
			3,
			0.02f,
			4
		));

		DATABASE.Add (3006, new LootData (
			"Skeleton Key",
			"A mysterious key that can open many locks (requires a lot of jiggling and numerous attempts).",
			3,
			2,
			3,
			0.15f,
			4
		));

		DATABASE.Add (7, new LootData (
			"Instant Ramen",
			"An affordably cheap instant meal. Especially popular among individuals saving up money through college.",
			0,
			0,
			0,
			2f,
			3
		));

		DATABASE.Add (1007, new LootData (
			"Wooden Mop",
			"Long, wooden mop. If you can attach a sharp object on the tip, the pole can be used like a spear.",
			1,
			3,
			0,
			10f,
			3
		));

		DATABASE.Add (2007, new LootData (
			"Bowie Knife",
			"A long knife with a blade double-edged at the point. Can dispatch zombies with a single blow to the brain.",
			2,
			3,
			3,
			0.01f,
			3
		));

		DATABASE.Add (3007, new LootData (
			"Pocket Watch",
			"An old antique watch with intricate engravings. Looks expensive, and possibly once a family heirloom.",
			3,
			4,
			3,
			0.1f,
			3
		));

		DATABASE.Add (8, new LootData (
			"White Sneakers",
			"Soft, padded soles. Very light and comfy. Suitable for running away from pursuing zombies.",
			0,
			4,
			0,
			5f,
			3
		));

		DATABASE.Add (1008, new LootData (
			"Barbed Wire",
			"You can reinforce the fence around camp with these barbed wire. It won't kill zombies, but it can slow them down.",
			1,
			3,
			0,
			25f,
			3
		));

		DATABASE.Add (2008, new LootData (
			"Powdered Milk",
			"Fresh milk is hard to come by during the zombie outbreak. Rich in calcium for strong bones.",
			2,
			0,
			3,
			0.02f,
			3
		));

		DATABASE.Add (3008, new LootData (
			"Curing Meat 303",
			"Teaches you how to salt and cure meat for preservation. Really helps in getting through the winter, when food is scarce.",
			3,
			2,
			3,
			0.15f,
			3
		));

		DATABASE.Add (9, new LootData (
			"Gym Headband",
			"Absorbs the sweat from your forehead, and keeps your hair bangs off your eyes.",
			0,
			4,
			1,
			2f,
			1
		));

		DATABASE.Add (1009, new LootData (
			"Pitchfork",
			"Agricultural tool used to stab, lift, or pitch loose materials, such as hay... or zombies.",
			1,
			3,
			1,
			10f,
			1
		));

		DATABASE.Add (2009, new LootData (
			"Pancake Mix",
			"These pancakes are easy and quick to make, assuming you can find a working oven during the zombie apocalypse.",
			2,
			0,
			3,
			0.01f,
			1
		));

		DATABASE.Add (3009, new LootData (
			"Silver Ring",
			"A shiny metal ring. It does not rust, and would have been very valuable before the zombie outbreak.",
			3,
			4,
			3,
			0.1f,
			1
		));

		DATABASE.Add (10, new LootData (
			"Gummi Bears",
			"Soft, chewy candy with absolutely zero calories. Comes in more colors than the rainbow.",
			0,
			0,
			1,
			5f,
			1
		));

		DATABASE.Add (1010, new LootData (
			"Mortar & Pestle",
			"You can grind herbs with this tool to make spices or healing ointments.",
			1,
			3,
			1,
			25f,
			1
		));

		DATABASE.Add (2010, new LootData (
			"Blueberry Shrub",
			"Some blueberry bushes could last well over 40 years! A great asset to any garden orchard.",
			2,
			0,
			4,
			0.02f,
			1
		));

		DATABASE.Add (3010, new LootData (
			"Kitchen Blender",
			"Chops, dices, or purees anything you put inside it. Very handy when preparing food in the kitchen.",
			3,
			3,
			4,
			0.15f,
			1
		));

		DATABASE.Add (11, new LootData (
			"Measuring Tape",
			"Used to measure large objects like tall fences and wall posts.",
			0,
			3,
			1,
			2f,
			2
		));

		DATABASE.Add (1011, new LootData (
			"Tomato Seeds",
			"Start growing your own fresh tomatoes from this pack of tomato seedlings.",
			1,
			0,
			1,
			10f,
			2
		));

		DATABASE.Add (2011, new LootData (
			"First Aid Kit",
			"A box containing alcohol, bandages, antiseptics and other medical paraphernalia.",
			2,
			3,
			4,
			0.01f,
			2
		));

		DATABASE.Add (3011, new LootData (
			"Medical Training Kit",
			"A set of books and dvds for nurses and doctors in training. Helps when training a new doctor.",
			3,
			1,
			4,
			0.1f,
			2
		));

		DATABASE.Add (12, new LootData (
			"Bandages",
			"We all know that sooner or later, you are going to need these in order to stay alive.",
			0,
			3,
			1,
			5f,
			2
		));

		DATABASE.Add (1012, new LootData (
			"Baseball Cap",
			"Keeps your head cool under the sun. Don't stay out too long, or you'll get sunburned.",
			1,
			4,
			1,
			25f,
			2
		));

		DATABASE.Add (2012, new LootData (
			"Gas Canister",
			"A large container to store gasoline siphoned off abandoned cars.",
			2,
			3,
			4,
			0.02f,
			2
		));

		DATABASE.Add (3012, new LootData (
			"Chemistry 404",
			"A book that teaches you advanced chemistry, like how to make gunpowder and nitroglycerin.",
			3,
			1,
			4,
			0.15f,
			2
		));

		DATABASE.Add (13, new LootData (
			"Canned Corn",
			"A tin can full of kernels of corn. The sides have dents, but hopefully it's still edible.",
			0,
			0,
			1,
			2f,
			4
		));

		DATABASE.Add (1013, new LootData (
			"Cough Syrup",
			"Medicines are hard to come by after the zombie outbreak. Make sure to stock up if you can still find some more.",
			1,
			0,
			1,
			10f,
			4
		));

		DATABASE.Add (2013, new LootData (
			"Bottle of Wine",
			"You can either drink your woes away, celebrate for surviving this long, or use the alcohol to disinfect a wound.",
			2,
			0,
			4,
			0.01f,
			4
		));

		DATABASE.Add (3013, new LootData (
			"Diesel Generator",
			"A small generator that runs on diesel fuel. Can generate electricity in case of an emergency.",
			3,
			3,
			4,
			0.1f,
			4
		));

		DATABASE.Add (14, new LootData (
			"Hiking Boots",
			"Very sturdy leather boots. A welcome piece of clothing for survivors who travel long distances on foot.",
			0,
			4,
			1,
			5f,
			4
		));

		DATABASE.Add (1014, new LootData (
			"Tiny Snowglobe",
			"You can see a little girl playing happily in the snow. Reminds you of the times before the zombie outbreak.",
			1,
			2,
			1,
			25f,
			4
		));

		DATABASE.Add (2014, new LootData (
			"Hunting Bow",
			"A bow and a quiver of arrows. You can use this to silently dispatch zombies one by one.",
			2,
			3,
			4,
			0.02f,
			4
		));

		DATABASE.Add (3014, new LootData (
			"Walkie Talkies",
			"A pair of transceivers used for communicating over long distances. Batteries not included.",
			3,
			3,
			4,
			0.15f,
			4
		));

		DATABASE.Add (15, new LootData (
			"Coil of Rope",
			"A very versatile tool used to tie, fasten or restrain any number of things.",
			0,
			3,
			1,
			2f,
			3
		));

		DATABASE.Add (1015, new LootData (
			"Antibiotics",
			"A box filled with antibiotics. These life-saving pills can get a nasty fever under control.",
			1,
			0,
			1,
			10f,
			3
		));

		DATABASE.Add (2015, new LootData (
			"Brass Knuckles",
			"If you ever run out of bullets, these knuckles can help you survive a fight against some zombies.",
			2,
			4,
			4,
			0.01f,
			3
		));

		DATABASE.Add (3015, new LootData (
			"Diamond Ring",
			"Adorned with a small diamond. Some survivors deem it very valuable, as wedding rings are very hard to come by these days.",
			3,
			4,
			4,
			0.1f,
			3
		));

		DATABASE.Add (16, new LootData (
			"Broad Machete",
			"A broad blade used to hack vines and other vegetation, but can also be used to combat zombies.",
			0,
			3,
			1,
			5f,
			3
		));

		DATABASE.Add (1016, new LootData (
			"Leaf Rake",
			"Long, metal rake used to gather dead leaves into a pile. Nowadays, you can also use this to fend off zombies.",
			1,
			3,
			1,
			25f,
			3
		));

		DATABASE.Add (2016, new LootData (
			"Hunting Axe",
			"An axe used for chopping wood when you got out hunting. Also used to hack away zombie flesh.",
			2,
			3,
			4,
			0.02f,
			3
		));

		DATABASE.Add (3016, new LootData (
			"Silver Bullets",
			"Originally made by superstitious folks, intended for non-existent werewolves. However, they are just as effective against zombies.",
			3,
			3,
			4,
			0.15f,
			3
		));

		// In blocks 17–24 the float argument reaches higher values than in blocks 1–16. The
		// maximum in the four ID ranges rises from 5f, 25f, 0.02f and 0.15f to 7f, 35f, 0.03f and
		// 0.30f.
		DATABASE.Add (17, new LootData (
			"Baseball Bat",
			"When zombies started showing, survivors grabbed anything they could use to defend themselves - like this metal bat.",
			0,
			2,
			2,
			5f,
			1
		));

		DATABASE.Add (1017, new LootData (
			"Steel Sickle",
			"Used for reaping vegetables and cutting off weeds. But after the zombie outbreak, it now has other combat uses...",
			1,
			3,
			2,
			25f,
			1
		));

		DATABASE.Add (2017, new LootData (
			"Firecrackers",
			"The bright lights and loud noises in the sky can momentarily confuse a herd of incoming zombies.",
			2,
			2,
			5,
			0.02f,
			1
		));

		DATABASE.Add (3017, new LootData (
			"Golden Ring",
			"A small gold ring. Not many survivors see the value in jewelry anymore. But those who still do would find this valuable.",
			3,
			4,
			5,
			0.25f,
			1
		));

		DATABASE.Add (18, new LootData (
			"Rucksack",
			"Small backpack that you can store all sorts of small items. Very useful when camping in the woods.",
			0,
			4,
			2,
			7f,
			1
		));

		DATABASE.Add (1018, new LootData (
			"Vitamin Tablets",
			"A can of multivitamin supplements. You need to keep yourself healthy if you're going to survive the zombie apocalypse.",
			1,
			0,
			2,
			35f,
			1
		));

		DATABASE.Add (2018, new LootData (
			"Metal Wheelbarrow",
			"Harvesters will be delighted to see this as they can transport a lot more farm produce quickly.",
			2,
			3,
			5,
			0.03f,
			1
		));

		DATABASE.Add (3018, new LootData (
			"Samurai Sword",
			"Can slice a zombie in half. Very useful when you want to conserve ammunition.",
			3,
			3,
			5,
			0.30f,
			1
		));

		DATABASE.Add (19, new LootData (
			"Spiked Bat",
			"A baseball bat wrapped in barbed wire. Using it on zombies makes a really nasty mess... but hey it works!",
			0,
			3,
			2,
			5f,
			2
		));

		DATABASE.Add (1019, new LootData (
			"Jar of Pennies",
			"Glass jar full to the rim with copper pennies. The pennies can be melted and used for soldering copper.",
			1,
			2,
			2,
			25f,
			2
		));

		DATABASE.Add (2019, new LootData (
			"Gold Chain",
			"Builders find this chain valuable because gold doesn't rust, and makes a very good conductor.",
			2,
			4,
			5,
			0.02f,
			2
		));

		DATABASE.Add (3019, new LootData (
			"Monkey Wrench",
			"Used for adjusting nuts and bolts of all sizes, or as a heavy weapon against zombies.",
			3,
			3,
			5,
			0.25f,
			2
		));

		DATABASE.Add (20, new LootData (
			"Box of Screws",
			"Technicians are always keeping an eye out for these. Used for repairing various machineries.",
			0,
			3,
			2,
			7f,
			2
		));

		DATABASE.Add (1020, new LootData (
			"Screwdriver",
			"A staple tool for many builders. Used to tighten or loosen screws of various sizes.",
			1,
			3,
			2,
			35f,
			2
		));

		DATABASE.Add (2020, new LootData (
			"Rabbit's Foot",
			"Let's just hope it's lucky enough for you to live long enough until somebody develops a cure for zombification.",
			2,
			2,
			5,
			0.03f,
			2
		));

		DATABASE.Add (3020, new LootData (
			"Casting Bullets 707",
			"A book on how to make your own ammunition. Obviously, this is invaluable information during the zombie apocalypse.",
			3,
			1,
			5,
			0.30f,
			2
		));

		DATABASE.Add (21, new LootData (
			"Glass Beads",
			"Small round beads made of colored glass. You can throw these at zombies to slow them down as they clumsily slip on them.",
			0,
			2,
			2,
			5f,
			4
		));

		DATABASE.Add (1021, new LootData (
			"Taser Gun",
			"When fighting against zombies, they are less effective than a pistol. But they are useful for stunning non-zombie criminals.",
			1,
			3,
			2,
			25f,
			4
		));

		DATABASE.Add (2021, new LootData (
			"Oil Can",
			"A tin can filled with greasy oil. Used to repair and prevent rusty equipment.",
			2,
			3,
			5,
			0.02f,
			4
		));

		DATABASE.Add (3021, new LootData (
			"Sawed-Off Shotgun",
			"Shotgun with a shorter barrel, compared to a normal shotgun. Has a shorter, but wider range that an average shotgun.",
			3,
			3,
			5,
			0.25f,
			4
		));

		DATABASE.Add (22, new LootData (
			"Bird Whistle",
			"Used to signal your fellow survivors stealthily without alerting any nearby zombies.",
			0,
			2,
			2,
			7f,
			4
		));

		DATABASE.Add (1022, new LootData (
			"Lighter Fluid",
			"Used for starting a fire for cooking or burning unwanted materials.",
			1,
			3,
			2,
			35f,
			4
		));

		DATABASE.Add (2022, new LootData (
			"Lead Pipe",
			"Originally used for sewage and piping. Now, a very handy weapon for crushing zombie skulls.",
			2,
			3,
			5,
			0.03f,
			4
		));

		DATABASE.Add (3022, new LootData (
			"Silver Dollar",
			"A rare, genuine silver dollar. Can be melted to produce more bullets.",
			3,
			2,
			5,
			0.30f,
			4
		));

		DATABASE.Add (23, new LootData (
			"Handgun",
			"A small pistol. When fighting against zombies, make sure to aim for the head.",
			0,
			3,
			2,
			5f,
			3
		));

		DATABASE.Add (1023, new LootData (
			"Padded Vest",
			"A makeshift piece of armor made from old football shoulder pads.",
			1,
			4,
			2,
			25f,
			3
		));

		DATABASE.Add (2023, new LootData (
			"Shotgun Shells",
			"Box filled with shotgun rounds. They are indespensible when defending camp from a wave of invading zombies.",
			2,
			3,
			5,
			0.02f,
			3
		));

		DATABASE.Add (3023, new LootData (
			"Assault Rifle",
			"A heavy-duty rapid-fire rifle that can be used to dispatch a herd of zombies.",
			3,
			3,
			5,
			0.25f,
			3
		));

		DATABASE.Add (24, new LootData (
			"Wool Sweater",
			"A bit itchy, bit it does a good job of keeping you warm during the winter.",
			0,
			4,
			2,
			7f,
			3
		));

		DATABASE.Add (1024, new LootData (
			"Punching Bag",
			"Helps keep your body fit and healthy with exercise. Also useful to blow off some steam.",
			1,
			2,
			2,
			35f,
			3
		));

		DATABASE.Add (2024, new LootData (
			"Hand Grenades",
			"Pull the pin and throw it as far as you can. Take cover, and wait for it to make your zombie assailants explode!",
			2,
			3,
			5,
			0.03f,
			3
		));

		DATABASE.Add (3024, new LootData (
			"Dynamite Sticks",
			"Be very careful when handling these sticks. They have enough firepower to take out an entire building.",
			3,
			3,
			5,
			0.30f,
			3
		));

		// Blocks 25–28, starting here, are the only entries that pass 0 as the final argument.
		DATABASE.Add (25, new LootData (
			"Work Gloves",
			"Protects your hands when doing gardening, like pulling weeds and planting seeds.",
			0,
			4,
			0,
			2f,
			0
		));

		DATABASE.Add (1025, new LootData (
			"Jar of Pickles",
			"Big jar of preeserved pickels. It's green, salty, and sour. Can be stored for a very long time.",
			1,
			0,
			0,
			5f,
			0
		));

		DATABASE.Add (2025, new LootData (
			"Flashlight",
			"A handheld flashlight. Very handy when patrolling in the dark, so you can spot zombies before they can attack.",
			2,
			3,
			3,
			0.01f,
			0
		));

		DATABASE.Add (3025, new LootData (
			"RV Trailer",
			"A mobile home for survivors who like to live on the road. Mainly used as a getaway in case the camp gets overrun by zombies.",
			3,
			3,
			3,
			0.10f,
			0
		));

		DATABASE.Add (26, new LootData (
			"Water Bottle",
			"Used to store water for long distance trips. Make sure to boil the water first before drinking.",
			0,
			4,
			0,
			5f,
			0
		));

		DATABASE.Add (1026, new LootData (
			"AA Batteries",
			"A small pack containing four double A batteries. Used to power up small devices like a flashlight.",
			1,
			3,
			0,
			25f,
			0
		));

		DATABASE.Add (2026, new LootData (
			"BBQ Grill",
			"Useful for cooking outdoors. Make sure to secure the surroundings in case zombies seek the smell of burnt meat.",
			2,
			3,
			3,
			0.02f,
			0
		));

		DATABASE.Add (3026, new LootData (
			"Beer Kegs",
			"Several large kegs full of beer, found in some frat house that never finished partying due to the zombie outbreak.",
			3,
			0,
			3,
			0.15f,
			0
		));

		DATABASE.Add (27, new LootData (
			"Box of Paper Clips",
			"The clips are malleable enough that you can use them to tie up small objects like a metal string.",
			0,
			3,
			2,
			8f,
			0
		));

		DATABASE.Add (1027, new LootData (
			"Comic Books",
			"If you like comics, this will keep you entertained, and you mind off zombies for a while.",
			1,
			1,
			2,
			40f,
			0
		));

		DATABASE.Add (2027, new LootData (
			"Deck of Cards",
			"Entertainment is hard to come by nowadays, so even a deck of cards can be really delightful to help pass the time.",
			2,
			2,
			5,
			0.03f,
			0
		));

		DATABASE.Add (3027, new LootData (
			"RPG Launcher",
			"A shoulder-fired rocket launcher that fires rocket-propelled grenades. Pity the zombie foolish enough to cross our path.",
			3,
			3,
			5,
			0.30f,
			0
		));

		DATABASE.Add (28, new LootData (
			"Kitchen Knife",
			"A standard kitchen knife, now turned into a weapon for dispatching deadly zombies.",
			0,
			3,
			2,
			10f,
			0
		));

		DATABASE.Add (1028, new LootData (
			"Karate Manual",
			"Teaches you basic martial arts techniques. Master the karate chop and the flying kick in less than a week!",
			1,
			1,
			2,
			50f,
			0
		));

		DATABASE.Add (2028, new LootData (
			"Staple Gun",
			"A survivor once used this device to restrain a zombie against a wall, saving his own life.",
			2,
			3,
			5,
			0.05f,
			0
		));

		DATABASE.Add (3028, new LootData (
			"Riot Gear",
			"Full body armor. Wearing this makes you feel invulnerable against zombies. Just as long as they don't pile on top of you.",
			3,
			4,
			5,
			0.5f,
			0
		));

		// In the closing block, the fifth argument takes the values 6 and 7, the largest that
		// position holds anywhere in the table.
		DATABASE.Add (29, new LootData (
			"Binoculars",
			"Helps you scout areas from a good, safe distance. Very handy when checking the area surroundings",
			0,
			3,
			6,
			5f,
			4
		));

		DATABASE.Add (1029, new LootData (
			"Wire Tap",
			"You can set a hidden audio recorder inside a room so you can listen in on conversations without being detected.",
			1,
			3,
			6,
			25f,
			4
		));

		DATABASE.Add (2029, new LootData (
			"Heat Vision Goggles",
			"Lets you see in thermal vision, so you can see warm living creatures if they are hiding among a group of zombies.",
			2,
			4,
			7,
			0.02f,
			4
		));

		DATABASE.Add (3029, new LootData (
			"Terminus Card",
			"Only assassins from the Terminus Guild have this card, granting them special privileges in the Zombie Black Market.",
			3,
			2,
			7,
			0.25f,
			4
		));

		// This call must come after every Add. InitLootRarities reads DATABASE once and copies its
		// IDs into CLASS_LOOT_IDS, LOOT_RARITIES and ALL_LOOT_IDS, so an entry added after this
		// line would be missing from all three.
		InitLootRarities ();
	}

	// Initiates loot IDs sorter
	private void InitLootRarities() {
		// A single pass over every entry appends each ID to its class-and-rarity list and to its
		// class list. Because keys are unique and each entry has one class and one rarity, each ID
		// lands in exactly one list of each structure. Within a list, IDs appear in the order the
		// dictionary enumerates them.
		foreach ( KeyValuePair<int, LootData> current in DATABASE ) {
			int lootID = current.Key;
			LootData lootData = current.Value;

			// Grouping uses the classID and lootRarity fields stored on the LootData, not anything
			// derived from the numeric ID.
			int classID = lootData.classID;
			Dictionary<int, List<int>> rarities = null;

			// This is a get-or-create step. The first entry seen for a class creates its rarity
			// map and stores it in LOOT_RARITIES, and later entries of that class reuse the same
			// instance.
			if ( LOOT_RARITIES.ContainsKey(classID) ) {
				rarities = LOOT_RARITIES [classID];

			} else {
				rarities = new Dictionary<int, List<int>> ();
				LOOT_RARITIES.Add ( classID, rarities );
			}

			int lootRarity = lootData.lootRarity;

			List<int> lootIDs = null;

			// The same get-or-create step runs one level down. A rarity gets its list only when
			// the first entry of that class and rarity appears, so combinations with no entries
			// never get a key.
			if ( rarities.ContainsKey( lootRarity )) {
				lootIDs = rarities [ lootRarity ];

			} else {
				lootIDs = new List<int> ();
				rarities.Add ( lootRarity, lootIDs );
			}

			// lootIDs is the list object held inside the rarity map, so appending here updates
			// LOOT_RARITIES directly, with no write-back needed.
			lootIDs.Add (lootID);

			// Adding to class loot ids
			if ( !CLASS_LOOT_IDS.ContainsKey( classID ) ) {
				// The flat per-class list is created lazily in the same way. A class therefore has
				// a key in CLASS_LOOT_IDS exactly when at least one entry carries that classID.
				CLASS_LOOT_IDS.Add ( classID, new List<int>() );
			}

			CLASS_LOOT_IDS [classID].Add (lootID);
		}
			
		// Building all loot ids list
		for ( int classID = 0; classID < 5; classID++ ) {
			// Flattening walks classes 0 to 4 and, within each class, rarities 0 to 3 in ascending
			// order, so ALL_LOOT_IDS comes out grouped by class, then by rarity. An entry whose
			// class or rarity lies outside those ranges stays in the other two lookups but never
			// reaches this list.
			for ( int lootRarity = 0; lootRarity < 4; lootRarity++ ) {

				// Both indexers throw KeyNotFoundException unless every class from 0 to 4 has at
				// least one entry of every rarity from 0 to 3, since the maps gain keys only for
				// combinations present in DATABASE. Removing the last entry of any such
				// combination therefore makes the constructor throw.
				List<int> lootIDs = LOOT_RARITIES[ classID ] [ lootRarity ];

				// IDs are copied one at a time into ALL_LOOT_IDS in each list's own order. The
				// result is a separate list whose length equals the number of entries whose class
				// and rarity fall inside the loop ranges.
				for ( int i = 0; i < lootIDs.Count; i++ ) {
					ALL_LOOT_IDS.Add ( lootIDs[i] );
				}
			}
		}

	}

	/// <summary>
	/// Returns all the loot ids of the specified class.
	/// </summary>
	public List<int> GetLootIDsOf ( int classID ) {
		// The stored list itself is returned, not a copy, so a caller that adds or removes IDs
		// changes what later calls see. A class with no entries has no key, so the indexer throws
		// KeyNotFoundException rather than returning an empty list.
		return CLASS_LOOT_IDS [ classID ];
	}

	/// <summary>
	/// Returns string that describes the loot type.
	/// </summary>
	public static string GetLootTypeName ( int type ) {
		// The value is compared against four LootData type constants. Any value matching none of
		// them, including an out-of-range number, is named "Gear".
		switch ( type ) {
		case LootData.TYPE_FOOD: return "Food";
		case LootData.TYPE_BOOK: return "Book";
		case LootData.TYPE_TRINKET: return "Trinket";
		case LootData.TYPE_TOOL: return "Tool";
		default: return "Gear";
		}
	}

	/// <summary>
	/// Returns string that describes the loot rarity.
	/// </summary>
	public static string GetLootRarityName ( int rarity ) {
		// Only the three higher rarity constants are matched, and RARITY_SPECIAL is shown as
		// "Super Rare". Every other value, including an unknown one, falls through to "Common".
		switch ( rarity ) {
		case LootData.RARITY_UNCOMMON: return "Uncommon";
		case LootData.RARITY_RARE: return "Rare";
		case LootData.RARITY_SPECIAL: return "Super Rare";
		default: return "Common";
		}
	}

	/// <summary>
	/// Returns an icon that represents the loot type
	/// </summary>
	public static Sprite GetTypeIcon ( int rarity , int type ) {
		// The argument order is rarity first, then type. Type picks the helper here, and rarity
		// picks the sprite inside that helper. An unmatched type uses the gear sprites, consistent
		// with GetLootTypeName naming it "Gear".
		switch ( type ) {
		case LootData.TYPE_FOOD:
			return GetFoodIcon(rarity);
		case LootData.TYPE_BOOK:
			return GetBookIcon(rarity);
		case LootData.TYPE_TRINKET: 
			return GetTrinketIcon(rarity);
		case LootData.TYPE_TOOL:
			return GetToolIcon(rarity);
		default:
			return GetGearIcon(rarity);
		}
	}

	// Returns a food icon depending on the specified rarity
	private static Sprite GetFoodIcon ( int rarity ) {
		// The AssetManager instance is fetched on each call, and one of its sprite fields is
		// returned. An unmatched rarity gets the common sprite, matching the "Common" default in
		// GetLootRarityName.
		AssetManager assets = AssetManager.GetInstance();

		switch ( rarity ) {
		case LootData.RARITY_UNCOMMON: return assets.lootUncommonFoodIcon;
		case LootData.RARITY_RARE: return assets.lootRareFoodIcon;
		case LootData.RARITY_SPECIAL: return assets.lootSpecialFoodIcon;
		default: return assets.lootCommonFoodIcon;
		}
	}

	// Returns a book icon depending on the specified rarity
	private static Sprite GetBookIcon ( int rarity ) {
		// This is the same rarity-to-sprite mapping as the food helper, applied to the book
		// sprites, with common as the fallback.
		AssetManager assets = AssetManager.GetInstance();

		switch ( rarity ) {
		case LootData.RARITY_UNCOMMON: return assets.lootUncommonBookIcon;
		case LootData.RARITY_RARE: return assets.lootRareBookIcon;
		case LootData.RARITY_SPECIAL: return assets.lootSpecialBookIcon;
		default: return assets.lootCommonBookIcon;
		}
	}

	// Returns a gear icon depending on the specified rarity
	private static Sprite GetGearIcon ( int rarity ) {
		// Gear sprites follow the same mapping. GetTypeIcon also reaches this helper for any type
		// value it does not recognise.
		AssetManager assets = AssetManager.GetInstance();

		switch ( rarity ) {
		case LootData.RARITY_UNCOMMON: return assets.lootUncommonGearIcon;
		case LootData.RARITY_RARE: return assets.lootRareGearIcon;
		case LootData.RARITY_SPECIAL: return assets.lootSpecialGearIcon;
		default: return assets.lootCommonGearIcon;
		}
	}

	// Returns a trinket icon depending on the specified rarity
	private static Sprite GetTrinketIcon ( int rarity ) {
		// Trinket sprites follow the same rarity mapping, with the common trinket sprite for any
		// unmatched rarity.
		AssetManager assets = AssetManager.GetInstance();

		switch ( rarity ) {
		case LootData.RARITY_UNCOMMON: return assets.lootUncommonTrinketIcon;
		case LootData.RARITY_RARE: return assets.lootRareTrinketIcon;
		case LootData.RARITY_SPECIAL: return assets.lootSpecialTrinketIcon;
		default: return assets.lootCommonTrinketIcon;
		}
	}

	// Returns a tool icon depending on the specified rarity
	private static Sprite GetToolIcon ( int rarity ) {
		// Tool sprites follow the same rarity mapping, with the common tool sprite as the default.
		AssetManager assets = AssetManager.GetInstance();

		switch ( rarity ) {
		case LootData.RARITY_UNCOMMON: return assets.lootUncommonToolIcon;
		case LootData.RARITY_RARE: return assets.lootRareToolIcon;
		case LootData.RARITY_SPECIAL: return assets.lootSpecialToolIcon;
		default: return assets.lootCommonToolIcon;
		}
	}

	/// <summary>
	/// Returns loot data from the database.
	/// </summary>
	public LootData GetLootData ( int lootID ) {
		// An unknown ID yields null here, unlike GetLootIDsOf and RollForLoot, which throw on
		// missing keys. Callers must check the result before using it.
		if ( !DATABASE.ContainsKey(lootID) ) {
			return null;
		}

		return DATABASE [lootID];
	}

	/// <summary>
	/// Rolls for loot of the specified rarity and class
	/// </summary>
	public int RollForLoot ( int rarity , int classID ) {
		// A classID of -1 means no class was chosen. A class is then drawn from
		// MathLibrary.Randomize(0, 3) before the lookup, and any other value is used as given.
		if ( classID == -1 ) {
			classID = MathLibrary.Randomize ( 0 , 3 );
		}

		// Both indexers throw KeyNotFoundException when the class, or the rarity within that
		// class, has no entries. No fallback to another class or rarity is attempted.
		Dictionary<int, List<int>> rarities = LOOT_RARITIES [ classID ];
		List<int> lootIDs = rarities [ rarity ];

		// A list holding a single ID is answered directly, without drawing a random number.
		if ( lootIDs.Count == 1 ) {
			return lootIDs [0];
		}

		// Otherwise the index comes from MathLibrary.Randomize(0, Count-1). For example, a list of
		// four IDs requests a value between 0 and 3, which are exactly the valid positions of that
		// list.
		return lootIDs [MathLibrary.Randomize ( 0 , lootIDs.Count-1 )];
	}

	/// <summary>
	/// Gets all loot ids from the database.
	/// </summary>
	public List<int> GetAllLootIDs() {
		// The list built in InitLootRarities is returned itself, in class-then-rarity order, so
		// any change a caller makes to it persists in this instance.
		return ALL_LOOT_IDS;
	}
}
