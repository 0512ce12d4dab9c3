using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public partial class OnlineBuffer {
	public void ParseGeneralScience(JSONNode node, bool login) { }
	public void ParseStatScience(JSONNode node, bool login) { }
	public void ParseUnitScience(JSONNode node, bool login) { }
	public void ParseBattleScience(JSONNode node, bool login) { }
}
