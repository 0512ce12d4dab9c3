using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public partial class OnlineBuffer {
	public void ParseBuildings(JSONNode node) { }
	public void ParseEvents(JSONNode node) { }
	public void ParseUserTasks(JSONNode node) { }
	public void SetOnlineProfile(ProfileInfo profile) { }
}
