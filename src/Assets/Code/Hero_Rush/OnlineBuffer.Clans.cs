using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public partial class OnlineBuffer {
	#region Clans
	// The player's clan: its info, its members and the player's rank in it
	public void ParseMyClan(JSONNode node) {
		ClanMembers = ParseClanMembers(node["members"]);
		ClanMember self;
		if (ClanMembers.TryGetValue(CurrentUserData.id, out self)) {
			ClanController.CurrentRank = self.Rank;
		}
		ClanController.Instance.UpdateMyClanInfo(ParseClanInfo(node));
	}

	// A clan looked at (clan window preview, a profile): its info and members; for the player's own
	// clan the player's clan is updated too, or cleaned when the player is no longer in it
	public void ParseOtherClan(JSONNode node, bool profile) {
		ClanInfo info = ParseClanInfo(node);
		OtherClanMembers = ParseClanMembers(node["members"]);
		ClanController.Instance.SetPreviewClan(info);
		if (info.ClanID == ClanController.Instance.ClanID) {
			if (OtherClanMembers.ContainsKey(CurrentUserData.id)) {
				ParseMyClan(node);
			}
			else {
				CleanClanInfo();
			}
		}
		if (OnClanMembersUpdate != null) {
			OnClanMembersUpdate();
		}
	}

	// The clan rating
	public void ParseClanList(JSONNode node) {
		ClanList = ParseClans(node);
	}

	public void ParseClanSearch(JSONNode node) {
		ClanSearchList = ParseClans(node);
	}

	// The player has left the clan
	public void CleanClanInfo() {
		ClanMembers = new Dictionary<int, ClanMember>();
		ClanController.CurrentRank = 1;
		ClanController.Instance.UpdateMyClanInfo(new ClanInfo());
		ClanController.Instance.CleanRequests();
	}

	Dictionary<int, ClanInfo> ParseClans(JSONNode node) {
		Dictionary<int, ClanInfo> clans = new Dictionary<int, ClanInfo>();
		for (int i = 0; i < node.Count; i++) {
			ClanInfo info = ParseClanInfo(node[i]);
			clans[info.ClanID] = info;
		}
		return clans;
	}

	ClanInfo ParseClanInfo(JSONNode node) {
		ClanInfo info = new ClanInfo();
		info.ClanID = node["id"].AsInt;
		info.Name = (string)node["name"];
		info.Description = (string)node["description"];
		info.Country = node["country_id"].AsInt;
		info.Level = node["level"].AsInt;
		info.JoinType = node["join_type"].AsInt;
		info.MinGlory = node["join_min_trophies"].AsInt;
		info.MembersCount = node["members_count"].AsInt;
		info.Glory = node["glory"].AsInt;
		info.Regions = node["regions"].AsInt;
		info.Experience = node["exp"].AsInt;
		return info;
	}

	// A clan's members by their player's id
	Dictionary<int, ClanMember> ParseClanMembers(JSONNode node) {
		Dictionary<int, ClanMember> members = new Dictionary<int, ClanMember>();
		for (int i = 0; i < node.Count; i++) {
			JSONNode m = node[i];
			ClanMember member = new ClanMember();
			member.DynamicID = m["id"].AsInt;
			member.PlayerID = m["user_id"].AsInt;
			member.ClanID = m["clan_id"].AsInt;
			member.Name = (string)m["name"];
			member.PublicData.Level = m["level"].AsInt;
			member.PublicData.Glory = m["trophies"].AsInt;
			member.PublicData.LeagueID = m["league_id"].AsInt;
			member.Rank = m["role"].AsInt;
			member.Wins = m["battles_won"].AsInt;
			member.LastWins = m["last_wins"].AsInt;
			member.JoinTime = m["join_time"].AsInt;
			members[member.PlayerID] = member;
		}
		return members;
	}
	#endregion

	#region Invites and requests
	// The invites to the player: shown in the clan chat
	public void ParseClanInvites(JSONNode node) {
		ClanController.Instance.CleanInvites();
		for (int i = 0; i < node.Count; i++) {
			ClanInvite invite = new ClanInvite();
			invite.ID = node[i]["id"].AsInt;
			ParseLetter(invite, node[i]);
			ClanController.Instance.AddInvite(invite);
		}
		ChatController.GetInstance().UpdateClanInvite(ClanController.Instance.InviteList);
		InvokeUpdateChat();
	}

	// The requests to join the player's clan: shown in the clan chat
	public void ParseClanRequests(JSONNode node) {
		ClanController.Instance.CleanRequests();
		for (int i = 0; i < node.Count; i++) {
			ClanRequest request = new ClanRequest();
			request.ID = node[i]["id"].AsInt;
			ParseLetter(request, node[i]);
			ClanController.Instance.AddRequest(request);
		}
		ChatController.GetInstance().UpdateClanRequest(ClanController.Instance.RequestList);
		InvokeUpdateChat();
	}

	// The text, its sender and the clan it concerns
	void ParseLetter(ChatMessage letter, JSONNode node) {
		letter.message = (string)node["message"];
		letter.sendTime = node["timestamp"].AsDouble;
		letter.userID = node["user_model"]["id"].AsInt;
		letter.userName = (string)node["user_model"]["name"];
		letter.leadgueID = node["user_model"]["league_id"].AsInt;
		letter.clanID = node["clan_model"]["id"].AsInt;
		letter.ClanName = (string)node["clan_model"]["name"];
		letter.ClanRank = node["clan_model"]["role"].AsInt;
	}
	#endregion

	// Tells the chat window that its lists changed
	public void InvokeUpdateChat() {
		if (OnChatUpdate != null) {
			OnChatUpdate();
		}
	}
}
