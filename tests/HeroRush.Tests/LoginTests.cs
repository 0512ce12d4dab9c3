/*
 * Tests the client's login against a test server whose user records the tests read and change
 * directly. The tests cover first registration and naming, a second start, a saved id the server
 * does not know, server failures, and the opening tutorial. Each test opens a Game in a using
 * block and checks that the client's singleton windows and labels show the same values as the
 * server's record for that user. `game.Until` waits on a condition, and `game.Start` launches the
 * client again against the same server state.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class LoginTests {
	[Fact]
	public void NewPlayerRegistersLogsInAndSeesTheMainScreen() {
		// A fresh Game has already registered a user and saved its id, so that id finds a server
		// record and the faction flag window is waiting for a choice.
		using (Game game = new Game()) {
			GameServer.User user = Game.Server.FindUser(ServerController.UserID);
			Assert.NotNull(user);
			Assert.Equal(user.gold.ToString(), MainStatusPanel.Instance.GoldLabel.text);
			Assert.Equal(user.gems.ToString(), MainStatusPanel.Instance.CrystalLabel.text);
			Assert.Equal(user.units.Count, Player.Instance.getHeroesCount());
			Assert.True(Interface.Instance.FlagWindow.activeSelf);
			Assert.True(MapController.MapLoaded);

			FlagWindow flags = Interface.Instance.FlagWindow.GetComponent<FlagWindow>();
			// Choosing flag 3 and pressing Next must give the user faction 3 and a name from the
			// client's random name list. The name arrives later, so the test waits for a non-empty
			// name before asserting.
			flags.SetFlag(3);
			flags.Next();
			game.Until(() => user.name.Length > 0, "name set");
			Assert.Equal(3, user.faction_id);
			Assert.Contains(user.name, ServerController.Instance.RandomNames);
			Assert.True(TutorialController.InProgress);
		}
	}

	[Fact]
	public void SecondStartLogsInAsTheSavedPlayer() {
		using (Game game = new Game()) {
			// The id saved on the first run must be reused on restart, so the user logs in again
			// instead of registering a second time.
			int id = ServerController.UserID;
			game.Start();
			Assert.Equal(id, ServerController.UserID);
			Assert.Equal(Game.Server.FindUser(id).gold.ToString(), MainStatusPanel.Instance.GoldLabel.text);
		}
	}

	[Fact]
	public void UnknownSavedPlayerIsRegisteredAnewAndUnreachableServerShowsMaintenance() {
		using (Game game = new Game()) {
			// The saved id is stored as Base64 of its UTF-8 digits. 987654 matches no server user,
			// so the start has to register a new one with a different id.
			PlayerPrefs.SetString("user_id", Convert.ToBase64String(Encoding.UTF8.GetBytes("987654")));
			game.Start();
			Assert.NotEqual(987654, ServerController.UserID);
			Assert.NotNull(Game.Server.FindUser(ServerController.UserID));

			// With the URL pointing where nothing answers, a ping must end in the maintenance
			// window, leave the ping command marked as answered, and hide the loading animation.
			ServerController.ServerURL = "http://127.0.0.1:9";
			ServerController.Instance.Ping();
			game.Until(() => Interface.Instance.MaintanceWindow.activeSelf, "maintenance window");
			Assert.True(ServerController.Instance.IsCommandReady("ping"));
			Assert.False(Interface.Instance.LoadingAnimation.activeSelf);
		}
	}

	[Fact]
	public void FailedStaticDownloadKeepsTheSavedStaticData() {
		using (Game game = new Game()) {
			// The copy saved by the earlier static download is read first; a failed download must
			// leave the file's text unchanged.
			string saved = OnlineBuffer.OpenTextFile("StaticData.json");
			ServerController.ServerURL = "http://127.0.0.1:9";
			ServerController.Instance.UpdateStaticData();
			game.Until(() => Interface.Instance.MaintanceWindow.activeSelf, "maintenance window");
			Assert.Equal(saved, OnlineBuffer.OpenTextFile("StaticData.json"));
		}
	}
}

public class TutorialTests {
	[Fact]
	public void TutorialLeadsTheNewPlayerThroughTheTeamToTheFirstBattle() {
		// Each tutorial step moves on through a UI action: step 1 is finished directly, a hero
		// leaves the team for step 2, a hero returns for step 3, the first visible building opens
		// step 5, attacking reaches step 6, and casting a spell lets the battle run to step 7.
		using (Game game = new Game()) {
			Interface.Instance.FlagWindow.GetComponent<FlagWindow>().Next();
			TutorialController tutorial = TutorialController.Instance;
			Assert.Equal(1, TutorialController.Step);
			tutorial.FinishStep(1);
			HeroCard card = HeroPanel.Instance.CardList[1];
			card.FromTeam();
			game.Until(() => Player.Instance.getTeamCount() == 1, "a hero out of the team");
			Assert.Equal(2, TutorialController.Step);
			HeroPanel.Instance.CardList.First(c => c.CurrentHero != null && !c.CurrentHero.isChoosen).ToTeam();
			Assert.Equal(3, TutorialController.Step);
			game.Until(() => Player.Instance.getTeamCount() == 2, "the hero back in the team");
			tutorial.FinishStep(3);

			Engine.FindAll<Building>().First(b => b.gameObject.activeInHierarchy).OnPress();
			Assert.Equal(5, TutorialController.Step);
			Interface.Instance.CityCaptureWindow.GetComponent<CityBattleWindow>().Attack();
			game.Until(() => TutorialController.Step == 6, "the spell step");
			Assert.True(tutorial.TutorialWindows[5].gameObject.activeSelf);
			BattleInterface.Instance.SkillList[0].Press();
			Assert.False(tutorial.AllTutorial.activeSelf);
			// The whole battle is fought, so this wait gets 120 as its third argument, larger than
			// the 60 used for other battles.
			game.Until(() => TutorialController.Step == 7, "the battle's end", 120f);
			Assert.True(Interface.Instance.CityResultWindow.activeSelf);
			Assert.Equal(TextController.Instance.getText("Tutorial7.Description"), tutorial.TutorialWindows[6].MessageText.text);
		}
	}
}
