using UnityEngine;

// A hero card of the team window
public class CardHeroTeam : MonoBehaviour {
	public void SetHero(Hero hero) { }
	public void UpdateWindow() { }
	public void ShowCard() { }
	public void HideCard() { }
	public void SetNormal() { }
	public void SetUseSelect() { }
}
