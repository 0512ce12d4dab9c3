// Game server stand-in: the player's world (cities, buildings, events, taxes, islands), tasks, profiles
// and the debug cheats.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {

	public partial class User {
		public List<UserCity> cities = new List<UserCity>();
		public List<UserBuilding> buildings = new List<UserBuilding>();
		public List<UserEvent> events = new List<UserEvent>();
		public List<UserTask> tasks = new List<UserTask>();
	}

	// The player's state of a city
	public class UserCity {
		static int nextId = 1;
		public int user_city_id = nextId++;
		public int city_id, owned, under_attack, under_revolt, revolt_time;

		public JObject Json() { return JObject.FromObject(this); }
	}

	// A building in one of the player's cities
	public class UserBuilding {
		static int nextId = 1;
		public int id = nextId++;
		public int user_city_id, building_id;

		public JObject Json() { return JObject.FromObject(this); }
	}

	// An event on the player's map: a static event, made at time
	public class UserEvent {
		static int nextId = 1;
		public int user_event_id = nextId++;
		public int event_id, time;

		public JObject Json() { return JObject.FromObject(this); }
	}

	// A static task of the player, with its progress
	public class UserTask {
		static int nextId = 1;
		public int user_task_id = nextId++;
		public int task_id, progress, is_rewarded;

		public JObject Json() { return JObject.FromObject(this); }
	}

	public partial class Server {
		// TradingWindow's rates: 1000 gold buy a crystal, a crystal sells for 300 gold
		const int GoldForCrystal = 1000, CrystalGold = 300;

		// The static cities of every island
		IEnumerable<JObject> StaticCities() {
			return Static["islands"].SelectMany(i => i["cities"]).Cast<JObject>();
		}

		partial void NewWorld(User u) {
			foreach (JObject city in StaticCities())
				u.cities.Add(new UserCity { city_id = (int)city["id"] });
			foreach (JObject task in Static["tasks"])
				u.tasks.Add(new UserTask { task_id = (int)task["id"] });
		}

		partial void AddWorldState(User u, JObject state) {
			state["cities"] = new JArray(u.cities.Select(c => c.Json()));
			state["user_buildings"] = Buildings(u);
			state["events"] = Events(u);
			state["user_tasks"] = Tasks(u);
		}

		bool Owns(User u, int cityId) {
			return u.cities.Any(c => c.city_id == cityId && c.owned == 1);
		}

		#region Tasks and experience
		// Counts progress of the player's offered tasks of a type. Type ids (static "task_types"):
		// 1 capture a city, 2 hire a hero, 3 raise a hero's level, 4 build a building, 5 finish a quest,
		// 6 win a league fight, 7 put a hero in the team
		public void Progress(User u, int typeId, int amount) {
			foreach (UserTask t in OfferedTasks(u)) {
				JObject task = Row("tasks", t.task_id);
				if ((int)task["type_id"] == typeId)
					t.progress = Math.Min((int)task["parameter_max"], t.progress + amount);
			}
		}

		// The tasks shown to the player: not rewarded, their condition task rewarded, their level reached
		IEnumerable<UserTask> OfferedTasks(User u) {
			return u.tasks.Where(t => {
				JObject task = Row("tasks", t.task_id);
				int condition = (int)task["condition_task_id"];
				return t.is_rewarded == 0 && (int)task["condition_level"] <= u.level
					&& (condition == 0 || u.tasks.Any(c => c.task_id == condition && c.is_rewarded == 1));
			}).ToList();
		}

		// user_tasks: [{user_task_id, task_id, progress, is_rewarded}]
		public JArray Tasks(User u) { return new JArray(OfferedTasks(u).Select(t => t.Json())); }

		// Adds experience: each level reached (static "exp_level": the exp to pass a level) brings its gold and crystals
		public void AddExp(User u, int exp) {
			u.exp += exp;
			for (JObject row = Row("exp_level", u.level, "level"); row != null && u.exp >= (int)row["exp"]; row = Row("exp_level", u.level, "level")) {
				u.level++;
				JObject reached = Row("exp_level", u.level, "level");
				u.gold += (int?)reached?["gold"] ?? 0;
				u.gems += (int?)reached?["crystals"] ?? 0;
			}
		}

		[Command("task_reward")]
		JObject TaskReward(User u, Dictionary<string, string> form) {
			UserTask t = OfferedTasks(u).FirstOrDefault(x => x.user_task_id == Int(form, "user_task_id"));
			if (t == null)
				throw new Refusal("226", "no such task offered");
			JObject task = Row("tasks", t.task_id);
			if (t.progress < (int)task["parameter_max"])
				throw new Refusal("226", "task not done");
			t.is_rewarded = 1;
			u.gold += (int)task["gold"];
			u.gems += (int)task["crystals"];
			AddExp(u, (int)task["exp"]);
			return new JObject { ["user_model"] = u.Model(), ["user_tasks"] = Tasks(u) };
		}
		#endregion

		#region Taxes and islands
		// The gold collected now: MainController.UpdateTaxes' rule (hours since the last collection, capped at 240, times
		// the income of the owned cities not in revolt and of the buildings, times the band's constant, times 1 + the reward
		// of the last upgrade learnt in general science branch 2)
		int Taxes(User u) {
			float pastTime = Now - u.last_tax_timestamp;
			float hours = Math.Min(pastTime / 3600, 240);
			string band = hours <= 4 ? null : hours <= 8 ? "TAX_5_8_HOURS" : hours <= 16 ? "TAX_9_16_HOURS" : hours <= 24 ? "TAX_17_24_HOURS"
				: hours <= 48 ? "TAX_25_48_HOURS" : hours <= 96 ? "TAX_49_96_HOURS" : "TAX_97_240_HOURS";
			float coof = band == null ? 1 : (float)Static["constants"].First(c => (string)c["name"] == band)["value"];
			float income = StaticCities().Where(c => u.cities.Any(x => x.city_id == (int)c["id"] && x.owned == 1 && x.under_revolt == 0))
				.Sum(c => (int)c["gold_income"]) + u.buildings.Sum(b => (int)Row("buildings", b.building_id)["gold"]);
			float perHour = income * coof;
			JToken science = Row("science", 2)["upgrades"].LastOrDefault(up => u.science_common.Contains((int)up["id"]));
			if (science != null)
				perHour *= 1 + (float)science["reward_value"];
			return (int)(hours * perHour);
		}

		[Command("city_tax")]
		JObject CityTax(User u, Dictionary<string, string> form) {
			if (Now - u.last_tax_timestamp < Constant("TAX_MIN_TIME_PAST"))
				throw new Refusal("225", "taxes not ready");
			u.gold += Taxes(u);
			u.last_tax_timestamp = Now;
			return new JObject { ["user_model"] = u.Model() };
		}

		// An island opens when its condition city is owned
		[Command("user_set_island")]
		JObject SetIsland(User u, Dictionary<string, string> form) {
			JObject island = Row("islands", Int(form, "island_id"));
			if (island == null || (int)island["condition_city"] != 0 && !Owns(u, (int)island["condition_city"]))
				throw new Refusal("222", "island locked");
			u.island_id = (int)island["id"];
			return new JObject { ["user_model"] = u.Model() };
		}
		#endregion

		#region Buildings
		// user_buildings: [{id, user_city_id, building_id}]
		JArray Buildings(User u) { return new JArray(u.buildings.Select(b => b.Json())); }

		// A building in an owned city: once a type in a city, up to the city type's limit, at the price BuildingInfo.GetPrice
		// shows (the price row for the count of that type built, at least 1)
		[Command("building_create")]
		JObject CreateBuilding(User u, Dictionary<string, string> form) {
			UserCity city = u.cities.FirstOrDefault(c => c.user_city_id == Int(form, "user_city_id") && c.owned == 1);
			JObject building = Row("buildings", Int(form, "building_id"));
			if (city == null || building == null)
				throw new Refusal("223", "no such city or building");
			int type = (int)Static["islands"].SelectMany(i => i["map"]["cities"]).First(c => (int)c["city_id"] == city.city_id)["city_type"];
			int limit = Constant(type <= 3 ? "BUILDING_COUNT_LIMIT_TYPE_1_3" : type <= 5 ? "BUILDING_COUNT_LIMIT_TYPE_4_5" : "BUILDING_COUNT_LIMIT_TYPE_6");
			List<UserBuilding> inCity = u.buildings.Where(b => b.user_city_id == city.user_city_id).ToList();
			if (inCity.Count >= limit || inCity.Any(b => b.building_id == (int)building["id"]))
				throw new Refusal("224", "no room for this building");
			int built = Math.Max(1, u.buildings.Count(b => b.building_id == (int)building["id"]));
			JToken price = building["prices"].FirstOrDefault(p => (int)p["count"] == built);
			if (price == null)
				throw new Refusal("224", "no more buildings of this type");
			u.Pay((int)price["gold"], (int)price["crystals"]);
			u.buildings.Add(new UserBuilding { user_city_id = city.user_city_id, building_id = (int)building["id"] });
			Progress(u, 4, 1);
			return new JObject { ["user_model"] = u.Model(), ["user_buildings"] = Buildings(u), ["user_tasks"] = Tasks(u) };
		}
		#endregion

		#region Events
		// events: [{user_event_id, event_id, time}]. The map's exchange and siege events: each static one comes again
		// when none is on the map and its generation time has passed since the last event came
		JArray Events(User u) {
			int last = u.last_event_timestamp;
			foreach (JObject e in Static["events"].Where(e => (int)e["type"] == 2 || (int)e["type"] == 3)) {
				if (!u.events.Any(x => x.event_id == (int)e["id"]) && Now - last >= (int)e["generation_time"]) {
					u.events.Add(new UserEvent { event_id = (int)e["id"], time = Now });
					u.last_event_timestamp = Now;
				}
			}
			return new JArray(u.events.Select(e => e.Json()));
		}

		[Command("event_update")]
		JObject UpdateEvents(User u, Dictionary<string, string> form) {
			return new JObject { ["cities"] = new JArray(u.cities.Select(c => c.Json())), ["events"] = Events(u) };
		}

		// An exchange event trades once, up to its limit of crystals, and leaves the map
		UserEvent Exchange(User u, Dictionary<string, string> form, int crystals) {
			UserEvent e = u.events.FirstOrDefault(x => x.user_event_id == Int(form, "user_event_id"));
			JObject row = e == null ? null : Row("events", e.event_id);
			if (row == null || (int)row["type"] != 2)
				throw new Refusal("220", "no such exchange");
			if (crystals < 1 || crystals > (int)row["exchange_limit"])
				throw new Refusal("221", "amount out of the exchange's limit");
			return e;
		}

		[Command("event_exchange_goldtogems")]
		JObject ExchangeGold(User u, Dictionary<string, string> form) {
			int crystals = Int(form, "amount_of_gold") / GoldForCrystal;
			UserEvent e = Exchange(u, form, crystals);
			u.Pay(crystals * GoldForCrystal, 0);
			u.events.Remove(e);
			u.gems += crystals;
			return new JObject { ["user_model"] = u.Model() };
		}

		[Command("event_exchange_gemstogold")]
		JObject ExchangeGems(User u, Dictionary<string, string> form) {
			int crystals = Int(form, "amount_of_gems");
			UserEvent e = Exchange(u, form, crystals);
			u.Pay(0, crystals);
			u.events.Remove(e);
			u.gold += crystals * CrystalGold;
			return new JObject { ["user_model"] = u.Model() };
		}
		#endregion

		#region Profiles and cheats
		[Command("user_get_profile")]
		JObject GetProfile(User u, Dictionary<string, string> form) {
			if (!users.TryGetValue(Int(form, "profile_user_id"), out User other))
				throw new Refusal("227", "no such player");
			JObject profile = new JObject { ["user_model"] = other.Model(), ["units_team"] = new JArray(other.units.Where(x => x.in_team == 1).Select(x => x.Json())) };
			if (ClanModel(other) != null) {
				profile["clan_model"] = ClanModel(other);
				profile["clan_member_model"] = MemberModel(other);
			}
			return profile;
		}

		[Command("user_set_cheatquestreset")]
		JObject ResetQuestTimers(User u, Dictionary<string, string> form) {
			// The quest points' timer runs out: the points due under the limit come at once
			u.quest_points = Math.Max(u.quest_points, MaxQuestPoints(u));
			u.last_quest_points_timestamp = Now;
			JObject answer = new JObject { ["user_model"] = u.Model(), ["user_tasks"] = Tasks(u) };
			AddQuestState(u, answer);
			return answer;
		}
		#endregion
	}
}
