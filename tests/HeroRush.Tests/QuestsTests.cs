/*
 * Tests quests, quest points and tournaments against the test server. Some of these are played
 * through the client's windows. Others are sent as raw HTTP commands for a second player who has
 * no client. Helpers set up state on the server and restart the game so the client loads it. They
 * also wait for the client's commands to be answered and compute expected rewards. The server
 * clock is moved forward to trigger quest point regeneration and tournament phases without real
 * waiting.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class QuestsTests {
	static readonly HttpClient Http = new HttpClient();

	/// <summary>
	/// Blocks until the client marks the command as answered; the command name is also passed as
	/// the wait's label.
	/// </summary>
	static void Answered(Game game, string cmd) {
		game.Until(() => ServerController.Instance.IsCommandReady(cmd), cmd);
	}

	static int Constant(string name) {
		return Game.Server.Constant(name);
	}

	// Another player, playing from elsewhere: registered, logged in, named
	static GameServer.User OtherPlayer() {
		int id = (int)Send(null, "register")["user_id"];
		GameServer.User other = Game.Server.FindUser(id);
		Send(null, "login", "user_id", id.ToString());
		Send(other, "user_set_name", "name", "Rival" + id);
		return other;
	}

	/// <summary>
	/// Builds a form-encoded POST with cmd_id, then user_id and auth_key when a user is given. It
	/// then adds `fields` as name/value pairs, so it needs an even count; an odd count makes
	/// `fields[i + 1]` go past the end. It blocks on the response and parses the body as a JSON
	/// object.
	/// </summary>
	static JObject Send(GameServer.User u, string cmd, params string[] fields) {
		Dictionary<string, string> form = new Dictionary<string, string> { { "cmd_id", cmd } };
		if (u != null) {
			form["user_id"] = u.id.ToString();
			form["auth_key"] = u.auth_key;
		}
		for (int i = 0; i < fields.Length; i += 2) {
			form[fields[i]] = fields[i + 1];
		}
		HttpResponseMessage answer = Http.PostAsync("http://127.0.0.1:" + Game.Server.Port + "/", new FormUrlEncodedContent(form)).Result;
		return JObject.Parse(answer.Content.ReadAsStringAsync().Result);
	}

	// The quest window's first group, pressed, and its quest engaged
	static Quest EngageQuest(Game game) {
		Interface.Instance.openQuestWindow();
		Answered(game, "quest_update");
		game.Run(0.1f);
		QuestWindow.Instance.CardList[0].Press();
		Quest quest = QuestStartWindow.Instance.CurrentQuest;
		QuestStartWindow.Instance.Engage();
		return quest;
	}

	// The player's heroes made strong enough to win (on the server), and the game started again with them
	static void TrainTeam(Game game, GameServer.User user) {
		foreach (GameServer.Unit unit in user.units) {
			unit.strength = unit.agility = unit.intelect = unit.speed = 100;
		}
		game.Start();
	}

	// The battle fought to its result window, and its finish command answered
	static void Fight(Game game, string cmd) {
		game.Until(() => FightController.Instance != null, "the battle", 60);
		game.Until(() => Interface.Instance.ResultWindow.activeSelf, "the result window", 60);
		Answered(game, cmd);
	}

	// The gold of the levels passed
	static int LevelGold(int from, int to) {
		return Enumerable.Range(from + 1, to - from).Sum(l => BalanceController.Instance.GetLevelInfo(l).Gold);
	}

	/// <summary>
	/// Finds the visible league card whose member index maps to this user's id. First throws if no
	/// such card is shown.
	/// </summary>
	static MemberCard Card(GameServer.User u) {
		return LeagueList.Instance.CardList.Cast<MemberCard>().First(c => c.gameObject.activeSelf
			&& LeagueController.Instance.getMember(c.Index).PlayerID == u.id);
	}

	[Fact]
	public void QuestIsChosenFoughtAndFinishedWithItsReward() {
		using (Game game = new Game()) {
			GameServer.User user = Game.Server.FindUser(ServerController.UserID);
			TrainTeam(game, user);
			// Points and gold are captured before engaging, so the deduction and the reward can be
			// checked against them.
			int points = Player.Instance.QuestPoints, gold = user.gold;
			Quest quest = EngageQuest(game);
			Quest last = BalanceController.Instance.GetQuestGroup(quest.QuestGroupID).QuestList.Last();
			Assert.Same(last, QuestController.Instance.getQuest(quest.QuestGroupID, last.ID));
			FractionCard card = (FractionCard)QuestWindow.Instance.CardList[0];
			Assert.Equal(user.quests.Count(q => q.quest_group_id == card.Fraction).ToString(), card.QuestsLabel.text);
			Assert.Equal(TextController.Instance.getText(quest.Name).ToUpper(), QuestStartWindow.Instance.QuestName.text);

			Answered(game, "quest_start");
			int id = quest.DynamicID;
			Assert.Equal(BattleType.Quest, MainController.CurrentBattle);
			// Starting the quest must deduct its point cost on the client, and the client must
			// agree with the server's record.
			Assert.Equal(points - quest.QuestPoints, Player.Instance.QuestPoints);
			Assert.Equal(user.quest_points, Player.Instance.QuestPoints);

			Fight(game, "quest_finish");
			Assert.Equal(1, MainController.BattleResult);
			VictoryWindow window = Interface.Instance.ResultWindow.GetComponent<VictoryWindow>();
			Assert.True(window.QuestRewardPanel.activeSelf);
			RewardPanel reward = window.QuestRewardPanel.GetComponent<RewardPanel>();
			Assert.Equal(quest.GoldReward.ToString(), reward.Reward1.text);
			Assert.Equal(quest.ReputationReward.ToString(), reward.Reward2.text);
			Assert.Equal(quest.ExpReward.ToString(), reward.ExpReward.text);
			Assert.Equal(gold + quest.GoldReward, Player.Instance.Gold);
			Assert.Equal(quest.ReputationReward, BalanceController.Instance.GetQuestGroup(quest.QuestGroupID).Reputation);
			// A finished quest's dynamic id must no longer be among the user's quests.
			Assert.DoesNotContain(user.quests, q => q.id == id);
		}
	}

	[Fact]
	public void QuestPointsRegenerateBelowTheLimitAndTheShopOpensWhenTooFew() {
		using (Game game = new Game()) {
			GameServer.User user = Game.Server.FindUser(ServerController.UserID);
			int period = Constant("QUEST_POINTS_GENERATION_PERIOD");
			// With no points, engaging opens the quest shop instead of starting a quest.
			user.quest_points = 0;
			EngageQuest(game);
			Assert.True(Interface.Instance.QuestShopWindow.activeSelf);
			Assert.DoesNotContain(user.quests, q => q.in_progress == 1);

			// Three generation periods from zero points must give exactly 3 points at the next
			// login.
			GameServer.Server.Clock += 3 * period;
			game.Start();
			Assert.Equal(3, Player.Instance.QuestPoints);
			Interface.Instance.openQuestWindow();
			Answered(game, "quest_update");
			Assert.Equal(user.quest_points, Player.Instance.QuestPoints);
			Assert.Equal("3/" + BalanceController.Instance.GetMaxQuestPoints(), QuestWindow.Instance.PointsLabel.text);

			Interface.Instance.OpenQuestShop();
			QuestShop shop = Interface.Instance.QuestShopWindow.GetComponent<QuestShop>();
			QuestPointPack pack = BalanceController.Instance.getQuestPack(1);
			int gems = user.gems;
			shop.CardList[0].Press();
			Answered(game, "purchase_questpoints");
			// Pack 1 is bought with gems; its points add to the 3 already held.
			Assert.Equal(3 + pack.Points, Player.Instance.QuestPoints);
			Assert.Equal(gems - pack.Price, Player.Instance.Crystals);

			// at the limit no points come
			GameServer.Server.Clock += 2 * period;
			game.Start();
			// After the purchase the count is already at the cap, so two more periods must add
			// nothing.
			Assert.Equal(3 + pack.Points, Player.Instance.QuestPoints);

			// a quest left in progress is ended as lost at the next login
			Quest quest = EngageQuest(game);
			Answered(game, "quest_start");
			// Restarting while the quest is in progress must make the login finish it, leaving
			// in_progress at 0.
			game.Start();
			Answered(game, "quest_finish");
			Assert.Equal(0, user.quests.First(q => q.id == quest.DynamicID).in_progress);
		}
	}

	[Fact]
	public void QuestPointsComeOnlyUpToTheLimitAfterALongAbsence() {
		using (Game game = new Game()) {
			GameServer.User user = Game.Server.FindUser(ServerController.UserID);
			int max = BalanceController.Instance.GetMaxQuestPoints();
			// Starting one below the cap, three periods still stop at max, so the label reads
			// max/max.
			user.quest_points = max - 1;
			GameServer.Server.Clock += 3 * Constant("QUEST_POINTS_GENERATION_PERIOD");
			game.Start();
			Assert.Equal(max, Player.Instance.QuestPoints);
			Interface.Instance.openQuestWindow();
			Answered(game, "quest_update");
			Assert.Equal(max + "/" + max, QuestWindow.Instance.PointsLabel.text);
		}
	}

	[Fact]
	public void FullReputationOpensTheNextQuestGroup() {
		using (Game game = new Game()) {
			GameServer.User user = Game.Server.FindUser(ServerController.UserID);
			// The first group that requires another group is picked, and the required group's
			// reputation is set to one below its maximum, so a single won quest completes it.
			QuestGroup second = BalanceController.Instance.QuestGroupList.Values.First(g => g.requiredGroupID > 0);
			QuestGroup first = BalanceController.Instance.GetQuestGroup(second.requiredGroupID);
			user.quest_groups.First(g => g.quest_group_id == first.ID).reputation = first.MaxReputation - 1;
			TrainTeam(game, user);
			// The restart in TrainTeam reloads balance data, so both groups are fetched again to
			// read the objects the client now uses.
			second = BalanceController.Instance.GetQuestGroup(second.ID);
			first = BalanceController.Instance.GetQuestGroup(first.ID);
			Quest quest = EngageQuest(game);
			// Card positions are taken as group id minus 1.
			FractionCard card = (FractionCard)QuestWindow.Instance.CardList[second.ID - 1];
			Assert.Equal("0", card.QuestsLabel.text);
			Assert.False(second.IsUnlocked());

			Fight(game, "quest_finish");
			Assert.True(first.isComplete());
			Assert.True(second.Active);
			Interface.Instance.openQuestWindow();
			// Opening the window again must refresh the card of the unlocked group with its quest
			// count and clear the locked look on its background.
			Assert.Equal(user.quests.Count(q => q.quest_group_id == second.ID).ToString(), card.QuestsLabel.text);
			Assert.NotEqual("0", card.QuestsLabel.text);
			Assert.Null(card.Background.material);
			Assert.Equal(TextController.Instance.getReputationText((int)Enums.Reputation.Honorable),
				((FractionCard)QuestWindow.Instance.CardList[first.ID - 1]).ReputationStatus.text);
		}
	}

	[Fact]
	public void TournamentIsJoinedAndAFightWithAnotherPlayerShowsInTheLeagueList() {
		using (Game game = new Game()) {
			GameServer.User user = Game.Server.FindUser(ServerController.UserID);
			TrainTeam(game, user);
			// Moving the clock past both phase cooldowns puts the tournament where it can be
			// joined; the other player joins first so an opponent exists.
			GameServer.Server.Clock += Constant("TOURNAMENT_FIRST_PHASE_COOLDOWN") + Constant("TOURNAMENT_SECOND_PHASE_COOLDOWN");
			GameServer.User other = OtherPlayer();
			Send(other, "tournament_join");

			Interface.Instance.PressLeague();
			Assert.True(Interface.Instance.LeagueStartWindow.activeSelf);
			Interface.Instance.LeagueStartWindow.GetComponent<LeagueStartPanel>().JoinLeague();
			Answered(game, "tournament_join");
			Assert.True(LeagueController.Instance.isJoined());
			// State 2 is the one in which fights can be searched for once two players have joined.
			Assert.Equal(2, LeagueController.TournamentState);

			Interface.Instance.PressLeague();
			Answered(game, "tournament_update");
			Assert.True(Interface.Instance.LeagueListWindow.activeSelf);
			Assert.Equal(2, LeagueList.Instance.CardList.Count(c => c.gameObject.activeSelf));
			Assert.True(LeagueList.Instance.FindButton.activeSelf);

			LeagueList.Instance.Find();
			Answered(game, "tournament_fight_search");
			BattlePanel panel = Interface.Instance.BattlePanel.GetComponent<BattlePanel>();
			Assert.True(Interface.Instance.BattlePanel.activeSelf);
			Assert.Equal(other.name, panel.EnemyName.text);
			Assert.Equal(other.units.Count(x => x.in_team == 1), OnlineBuffer.Instance.EnemyTeam.Count);
			panel.ToBattle();

			// Gold and glory are captured just before the fight so the win reward is measured
			// alone.
			int gold = user.gold, glory = user.trophies;
			Fight(game, "tournament_fight_finish");
			Assert.Equal(1, MainController.BattleResult);
			LeagueStat league = BalanceController.Instance.GetLeague(LeagueController.CurrentLeague);
			RewardPanel reward = Interface.Instance.ResultWindow.GetComponent<VictoryWindow>().PVPRewardPanel.GetComponent<RewardPanel>();
			Assert.Equal(league.FightWin.Gold.ToString(), reward.Reward1.text);
			Assert.Equal(gold + league.FightWin.Gold, Player.Instance.Gold);
			Assert.Equal(glory + Constant("TOURNAMENT_FIGHT_WIN_GLORY"), Player.Instance.Glory);

			Interface.Instance.PressLeague();
			Answered(game, "tournament_update");
			Assert.Equal("1", Card(user).WinLabel.text);
			Assert.Equal("1", Card(other).LooseLabel.text);
			Assert.Equal("1", Card(user).RankLabel.text);
			// The cards must show one win for this user, one loss for the other, rank 1 for this
			// user, and no battles left.
			Assert.Equal(0, LeagueController.BattlesLeft);
		}
	}

	[Fact]
	public void TournamentWaitsForPlayersThenRewardsByRankAndMovesTheLeagueByGlory() {
		using (Game game = new Game()) {
			GameServer.User user = Game.Server.FindUser(ServerController.UserID);
			TrainTeam(game, user);
			int first = Constant("TOURNAMENT_FIRST_PHASE_COOLDOWN"), second = Constant("TOURNAMENT_SECOND_PHASE_COOLDOWN");
			GameServer.Server.Clock += first + second;
			GameServer.User other = OtherPlayer();
			Send(other, "tournament_join");
			// Before this client joins, the other player alone sees state 1, and a fight search
			// returns an error.
			Assert.Equal(1, (int)Send(other, "tournament_update")["tournament"]["state"]);
			Assert.Contains("error", Send(other, "tournament_fight_search").ToString());

			Interface.Instance.PressLeague();
			Interface.Instance.LeagueStartWindow.GetComponent<LeagueStartPanel>().JoinLeague();
			Answered(game, "tournament_join");
			Interface.Instance.PressLeague();
			Answered(game, "tournament_update");
			LeagueList.Instance.Find();
			Answered(game, "tournament_fight_search");
			Interface.Instance.BattlePanel.GetComponent<BattlePanel>().ToBattle();
			Fight(game, "tournament_fight_finish");

			// the player fought already: a team built from static.json
			JObject opponent = (JObject)Send(other, "tournament_fight_search")["opponent_model"];
			Assert.Equal(-1, (int)opponent["id"]);
			Assert.Equal(other.units.Count(x => x.in_team == 1), ((JArray)opponent["units"]).Count);
			Send(other, "tournament_fight_finish", "opponent_id", "-1", "is_win", "1");

			// One more second-phase period ends fighting. Trophies are pushed above the league's
			// max_rating, so the reward moves the user up one league.
			GameServer.Server.Clock += second;
			user.trophies = BalanceController.Instance.GetLeague(user.league_id).max_rating + 1;
			Interface.Instance.PressLeague();
			Answered(game, "tournament_update");
			Assert.Equal(3, LeagueController.TournamentState);
			Interface.Instance.PressLeague();
			Answered(game, "tournament_update");
			LeagueRewardWindow window = Interface.Instance.LeagueRewardWindow.GetComponent<LeagueRewardWindow>();
			Assert.True(Interface.Instance.LeagueRewardWindow.activeSelf);
			int rank = LeagueController.Instance.GetPlayerPlace(user.id);
			Assert.Equal(rank.ToString(), window.RankNumber.text);

			LeagueStat league = BalanceController.Instance.GetLeague(user.league_id);
			LeagueReward expected = LeagueController.Instance.getRewardInfo(league.ID, rank);
			int gold = user.gold, level = user.level, otherGold = other.gold;
			window.Ok();
			Answered(game, "tournament_reward");
			// The reward can raise the level, so the expected gold adds the gold of every level
			// gained, worked out with LevelGold.
			Assert.Equal(gold + expected.Gold + LevelGold(level, user.level), user.gold);
			Assert.Equal(league.ID + 1, LeagueController.CurrentLeague);
			Assert.Equal(TextController.Instance.getText(BalanceController.Instance.GetLeague(league.ID + 1).Description).ToUpper(),
				window.NextLeagueLabel.text);
			Assert.False(LeagueController.Instance.isJoined());

			level = other.level;
			Send(other, "tournament_reward");
			// With two members the places are 1 and 2, so the other's place is 3 - rank; for
			// example, rank 1 leaves the other at 2. The other's trophies were not raised, so its
			// league stays the same.
			Assert.Equal(otherGold + LeagueController.Instance.getRewardInfo(league.ID, 3 - rank).Gold + LevelGold(level, other.level), other.gold);
			Assert.Equal(league.ID, other.league_id);
		}
	}
}
