// Game server stand-in: quests (the player's standing with each quest group, the quests drawn for the open groups,
// quest points regenerated over time and bought) and the league (tournaments of a league: waiting for players, fights
// between the members, rewards by rank).
// Refusals: 220 no such quest, 221 not enough quest points, 222 quest not started, 223 no such quest point pack;
// 240 not in a tournament, 241 in one already, 242 no fights in this phase, 243 no such opponent, 244 not ended yet.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {

	public partial class User {
		public List<UserQuest> quests = new List<UserQuest>();
		public List<UserQuestGroup> quest_groups = new List<UserQuestGroup>();
		public Tournament tournament;
		public int league_opponent;     // the opponent of the last fight search, -1 a team built from static.json
	}

	// A quest the player may do
	public class UserQuest {
		static int nextId = 1;
		public int id = nextId++;
		public int quest_id, quest_group_id, in_progress;

		public JObject Json() { return JObject.FromObject(this); }
	}

	// The player's standing with a quest group
	public class UserQuestGroup {
		public int quest_group_id, reputation, active;

		public JObject Json() { return JObject.FromObject(this); }
	}

	// A tournament of one league: it waits for players until start, then its members fight each other once
	public class Tournament {
		public int league_id, created, start;
		public List<int> members = new List<int>();
		public List<LeagueFight> fights = new List<LeagueFight>();
	}

	public class LeagueFight {
		static int nextId = 1;
		public int id = nextId++;
		public int attacker_id, defender_id, timestamp, is_win;
	}

	public partial class Server {
		readonly List<Tournament> tournaments = new List<Tournament>();
		const int TournamentSize = 8;       // the ranks LeagueInfoWindow lists (LeagueController.RewardCount)

		// The quest point packs the client offers (BalanceController.LoadQuestPointPacks): points and their price in crystals
		static readonly Dictionary<int, int> QuestPointPacks = new Dictionary<int, int> { { 20, 5 }, { 40, 10 }, { 80, 20 } };

		#region Quests
		JObject StaticQuest(int questId) {
			return Static["quest_groups"].SelectMany(g => g["quests"]).Cast<JObject>().First(q => (int)q["id"] == questId);
		}

		UserQuest FindQuest(User u, int id) {
			UserQuest quest = u.quests.FirstOrDefault(q => q.id == id);
			if (quest == null)
				throw new Refusal("220", "no quest " + id);
			return quest;
		}

		partial void NewQuests(User u) {
			foreach (JToken g in Static["quest_groups"])
				u.quest_groups.Add(new UserQuestGroup { quest_group_id = (int)g["id"] });
			OpenQuestGroups(u);
		}

		// A group opens when the group it requires has its full reputation; each open group gets a drawn number
		// (generation_min..generation_max) of its quests
		void OpenQuestGroups(User u) {
			foreach (UserQuestGroup g in u.quest_groups) {
				JObject row = Row("quest_groups", g.quest_group_id);
				int required = (int)row["required_group_id"];
				if (required == 0 || u.quest_groups.First(r => r.quest_group_id == required).reputation >= (int)Row("quest_groups", required)["max_reputation"])
					g.active = 1;
				if (g.active == 0)
					continue;
				int count = random.Next((int)row["generation_min"], (int)row["generation_max"] + 1);
				List<int> free = row["quests"].Select(q => (int)q["id"]).Where(id => !u.quests.Any(q => q.quest_id == id)).ToList();
				while (u.quests.Count(q => q.quest_group_id == g.quest_group_id) < count && free.Count > 0) {
					int id = free[random.Next(free.Count)];
					free.Remove(id);
					u.quests.Add(new UserQuest { quest_id = id, quest_group_id = g.quest_group_id });
				}
			}
		}

		// The limit of the player's level (BalanceController.GetMaxQuestPoints)
		int MaxQuestPoints(User u) {
			return Static["quest_points_limit"].Where(l => u.level >= (int)l["user_level"]).Select(l => (int)l["quest_points_limit"]).LastOrDefault();
		}

		// Below the limit a point comes each QUEST_POINTS_GENERATION_PERIOD after last_quest_points_timestamp, up to
		// the limit, as Player.QuestPoints counts them; at the limit none come, and the period starts anew
		void RegenerateQuestPoints(User u) {
			if (u.quest_points >= MaxQuestPoints(u)) {
				u.last_quest_points_timestamp = Now;
				return;
			}
			int period = Constant("QUEST_POINTS_GENERATION_PERIOD");
			int points = Math.Min((Now - u.last_quest_points_timestamp) / period, MaxQuestPoints(u) - u.quest_points);
			u.quest_points += points;
			u.last_quest_points_timestamp = u.quest_points >= MaxQuestPoints(u) ? Now : u.last_quest_points_timestamp + points * period;
		}

		JObject QuestAnswer(User u) {
			return new JObject {
				["user_model"] = u.Model(), ["quests"] = new JArray(u.quests.Select(q => q.Json())),
				["quest_groups"] = new JArray(u.quest_groups.Select(g => g.Json())), ["user_tasks"] = Tasks(u)
			};
		}

		partial void AddQuestState(User u, JObject state) {
			JObject quests = QuestAnswer(u);
			state["quests"] = quests["quests"];
			state["quest_groups"] = quests["quest_groups"];
			state["tournament"] = TournamentJson(u);
		}

		[Command("quest_update")]
		JObject UpdateQuests(User u, Dictionary<string, string> form) {
			RegenerateQuestPoints(u);
			return QuestAnswer(u);
		}

		[Command("quest_start")]
		JObject StartQuest(User u, Dictionary<string, string> form) {
			UserQuest quest = FindQuest(u, Int(form, "user_quest_id"));
			int price = (int)StaticQuest(quest.quest_id)["quest_points"];
			RegenerateQuestPoints(u);
			if (u.quest_points < price)
				throw new Refusal("221", "not enough quest points");
			u.quest_points -= price;
			u.last_quest_timestamp = Now;
			quest.in_progress = 1;
			return new JObject { ["user_model"] = u.Model(), ["user_quest_model"] = quest.Json() };
		}

		[Command("quest_finish")]
		JObject FinishQuest(User u, Dictionary<string, string> form) {
			UserQuest quest = FindQuest(u, Int(form, "user_quest_id"));
			if (quest.in_progress == 0)
				throw new Refusal("222", "quest not started");
			quest.in_progress = 0;
			if (Int(form, "is_win") == 1) {
				JObject row = StaticQuest(quest.quest_id);
				u.quests.Remove(quest);
				u.quest_groups.First(g => g.quest_group_id == quest.quest_group_id).reputation += (int)row["reputation"];
				u.gold += (int)row["gold"];
				u.gems += (int)row["crystals"];
				AddExp(u, (int)row["exp"]);
				Progress(u, 5, 1);
				OpenQuestGroups(u);
			}
			RegenerateQuestPoints(u);
			return QuestAnswer(u);
		}

		[Command("purchase_questpoints")]
		JObject BuyQuestPoints(User u, Dictionary<string, string> form) {
			int points = Int(form, "required_points");
			if (!QuestPointPacks.TryGetValue(points, out int price))
				throw new Refusal("223", "no pack of " + points + " quest points");
			u.Pay(0, price);
			RegenerateQuestPoints(u);
			u.quest_points += points;
			return new JObject { ["user_model"] = u.Model() };
		}
		#endregion

		#region League
		// 1 waiting for players, 2 fights, 3 ended
		int State(Tournament t) {
			return Now < t.start ? 1 : Now < t.start + Constant("TOURNAMENT_SECOND_PHASE_COOLDOWN") ? 2 : 3;
		}

		Tournament Joined(User u) {
			if (u.tournament == null)
				throw new Refusal("240", "not in a tournament");
			return u.tournament;
		}

		static int Wins(Tournament t, int id) {
			return t.fights.Count(f => f.attacker_id == id ? f.is_win == 1 : f.defender_id == id && f.is_win == 0);
		}

		static int Losses(Tournament t, int id) {
			return t.fights.Count(f => f.attacker_id == id ? f.is_win == 0 : f.defender_id == id && f.is_win == 1);
		}

		static bool Fought(Tournament t, int a, int b) {
			return t.fights.Any(f => f.attacker_id == a && f.defender_id == b || f.attacker_id == b && f.defender_id == a);
		}

		// The members by rank, as the league list sorts them (MemberComparer)
		List<int> Standings(Tournament t) {
			return t.members.OrderByDescending(id => Wins(t, id)).ThenBy(id => Losses(t, id)).ThenByDescending(id => users[id].trophies)
				.ThenBy(id => id).ToList();
		}

		JObject TournamentJson(User u) {
			Tournament t = u.tournament;
			int state = t == null ? 0 : State(t);
			return new JObject {
				["joined"] = t == null ? 0 : 1, ["state"] = state, ["league_id"] = u.league_id,
				["time"] = t == null ? 0 : state == 1 ? t.created : t.start,
				["members"] = new JArray((t?.members ?? new List<int>()).Select(id => new JObject {
					["user_id"] = id, ["name"] = users[id].name, ["trophies"] = users[id].trophies, ["wins"] = Wins(t, id),
					["losses"] = Losses(t, id), ["fight_performed"] = Fought(t, u.id, id) ? 1 : 0
				})),
				["fights"] = new JArray((t?.fights ?? new List<LeagueFight>()).Where(f => f.attacker_id == u.id || f.defender_id == u.id)
					.Select(f => JObject.FromObject(f)))
			};
		}

		JObject TournamentAnswer(User u) {
			return new JObject { ["user_model"] = u.Model(), ["tournament"] = TournamentJson(u), ["user_tasks"] = Tasks(u) };
		}

		// Joins the open tournament of the player's league, or a new one that waits TOURNAMENT_FIRST_PHASE_COOLDOWN for
		// players; the fights begin as soon as a second player is there
		[Command("tournament_join")]
		JObject JoinTournament(User u, Dictionary<string, string> form) {
			if (u.tournament != null)
				throw new Refusal("241", "already in a tournament");
			Tournament t = tournaments.FirstOrDefault(x => x.league_id == u.league_id && x.members.Count < TournamentSize && State(x) < 3);
			if (t == null)
				tournaments.Add(t = new Tournament { league_id = u.league_id, created = Now, start = Now + Constant("TOURNAMENT_FIRST_PHASE_COOLDOWN") });
			t.members.Add(u.id);
			if (t.members.Count == 2 && Now < t.start)
				t.start = Now;
			u.tournament = t;
			u.tournament_timestamp = Now;
			return TournamentAnswer(u);
		}

		[Command("tournament_update")]
		JObject UpdateTournament(User u, Dictionary<string, string> form) {
			return TournamentAnswer(u);
		}

		// An opponent among the members not fought yet, else a team built from static.json
		[Command("tournament_fight_search")]
		JObject SearchLeagueFight(User u, Dictionary<string, string> form) {
			Tournament t = Joined(u);
			if (State(t) != 2)
				throw new Refusal("242", "no fights in this phase of the tournament");
			List<int> free = t.members.Where(id => id != u.id && !Fought(t, u.id, id)).ToList();
			JObject opponent;
			if (free.Count > 0) {
				User o = users[free[random.Next(free.Count)]];
				opponent = new JObject { ["id"] = o.id, ["name"] = o.name, ["faction_id"] = o.faction_id, ["level"] = o.level, ["exp"] = o.exp,
					["trophies"] = o.trophies, ["league_id"] = o.league_id, ["units"] = new JArray(o.units.Where(x => x.in_team == 1).Select(x => x.Json())),
					["fight_sciences"] = o.FightSciences() };
			}
			else {
				JObject stats = Row("unit_generation_search", 1);
				opponent = new JObject { ["id"] = -1, ["name"] = string.Empty, ["faction_id"] = 0, ["level"] = u.level, ["exp"] = 0,
					["trophies"] = u.trophies, ["league_id"] = u.league_id, ["units"] = new JArray(Enumerable.Range(0, u.TeamCount).Select(i => {
						Unit npc = NewUnit(null, random.Next(1, 6), 1, (int)stats["stat_min"], (int)stats["stat_max"]);
						npc.in_team = 1;
						return npc.Json();
					})), ["fight_sciences"] = new JArray() };
			}
			u.league_opponent = (int)opponent["id"];
			return new JObject { ["user_model"] = u.Model(), ["opponent_model"] = opponent };
		}

		// The fight with the searched opponent: its reward (fight_win / fight_loss of the league), the winner's glory
		// up and the loser's down
		[Command("tournament_fight_finish")]
		JObject FinishLeagueFight(User u, Dictionary<string, string> form) {
			Tournament t = Joined(u);
			int opponent = Int(form, "opponent_id");
			if (opponent == 0 || opponent != u.league_opponent)
				throw new Refusal("243", "no fight with " + opponent);
			u.league_opponent = 0;
			bool win = Int(form, "is_win") == 1;
			t.fights.Add(new LeagueFight { attacker_id = u.id, defender_id = opponent, timestamp = Now, is_win = win ? 1 : 0 });
			JObject league = Row("leagues", t.league_id);
			string reward = win ? "fight_win" : "fight_loss";
			u.gold += (int)league[reward + "_gold"];
			u.gems += (int)league[reward + "_crystals"];
			User winner = win ? u : users.GetValueOrDefault(opponent), loser = win ? users.GetValueOrDefault(opponent) : u;
			if (winner != null)
				winner.trophies += Constant("TOURNAMENT_FIGHT_WIN_GLORY");
			if (loser != null)
				loser.trophies = Math.Max(0, loser.trophies - Constant("TOURNAMENT_FIGHT_LOSS_GLORY"));
			if (win) {
				AddExp(u, Constant("TOURNAMENT_FIGHT_WIN_EXP_REWARD"));
				Progress(u, 6, 1);
			}
			return TournamentAnswer(u);
		}

		// The reward of the ended tournament by rank (place_1..3, place_other; the exp of TOURNAMENT_PLACE_*), then the
		// league the glory reaches (as LeagueController.getNextLeague); the player leaves the tournament
		[Command("tournament_reward")]
		JObject TournamentReward(User u, Dictionary<string, string> form) {
			Tournament t = Joined(u);
			if (State(t) != 3)
				throw new Refusal("244", "the tournament has not ended");
			int place = Standings(t).IndexOf(u.id) + 1;
			JObject league = Row("leagues", t.league_id);
			string reward = place <= 3 ? "place_" + place : "place_other";
			u.gold += (int)league[reward + "_gold"];
			u.gems += (int)league[reward + "_crystals"];
			AddExp(u, place == 1 ? Constant("TOURNAMENT_PLACE_1_EXP_REWARD") : place <= 3 ? Constant("TOURNAMENT_PLACE_2_3_EXP_REWARD") : 0);
			int next = u.league_id + (u.trophies > (int)league["max_rating"] ? 1 : u.trophies < (int)league["min_rating"] ? -1 : 0);
			if (Row("leagues", next) != null)
				u.league_id = next;
			u.tournament = null;
			return new JObject { ["user_model"] = u.Model(), ["user_tasks"] = Tasks(u) };
		}
		#endregion
	}
}
