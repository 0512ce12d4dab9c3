using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public partial class OnlineBuffer {
	private static Quest ActiveQuest;
	private Dictionary<int, BattleScienceInfo> EnemyBattleScience = new Dictionary<int, BattleScienceInfo>();

	#region Quests
	// The player's quests: [{id, quest_id, quest_group_id, in_progress}]; those in progress at login are to be finished
	public void ParseQuests(JSONNode node) {
		UnfinishedQuests.Clear();
		for (int i = 0; i < node.Count; i++) {
			Quest quest = ParseQuest(node[i]);
			if (quest.InProgress) {
				UnfinishedQuests.Add(quest);
			}
		}
	}

	// The player's standing with each quest group: [{quest_group_id, reputation, active}]
	public void ParseQuestGroups(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			QuestGroup group = BalanceController.Instance.GetQuestGroup(node[i]["quest_group_id"].AsInt);
			group.Reputation = node[i]["reputation"].AsInt;
			group.Active = node[i]["active"].AsInt == 1;
		}
	}

	// A quest of the player: the static quest, now available, with its id for the player
	public Quest ParseQuest(JSONNode node) {
		Quest quest = BalanceController.Instance.GetAvaliableQuest(node["quest_id"].AsInt);
		quest.DynamicID = node["id"].AsInt;
		quest.InProgress = node["in_progress"].AsInt == 1;
		quest.Active = true;
		return quest;
	}

	public static void SetActiveQuest(Quest quest) {
		ActiveQuest = quest;
	}

	public static Quest GetActiveQuest() {
		return ActiveQuest;
	}
	#endregion

	#region League
	// The player's tournament: {joined, state, league_id, time, members [{user_id, name, trophies, wins, losses,
	// fight_performed}], fights [{id, attacker_id, defender_id, timestamp, is_win}]}
	public void ParseTournament(JSONNode node) {
		LeagueController.CurrentLeague = node["league_id"].AsInt;
		LeagueController.TournamentState = node["state"].AsInt;
		LeagueController.LeagueTime = node["time"].AsInt;
		if (node["joined"].AsInt == 1 && !LeagueController.Instance.isJoined()) {
			LeagueController.Instance.JoinOk();
		}

		LeagueMembers = new Dictionary<int, Member>();
		JSONNode members = node["members"];
		for (int i = 0; i < members.Count; i++) {
			Member member = new Member();
			member.PlayerID = members[i]["user_id"].AsInt;
			member.Name = (string)members[i]["name"];
			member.Rating = members[i]["trophies"].AsInt;
			member.Wins = members[i]["wins"].AsInt;
			member.Losses = members[i]["losses"].AsInt;
			member.FightPerformed = members[i]["fight_performed"].AsInt;
			LeagueMembers.Add(member.PlayerID, member);
		}

		LeagueController.Instance.CleanFightStory();
		JSONNode fights = node["fights"];
		for (int i = 0; i < fights.Count; i++) {
			LeagueController.Instance.AddFightInfo(new FightInfo() {
				ID = fights[i]["id"].AsInt,
				attacker_id = fights[i]["attacker_id"].AsInt,
				defender_id = fights[i]["defender_id"].AsInt,
				timestamp = fights[i]["timestamp"].AsInt,
				isWin = fights[i]["is_win"].AsInt
			});
		}
		LeagueController.Instance.SortFights();
	}

	// The league opponent: {id, name, faction_id, level, exp, trophies, league_id, units [heroes], fight_sciences [{id,
	// branch_id, level, choice}] (the spells it has learnt; the others at their first level and side)}
	public void ParseEnemyModel(JSONNode node) {
		CurrentEnemy = new PublicUser();
		CurrentEnemy.UserID = node["id"].AsInt;
		CurrentEnemy.UserName = (string)node["name"];
		CurrentEnemy.FactionID = node["faction_id"].AsInt;
		CurrentEnemy.Level = node["level"].AsInt;
		CurrentEnemy.Expirience = node["exp"].AsInt;
		CurrentEnemy.Glory = node["trophies"].AsInt;
		CurrentEnemy.LeagueID = node["league_id"].AsInt;

		EnemyTeam = new List<Hero>();
		JSONNode units = node["units"];
		for (int i = 0; i < units.Count; i++) {
			EnemyTeam.Add(ParseHero(units[i]));
		}
		BalanceController.Instance.ResetEnemyScience();
		JSONNode sciences = node["fight_sciences"];
		for (int i = 0; i < sciences.Count; i++) {
			BattleScienceInfo info = GetEnemyBattleBranch(sciences[i]["branch_id"].AsInt);
			info.DynamicID = sciences[i]["id"].AsInt;
			info.Level = sciences[i]["level"].AsInt;
			info.Choose = sciences[i]["choice"].AsInt;
		}
	}

	// The opponent's spell of a battle science branch
	public BattleScienceInfo GetEnemyBattleBranch(int id) {
		if (!EnemyBattleScience.ContainsKey(id)) {
			BattleScienceInfo info = new BattleScienceInfo();
			info.BranchID = id;
			info.Reset();
			EnemyBattleScience.Add(id, info);
		}
		return EnemyBattleScience[id];
	}

	public void ResetEnemyBattleScience() {
		foreach (BattleScienceInfo info in EnemyBattleScience.Values) {
			info.Reset();
		}
	}
	#endregion
}
