/*
 * Button that shows one SkillUpgrade's icon in one of three looks: state 0 is disabled, 1 is
 * selected and any other value is normal, and only 1 sets Selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillButton : ButtonState {

	public Image Icon;

	public SkillUpgrade CurrentSkill;
	public bool Selected;

	private bool loaded;

	public void SetState (int state) {
		if (state == 0) {
			GetComponent<Image>().sprite = disabledSprite;
			Selected = false;
		} else if (state == 1) {
			GetComponent<Image>().sprite = selectedSprite;
			Selected = true;
		} else {
			GetComponent<Image>().sprite = normalSprite;
			Selected = false;
		}
	}

	public void SetSkill (SkillUpgrade skill) {
		CurrentSkill = skill;
		Sprite icon = Storage.Instance.GetSkillIcon(skill.ID);
		// If no icon is found, Icon keeps its previous sprite and size.
		if (icon != null) {
			Icon.sprite = icon;
			Icon.SetNativeSize();
		}
		loaded = true;
	}
}
