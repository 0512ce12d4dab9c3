using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public partial class OnlineBuffer {
	public void InvokeUpdateChat() { }
	public void ParseMyClan(JSONNode node) { }
	public void ParseOtherClan(JSONNode node, bool profile) { }
	public void ParseClanList(JSONNode node) { }
	public void ParseClanSearch(JSONNode node) { }
	public void ParseClanInvites(JSONNode node) { }
	public void ParseClanRequests(JSONNode node) { }
	public void CleanClanInfo() { }
}
