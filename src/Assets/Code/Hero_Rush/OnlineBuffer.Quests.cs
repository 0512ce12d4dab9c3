using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public partial class OnlineBuffer {
	public void ParseQuests(JSONNode node) { }
	public void ParseQuestGroups(JSONNode node) { }
	public Quest ParseQuest(JSONNode node) { return null; }
	public void ParseTournament(JSONNode node) { }
	public void ParseEnemyModel(JSONNode node) { }
	public BattleScienceInfo GetEnemyBattleBranch(int id) { return null; }
	public void ResetEnemyBattleScience() { }
	public static void SetActiveQuest(Quest quest) { }
	public static Quest GetActiveQuest() { return null; }
}
