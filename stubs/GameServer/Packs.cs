// Stand-in for the game's server: hero packs (tokens.php), bought with friend points, elite or super tokens, or gems.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		// Rarity of heroes 1..56 (1 common, 2 uncommon, 3 rare, 4 legendary), and each pack's heroes.
		const string RARITY = "11112222333344444311112222333344444343434322223333444443";
		static readonly Dictionary<int, string> PACKS = new Dictionary<int, string>
		{
			{ 0, "1,2,3,4,5,6,7,8" }, { 1, "1,2,3,4,5,6,7,8,9,10,11,12" }, { 2, "5,6,7,8,9,10,11,12,13,14,15,16" },
			{ 3, "19,20,21,22,23,24,25,26,27,28,29,30" }, { 4, "23,24,25,26,27,28,29,30,31,32,33,34" },
			{ 5, "7,5,24,26,36,28,10,30,35,31,13,15" }, { 6, "25,23,8,6,38,29,12,9,37,33,14,16" },
			{ 7, "7,5,24,26,40,28,10,30,39,31,13,15" }, { 8, "25,23,8,6,42,29,12,9,41,33,14,16" },
			{ 9, "1,2,19,20,43,44,45,46,47,48,49,50" }, { 10, "43,44,45,46,47,48,49,50,52,53,54,51" },
			{ 11, "25,23,8,6,56,18,12,9,55,17,14,52" }, { 100, "18,36,38,40,42,56" }, { 101, "17,35,37,39,41,55" },
		};

		string Tokens(Player p, string pid, string pt)
		{
			int pack;
			if (!int.TryParse(pid, out pack) || !PACKS.ContainsKey(pack)) return Err("UNKNOWN HERO PACK");
			int draws = pt.EndsWith("500") || pt == "ge250" ? 6 : 1;
			int cost = pt == "ge50" ? 50 : pt == "ge250" ? 250 : draws == 6 ? 500 : 100;
			if (pt.StartsWith("fp") ? p.fp < cost : pt.StartsWith("et") ? p.et < cost : pt.StartsWith("st") ? p.st < cost : !pt.StartsWith("ge") || p.gems < cost)
				return Err(pt.StartsWith("fp") ? "NOT ENOUGH FRIEND POINTS" : pt.StartsWith("et") ? "NOT ENOUGH ELITE TOKENS" : pt.StartsWith("st") ? "NOT ENOUGH SUPER TOKENS" : "NOT ENOUGH GEMS");
			if (pt.StartsWith("fp")) p.fp -= cost; else if (pt.StartsWith("et")) p.et -= cost; else if (pt.StartsWith("st")) p.st -= cost; else p.gems -= cost;

			// the pack's best rarity comes 1 in 20 (FP), 14 (elite) or 10 (limited), its next 1 in 6 or 4, else its lowest (FP: a free resource)
			List<int> heroes = PACKS[pack].Split(',').Select(int.Parse).ToList();
			int top = heroes.Max(h => RARITY[h - 1] - '0');
			double odds1 = pack == 0 ? 20 : pack >= 5 && pack <= 11 && pack != 9 && pack != 10 ? 10 : 14, odds2 = pack == 0 ? 6 : 4;
			List<string> rid = new List<string>(), hid = new List<string>(), xp = new List<string>();
			for (int i = 0; i < draws; i++)
			{
				double r = rnd.NextDouble();
				int rarity = r < 1 / odds1 ? top : r < 1 / odds1 + 1 / odds2 ? top - 1 : top - 2;
				if (pack == 0 && rarity < 1) { rid.Add(new[] { "-1", "-2", "-3", "-6" }[rnd.Next(4)]); continue; }
				List<int> pick = heroes.Where(h => RARITY[h - 1] - '0' == rarity).ToList();
				if (pick.Count == 0) pick = heroes;
				int hero = pick[rnd.Next(pick.Count)];
				AddXp(p, hero, 1);
				hid.Add("" + hero);
				xp.Add("1");
			}
			Ans a = new Ans { { "g", p.gems }, { "et", p.et }, { "st", p.st }, { "fp", p.fp }, { "rid", string.Join(":", rid) }, { "hid", string.Join(":", hid) }, { "xp", string.Join(":", xp) } };
			if (Running()) { p.qmet += 5 * draws; a.Add("mtf", 5 * draws); }
			return a.ToString();
		}
	}
}
