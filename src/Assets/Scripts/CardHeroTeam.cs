using UnityEngine;
using UnityEngine.UI;

// A hero card of the team window: the hero's name, level, rarity and might, and whether it is in the
// team. A press picks the hero for the window's buttons, or as the target of the hero being used.
public class CardHeroTeam : MonoBehaviour {
	public Text NameLabel;
	public Text LevelLabel;
	public Text RarityLabel;
	public Text PowerLabel;
	public GameObject TeamMark;
	public Image Back;

	private Hero CurrentHero;

	public void SetHero(Hero hero) {
		CurrentHero = hero;
	}

	public void UpdateWindow() {
		NameLabel.text = CurrentHero.FullName.ToUpper();
		LevelLabel.text = CurrentHero.Level.ToString();
		RarityLabel.text = TextController.Instance.getRarityText(CurrentHero.RareLevel).ToUpper();
		RarityLabel.color = Interface.Instance.GetColor(CurrentHero.RareLevel);
		PowerLabel.text = CurrentHero.AttackPower.ToString();
		TeamMark.SetActive(CurrentHero.isChoosen);
	}

	public void ShowCard() {
		gameObject.SetActive(true);
	}

	public void HideCard() {
		gameObject.SetActive(false);
	}

	public void SetNormal() {
		Back.color = Color.white;
	}

	public void SetUseSelect() {
		Back.color = TeamManager.Instance.UseSelectColor;
	}

	public void Press() {
		if (TeamManager.Instance.StartHeroUse) {
			TeamManager.Instance.UseCurrentHero(CurrentHero);
		}
		else {
			TeamManager.Instance.SetCurrentCard(this);
			TeamManager.Instance.SetCurrentHero(CurrentHero);
			TeamManager.Instance.ShowButtons();
		}
	}
}
