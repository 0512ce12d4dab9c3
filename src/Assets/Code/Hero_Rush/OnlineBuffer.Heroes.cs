using SimpleJSON;

// The heroes' answers: the hire candidates, one changed hero, the player's purchases
public partial class OnlineBuffer {
	#region Heroes
	// The candidates of a hire search
	public void ParseHireHeroes(JSONNode node) {
		HireHeroesList.Clear();
		for (int i = 0; i < node.Count; i++) {
			HireHeroesList.Add(ParseHero(node[i]));
		}
	}

	// The candidates are in: the hire result window shows them
	public void OnHireUpdate() {
		Interface.OnHireResult();
	}

	// One hero hired, trained, levelled, classed, raised or fed: the list holds only that hero
	public Hero ParseHeroUpgrade(JSONNode node) {
		ParseUserModel(node["user_model"]);
		CurrentUserData.CleanHeroes();
		Hero h = ParseHero(node["user_unit"]);
		CurrentUserData.HeroesList.Add(h);
		InvokeUpdate();
		return h;
	}

	// A premium hero bought with crystals
	public void ParsePremiumBuy(JSONNode node) {
		ParseHeroUpgrade(node);
	}

	// Resources bought (training points)
	public void ParseUserUpgrade(JSONNode node) {
		ParseUserModel(node["user_model"]);
		InvokeUpdate();
	}
	#endregion
}
