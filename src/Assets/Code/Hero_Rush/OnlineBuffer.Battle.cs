using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public partial class OnlineBuffer {
	private static City CityUnderSiege;

	#region Battle
	// The player's state of one city, in the shape of a row of the login's cities
	public City ParseCity(JSONNode node) {
		ParseCities(JSONNode.Parse("[" + node + "]"));
		return WorldController.Instance.GetCity(node["city_id"].AsInt);
	}

	// The enemy team of a city, quest or debug battle: Count heroes of each NPC, their primary and secondary stats
	// given, the other stats as the secondary; NPC heroes have no science of their own
	public void LoadNPCHeroes(List<NPCStat> list) {
		BalanceController.Instance.ResetEnemyScience();
		EnemyTeam.Clear();
		foreach (NPCStat npc in list) {
			for (int i = 0; i < npc.Count; i++) {
				Hero h = new Hero(npc.UnitLevel, npc.BasicClass, npc.UnitClass, 0);
				h.ID = EnemyTeam.Count + 1;
				h.SetBasicParameters(new int[] { npc.SecondaryStat, npc.SecondaryStat, npc.SecondaryStat, npc.SecondaryStat });
				h.SetParameter(h.PrimaryStatID, npc.PrimaryStat);
				h.isChoosen = true;
				EnemyTeam.Add(h);
			}
		}
	}

	// Difficulty of the enemy team against the player's team, 0 to 5: 2.5 when their stats weigh the same
	public float GetDifficultyValue() {
		float enemy = 0f;
		float team = 0f;
		foreach (Hero h in EnemyTeam) {
			enemy += h.GetStatSum();
		}
		foreach (Hero h in Player.Instance.GetBattleHeroes()) {
			team += h.GetStatSum();
		}
		if (team <= 0f) {
			return 5f;
		}
		return Mathf.Min(5f, 2.5f * enemy / team);
	}

	public static void SetCityUnderSiege(City city) {
		CityUnderSiege = city;
	}

	public static City GetCityUnderSiege() {
		return CityUnderSiege;
	}

	// The city's battle is over: it is no longer under attack
	public static void FinishSiege() {
		if (CityUnderSiege != null) {
			CityUnderSiege.UnderAttack = false;
		}
	}
	#endregion
}
