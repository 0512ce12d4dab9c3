using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

// The game's state as the server last sent it: parses the server's answers into the player's data
public class OnlineBuffer : MonoBehaviour {
	public static OnlineBuffer Instance;

	public static Action<int> OnUserDataUpdate;
	public static Action OnChatUpdate;
	public static Action OnClanMembersUpdate;
	public static Action OnProfileLoaded;
	public static Action<Resource> OnResourceLoaded;

	public static int ServerTime;
	public static bool LevelChanged;
	public static int LastBattleResult;
	public static int HeroToSellID;
	public static int HeroToUseID;

	public UserData CurrentUserData = new UserData();
	public int LastTaxTime;
	public int LastQuestPointTime;
	public List<Hero> HireHeroesList = new List<Hero>();
	public List<Hero> EnemyTeam = new List<Hero>();
	public PublicUser CurrentEnemy = new PublicUser();
	public List<Quest> UnfinishedQuests = new List<Quest>();
	public Dictionary<int, Member> LeagueMembers = new Dictionary<int, Member>();
	public Dictionary<int, ClanInfo> ClanList = new Dictionary<int, ClanInfo>();
	public Dictionary<int, ClanInfo> ClanSearchList = new Dictionary<int, ClanInfo>();
	public Dictionary<int, ClanMember> ClanMembers = new Dictionary<int, ClanMember>();
	public Dictionary<int, ClanMember> OtherClanMembers = new Dictionary<int, ClanMember>();
	public ProfileInfo OnlineProfile;

	public class ProfileInfo {
		public int level;
		public int league_id;
		public int exp;
		public int rank;
		public Player.PublicData data;
		public List<Hero> HeroesList = new List<Hero>();
	}

	void Awake() {
		if (Instance == null) {
			Instance = this;
		}
	}

	#region Files
	public static bool IsFileExist(string name) {
		return File.Exists(Path.Combine(Application.persistentDataPath, name));
	}

	public static string OpenTextFile(string name) {
		return File.ReadAllText(Path.Combine(Application.persistentDataPath, name));
	}

	public static void SaveTextFile(string text, string name) {
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(Path.Combine(Application.persistentDataPath, name), text);
	}
	#endregion

	public void InvokeUpdate() { }
	public void InvokeUpdateChat() { }
	public void OnHireUpdate() { }
	public void LoadResource(Resource res) { }
	public void ParseLoginData(JSONNode node) { }
	public void ParseUserModel(JSONNode node) { }
	public Hero ParseHero(JSONNode node) { return null; }
	public Hero ParseHeroUpgrade(JSONNode node) { return null; }
	public void ParseHeroesUpgrade(JSONNode node) { }
	public void ParseHireHeroes(JSONNode node) { }
	public void ParsePremiumBuy(JSONNode node) { }
	public void ParseUserUpgrade(JSONNode node) { }
	public void ParseCities(JSONNode node) { }
	public City ParseCity(JSONNode node) { return null; }
	public void ParseBuildings(JSONNode node) { }
	public void ParseEvents(JSONNode node) { }
	public void ParseQuests(JSONNode node) { }
	public void ParseQuestGroups(JSONNode node) { }
	public Quest ParseQuest(JSONNode node) { return null; }
	public void ParseGeneralScience(JSONNode node, bool login) { }
	public void ParseStatScience(JSONNode node, bool login) { }
	public void ParseUnitScience(JSONNode node, bool login) { }
	public void ParseBattleScience(JSONNode node, bool login) { }
	public void ParseUserTasks(JSONNode node) { }
	public void ParseTournament(JSONNode node) { }
	public void ParseEnemyModel(JSONNode node) { }
	public void ParseMyClan(JSONNode node) { }
	public void ParseOtherClan(JSONNode node, bool profile) { }
	public void ParseClanList(JSONNode node) { }
	public void ParseClanSearch(JSONNode node) { }
	public void ParseClanInvites(JSONNode node) { }
	public void ParseClanRequests(JSONNode node) { }
	public void CleanClanInfo() { }
	public void LoadNPCHeroes(List<NPCStat> list) { }
	public float GetDifficultyValue() { return 0f; }
	public BattleScienceInfo GetEnemyBattleBranch(int id) { return null; }
	public void ResetEnemyBattleScience() { }
	public void SetOnlineProfile(ProfileInfo profile) { }
	public static void SetActiveQuest(Quest quest) { }
	public static Quest GetActiveQuest() { return null; }
	public static void SetCityUnderSiege(City city) { }
	public static City GetCityUnderSiege() { return null; }
	public static void FinishSiege() { }
}
