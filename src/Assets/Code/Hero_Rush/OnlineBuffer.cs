/*
 * Holds the game state the server last sent, parses its answers into that state, and raises static
 * events that tell the interface what changed. ParseLoginData fills everything from the login
 * answer and fires OnUserDataUpdate with 0. Later answers update parts of the state and fire it
 * with 1 through InvokeUpdate. Update keeps ServerTime counting in whole seconds between answers,
 * and the file helpers read and write text under the persistent data path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

// The game's state as the server last sent it: parses the server's answers into the player's data
public partial class OnlineBuffer : MonoBehaviour {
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
	private float LastTick;

	public class ProfileInfo {
		public int level;
		public int league_id;
		public int exp;
		public int rank;
		public Player.PublicData data;
		public List<Hero> HeroesList = new List<Hero>();
	}

	void Awake() {
		// Only the first Awake sets Instance; any later copy leaves it unchanged.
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
		// The folder is created before writing, since WriteAllText fails when the directory is
		// missing; CreateDirectory does nothing if the folder already exists.
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(Path.Combine(Application.persistentDataPath, name), text);
	}
	#endregion

	// Server time runs on by one each second between the server's answers
	void Update() {
		// Only whole seconds are added, and the leftover fraction is kept in LastTick. For
		// example, with LastTick at 10.0 and a current time of 12.3, ServerTime grows by 2 and
		// LastTick becomes 12.0, so the 0.3 seconds count toward the next tick.
		if (Time.realtimeSinceStartup - LastTick >= 1f) {
			ServerTime += (int)(Time.realtimeSinceStartup - LastTick);
			LastTick = Time.realtimeSinceStartup - (Time.realtimeSinceStartup - LastTick) % 1f;
		}
	}

	// Tells the panels that the player's data changed (0 only at login)
	public void InvokeUpdate() {
		if (OnUserDataUpdate != null) {
			OnUserDataUpdate(1);
		}
	}

	// Art is not downloaded: the resource gets a blank texture, and who asked for it is told at once
	public void LoadResource(Resource res) {
		res.Texture = new Texture2D();
		// The callback is taken and cleared before it runs, so each request is answered once.
		Action<Resource> loaded = OnResourceLoaded;
		OnResourceLoaded = null;
		if (loaded != null) {
			loaded(res);
		}
	}

	#region Login
	// The whole state of the player sent with the login answer
	public void ParseLoginData(JSONNode node) {
		// The user model comes first because ParseMyClan looks up the player's own rank by
		// CurrentUserData.id.
		ParseUserModel(node["user_model"]);
		ParseHeroesUpgrade(node["user_units"]);
		ParseCities(node["cities"]);
		ParseBuildings(node["user_buildings"]);
		ParseEvents(node["events"]);
		ParseQuests(node["quests"]);
		ParseQuestGroups(node["quest_groups"]);
		ParseGeneralScience(node["science_common"], true);
		ParseStatScience(node["science_skill"], true);
		ParseUnitScience(node["science_unit"], true);
		ParseBattleScience(node["fight_sciences"], true);
		ParseUserTasks(node["user_tasks"]);
		ParseTournament(node["tournament"]);
		// The clan is parsed only when the answer has a clan_model.
		if (node["clan_model"] != null) {
			ParseMyClan(node["clan_model"]);
		}

		// 0 tells the listeners this is the full login state, unlike InvokeUpdate's 1.
		if (OnUserDataUpdate != null) {
			OnUserDataUpdate(0);
		}
	}

	public void ParseUserModel(JSONNode node) {
		UserData data = CurrentUserData;
		// The level is read before it is overwritten. A rise from 4 to 5 sets LevelChanged, but on
		// the first parse old_level is 0, so the login never sets it. Nothing here clears the
		// flag.
		int old_level = data.level;

		data.id = node["id"].AsInt;
		data.name = (string)node["name"];
		data.faction_id = node["faction_id"].AsInt;
		data.gold = node["gold"].AsInt;
		data.gems = node["gems"].AsInt;
		data.magic_dust = node["magic_dust"].AsInt;
		data.quest_points = node["quest_points"].AsInt;
		data.training_points = node["training_points"].AsInt;
		data.island_id = node["island_id"].AsInt;
		data.exp = node["exp"].AsInt;
		data.level = node["level"].AsInt;
		data.trophies = node["trophies"].AsInt;
		data.league_id = node["league_id"].AsInt;
		data.tournament_timestamp = node["tournament_timestamp"].AsInt;
		data.clan_war_timestamp = node["clan_war_timestamp"].AsInt;
		data.last_login_timestamp = node["last_login_timestamp"].AsInt;
		data.last_action_timestamp = node["last_action_timestamp"].AsInt;
		data.last_tax_timestamp = node["last_tax_timestamp"].AsInt;
		data.last_event_timestamp = node["last_event_timestamp"].AsInt;
		data.last_quest_timestamp = node["last_quest_timestamp"].AsInt;
		data.last_quest_points_timestamp = node["last_quest_points_timestamp"].AsInt;
		data.maxTrainingPoints = node["maxTrainingPoints"].AsInt;
		data.BattlesWon = node["battles_won"].AsInt;
		data.SiegesWon = node["sieges_won"].AsInt;
		data.HeroesConsumed = node["heroes_consumed"].AsInt;
		data.HeroesHired = node["heroes_hired"].AsInt;
		data.TeamSlots = node["TeamSlots"].AsInt;

		// The island id and the two timestamps are copied where other code reads them, so they
		// stay in step with every user model parsed.
		WorldController.IslandID = data.island_id;
		LastTaxTime = data.last_tax_timestamp;
		LastQuestPointTime = data.last_quest_points_timestamp;
		if (old_level > 0 && data.level > old_level) {
			LevelChanged = true;
		}
	}
	#endregion

	#region Heroes
	public Hero ParseHero(JSONNode node) {
		Hero h = new Hero(node["level"].AsInt, node["basic_class"].AsInt, node["class_id"].AsInt, node["user_id"].AsInt);
		h.ID = node["id"].AsInt;
		h.Name = (string)node["name"];
		h.RarityID = node["rarity_id"].AsInt;
		// Stats are passed in the order strength, agility, intelect, speed.
		h.SetBasicParameters(new int[] { node["strength"].AsInt, node["agility"].AsInt, node["intelect"].AsInt, node["speed"].AsInt });
		// in_team equal to 1 marks the hero as part of the player's team.
		h.isChoosen = node["in_team"].AsInt == 1;
		h.HirePrice = node["price"].AsInt;
		return h;
	}

	// All the player's heroes: the list holds only the heroes of the latest answer
	public void ParseHeroesUpgrade(JSONNode node) {
		// The list is emptied first, so heroes missing from the answer are dropped.
		CurrentUserData.CleanHeroes();
		for (int i = 0; i < node.Count; i++) {
			CurrentUserData.HeroesList.Add(ParseHero(node[i]));
		}
	}
	#endregion

	#region World
	// The player's state of each city: its id for the player, owned, under attack or revolt
	public void ParseCities(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			JSONNode c = node[i];
			City city = WorldController.Instance.GetCity(c["city_id"].AsInt);
			// City ids the world does not know are skipped, and cities missing from the answer
			// keep their old state.
			if (city != null) {
				city.UserCityID = c["user_city_id"].AsInt;
				city.Owned = c["owned"].AsInt == 1;
				city.UnderAttack = c["under_attack"].AsInt == 1;
				city.UnderRevolt = c["under_revolt"].AsInt == 1;
				city.RevoltTime = c["revolt_time"].AsInt;
			}
		}
	}
	#endregion
}
