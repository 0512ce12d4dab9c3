using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

// The static game data: loads it from the server's static file and serves it, with the game's art
public class Storage : MonoBehaviour {
	public static Storage Instance;
	public Dictionary<int, string> CountryDictionary = new Dictionary<int, string>();

	void Awake() {
		if (Instance == null) {
			Instance = this;
		}
	}

	public static void DestroyThis(GameObject obj) { Destroy(obj); }

	#region Static data
	public void LoadIslands(JSONNode node) { }
	public void LoadClassTree(JSONNode node) { }
	public void LoadBasicStats(JSONNode node) { }
	public void LoadTrainings(JSONNode node) { }
	public void LoadTrainingLimits(JSONNode node) { }
	public void LoadHeroUseStats(JSONNode node) { }
	public void LoadHireStats(JSONNode node) { }
	public void LoadFactionStats(JSONNode node) { }
	public void LoadLevelsStats(JSONNode node) { }
	public void LoadLeagueStats(JSONNode node) { }
	public void LoadQuestsGroups(JSONNode node) { }
	public void LoadGeneralScience(JSONNode node) { }
	public void LoadStatsScience(JSONNode node) { }
	public void LoadSkillScience(JSONNode node) { }
	public void ParseBattleScience(JSONNode node) { }
	public void ParseStaticEvents(JSONNode node) { }
	public void ParseCountries(JSONNode node) { }
	public void ParseClanLevels(JSONNode node) { }
	public void LoadHeroShopBalance(JSONNode node) { }
	public void LoadInapps(JSONNode node) { }
	public void LoadSlots(JSONNode node) { }
	public void LoadSellBonuses(JSONNode node) { }
	public void LoadTaskBalance(JSONNode node) { }
	public void LoadTaskTypes(JSONNode node) { }
	public void LoadBuildings(JSONNode node) { }
	public void ParseClanWars(JSONNode node) { }
	#endregion

	#region Look-ups
	public Island GetIsland(int id) { return null; }
	public CityInfo GetCityInfo(int id) { return null; }
	public gs.HexInfo GetMapHex(int x, int y) { return null; }
	public ClanLevelInfo GetClanLevel(int level) { return null; }
	public string GetCountry(int id) { return string.Empty; }
	public string GetLanguage(int id) { return string.Empty; }
	public int GetLanguageCount() { return 0; }
	public string GetLanguageKey(int id) { return string.Empty; }
	public float GetTotalIncome() { return 0f; }
	public void ParseMap() { }
	public void UpdateAllCityStatus() { }
	#endregion

	#region Art
	public GameObject GetBattleAnimation(int basic_class, int sub_class) { return null; }
	public GameObject GetHeroAnimation(int basic_class, int sub_class) { return null; }
	public GameObject GetHeroImage(int basic_class, int sub_class) { return null; }
	public GameObject GetBuilding(int id) { return null; }
	public GameObject GetEventObject(int id) { return null; }
	public BattleIcon GetHeroMiniIcon(int basic_class) { return null; }
	public Sprite GetBattleScienceIcon(string name) { return null; }
	public Sprite GetCityBuilding(int id) { return null; }
	public Sprite GetClassIcon(int id) { return null; }
	public Sprite GetHireIcon(int id) { return null; }
	public Sprite GetIslandIcon(string name) { return null; }
	public Sprite GetLeagueIcon(int id) { return null; }
	public Sprite GetQuestGroupIcon(int id) { return null; }
	public Sprite GetSkillIcon(int id) { return null; }
	public Sprite GetStatIcon(int id) { return null; }
	public Sprite GetTaskIcon(int id) { return null; }
	public Sprite getProfile(int id) { return null; }
	public Sprite getRankIcon(int id) { return null; }
	#endregion
}
