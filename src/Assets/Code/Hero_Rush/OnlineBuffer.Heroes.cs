using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public partial class OnlineBuffer {
	public void OnHireUpdate() { }
	public Hero ParseHeroUpgrade(JSONNode node) { return null; }
	public void ParseHireHeroes(JSONNode node) { }
	public void ParsePremiumBuy(JSONNode node) { }
	public void ParseUserUpgrade(JSONNode node) { }
}
