// Game server stand-in: clans (create, edit, rating, search, join, leave, requests, invites, ranks)
// and the global and clan chats.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace GameServer {

	public partial class User {
		public Clan clan;
	}

	public class Clan {
		static int nextId = 1;
		public int id = nextId++;
		public string name = string.Empty, description = string.Empty;
		public int join_type, join_min_trophies, country_id, level = 1, exp;
		public List<ClanMember> members = new List<ClanMember>();
		public List<JObject> chat = new List<JObject>();
	}

	// A member: role 1 member, 2 elder, 3 co-leader, 4 leader
	public class ClanMember {
		static int nextId = 1;
		public int id = nextId++;
		public User user;
		public int role, join_time, wins_at_join;
	}

	// A join request (from a user to a clan) or an invite (from a clan member to a user)
	public class ClanLetter {
		static int nextId = 1;
		public int id = nextId++;
		public Clan clan;
		public User from, to;
		public string message;
		public int timestamp;
	}

	public partial class Server {
		readonly List<Clan> clans = new List<Clan>();
		readonly List<ClanLetter> requests = new List<ClanLetter>();
		readonly List<ClanLetter> invites = new List<ClanLetter>();
		readonly List<JObject> globalChat = new List<JObject>();
		const int ChatLength = 50;

		#region Models
		JObject ClanJson(Clan c) {
			return new JObject {
				["id"] = c.id, ["name"] = c.name, ["description"] = c.description, ["join_type"] = c.join_type,
				["join_min_trophies"] = c.join_min_trophies, ["country_id"] = c.country_id, ["level"] = c.level, ["exp"] = c.exp,
				["glory"] = c.members.Sum(m => m.user.trophies), ["members_count"] = c.members.Count, ["regions"] = 0,
				["members"] = new JArray(c.members.Select(MemberJson))
			};
		}

		JObject MemberJson(ClanMember m) {
			return new JObject {
				["id"] = m.id, ["user_id"] = m.user.id, ["clan_id"] = m.user.clan.id, ["name"] = m.user.name, ["level"] = m.user.level,
				["trophies"] = m.user.trophies, ["league_id"] = m.user.league_id, ["role"] = m.role, ["battles_won"] = m.user.battles_won,
				["last_wins"] = m.user.battles_won - m.wins_at_join, ["join_time"] = m.join_time
			};
		}

		// The user's clan as the client parses it (with its members), or null when the user is in none
		public JObject ClanModel(User u) {
			return u.clan == null ? null : ClanJson(u.clan);
		}

		// The user's member model in the clan (role: 1 member .. 4 leader), or null when the user is in none
		public JObject MemberModel(User u) {
			return u.clan == null ? null : MemberJson(Member(u));
		}

		// A chat line, a request or an invite: the text, who sent it and the clan it concerns
		JObject Letter(string message, int timestamp, User from, Clan clan, int role) {
			return new JObject {
				["message"] = message, ["timestamp"] = timestamp,
				["user_model"] = new JObject { ["id"] = from.id, ["name"] = from.name, ["league_id"] = from.league_id },
				["clan_model"] = new JObject { ["id"] = clan?.id ?? 0, ["name"] = clan?.name ?? string.Empty, ["role"] = role }
			};
		}

		JArray Letters(IEnumerable<ClanLetter> list, bool invite) {
			return new JArray(list.Select(l => {
				JObject json = Letter(l.message, l.timestamp, l.from, l.clan, invite && l.from.clan == l.clan ? Member(l.from).role : 0);
				json["id"] = l.id;
				return json;
			}));
		}

		JObject ClanAnswer(User u) {
			JObject answer = new JObject { ["user_model"] = u.Model() };
			if (u.clan != null)
				answer["clan_model"] = ClanJson(u.clan);
			return answer;
		}
		#endregion

		#region Rules
		ClanMember Member(User u) {
			return u.clan?.members.First(m => m.user == u);
		}

		Clan MyClan(User u) {
			if (u.clan == null)
				throw new Refusal("236", "not in a clan");
			return u.clan;
		}

		Clan FindClan(int id) {
			return clans.FirstOrDefault(c => c.id == id) ?? throw new Refusal("231", "no clan " + id);
		}

		int MaxMembers(Clan c) {
			return (int)Static["clan_level"].First(l => (int)l["level"] == c.level)["max_members"];
		}

		// A text that is not blank, unless it may be empty
		static void CheckText(string text, bool empty) {
			if (!empty && text.Trim().Length == 0)
				throw new Refusal("240", "text not allowed");
		}

		// The clan editor's rules: name 3-20 letters, digits, '_' or spaces, description empty or 3-76 of them
		void CheckClanInput(string name, string description, int joinType, int minGlory, int country) {
			Regex valid = new Regex(@"^[\p{L}0-9_ ]+$");
			if (name.Length < 3 || name.Length > 20 || !valid.IsMatch(name) || (description.Length > 0 &&
				(description.Length < 3 || description.Length > 76 || !valid.IsMatch(description)))
				|| joinType < 1 || joinType > 3 || minGlory < 0 || minGlory > 999999 || Row("clan_countries", country) == null)
				throw new Refusal("235", "clan name or settings not valid");
			CheckText(name + " " + description, false);
		}

		// Who may join a clan: not in a clan, the clan not closed (not invitations only for a direct join), not full, enough glory
		void CheckJoin(User u, Clan c, bool direct) {
			if (u.clan != null)
				throw new Refusal("230", "already in a clan");
			if (c.join_type == 3 || (direct && c.join_type != 1))
				throw new Refusal("232", "clan not open");
			CheckRoom(c);
			if (u.trophies < c.join_min_trophies)
				throw new Refusal("234", "not enough glory");
		}

		void CheckRoom(Clan c) {
			if (c.members.Count >= MaxMembers(c))
				throw new Refusal("233", "clan full");
		}

		// Joins the user to the clan; the user's requests and invites are done with
		void AddMember(Clan c, User u, int role) {
			c.members.Add(new ClanMember { user = u, role = role, join_time = Now, wins_at_join = u.battles_won });
			u.clan = c;
			requests.RemoveAll(r => r.from == u);
			invites.RemoveAll(i => i.to == u);
		}

		// A member of the actor's clan that the actor outranks
		ClanMember Subordinate(User u, int memberId) {
			ClanMember target = MyClan(u).members.FirstOrDefault(m => m.id == memberId) ?? throw new Refusal("239", "no member " + memberId);
			if (Member(u).role <= target.role)
				throw new Refusal("237", "rank too low");
			return target;
		}

		// A request to the actor's clan, which the actor (elder or higher) answers
		ClanLetter Request(User u, Dictionary<string, string> form) {
			Clan c = MyClan(u);
			ClanLetter r = requests.FirstOrDefault(x => x.id == Int(form, "clan_request_id") && x.clan == c) ?? throw new Refusal("239", "no request");
			if (Member(u).role < 2)
				throw new Refusal("237", "rank too low");
			return r;
		}

		ClanLetter Invite(User u, Dictionary<string, string> form) {
			return invites.FirstOrDefault(x => x.id == Int(form, "clan_invite_id") && x.to == u) ?? throw new Refusal("239", "no invite");
		}
		#endregion

		partial void AddClanState(User u, JObject state) {
			if (u.clan != null)
				state["clan_model"] = ClanJson(u.clan);
		}

		#region Clan commands
		[Command("clan_create")]
		JObject ClanCreate(User u, Dictionary<string, string> form) {
			if (u.clan != null)
				throw new Refusal("230", "already in a clan");
			Clan c = new Clan { name = Text(form, "name"), description = Text(form, "description"), join_type = Int(form, "join_type"),
				join_min_trophies = Int(form, "join_min_trophies"), country_id = Int(form, "country_id") };
			CheckClanInput(c.name, c.description, c.join_type, c.join_min_trophies, c.country_id);
			u.Pay(Constant("CLAN_CREATE_GOLD_PRICE"), 0);
			clans.Add(c);
			AddMember(c, u, 4);
			return ClanAnswer(u);
		}

		[Command("clan_edit")]
		JObject ClanEdit(User u, Dictionary<string, string> form) {
			Clan c = MyClan(u);
			if (Member(u).role != 4)
				throw new Refusal("237", "only the leader edits the clan");
			CheckClanInput(Text(form, "name"), Text(form, "description"), Int(form, "join_type"), Int(form, "join_min_trophies"), Int(form, "country_id"));
			c.name = Text(form, "name");
			c.description = Text(form, "description");
			c.join_type = Int(form, "join_type");
			c.join_min_trophies = Int(form, "join_min_trophies");
			c.country_id = Int(form, "country_id");
			return ClanAnswer(u);
		}

		// The clan rating: every clan, most glory first
		[Command("clan_list")]
		JObject ClanList(User u, Dictionary<string, string> form) {
			return new JObject { ["user_model"] = u.Model(), ["clans_list"] = new JArray(clans.Select(ClanJson).OrderByDescending(c => (int)c["glory"])) };
		}

		// The clans within the asked ranges (0: any join type, any country), asking at least the given glory to join
		[Command("clan_search")]
		JObject ClanSearch(User u, Dictionary<string, string> form) {
			string name = Text(form, "name");
			int type = Int(form, "join_type"), country = Int(form, "country_id");
			IEnumerable<JObject> found = clans.Select(ClanJson).Where(c =>
				((string)c["name"]).IndexOf(name, System.StringComparison.OrdinalIgnoreCase) >= 0
				&& (int)c["level"] >= Int(form, "min_level") && (int)c["level"] <= Int(form, "max_level")
				&& (int)c["glory"] >= Int(form, "min_glory") && (int)c["glory"] <= Int(form, "max_glory")
				&& (int)c["members_count"] >= Int(form, "min_members") && (int)c["members_count"] <= Int(form, "max_members")
				&& (type == 0 || (int)c["join_type"] == type) && (country == 0 || (int)c["country_id"] == country)
				&& (int)c["join_min_trophies"] >= Int(form, "join_min_trophies"));
			return new JObject { ["user_model"] = u.Model(), ["clans_list"] = new JArray(found) };
		}

		[Command("clan_get_members")]
		JObject ClanGetMembers(User u, Dictionary<string, string> form) {
			return new JObject { ["user_model"] = u.Model(), ["clans_list"] = ClanJson(FindClan(Int(form, "clan_id"))) };
		}

		[Command("clan_join")]
		JObject ClanJoin(User u, Dictionary<string, string> form) {
			Clan c = FindClan(Int(form, "clan_id"));
			CheckJoin(u, c, true);
			AddMember(c, u, 1);
			return ClanAnswer(u);
		}

		// A leader leaves last (the clan ends) or after passing the lead on
		[Command("clan_leave")]
		JObject ClanLeave(User u, Dictionary<string, string> form) {
			Clan c = MyClan(u);
			if (Member(u).role == 4 && c.members.Count > 1)
				throw new Refusal("238", "the leader passes the lead first");
			c.members.Remove(Member(u));
			u.clan = null;
			if (c.members.Count == 0) {
				clans.Remove(c);
				requests.RemoveAll(r => r.clan == c);
				invites.RemoveAll(i => i.clan == c);
			}
			return new JObject { ["user_model"] = u.Model() };
		}

		[Command("clan_request_send")]
		JObject ClanRequestSend(User u, Dictionary<string, string> form) {
			Clan c = FindClan(Int(form, "target_clan_id"));
			CheckJoin(u, c, false);
			CheckText(Text(form, "message"), true);
			if (!requests.Any(r => r.from == u && r.clan == c))
				requests.Add(new ClanLetter { clan = c, from = u, message = Text(form, "message"), timestamp = Now });
			return new JObject { ["user_model"] = u.Model() };
		}

		// The requests to the player's clan
		[Command("clan_request_get")]
		JObject ClanRequestGet(User u, Dictionary<string, string> form) {
			return new JObject { ["clan_requests"] = Letters(requests.Where(r => r.clan == u.clan && u.clan != null), false) };
		}

		[Command("clan_request_accept")]
		JObject ClanRequestAccept(User u, Dictionary<string, string> form) {
			ClanLetter r = Request(u, form);
			if (r.from.clan != null)
				throw new Refusal("230", "already in a clan");
			CheckRoom(u.clan);
			AddMember(u.clan, r.from, 1);
			JObject answer = ClanAnswer(u);
			answer["clan_requests"] = Letters(requests.Where(x => x.clan == u.clan), false);
			return answer;
		}

		[Command("clan_request_decline")]
		JObject ClanRequestDecline(User u, Dictionary<string, string> form) {
			requests.Remove(Request(u, form));
			return new JObject { ["user_model"] = u.Model(), ["clan_requests"] = Letters(requests.Where(x => x.clan == u.clan), false) };
		}

		[Command("clan_invite_send")]
		JObject ClanInviteSend(User u, Dictionary<string, string> form) {
			Clan c = MyClan(u);
			User target = FindUser(Int(form, "target_user_id")) ?? throw new Refusal("239", "no player");
			if (target.clan != null)
				throw new Refusal("230", "already in a clan");
			CheckText(Text(form, "message"), true);
			if (!invites.Any(i => i.to == target && i.clan == c))
				invites.Add(new ClanLetter { clan = c, from = u, to = target, message = Text(form, "message"), timestamp = Now });
			return new JObject { ["user_model"] = u.Model() };
		}

		// The invites to the player
		[Command("clan_invite_get")]
		JObject ClanInviteGet(User u, Dictionary<string, string> form) {
			return new JObject { ["clan_invites"] = Letters(invites.Where(i => i.to == u), true) };
		}

		[Command("clan_invite_accept")]
		JObject ClanInviteAccept(User u, Dictionary<string, string> form) {
			ClanLetter invite = Invite(u, form);
			if (u.clan != null)
				throw new Refusal("230", "already in a clan");
			CheckRoom(invite.clan);
			AddMember(invite.clan, u, 1);
			JObject answer = ClanAnswer(u);
			answer["clan_invites"] = Letters(invites.Where(i => i.to == u), true);
			return answer;
		}

		[Command("clan_invite_decline")]
		JObject ClanInviteDecline(User u, Dictionary<string, string> form) {
			invites.Remove(Invite(u, form));
			return new JObject { ["user_model"] = u.Model(), ["clan_invites"] = Letters(invites.Where(i => i.to == u), true) };
		}

		// One rank up; a co-leader's place needs room at the clan's level; a new leader takes the lead from the actor
		[Command("clan_member_promote")]
		JObject ClanMemberPromote(User u, Dictionary<string, string> form) {
			ClanMember target = Subordinate(u, Int(form, "clan_member_id"));
			int coleaders = (int)Static["clan_level"].First(l => (int)l["level"] == u.clan.level)["coleader_count"];
			if (target.role == 2 && u.clan.members.Count(m => m.role == 3) >= coleaders)
				throw new Refusal("241", "no room for another co-leader");
			target.role++;
			if (target.role == 4)
				Member(u).role = 3;
			return ClanAnswer(u);
		}

		[Command("clan_member_demote")]
		JObject ClanMemberDemote(User u, Dictionary<string, string> form) {
			ClanMember target = Subordinate(u, Int(form, "clan_member_id"));
			if (target.role == 1)
				throw new Refusal("237", "lowest rank");
			target.role--;
			return ClanAnswer(u);
		}

		[Command("clan_member_kick")]
		JObject ClanMemberKick(User u, Dictionary<string, string> form) {
			ClanMember target = Subordinate(u, Int(form, "clan_member_id"));
			u.clan.members.Remove(target);
			target.user.clan = null;
			return ClanAnswer(u);
		}
		#endregion

		#region Chat
		JObject Say(User u, List<JObject> chat, Dictionary<string, string> form) {
			CheckText(Text(form, "message"), false);
			chat.Add(Letter(Text(form, "message"), Now, u, u.clan, Member(u)?.role ?? 0));
			return Messages(chat);
		}

		// The latest lines, oldest first
		static JObject Messages(List<JObject> chat) {
			return new JObject { ["messages"] = new JArray(chat.Skip(System.Math.Max(0, chat.Count - ChatLength))) };
		}

		[Command("chat_global_send")]
		JObject ChatGlobalSend(User u, Dictionary<string, string> form) {
			return Say(u, globalChat, form);
		}

		[Command("chat_global_get")]
		JObject ChatGlobalGet(User u, Dictionary<string, string> form) {
			return Messages(globalChat);
		}

		// Refused to a player in no clan (whose client asks for its invites after the answer)
		[Command("chat_clan_send")]
		JObject ChatClanSend(User u, Dictionary<string, string> form) {
			return Say(u, MyClan(u).chat, form);
		}

		// The clan's lines; none for a player in no clan
		[Command("chat_clan_get")]
		JObject ChatClanGet(User u, Dictionary<string, string> form) {
			return Messages(u.clan?.chat ?? new List<JObject>());
		}
		#endregion
	}
}
