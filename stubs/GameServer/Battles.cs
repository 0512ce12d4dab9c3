// Game server stand-in: cities captured by battle, riots in captured cities, and the rewards of battles.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {

	public partial class Server {
		// The static row of a city and the player's state of it
		JObject CityRow(int cityId) {
			return StaticCities().FirstOrDefault(c => (int)c["id"] == cityId);
		}

		// Gold, crystals and experience won; each level reached with the experience (exp_level: the experience a
		// level needs to go up) gives its gold and crystals
		public void GiveReward(User u, int gold, int gems, int exp) {
			u.gold += gold;
			u.gems += gems;
			u.exp += exp;
			for (JObject level = Row("exp_level", u.level, "level"); level != null && u.exp >= (int)level["exp"]; level = Row("exp_level", u.level, "level")) {
				u.level++;
				u.gold += (int)level["gold"];
				u.gems += (int)level["crystals"];
			}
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
			if (city.owned == 1 || !onIsland || (condition != 0 && !u.cities.Any(c => c.city_id == condition && c.owned == 1)))
				throw new Refusal("221", "city " + cityId + " is not open to attack");
			if (u.TeamCount == 0)
				throw new Refusal("222", "no hero in the team");
			u.Pay((int)row["occupation_price"], 0);
			city.under_attack = 1;
			return new JObject { ["user_model"] = u.Model(), ["city_model"] = city.Json() };
		}

		// The battle for a city under attack is over: a win captures it with its reward; a defeat leaves the
		// player's latest captured city in riot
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
				GiveReward(u, (int)row["reward_gold"], (int)row["reward_crystals"], (int)row["reward_xp"]);
			}
			else {
				UserCity riot = u.cities.Where(c => c.owned == 1 && c.under_revolt == 0).OrderBy(c => c.city_id).LastOrDefault();
				if (riot != null) {
					riot.under_revolt = 1;
					riot.revolt_time = Now;
				}
			}
			return new JObject { ["user_model"] = u.Model(), ["user_city_model"] = city.Json() };
		}

		// A riot put down: the revolt event of a city in riot (its user_event_id is the city's user_city_id) ends
		// with the reward of the revolt event
		[Command("event_revolt_finish")]
		JObject RevoltFinish(User u, Dictionary<string, string> form) {
			UserCity city = u.cities.FirstOrDefault(c => c.user_city_id == Int(form, "user_event_id") && c.under_revolt == 1);
			if (city == null)
				throw new Refusal("224", "no revolt " + Int(form, "user_event_id"));
			JObject revolt = Static["events"].Children<JObject>().First(e => (int)e["type"] == 4);
			city.under_revolt = 0;
			city.revolt_time = 0;
			u.battles_won++;
			GiveReward(u, (int)revolt["gold"], (int)revolt["crystals"], 0);
			return new JObject { ["user_model"] = u.Model() };
		}
	}
}
