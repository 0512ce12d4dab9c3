/*
 * Tests the four science kinds (general, stat, unit and battle) against the server's static JSON.
 * They cover upgrades, choices, refusals and the effects on heroes, hires, taxes and spells.
 * Resources are set with the debug cheat command, then sciences are taken either through their
 * windows or by calling ServerController directly, and each answer is awaited. Expected prices,
 * names and bonuses are read from the server's static data with Up. Refused compares a snapshot of
 * the server and client state before and after a command.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class SciencesTests {
	static JObject Static { get { return Game.Server.Static; } }

	// The upgrade of a science section with this id
	static JToken Up(string section, string list, int id) {
		// Flattens the `list` array of every block in the section and returns the entry with this
		// id. First throws if the id is absent.
		return Static[section].SelectMany(b => b[list]).First(x => (int)x["id"] == id);
	}

	// Waits for the answer to a command the game sent
	static void Answer(Game game, string cmd) {
		game.Until(() => ServerController.Instance.IsCommandReady(cmd), cmd);
	}

	// The player's level and resources set by the debug tools, as the example does
	static GameServer.User Cheat(Game game, int level, int gold, int gems, int dust) {
		ServerController.Instance.SetResources(level, gold, gems, dust, 10, 10);
		Answer(game, "user_set_cheat");
		return Game.Server.FindUser(ServerController.UserID);
	}

	// The server's state of the player's resources and sciences
	static string State(GameServer.User u) {
		return u.Model() + string.Join(",", u.science_common) + ";" + string.Join(",", u.science_skill) + ";"
			+ u.UnitSciences() + u.FightSciences();
	}

	// A command refused: nothing changes on the server nor in the game
	static void Refused(Game game, GameServer.User u, string cmd, Action send) {
		string before = State(u);
		int gold = Player.Instance.Gold, gems = Player.Instance.Crystals, dust = Player.Instance.MagicDust;
		send();
		Answer(game, cmd);
		Assert.Equal(before, State(u));
		Assert.Equal(new[] { gold, gems, dust }, new[] { Player.Instance.Gold, Player.Instance.Crystals, Player.Instance.MagicDust });
	}

	[Fact]
	public void EachScienceIsUpgradedInItsWindowForItsPrice() {
		using (Game game = new Game()) {
			// Level 17 and ample resources are set up front.
			GameServer.User u = Cheat(game, 17, 5000, 2000, 500);

			Interface.Instance.OpenScienceSelect();
			ScienceTypeCard[] types = Interface.Instance.ScienceSelectWindow.GetComponentsInChildren<ScienceTypeCard>();
			types.First(t => t.Science == ScienceType.General).Press();
			ScienceGeneral general = ScienceGeneral.Instance;
			JToken barracks = Up("science", "upgrades", 1);
			Assert.Equal(TextController.Instance.getText((string)barracks["name"]), general.SkillLabel.text);
			Assert.Equal((string)barracks["price"], general.UpgradePrice.text);
			general.Upgrade();
			Answer(game, "science_common_upgrade");
			// Upgrading general science 1 must charge its gold price on the server and show the
			// same amount on the client; reopening the window then shows upgrade 2.
			Assert.Equal(5000 - (int)barracks["price"], u.gold);
			Assert.Equal(u.gold, Player.Instance.Gold);
			general.Close();
			Interface.Instance.OpenScienceGeneral();
			Assert.Equal(TextController.Instance.getText((string)Up("science", "upgrades", 2)["name"]), general.SkillLabel.text);
			general.Close();

			Interface.Instance.OpenStatScience();
			StatCard strength = Interface.Instance.StatScienceWindow.GetComponent<StatScienceWindow>().StrSkill;
			strength.UpgradeStat();
			Answer(game, "science_skill_upgrade");
			JToken stat = Up("science_skill", "upgrades", 1);
			// The label shows (1 + bonus) × 100 truncated to an int. For example, a bonus of 0.25
			// gives "+125 %".
			Assert.Equal("+" + (int)((1f + (float)stat["bonus"]) * 100f) + " %", strength.BonusLabel.text);
			Assert.Equal((string)Up("science_skill", "upgrades", 2)["price"], strength.CrystalsLabel.text);
			Assert.Equal(2000 - (int)stat["price"], Player.Instance.Crystals);
			// After the upgrade, no visible stat card may be left with an empty name.
			Assert.DoesNotContain(Engine.FindAll<StatCard>(), c => c.gameObject.activeInHierarchy && c.StatName.text.Length == 0);
			Interface.Instance.CloseStatSciece();

			Interface.Instance.OpenScienceSkills();
			game.Run(0.1f);
			SkillCard pair = (SkillCard)ScienceSkillList.Instance.CardList[0];
			Assert.True(pair.UnlockButton.activeSelf);
			// The press is routed through `Engine.Pointed`, so it is set to the unlock button for
			// the press and cleared afterwards.
			Engine.Pointed = pair.UnlockButton;
			pair.Press();
			Engine.Pointed = null;
			Answer(game, "science_unit_upgrade");
			Assert.True(pair.Opened);
			Assert.False(pair.UnlockButton.activeSelf);
			Assert.Equal(u.gems, Player.Instance.Crystals);
			// Crystals have paid for both the stat upgrade and the first unit science.
			Assert.Equal(2000 - (int)stat["price"] - (int)Up("science_unit", "upgrades", 1)["price"], u.gems);
			ScienceSkillList.Instance.OnButtonSelect(2);
			Answer(game, "science_unit_choice");
			// Selecting button 2 must upgrade only the second skill of the pair and mark the lower
			// button as selected.
			Assert.True(pair.skill2.Upgraded && !pair.skill1.Upgraded);
			Assert.True(pair.ButtonDown.Selected);
			Interface.Instance.CloseScienceSkills();

			Interface.Instance.OpenBattleSciece();
			game.Run(0.1f);
			BattleScienceWindow spells = BattleScienceWindow.Instance;
			JToken lightning2 = Up("science_fight", "skills", 2);
			Assert.Equal((string)lightning2["dust"], spells.PriceLabel.text);
			spells.UpgradeScience();
			Answer(game, "science_fight_upgrade");
			// Upgrading lightning takes it to level 2, whose dust price was the one shown, and
			// choosing the right branch makes the server store choice 2.
			Assert.EndsWith(": 2", spells.LevelLabel.text);
			Assert.Equal((500 - (int)lightning2["dust"]).ToString(), spells.MagicDustLabel.text);
			Assert.Equal(u.magic_dust, Player.Instance.MagicDust);
			spells.ScienceList[0].SelectRight();
			Answer(game, "science_fight_choice");
			Assert.Equal(2, u.fight_sciences.First(f => f.branch_id == 1).choice);
			Assert.Contains("power " + lightning2["spell2_damage"] + ",", spells.SkillDesc1.text);
		}
	}

	[Fact]
	public void AScienceIsTakenOnlyAtItsLevelInItsOrderForItsPrice() {
		using (Game game = new Game()) {
			ServerController sc = ServerController.Instance;
			GameServer.User u = Cheat(game, 3, 5000, 5000, 500);
			// At level 3, stat science 1 is taken once. The refusals that follow cover taking it
			// again, general 7, unit 1, battle 2 and general 2.
			sc.UpgradeStatScience(1);
			Answer(game, "science_skill_upgrade");
			Refused(game, u, "science_skill_upgrade", () => sc.UpgradeStatScience(1));
			Refused(game, u, "science_common_upgrade", () => sc.UpgradeGeneralScience(7));
			Refused(game, u, "science_unit_upgrade", () => sc.UpgradeUnitScience(1));
			Refused(game, u, "science_fight_upgrade", () => sc.UpgradeBattleScience(2));
			Refused(game, u, "science_common_upgrade", () => sc.UpgradeGeneralScience(2));

			// At level 10, unit 3 and battle 3 are still refused.
			u = Cheat(game, 10, 5000, 5000, 500);
			Refused(game, u, "science_unit_upgrade", () => sc.UpgradeUnitScience(3));
			Refused(game, u, "science_fight_upgrade", () => sc.UpgradeBattleScience(3));

			// With 100 gold, 100 gems and 10 dust, each of the four upgrades must be refused.
			u = Cheat(game, 10, 100, 100, 10);
			Refused(game, u, "science_common_upgrade", () => sc.UpgradeGeneralScience(1));
			Refused(game, u, "science_skill_upgrade", () => sc.UpgradeStatScience(1));
			Refused(game, u, "science_unit_upgrade", () => sc.UpgradeUnitScience(1));
			Refused(game, u, "science_fight_upgrade", () => sc.UpgradeBattleScience(2));

			u = Cheat(game, 10, 5000, 5000, 500);
			sc.UpgradeGeneralScience(1);
			Answer(game, "science_common_upgrade");
			sc.UpgradeUnitScience(1);
			Answer(game, "science_unit_upgrade");
			Assert.Equal(5000 - (int)Up("science", "upgrades", 1)["price"], Player.Instance.Gold);
			Assert.Equal(5000 - (int)Up("science_unit", "upgrades", 1)["price"], Player.Instance.Crystals);
			// Taking unit science 1 must leave server records with science ids 1 and 2.
			Assert.Equal(new[] { 1, 2 }, u.science_unit.Select(s => s.science_id));
			// After those upgrades, repeating general 1, taking unit 2, choosing unit science 0
			// and choosing fight branch 3 must all be refused.
			Refused(game, u, "science_common_upgrade", () => sc.UpgradeGeneralScience(1));
			Refused(game, u, "science_unit_upgrade", () => sc.UpgradeUnitScience(2));
			Refused(game, u, "science_unit_choice", () => sc.ChoiceUnitScience(0));
			Refused(game, u, "science_fight_choice", () => sc.ChoiceBattleScience(u.fight_sciences[0].id, 3));
		}
	}

	[Fact]
	public void GeneralScienceOpensHiresAndTrainingsAndRaisesTaxes() {
		using (Game game = new Game()) {
			GameServer.User u = Game.Server.FindUser(ServerController.UserID);
			u.level = 5;
			u.gold = 5000;
			// Owning the first city gives a base tax income; its gold_income from static data is
			// the expected hourly figure.
			u.cities[0].owned = 1;
			game.Start();
			int income = (int)Static["islands"][0]["cities"][0]["gold_income"];

			Interface.Instance.openHireWindow();
			HireCard town = Interface.Instance.HireWindow.GetComponentsInChildren<HireCard>().First(c => c.CurrentHire.ID == 2);
			Assert.False(town.IsUnlocked());
			Assert.Equal(TextController.Instance.getText((string)Up("science", "upgrades", 1)["name"]), town.NeedScienceLabel.text);
			Assert.False(TrainingController.Instance.IsTrainingUnlocked(7));
			Interface.Instance.OpenTaxesWindow();
			game.Until(() => TaxesWindow.Instance.GoldPerHour.text == "+ " + income, "taxes per hour");

			// General sciences 1 to 4 are taken in order; closing and reopening the hire window
			// reloads its cards.
			foreach (int id in new[] { 1, 2, 3, 4 }) {
				ServerController.Instance.UpgradeGeneralScience(id);
				Answer(game, "science_common_upgrade");
			}
			Interface.Instance.closeHireWindow();
			Interface.Instance.openHireWindow();
			Assert.All(Interface.Instance.HireWindow.GetComponentsInChildren<HireCard>(), c => Assert.True(c.IsUnlocked()));
			Assert.False(town.NeedScienceLabel.gameObject.activeInHierarchy);
			Assert.True(TrainingController.Instance.IsTrainingUnlocked(7));
			Interface.Instance.OpenTaxesWindow();
			float raise = (float)Up("science", "upgrades", 4)["reward_value"];
			// The raised tax is the income times 1 plus reward_value, truncated. For example, 100
			// with 0.2 gives "+ 120".
			game.Until(() => TaxesWindow.Instance.GoldPerHour.text == "+ " + (int)(income * (1 + raise)), "taxes per hour raised");
		}
	}

	[Fact]
	public void BattleScienceWindowDestroyedLeavesTheScienceUpdate() {
		using (Game game = new Game()) {
			Interface.Instance.OpenBattleSciece();
			game.Run(0.1f);
			// Unity destroys objects at the end of the frame, so the game runs briefly before the
			// delegate's invocation list is checked.
			UnityEngine.Object.Destroy(BattleScienceWindow.Instance.gameObject);
			game.Run(0.1f);
			Assert.DoesNotContain(ServerController.OnScienceUpdate.GetInvocationList(), d => d.Target is BattleScienceWindow);
		}
	}

	[Fact]
	public void StatUnitAndBattleSciencesRaiseHeroesAndSpells() {
		using (Game game = new Game()) {
			GameServer.User u = Cheat(game, 17, 5000, 2000, 500);
			ServerController sc = ServerController.Instance;
			GameServer.Unit unit = u.units.First(x => x.basic_class == 1);
			Hero hero = Player.Instance.GetBattleHeroes().First(h => h.ID == unit.id);
			Hero other = Player.Instance.GetBattleHeroes().First(h => h.ID != unit.id);
			Assert.Equal(unit.strength, hero.Strength);

			sc.UpgradeStatScience(1);
			Answer(game, "science_skill_upgrade");
			// Stat science 1 raises strength by its bonus, truncated. For example, 40 with a bonus
			// of 0.25 gives 50. Agility must stay unchanged.
			Assert.Equal((int)(unit.strength * (1 + (float)Up("science_skill", "upgrades", 1)["bonus"])), hero.Strength);
			Assert.Equal(unit.agility, hero.Agility);

			JToken skill = Up("science_unit", "upgrades", 1);
			int stat = (int)skill["stat_id"];
			float mine = hero.GetParameter(stat), theirs = other.GetParameter(stat);
			sc.UpgradeUnitScience(1);
			Answer(game, "science_unit_upgrade");
			// Upgrading the unit science alone must not change the parameter; only the choice
			// applies its value.
			Assert.Equal(mine, hero.GetParameter(stat));
			sc.ChoiceUnitScience(u.science_unit.First(s => s.science_id == 1).id);
			Answer(game, "science_unit_choice");
			Assert.Equal(mine + (float)skill["value"], hero.GetParameter(stat), 4);
			// The value is added to the chosen hero's parameter, within 4 decimal places, while
			// the second hero stays unchanged.
			Assert.Equal(theirs, other.GetParameter(stat));

			GameServer.FightScience lightning = u.fight_sciences.First(f => f.branch_id == 1);
			sc.UpgradeBattleScience(2);
			Answer(game, "science_fight_upgrade");
			sc.ChoiceBattleScience(lightning.id, 2);
			Answer(game, "science_fight_choice");
			// Spell stats are recomputed before reading them, so they reflect level 2 with branch
			// 2.
			MagicController.UpdateMagicSkills(true);
			MagicSkillStat spell = BalanceController.GetMagicStat(1);
			JToken level2 = Up("science_fight", "skills", 2);
			Assert.Equal((float)level2["spell2_damage"], spell.Power);
			Assert.Equal((int)level2["spell2_targets"], spell.TargetNumber);
			Assert.Equal((int)level2["spell2_price"], spell.ActivationPrice);
		}
	}
}
