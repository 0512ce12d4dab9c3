// Game server stand-in: the player's world (cities, buildings, events, taxes, islands) and tasks.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {

	public partial class User {
		public List<UserCity> cities = new List<UserCity>();
	}

	// The player's state of a city
	public class UserCity {
		static int nextId = 1;
		public int user_city_id = nextId++;
		public int city_id, owned, under_attack, under_revolt, revolt_time;

		public JObject Json() { return JObject.FromObject(this); }
	}

	public partial class Server {
		// The static cities of every island
		IEnumerable<JObject> StaticCities() {
			return Static["islands"].SelectMany(i => i["cities"]).Cast<JObject>();
		}

		partial void NewWorld(User u) {
			foreach (JObject city in StaticCities())
				u.cities.Add(new UserCity { city_id = (int)city["id"] });
		}

		partial void AddWorldState(User u, JObject state) {
			state["cities"] = new JArray(u.cities.Select(c => c.Json()));
		}
	}
}
