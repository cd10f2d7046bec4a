/*
 * Builds an in-memory catalog of heroes and hero packs, then answers lookups, random picks and
 * sprite choices against it. The constructor fills the hero table first and the pack table second.
 * It then files each hero into packs through AddToPack, which reads the hero's rarity back out of
 * the hero table. InitHeroList runs last and derives a flat, de-duplicated ordering of hero IDs
 * from those pack groupings. A lazily created shared instance is reached through GetInstance or
 * Init, while the static sprite helpers ignore the tables and map an ID or rarity to fields on the
 * AssetManager instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Holds three keyed tables plus one derived list. Nothing here changes them after the constructor
/// returns, except a caller editing a list it got from GetPackHeroes or GetAllHeroIDs, because
/// those methods hand out the stored list objects themselves.
/// </summary>
public class HeroDB {
	/// <summary>
	/// Set only by Init. Because it is a public writable field, other code may replace or clear it.
	/// Once it is null, the next GetInstance call builds a fresh instance with freshly built
	/// tables.
	/// </summary>
	public static HeroDB INSTANCE;
	
	/// <summary>
	/// Hero records keyed by hero ID, filled only in the constructor with IDs 1 through 56.
	/// Dictionary.Add throws ArgumentException on a repeated key, so adding an ID twice stops
	/// construction.
	/// </summary>
	private Dictionary<int,HeroData> DATABASE = new Dictionary<int, HeroData>();
	
	//--
	
	private Dictionary<int,HeroPackData> PACK_DATABASE = new Dictionary<int, HeroPackData>();
	
	/// <summary>
	/// Maps pack ID to rarity, and rarity to a list of hero IDs in the order AddToPack was called.
	/// Inner maps and lists are created only when a hero is first put into them, so a stored list
	/// is never empty. A pack with no hero of some rarity has no key for that rarity at all.
	/// </summary>
	private Dictionary<int,Dictionary<int,List<int>>> PACK_HERO_RARITIES = new Dictionary<int, Dictionary<int, List<int>>>();
	
	//--
	
	public static int[] PASSIVE_HERO_IDS = {1,3,6,7,10,11,15,18,19,20,21,36,37,38,30,40,41,42,47,48,49,54,56};
	
	/// <summary>
	/// Packs that InitHeroList visits, in this order; this order decides which pack places a hero
	/// first within its rarity band. Pack 11 is filled in the constructor but is not listed, so
	/// InitHeroList never reads it. Each hero in pack 11 is also added to at least one listed pack,
	/// so leaving it out drops no hero.
	/// </summary>
	private int[] packIDList = {0,1,2,3,4,5,6,7,8,9,10,100,101};
	
	/// <summary>
	/// Every hero ID found in a listed pack, each stored once and ordered by InitHeroList from
	/// rarity 4 down to 1. GetAllHeroIDs returns this exact list.
	/// </summary>
	private List<int> ALL_HERO_IDS = new List<int>();

	//--
	
	public HeroDB () {
		
		// C
		DATABASE.Add(1, new HeroData(1,"Calysta",1, 3d/100d, 0, 16,1d/100d,0.5d/100d,
			"Video Blogger", "Being a notable celebrity video blogger, Calysta has recorded the events that led to the zombie outbreak, and the fallout of human civilization shortly after. Hopeful that one day mankind will overcome the age of zombies, she is never seen without her camcorder, always recording so the future generations can learn from her ordeals."));
		// Each entry uses the same number as the dictionary key and as the first HeroData
		// argument, and the two are kept equal throughout the table. Numeric arguments come in
		// different forms: 3d/100d evaluates to 0.03, while this entry passes the whole numbers
		// 500 and 500. HeroData receives each value as written.
		DATABASE.Add(2, new HeroData(2,"Horace",1, 3d/100d, 0, 2, 500, 500,
			"Farmer", "Living in a rural farmland, he was not aware of the zombie outbreak until much later when zombies started attacking his farm. Horace managed to escape, and eventually ended up in a safe camp. He is now considered very valuable, as only a few survivors know how to grow their own food."));
		DATABASE.Add(3, new HeroData(3,"Gareth",1, 3.5d/100d, 0, 15, 1d/100d,0.5d/100d,
			"Bouncer", "With his muscular frame, Gareth has no problem dispatching a small group of zombies all on his own. At first, he was reluctant to leave his neighborhood, fearing for his familu's safety. Eventually his wife and son were bit, and later passed away. Vengeful and alone, he roams the zombified cities, clearing out the undead, and rescuing random survivors."));
		DATABASE.Add(4, new HeroData(4,"Billy",1, 2.5d/100d, 0, 3, 250, 250,
			"Hacker", "Billy may look harmless at first glance, but he was actually a small time criminal hacker. He was caught attempting to siphon money of a local bank, but shortly before he was apprehended, the outbreak happened and managed to escape authorities."));
		
		// U
		DATABASE.Add(5, new HeroData(5,"Alyona",2, 4d/100d, 0, 4, 5, 2, 
			"Barista", "Alyona was studying to become a lawyer. Zombies, however, had other plans for her when they invaded her college campus. She evaded getting eaten, using a metal shovel as her weapon of choice. Along with her friends, Alyona travels from one city to another, looking for a safe place to call their new home."));
		DATABASE.Add(6, new HeroData(6,"Prof. Sly",2, 3.5d/100d, 0, 16, 2d/100d, 1d/100d,
			"Biochemist", "Majoring in biochemistry, Prof. Sly continues to spend night after night, researching for a cure to zombification. His efforts have yielded ways to prolong the zombification process, albeit only an extra year or so. Almost at the brink of insanity due to stress and sleep deprivation, the survivors do their best to keep him alive and well, until he can discover a permanent cure."));
		DATABASE.Add(7, new HeroData(7,"Avellino",2, 4.5d/100d, 0, 5, 100000, 100000, 
			"Cat Burglar","An incurable kleptomaniac, Avellino has had trouble with the law ever since fourteen. Despite undertaking therapy at a young age, his thieving urges has led him down the path of burglary. Even after the outbreak, he feels like an outcast of society, and trusts no one. He uses his skills to break inside buildings to keep himself safe and well-fed."));
		DATABASE.Add(8, new HeroData(8,"Sensei Chen",2, 5d/100d, 0, 6, 5d/100d, 1d/100d,
			"Karate Expert","Do you ever wonder how to do a proper karate chop? A kick to the groin no longer working against your undead assailants? Wouldn't it be nice to roundhouse kick a zombie without getting yourself bit? Then wonder no longer! Sensei Chen can teach you all the martial arts expertise you need to survive the zombie apocalypse! Visit Sensei Chen's Dojo today! (p.s. First lesson is free if you have food to spare.)"));

		// R
		DATABASE.Add(9, new HeroData(9,"Dale Ruth",3, 6d/100d, 0, 2, 1500, 1500,
			"Baseball Player","An aspiring professional athlete, Dale was on his way to fulfilling his dream of playing in the American League. But as fate would have it, the zombie outbreak happened, crushing his lifelong dream. Now he crushes zombies with his solid metal bat. Why the baseball bat? Primarily, because it is very effective for bludgeoning, and secondly, so that he'll always remember what the zombies took away from him."));
		DATABASE.Add(10, new HeroData(10,"Bellatrix",3, 7d/100d, 0, 15, 5d/100d, 2d/100d,
			"Lawyer","With a loving and financially successful husband and two beautiful kids, Bellatrix was living the good life. Until the zombies came... She witnessed her husband turn into one of them, who proceeded to feed on her children. As she fled for her life, she found a katana. Most survivors are afraid of her and her blade, as they believe she is insane. Bitter and alone, often times she finds telling herself... they are right."));
		DATABASE.Add(11, new HeroData(11,"Roderick",3, 6.5d/100d, 0, 16, 5d/100d, 2d/100d,
			"Private Eye","Working to solve murder cases, Roderick thought he had seen the worst of what life has to offer. How wrong he was. The night of the outbreak, he heard hellish screams he never dreamed were possible. He swore that night that if he ever survived the apocalypse, he would track down who created these zombies and execute his revenge."));
		DATABASE.Add(12, new HeroData(12,"Lily Wu",3, 5.5d/100d, 0, 3, 750, 750,
			"Researcher","A college professor and medical physics resident in campus, Lily was busy researching on how to prevent and lower the mortality rate of breast cancer. Immersed in her reserach, she didn't find out about the zombies until the day after the outbreak, when she left the confines of her research facilty. Now she is busy searching for her twin sister, hopeful that she's still alive."));

		// L
		DATABASE.Add(13, new HeroData(13,"Selina Kat",4, 9.5d/100d, 0, 8, 25d/100d, 5d/100d,
			"Cat Burglar","What she wants, she buys. And what she couldn't buy, she steals. Even after the outbreak, she still continues her selfish lifestyle. And surprisingly, she is coping very well with the post apocalypse. She's too fast for zombies, and far too cunning, especially with a knife. When encountering other survivors, she has no problem charming her way to their food and supplies."));
		DATABASE.Add(14, new HeroData(14,"Dr. Brainz",4, 9d/100d, 0, 6, 10d/100d, 2d/100d,
			"Scientist","Albeit a talented robotics engineer, Dr. Brainz' inventions tend to be often misunderstood. Inventions like his Kill-Drones (for hunting rats with rubber bullets), Garden Flamethrowers (for scaring raccoons and squirrels), and his infamous \"Stalker-bot\" (was originally programmed to be a very persistent salesman). But now that zombies roam the earth, many survivors have begun to appreciate his inventions."));
		DATABASE.Add(15, new HeroData(15,"Lady Deana",4, 11.5d/100d, 0, 15, 10d/100d, 4d/100d,
			"Senator","One of the youngest senators at age 32, Deana wants to build a safe haven for survivors, and attempt to reclaim their lost civilization. She is always cheerful, often makes inspirational speeches to her people, so that they will continue to cling on hope for a zombie-free future. But despite her ever-present wide grin, she begins to doubt herself, and whether humanity can ever be rid of the zombie population."));
		DATABASE.Add(16, new HeroData(16,"Sgt. Pain",4, 10d/100d, 0, 7, 20d/100d, 5d/100d,
			"Drill Sergeant","If life gets you down, you need to stand up and MAN UP! A REAL man don't cry. Even if zombies ate his family. Even if zombies ate his friends. A REAL man don't cry. There's plenty of time to cry when you're DEAD. That's MY motto, and you'd better REMEMBER that kid if you actually plan on surviving!"));
		// Mixes the int 12 with the float literal 4f; both compile against the constructor's
		// parameter types, so the float is converted there as C# allows.
		DATABASE.Add(17, new HeroData(17,"Idina",4, 12d/100d, 0, 9, 12, 4f,
			"Ice Queen","In a faraway land, the Ice Queen protects her people, surrounding her entire kingdom in a magical barrier of ice and snow. Her people believe it is the only place safe left in the world, untouched by the horrors of the zombie outbreak. A true winter paradise, albeit a bit chilly all the year long."));
		DATABASE.Add(18, new HeroData(18,"Hannah",3, 7.5d/100d, 0, 15, 7d/100d,2d/100d,
			"Princess","A princess from a magical kingdom. She can control the element of frost. With a snap of her finger, she can freeze zombies all the way to the bone. Together with her sister Queen Idina, she protects her kingdom, and hopes one day she will find true love and live happily ever after, despite the zombie apocalypse."));
		DATABASE.Add(19, new HeroData(19,"Norris",1, 2.5d/100d, 0, 16,1d/100d,0.5d/100d,
			"Pro Gamer","Right before the zombie outbreak, e-sports have started becoming popular. Fresh out of high school, Norris' video channel was starting to go viral after uploading video playthroughs of the popular indie zombie games. Now he uses his zombie-skull-smashing skills in real life as he fights for survival."));
		DATABASE.Add(20, new HeroData(20,"Reznor",1, 3d/100d, 0,5,75000,75000,
			"Emo Kid","Reznor hated his school, his classmates, and pretty much his entire life in general. He often told his parents he wanted to die, cutting himself with razors just to for attention. It wasn't until he saw his zombified parents that he realized how wrong he was. Cowering in fear, he cries himself to sleep every night, and wishes that life would go back to the way it was."));
		DATABASE.Add(21, new HeroData(21,"Romeo",1, 3.5d/100d, 0, 15,1d/100d,0.5d/100d,
			"Mail Carrier","Being a postman has its benefits if you're living in the age of zombies. Romeo was physically fit, having no problems outrunning zombies, and he knew his delivery routes like the back of his hand. The other survivors wouldn't know where to find food and shelter if it weren't for Romeo, making him the de facto leader of the scavenging team."));
		DATABASE.Add(22, new HeroData(22,"Carmela",1, 3d/100d,0,4,4,1,
			"Bar Singer","Despite her good looks and beautiful voice, Carmela never made it big. The best gig she ever got was being a full-time singer at a local diner. But despite all that, people find her voice irresistably charming. In fact, some survivors find her singing to be the only thing worth living for, as it keeps their mind off zombies. In turn, Carmela found what she wanted all along - her adoring fans."));

		// U
		DATABASE.Add(23, new HeroData(23,"Big Julio",2, 4d/100d, 0, 2, 1000, 1000,
			"Game Hunter","After inheriting a vast fortune, Julio spends all his time seeking thrills - hunting lions, elephants and other big game. After the zombies started showing up, Julio didn't really mind. In fact, he welcomed them, perceiving the undead as just another sport to be hunted, and mounted on his wall."));
		DATABASE.Add(24, new HeroData(24,"Svetlana",2, 4.5d/100d, 0, 8, 5d/100d,1d/100d,
			"Info Broker","Information can be expensive, depending on what you want to know, and Svetlana knows a lot of things. Many things that the government wants to cover up. Like, for example, who's responsible for the zombie apocalypse. Or more importantly, is there a cure for zombification? But be wary, her services come with a price, and it may literally cost you an arm or a leg."));
		DATABASE.Add(25, new HeroData(25,"Rev. Francis",2, 4.5d/100d,0,3,500,500,
			"Pastor","Even during the zombie apocalypse, the reverend's faith continues to uphold. He tries his best to keep his church members safe. But even his unwavering faith is not enough to keep them all safe. He learned how to smash a zombie's skull with a quick blow to the temple. Holding a blood-smeared Bible and a large hammer, he patrols the city streets every day, looking for survivors."));
		DATABASE.Add(26, new HeroData(26,"Jojo Mojo",2, 5d/100d,0,7,5d/100d,1d/100d,
			"Covert Cop","Jojo isn't his real name, but a fake identity he used to infiltrate a notorious drug syndicate. After gathering enough evidence, he was about to expose their gang leader just before the zombies took over the city. Now he is forced to continue living on under his fake gangster persona, as being part of his gang is the only thing keeping him safe from the undead."));
		
		// R
		DATABASE.Add(27, new HeroData(27,"Sierra",3, 6d/100d, 0, 11, 5d/100d,1d/100d,
			"Army Sniper","Having been in the army, Sierra had no problems dispatching zombies from a distance. Her sniping skills are unmatched, making her an invaluable asset to her fellow survivors. But although she has earned their respect and admiration, Sierra likes to keep her distance. She has seen the horrors of war, and she'd rather spend all day shooting zombies than resting, as she sees dead comrades in her dreams."));
		DATABASE.Add(28, new HeroData(28,"Ferguson",3, 6.5d/100d, 0, 4, 7, 3,
			"Fisherman","Much to his surprise, Ferguson found living near the sea is far easier than living in the city. There are no buildings where zombies can hide from. There's an endless supply of fish if he's ever hungry. And worse come to worse, he can flee on a boat if he feels a zombie herd is approaching on land. It turns out that the only problem he really had was with other survivors trying to steal his belongings. Makes him wonder which one was actually worse, the living or the dead?"));
		DATABASE.Add(29, new HeroData(29,"Cherry Wu",3, 5.5d/100d, 0, 8, 10d/100d, 2d/100d,
			"Researcher","After spending weeks searching for her twin sister, Cherry's group of survivors decided to move to a different city in hopes of finding a safer refuge. Bitter and depressed, Cherry started analyzing venom samples from different zombie spiders she had collected along the way, hoping to create a zombie poison as a way to seek vengeance against the undead for her assumed dead sister."));
		DATABASE.Add(30, new HeroData(30,"Dio Brazzo",3, 7d/100d,0,7,10d/100d,2d/100d,
			"Gang Leader","Dio aspired to be the head honcho of his own criminal gang. To him, life is only meaningful to those who have power. And what can be more powerful than being above the law? Even after the outbreak, Dio continues to recruit survivors for his gang. So be extremely careful if you ever encounter Dio. It's either you join his group, or you join the ranks of the undead..."));
		
		// L
		DATABASE.Add(31, new HeroData(31,"Myra Tona",4, 9.5d/100d, 0, 14, 1d/100d, 0.1d/100d,
			"Double Agent", "Myra isn't a person that can be trusted, but no one can deny the value of her information network. Even after the collapse of human society, her mysterious network still persists, feeding her valuable information about each and every human settlement left on the entire planet. To secure her on your side essentially guarantees your victory. But a word of caution, she is very familiar with the term \"double-cross.\""));
		DATABASE.Add(32, new HeroData(32,"Lt. Howser",4, 10d/100d, 0, 12, 2d/100d,0.5d/100d,
			"War Chemist", "During his time in the army, Lt. Howser perfected a gas bomb so potent that it could have ended wars instantly. However, the gas would have also rendered the land infertile and uninhabitable for decades, and thus was banned from warfare by his own government. But now with the collapse of human society, Howser sees a new opportunity to put his greatest invention into action."));
		DATABASE.Add(33, new HeroData(33,"El Diablo",4, 12d/100d,0, 13, 1d/100d, 0.1d/100d,
			"Pro Wrestler", "An entertainer at his very core, even the zombie apocalypse would not stop El Diablo from entertaining his fans. Soon after establishing a safe settlement, El Diablo formed an underground ring where spectators can watch him wrestle, arm and limb, with the undead to all his heart's content."));
		DATABASE.Add(34, new HeroData(34,"Lulu Belle",4, 9d/100d,0, 11, 20d/100d, 2d/100d,
			"Survivalist", "Lulu Belle was once a television personality, having her own wildlife documentary on how to survive in the wild. But now that the zombies have taken over the world, her fans have become fierce warriors under her leadership. Her dream is to form an army big enough so that one day humanity may reclaim the planet from the grasp of the undead."));
		DATABASE.Add(35, new HeroData(35,"Agent Venus",4, 12d/100d, 0,17,25d/100d,3d/100d,
			"Pop Star","A very popular diva, with a dark secret. At broad daylight, Venus Deeran is a well-loved celebrity. But at night, she prowls dark alleys in search of crimes to thwart. Her hobby eventually became a passion. She already had began designing her own superhero costume when the zombie virus broke out. It took her months to complete, but she is now ready to save the world as \"Agent Venus!\""));
		
		// SR
		DATABASE.Add(36, new HeroData(36,"Guy Apollo",3, 7.5d/100d, 0, 16, 7d/100d,2d/100d,
			"Superhero", "Niles Junifel was going to be the first real-life superhero mascot. While fighting crime, he would promote his sponsor company's cosmetic products. He was given the codename \"Guy Cupid\" with exploding heart-shaped arrows and a functional costume. But after the outbreak, he no longer had any commercial ties, and altered his costume to become \"Guy Apollo,\" as he deemed the previous costume was too \"lovey-dovey.\""));
		
		// SSR
		DATABASE.Add(37, new HeroData(37,"Number 18",4, 9.5d/100d, 0,16, 12d/100d,5d/100d,
			"Super Android", "The pinnacle of artificial intelligence, Number 18 was designed for anti-zombie warfare. His creators had installed a MORALITY-001 Chip to prevent him from murdering humans indiscriminately, but they succumbed to zombification before his programming was complete. A few survivors rescued Number 18 eventually, and is now teaching him about compassion, in order to become the savior of mankind."));
		
		// SR
		DATABASE.Add(38, new HeroData(38, "Number 17",3, 6d/100d, 0, 15, 8d/100d, 2d/100d,
			"Android", "As a last ditch effort to save mankind from zombies, the last remaining scientists had developed an android that would seek and destroy zombies. Sadly, Number 17 has no concept of morality, and has logically concluded that in order to destroy all zombies, he had to eliminate the root cause of the problem. Dead humans become zombies, therefore he must destroy all humans."));
		
		// SSR
		DATABASE.Add(39, new HeroData(39,"White Rabbit",4, 10d/100d, 0, 18, 20d/100d,5d/100d,
			"Mall Mascot", "A small man inside an equally small mascot. He was employed in a mall as a friendly mascot during the holidays, but since has gone deranged due to the horrors of the zombie apocalypse. Now he believes he really is the White Rabbit from the book Alice in Wonderland - always running late, while bonking zombies in the head with his broken yet quite sturdy antique watch."));
		
		// SR
		DATABASE.Add(40, new HeroData(40,"Odessa",3, 6d/100d, 0, 15, 7d/100d,2d/100d,
			"Casino Dealer", "Odessa always had very dextrous fingers, which she used quite skillfully when dealing cards in the casino. Nowadays she uses it to pickpocket other survivors of their belongings, assuming she can find anyone still alive. Playing the damsel in distress, she keeps her bunny girl outfit most of the time to attract other survivors to her aid."));

		// SSR
		DATABASE.Add(41, new HeroData(41,"Sister Scar",4, 10d/100d, 0, 19, 10d/100d, 4d/100d,
			"Catholic Nun",
			"Before the zombie outbreak, Sister Jenna would always hold holiday events for the orphans in her orphanage. Her favorite was Easter Sunday, as she loved watching the children gleefully hunt for candies and easter eggs. But now that the orphanage has been overrun, all that's left to remind her of those days is the scar across her face."));
		
		// SR
		DATABASE.Add(42, new HeroData(42,"Derrick",3, 6d/100d, 0, 16, 7d/100d,2d/100d,
			"Custodian", "Derrick used to help Sister Scar run her orphanage. But after the zombie outbreak, he has dedicated his life to looking after her as if she were family. After all, Derrick was also an orphan, and he didn't really have any blood relatives. So as far as he is concerned, she really is the only family he's got."));
	
		// U
		DATABASE.Add(43, new HeroData(43,"Chito",2, 4.5d/100d, 0, 4, 5, 2,
			"Ex-convict", "Chito likes to cause problems wherever he goes. Together with two other members, the trio formed the Lonely Skulls Gang. After several thefts and robberies, he was caught and sent to prison. But after the zombie outbreak, he managed to break out of prison. He got back together with the other members and managed to reform the old gang."));

		// U
		DATABASE.Add(44, new HeroData(44,"Shadow",2, 5d/100d,0,8,5d/100d,1d/100d,
			"Ninja", "All of Jade Empress' low-ranking ninja lackeys are named \"Shadow,\" as they are not worthy of being given an actual name. They all have the same attire, bald and eerily silent. Fiercely loyal to their master, they make fine bodyguards for the Jade Empress."));
		
		// U
		DATABASE.Add(45, new HeroData(45,"Old Mac",2, 5d/100d,0,3,500,500,
			"Old Man", "Pretending to be a senile old man, Old Mac seems to know more about the zombies than the other survivors. It seems that the old man is partly responsible for the zombie outbreak, but has vowed a code of silence. Whether it's because of guilt, shame, or fearing for his life, the world may never know."));

		// U
		DATABASE.Add(46, new HeroData(46,"Rudeford",2, 6d/100d,0,7,5d/100d,1d/100d,
			"Ex-convict", "Part of the Lonely Skulls Gang. Rudeford is in love with Tattoo, but she believes she is too ugly to be loved, and Rudeford only sticks with her because he has no better options. Despite being unrequited, Rudeford continues to be loyal to Tattoo, even after going to, and breaking out of, prison."));

		// R
		DATABASE.Add(47, new HeroData(47,"Blossom",3, 7d/100d, 0, 19, 2d/100d,1d/100d,
			"Waitress", "A waitress at a local Korean BBQ restaurant. She pretends that the zombie outbreak did not happen, and continues to serve her \"customers.\" However, she is more than capable of handling her unruly and often undead patrons. A kung fu and karate master, she is seriously deadly in her own right, and is how she is able to survive despite her odd situation."));

		// R
		DATABASE.Add(48, new HeroData(48,"Sasori",3, 7.5d/100d, 0, 16, 5d/100d,1d/100d,
			"Kunoichi", "A ninja who got the nickname \"Sasori\" meaning \"scorpion.\" Her knives and sword are all coated with deadly poison. One prick on your skin can fill your entire body with a burning sensation. It is so painful that your body can go into shock, paralyzed by sheer pain. A second prick have been known to be lethal."));

		// R
		DATABASE.Add(49,new HeroData(49,"Krauss",3, 6d/100d,0,15,5d/100d,1d/100d,
			"Entrepreneur", "A CEO of a big pharmaceutical company. Krauss was researching on a new kind of drug. A drug capable of being used for mind-control. Upon ingestion, the victim would be subject to a zombie-like state, obeying every comand and every whim. The drug however, had a severe side-effect, causing the body to rapidly deteriorate, and eventually die. Krauss speculates that the prototype drug must have been stolen somehow, and is related to the zombie outbreak."));
		
		// R
		DATABASE.Add(50,new HeroData(50,"Tattoo",3, 8d/100d,0,18,5d/100d,1d/100d,
			"Ex-convict", "Leader of the Lonely Skulls Gang. Growing up, she was often called ugly. So she started getting intricate tattoos all over her body. Many find the markings interesting to look at. But for those who are foolish enough to say otherwise, well... let's just say, they tend to not live for very much longer."));

		// L
		DATABASE.Add(51,new HeroData(51,"Ronin",4, 15d/100d, 0, 4, 10f,4f,
			"Shinobi", "Ronin is a mercenary spy specializing in assassination, hacking and stealing information. One day, during a failed assassination attempt, his body was burned beyond reconstruction. Helpless and paralyzed, a man named Senketsu appeared and offered him a cybersuit that allowed him to move once again, in exchange for his lifelong servitude. Evidently, Ronin accepted the offer."));

		//L
		DATABASE.Add(52,new HeroData(52,"Senketsu",4, 12d/100d, 0, 18, 10d/100d,2.5d/100d,
			"Clan Leader", "Jade Empress' personal bodyguard and leader of her elite ninja warriors, Senketsu has mastered the art of ninjutsu. Through the mixture of technology and hallucinogens, Senketsu is able to trap his victims in deadly illusions. Fear, aralysis, hysteria, and poison are all part of his arsenal. His methods are so potent, even zombies are repelled by his so-called mystic arts."));

		// L
		DATABASE.Add(53, new HeroData(53,"Nobunaga",4, 13d/100d, 0, 20, 5d/100d, 2d/100d,
			"Yakuza Boss", "A Japanese crime boss with a heavy interest in samurai gear. He beheads his victims with his katana, and does not hesitate to punish his underlings by chopping their fingers. Even after the outbreak, his criminal organization survives, dealing with human - as well as zombie - trafficking. He despises his archnemesis the Jade Empress."));
		
		// L
		DATABASE.Add(54, new HeroData(54,"Jade Empress",4, 14d/100d, 0, 19, 5d/100d, 2d/100d,
			"Drug Lord", "The Jade Empress is a criminal drug lord whose influence spreads all across Asia. She was experimenting on a new kind of mind-controlling drug that will render her victims in a zombie-like state, following her every whim, before the outbreak began. Now she wonders if her drug really did turn people into zombies. Nonetheless, her clan remains strong even after the zombie outbreak."));
		
		// L
		DATABASE.Add(55, new HeroData(55,"Carny Cal",4, 14d/100d, 0, 21, 2, 1,
			"Carnival Clown", "Ridiculed and detested for being a \"stupid, silly\" carnival clown, Calvin has resorted to a notorious life of robbery and grand theft, dubbing himself the \"Clown King of Crime.\" Using a deadly mixture of laughing gas and cyanide, he renders his victim laughing incessantly to death. Even zombies aren't immune to this gas, so you have better watch out if you ever see a laughing zombie."));

		// R
		DATABASE.Add(56, new HeroData(56,"Popcorn Pip",3, 6d/100d, 0, 15, 8d/100d,2d/100d,
			"Popcorn Vendor", "Carny Cal's insidious sidekick. Before the outbreak, he used to set up his stall near places before a heist in order to gather information, pretending to be an innocent and friendly snack vendor. After the outbreak, his popcorn is now laced with all sorts of drugs to render his victims unconscious before an impending theft."));
		
		// Pack records go into PACK_DATABASE for GetPackData. Insertion order here has no effect,
		// since lookups are by key, so adding 9 and 10 before 5 changes nothing. The ratio strings
		// are passed to HeroPackData exactly as written, and this class never parses them.
		PACK_DATABASE.Add(0,new HeroPackData(0,"New Beginnings Pack",0,"1:20","1:6"));
		PACK_DATABASE.Add(1,new HeroPackData(1,"Unlikely Allies Pack",1,"1:14","1:4"));
		PACK_DATABASE.Add(2,new HeroPackData(2,"Zombie Warlords Pack",2,"1:14","1:4"));
		PACK_DATABASE.Add(3,new HeroPackData(3,"Dead Settlers Pack",1,"1:14","1:4"));
		PACK_DATABASE.Add(4,new HeroPackData(4,"Los Peligrosos Pack",2,"1:14","1:4"));
		
		PACK_DATABASE.Add(9,new HeroPackData(9,"Lonely Skulls Pack",1,"1:14","1:4"));
		PACK_DATABASE.Add(10,new HeroPackData(10,"Ninja Masters Pack",2,"1:14","1:4"));
		
		PACK_DATABASE.Add(5,new HeroPackData(5,"Heartbreakers Pack",2,"1:10","1:4"));
		PACK_DATABASE.Add(6,new HeroPackData(6,"Anti-Z Androids Pack",2,"1:10","1:4"));
		PACK_DATABASE.Add(7,new HeroPackData(7,"White Rabbit Pack",2,"1:10","1:4"));
		PACK_DATABASE.Add(8,new HeroPackData(8,"Easter Sister Pack",2,"1:10","1:4"));
		PACK_DATABASE.Add(11,new HeroPackData(11,"Carny Criminals Pack",2,"1:10","1:4"));
		
		// IDs 100 and 101 sit well apart from 0 to 11. packIDList names both explicitly, so
		// nothing here needs contiguous pack IDs.
		PACK_DATABASE.Add(100,new HeroPackData(100,"Rare Secret Pack",2,"1:14","1:4"));
		PACK_DATABASE.Add(101,new HeroPackData(101,"Legendary Secret Pack",2,"1:14","1:4"));
		
		//--
		
		// 1
		AddToPack(0, 1);
		// AddToPack reads each hero's rarity through GetHeroData, so every AddToPack call must run
		// after DATABASE is filled above. An ID missing from DATABASE would be filed under hero
		// 1's rarity, while the missing ID itself is what gets stored.
		AddToPack(0, 2);
		AddToPack(0, 3);
		AddToPack(0, 4);
		AddToPack(0, 5);
		AddToPack(0, 6);
		AddToPack(0, 7);
		AddToPack(0, 8);
		
		// 2
		AddToPack(1, 1);
		// Pack 1 repeats heroes 1 through 8 from pack 0. A hero may belong to several packs, and
		// each pack keeps its own separate lists, so sharing a hero does not link the packs.
		AddToPack(1, 2);
		AddToPack(1, 3);
		AddToPack(1, 4);
		AddToPack(1, 5);
		AddToPack(1, 6);
		AddToPack(1, 7);
		AddToPack(1, 8);
		AddToPack(1, 9);
		AddToPack(1, 10);
		AddToPack(1, 11);
		AddToPack(1, 12);
		
		// 3
		AddToPack(2, 5);
		AddToPack(2, 6);
		AddToPack(2, 7);
		AddToPack(2, 8);
		AddToPack(2, 9);
		AddToPack(2, 10);
		AddToPack(2, 11);
		AddToPack(2, 12);
		AddToPack(2, 13);
		AddToPack(2, 14);
		AddToPack(2, 15);
		AddToPack(2, 16);
		
		// 4
		AddToPack(3, 19);
		AddToPack(3, 20);
		AddToPack(3, 21);
		AddToPack(3, 22);
		AddToPack(3, 23);
		AddToPack(3, 24);
		AddToPack(3, 25);
		AddToPack(3, 26);
		AddToPack(3, 27);
		AddToPack(3, 28);
		AddToPack(3, 29);
		AddToPack(3, 30);
	
		// 5
		AddToPack(4, 23);
		// Pack 4 overlaps pack 3 on heroes 23 through 30. InitHeroList still records each of them
		// only once, at the first pack in packIDList order that contains it.
		AddToPack(4, 24);
		AddToPack(4, 25);
		AddToPack(4, 26);
		AddToPack(4, 27);
		AddToPack(4, 28);
		AddToPack(4, 29);
		AddToPack(4, 30);
		AddToPack(4, 31);
		AddToPack(4, 32);
		AddToPack(4, 33);
		AddToPack(4, 34);
		
		// 6
		AddToPack(5, 7); AddToPack(5, 5);
		// Calls written on one line are still separate appends. Their order fixes the order inside
		// each rarity list, and that is the order RollForHero indexes and InitHeroList scans.
		AddToPack(5, 24); AddToPack(5, 26);
		AddToPack(5, 36);
		AddToPack(5, 28); AddToPack(5, 10);
		AddToPack(5, 30); AddToPack(5, 35);
		AddToPack(5, 31); AddToPack(5, 13); AddToPack(5, 15);
		
		// 7
		AddToPack(6, 25); AddToPack(6, 23);
		AddToPack(6, 8);  AddToPack(6, 6);
		AddToPack(6, 38);
		AddToPack(6, 29); AddToPack(6, 12);
		AddToPack(6, 9);  AddToPack(6, 37);
		AddToPack(6, 33); AddToPack(6, 14); AddToPack(6, 16);
		
		// 8
		AddToPack(7, 7); AddToPack(7, 5);
		AddToPack(7, 24); AddToPack(7, 26);
		AddToPack(7, 40);
		AddToPack(7, 28); AddToPack(7, 10);
		AddToPack(7, 30); AddToPack(7, 39);
		AddToPack(7, 31); AddToPack(7, 13); AddToPack(7, 15);
		
		// 9
		AddToPack(8, 25); AddToPack(8, 23);
		AddToPack(8, 8); AddToPack(8, 6);
		AddToPack(8, 42);
		AddToPack(8, 29); AddToPack(8, 12);
		AddToPack(8, 9); AddToPack(8, 41);
		AddToPack(8, 33); AddToPack(8, 14); AddToPack(8, 16);
		
		// 10
		AddToPack(9, 1); AddToPack(9, 2);
		AddToPack(9, 19); AddToPack(9, 20);
		AddToPack(9, 43); AddToPack(9, 44);
		AddToPack(9, 45); AddToPack(9, 46);
		AddToPack(9, 47); AddToPack(9, 48);
		AddToPack(9, 49); AddToPack(9, 50);
		
		// 11
		AddToPack(10, 43); AddToPack(10, 44);
		// Packs 9 and 10 share heroes 43 through 50, so RollForHero can return the same hero from
		// either pack for the same rarity.
		AddToPack(10, 45); AddToPack(10, 46);
		AddToPack(10, 47); AddToPack(10, 48);
		AddToPack(10, 49); AddToPack(10, 50);
		AddToPack(10, 52); AddToPack(10, 53);
		AddToPack(10, 54);
		// Added after 52, 53 and 54, so within its rarity list hero 51 comes after any of those
		// three that share its rarity.
		AddToPack(10, 51);
		
		// 12
		AddToPack(11, 25);AddToPack(11, 23);
		AddToPack(11, 8);AddToPack(11, 6);
		AddToPack(11, 56);
		AddToPack(11, 18);AddToPack(11, 12);
		AddToPack(11, 9);AddToPack(11, 55);
		AddToPack(11, 17);AddToPack(11, 14);AddToPack(11, 52);
		
		// R SECRET
		AddToPack(100, 18);
		// Each hero in pack 100 is also added to one themed pack: 18 and 56 to pack 11, 36 to 5,
		// 38 to 6, 40 to 7 and 42 to 8.
		AddToPack(100, 36);
		AddToPack(100, 38);
		AddToPack(100, 40);
		AddToPack(100, 42);
		AddToPack(100, 56);
		
		// SR  SECRET
		AddToPack(101, 17);
		// Each hero in pack 101 is also added to one themed pack: 17 and 55 to pack 11, 35 to 5,
		// 37 to 6, 39 to 7 and 41 to 8.
		AddToPack(101, 35);
		AddToPack(101, 37);
		AddToPack(101, 39);
		AddToPack(101, 41);
		AddToPack(101, 55);
		
		// Must run after every AddToPack call. InitHeroList indexes PACK_HERO_RARITIES for each
		// listed pack ID, which throws KeyNotFoundException for a pack not yet filled, and any
		// hero added later would be missing from ALL_HERO_IDS.
		InitHeroList();
	}
	
	/// <summary>
	/// Appends heroID to the list for its rarity inside the pack's map, creating the pack map or
	/// the rarity list the first time either is needed. There is no duplicate check, so a repeated
	/// pair stores the ID twice and doubles its weight in RollForHero. Example: after AddToPack(0,
	/// 5) and AddToPack(0, 7), if both heroes share rarity r, PACK_HERO_RARITIES[0][r] reads 5, 7.
	/// </summary>
	private void AddToPack( int packID, int heroID){
		// GetHeroData returns hero 1's record for an unknown ID, so an unknown heroID is grouped
		// under hero 1's rarity instead of being rejected.
		HeroData heroD = GetHeroData(heroID);
		
		// The new map is registered in PACK_HERO_RARITIES before it is used, so later calls for
		// the same pack find and extend it rather than replacing it.
		Dictionary<int,List<int>> rarityMap = null;
		if(PACK_HERO_RARITIES.ContainsKey(packID)){
			rarityMap = PACK_HERO_RARITIES[packID];
		}
		else {
			rarityMap = new Dictionary<int, List<int>>();
			PACK_HERO_RARITIES.Add(packID,rarityMap);
		}
		
		// Rarity comes from the hero record, not from the pack, so a hero falls under the same
		// rarity key in every pack it joins.
		int rarity = heroD.rarity;
		List<int> heroList = null;
		if(rarityMap.ContainsKey(rarity)){
			heroList = rarityMap[rarity];
		}
		else {
			heroList = new List<int>();
			rarityMap.Add(rarity,heroList);
		}
		
		// Stores heroID exactly as passed, even when heroD came from the hero 1 fallback.
		heroList.Add(heroID);
	}
	
	/// <summary>
	/// Builds ALL_HERO_IDS by walking rarities from 4 down to 1, and for each rarity every pack in
	/// packIDList order, appending any ID not yet present. A hero lands at its first sighting:
	/// higher rarity values come first, and within a rarity the earliest listed pack, then the
	/// earliest AddToPack call, decides. Example: if heroes 13 and 35 share a rarity, 13 sits in
	/// pack 2 and 35 first appears in pack 5, then 13 comes before 35.
	/// </summary>
	private void InitHeroList(){
		
		// The bounds 4 and 1 are written here and not taken from HeroData's constants. A hero
		// whose rarity value falls outside 1 to 4 is never visited and does not appear in
		// ALL_HERO_IDS.
		for ( int i = 4; i > 0; i --){
			
			for( int j = 0; j < packIDList.Length; j ++){
				int packID = packIDList[j];
				
				// This indexer throws KeyNotFoundException for a pack ID never passed to
				// AddToPack. Every ID in packIDList has AddToPack calls in the constructor, so the
				// lookup finds each one.
				Dictionary<int,List<int>> rarityMap = PACK_HERO_RARITIES[packID];
				// A pack holding no hero of rarity i has no key for it, and skipping here avoids a
				// KeyNotFoundException on the next line.
				if(!rarityMap.ContainsKey(i)) continue;
				List<int> listI = rarityMap[i];
				
				for( int k = 0; k < listI.Count; k ++){
					// Many heroes sit in several packs, and this check keeps each ID once.
					// List.Contains scans linearly, so the build grows with the square of the hero
					// count.
					if(!ALL_HERO_IDS.Contains(listI[k])){
						ALL_HERO_IDS.Add(listI[k]);
					}
				}
			}
		}
	}
	
	
	//--
	
	public static HeroDB GetInstance () {
		
		// Creates the instance through Init on first use. Later calls return the same object until
		// INSTANCE is set back to null.
		if(INSTANCE == null) {
			Init();
		}
		
		return INSTANCE;
	}
	
	/// <summary>
	/// Builds the instance only when none exists. Calling Init again, or after GetInstance, keeps
	/// the existing tables and does not rebuild them.
	/// </summary>
	public static void Init() {
		if(INSTANCE == null) {
			INSTANCE = new HeroDB();
		}
	}
	
	/// <summary>
	/// Maps a rarity constant to a display label. RARITY_COMMON has no case of its own and reaches
	/// the default, which also labels any unrecognised value, such as -1, as Common.
	/// </summary>
	public static string GetRarityName(int rarity) {
		
		switch(rarity) {
			
		case HeroData.RARITY_UNCOMMON: return "Uncommon";
		case HeroData.RARITY_RARE: return "Rare";
		case HeroData.RARITY_LEGENDARY: return "Legendary";
		case HeroData.RARITY_RESOURCE: return "Resource";
		default: return "Common";
		}
	}
	
	//--
	
	public HeroData GetHeroData (int heroID) {
		
		// Unknown IDs, including 0 and negative values, return hero 1's record instead of
		// throwing, so callers cannot tell a miss from a real request for hero 1. AddToPack relies
		// on this lookup to find each hero's rarity.
		if(!DATABASE.ContainsKey(heroID)) {
			// Hero 1 must always stay in DATABASE, because this fallback indexes key 1 directly
			// and would itself throw without it.
			return DATABASE[1];
		}
		
		return DATABASE[heroID];
	}

	/// <summary>
	/// Returns the stored list, not a copy, so changing it changes what RollForHero later draws
	/// from. Throws KeyNotFoundException when the pack, or the rarity within it, has no entry.
	/// </summary>
	public List<int> GetPackHeroes(int packID, int rarity) {
		return PACK_HERO_RARITIES[packID][rarity];
	}
	
	public int RollForHero(int packID, int rarity) {
		// Throws KeyNotFoundException when packID is unknown or the pack holds no hero of the
		// requested rarity. Callers must pass a pack and rarity pair that the constructor actually
		// filled.
		Dictionary<int,List<int>> map = PACK_HERO_RARITIES[packID];
		
		List<int> heroIDList = map[rarity];
		
		// A list holding one hero returns it without consulting the random source.
		if(heroIDList.Count == 1) {
			return heroIDList[0];
		}
		
		// Passes 0 and Count - 1 to MathLibrary.Randomize and uses the result as the index, so the
		// index is valid only if Randomize stays within those bounds; with six heroes the bounds
		// are 0 and 5. Each entry counts once, so an ID added twice to the list is twice as likely
		// to be drawn.
		return heroIDList[MathLibrary.Randomize(0,heroIDList.Count -1)];
	}
	
	/// <summary>
	/// Returns the stored list, not a copy, so an edit by one caller changes what every later
	/// caller sees.
	/// </summary>
	public List<int> GetAllHeroIDs() {
		return ALL_HERO_IDS;
	}
	
	//--
	
	public static Sprite GetHeroPortrait (int heroID) {
		
		// Maps hero IDs 1 through 56 to AssetManager sprite fields with the same number. Any other
		// ID falls through to hero1's sprite, in line with GetHeroData's fallback to hero 1. A new
		// hero needs both a case here and a field on AssetManager, or it shows hero 1's portrait.
		AssetManager man = AssetManager.GetInstance();
		
		switch(heroID) {
			
		case 1: return man.hero1;
		case 2: return man.hero2;
		case 3: return man.hero3;
		case 4: return man.hero4;
		case 5: return man.hero5;
		case 6: return man.hero6;
		case 7: return man.hero7;
		case 8: return man.hero8;
		case 9: return man.hero9;
		case 10: return man.hero10;
			
		case 11: return man.hero11;
		case 12: return man.hero12;
		case 13: return man.hero13;
		case 14: return man.hero14;
		case 15: return man.hero15;
		case 16: return man.hero16;
		case 17: return man.hero17;
		case 18: return man.hero18;
		case 19: return man.hero19;
		case 20: return man.hero20;
			
		case 21: return man.hero21;
		case 22: return man.hero22;
		case 23: return man.hero23;
		case 24: return man.hero24;
		case 25: return man.hero25;
		case 26: return man.hero26;
		case 27: return man.hero27;
		case 28: return man.hero28;
		case 29: return man.hero29;
		case 30: return man.hero30;
			
		case 31: return man.hero31;
		case 32: return man.hero32;
		case 33: return man.hero33;
		case 34: return man.hero34;
		case 35: return man.hero35;
		case 36: return man.hero36;
		case 37: return man.hero37;
		case 38: return man.hero38;
		case 39: return man.hero39;
		case 40: return man.hero40;
			
		case 41: return man.hero41;
		case 42: return man.hero42;
		case 43: return man.hero43;
		case 44: return man.hero44;
		case 45: return man.hero45;
		case 46: return man.hero46;
		case 47: return man.hero47;
		case 48: return man.hero48;
		case 49: return man.hero49;
		case 50: return man.hero50;
			
		case 51: return man.hero51;
		case 52: return man.hero52;
		case 53: return man.hero53;
		case 54: return man.hero54;
		case 55: return man.hero55;
		case 56: return man.hero56;
			
		}
		
		return man.hero1;
		
	}
	
	//--
	
	public static Sprite GetHeroPortraitInvade (int heroID) {
		
		// Uses the same ID-to-field mapping as GetHeroPortrait, but returns the heroInvade
		// sprites. An ID outside 1 to 56 gets man.hero1, the regular portrait, not heroInvade1.
		AssetManager man = AssetManager.GetInstance();
		
		switch(heroID) {
			
		case 1: return man.heroInvade1;
		case 2: return man.heroInvade2;
		case 3: return man.heroInvade3;
		case 4: return man.heroInvade4;
		case 5: return man.heroInvade5;
		case 6: return man.heroInvade6;
		case 7: return man.heroInvade7;
		case 8: return man.heroInvade8;
		case 9: return man.heroInvade9;
		case 10: return man.heroInvade10;
			
		case 11: return man.heroInvade11;
		case 12: return man.heroInvade12;
		case 13: return man.heroInvade13;
		case 14: return man.heroInvade14;
		case 15: return man.heroInvade15;
		case 16: return man.heroInvade16;
		case 17: return man.heroInvade17;
		case 18: return man.heroInvade18;
		case 19: return man.heroInvade19;
		case 20: return man.heroInvade20;
			
		case 21: return man.heroInvade21;
		case 22: return man.heroInvade22;
		case 23: return man.heroInvade23;
		case 24: return man.heroInvade24;
		case 25: return man.heroInvade25;
		case 26: return man.heroInvade26;
		case 27: return man.heroInvade27;
		case 28: return man.heroInvade28;
		case 29: return man.heroInvade29;
		case 30: return man.heroInvade30;
			
		case 31: return man.heroInvade31;
		case 32: return man.heroInvade32;
		case 33: return man.heroInvade33;
		case 34: return man.heroInvade34;
		case 35: return man.heroInvade35;
		case 36: return man.heroInvade36;
		case 37: return man.heroInvade37;
		case 38: return man.heroInvade38;
		case 39: return man.heroInvade39;
		case 40: return man.heroInvade40;
			
		case 41: return man.heroInvade41;
		case 42: return man.heroInvade42;
		case 43: return man.heroInvade43;
		case 44: return man.heroInvade44;
		case 45: return man.heroInvade45;
		case 46: return man.heroInvade46;
		case 47: return man.heroInvade47;
		case 48: return man.heroInvade48;
		case 49: return man.heroInvade49;
		case 50: return man.heroInvade50;
			
		case 51: return man.heroInvade51;
		case 52: return man.heroInvade52;
		case 53: return man.heroInvade53;
		case 54: return man.heroInvade54;
		case 55: return man.heroInvade55;
		case 56: return man.heroInvade56;
			
		}
		
		return man.hero1;
		
	}
	
	public static Sprite GetHeroFrame (int rarity) {
		
		// RARITY_RESOURCE and RARITY_COMMON share the common frame, and any unrecognised rarity
		// value also falls back to that frame.
		AssetManager man = AssetManager.GetInstance();
		
		switch(rarity){
		case HeroData.RARITY_RESOURCE: return man.heroFrameCommon;
		case HeroData.RARITY_COMMON: return man.heroFrameCommon;
		case HeroData.RARITY_UNCOMMON: return man.heroFrameUncommon;
		case HeroData.RARITY_RARE: return man.heroFrameRare;
		case HeroData.RARITY_LEGENDARY: return man.heroFrameLegendary;
		default: return man.heroFrameCommon;
		}
		
	}
	
	public static Sprite GetHeroLevelBg (int rarity) {
		
		// Unlike GetHeroFrame, there is no RARITY_RESOURCE case. That value, like any other
		// unlisted one, reaches the default and gets the common circle.
		AssetManager man = AssetManager.GetInstance();
		
		switch(rarity){
		case HeroData.RARITY_COMMON: return man.heroFrameCircleCommon;
		case HeroData.RARITY_UNCOMMON: return man.heroFrameCircleUncommon;
		case HeroData.RARITY_RARE: return man.heroFrameCircleRare;
		case HeroData.RARITY_LEGENDARY: return man.heroFrameCircleLegendary;
		default: return man.heroFrameCircleCommon;
		}
		
	}
	
	//--
	
	public HeroPackData GetPackData (int packID) {
		// Uses the indexer directly, so an unknown pack ID throws KeyNotFoundException instead of
		// falling back as GetHeroData does. Valid IDs are 0 through 11, 100 and 101, as added in
		// the constructor.
		return PACK_DATABASE[packID];
	}
	
}
