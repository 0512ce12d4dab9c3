// Game server stand-in: the debug tools (ServerController.SetResources): set the player's level and resources.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer {

	public partial class Server {
		[Command("user_set_cheat")]
		JObject SetCheat(User u, Dictionary<string, string> form) {
			u.level = Int(form, "level");
			u.gold = Int(form, "gold");
			u.gems = Int(form, "gems");
			u.magic_dust = Int(form, "magic_dust");
			u.training_points = Int(form, "training_points");
			u.quest_points = Int(form, "quest_points");
			return new JObject { ["user_model"] = u.Model() };
		}
	}
}
