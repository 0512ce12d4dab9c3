/*
 * Drives the game through its windows against the in-process GameServer held by Game, and checks
 * that the player's server record matches what the windows showed. Each test creates its own Game
 * inside a using block. Own changes the server's user record and then starts the game again, so
 * the client picks up the change as it would at a new login. Answered and Until wait for a
 * command's reply or a condition, under a label. Tests that move GameServer.Server.Clock set it
 * back to 0 in finally, since the clock is static and every later test sees it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class WorldTests {
	/// <summary>
	/// Looks up the current player on the server at every call, so each read sees the latest server
	/// state.
	/// </summary>
	static GameServer.User User() { return Game.Server.FindUser(ServerController.UserID); }

	static JObject Row(string section, int id, string key = "id") { return Game.Server.Row(section, id, key); }

	/// <summary>
	/// Throws if no constant has that name.
	/// </summary>
	static float Constant(string name) { return (float)Game.Server.Static["constants"].First(c => (string)c["name"] == name)["value"]; }

	static void Answered(Game game, string cmd) { game.Until(() => ServerController.Instance.IsCommandReady(cmd), cmd); }

	/// <summary>
	/// Only components whose objects are active in the hierarchy, so closed windows and hidden
	/// cards are left out.
	/// </summary>
	static List<T> Active<T>() where T : Component { return Engine.FindAll<T>().Where(c => c.gameObject.activeInHierarchy).ToList(); }

	// The player has captured these cities (in play a battle captures them): the server's state, seen at a new login
	static void Own(Game game, params int[] cities) {
		// Changes only the server record; the client sees it after game.Start.
		foreach (int city in cities)
			User().cities.First(c => c.city_id == city).owned = 1;
		game.Start();
	}

	/// <summary>
	/// Alternating name and value pairs; an odd count throws on the last name.
	/// </summary>
	static string Send(params string[] pairs) {
		Dictionary<string, string> form = new Dictionary<string, string>();
		for (int i = 0; i < pairs.Length; i += 2)
			form[pairs[i]] = pairs[i + 1];
		return Game.Server.Handle(form);
	}

	// Builds a building through its card and the confirm window; returns the price the card showed
	static int Build(Game game, BuildingCard card) {
		// The price is read from the card and the building count is taken before building, so the
		// increase can be awaited.
		int price = int.Parse(card.priceCoinsText.text), count = User().buildings.Count;
		card.Build();
		// Exactly one confirm window must be open, otherwise Single throws.
		Active<BuildingConfirm>().Single().Build();
		game.Until(() => User().buildings.Count > count, "building");
		// Waits for the reply as well as the server change, so the client has caught up before the
		// caller checks its windows.
		Answered(game, "building_create");
		return price;
	}

	[Fact]
	public void TaxesCollectedAddTheShownAmountAndFollowTheBandAndCooldown() {
		using (Game game = new Game()) {
			try {
				// Thirty hours pass before login, which puts the taxes in the TAX_25_48_HOURS
				// band.
				GameServer.Server.Clock += 30 * 3600;
				Own(game, 1);
				JToken science = Row("science", 2)["upgrades"][0];
				// The first upgrade of general branch 2 multiplies income by 1 plus its reward
				// value.
				ServerController.Instance.UpgradeGeneralScience((int)science["id"]);
				Answered(game, "science_common_upgrade");
				Interface.Instance.OpenTaxesWindow();
				TaxesWindow window = TaxesWindow.Instance;
				window.UpdateTaxes();
				// For example, gold_income 100 with a factor of 0.5 and a reward of 0.1 gives 55,
				// shown as "+ 55".
				float perHour = (int)Row("islands", 1)["cities"][0]["gold_income"] * Constant("TAX_25_48_HOURS") * (1 + (float)science["reward_value"]);
				Assert.Equal("+ " + (int)perHour, window.GoldPerHour.text);

				int gold = User().gold, shown = int.Parse(window.GoldTotal.text);
				window.Collect();
				game.Until(() => User().gold != gold, "taxes collected");
				// Gold rises by exactly the total the window showed before collecting.
				Assert.Equal(gold + shown, User().gold);
				game.Until(() => MainStatusPanel.Instance.GoldLabel.text == User().gold.ToString(), "gold shown");

				// Before the cooldown the button does nothing and the server refuses
				window.Collect();
				// Calls the server directly, bypassing the button. Gold must still not change, and
				// the window total must drop to "0".
				ServerController.Instance.CollectTaxes();
				Answered(game, "city_tax");
				Assert.Equal(gold + shown, User().gold);
				game.Until(() => window.GoldTotal.text == "0", "nothing to collect");
			}
			finally {
				GameServer.Server.Clock = 0;
			}
		}
	}

	[Fact]
	public void TaxesAfterFourHoursFollowTheSecondBand() {
		using (Game game = new Game()) {
			try {
				// Four and a half hours fall in the TAX_5_8_HOURS band, with no science bonus.
				GameServer.Server.Clock += 4 * 3600 + 1800;
				Own(game, 1);
				Interface.Instance.OpenTaxesWindow();
				TaxesWindow window = TaxesWindow.Instance;
				window.UpdateTaxes();
				Assert.Equal("+ " + (int)((int)Row("islands", 1)["cities"][0]["gold_income"] * Constant("TAX_5_8_HOURS")), window.GoldPerHour.text);
				Assert.NotEqual("00:00:00", window.IncomeText.text);
				int gold = User().gold, shown = int.Parse(window.GoldTotal.text);
				window.Collect();
				game.Until(() => User().gold != gold, "taxes collected");
				Assert.Equal(gold + shown, User().gold);
			}
			finally {
				GameServer.Server.Clock = 0;
			}
		}
	}

	[Fact]
	public void MapDestroyedLeavesTheServerEvents() {
		using (Game game = new Game()) {
			// After the map object is destroyed and a tenth of a second runs, none of these four
			// static events may still hold a handler on a MapController. Events that are null are
			// skipped.
			UnityEngine.Object.Destroy(MapController.Instance.gameObject);
			game.Run(0.1f);
			Delegate[] events = { ServerController.OnMapUpdated, ServerController.OnBuildingUpdate, ServerController.OnIslandChange, ServerController.OnEventFinish };
			Assert.DoesNotContain(events.Where(e => e != null).SelectMany(e => e.GetInvocationList()), d => d.Target is MapController);
		}
	}

	[Fact]
	public void SecondIslandIsRefusedWhileLockedAndOpensOnceTheFirstIsTaken() {
		using (Game game = new Game()) {
			// The island cards are listed in the window opened here.
			Interface.Instance.OpenTaxesWindow();
			game.Until(() => Active<IslandCard>().Count > 1, "island cards");
			// Card 1 is the second island. While it is locked the command is answered, but both
			// the server and the client stay on island 1.
			Active<IslandCard>()[1].Go();
			Answered(game, "user_set_island");
			Assert.Equal(1, User().island_id);
			Assert.Equal(1, WorldController.IslandID);

			// Taking the second island's condition city unlocks it.
			Own(game, (int)Row("islands", 2)["condition_city"]);
			Interface.Instance.OpenTaxesWindow();
			game.Until(() => Active<IslandCard>().Count > 1, "island cards");
			Active<IslandCard>()[1].Go();
			game.Until(() => WorldController.IslandID == 2, "second island");
			Assert.Equal(2, User().island_id);
			// On the new island every city of the island shows as a Building.
			Assert.Equal(Storage.Instance.GetIsland(2).CityList.Count, Active<Building>().Count);
		}
	}

	[Fact]
	public void BuildingBuiltInACapturedCityShowsInTheCity() {
		using (Game game = new Game()) {
			// Pressing the first Building of the owned city opens its buildings window.
			Own(game, 1);
			Active<Building>()[0].OnPress();
			BuildingsWindow window = BuildingsWindow.Instance;
			Assert.True(window.gameObject.activeSelf);
			BuildingCard market = window.panel.cardList[0];
			int gold = User().gold;

			int price = Build(game, market);
			Assert.Equal(gold - price, User().gold);
			// The first build of type 1 costs its first price entry.
			Assert.Equal((int)Row("buildings", 1)["prices"][0]["gold"], price);
			Assert.True(market.bottomConstructed.activeSelf);
			Assert.False(market.priceCoinsText.gameObject.activeInHierarchy);
			// The counter shows the number built against the BUILDING_COUNT_LIMIT_TYPE_1_3
			// constant.
			Assert.Equal("1/" + (int)Constant("BUILDING_COUNT_LIMIT_TYPE_1_3"), window.collectedText.text);
		}
	}

	[Fact]
	public void BuildingPricesFollowTheCountBuiltAndACityHoldsUpToItsLimit() {
		using (Game game = new Game()) {
			Own(game, 1, 2);
			// Level 1, 10000 gold and 500 crystals, with the other resources at 0; the arguments
			// run level, gold, crystals, magic dust, quest points, training points.
			ServerController.Instance.SetResources(1, 10000, 500, 0, 0, 0);
			Answered(game, "user_set_cheat");
			Active<Building>()[0].OnPress();
			BuildingsWindow window = BuildingsWindow.Instance;
			List<BuildingCard> cards = window.panel.cardList;

			int gold = User().gold;
			int paid = Build(game, cards[0]);
			// The window moves to the next captured city, city 2.
			window.Next();
			Assert.Equal(WorldController.Instance.GetCity(2), WorldController.Instance.CurrentCity);
			paid += Build(game, cards[0]);
			paid += Build(game, cards[2]);
			// The total taken from gold equals the sum of the prices the cards showed.
			Assert.Equal(gold - paid, User().gold);
			// City 2 has reached its limit of two buildings.
			Assert.Equal("2/2", window.collectedText.text);

			// Full city: the cards are locked and the server refuses, as it does a second building of a type
			cards[3].Build();
			Assert.False(Active<BuildingConfirm>().Any());
			int userCity = WorldController.Instance.CurrentCity.UserCityID;
			// Requests the server refuses: a fourth type in the full city, then a second type-1
			// building in city 1. Afterwards the count and the gold stay the same.
			ServerController.Instance.CreateBuilding(userCity, 4);
			Answered(game, "building_create");
			ServerController.Instance.CreateBuilding(Storage.Instance.GetIsland(1).GetCity(1).UserCityID, 1);
			Answered(game, "building_create");
			Assert.Equal(3, User().buildings.Count);
			Assert.Equal(gold - paid, User().gold);
		}
	}

	[Fact]
	public void ExchangeOnTheMapMovesCrystalsToGoldAtTheShownRate() {
		using (Game game = new Game()) {
			EventObject exchange = Active<EventObject>().Single(e => e.Type == TypeOfEvent.Exchange);
			exchange.OnPress();
			TradingWindow window = Active<TradingWindow>().Single();
			window.SelectCrystals();
			// Five crystals on the slider; the amount sold and the amount received are read from
			// the window's labels.
			window.ExchangeSlider.value = 5;
			int gold = User().gold, gems = User().gems, sold = int.Parse(window.CurrentValue.text), got = int.Parse(window.ResultLabel.text);
			window.PressExchange();
			Answered(game, "event_exchange_gemstogold");
			Assert.Equal(gems - sold, User().gems);
			Assert.Equal(gold + got, User().gold);
			// A completed exchange closes the window and removes the event from the map.
			game.Until(() => !window.gameObject.activeSelf && !Active<EventObject>().Any(e => e.Type == TypeOfEvent.Exchange), "event done");
		}
	}

	[Fact]
	public void ExchangeKeepsToItsLimitAndComesBackAfterItsTime() {
		using (Game game = new Game()) {
			try {
				GameEvent exchange = WorldController.Instance.GetEventWithType(TypeOfEvent.Exchange);
				Active<EventObject>().Single(e => e.Type == TypeOfEvent.Exchange).OnPress();
				TradingWindow window = Active<TradingWindow>().Single();
				window.SelectCrystals();
				// The slider's maximum is the smaller of the event's limit and the player's
				// crystals.
				Assert.Equal(Math.Min(exchange.ExchangeLimit, User().gems), (int)window.ExchangeSlider.maxValue);

				int gold = User().gold, gems = User().gems;
				ServerController.Instance.ExchangeCrystalsToGold(exchange.DynamicID, exchange.ExchangeLimit + 1);
				Answered(game, "event_exchange_gemstogold");
				// Asks for more gold than the player has, rounded up to the next thousand: 2350
				// gold gives 3000. Both this and the over-limit crystal exchange are refused with
				// no change to either resource.
				ServerController.Instance.ExchangeGoldToCrystals(exchange.DynamicID, (gold / 1000 + 1) * 1000);
				Answered(game, "event_exchange_goldtogems");
				Assert.Equal(gold, User().gold);
				Assert.Equal(gems, User().gems);
				Assert.True(window.gameObject.activeSelf);

				// the exchange's finish brings the next one, once its time has come
				GameServer.Server.Clock += (int)Row("events", exchange.ID)["generation_time"];
				ServerController.Instance.ExchangeCrystalsToGold(exchange.DynamicID, 1);
				Answered(game, "event_exchange_gemstogold");
				game.Until(() => Active<EventObject>().Any(e => e.Type == TypeOfEvent.Exchange && e.EventID != exchange.DynamicID), "new exchange");
			}
			finally {
				GameServer.Server.Clock = 0;
			}
		}
	}

	[Fact]
	public void TaskDoneIsRewarded() {
		using (Game game = new Game()) {
			Own(game, 1);
			GameServer.User user = User();
			// Raises the level to 3 and keeps every resource at its current amount.
			ServerController.Instance.SetResources(3, user.gold, user.gems, user.magic_dust, user.quest_points, user.training_points);
			Answered(game, "user_set_cheat");
			Active<Building>()[0].OnPress();
			Build(game, BuildingsWindow.Instance.panel.cardList[0]);

			Interface.Instance.OpenTaskWindow();
			game.Until(() => Active<TaskCard>().Any(c => c.CollectButton.activeSelf), "a done task");
			TaskCard card = Active<TaskCard>().First(c => c.CollectButton.activeSelf);
			Assert.False(card.ProgressNow.gameObject.activeInHierarchy);
			JObject task = Row("tasks", card.CurrentTask.ID);
			// Building in a captured city completes a task of type 4.
			Assert.Equal(4, (int)task["type_id"]);
			int gold = user.gold, gems = user.gems, exp = user.exp;
			card.Collect();
			Answered(game, "task_reward");
			// The reward adds the task row's gold, crystals and experience.
			Assert.Equal(gold + (int)task["gold"], user.gold);
			Assert.Equal(gems + (int)task["crystals"], user.gems);
			Assert.Equal(exp + (int)task["exp"], user.exp);
			game.Until(() => !Active<TaskCard>().Any(c => c.CurrentTask.ID == (int)task["id"]), "task gone");
		}
	}

	[Fact]
	public void AnotherPlayersProfileShowsTheirNameLevelAndTeam() {
		using (Game game = new Game()) {
			// Creates a second player with raw requests: register, log in for an auth key, then
			// set the name.
			int other = (int)JObject.Parse(Send("cmd_id", "register"))["user_id"];
			string key = (string)JObject.Parse(Send("cmd_id", "login", "user_id", "" + other))["auth_key"];
			Send("cmd_id", "user_set_name", "user_id", "" + other, "auth_key", key, "name", "Rival");
			GameServer.User rival = Game.Server.FindUser(other);

			Player.Instance.OpenMemberProfile(other);
			game.Until(() => Interface.Instance.PlayerWindow.activeSelf, "profile");
			ProfileWindow window = Interface.Instance.PlayerWindow.GetComponent<ProfileWindow>();
			Assert.Equal(rival.name, window.NameInput.text);
			Assert.Equal(rival.level.ToString(), window.LvlLabel.text);
			List<Hero> team = OnlineBuffer.Instance.OnlineProfile.HeroesList;
			// The profile's team holds the rival's in-team units, in the same order.
			Assert.Equal(rival.units.Where(u => u.in_team == 1).Select(u => u.id), team.Select(h => h.ID));
			// Each hero card reads the hero's full name followed by its level.
			Assert.Equal(team.Select(h => h.FullName + " " + h.Level), window.HeroesList.Take(team.Count).Select(c => c.ClassLabel.text + " " + c.LevelLabel.text));
		}
	}

	[Fact]
	public void RenameKeepsToFourToEighteenLetters() {
		using (Game game = new Game()) {
			Interface.Instance.OpenMyProfile();
			ProfileWindow window = Interface.Instance.PlayerWindow.GetComponent<ProfileWindow>();
			string before = User().name;
			// Three letters, a '#' and nineteen letters are all refused, so the name stays as it
			// was until the nine-letter name is accepted.
			foreach (string name in new[] { "Abc", "Bad#Name", "Abcdefghijklmnopqrs", "Ravenhold" }) {
				window.NameInput.text = name;
				window.OnNameChange(name);
				Answered(game, "user_set_name");
				Assert.Equal(name == "Ravenhold" ? name : before, User().name);
			}
			// the profile opened again shows the new name without a new start
			Interface.Instance.OpenMyProfile();
			Assert.Equal(User().name, window.NameInput.text);
			// a name holding the word "error" is an answer like any other
			window.NameInput.text = "Terrorbane";
			window.OnNameChange("Terrorbane");
			Answered(game, "user_set_name");
			Interface.Instance.OpenMyProfile();
			Assert.Equal(User().name, window.NameInput.text);
		}
	}

	[Fact]
	public void SettingsKeepTheVolumesAndTheLanguageRedrawsTheTexts() {
		using (Game game = new Game()) {
			Interface.Instance.OpenSettingWindow();
			SettingWindow window = SettingWindow.Instance;
			window.SoundSlider.value = 0.25f;
			window.MusicSlider.value = 0.5f;
			window.SwitchMusic();
			// Saved in PlayerPrefs; switching the music off saves its volume as 0.
			Assert.Equal(0.25f, PlayerPrefs.GetFloat("SoundVolume"));
			Assert.Equal(0f, PlayerPrefs.GetFloat("MusicVolume"));

			window.PressLanguage();
			game.Until(() => Active<LanguageCard>().Count > 1, "languages");
			// Runs a tenth of a second after the cards appear, before one is pressed.
			game.Run(0.1f);
			Active<LanguageCard>().First(c => Storage.Instance.GetLanguageKey(c.Code) == "ru").Press();
			string quest = (string)JObject.Parse(File.ReadAllText(Path.Combine(Game.Server.DataFolder, "locale", "ru.json")))["phrases"]["Menu_Button_Quest"];
			// The quest label must switch to the Russian phrase for Menu_Button_Quest, read from
			// the server's data folder.
			game.Until(() => MainStatusPanel.Instance.QuestLabel.text == quest, "texts in Russian");
		}
	}

	[Fact]
	public void CheatSetsTheResourcesAndARaisedLevelShowsTheLevelWindow() {
		using (Game game = new Game()) {
			Interface.Instance.PressConsole();
			Assert.True(ServerController.Instance.ConsoleWindow.activeSelf);
			ServerController.Instance.SetResources(2, 5000, 70, 30, 40, 20);
			Answered(game, "user_set_cheat");
			// The cheat sets level 2 and these resources on the server.
			Assert.Equal(new[] { 5000, 70, 30, 40, 20 }, new[] { User().gold, User().gems, User().magic_dust, User().quest_points, User().training_points });
			game.Until(() => MainStatusPanel.Instance.GoldLabel.text == "5000" && MainStatusPanel.Instance.CrystalLabel.text == "70", "resources shown");

			// Reopening the main scene shows the level-up window for level 2, with the gold from
			// exp_level's level 2 row.
			MainController.Instance.OpenMainScene();
			LevelWindow level = Interface.Instance.LevelUpWindow.GetComponent<LevelWindow>();
			Assert.True(level.gameObject.activeSelf);
			Assert.Equal("2", level.LevelLabel.text);
			Assert.Equal((string)Row("exp_level", 2, "level")["gold"], level.GoldLabel.text);

			// the quest timers reset: the quest points due under the limit come at once and the quest window shows them
			ServerController.Instance.SetResources(2, 5000, 70, 30, 0, 20);
			Answered(game, "user_set_cheat");
			ServerController.Instance.ResetQuestTimers();
			game.Until(() => Player.Instance.QuestPoints == Player.MaxQuestPoints, "quest points at the limit");
			Interface.Instance.openQuestWindow();
			Answered(game, "quest_update");
			// The label reads the server's points over Player.MaxQuestPoints.
			Assert.Equal(User().quest_points + "/" + Player.MaxQuestPoints, QuestWindow.Instance.PointsLabel.text);
		}
	}
}
