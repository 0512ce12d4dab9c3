/*
 * Loads the shipped static.json and the locale files and passes them through
 * ServerController.ParseStatic and ParseLanguage on a fresh scene. Each parsed section is then
 * checked against the same JSON read directly with Newtonsoft. Every test must call StartScene
 * first, because the parsers reach Storage, BalanceController, TextController and ServerController
 * through their Instance properties. Summary reduces the parsed state to one comma-joined string.
 * Comparing two summaries shows whether a second parse changed anything, and a field of "0" marks
 * a section that came out empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The shipped static data (src/Data, copied to the test output) through the game's own parsing
public class StaticDataTests {
	/// <summary>
	/// Resolves a name under the Data folder next to the test assembly, so the tests read the copy
	/// made by the build, not the source tree.
	/// </summary>
	static string DataFile(string name) {
		return Path.Combine(AppContext.BaseDirectory, "Data", name);
	}

	// The main scene's objects that ParseStatic and ParseLanguage touch
	static void StartScene() {
		// Runs before any object is created, with the assembly that holds Storage, so each test
		// starts from a new engine state.
		Engine.Reset(typeof(Storage).Assembly);
		// Points persistent data at a fixed temp folder and deletes it, so anything saved by an
		// earlier run cannot feed into this load.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "HeroRushStaticDataTests");
		if (Directory.Exists(Application.persistentDataPath)) {
			Directory.Delete(Application.persistentDataPath, true);
		}
		GameObject main = new GameObject("Main");
		main.AddComponent<Storage>();
		main.AddComponent<BalanceController>();
		main.AddComponent<TextController>();
		main.AddComponent<ServerController>();
	}

	/// <summary>
	/// The array or object under key, as its children. A missing key throws, so it fails the test
	/// instead of yielding no rows.
	/// </summary>
	static IEnumerable<JToken> Rows(JToken node, string key) {
		return node[key].Children();
	}

	// What each section gave, to compare one load with the next
	static string Summary() {
		BalanceController b = BalanceController.Instance;
		Storage s = Storage.Instance;
		// Sums the cities of islands 1 to MaxIslandCount, the quests of every group and the skills
		// of every skill branch. A section that parsed but stayed empty therefore still gives 0.
		int cities = Enumerable.Range(1, WorldController.MaxIslandCount).Sum(i => s.GetIsland(i).GetCityCount());
		int quests = b.QuestGroupList.Values.Sum(g => g.QuestList.Count);
		int skills = b.SkillScience.Values.Sum(branch => branch.GetCount());
		// The field order is fixed, so two summaries compare position by position. The last four
		// entries read values rather than counts: clan level 1's member limit, GetLevelPrice(5, 2)
		// and stat 13's name. A reload that kept the counts but changed these values would still
		// show up.
		return string.Join(",", new object[] { cities, b.ClassTree.Count, b.ClassBonuses.Count, b.LevelBonuses.Count,
			b.RarityBonuses.Count, b.BasicStats.Count, b.TrainingList.Count, b.TrainingLimits.Count, b.UseBalance.Count, b.HireStats.Count,
			b.HeroShopBalance.Count, b.FactionList.Count, b.LevelStats.Count, b.LeagueList.Count, b.QuestGroupList.Count, quests,
			b.GeneralScience.Count, b.StatsScience.Count, b.SkillScience.Count, skills, b.BattleScience.Count, b.AllEventsList.Count,
			TextController.Instance.LanguageList.Count, s.CountryDictionary.Count, b.ConstantList.Count, b.QuestPointLimits.Count,
			b.SlotList.Count, b.LevelPriceList.Count, b.RarePriceList.Count, b.StatPriceList.Count, b.TaskDictionary.Count,
			b.TaskTypes.Count, b.CityBuildingList.Count, b.ClanWarRegions.Count, b.TrainingPackList.Count, b.QuestPackList.Count,
			BalanceController.MagicSkills.Count, s.GetClanLevel(1).max_members, b.GetLevelPrice(5, 2), b.GetStat(13).Name });
	}

	[Fact]
	public void ShippedStaticDataFillsEverySectionAndReloadsTheSame() {
		StartScene();
		string text = File.ReadAllText(DataFile("static.json"));
		JObject json = JObject.Parse(text);
		// Requires static_version to be the first property of the file, not just present.
		Assert.Equal("static_version", json.Properties().First().Name);
		// The shipped text must not contain the word "error" in any letter case.
		Assert.DoesNotContain("error", text.ToLowerInvariant());
		// Checked before ParseStatic, so the language lookups tested later are known to come from
		// this parse.
		Assert.Equal("", Storage.Instance.GetLanguageKey(2));

		ServerController.Instance.ParseStatic(text);
		BalanceController b = BalanceController.Instance;

		// ParseStatic stores the file's version in PlayerPrefs under StaticVersion.
		Assert.Equal((string)json["static_version"], PlayerPrefs.GetString("StaticVersion"));
		// City IDs continue across islands: next_city is not reset per island. If island 1 holds 4
		// cities, island 2's first city is 5, and GetLastCityID must equal the last ID handed out.
		int next_city = 1;
		foreach (JToken island_node in Rows(json, "islands")) {
			Island island = Storage.Instance.GetIsland((int)island_node["id"]);
			Assert.Equal((string)island_node["name"], island.IslandName);
			Assert.InRange(island.GetCityCount(), 3, 4);
			foreach (JToken city_node in Rows(island_node, "cities")) {
				City city = island.GetCity(next_city++);
				Assert.Equal((int)city_node["gold_income"], city.GoldIncome);
				Assert.Equal((int)city_node["occupation_price"], city.OccupationPrice);
				Assert.Equal(city_node["npcs"].Count(), city.NPCList.Count);
			}
			Assert.Equal(next_city - 1, island.GetLastCityID());
		}
		Assert.Equal(2, WorldController.MaxIslandCount);

		JToken units = json["units"];
		// Basic classes are 1 to 5, while the classes array is 0-based, hence basic - 1.
		for (int basic = 1; basic <= 5; basic++) {
			Branch branch = b.getBranch(basic);
			Assert.Equal((int)units["classes"][basic - 1]["primary_stat_id"], branch.primaryStatID);
			SubClass root = branch.getBasicSubClass();
			Assert.Equal(0, root.ClassLevel);
			Assert.Equal(branch.Name, root.BasicName);
			bool isMax;
			// From ID 0 with choice 1 the branch gives its second-tier class, and one more step
			// reaches level 2. Stepping past level 2 must return null and set isMax.
			SubClass second = branch.GetNextClass(0, 1, out isMax);
			SubClass last = branch.GetNextClass(second.ID, 1, out isMax);
			Assert.Equal(2, last.ClassLevel);
			Assert.Null(branch.GetNextClass(last.ID, 0, out isMax));
			Assert.True(isMax);
		}
		foreach (JToken sub in Rows(units, "subclasses")) {
			SubClass sc = b.getSubClass((int)sub["basic_class"], (int)sub["id"]);
			Assert.Equal((int)sub["price"], sc.Price);
			// Every subclass in the data has at least one class bonus.
			Assert.True(b.GetClassBonus(sc.ID).GetCount() > 0);
		}
		Assert.True(b.GetRarityBonus(5).MaxRarity);
		Assert.Equal((int)units["level_prices"][0]["price"], b.GetLevelPrice(3, (int)units["level_prices"][0]["level"]));

		// Exactly 13 basic stats; Summary reads stat 13 by ID.
		Assert.Equal(13, b.BasicStats.Count);
		Assert.Equal(json["units_training"].Count(), b.TrainingList.Count);
		Assert.Equal((int)json["units_training"][0]["gold"], b.GetTrainingStats(1).GoldPrice);
		Assert.Equal(json["unit_generation_search"].Count(), b.GetHireCount());
		Assert.Equal((int)json["unit_generation_search"][0]["search_price"], b.GetHireByIndex(0).SearchPrice);
		// Premium hire 2 is row index 1: lookups are by 1-based ID, the JSON arrays are 0-based.
		Assert.Equal((int)json["unit_generation_donate"][1]["price_crystals"], b.GetPremiumHire(2).PriceCrystals);
		Assert.Equal((int)json["exp_level"][0]["exp"], b.GetLevelInfo(1).TotalExp);
		// League IDs run from 1 to the count, and every league has all six reward objects.
		for (int id = 1; id <= b.GetLeaguesCount(); id++) {
			LeagueStat league = b.GetLeague(id);
			Assert.All(new[] { league.Reward1, league.Reward2, league.Reward3, league.RewardOther, league.FightWin, league.FightLoose }, Assert.NotNull);
		}
		Assert.Equal((int)json["leagues"][0]["fight_win_gold"], b.GetLeague(1).FightWin.Gold);
		Assert.True(b.QuestGroupList.Count >= 2);
		// Every quest in every group has at least one NPC.
		Assert.All(b.QuestGroupList.Values, g => Assert.All(g.QuestList, q => Assert.NotEmpty(q.NPCList)));
		Assert.Equal(new[] { 1, 2, 3, 4 }, b.GeneralScience.Keys.OrderBy(k => k));
		// General branch 2 is science[1]; its upgrade 0's reward value is compared as a float.
		Assert.Equal((float)json["science"][1]["upgrades"][0]["reward_value"], b.GetGeneralBranch(2).GetUpgradeByIndex(0).RewardValue);
		Assert.Equal(new[] { 1, 2, 3 }, b.StatsScience.Keys.OrderBy(k => k));
		// Skill branches 1 to 5 hold 12 entries each, and the first skill of each battle branch 1
		// to 4 has a second spell.
		Assert.All(Enumerable.Range(1, 5), id => Assert.Equal(12, b.GetSkillBranchSize(id)));
		Assert.All(Enumerable.Range(1, 4), id => Assert.NotNull(b.GetBattleBranch(id).GetSkillByIndex(0).Spell2));
		Assert.Equal(json["events"].Count(), b.AllEventsList.Count);
		Assert.Equal(json["clan_countries"].Count(), Storage.Instance.CountryDictionary.Count);
		// Each constant, looked up by its name, gives back the file's value.
		Assert.All(Rows(json, "constants"), c => Assert.Equal((float)c["value"], b.GetConstant((string)c["name"])));
		// These static limits are filled during the parse and must all end up positive.
		Assert.True(BalanceController.MaxBuilding1_3 > 0 && BalanceController.MaxBuilding4_5 > 0 && BalanceController.MaxBuilding6 > 0);
		Assert.True(BalanceController.QuestPointCooldown > 0 && BalanceController.TaxesCooldown > 0);
		Assert.Equal(json["quest_points_limit"].Count(), b.QuestPointLimits.Count);
		Assert.All(Enumerable.Range(1, 6), index => Assert.NotNull(b.GetSlot(index)));
		Assert.Equal(json["tasks"].Count(), b.TaskDictionary.Count);
		Assert.Equal(json["task_types"].Count(), b.TaskTypes.Count);
		Assert.Equal((int)json["buildings"][0]["prices"][0]["gold"], b.GetBuildingPrice(1).ConditionGold);
		Assert.Equal(json["clan_war_zone"].Count(), b.ClanWarRegions.Count);
		// No section or value in the summary may be zero.
		Assert.DoesNotContain("0", Summary().Split(','));

		string first = Summary();
		// Parsing the same text again must reproduce the summary exactly, so a reload neither adds
		// to nor drops from any section.
		ServerController.Instance.ParseStatic(text);
		Assert.Equal(first, Summary());
	}

	[Fact]
	public void LookUpsReturnTheShippedValues() {
		StartScene();
		JObject json = JObject.Parse(File.ReadAllText(DataFile("static.json")));
		// Parses the re-serialised JSON rather than the raw file text.
		ServerController.Instance.ParseStatic(json.ToString());
		Storage storage = Storage.Instance;

		foreach (JToken language in Rows(json, "locale_languages")) {
			Assert.Equal((string)language["code"], storage.GetLanguageKey((int)language["id"]));
			Assert.Equal((string)language["name"], storage.GetLanguage((int)language["id"]));
		}
		Assert.Equal(json["locale_languages"].Count(), storage.GetLanguageCount());
		// Under the tests the system language resolves to the ID whose key is "en".
		Assert.Equal("en", storage.GetLanguageKey(ServerController.Instance.DefineSystemLanguage()));
		Assert.Equal((string)json["clan_countries"][0]["name"], storage.GetCountry((int)json["clan_countries"][0]["id"]));
		foreach (JToken level in Rows(json, "clan_level")) {
			Assert.Equal((int)level["max_members"], storage.GetClanLevel((int)level["level"]).max_members);
		}

		JToken island_node = json["islands"][1];
		// ParseMap reads WorldController.IslandID, so it is set first; the second island's map is
		// loaded.
		WorldController.IslandID = (int)island_node["id"];
		storage.ParseMap();
		JToken map = island_node["map"];
		Assert.Equal((int)map["width"], MapController.Width);
		Assert.Equal((int)map["height"], MapController.Height);
		for (int y = 0; y < MapController.Height; y++) {
			for (int x = 0; x < MapController.Width; x++) {
				// The hexes are stored row by row, indexed [y][x].
				Assert.Equal((int)map["hexes"][y][x], storage.GetMapHex(x, y).HexType);
			}
		}
		foreach (JToken place in Rows(map, "cities")) {
			CityInfo info = storage.GetCityInfo((int)place["city_id"]);
			Assert.Equal(new[] { (int)place["x"], (int)place["y"], (int)place["city_type"] }, new[] { info.X, info.Y, info.CityType });
		}

		// Island 1: the player owns its first city, its second is in riot
		Island island = storage.GetIsland(1);
		City first = island.GetCity(1), second = island.GetCity(2), third = island.GetCity(3);
		// Statuses are recomputed here, so the test calls it again after each change of ownership
		// or riot. With nothing owned, only the first city of each island is available.
		storage.UpdateAllCityStatus();
		Assert.Equal(new[] { BuildingStatus.Avaliable, BuildingStatus.NotAvaliable }, new[] { first.Status, second.Status });
		Assert.Equal(BuildingStatus.Avaliable, storage.GetIsland(2).GetCity(storage.GetIsland(2).GetFirstCityID()).Status);
		first.Owned = true;
		storage.UpdateAllCityStatus();
		// Capturing city 1 opens city 2, and city 3 stays locked until city 2 is taken.
		Assert.Equal(new[] { BuildingStatus.Captured, BuildingStatus.Avaliable, BuildingStatus.NotAvaliable }, new[] { first.Status, second.Status, third.Status });
		second.Owned = true;
		second.UnderRevolt = true;
		storage.UpdateAllCityStatus();
		Assert.Equal(new[] { BuildingStatus.Captured, BuildingStatus.Riot, BuildingStatus.Avaliable }, new[] { first.Status, second.Status, third.Status });
		// A city in riot no longer counts as captured, so two owned cities give a count of 1.
		Assert.Equal(1, island.GetCapturedCount());

		// Taxes: the owned city not in riot, and a market built in it
		first.UserCityID = 11;
		JToken market = json["buildings"].First(building => (int)building["gold"] > 0);
		BalanceController.Instance.GetBuildingInfo((int)market["id"]).AddBuilding(new CityBuilding { CityDynamicID = 11 });
		// Income is city 1's gold_income plus the market's gold; city 2, in riot, adds nothing.
		Assert.Equal((int)json["islands"][0]["cities"][0]["gold_income"] + (int)market["gold"], storage.GetTotalIncome());
	}

	[Fact]
	public void ShippedLocalesGiveTheirTexts() {
		StartScene();
		JObject json = JObject.Parse(File.ReadAllText(DataFile("static.json")));
		ServerController.Instance.ParseStatic(json.ToString());

		foreach (JToken language in Rows(json, "locale_languages")) {
			// Every language listed in the static data must have its own locale/<code>.json file.
			string text = File.ReadAllText(DataFile("locale/" + (string)language["code"] + ".json"));
			JObject locale = JObject.Parse(text);
			Assert.Equal("locale_version", locale.Properties().First().Name);
			Assert.DoesNotContain("error", text.ToLowerInvariant());
			// A locale file must start with locale_version and hold at least two phrases.
			Assert.True(locale["phrases"].Count() >= 2);

			ServerController.Instance.ParseLanguage(text);
			Assert.Equal((string)locale["locale_version"], PlayerPrefs.GetString("LocaleVersion"));
			foreach (JProperty phrase in locale["phrases"].Children<JProperty>()) {
				// Every phrase must come back unchanged through getText under its key.
				Assert.Equal((string)phrase.Value, TextController.Instance.getText(phrase.Name));
			}
		}

		// English (loaded again) has a text for every name key of the static data (not for the plain names of
		// languages and countries, nor the constants) and for the labels the windows show
		ServerController.Instance.ParseLanguage(File.ReadAllText(DataFile("locale/en.json")));
		TextController text_controller = TextController.Instance;
		// Parent.Parent.Parent climbs from a property to its row object, then to the array, then
		// to the section property. This is how the three excluded sections are recognised.
		List<string> keys = json.Descendants().OfType<JProperty>()
			.Where(p => p.Value.Type == JTokenType.String && (p.Name == "name" || p.Name == "description" || p.Name.StartsWith("desc_") || p.Name == "spell_name"))
			.Where(p => !(p.Parent.Parent.Parent is JProperty section && new[] { "locale_languages", "clan_countries", "constants" }.Contains(section.Name)))
			.Select(p => (string)p.Value).ToList();
		keys.AddRange(Enum.GetNames(typeof(Enums.LabelType)));
		keys.AddRange(Enum.GetNames(typeof(Enums.Menu)));
		// Also required are the clan messages msg.clan.1 to msg.clan.10 and one description per
		// task type, as Tasks<id>.des.
		keys.AddRange(Enumerable.Range(1, 10).Select(i => "msg.clan." + i));
		keys.AddRange(BalanceController.Instance.TaskTypes.Keys.Select(id => "Tasks" + id + ".des"));
		// A text equal to its own key counts as missing.
		Assert.All(keys, key => Assert.NotEqual(key, text_controller.getText(key)));
		Assert.NotNull(text_controller.getText(Enums.TextType.AchievementName, (int)Enums.AchievementType.Landlord));
	}
}
