// Game server stand-in: the player's heroes. Hire (scout search, select, abandon), the team, the
// upgrades (train, level, class, rarity, consume), sale, premium heroes, team slots, training points,
// and in-app purchases (refused: no payment can be verified here). Each hero answer carries the user
// model and the changed hero as "user_unit" (OnlineBuffer.ParseHeroUpgrade).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {

	public partial class User {
		// The last scout search's candidates, until one is taken or the search abandoned
		public List<Unit> candidates = new List<Unit>();
	}

	public partial class Server {
		// Refusals the client has no id for
		const string NoFreeSlot = "220", LastHero = "221", ClassFirst = "222", Locked = "223", StatLimit = "224", NoOffer = "225", NoTrainingPoints = "226";

		// A general science upgrade the offer needs (0: none)
		void RequireScience(User u, int upgradeId) {
			if (upgradeId != 0 && !u.science_common.Contains(upgradeId))
				throw new Refusal(Locked, "science " + upgradeId + " not learnt");
		}

		JObject HeroAnswer(User u, Unit hero) {
			return new JObject { ["user_model"] = u.Model(), ["user_unit"] = hero.Json(), ["user_tasks"] = Tasks(u) };
		}

		JObject TeamAnswer(User u) {
			return new JObject { ["user_model"] = u.Model(), ["user_units_team"] = u.Units(), ["user_tasks"] = Tasks(u) };
		}

		IEnumerable<JObject> Subclasses(int basicClass, int classLevel) {
			return Static["units"]["subclasses"].Children<JObject>().Where(s => (int)s["basic_class"] == basicClass && (int)s["class_level"] == classLevel);
		}

		JObject Subclass(int id) {
			return Static["units"]["subclasses"].Children<JObject>().FirstOrDefault(s => (int)s["id"] == id);
		}

		JObject Rarity(int id) {
			return Static["units"]["rarities"].Children<JObject>().FirstOrDefault(r => (int)r["id"] == id);
		}

		// A stat of a hero by its id (1 strength, 2 agility, 3 intellect, 4 speed)
		static int Stat(Unit h, int id) {
			return id == 1 ? h.strength : id == 2 ? h.agility : id == 3 ? h.intelect : h.speed;
		}

		static void AddStat(Unit h, int id, int value) {
			if (id == 1) h.strength += value;
			else if (id == 2) h.agility += value;
			else if (id == 3) h.intelect += value;
			else h.speed += value;
		}

		int PrimaryStat(Unit h) {
			return (int)Static["units"]["classes"].First(c => (int)c["id"] == h.basic_class)["primary_stat_id"];
		}

		#region Hire
		[Command("unit_create_scout_search")]
		JObject ScoutSearch(User u, Dictionary<string, string> form) {
			JObject hire = Row("unit_generation_search", Int(form, "scout_id"));
			if (hire == null)
				throw new Refusal(NoOffer, "no hire " + Int(form, "scout_id"));
			RequireScience(u, (int)hire["required_science_id"]);
			u.Pay((int)hire["search_price"], 0);
			u.candidates.Clear();
			for (int i = 0; i < (int)hire["count"]; i++) {
				Unit c = NewUnit(u, random.Next(1, 6), random.Next((int)hire["rarity_min"], (int)hire["rarity_max"] + 1), (int)hire["stat_min"], (int)hire["stat_max"]);
				c.level = random.Next((int)hire["level_min"], (int)hire["level_max"] + 1);
				c.price = random.Next((int)hire["price_min"], (int)hire["price_max"] + 1);
				u.candidates.Add(c);
			}
			return new JObject { ["user_model"] = u.Model(), ["user_units_list"] = new JArray(u.candidates.Select(c => c.Json())) };
		}

		[Command("unit_create_scout_select")]
		JObject ScoutSelect(User u, Dictionary<string, string> form) {
			Unit hero = u.candidates.FirstOrDefault(c => c.id == Int(form, "gen_unit_id"));
			if (hero == null)
				throw new Refusal(NoOffer, "no candidate " + Int(form, "gen_unit_id"));
			u.Pay(hero.price, 0);
			u.candidates.Clear();
			u.units.Add(hero);
			u.heroes_hired++;
			Progress(u, 2, 1);
			return HeroAnswer(u, hero);
		}

		[Command("unit_create_scout_abandon")]
		JObject ScoutAbandon(User u, Dictionary<string, string> form) {
			u.candidates.Clear();
			return new JObject { ["status"] = "ok" };
		}
		#endregion

		#region Team
		[Command("unit_team_add")]
		JObject TeamAdd(User u, Dictionary<string, string> form) {
			Unit hero = u.Unit(Int(form, "user_unit_id"));
			if (hero.in_team == 0 && u.TeamCount >= u.TeamSlots)
				throw new Refusal(NoFreeSlot, "no free team slot");
			if (hero.in_team == 0)
				Progress(u, 7, 1);
			hero.in_team = 1;
			return TeamAnswer(u);
		}

		[Command("unit_team_remove")]
		JObject TeamRemove(User u, Dictionary<string, string> form) {
			Unit hero = u.Unit(Int(form, "user_unit_id"));
			if (hero.in_team == 1 && u.TeamCount <= 1)
				throw new Refusal(LastHero, "the last hero can't leave the team");
			hero.in_team = 0;
			return TeamAnswer(u);
		}

		[Command("purchase_teamlimit")]
		JObject BuyTeamSlot(User u, Dictionary<string, string> form) {
			JObject slot = Row("team_slots", u.TeamSlots + 1, "index");
			if (slot == null)
				throw new Refusal(NoOffer, "no more team slots");
			if (u.level < (int)slot["need_level"])
				throw new Refusal(Locked, "slot needs level " + slot["need_level"]);
			u.Pay((int)slot["need_gold"], (int)slot["need_crystals"]);
			u.TeamSlots++;
			return new JObject { ["user_model"] = u.Model() };
		}
		#endregion

		#region Upgrades
		[Command("unit_upgrade_train")]
		JObject Train(User u, Dictionary<string, string> form) {
			Unit hero = u.Unit(Int(form, "user_unit_id"));
			JObject t = Row("units_training", Int(form, "param_id"));
			if (t == null)
				throw new Refusal(NoOffer, "no training " + Int(form, "param_id"));
			RequireScience(u, (int)t["required_science_id"]);
			// A stat of the first three may not reach the limit that the lowest of them sets
			int[] gains = { (int)t["strength"], (int)t["agility"], (int)t["intellect"], (int)t["speed"] };
			int lowest = new[] { hero.strength, hero.agility, hero.intelect }.Min();
			JToken limit = Static["units_training_restrictions"].FirstOrDefault(r => lowest <= (int)r["other_parameters"]);
			for (int stat = 1; stat <= 3; stat++)
				if (gains[stat - 1] > 0 && limit != null && Stat(hero, stat) + (int)t["level"] >= (int)limit["basic_parameter"])
					throw new Refusal(StatLimit, "stat " + stat + " at its limit");
			if (u.training_points < (int)t["training_points"])
				throw new Refusal(NoTrainingPoints, "not enough training points");
			u.Pay((int)t["gold"], (int)t["crystals"]);
			u.training_points -= (int)t["training_points"];
			for (int stat = 1; stat <= 4; stat++)
				AddStat(hero, stat, gains[stat - 1]);
			return HeroAnswer(u, hero);
		}

		[Command("unit_upgrade_level")]
		JObject LevelUp(User u, Dictionary<string, string> form) {
			Unit hero = u.Unit(Int(form, "user_unit_id"));
			if (hero.level >= (int)Rarity(hero.rarity_id)["max_level"])
				throw new Refusal("209", "max level of the rarity");
			// At level 5 and every tenth level the hero takes the next class first (Hero.IsNeedSubclass)
			if ((hero.level == 5 || hero.level % 10 == 0) && (int)Subclass(hero.class_id)["required_level"] != hero.level)
				throw new Refusal(ClassFirst, "class up first");
			JToken price = Static["units"]["level_prices"].FirstOrDefault(p => (int)p["level"] == hero.level + 1);
			u.Pay(price == null ? 0 : (int)price["price"], 0);
			hero.level++;
			Progress(u, 3, 1);
			return HeroAnswer(u, hero);
		}

		[Command("unit_upgrade_class")]
		JObject ClassUp(User u, Dictionary<string, string> form) {
			Unit hero = u.Unit(Int(form, "user_unit_id"));
			JObject current = Subclass(hero.class_id), next = Subclass(Int(form, "class_id"));
			// The n-th class of a level leads to the 2n-th and 2n+1-th of the next (Branch.GetNextClass)
			List<JObject> level = Subclasses(hero.basic_class, (int)current["class_level"]).ToList();
			int position = level.IndexOf(current) * 2;
			if (next == null || !Subclasses(hero.basic_class, (int)current["class_level"] + 1).Skip(position).Take(2).Contains(next))
				throw new Refusal("208", "no class " + Int(form, "class_id") + " after " + hero.class_id);
			if (hero.level < (int)next["required_level"])
				throw new Refusal("206", "class needs level " + next["required_level"]);
			u.Pay(0, (int)next["price"]);
			hero.class_id = (int)next["id"];
			return HeroAnswer(u, hero);
		}

		[Command("unit_upgrade_rareness")]
		JObject RarityUp(User u, Dictionary<string, string> form) {
			Unit hero = u.Unit(Int(form, "user_unit_id"));
			JObject next = Rarity(hero.rarity_id + 1);
			if ((int)Rarity(hero.rarity_id)["max_rarity"] == 1 || next == null)
				throw new Refusal(NoOffer, "no higher rarity");
			u.Pay(0, (int)next["price"]);
			hero.rarity_id = (int)next["id"];
			return HeroAnswer(u, hero);
		}

		// One hero is used up to make another stronger: the target's primary stat grows by a part of the
		// consumed hero's primary stat, by its rarity, level and that stat (units_consuming)
		[Command("unit_upgrade_consume")]
		JObject Consume(User u, Dictionary<string, string> form) {
			Unit used = u.Unit(Int(form, "user_cons_unit_id")), target = u.Unit(Int(form, "user_upgr_unit_id"));
			if (used == target)
				throw new Refusal(LastHero, "a hero can't consume itself");
			int usedStat = Stat(used, PrimaryStat(used));
			int rarity = (int)Rarity(used.rarity_id)["type"];
			JToken row = Static["units_consuming"].FirstOrDefault(c => (int)c["rarity_id"] == rarity && usedStat >= (int)c["stat_min"]
				&& usedStat <= (int)c["stat_max"] && used.level >= (int)c["min_level"] && used.level <= (int)c["max_level"]);
			AddStat(target, PrimaryStat(target), (int)((row == null ? 0 : (float)row["coefficient"]) * usedStat));
			u.units.Remove(used);
			u.heroes_consumed++;
			return HeroAnswer(u, target);
		}

		// The sale price: the bonuses of the hero's level, rarity and stat sum (units_sell)
		[Command("unit_sell")]
		JObject Sell(User u, Dictionary<string, string> form) {
			Unit hero = u.Unit(Int(form, "user_unit_id"));
			if (u.units.Count <= 1 || (hero.in_team == 1 && u.TeamCount <= 1))
				throw new Refusal(LastHero, "the last hero can't be sold");
			JToken sell = Static["units_sell"];
			int sum = hero.strength + hero.agility + hero.intelect + hero.speed;
			int rarity = (int)Rarity(hero.rarity_id)["type"];
			u.gold += (int?)sell["levels"].FirstOrDefault(l => (int)l["level"] == hero.level)?["bonus_sell"] ?? 0;
			u.gold += (int?)sell["rarities"].FirstOrDefault(r => (int)r["rarity"] == rarity)?["bonus_sell"] ?? 0;
			u.gold += (int?)sell["stats"].FirstOrDefault(s => sum >= (int)s["stat_sum_min"] && sum <= (int)s["stat_sum_max"])?["bonus_sell"] ?? 0;
			u.units.Remove(hero);
			return new JObject { ["user_model"] = u.Model() };
		}
		#endregion

		#region Purchases
		[Command("unit_create_donate")]
		JObject PremiumHero(User u, Dictionary<string, string> form) {
			JObject offer = Row("unit_generation_donate", Int(form, "donate_id"));
			if (offer == null)
				throw new Refusal("205", "no premium offer " + Int(form, "donate_id"));
			u.Pay(0, (int)offer["price_crystals"]);
			Unit hero = NewUnit(u, random.Next(1, 6), random.Next((int)offer["rarity_min"], (int)offer["rarity_max"] + 1), (int)offer["stat_min"], (int)offer["stat_max"]);
			hero.level = (int)offer["level"];
			u.units.Add(hero);
			return HeroAnswer(u, hero);
		}

		[Command("purchase_trainpoints")]
		JObject BuyTrainingPoints(User u, Dictionary<string, string> form) {
			int points = Int(form, "required_points");
			if (points <= 0)
				throw new Refusal(NoOffer, "no points asked");
			u.Pay(0, points * Constant("TRAINING_POINT_CRYSTAL_PRICE"));
			u.training_points += points;
			return new JObject { ["user_model"] = u.Model() };
		}

		[Command("inapp_android")]
		JObject InApp(User u, Dictionary<string, string> form) {
			throw new Refusal("269", "no payment can be verified here");
		}
		#endregion
	}
}
