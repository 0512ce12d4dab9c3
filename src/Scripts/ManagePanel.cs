using UnityEngine;

// The buttons shown over a selected hero card
public class ManagePanel : MonoBehaviour {
	public enum ButtonState { NormalLevel, ClassLevel, RarityLevel, MaxLevel, NotInTeam }

	public static ManagePanel Instance;
	public bool ButtonsOpened;

	public void ShowButtons(ButtonState state, HeroCard card) { }
	public void HideButtons(bool instant) { }
	public void ToFrontLayer() { }
	public void ToDefaultLayer() { }
}
