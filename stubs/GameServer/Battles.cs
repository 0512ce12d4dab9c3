// Game server stand-in: cities captured by battle, riots in captured cities, the siege event's battle.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {

	public partial class Server {
		JObject CityRow(int cityId) {
			return StaticCities().FirstOrDefault(c => (int)c["id"] == cityId);
		}

		// A city of the player's island open to attack (the island's first, or its condition city owned) is paid for
		// and put under attack
		[Command("city_capture_start")]
		JObject CaptureStart(User u, Dictionary<string, string> form) {
			int cityId = Int(form, "city_id");
			UserCity city = u.cities.FirstOrDefault(c => c.city_id == cityId);
			if (city == null)
				throw new Refusal("220", "no city " + cityId);
			JObject row = CityRow(cityId);
			int condition = (int)row["condition_city_id"];
			bool onIsland = Static["islands"].Any(i => (int)i["id"] == u.island_id && i["cities"].Any(c => (int)c["id"] == cityId));
			if (city.owned == 1 || city.under_revolt == 1 || !onIsland || (condition != 0 && !Owns(u, condition)))
				throw new Refusal("221", "city " + cityId + " is not open to attack");
			if (u.TeamCount == 0)
				throw new Refusal("222", "no hero in the team");
			u.Pay((int)row["occupation_price"], 0);
			city.under_attack = 1;
			return new JObject { ["user_model"] = u.Model(), ["city_model"] = city.Json() };
		}

		// The battle for a city under attack is over: a win captures it with its reward; after a defeat the player's
		// latest captured city rises in riot (lost until the riot is put down) with a revolt event made at that time
		[Command("city_capture_finish")]
		JObject CaptureFinish(User u, Dictionary<string, string> form) {
			UserCity city = u.cities.FirstOrDefault(c => c.user_city_id == Int(form, "user_city_id"));
			if (city == null || city.under_attack == 0)
				throw new Refusal("223", "city not under attack");
			city.under_attack = 0;
			if (Int(form, "is_win") == 1) {
				JObject row = CityRow(city.city_id);
				city.owned = 1;
				u.battles_won++;
				u.sieges_won++;
				u.gold += (int)row["reward_gold"];
				u.gems += (int)row["reward_crystals"];
				AddExp(u, (int)row["reward_xp"]);
				Progress(u, 1, 1);
			}
			else {
				UserCity riot = u.cities.Where(c => c.owned == 1).OrderBy(c => c.city_id).LastOrDefault();
				if (riot != null) {
					riot.owned = 0;
					riot.under_revolt = 1;
					riot.revolt_time = Now;
					u.events.Add(new UserEvent { event_id = (int)Static["events"].First(e => (int)e["type"] == 4)["id"], time = riot.revolt_time });
				}
			}
			return new JObject { ["user_model"] = u.Model(), ["user_city_model"] = city.Json(), ["user_tasks"] = Tasks(u) };
		}

		// The user's event of a type (static "events": 3 siege, 4 revolt)
		UserEvent EventOfType(User u, Dictionary<string, string> form, int type) {
			UserEvent e = u.events.FirstOrDefault(x => x.user_event_id == Int(form, "user_event_id"));
			if (e == null || (int)Row("events", e.event_id)["type"] != type)
				throw new Refusal("224", "no such event " + Int(form, "user_event_id"));
			u.events.Remove(e);
			return e;
		}

		// A riot put down (the battle won): the city of the revolt event is the player's again, and pays its income as
		// the riot's reward (CityBattleWindow's riot reward)
		[Command("event_revolt_finish")]
		JObject RevoltFinish(User u, Dictionary<string, string> form) {
			UserEvent e = EventOfType(u, form, 4);
			UserCity city = u.cities.First(c => c.under_revolt == 1 && c.revolt_time == e.time);
			JObject row = CityRow(city.city_id);
			city.owned = 1;
			city.under_revolt = 0;
			city.revolt_time = 0;
			u.battles_won++;
			u.gold += (int)row["gold_income"];
			u.gems += (int)row["crystal_income"];
			return new JObject { ["user_model"] = u.Model() };
		}

		// The siege event's battle is over: it leaves the map, a win pays its gold and crystals
		[Command("event_siege_finish")]
		JObject SiegeFinish(User u, Dictionary<string, string> form) {
			JObject row = Row("events", EventOfType(u, form, 3).event_id);
			if (Int(form, "is_win") == 1) {
				u.battles_won++;
				u.gold += (int)row["gold"];
				u.gems += (int)row["crystals"];
			}
			return new JObject { ["user_model"] = u.Model() };
		}
	}
}
