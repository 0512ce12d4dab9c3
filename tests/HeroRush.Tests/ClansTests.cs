/*
 * Drives clan and chat flows end to end against the shared in-process server, pressing the same
 * window methods a player would and then checking both the server's model (GameServer.User,
 * GameServer.Clan) and the labels the windows show. Card, Answered and Shown wrap the recurring
 * waits: for a visible list card, for a command's answer, and for a message window's text. When
 * several Games are open, Start on one resets the engine and logs that player in again, so the
 * windows reached through Interface.Instance are the ones of the run started last. Filler, Send
 * and Fill call the server's Handle directly to set up other players and clans without any client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Clans and chat: two players take turns on the shared server, each restart of a Game logs
// its own player in again
public class ClansTests {
	/// <summary>
	/// Resolves a text key through TextController, so assertions compare against whatever string
	/// the loaded text table holds rather than a literal.
	/// </summary>
	static string Text(string key) { return TextController.Instance.getText(key); }

	static T Window<T>(GameObject window) { return window.GetComponent<T>(); }

	// The first active card that matches, once it is shown
	static T Card<T>(Game game, Func<T, bool> match, string what) where T : ListMember {
		T card = null;
		// One 50 ms frame runs first, so a list refreshed by the previous action gets a frame to
		// rebuild before it is searched.
		game.Run(0.05f);
		// The assignment inside the condition keeps the card found on the frame the wait ends.
		// Only cards active in the hierarchy count, so hidden ones are never returned; on timeout
		// the `what` text names the wait.
		game.Until(() => (card = Engine.FindAll<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy && match(c))) != null, what);
		return card;
	}

	static void Answered(Game game, string cmd) {
		// Polls frame by frame until ServerController marks the command answered; the command name
		// doubles as the timeout message.
		game.Until(() => ServerController.Instance.IsCommandReady(cmd), cmd);
	}

	static void Shown(Game game, string key) {
		// Only the first message window is watched; the wait ends once it is active and its label
		// equals the text for the key.
		WarningWindow w = Interface.Instance.MessageWindows[0];
		game.Until(() => w.gameObject.activeSelf && w.MessageLabel.text == Text(key), key);
	}

	// A new player picks a flag (and gets a name, its answer in): the main screen, with the chat, shows
	static GameServer.User NewPlayer(Game game) {
		FlagWindow flags = Window<FlagWindow>(Interface.Instance.FlagWindow);
		flags.SetFlag(1);
		flags.Next();
		// The server's user record is read right after Next, while the wait on a non-empty player
		// name keeps later steps from starting before the flow's answer arrives.
		GameServer.User user = Game.Server.FindUser(ServerController.UserID);
		game.Until(() => Player.Instance.Name.Length > 0, "name set");
		return user;
	}

	static ClanEditor OpenEditor(Game game) {
		Interface.Instance.OpenMyClan();
		Window<ClanSearchWindow>(Interface.Instance.ClanSearchWindow).CreateClan();
		// CreateClan is pressed on the search window, and a 0.1 s run lets the editor show before
		// its component is fetched.
		game.Run(0.1f);
		return Window<ClanEditor>(Interface.Instance.ClanEditWindow);
	}

	// The join type field pressed on until it shows the type
	static void SetType(ClanEditor editor, int joinType) {
		// Cycles forward until the field's key matches; a key the field does not hold would never
		// end the loop.
		while (editor.JoinTypeField.GetCurrentKey() != joinType)
			editor.JoinTypeField.NextValue();
	}

	static GameServer.Clan Create(Game game, string name, int joinType) {
		ClanEditor editor = OpenEditor(game);
		editor.NameField.text = name;
		SetType(editor, joinType);
		editor.Create();
		// Joined turning true means the create answer is in; the clan returned is the server's
		// record for the logged-in user, so later checks read server state directly.
		game.Until(() => ClanController.Joined, "clan created");
		return Game.Server.FindUser(ServerController.UserID).clan;
	}

	static ClanWindow OpenMyClan(Game game) {
		Interface.Instance.OpenMyClan();
		game.Run(0.1f);
		return Window<ClanWindow>(Interface.Instance.ClanWindow);
	}

	static ClanMemberCard Member(Game game, int userId, string rank) {
		// Matching on the upper-cased rank label as well as the player id also makes this a wait
		// for a promotion or demotion to be shown.
		return Card<ClanMemberCard>(game, c => c.CurrentMember.PlayerID == userId && c.ClanRankLabel.text == Text(rank).ToUpper(), rank);
	}

	static void PressClan(Game game, int clanId) {
		// Statistic cards with no clan bound are skipped by the null check.
		Card<ClanStatisticsCard>(game, c => c.CurrentClan != null && c.CurrentClan.ClanID == clanId, "clan " + clanId).Press();
	}

	static ChatWindow OpenChat(Game game, bool general) {
		Interface.Instance.Chat.MoveChatObject();
		ChatWindow chat = Interface.Instance.Chat.chatWindow;
		// With `general` true the general chat is selected, with false the clan chat.
		chat.ChangeChatState(general);
		game.Run(0.1f);
		return chat;
	}

	// Each line a second after the last (the chat drops a line of the same name and second as one it has)
	static void Say(Game game, ChatWindow chat, string line) {
		GameServer.Server.Clock++;
		chat.EnterLine(line);
		// Waiting for the card with the line's exact text means the line is shown before the next
		// step.
		Card<ChatCard>(game, c => c.message.text == line, line);
	}

	// A chat card's action button pressed: the card's panel opened, then the card pressed under the button
	static void Answer(Game game, Func<ChatMessage, bool> match, string button, string cmd) {
		ChatCard card = Card<ChatCard>(game, c => c.CurrentMessage != null && match(c.CurrentMessage), cmd);
		// The panel is opened only when hidden, so an already open panel is left as it is.
		if (!card.additionalPanel.gameObject.activeSelf)
			card.Press();
		// Engine.Pointed names the object under the pointer; set to the named child button, the
		// card's next Press reaches that button. It is reset to null so later presses are not
		// aimed there.
		Engine.Pointed = card.additionalPanel.transform.Find(button).gameObject;
		card.Press();
		Engine.Pointed = null;
		Answered(game, cmd);
	}

	[Fact]
	public void CreateEditRatingAndWarList() {
		using (Game game = new Game()) {
			// This test uses the player from the first login without NewPlayer.
			GameServer.User user = Game.Server.FindUser(ServerController.UserID);
			int gold = user.gold;
			GameServer.Clan clan = Create(game, "Iron Wolves", 1);
			// Gold read before creation lets the check confirm the exact CLAN_CREATE_GOLD_PRICE
			// deduction, and the client's Gold must match the server.
			Assert.Equal(gold - Game.Server.Constant("CLAN_CREATE_GOLD_PRICE"), user.gold);
			Assert.Equal(user.gold, Player.Instance.Gold);

			ClanWindow window = OpenMyClan(game);
			Member(game, user.id, "Label_Leader");
			Assert.Equal(clan.name.ToUpper(), window.ClanName.text);
			// The label is the member count over the level's max_members, e.g. "1/50" if that
			// level allowed 50.
			Assert.Equal("1/" + Storage.Instance.GetClanLevel(clan.level).max_members, window.MembersLabel.text);

			window.Edit();
			game.Run(0.1f);
			ClanEditor editor = Window<ClanEditor>(Interface.Instance.ClanEditWindow);
			SetType(editor, 2);
			// The country field is the second active SelectField in the order Engine.FindAll
			// returns them; NextValue moves it off its current country.
			SelectField country = Engine.FindAll<SelectField>().Where(f => f.gameObject.activeInHierarchy).ElementAt(1);
			country.NextValue();
			editor.DescField.text = "We hold the pass";
			editor.Save();
			// The window's type label is waited on, and only then are the server clan's join_type,
			// country and description compared.
			game.Until(() => window.TypeLabel.text == Text("Label_JoinType2"), "clan edited");
			Assert.Equal(2, clan.join_type);
			Assert.Equal(country.GetCurrentKey(), clan.country_id);
			Assert.Equal("We hold the pass", window.Description.text);

			Interface.Instance.OpenClanStats();
			ClanStatisticsCard card = Card<ClanStatisticsCard>(game, c => c.CurrentClan?.ClanID == clan.id, "rating");
			Assert.Equal(clan.members.Count.ToString(), card.MembersLabel.text);
			// The leader is the only member, so the card's glory equals that user's trophies.
			Assert.Equal(user.trophies.ToString(), card.GloryLabel.text);

			Interface.Instance.OpenClanWarList();
			game.Run(0.1f);
			// Visible war member cards must equal the controller's member count.
			Assert.Equal(ClanWarController.Instance.GetMemberCount(), Engine.FindAll<ClanWarMember>().Count(c => c.gameObject.activeInHierarchy));
			Assert.Equal(ClanWarController.Instance.YourClanName.ToUpper(), Window<ClanWarList>(Interface.Instance.ClanWarListWindow).Clan1Name.text);
		}
	}

	[Fact]
	public void SearchViewRequestDeclinedJoinRanksKickAndLeave() {
		using (Game a = new Game()) {
			int aId = NewPlayer(a).id;
			// Join type 2: a direct join below does not take a player in.
			GameServer.Clan clan = Create(a, "Stone Hall", 2);
			using (Game b = new Game()) {
				GameServer.User bUser = Game.Server.FindUser(ServerController.UserID);
				Interface.Instance.OpenClanSearch();
				ClanSearchWindow search = Window<ClanSearchWindow>(Interface.Instance.ClanSearchWindow);
				search.Search();
				Card<ClanSearchCard>(b, c => c.CurrentClan.ClanID == clan.id, "found").Press();
				search.ShowClan();
				ClanWindow window = Window<ClanWindow>(Interface.Instance.ClanWindow);
				Member(b, aId, "Label_Leader");
				Assert.Equal(clan.name.ToUpper(), window.ClanName.text);
				// B's direct join is answered yet leaves B clanless, so B selects the clan again
				// and sends a request instead.
				window.Join();
				Answered(b, "clan_join");
				Assert.Null(bUser.clan);
				Card<ClanSearchCard>(b, c => c.CurrentClan.ClanID == clan.id, "found").Press();
				search.Request();
				Answered(b, "clan_request_send");

				// Restarting A logs A in again; B's request sits in A's clan chat and is refused,
				// which empties the request list.
				a.Start();
				OpenChat(a, false);
				Answer(a, m => m is ClanRequest && m.userID == bUser.id, "Refuse", "clan_request_decline");
				Assert.Empty(ClanController.Instance.RequestList);
				window = OpenMyClan(a);
				window.Edit();
				a.Run(0.1f);
				ClanEditor editor = Window<ClanEditor>(Interface.Instance.ClanEditWindow);
				// Type 1 lets B join straight from the rating below; the wait reads the server
				// clan's join_type.
				SetType(editor, 1);
				editor.Save();
				a.Until(() => clan.join_type == 1, "clan opened");

				b.Start();
				Interface.Instance.OpenClanStats();
				PressClan(b, clan.id);
				Window<ClanStatistics>(Interface.Instance.ClanStatsWindow).Join();
				b.Until(() => ClanController.Joined, "joined");
				window = Window<ClanWindow>(Interface.Instance.ClanWindow);
				// B, a plain member, selects the leader and tries Kick and then Promote; each only
				// shows a message window, checked by its text key.
				Member(b, aId, "Label_Leader").Press();
				window.Kick();
				Shown(b, "msg.clan.7");
				window.Promote();
				Shown(b, "msg.clan.5");

				a.Start();
				window = OpenMyClan(a);
				// A steps B up Member, Elder, CoLeader and back down to Elder, each step waited on
				// by matching the new rank label.
				Member(a, bUser.id, "Label_Member").Press();
				window.Promote();
				Member(a, bUser.id, "Label_Elder").Press();
				window.Promote();
				Member(a, bUser.id, "Label_CoLeader").Press();
				window.Demote();
				Member(a, bUser.id, "Label_Elder");
				// While B is still in the clan, the leader's Leave only shows a message; after B
				// is kicked the same Leave succeeds.
				window.Leave();
				Shown(a, "msg.clan.8");
				Member(a, bUser.id, "Label_Elder").Press();
				window.Kick();
				Answered(a, "clan_member_kick");
				Assert.Null(bUser.clan);
				window = OpenMyClan(a);
				window.Leave();
				a.Until(() => !ClanController.Joined, "left");
				Assert.Null(Game.Server.FindUser(aId).clan);
			}
		}
	}

	[Fact]
	public void InvitesAcceptedAndDeclinedRequestAcceptedAndChat() {
		using (Game a = new Game()) {
			// A leads a type-2 clan while B and C stay clanless and post in the general chat,
			// where A can act on their lines.
			NewPlayer(a);
			GameServer.Clan clan = Create(a, "Silver Oaks", 2);
			using (Game b = new Game()) {
				GameServer.User bUser = NewPlayer(b);
				Say(b, OpenChat(b, true), "B seeks a clan");
				using (Game c = new Game()) {
					GameServer.User cUser = NewPlayer(c);
					ChatWindow chat = OpenChat(c, true);
					// C sees B's line labelled with B's name, so general chat lines reach other
					// players.
					Assert.Equal(bUser.name, Card<ChatCard>(c, x => x.message.text == "B seeks a clan", "B's line").userName.text);
					Say(c, chat, "C seeks a clan");

					a.Start();
					chat = OpenChat(a, true);
					// The Invite button on each general chat line sends a clan invite to that
					// line's author.
					Answer(a, m => m.message == "B seeks a clan", "Invite", "clan_invite_send");
					Answer(a, m => m.message == "C seeks a clan", "Invite", "clan_invite_send");
					chat.ChangeChatState(false);
					Say(a, chat, "Welcome to the oaks");

					b.Start();
					chat = OpenChat(b, false);
					// An invite card carries the clan name in its user name label.
					Assert.Equal(clan.name, Card<ChatCard>(b, x => x.CurrentMessage is ClanInvite, "invite").userName.text);
					Answer(b, m => m is ClanInvite && m.clanID == clan.id, "Accept", "clan_invite_accept");
					b.Until(() => ClanController.Joined, "joined by invite");
					Say(b, chat, "Glad to join");
					// B, now a member, sees the clan line A posted before B accepted.
					Card<ChatCard>(b, x => x.message.text == "Welcome to the oaks", "A's clan line");

					c.Start();
					OpenChat(c, false);
					Answer(c, m => m is ClanInvite && m.clanID == clan.id, "Refuse", "clan_invite_decline");
					Assert.Empty(ClanController.Instance.InviteList);
					Assert.Null(cUser.clan);
					// B's profile shows B's clan, a clanless player's after it none
					ProfileWindow profile = Window<ProfileWindow>(Interface.Instance.PlayerWindow);
					Player.Instance.OpenMemberProfile(bUser.id);
					Answered(c, "user_get_profile");
					Assert.Equal(clan.name, profile.ClanName.text);
					// Filler registers a fresh server-side player with no clan, whose profile must
					// show an empty clan label.
					Player.Instance.OpenMemberProfile(Filler().id);
					Answered(c, "user_get_profile");
					Assert.Equal("", profile.ClanName.text);
					Interface.Instance.OpenClanStats();
					// C then asks to join from the rating instead, and A accepts the request
					// below.
					PressClan(c, clan.id);
					Window<ClanStatistics>(Interface.Instance.ClanStatsWindow).Request();
					Answered(c, "clan_request_send");

					a.Start();
					OpenChat(a, false);
					Assert.Equal(bUser.name, Card<ChatCard>(a, x => x.message.text == "Glad to join", "B's clan line").userName.text);
					// Each clan chat message the controller holds has a visible card.
					Assert.Equal(ChatController.GetInstance().clanChatList.Count, Engine.FindAll<ChatCard>().Count(x => x.gameObject.activeInHierarchy));
					Answer(a, m => m is ClanRequest && m.userID == cUser.id, "Accept", "clan_request_accept");
					Assert.Same(clan, cUser.clan);
					// Three members: A, B and C.
					Assert.Equal(3, ClanController.Instance.GetMemberCount());
				}
			}
		}
	}

	[Fact]
	public void NoPromotionPastTheCoLeaderLimit() {
		using (Game game = new Game()) {
			GameServer.User user = Game.Server.FindUser(ServerController.UserID);
			GameServer.Clan clan = Create(game, "Twin Peaks", 1);
			GameServer.User elder = Filler();
			// Both fillers join the type-1 clan; the second joined is kept as `elder`.
			Send(Filler(), "clan_join", "clan_id", clan.id);
			Send(elder, "clan_join", "clan_id", clan.id);
			// With the leader at members[0], members[1] is promoted twice and members[2], `elder`,
			// once, giving one CoLeader and one Elder.
			foreach (int i in new[] { 1, 1, 2 })
				Send(user, "clan_member_promote", "clan_member_id", clan.members[i].id);
			ClanWindow window = OpenMyClan(game);
			Member(game, elder.id, "Label_Elder").Press();
			window.Promote();
			// Promoting that Elder through the window shows a message window instead.
			Shown(game, "msg.clan.6");
		}
	}

	[Fact]
	public void ARefusedInviteLeavesNoGapInTheChat() {
		using (Game game = new Game()) {
			GameServer.User user = NewPlayer(game);
			foreach (string name in new[] { "North Gate", "South Gate" })
				Send(Fill(name, 1, 0).members[0].user, "clan_invite_send", "target_user_id", user.id, "message", "Join " + name);
			OpenChat(game, false);
			Card<ChatCard>(game, c => c.CurrentMessage?.message == "Join South Gate", "second invite");
			// Both cards are waited for before the first one's position is taken, so both are
			// shown.
			Vector3 top = Card<ChatCard>(game, c => c.CurrentMessage?.message == "Join North Gate", "first invite").transform.localPosition;
			Answer(game, m => m.message == "Join North Gate", "Refuse", "clan_invite_decline");
			// After refusing the first invite, the second card must sit where the first was.
			Assert.Equal(top, Card<ChatCard>(game, c => c.CurrentMessage?.message == "Join South Gate", "second invite").transform.localPosition);
		}
	}

	// Server side players made through the server's own commands
	static GameServer.User Filler() {
		// register answers with JSON holding user_id; a login with that id follows, and the
		// server's record is returned.
		int id = (int)JObject.Parse(Game.Server.Handle(new Dictionary<string, string> { ["cmd_id"] = "register" }))["user_id"];
		Game.Server.Handle(new Dictionary<string, string> { ["cmd_id"] = "login", ["user_id"] = id.ToString() });
		return Game.Server.FindUser(id);
	}

	static string Send(GameServer.User u, string cmd, params object[] pairs) {
		Dictionary<string, string> form = new Dictionary<string, string> { ["cmd_id"] = cmd, ["user_id"] = u.id.ToString(), ["auth_key"] = u.auth_key };
		// pairs come as key then value; each value goes through ToString into the form.
		for (int i = 0; i < pairs.Length; i += 2)
			form[(string)pairs[i]] = pairs[i + 1].ToString();
		// The answer's "id" field comes back as a string, which tests compare to expected answer
		// ids.
		return (string)JObject.Parse(Game.Server.Handle(form))["id"];
	}

	static GameServer.Clan Fill(string name, int joinType, int glory) {
		GameServer.User leader = Filler();
		// The creating filler becomes leader, so leader.clan is the new clan; glory goes out as
		// join_min_trophies.
		Send(leader, "clan_create", "name", name, "join_type", joinType, "join_min_trophies", glory, "country_id", 1);
		return leader.clan;
	}

	[Fact]
	public void InputRulesCreatePriceJoinChecksAndRanks() {
		// full gets filled to the limit, shut has join type 3, high asks for 1 trophy, low is open
		// with none.
		GameServer.Clan full = Fill("Full Gate", 1, 0), shut = Fill("Shut Gate", 3, 0), high = Fill("High Gate", 1, 1), low = Fill("Low Gate", 1, 0);
		// The member limit is read from the first entry of the static clan_level data.
		int max = (int)Game.Server.Static["clan_level"][0]["max_members"];
		List<GameServer.User> members = new List<GameServer.User>();
		while (full.members.Count < max) {
			members.Add(Filler());
			Send(members.Last(), "clan_join", "clan_id", full.id);
		}
		// Once full reaches max members, one more join is answered with id "233".
		Assert.Equal("233", Send(Filler(), "clan_join", "clan_id", full.id));
		GameServer.User leader = full.members[0].user;
		// A plain member trying to kick the leader is answered with "237".
		Assert.Equal("237", Send(members[0], "clan_member_kick", "clan_member_id", full.members[0].id));
		Send(leader, "clan_member_promote", "clan_member_id", full.members[1].id);
		Send(leader, "clan_member_promote", "clan_member_id", full.members[1].id);
		Send(leader, "clan_member_promote", "clan_member_id", full.members[2].id);
		// After one CoLeader and one Elder, promoting members[2] again is answered with "241".
		Assert.Equal("241", Send(leader, "clan_member_promote", "clan_member_id", full.members[2].id));

		using (Game game = new Game()) {
			GameServer.User user = Game.Server.FindUser(ServerController.UserID);
			int gold = user.gold;
			ClanEditor editor = OpenEditor(game);
			editor.NameField.text = "ab";
			editor.Create();
			// A two-letter name: after half a second the create is answered, yet no clan exists
			// and no gold is gone.
			game.Run(0.5f);
			Assert.True(ServerController.Instance.IsCommandReady("clan_create"));
			Assert.Null(user.clan);
			Assert.Equal(gold, user.gold);

			// a name holding the word "error" is an answer like any other
			Create(game, "Terror Tower", 1);
			Interface.Instance.OpenClanStats();
			ClanStatistics stats = Window<ClanStatistics>(Interface.Instance.ClanStatsWindow);
			// Already in a clan, joining another only shows a message window.
			PressClan(game, low.id);
			stats.Join();
			Shown(game, "msg.clan.4");
			ClanWindow window = OpenMyClan(game);
			window.Leave();
			game.Until(() => !ClanController.Joined, "left");
			Window<ClanSearchWindow>(Interface.Instance.ClanSearchWindow).CreateClan();
			// After leaving, creating again opens message window 4, a NeedResourceWindow whose
			// label shows CLAN_CREATE_GOLD_PRICE.
			NeedResourceWindow need = (NeedResourceWindow)Interface.Instance.MessageWindows[4];
			Assert.True(need.gameObject.activeSelf);
			Assert.Equal(Game.Server.Constant("CLAN_CREATE_GOLD_PRICE").ToString(), need.PointsLabel.text);

			Interface.Instance.OpenClanStats();
			// Each refused join shows its own message: shut, full and high in turn; low then takes
			// the player in.
			PressClan(game, shut.id);
			stats.Join();
			Shown(game, "msg.clan.3");
			PressClan(game, full.id);
			stats.Join();
			Shown(game, "msg.clan.1");
			PressClan(game, high.id);
			stats.Join();
			Shown(game, "msg.clan.2");
			PressClan(game, low.id);
			stats.Join();
			game.Until(() => ClanController.Joined, "joined");
			Assert.Same(low, user.clan);
		}
	}
}
