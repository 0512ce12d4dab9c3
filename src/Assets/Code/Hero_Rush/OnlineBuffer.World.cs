/*
 * Rebuilds the player's buildings, map events and tasks from the server's arrays, and hands a
 * loaded profile to whoever waits for it. Each parser first empties its store, then adds a
 * per-player record for each row whose static id BalanceController knows, so rows with unknown ids
 * are skipped. ParseLoginData runs the building, event and task parsers in that order.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public partial class OnlineBuffer {
	#region World
	// The buildings of the player's cities: [{id, user_city_id, building_id}]
	public void ParseBuildings(JSONNode node) {
		// The answer carries the whole set, so every building type's list is emptied first;
		// otherwise buildings missing from the answer would stay.
		foreach (BuildingInfo info in BalanceController.Instance.CityBuildingList.Values) {
			info.BuildingList.Clear();
		}
		for (int i = 0; i < node.Count; i++) {
			BuildingInfo info = BalanceController.Instance.GetBuildingInfo(node[i]["building_id"].AsInt);
			if (info != null) {
				CityBuilding building = new CityBuilding();
				building.DynamicID = node[i]["id"].AsInt;
				building.CityDynamicID = node[i]["user_city_id"].AsInt;
				building.BuildingType = info.ID;
				info.AddBuilding(building);
			}
		}
	}

	// The events on the player's map: [{user_event_id, event_id, time}], each a copy of its static event
	public void ParseEvents(JSONNode node) {
		WorldController.Instance.Events.Clear();
		for (int i = 0; i < node.Count; i++) {
			// The static event gives the fixed data; the row adds only this player's id and
			// generation time.
			GameEvent data = BalanceController.Instance.GetEvent(node[i]["event_id"].AsInt);
			if (data != null) {
				GameEvent game_event = new GameEvent(data.ID, data.Difficulty);
				game_event.DynamicID = node[i]["user_event_id"].AsInt;
				game_event.EventTypeID = data.EventTypeID;
				game_event.EventGenerationTime = node[i]["time"].AsInt;
				game_event.ExchangeLimit = data.ExchangeLimit;
				game_event.EventName = data.EventName;
				game_event.EventDesc = data.EventDesc;
				game_event.GoldReward = data.GoldReward;
				game_event.CrystalReward = data.CrystalReward;
				game_event.NPCList = data.NPCList;
				game_event.Active = true;
				// Keyed by user_event_id, so if two rows share an id, the later row replaces the
				// earlier one.
				WorldController.Instance.Events[game_event.DynamicID] = game_event;
			}
		}
	}
	#endregion

	#region Tasks
	// The player's tasks: [{user_task_id, task_id, progress, is_rewarded}], each a copy of its static task
	public void ParseUserTasks(JSONNode node) {
		BalanceController.Instance.CleanTasks();
		for (int i = 0; i < node.Count; i++) {
			TaskInfo data = BalanceController.Instance.GetTaskInfo(node[i]["task_id"].AsInt);
			if (data != null) {
				TaskInfo task = new TaskInfo();
				task.ID = data.ID;
				task.TypeID = data.TypeID;
				task.ConditionLevel = data.ConditionLevel;
				task.ConditionTaskID = data.ConditionTaskID;
				task.ParameterMax = data.ParameterMax;
				task.RewardGold = data.RewardGold;
				task.RewardExp = data.RewardExp;
				task.RewardCrystals = data.RewardCrystals;
				task.DynamicID = node[i]["user_task_id"].AsInt;
				task.Progress = node[i]["progress"].AsInt;
				// Progress as a fraction, e.g. 3 of a ParameterMax of 4 gives 0.75. A ParameterMax
				// of 0 or less counts as done (1), which also avoids a division by zero.
				task.ProgressProcent = task.ParameterMax > 0 ? task.Progress / (float)task.ParameterMax : 1f;
				task.IsRewarded = node[i]["is_rewarded"].AsInt == 1;
				BalanceController.Instance.AddCurrentTask(task);
			}
		}
	}
	#endregion

	#region Profile
	// Another player's profile has come: who asked for it is told once
	public void SetOnlineProfile(ProfileInfo profile) {
		OnlineProfile = profile;
		// The callback is taken and cleared before it runs, so it fires once. A callback that
		// registers a new one for the next profile is not wiped out.
		System.Action loaded = OnProfileLoaded;
		OnProfileLoaded = null;
		if (loaded != null) {
			loaded();
		}
	}
	#endregion
}
