/*
 * List row holding two alternative skills, an upper and a lower button, with at most one marked as
 * chosen. The two-argument setState maps 1 to the upper button, 2 to the lower and 0 to neither.
 * It clears Next and then calls the three-argument setState, which lays out the buttons, selection
 * frames, unlock button and check icon. Because Next is cleared first, the unlock button appears
 * only when the three-argument overload is called directly after SetNext(true). UpdateInfo opens
 * the row on whichever skill is already upgraded.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillCard : ListMember {

	public SkillButton ButtonUP;
	public SkillButton ButtonDown;

	public Image CheckIcon;
	public Image CheckMark;

	public Image UpSelect;
	public Image DownSelect;

	public SkillUpgrade skill1;
	public SkillUpgrade skill2;
	public GameObject UnlockButton;
	public Text UnlockPrice;

	public bool Opened;
	public bool Next;

	public void SelectSkill (SkillUpgrade skill) {
		// Skills are matched by ID against each button's current skill. A skill that matches
		// neither leaves the row unchanged, and the existing Opened flag is kept.
		if (skill.ID == ButtonUP.CurrentSkill.ID) {
			Debug.Log("SetState UP");
			setState(Opened, 1);
		} else if (skill.ID == ButtonDown.CurrentSkill.ID) {
			Debug.Log("SetState Down");
			setState(Opened, 2);
		}
	}

	public void setState (bool opened, int number) {
		// Next is cleared before any numbered change, so a closed row reached this way hides its
		// unlock button and shows the disabled check icon. Numbers other than 0 to 2 still clear
		// Next.
		Next = false;
		if (number == 1) {
			setState(opened, true, false);
		} else if (number == 2) {
			setState(opened, false, true);
		} else if (number == 0) {
			setState(opened, false, false);
		}
	}

	public void SetNext (bool value) {
		Next = value;
	}

	public bool[] getState () {
		// Element 0 is the upper button and element 1 is the lower one.
		bool[] state = {ButtonUP.Selected, ButtonDown.Selected};
		return state;
	}

	public void setSkills (SkillUpgrade skill1, SkillUpgrade skill2) {
		ButtonUP.SetSkill(skill1);
		ButtonDown.SetSkill(skill2);
		this.skill1 = skill1;
		this.skill2 = skill2;
		if (skill1 != null) {
			// Only skill1's price is shown, with a leading minus: a price of 150 becomes "-150".
			UnlockPrice.text = "-" + skill1.Price;
		}
	}

	public void setState (bool opened, bool value1, bool value2) {
		Opened = opened;
		if (!opened) {
			ButtonUP.SetState(0);
			ButtonDown.SetState(0);
			UpSelect.gameObject.SetActive(false);
			DownSelect.gameObject.SetActive(false);
			if (Next) {
				UnlockButton.gameObject.SetActive(true);
			} else {
				UnlockButton.gameObject.SetActive(false);
			}
		} else {
			UnlockButton.gameObject.SetActive(false);
			if (value1) {
				ButtonUP.SetState(1);
				ButtonDown.SetState(2);
				DownSelect.gameObject.SetActive(false);
				UpSelect.gameObject.SetActive(true);
			} else if (value2) {
				ButtonUP.SetState(2);
				ButtonDown.SetState(1);
				UpSelect.gameObject.SetActive(false);
				DownSelect.gameObject.SetActive(true);
			} else {
				ButtonUP.SetState(2);
				ButtonDown.SetState(2);
				UpSelect.gameObject.SetActive(false);
				DownSelect.gameObject.SetActive(false);
			}
		}

		// Open with a choice: the check icon takes the selected sprite, and the check mark shows
		// if either skill is upgraded. Otherwise the mark is hidden, and the icon is normal when
		// open, disabled when closed, or hidden when closed with Next set.
		if (opened && (value1 || value2)) {
			CheckIcon.sprite = CheckIcon.GetComponent<ButtonState>().selectedSprite;
			CheckIcon.gameObject.SetActive(true);
			if (skill1.Upgraded || skill2.Upgraded) {
				CheckMark.gameObject.SetActive(true);
			} else {
				CheckMark.gameObject.SetActive(false);
			}
		} else {
			CheckMark.gameObject.SetActive(false);
			if (!opened) {
				if (Next) {
					CheckIcon.gameObject.SetActive(false);
				} else {
					CheckIcon.sprite = CheckIcon.GetComponent<ButtonState>().disabledSprite;
					CheckIcon.gameObject.SetActive(true);
				}
			} else {
				CheckIcon.sprite = CheckIcon.GetComponent<ButtonState>().normalSprite;
				CheckIcon.gameObject.SetActive(true);
			}
		}
	}

	public override void MakeSelected () {
		if (BackImage != null) {
			if (!Opened) {
				BackImage.sprite = GetComponent<ButtonState>().selectedSprite;
			} else {
				BackImage.sprite = GetComponent<ButtonState>().normalAlternative2;
			}
		}
	}

	public override void MakeReset () {
		if (BackImage != null) {
			// SetType only handles 0: it gives open rows normalAlternative and closed rows
			// disabledSprite.
			SetType(0);
		}
	}

	public override void SetType (int i) {
		if (i == 0) {
			if (Opened) {
				BackImage.sprite = GetComponent<ButtonState>().normalAlternative;
			} else {
				BackImage.sprite = GetComponent<ButtonState>().disabledSprite;
			}
		}
	}

	public override void UpdateInfo () {
		MakeReset();
		// Both skills must be set. An upgraded skill1 takes precedence over skill2, and if neither
		// is upgraded the row's state is left as it was.
		if (skill1 != null && skill2 != null)
		if (skill1.Upgraded) {
			setState(true, 1);
		} else if (skill2.Upgraded) {
			setState(true, 2);
		}
	}
}
