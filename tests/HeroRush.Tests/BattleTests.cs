/*
 * Integration tests that drive the game client against the in-process GameServer through a Game
 * harness, each inside its own using block. Helpers start a debug battle, give the player's heroes
 * fixed stats on the server and carry them to the client by taking a hero out of the team and
 * back, and attack a map city by pressing it. Most waits go through game.Until with a description
 * of what is awaited, and some with a longer limit for whole battles. After that the tests check
 * FightController's pools, MainController's result flags, the result and report windows and the
 * server user's gold, gems, cities and events. Tests that need another starting state change the
 * server's user first and then call game.Start().
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Stores;
using UnityEngine;
using Xunit;

public class BattleTests {
	// A debug battle of team_size NPC heroes of the given power against the player's team, until it is fought
	static void DebugBattle(Game game, int teamSize, int power) {
		// The wait needs both the FightController instance and FightStarted, so callers can read
		// its pools as soon as this returns.
		MainController.Instance.LoadDebugBattle(teamSize, power);
		game.Until(() => FightController.Instance != null && FightController.FightStarted, "the fight");
	}

	// The player's heroes get these stats on the server; the team's answer to a hero taken out and put back brings
	// them to the game
	static void TrainTeam(Game game, GameServer.User user, int stat) {
		// All four stats of every server hero get the same value, but the client sees them only
		// once a team answer arrives.
		foreach (GameServer.Unit unit in user.units) {
			unit.strength = unit.agility = unit.intelect = unit.speed = stat;
		}
		// The first hero goes out and comes back, so the team is unchanged. Each step waits until
		// its command is ready again before the next one is sent.
		ServerController.Instance.FromTeam(user.units[0].id);
		game.Until(() => ServerController.Instance.IsCommandReady("unit_team_remove"), "out of the team");
		ServerController.Instance.ToTeam(user.units[0].id);
		game.Until(() => ServerController.Instance.IsCommandReady("unit_team_add"), "back in the team");
	}

	// A press on a city of the island (by its place in the island's list), then on its window's Attack: the battle
	// is fought to its result window and the server's answer to its finish. Gives the number of enemy heroes fought
	static int AttackCity(Game game, int index) {
		// The index counts only the active buildings, in the order Engine.FindAll gives them.
		Engine.FindAll<Building>().Where(b => b.gameObject.activeInHierarchy).ElementAt(index).OnPress();
		game.Until(() => Interface.Instance.CityCaptureWindow.activeSelf, "the city window");
		CityBattleWindow.Instance.Attack();
		game.Until(() => FightController.Instance != null && FightController.FightStarted, "the battle", 60);
		// The count is read right after the fight starts. The pools still hold dead heroes later,
		// as the Alive filters in other tests show.
		int enemies = FightController.Instance.EnemyPool.Count;
		game.Until(() => Interface.Instance.CityResultWindow.activeSelf, "the result window", 60);
		// Both finish commands are awaited because the same press can fight a capture or a riot,
		// as LostBattleRaisesARiotThatABattlePutsDown shows.
		game.Until(() => ServerController.Instance.IsCommandReady("city_capture_finish") && ServerController.Instance.IsCommandReady("event_revolt_finish"), "the finish's answer");
		return enemies;
	}

	/// <summary>
	/// Sums "count" over the row's "npcs" array, for example counts 2 and 1 give 3. It is used for
	/// both city rows and event rows.
	/// </summary>
	static int NPCCount(JObject city) {
		return city["npcs"].Sum(n => (int)n["count"]);
	}

	[Fact]
	public void DebugBattleIsFoughtUntilOneSideHasNoHeroAlive() {
		using (Game game = new Game()) {
			DebugBattle(game, 2, 10);
			FightController fight = FightController.Instance;
			Assert.Equal(2, fight.EnemyPool.Count);
			Assert.Equal(Player.Instance.GetBattleHeroes().Count, fight.FriendsPool.Count);
			game.Until(() => MainController.BattleFinished, "the battle's end", 60);
			Assert.Equal(MainController.BattleResult == 1 ? 0 : 1, fight.EnemyPool.Count(h => h.Alive));
			// The friends' side has a hero alive exactly when the result is 1, a win.
			Assert.Equal(MainController.BattleResult == 1 ? 1 : 0, fight.FriendsPool.Count(h => h.Alive) > 0 ? 1 : 0);

			game.Until(() => Interface.Instance.ResultWindow.activeSelf, "the result window");
			// Once the result window shows, the fight object is gone and InBattle is false. The
			// local fight still holds the pools for the report checks.
			Assert.True(FightController.Instance == null);
			Assert.False(MainController.InBattle);
			VictoryWindow result = Interface.Instance.ResultWindow.GetComponent<VictoryWindow>();
			Assert.Equal(MainController.BattleResult == 1, result.WinLabel.gameObject.activeInHierarchy);
			Assert.Equal(MainController.BattleResult != 1, result.LooseLabel.gameObject.activeInHierarchy);

			// The report lists each hero of both teams with the damage done
			Interface.Instance.ShowReportWindow();
			ReportWindow report = Interface.Instance.ReportWindow.GetComponent<ReportWindow>();
			Assert.Equal(fight.FriendsPool.Count, report.MyHeroesList.Count(c => c.gameObject.activeSelf));
			Assert.Equal(2, report.EnemyHeroesList.Count(c => c.gameObject.activeSelf));
			Assert.Equal("" + BattleController.Instance.GetAnalytic(0, 1).Damage, report.EnemyHeroesList[0].DamageLabel.text);
		}
	}

	[Fact]
	public void CityIsCapturedAfterAWinAndNotAfterALoss() {
		using (Game game = new Game()) {
			GameServer.User user = Game.Server.FindUser(ServerController.UserID);
			// The first city of the first island is attacked, and the second city's status shows
			// whether capturing the first one opens it.
			JObject row = (JObject)Game.Server.Static["islands"][0]["cities"][0];
			int nextID = (int)Game.Server.Static["islands"][0]["cities"][1]["id"];
			int gold = user.gold;

			// Stat 1 makes the team lose the first attack.
			TrainTeam(game, user, 1);
			// the game's log, where the achievements go
			StringWriter log = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(log);
			// The finally puts Console.Out back even when a wait inside AttackCity fails, so later
			// output does not go into this test's log.
			try { AttackCity(game, 0); } finally { Console.SetOut(console); }
			City city = WorldController.Instance.GetCity((int)row["id"]);
			City next = WorldController.Instance.GetCity(nextID);
			Assert.Equal(0, MainController.BattleResult);
			Assert.True(CityResultWindow.Instance.LooseBack.activeSelf);
			Assert.False(CityResultWindow.Instance.RewardPanel.activeSelf);
			Assert.False(CityResultWindow.Instance.GoldLabel.gameObject.activeInHierarchy);
			Assert.False(CityResultWindow.Instance.WinLabel.gameObject.activeInHierarchy);
			// Even a lost attack costs the occupation price, for example 1000 gold and price 100
			// leave 900.
			Assert.Equal(gold - (int)row["occupation_price"], user.gold);
			Assert.Equal(0, user.cities[0].owned + user.cities[0].under_attack);
			Assert.False(city.Owned);
			// The next city stays not available while the first one is not captured.
			Assert.Equal(BuildingStatus.NotAvaliable, next.Status);
			Assert.DoesNotContain("LIBERATOR", log.ToString());

			// Stat 100 makes the second attack a win, and gold is read again after the first
			// attack's cost.
			TrainTeam(game, user, 100);
			gold = user.gold;
			Assert.Equal(NPCCount(row), AttackCity(game, 0));
			city = WorldController.Instance.GetCity(city.ID);
			next = WorldController.Instance.GetCity(nextID);
			Assert.Equal(1, MainController.BattleResult);
			Assert.True(CityResultWindow.Instance.RewardPanel.activeSelf);
			Assert.Equal((string)row["reward_gold"], CityResultWindow.Instance.GoldLabel.text);
			Assert.Equal((string)row["reward_crystals"], CityResultWindow.Instance.CryLabel.text);
			Assert.Equal((string)row["reward_xp"], CityResultWindow.Instance.ExpLabel.text);
			Assert.Equal(1, user.cities[0].owned);
			// Both the price and the reward show up, for example 900, price 100 and reward 300
			// give 1100.
			Assert.Equal(gold - (int)row["occupation_price"] + (int)row["reward_gold"], user.gold);
			// The client's status panel must show the same gold as the server.
			Assert.Equal(user.gold.ToString(), StatusPanel.Instance.GoldLabel.text);
			Assert.True(city.Owned);
			Assert.Equal(BuildingStatus.Captured, city.Status);
			Assert.Equal(BuildingStatus.Avaliable, next.Status);
		}
	}

	[Fact]
	public void ReportOfASideThatDealtNoDamageShowsAnEmptyBar() {
		using (Game game = new Game()) {
			// A team at stat 100 against one enemy of power 1, so the player's side wins.
			TrainTeam(game, Game.Server.FindUser(ServerController.UserID), 100);
			DebugBattle(game, 1, 1);
			// the enemy makes no decision, so it never strikes
			FightController.Instance.EnemyPool.ForEach(h => h.CancelInvoke("MakeDecision"));
			game.Until(() => Interface.Instance.ResultWindow.activeSelf, "the result window", 60);
			Interface.Instance.ShowReportWindow();
			ReportWindow report = Interface.Instance.ReportWindow.GetComponent<ReportWindow>();
			Assert.Equal("0", report.EnemyHeroesList[0].DamageLabel.text);
			// An enemy that dealt no damage shows exactly 0 both on its label and on its bar.
			Assert.Equal(0f, report.EnemyHeroesList[0].HealthBar.Fill.fillAmount);
		}
	}

	[Fact]
	public void SpellPressedInBattleChangesItsTargetsHealth() {
		using (Game game = new Game()) {
			DebugBattle(game, 1, 10);
			MagicSkill lightning = BattleInterface.Instance.SkillList.First(s => s.ID == 1);
			MagicSkillStat stat = lightning.GetSkillStat();
			HeroAI target = FightController.Instance.EnemyPool[0];
			// With the heroes paused, only the spell can change the target's health.
			FightController.Instance.PauseHeroes(true);

			// The counter is not charged yet, so the press does nothing and health stays full
			// after half a second.
			lightning.Press();
			game.Run(0.5f);
			Assert.Equal(target.MaximumHP, target.Health);

			// Raising counter 4 by exactly the activation price fills the skill button to 1.
			FightController.Instance.IncreaseCounter(4, stat.ActivationPrice);
			Assert.Equal(1f, lightning.Fill.fillAmount);
			lightning.Press();
			game.Until(() => target.Health < target.MaximumHP, "the spell's hit");
			// The hit takes exactly stat.Power. The label shows health and maximum cut to ints,
			// and the cast empties counter 4 back to 0.
			Assert.Equal(target.MaximumHP - stat.Power, target.Health);
			Assert.Equal((int)target.Health + "/" + (int)target.MaximumHP, BattleInterface.Instance.Hp2Status.text);
			Assert.Equal(0f, FightController.Instance.getCounter(4).Amount);
		}
	}

	[Fact]
	public void PauseAndResumeKeepTheDeadDead() {
		using (Game game = new Game()) {
			DebugBattle(game, 2, 10);
			HeroAI dying = null;
			// The lambda stores the first hero found in the Dying state, so the loop ends with it
			// in dying.
			game.Until(() => (dying = FightController.Instance.AllHeroesPool.Values.FirstOrDefault(h => h.CurrentState == HeroState.Dying)) != null, "a hero dying", 60);
			FightController.Instance.PauseHeroes(true);
			game.Run(0.5f);
			FightController.Instance.PauseHeroes(false);
			// Resuming must not put the dying hero back into Wait. It must go on to Disappear,
			// dead and with its object inactive.
			Assert.NotEqual(HeroState.Wait, dying.CurrentState);
			game.Until(() => dying.CurrentState == HeroState.Disappear, "the dead hero gone");
			Assert.False(dying.Alive);
			Assert.False(dying.gameObject.activeSelf);
		}
	}

	[Fact]
	public void StunnedHeroPausedAndResumedIsNoLongerFrozen() {
		using (Game game = new Game()) {
			DebugBattle(game, 2, 10);
			HeroAI stunned = null;
			game.Until(() => (stunned = FightController.Instance.AllHeroesPool.Values.FirstOrDefault(h => h.CurrentState == HeroState.Stun)) != null, "a hero stunned", 60);
			FightController.Instance.PauseHeroes(true);
			game.Run(0.5f);
			FightController.Instance.PauseHeroes(false);
			// After resume, the stunned hero's material must have _MixValue back at 0f.
			Assert.Equal(0f, stunned.GetComponent<AnimationContainer>().HeroAnimation.GetComponent<MeshRenderer>().material.GetFloat("_MixValue"));
		}
	}

	[Fact]
	public void BackRowHeroIsPlacedInTheBackRow() {
		using (Game game = new Game()) {
			DebugBattle(game, 1, 10);
			FightController fight = FightController.Instance;
			// Single needs exactly one battle hero of basic class 4, which a new player has
			// because registration gives heroes of classes 1 and 4.
			Hero archer = Player.Instance.GetBattleHeroes().Single(h => h.BasicClass == 4);
			// the place is drawn at random: sorted again and again, it never falls in the front row
			for (int i = 0; i < 40; i++) {
				fight.SortHeroes(0);
				Assert.InRange(fight.LeftPositions.IndexOf(fight.GetPosition(0, archer)), 0, 2);
			}
		}
	}

	[Fact]
	public void HitsFollowTheDodgeAndCritTables() {
		using (Game game = new Game()) {
			DebugBattle(game, 1, 10);
			FightController fight = FightController.Instance;
			HeroAI attacker = fight.FriendsPool[0], target = fight.EnemyPool[0];
			Hero a = attacker.GetHeroProfile();
			// CritTable and DodgeTable are keyed by "attackerID.targetID".
			string key = attacker.ID + "." + target.ID;
			// The stored chances must match a fresh calculation for the same pair.
			Assert.Equal(fight.CalculateCritChance(attacker, target), fight.GetCritChance(attacker.ID, target.ID));
			Assert.Equal(fight.CalculateDodgeChance(attacker, target), fight.GetDodgeChance(attacker.ID, target.ID));
			Assert.InRange(fight.CritTable[key], 0f, 0.7f);
			Assert.InRange(fight.DodgeTable[key], 0f, a.getDodgeLimit());

			// A weapon built by hand with the attacker's AttackPower, owned by the attacker and of
			// the Magic type, so each hit can be checked against the tables set just before it.
			Weapon weapon = new GameObject("Weapon").AddComponent<Weapon>();
			weapon.SetStats(new WeaponStat(a.AttackPower));
			weapon.SetOwner(0, attacker.ID);
			weapon.Type = (int)AttackType.Magic;
			float health = target.Health;
			// A dodge chance of 1 makes the hit miss and leaves health unchanged.
			fight.DodgeTable[key] = 1f;
			target.HitByWeapon(weapon);
			Assert.Equal(health, target.Health);

			// With no dodge and no crit, the hit takes AttackPower in full.
			fight.DodgeTable[key] = 0f;
			fight.CritTable[key] = 0f;
			target.HitByWeapon(weapon);
			Assert.Equal(health - a.AttackPower, target.Health);

			health = target.Health;
			// A crit chance of 1 makes the hit take CritPower instead.
			fight.CritTable[key] = 1f;
			target.HitByWeapon(weapon);
			Assert.Equal(health - a.CritPower, target.Health);
		}
	}

	[Fact]
	public void SiegeEventOnTheMapIsFoughtAndItsWinPaysItsReward() {
		using (Game game = new Game()) {
			GameServer.User user = Game.Server.FindUser(ServerController.UserID);
			TrainTeam(game, user, 100);
			int gold = user.gold, gems = user.gems;
			EventObject siege = Engine.FindAll<EventObject>().Single(e => e.gameObject.activeInHierarchy && e.Type == TypeOfEvent.Siege);
			// Type 3 is the siege type, and its row gives the NPC count and the reward checked
			// below.
			JObject row = (JObject)Game.Server.Static["events"].First(e => (int)e["type"] == 3);
			siege.OnPress();
			game.Until(() => FightController.Instance != null && FightController.FightStarted, "the battle", 60);
			Assert.Equal(NPCCount(row), FightController.Instance.EnemyPool.Count);
			game.Until(() => Interface.Instance.ResultWindow.activeSelf, "the result window", 60);
			Assert.Equal(1, MainController.BattleResult);
			// The reward is checked only after both the finish answer and the removal of the
			// server's event, which follow the result window.
			game.Until(() => ServerController.Instance.IsCommandReady("event_siege_finish") && user.events.Count(e => e.event_id == (int)row["id"]) == 0, "event_siege_finish");
			Assert.Equal(gold + (int)row["gold"], user.gold);
			Assert.Equal(gems + (int)row["crystals"], user.gems);
			VictoryWindow result = Interface.Instance.ResultWindow.GetComponent<VictoryWindow>();
			Assert.Equal((string)row["gold"], result.QuestRewardPanel.GetComponent<RewardPanel>().Reward1.text);
			// The won siege then leaves the map.
			game.Until(() => !siege.gameObject.activeInHierarchy, "the siege off the map");
		}
	}

	[Fact]
	public void AttackWithNoHeroInTheTeamShowsTheMessageAndStartsNothing() {
		using (Game game = new Game()) {
			GameServer.User user = Game.Server.FindUser(ServerController.UserID);
			// No hero is in the team before game.Start(), so the session begins with an empty
			// team.
			user.units.ForEach(u => u.in_team = 0);
			game.Start();
			Engine.FindAll<Building>().First(b => b.gameObject.activeInHierarchy).OnPress();
			CityBattleWindow.Instance.Attack();
			WarningWindow message = Interface.Instance.MessageWindows[0];
			Assert.True(message.gameObject.activeSelf);
			Assert.Equal(TextController.Instance.getText("msg.team.4"), message.MessageLabel.text);
			// city_capture_start is still reported ready after the refused attack.
			Assert.True(ServerController.Instance.IsCommandReady("city_capture_start"));

			// nor does a siege event start its battle
			message.gameObject.SetActive(false);
			Engine.FindAll<EventObject>().Single(e => e.gameObject.activeInHierarchy && e.Type == TypeOfEvent.Siege).OnPress();
			Assert.Equal(TextController.Instance.getText("msg.team.4"), message.MessageLabel.text);
			Assert.True(message.gameObject.activeSelf);
			Assert.False(MainController.InBattle);
		}
	}

	[Fact]
	public void LostBattleRaisesARiotThatABattlePutsDown() {
		using (Game game = new Game()) {
			GameServer.User user = Game.Server.FindUser(ServerController.UserID);
			JObject row = (JObject)Game.Server.Static["islands"][0]["cities"][0];
			// The first city is made owned before the session starts, so the client sees it as
			// captured.
			user.cities[0].owned = 1;
			game.Start();
			TrainTeam(game, user, 1);
			// Losing an attack on the second active city sets under_revolt on the first, owned
			// city.
			AttackCity(game, 1);
			Assert.Equal(0, MainController.BattleResult);
			Assert.Equal(1, user.cities[0].under_revolt);

			// the riot shows in the same session, and its end
			City city = WorldController.Instance.GetCity((int)row["id"]);
			game.Until(() => city.Status == BuildingStatus.Riot, "the riot on the map");
			Assert.True(city.UnderRevolt);
			TrainTeam(game, user, 100);
			int gold = user.gold;
			// The rioting city is pressed again, and it fights a Riot battle against the city's
			// NPCs.
			Assert.Equal(NPCCount(row), AttackCity(game, 0));
			Assert.Equal(BattleType.Riot, MainController.CurrentBattle);
			Assert.Equal(1, MainController.BattleResult);
			game.Until(() => user.cities[0].under_revolt == 0, "the riot put down");
			Assert.Equal(1, user.cities[0].owned);
			game.Until(() => city.Status == BuildingStatus.Captured, "the riot's end on the map");
			// Putting the riot down pays the city's gold_income once, and the result window shows
			// that amount.
			Assert.Equal(gold + (int)row["gold_income"], user.gold);
			Assert.Equal((string)row["gold_income"], CityResultWindow.Instance.GoldLabel.text);
			Assert.True(CityResultWindow.Instance.WinBack.activeSelf);
		}
	}
}
