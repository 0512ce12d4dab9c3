using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

// The player's sciences: the login and each science command's answer carry the whole of a science
public partial class OnlineBuffer {
	// science_common: [id of a general upgrade learnt]
	public void ParseGeneralScience(JSONNode node, bool login) {
		for (int i = 0; i < node.Count; i++) {
			ScienceController.Instance.GeneralUpgrade(node[i].AsInt);
		}
	}

	// science_skill: [id of a stat upgrade learnt]
	public void ParseStatScience(JSONNode node, bool login) {
		for (int i = 0; i < node.Count; i++) {
			BalanceController.Instance.UpdateStatProgress(node[i].AsInt);
		}
	}

	// science_unit, unit_sciences: [{id, science_id, selected}], the skills of the unlocked pairs
	public void ParseUnitScience(JSONNode node, bool login) {
		for (int i = 0; i < node.Count; i++) {
			ScienceController.Instance.UnlockUnitBranch(node[i]["science_id"].AsInt, node[i]["id"].AsInt, node[i]["selected"].AsInt);
		}
	}

	// fight_sciences: [{id, branch_id, level, choice}], each spell's level and side on the branch Storage added
	public void ParseBattleScience(JSONNode node, bool login) {
		for (int i = 0; i < node.Count; i++) {
			BattleScienceBranch branch = BalanceController.Instance.GetBattleBranch(node[i]["branch_id"].AsInt);
			branch.DynamicID = node[i]["id"].AsInt;
			branch.Level = node[i]["level"].AsInt;
			branch.Choice = node[i]["choice"].AsInt;
		}
	}
}
