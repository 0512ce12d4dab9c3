/*
 * Tab for one upgrade class: Press tells ScienceSkillList to switch to ClassType, then Select
 * raises the tab to a height of 67 with the selected sprite. Unselect lowers it to 63 with the
 * normal sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillTab : ButtonState {

	public Text TabText;
	public ScienceSkillList.UpgradeType ClassType;

	private Image BackImage;
	private bool selected;
	
	void Awake() {
		BackImage = GetComponent<Image>();
	}

	public void SetName (string m) {
		TabText.text = m;
	}

	public void Press () {
		ScienceSkillList.Instance.PressTab(ClassType);
		Select();
	}

	public void Select () {
		RectTransform HeightRT = GetComponent<RectTransform>();
		HeightRT.SetHeight(67f);

		GetComponent<Image>().sprite = selectedSprite;
		selected = true;
	}

	public void Unselect () {
		RectTransform HeightRT = GetComponent<RectTransform>();
		HeightRT.SetHeight(63f);
		GetComponent<Image>().sprite = normalSprite;
	}
}
