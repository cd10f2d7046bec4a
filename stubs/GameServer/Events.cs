// Stand-in for the game's server: the PvP season, the gather event, the quest-map event and the mini event, with bot opponents.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		const int TT = 120, RT = 3600, RC = 10; // seconds per battle token, free refresh timeout, paid refresh gems
		static readonly int[] PVP = { 100, 250, 500, 1000, 1750, 2500, 3500, 5000, 7500, 10000, 15000, 20000 };
		static readonly int[] GE = { 100, 300, 600, 1000, 2000, 3500, 5000, 7500, 10000 };
		static readonly int[] QME = { 50, 150, 300, 600, 1000, 2000, 3500, 5000 };
		static readonly int[] ME = { 1000, 2500, 5000 };
		static readonly int[] RANKS = { 1, 3, 10, 25, 50, 150, 300, 500, 1000, 2500, 5000 };

		// Every event runs for a week from a day before the server started; its id is the week's number.
		bool Running() { return Now() < start + WEEK; }
		long EventID() { return Running() ? week : 0; }

		void MakeBots()
		{
			string[] names = "Rotgut,Ashley,Mad Max,Vulture,Kat,Boomer,Rusty,Dutch,Sarge,Nails,Jinx,Moonshine,Bones,Ripper,Dusty".Split(',');
			Random r = new Random(7);
			for (int i = 1; i <= 30; i++)
			{
				string heroes = string.Join(":", Enumerable.Range(0, 4).Select(h => r.Next(1, 57) + ":" + r.Next(1, 13)));
				players[i] = new Player { id = i, name = names[i % names.Length] + (i > names.Length ? "" + i : ""), team = heroes, factor = 0.5 + r.NextDouble(),
					bp = r.Next(6000), gep = r.Next(8000), qmep = r.Next(4000), qmen = 1, pvpJoined = true, geJoined = true };
			}
		}

		// AP:SP:h1:l1:h2:l2:h3:l3:h4:l4:username:points:X:userID; a bot's power follows the viewer's.
		static string Row(Player who, Player viewer, int points, int x)
		{
			string team = who.team;
			if (who.factor > 0)
			{
				string[] v = viewer.team.Split(':');
				double ap, sp;
				if (!double.TryParse(v[0], NumberStyles.Float, CultureInfo.InvariantCulture, out ap) || ap < 1) ap = 1;
				if (v.Length < 2 || !double.TryParse(v[1], NumberStyles.Float, CultureInfo.InvariantCulture, out sp) || sp < 1) sp = 1;
				team = Math.Round(ap * who.factor).ToString("0", CultureInfo.InvariantCulture) + ":" + Math.Round(sp * who.factor).ToString("0", CultureInfo.InvariantCulture) + ":" + team;
			}
			return team + ":" + who.name + ":" + points + ":" + x + ":" + who.id;
		}

		static string[] Milestones(int[] thr, int hero)
		{
			return thr.Select((t, i) => t + ":1#" + 50 * (i + 1) + "#0:4#" + 10 * (i + 1) + "#0" + (i % 3 == 2 ? ":2#100#0" : "") + (hero > 0 && i == thr.Length - 1 ? ":5#1#" + hero : "")).ToArray();
		}

		static string Rewards(int[] thr, int hero)
		{
			return new Ans { { "p", Rows(Milestones(thr, hero)) }, { "r", Rows(RANKS.Select((k, i) => k + ":4#" + 1000 / (i + 1) + "#0" + (i < 3 ? ":3#" + 300 / (i + 1) + "#0" : ""))) } }.ToString();
		}

		// Each milestone passed puts its rewards in the inbox once; answers how many were added.
		int Reach(Player p, string key, int[] thr, int hero, int points)
		{
			int r, added = 0;
			p.reached.TryGetValue(key, out r);
			for (; r < thr.Length && points >= thr[r]; r++)
				foreach (string reward in Milestones(thr, hero)[r].Split(':').Skip(1))
				{
					int[] s = reward.Split('#').Select(int.Parse).ToArray();
					AddReward(p, s[0], s[1], s[2], key + " MILESTONE #" + (r + 1));
					added++;
				}
			p.reached[key] = r;
			return added;
		}

		string Ranks(Player p, Func<Player, int> points, Func<Player, bool> joined)
		{
			List<Player> all = players.Values.Where(joined).OrderByDescending(points).ThenBy(x => x.id).ToList();
			int me = all.IndexOf(p);
			IEnumerable<int> near = me < 0 ? Enumerable.Empty<int>() : Enumerable.Range(Math.Max(0, me - 2), Math.Min(all.Count, me + 3) - Math.Max(0, me - 2));
			return new Ans { { "tl", Rows(all.Take(10).Select((x, i) => Row(x, p, points(x), i))) }, { "nl", Rows(near.Select(i => Row(all[i], p, points(all[i]), i))) } }.ToString();
		}

		static string Thresholds(int[] thr) { return Rows(thr.Select(t => "" + t)); }

		void Regen(Player p)
		{
			long n = (Now() - p.lt) / TT;
			if (p.bt >= 200) p.lt = Now();
			else if (n > 0) { p.bt = (int)Math.Min(200, p.bt + n); p.lt = p.bt >= 200 ? Now() : p.lt + n * TT; }
		}

		void NewTargets(Player p)
		{
			p.targets = players.Values.Where(x => x != p && x.pvpJoined).OrderBy(x => Math.Abs(x.bp - p.bp)).Take(10).OrderBy(x => rnd.Next()).Take(5)
				.Select(x => new[] { x.id, 0 }).ToList();
		}

		string Join(Player p, Dictionary<string, string> f)
		{
			string u = F(f, "u").Trim().Replace(":", "");
			if (p.name == "" && u == "") return "PLEASE ENTER A USERNAME.";
			if (p.name == "" && players.Values.Any(x => x.name.Equals(u, StringComparison.OrdinalIgnoreCase))) return "THIS USERNAME IS ALREADY TAKEN.";
			if (p.name == "") p.name = u;
			if (F(f, "d") != "") p.team = F(f, "d");
			return null;
		}

		string Event(Player p, string name, Dictionary<string, string> f)
		{
			string kind = name.Split('_')[0], key = kind == "pvp" ? "pvpeid" : kind + "id";
			long eid = EventID();
			if (kind != "pvp" && kind != "ge" && kind != "qme" && kind != "me") return null;
			if (name.EndsWith("_status.php"))
			{
				Ans a = new Ans { { "st", Now() }, { "u", p.name }, { "ur", p.inbox.Count }, { key, eid } };
				if (kind == "pvp")
				{
					Daily(p);
					Regen(p);
					a.Add("drd", p.drd);
					foreach (var kv in new Dictionary<string, object> { { "bt", p.bt }, { "lt", p.lt }, { "tt", TT }, { "lr", p.lr }, { "rc", RC }, { "rt", RT }, { "g", p.gems } }) a.Add(kv.Key, kv.Value);
				}
				if (eid < 1) return a.ToString();
				a.Add("ds", start);
				a.Add("d", WEEK);
				switch (kind)
				{
					case "pvp":
						if (p.pvpJoined && p.targets.Count == 0) NewTargets(p);
						a.Add("pvpepr", Thresholds(PVP)); a.Add("j", p.pvpJoined ? 1 : 0); a.Add("bp", p.bp);
						if (p.pvpJoined) a.Add("t", Rows(p.targets.Select(t => Row(players[t[0]], p, players[t[0]].bp, t[1]))));
						break;
					case "ge": a.Add("gepr", Thresholds(GE)); a.Add("j", p.geJoined ? 1 : 0); a.Add("p", p.gep); break;
					case "qme": a.Add("qmepr", Thresholds(QME)); a.Add("j", 1); a.Add("p", p.qmep); a.Add("n", p.qmen); a.Add("t", p.qmet); break;
					case "me": a.Add("mepr", Rows(Milestones(ME, 0))); a.Add("p", p.mep); break;
				}
				return a.ToString();
			}
			if (F(f, key) != "" + eid || eid < 1) return name.StartsWith("qme_mission") ? new Ans { { "mtf", 0 } }.ToString() : Err("THIS EVENT HAS ENDED.");
			string err;
			int noi = (int)Math.Ceiling(double.TryParse(F(f, "noi"), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0);
			switch (name)
			{
				case "pvp_join.php":
					if ((err = Join(p, f)) != null) return Err(err);
					if (!p.pvpJoined) { p.pvpJoined = true; NewTargets(p); }
					return new Ans { { "s", 1 } }.ToString();
				case "ge_join.php":
					if ((err = Join(p, f)) != null) return Err(err);
					p.geJoined = true;
					return new Ans { { "s", 1 } }.ToString();
				case "pvp_refresh.php":
					if (!p.pvpJoined) return Err("JOIN THE TOURNAMENT FIRST.");
					if (F(f, "p") == "1")
					{
						if (p.gems < RC) return Err("NOT ENOUGH GEMS");
						p.gems -= RC;
					}
					else if (Now() < p.lr + RT) return Err("FREE REFRESH IS NOT READY YET.");
					else p.lr = Now();
					NewTargets(p);
					return new Ans { { "g", p.gems } }.ToString();
				case "pvp_cripple.php":
				case "pvp_attack.php":
					bool attack = name == "pvp_attack.php", win = F(f, "w") == "1";
					int[] target = p.targets.FirstOrDefault(t => "" + t[0] == F(f, "tid"));
					if (!p.pvpJoined || target == null) return Err("TARGET NOT FOUND.");
					Regen(p);
					if (p.bt < (attack ? 10 : 5)) return Err("NOT ENOUGH BATTLE TOKENS.");
					p.bt -= attack ? 10 : 5;
					if (attack && win) target[1]++;
					int pe = !win ? 0 : !attack ? 2 : target[1] >= 3 ? 30 : 10;
					p.bp += pe;
					if (attack && F(f, "d") != "") p.team = F(f, "d");
					Reach(p, "PVP", PVP, 17, p.bp);
					Ans a = new Ans { { "p", p.bp }, { "pe", pe }, { "w", target[1] }, { "bt", p.bt }, { "st", Now() }, { "lt", p.lt }, { "tt", TT }, { "ur", p.inbox.Count } };
					if (attack && win) { p.qmet += 10; a.Add("mtf", 10); }
					return a.ToString();
				case "ge_exchange.php":
					if (!p.geJoined) return Err("JOIN THE EVENT FIRST.");
					if (noi < 1) return Err("NO EVENT ITEMS TO EXCHANGE.");
					p.gep += noi * 10;
					Reach(p, "EVENT", GE, 55, p.gep);
					return new Ans { { "p", p.gep }, { "pe", noi * 10 }, { "ur", p.inbox.Count } }.ToString();
				case "me_exchange.php":
					if (noi < 1) return Err("NO EVENT ITEMS TO EXCHANGE.");
					p.mep += noi;
					return new Ans { { "p", p.mep }, { "pe", noi }, { "ur", Reach(p, "MINI EVENT", ME, 0, p.mep) } }.ToString();
				case "qme_move.php":
					int cost = (1 + p.qmen % 70) * 5;
					if (p.qmet < cost) return Err("NOT ENOUGH MOVE TOKENS.");
					p.qmet -= cost;
					p.qmen++;
					p.qmep += cost * 2;
					Reach(p, "MAP EVENT", QME, 39, p.qmep);
					return new Ans { { "ur", p.inbox.Count }, { "pe", cost * 2 }, { "p", p.qmep }, { "n", p.qmen }, { "t", p.qmet } }.ToString();
				case "qme_mission.php":
					int found = Now() - p.qmeMission >= 600 ? 15 : 0;
					if (found > 0) { p.qmet += found; p.qmeMission = Now(); }
					return new Ans { { "mtf", found } }.ToString();
				case "pvp_rewards.php": return Rewards(PVP, 17);
				case "ge_rewards.php": return Rewards(GE, 55);
				case "qme_rewards.php": return Rewards(QME, 39);
				case "pvp_ranks.php": return Ranks(p, x => x.bp, x => x.pvpJoined);
				case "ge_ranks.php": return Ranks(p, x => x.gep, x => x.geJoined);
				case "qme_ranks.php": return Ranks(p, x => x.qmep, x => x.qmen > 0);
			}
			return null;
		}
	}
}
