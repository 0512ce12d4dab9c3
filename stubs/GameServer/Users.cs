// Game server stand-in: users, their heroes, registration, login with the whole game state, and
// the service commands.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {

	public partial class User {
		public int id;
		public string auth_key = string.Empty;
		public string name = string.Empty;
		public int faction_id, gold, gems, magic_dust, quest_points, training_points, island_id, exp, level, trophies, league_id;
		public int tournament_timestamp, clan_war_timestamp, last_login_timestamp, last_action_timestamp, last_tax_timestamp;
		public int last_event_timestamp, last_quest_timestamp, last_quest_points_timestamp;
		public int maxTrainingPoints, battles_won, sieges_won, heroes_consumed, heroes_hired, TeamSlots;
		public List<Unit> units = new List<Unit>();

		public JObject Model() {
			JObject model = new JObject();
			foreach (string key in new[] { "id", "name", "faction_id", "gold", "gems", "magic_dust", "quest_points", "training_points",
				"island_id", "exp", "level", "trophies", "league_id", "tournament_timestamp", "clan_war_timestamp", "last_login_timestamp",
				"last_action_timestamp", "last_tax_timestamp", "last_event_timestamp", "last_quest_timestamp",
				"last_quest_points_timestamp", "maxTrainingPoints", "battles_won", "sieges_won", "heroes_consumed", "heroes_hired", "TeamSlots" })
				model[key] = JToken.FromObject(GetType().GetField(key).GetValue(this));
			return model;
		}

		public Unit Unit(int unitId) {
			Unit u = units.FirstOrDefault(x => x.id == unitId);
			if (u == null)
				throw new Refusal("207", "no hero " + unitId);
			return u;
		}

		public JArray Units() { return new JArray(units.Select(u => u.Json())); }

		public int TeamCount { get { return units.Count(u => u.in_team == 1); } }

		// Takes a price, refused when the player has not enough
		public void Pay(int goldPrice, int gemsPrice) {
			if (gemsPrice > gems)
				throw new Refusal("204", "not enough crystals");
			if (goldPrice > gold)
				throw new Refusal("210", "not enough gold");
			gold -= goldPrice;
			gems -= gemsPrice;
		}
	}

	// A hero
	public class Unit {
		static int nextId = 1;
		public int id = nextId++;
		public string name = string.Empty;
		public int basic_class, class_id, level = 1, rarity_id = 1, strength, agility, intelect, speed, user_id, in_team, price;

		public JObject Json() { return JObject.FromObject(this); }
	}

	public partial class Server {
		readonly Dictionary<int, User> users = new Dictionary<int, User>();
		int nextUserId = 1;

		// The users' state per area, added to the login's game state and set for a new user
		partial void AddHeroesState(User u, JObject state);
		partial void AddWorldState(User u, JObject state);
		partial void AddQuestState(User u, JObject state);
		partial void AddScienceState(User u, JObject state);
		partial void AddClanState(User u, JObject state);
		partial void NewWorld(User u);
		partial void NewQuests(User u);
		partial void NewSciences(User u);

		// A registered user, or null
		public User FindUser(int id) {
			lock (sync)
				return users.TryGetValue(id, out User u) ? u : null;
		}

		public int Constant(string name) {
			return (int)Static["constants"].First(c => (string)c["name"] == name)["value"];
		}

		User Authorize(Dictionary<string, string> form) {
			if (users.TryGetValue(Int(form, "user_id"), out User u) && u.auth_key == Text(form, "auth_key"))
				return u;
			throw new Refusal("201", "unknown player");
		}

		// A hero of a basic class at level 1, its stats drawn from the range
		public Unit NewUnit(User owner, int basicClass, int rarity, int statMin, int statMax) {
			JObject basic = Static["units"]["subclasses"].Children<JObject>().First(s => (int)s["basic_class"] == basicClass && (int)s["class_level"] == 0);
			return new Unit {
				name = "HeroName" + random.Next(1, 9), basic_class = basicClass, class_id = (int)basic["id"], rarity_id = rarity,
				strength = random.Next(statMin, statMax + 1), agility = random.Next(statMin, statMax + 1),
				intelect = random.Next(statMin, statMax + 1), speed = random.Next(statMin, statMax + 1), user_id = owner?.id ?? -1
			};
		}

		[Command("hi", true)]
		JObject Hi(Dictionary<string, string> form) {
			string version = (string)Static["static_version"];
			if (Text(form, "static_version") != version)
				throw new Refusal("102", "static data to download");
			return new JObject { ["status"] = "ok" };
		}

		[Command("register", true)]
		JObject Register(Dictionary<string, string> form) {
			int now = Now;
			User u = new User {
				id = nextUserId++, gold = 1000, gems = 50, magic_dust = 10, quest_points = 10, training_points = 10, island_id = 1,
				level = 1, league_id = 1, maxTrainingPoints = Constant("MAX_FREE_DAILY_TRAINING_POINTS_AMOUNT"),
				TeamSlots = Constant("TEAM_SLOTS_DEFAULT"), last_tax_timestamp = now, last_quest_points_timestamp = now,
				last_login_timestamp = now, last_action_timestamp = now
			};
			foreach (int basicClass in new[] { 1, 4 }) {
				Unit hero = NewUnit(u, basicClass, 1, 8, 12);
				hero.in_team = 1;
				u.units.Add(hero);
			}
			NewWorld(u);
			NewQuests(u);
			NewSciences(u);
			users[u.id] = u;
			return new JObject { ["user_id"] = u.id };
		}

		[Command("login", true)]
		JObject Login(Dictionary<string, string> form) {
			if (!users.TryGetValue(Int(form, "user_id"), out User u))
				throw new Refusal("201", "unknown player");
			u.auth_key = Guid.NewGuid().ToString("N");
			u.last_login_timestamp = Now;
			JObject state = new JObject { ["user_model"] = u.Model(), ["user_units"] = u.Units() };
			AddHeroesState(u, state);
			AddWorldState(u, state);
			AddQuestState(u, state);
			AddScienceState(u, state);
			AddClanState(u, state);
			return new JObject { ["auth_key"] = u.auth_key, ["gamestate"] = state };
		}

		[Command("ping")]
		JObject Ping(User u, Dictionary<string, string> form) {
			return new JObject { ["status"] = "ok" };
		}

		[Command("user_log_console")]
		JObject Log(User u, Dictionary<string, string> form) {
			Console.WriteLine("client log " + u.id + ": " + Text(form, "message"));
			return new JObject { ["status"] = "ok" };
		}

		[Command("user_set_faction")]
		JObject SetFaction(User u, Dictionary<string, string> form) {
			if (u.faction_id != 0)
				throw new Refusal("203", "faction already set");
			int faction = Int(form, "faction_id");
			if (Row("factions", faction) == null)
				throw new Refusal("211", "no faction " + faction);
			u.faction_id = faction;
			return new JObject { ["user_model"] = u.Model() };
		}

		[Command("user_set_name")]
		JObject SetName(User u, Dictionary<string, string> form) {
			string name = Text(form, "name").Trim();
			if (name.Length == 0)
				throw new Refusal("212", "empty name");
			u.name = name;
			return new JObject { ["user_model"] = u.Model() };
		}
	}
}
