/*
 * Exercises hero management through the client against the in-process server: hiring, the team
 * window, level and class upgrades, rarity, training, the premium shop, consuming and selling
 * heroes, buying a team slot and training points, and refused actions. Each test starts through
 * Play, which passes the flag window and waits for the player's name. Send wraps a press with a
 * wait for the named command's answer, after which tests compare server state from User() with the
 * client's Player and window labels. Where a test needs level, gold or crystals, it sets them
 * first through the user_set_cheat command.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Heroes: hire, team, upgrades, sale and use, the premium hero, slots, training points and the shops
public class HeroesTests {
	static GameServer.User User() {
		// The server's record of the logged-in user, so assertions check what the server holds.
		return Game.Server.FindUser(ServerController.UserID);
	}

	// A new player past the flag window, with the name it brings: an answer of that flow coming after a later press
	// would undo it
	static Game Play() {
		Game game = new Game();
		// Unlike the clan tests no flag is set before Next.
		Interface.Instance.FlagWindow.GetComponent<FlagWindow>().Next();
		game.Until(() => Player.Instance.Name.Length > 0, "the name");
		return game;
	}

	// Runs a press that sends a command, until its answer is in
	static void Send(Game game, string cmd, Action press) {
		press();
		// The press runs first, then frames until the command's answer is ready.
		game.Until(() => ServerController.Instance.IsCommandReady(cmd), cmd);
	}

	static T Window<T>(GameObject window) {
		return window.GetComponent<T>();
	}

	static string Message(int code) {
		// Asserts the window for the code is open, then joins its non-empty texts with "|", e.g. a
		// need-gold window gives its message text followed by the missing amount.
		WarningWindow w = Interface.Instance.GetMessageWindow(code);
		Assert.True(w.gameObject.activeSelf);
		return string.Join("|", w.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t.Length > 0));
	}

	// The team window's card of a hero
	static CardHeroTeam CardOf(int id) {
		// Finds the hero's index in Player's hero list and takes the TeamList card at that index,
		// so this relies on cards being in hero order.
		return TeamManager.Instance.TeamList[Enumerable.Range(0, Player.Instance.getHeroesCount()).First(i => Player.Instance.getHeroAtIndex(i).ID == id)];
	}

	static void ShowsGold(Game game) {
		// Waits until both status labels equal the server's gold and gems.
		game.Until(() => StatusPanel.Instance.GoldLabel.text == User().gold.ToString()
			&& StatusPanel.Instance.CrystalLabel.text == User().gems.ToString(), "resources shown");
	}

	[Fact]
	public void HireSearchesCandidatesAndTakesOne() {
		using (Game game = Play()) {
			GameServer.User user = User();
			int gold = user.gold;
			Interface.Instance.openHireWindow();
			game.Run(0.1f);
			// Pressing the first hire card pays its search price and opens the candidates window.
			HireCard village = (HireCard)HireWindow.Instance.CardList[0];
			village.Press();
			game.Until(() => Interface.Instance.HireResultWindow.activeSelf, "candidates");
			Assert.Equal(gold - village.CurrentHire.SearchPrice, user.gold);
			// The first cards' price labels, in order, match the server's candidates.
			Assert.Equal(user.candidates.Select(c => c.price.ToString()), HireResultWindow.Instance.CardArray.Take(user.candidates.Count).Select(c => c.PriceLabel.text));

			// Abandoning clears the candidates and returns to the hire window.
			Send(game, "unit_create_scout_abandon", HireResultWindow.Instance.NewHire);
			Assert.Empty(user.candidates);
			Assert.True(Interface.Instance.HireWindow.activeSelf);

			village.Press();
			game.Until(() => Interface.Instance.HireResultWindow.activeSelf, "candidates");
			// The second candidate: BuyHero opens a confirmation naming the hero, and Confirm
			// sends the select.
			GameServer.Unit chosen = user.candidates[1];
			gold = user.gold;
			HireResultWindow.Instance.CardArray[1].BuyHero();
			Assert.Contains(TextController.Instance.getText(chosen.name), Message(2));
			Send(game, "unit_create_scout_select", HireResultWindow.Instance.Confirm);
			Assert.Contains(chosen, user.units);
			Assert.Equal(gold - chosen.price, user.gold);
			Assert.Equal(1, user.heroes_hired);
			Assert.NotNull(Player.Instance.getHero(chosen.id));
			// The new hero's card shows the upper-cased text for its name.
			game.Until(() => HeroPanel.Instance.CardList.Any(c => c.CurrentHero != null && c.CurrentHero.ID == chosen.id
				&& c.NameLabel.text == TextController.Instance.getText(chosen.name).ToUpper()), "the new hero's card");
		}
	}

	[Fact]
	public void TeamWindowTakesAHeroOutAndPutsHimBack() {
		using (Game game = Play()) {
			GameServer.User user = User();
			Interface.Instance.OpenTeamWindow();
			TeamManager team = TeamManager.Instance;
			int id = Player.Instance.getHeroAtIndex(0).ID;
			// A function rather than a stored card, so the card is looked up again after each
			// change.
			Func<CardHeroTeam> card = () => CardOf(id);

			card().Press();
			Send(game, "unit_team_remove", team.ToTeam);
			Assert.Equal(0, user.Unit(id).in_team);
			// The count label reads TeamCount "/" TeamSlots from the server user.
			Assert.Equal(user.TeamCount + "/" + user.TeamSlots, team.CountLabel.text);
			Assert.False(card().TeamMark.activeSelf);

			card().Press();
			Send(game, "unit_team_add", team.ToTeam);
			Assert.Equal(1, user.Unit(id).in_team);
			Assert.Equal(user.TeamCount + "/" + user.TeamSlots, team.CountLabel.text);
			Assert.True(card().TeamMark.activeSelf);
		}
	}

	[Fact]
	public void TeamWindowOfFiveHeroesHasOnePage() {
		using (Game game = Play()) {
			// SetResources' third value is crystals: 150 pays for three premium hires, which with
			// the two starting heroes makes five.
			Send(game, "user_set_cheat", () => ServerController.Instance.SetResources(1, 0, 150, 0, 0, 0));
			for (int i = 0; i < 3; i++) {
				Send(game, "unit_create_donate", Window<HeroShop>(Interface.Instance.HeroShopWindow).GoldRecruit);
			}
			Interface.Instance.OpenTeamWindow();
			TeamManager.Instance.Next();
			// After Next, five active cards mean all five heroes fit one page.
			Assert.Equal(5, TeamManager.Instance.TeamList.Count(c => c.gameObject.activeSelf));
		}
	}

	// A hero at a class level with no class after it, shown after a hero who has two to choose from
	[Fact]
	public void ClassWindowOffersNoClassToAHeroAtTheLastOne() {
		using (Game game = Play()) {
			GameServer.Unit last = User().units[0];
			Branch branch = BalanceController.Instance.getBranch(last.basic_class);
			// The first unit is set, on the server record, to the class two steps past the
			// branch's start, level 20 and rarity 3, and the second unit to level 5.
			last.class_id = branch.GetNextClass(branch.GetNextClass(0, 0, out bool max).ID, 0, out max).ID;
			last.level = 20;
			last.rarity_id = 3;
			User().units[1].level = 5;
			// Start logs in again so the client loads the edited server values.
			game.Start();
			HeroWindow window = Window<HeroWindow>(Interface.Instance.HeroWindow);
			ClassWindow classes = Window<ClassWindow>(Interface.Instance.ClassWindow);
			// The second hero's class window, for comparison, shows an advance button.
			Interface.Instance.OpenHeroWindow(Player.Instance.getHero(User().units[1].id));
			window.ToSubclass();
			Assert.True(classes.AdvanceButton.activeSelf);
			classes.CloseWindow();

			Interface.Instance.OpenHeroWindow(Player.Instance.getHero(last.id));
			Assert.True(window.ClassButton.activeSelf);
			window.ToSubclass();
			// At the last class nothing is selected, the advance button is hidden and the first
			// class card is not shown.
			Assert.Null(classes.SelectedClass);
			Assert.False(classes.AdvanceButton.activeSelf);
			Assert.False(classes.CardList[0].gameObject.activeSelf);
		}
	}

	// Level up, class up, training and rarity, with the level cap and the class needed on the way
	[Fact]
	public void HeroLevelsTakesClassesTrainsAndRisesInRarity() {
		using (Game game = Play()) {
			GameServer.User user = User();
			// Level, gold and crystals are set high enough for the whole climb below.
			Send(game, "user_set_cheat", () => ServerController.Instance.SetResources(10, 20000, 2000, 0, 0, 20));
			Hero hero = Player.Instance.getBattleHero(0);
			GameServer.Unit unit = user.Unit(hero.ID);
			HeroWindow window = Window<HeroWindow>(Interface.Instance.HeroWindow);
			ClassWindow classes = Window<ClassWindow>(Interface.Instance.ClassWindow);
			Interface.Instance.OpenHeroWindow(hero);

			// A class up sent directly at this point is answered, and the unit stays on the
			// branch's basic subclass.
			Send(game, "unit_upgrade_class", () => ServerController.Instance.ClassUp(hero.ID, BalanceController.Instance.getBranch(hero.BasicClass).GetNextClass(hero.HeroSubClass, 0, out bool max).ID));
			Assert.Equal(BalanceController.Instance.getBranch(hero.BasicClass).getBasicSubClass().ID, unit.class_id);
			// Used whenever the hero needs a subclass: the level button is hidden, a level up sent
			// anyway leaves the level as it was, then the second card in the class window is
			// engaged for its crystal price and the class label updates.
			Action classUp = () => {
			Assert.True(window.ClassButton.activeSelf);
			Assert.False(window.LevelButton.activeSelf);
			int level = unit.level;
			Send(game, "unit_upgrade_level", () => ServerController.Instance.LevelUp(hero.ID));
			Assert.Equal(level, unit.level);

			int gems = user.gems;
			window.ToSubclass();
			classes.CardList[1].Select();
			SubClass next = classes.SelectedClass;
			Send(game, "unit_upgrade_class", classes.Engage);
			Assert.Equal(next.ID, unit.class_id);
			Assert.Equal(gems - next.Price, user.gems);
			Interface.Instance.OpenHeroWindow(hero);
			Assert.Equal(TextController.Instance.getText(next.ClassName).ToUpper(), window.ClassLabel.text);
			};
			// Levels up to the rarity's max level, inserting a class up where needed; each step
			// costs GetLevelPrice of the next level, e.g. going from 4 to 5 costs level 5's price.
			int cap = BalanceController.Instance.GetRarityBonus(hero.RarityID).MaxLevel;
			while (unit.level < cap) {
				if (hero.IsNeedSubclass()) {
					classUp();
				}
				int gold = user.gold, price = BalanceController.Instance.GetLevelPrice(hero.BasicClass, hero.Level + 1);
				Send(game, "unit_upgrade_level", window.LevelUp);
				Assert.Equal(gold - price, user.gold);
				Assert.Equal(unit.level.ToString(), window.LevelLabel.text);
			}
			// At the cap one more class up is made before the rarity is raised.
			classUp();
			ShowsGold(game);

			// At the rarity's last level: no level up, the rarity is raised instead
			Assert.Equal(cap, unit.level);
			Assert.True(window.RarityButton.activeSelf);
			Send(game, "unit_upgrade_level", () => ServerController.Instance.LevelUp(hero.ID));
			Assert.Equal(cap, unit.level);
			RareBonus rarity = hero.GetNextRarity();
			window.RarityUp();
			// The rarity purchase confirmation is message window 7, and its Buy sends the upgrade.
			Send(game, "unit_upgrade_rareness", Window<UpRarityMessage>(Interface.Instance.GetMessageWindow(7).gameObject).Buy);
			Assert.Equal(rarity.RariryID, unit.rarity_id);
			Assert.Equal(TextController.Instance.getText(rarity.RarityName).ToUpper(), window.RarityLabel.text);
			Assert.True(window.LevelButton.activeSelf);

			int strength = unit.strength, points = user.training_points;
			// Training stats for level 1 give both the strength gain and the training point cost.
			TrainingStats gym = BalanceController.Instance.GetTrainingStats(1);
			window.OpenTraining();
			TrainingWindow training = Window<TrainingWindow>(Interface.Instance.TrainingWindow);
			training.ButtonList[0].Train();
			Send(game, "unit_upgrade_train", training.ApplyTraining);
			Assert.Equal(strength + gym.StatList.STR, unit.strength);
			Assert.Equal(points - gym.TrainingPoints, user.training_points);
			// Waits until the client hero and the training label carry the server's new strength.
			game.Until(() => training.StrLabel.text == hero.Strength.ToString() && hero.Strength == unit.strength, "stats shown");
		}
	}

	[Fact]
	public void PremiumHeroIsBoughtUsedAndSold() {
		using (Game game = Play()) {
			GameServer.User user = User();
			HeroShop shop = Window<HeroShop>(Interface.Instance.HeroShopWindow);
			TeamManager team = Window<TeamManager>(Interface.Instance.TeamWindow);
			int gems = user.gems;
			Interface.Instance.OpenHeroShop();
			// One premium hire adds a third unit for the first premium hire's crystal price.
			Send(game, "unit_create_donate", shop.GoldRecruit);
			Assert.Equal(3, user.units.Count);
			Assert.Equal(gems - BalanceController.Instance.GetPremiumHire(1).PriceCrystals, user.gems);
			ShowsGold(game);
			shop.CloseWindow();

			// The premium hero, out of the team, is used to make the first hero stronger
			GameServer.Unit used = user.units[2], target = user.units[0];
			Hero picked = Player.Instance.getHero(used.id), strong = Player.Instance.getHero(target.id);
			// Expected gain: efficiency times the consumed hero's primary stat, truncated to an
			// int.
			float gain = (int)(BalanceController.Instance.GetConsumeEfficiency(picked) * picked.GetParameter(picked.PrimaryStatID));
			float stat = strong.GetParameter(strong.PrimaryStatID);
			Interface.Instance.OpenTeamWindow();
			CardOf(used.id).Press();
			team.UseHero();
			CardOf(target.id).Press();
			// The use confirmation, message window 4, shows "+" and that gain.
			Assert.Contains("+" + gain, Message(4));
			Send(game, "unit_upgrade_consume", team.ConfirmUse);
			Assert.DoesNotContain(used, user.units);
			Assert.Null(Player.Instance.getHero(used.id));
			Assert.Equal(stat + gain, Player.Instance.getHero(target.id).GetParameter(strong.PrimaryStatID));
			Assert.Equal(1, user.heroes_consumed);
			// With two heroes left, the third team card is hidden.
			Assert.False(team.TeamList[2].gameObject.activeSelf);

			// A hero out of the team is sold for the price the confirmation shows
			GameServer.Unit sold = user.units[1];
			// The hero is taken out of the team first, both presses inside one Send.
			Send(game, "unit_team_remove", () => { CardOf(sold.id).Press(); team.ToTeam(); });
			int gold = user.gold;
			CardOf(sold.id).Press();
			team.SellHero();
			// The sale price is parsed from the confirmation, message window 3.
			int price = int.Parse(Window<PurchaseConfirm>(Interface.Instance.GetMessageWindow(3).gameObject).Price.text);
			Send(game, "unit_sell", team.ConfirmSell);
			Assert.DoesNotContain(sold, user.units);
			Assert.Equal(gold + price, user.gold);
			Assert.Equal(1, Player.Instance.getHeroesCount());
		}
	}

	[Fact]
	public void TeamSlotAndTrainingPointsAreBought() {
		using (Game game = Play()) {
			GameServer.User user = User();
			int slots = user.TeamSlots;
			TeamSlot slot = BalanceController.Instance.GetSlot(slots + 1);
			// Level and gold are set to exactly what the next slot needs, and crystals to 100 for
			// the training pack.
			Send(game, "user_set_cheat", () => ServerController.Instance.SetResources(slot.NeedLevel, slot.NeedGold, 100, 0, 0, 0));
			game.Until(() => HeroPanel.Instance.CardList[slots].BuySlotState.activeSelf, "the slot to buy");
			Assert.Equal(slot.NeedGold.ToString(), HeroPanel.Instance.CardList[slots].SlotPrice.text);
			HeroPanel.Instance.CardList[slots].Press();
			Send(game, "purchase_teamlimit", Window<SlotWindow>(Interface.Instance.SlotWindow).Buy);
			Assert.Equal(slots + 1, user.TeamSlots);
			// The slot used all the gold.
			Assert.Equal(0, user.gold);
			game.Until(() => HeroPanel.Instance.CardList[slots].CenterLabel.gameObject.activeInHierarchy, "a free slot");

			Interface.Instance.OpenTrainingShop();
			TrainingPointCard pack = Window<TrainingPointShop>(Interface.Instance.TrainingShopWindow).CardList[0];
			Send(game, "purchase_trainpoints", pack.Press);
			// Starting from none, the points equal the pack's count and crystals drop from 100 by
			// its price.
			Assert.Equal(pack.Count, user.training_points);
			Assert.Equal(100 - pack.Price, user.gems);
			Assert.Equal(pack.Count, Player.Instance.TrainingPoints);
		}
	}

	[Fact]
	public void ShopsSellNothingAndInAppPurchasesAreRefused() {
		using (Game game = Play()) {
			GameServer.User user = User();
			int gold = user.gold, gems = user.gems;
			Interface.Instance.OpenPackageShop();
			((PackageCard)Window<PackageShop>(Interface.Instance.PackageShopWindow).CardList[0]).PressBuy();
			// The package shop's buy shows this fixed message in message window 1.
			Assert.Equal("Покупки не доступны в текущей версии", Window<WarningWindow>(Interface.Instance.GetMessageWindow(1).gameObject).MessageLabel.text);
			Interface.Instance.OpenResourceShop();
			// Pointed at the gold card, the shop's OnPress reaches it; off a mobile platform the
			// debug text reports it.
			Engine.Pointed = ((ResourcePanel)ResourceShop.Instance.CardList[0]).GoldCard.gameObject;
			ResourceShop.Instance.OnPress();
			Engine.Pointed = null;
			Assert.Contains("Need mobile platform to buy", ServerController.Instance.DebugText.text);

			// A purchase sent straight to buyItem is refused as unverifiable, and gold and
			// crystals stay as they were.
			ServerController.Instance.buyItem("data", "receipt");
			game.Until(() => ServerController.Instance.DebugText.text.Contains("Payment can't be verified"), "refusal");
			Assert.Equal(gold, user.gold);
			Assert.Equal(gems, user.gems);
		}
	}

	// Not enough gold or crystals, no free slot, the last hero, a science not learnt
	[Fact]
	public void HeroRulesAreKeptByTheGameAndTheServer() {
		using (Game game = Play()) {
			GameServer.User user = User();
			Interface.Instance.OpenHeroShop();
			// The premium hire brings a third hero, beyond the team's slots.
			Send(game, "unit_create_donate", Window<HeroShop>(Interface.Instance.HeroShopWindow).GoldRecruit);
			Hero third = Player.Instance.getHero(user.units[2].id), first = Player.Instance.getHero(user.units[0].id);
			int gold = user.gold;
			// The search sent directly is answered, yet takes no gold and brings no candidates.
			Send(game, "unit_create_scout_search", () => ServerController.Instance.HireStart(BalanceController.Instance.GetHireByIndex(1).ID));
			Assert.Equal(gold, user.gold);
			Assert.Empty(user.candidates);

			// The client refuses the add with a debug text; sent straight to the server, the hero
			// still stays out.
			Player.Instance.AddToTeam(third);
			Assert.Contains("Need more slots", ServerController.Instance.DebugText.text);
			Send(game, "unit_team_add", () => ServerController.Instance.ToTeam(third.ID));
			Assert.Equal(0, user.units[2].in_team);

			// With the second hero removed, removing the last team hero shows msg.team.1.
			Send(game, "unit_team_remove", () => Player.Instance.RemoveFromTeam(Player.Instance.getHero(user.units[1].id)));
			Player.Instance.RemoveFromTeam(first);
			Assert.Equal(TextController.Instance.getText("msg.team.1"), Message(1));
			Interface.Instance.OpenTeamWindow();
			// Selling the last team hero is refused by the window, and the same removal and sale
			// sent straight to the server leave it in the team and owned.
			TeamManager.Instance.SetCurrentHero(first);
			TeamManager.Instance.SellHero();
			Assert.Equal(TextController.Instance.getText("msg.team.2"), Message(1));
			Send(game, "unit_team_remove", () => ServerController.Instance.FromTeam(first.ID));
			Send(game, "unit_sell", () => ServerController.Instance.SellHero(first.ID));
			Assert.Equal(1, user.units[0].in_team);
			Assert.Contains(user.units, u => u.id == first.ID);

			// Level 1, 10 gold and 10 crystals.
			Send(game, "user_set_cheat", () => ServerController.Instance.SetResources(1, 10, 10, 0, 0, 0));
			Interface.Instance.OpenHeroWindow(first);
			Window<HeroWindow>(Interface.Instance.HeroWindow).LevelUp();
			int price = BalanceController.Instance.GetLevelPrice(first.BasicClass, first.Level + 1);
			// The need-gold text followed by the shortfall, the level price minus 10.
			Assert.Equal(TextController.Instance.getText("msg.needgold") + "|" + (price - 10), Message(5));
			Window<HeroShop>(Interface.Instance.HeroShopWindow).TitanRecruit();
			Assert.Equal(TextController.Instance.getText("msg.needcrystals") + "|" + (BalanceController.Instance.GetPremiumHire(2).PriceCrystals - 10), Message(5));
			// Sent straight to the server, neither the level up nor the premium hire goes through,
			// and gold and crystals stay at 10.
			Send(game, "unit_upgrade_level", () => ServerController.Instance.LevelUp(first.ID));
			Send(game, "unit_create_donate", () => ServerController.Instance.StartPremiumPurchase(2));
			Assert.Equal(1, user.units[0].level);
			Assert.Equal(3, user.units.Count);
			Assert.Equal(10, user.gold);
			Assert.Equal(10, user.gems);
		}
	}
}
