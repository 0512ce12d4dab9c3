// Game server stand-in: the player's sciences. General upgrades (gold), stat upgrades (crystals),
// unit skills unlocked by pairs (crystals) with one skill of a pair chosen, and the spells' levels
// (magic dust) with a side chosen; each upgrade in its branch's order, from its level on.
// Refusals: 231 no such science, 232 level too low, 233 out of order (learnt already, or the one
// before it not yet), 234 not enough magic dust; 204 crystals, 210 gold, 209 the last level.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {

	public partial class User {
		public List<int> science_common = new List<int>();
		public List<int> science_skill = new List<int>();
		public List<UnitScience> science_unit = new List<UnitScience>();
		public List<FightScience> fight_sciences = new List<FightScience>();

		public JArray UnitSciences() { return new JArray(science_unit.Select(s => JObject.FromObject(s))); }
		public JArray FightSciences() { return new JArray(fight_sciences.Select(f => JObject.FromObject(f))); }
	}

	// A skill of an unlocked pair; selected: the one chosen of its pair
	public class UnitScience {
		static int nextId = 1;
		public int id = nextId++;
		public int science_id, selected;
	}

	// A spell's level and its side (1 left, 2 right)
	public class FightScience {
		static int nextId = 1;
		public int id = nextId++;
		public int branch_id, level = 1, choice = 1;
	}

	public partial class Server {
		partial void NewSciences(User u) {
			foreach (JToken spell in Static["science_fight"])
				u.fight_sciences.Add(new FightScience { branch_id = (int)spell["id"] });
		}

		partial void AddScienceState(User u, JObject state) {
			state["science_common"] = new JArray(u.science_common);
			state["science_skill"] = new JArray(u.science_skill);
			state["science_unit"] = u.UnitSciences();
			state["fight_sciences"] = u.FightSciences();
		}

		// The upgrade with this id in a science section's branches (their list `list`), and its branch
		JObject Science(string section, string list, int id, out JObject branch) {
			foreach (JObject b in Static[section].Children<JObject>())
				foreach (JObject up in b[list].Children<JObject>())
					if ((int)up["id"] == id) {
						branch = b;
						return up;
					}
			throw new Refusal("231", "no science " + id);
		}

		// The player's level reaches the branch's and the upgrade's, and the upgrade comes in order
		static void Require(User u, JObject branch, JObject up, bool inOrder) {
			if (u.level < (int)branch["required_level"] || u.level < (int)up["required_level"])
				throw new Refusal("232", "level too low for science " + up["id"]);
			if (!inOrder)
				throw new Refusal("233", "science " + up["id"] + " out of order");
		}

		// The ids of the unit skills of the pair holding this one
		static List<int> Pair(JObject branch, JObject up) {
			return branch["upgrades"].Where(x => (int)x["level"] == (int)up["level"]).Select(x => (int)x["id"]).ToList();
		}

		[Command("science_common_upgrade")]
		JObject ScienceCommonUpgrade(User u, Dictionary<string, string> form) {
			int id = Int(form, "branch_upgrade_id");
			JObject up = Science("science", "upgrades", id, out JObject branch);
			int before = (int)up["required_upgrade_id"];
			Require(u, branch, up, !u.science_common.Contains(id) && (before == 0 || u.science_common.Contains(before)));
			u.Pay((int)up["price"], 0);
			u.science_common.Add(id);
			return new JObject { ["user_model"] = u.Model(), ["science_common"] = new JArray(u.science_common) };
		}

		[Command("science_skill_upgrade")]
		JObject ScienceSkillUpgrade(User u, Dictionary<string, string> form) {
			JObject branch = Row("science_skill", Int(form, "skill_branch_id")) ?? throw new Refusal("231", "no stat science");
			JObject up = branch["upgrades"].Children<JObject>().FirstOrDefault(x => !u.science_skill.Contains((int)x["id"]))
				?? throw new Refusal("209", "stat science at its last level");
			int before = (int)up["required_upgrade_id"];
			Require(u, branch, up, before == 0 || u.science_skill.Contains(before));
			u.Pay(0, (int)up["price"]);
			u.science_skill.Add((int)up["id"]);
			return new JObject { ["user_model"] = u.Model(), ["science_skill"] = new JArray(u.science_skill) };
		}

		[Command("science_unit_upgrade")]
		JObject ScienceUnitUpgrade(User u, Dictionary<string, string> form) {
			int id = Int(form, "unit_upgrade_id");
			JObject up = Science("science_unit", "upgrades", id, out JObject branch);
			int before = (int)up["required_upgrade_id"];
			Require(u, branch, up, !u.science_unit.Any(s => s.science_id == id) && (before == 0 || u.science_unit.Any(s => s.science_id == before)));
			u.Pay(0, (int)up["price"]);
			foreach (int skill in Pair(branch, up))
				u.science_unit.Add(new UnitScience { science_id = skill });
			return new JObject { ["user_model"] = u.Model(), ["science_unit"] = u.UnitSciences() };
		}

		[Command("science_unit_choice")]
		JObject ScienceUnitChoice(User u, Dictionary<string, string> form) {
			UnitScience chosen = u.science_unit.FirstOrDefault(s => s.id == Int(form, "user_science_unit_id"))
				?? throw new Refusal("231", "no unit science " + Int(form, "user_science_unit_id"));
			JObject up = Science("science_unit", "upgrades", chosen.science_id, out JObject branch);
			List<int> pair = Pair(branch, up);
			foreach (UnitScience s in u.science_unit.Where(s => pair.Contains(s.science_id)))
				s.selected = s == chosen ? 1 : 0;
			return new JObject { ["user_model"] = u.Model(), ["unit_sciences"] = u.UnitSciences() };
		}

		[Command("science_fight_upgrade")]
		JObject ScienceFightUpgrade(User u, Dictionary<string, string> form) {
			JObject skill = Science("science_fight", "skills", Int(form, "fight_upgrade_id"), out JObject branch);
			FightScience spell = u.fight_sciences.First(f => f.branch_id == (int)branch["id"]);
			int current = branch["skills"].Where(x => (int)x["level"] == spell.level).Select(x => (int)x["id"]).FirstOrDefault();
			Require(u, branch, skill, (int)skill["required_upgrade_id"] == current);
			if (u.magic_dust < (int)skill["dust"])
				throw new Refusal("234", "not enough magic dust");
			u.magic_dust -= (int)skill["dust"];
			spell.level = (int)skill["level"];
			return new JObject { ["user_model"] = u.Model(), ["fight_sciences"] = u.FightSciences() };
		}

		[Command("science_fight_choice")]
		JObject ScienceFightChoice(User u, Dictionary<string, string> form) {
			FightScience spell = u.fight_sciences.FirstOrDefault(f => f.id == Int(form, "user_science_fight_id"))
				?? throw new Refusal("231", "no spell " + Int(form, "user_science_fight_id"));
			int choice = Int(form, "choice");
			if (choice != 1 && choice != 2)
				throw new Refusal("231", "no side " + choice);
			spell.choice = choice;
			return new JObject { ["user_model"] = u.Model(), ["fight_sciences"] = u.FightSciences() };
		}
	}
}
