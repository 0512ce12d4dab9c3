/*
 * Fills one battle-science card showing the two alternative spells of a branch at its current
 * level, and reports a left or right pick to the server and to the battle science window.
 * UpdateInfo pulls the branch from BalanceController, substitutes the spell numbers into the short
 * texts and mirrors the branch's stored choice in StateControl. The window calls UpdateInfo and
 * then MakeSelected, so the highlight is reset here and set afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BattleSciencePanel : MonoBehaviour {
	public ArrowState StateControl;
	public Text Desc1;
	public Text Desc2;
	public GameObject SelectLine;
	public int SpellID = 0;
	public Image IconLeft;
	public Image IconRight;
	private BattleScienceSkill CurrentUpgrade;
	private BattleScienceBranch CurrentBranch;

	void Start () {
	
	}
	
	public void UpdateInfo(){
		CurrentBranch = BalanceController.Instance.GetBattleBranch (SpellID);

		// Level 0 is clamped to index 0, so an unlearned branch still shows the numbers of its
		// first skill.
		int index = CurrentBranch.Level - 1;
		if (index < 0) {
			index = 0;		
		}
		CurrentUpgrade = CurrentBranch.GetSkillByIndex (index);

		string desc1 = TextController.Instance.getText (CurrentBranch.DescLeftShort);
		string desc2 = TextController.Instance.getText (CurrentBranch.DescRightShort);
		
		//upgrade skill
		desc1 = desc1.Replace ("<x>", CurrentUpgrade.Spell1.ActivationPrice.ToString ());
		desc1 = desc1.Replace ("<y>", CurrentUpgrade.Spell1.Damage.ToString ());
		desc1 = desc1.Replace ("<t>", CurrentUpgrade.Spell1.TargetNumber.ToString ());
		
		desc2 = desc2.Replace ("<x>", CurrentUpgrade.Spell2.ActivationPrice.ToString ());
		desc2 = desc2.Replace ("<y>", CurrentUpgrade.Spell2.Damage.ToString ());
		desc2 = desc2.Replace ("<t>", CurrentUpgrade.Spell2.TargetNumber.ToString ());

		Desc1.text = desc1;
		Desc2.text = desc2;

		if (CurrentBranch.Choice == 1) {
			StateControl.Select1();
		}
		else if (CurrentBranch.Choice == 2){
			StateControl.Select2();
		}
		else {
			StateControl.Unselect();	
		}

		// The operands are joined as strings from left to right, so SpellID 3 gives the key "31"
		// and not the number 4.
		string path1 = string.Empty + SpellID + 1;
		string path2 = string.Empty + SpellID + 2;
		Sprite icon1 = Storage.Instance.GetBattleScienceIcon(path1);
		if (icon1 != null) {
			IconLeft.sprite = icon1;		
		}

		Sprite icon2 = Storage.Instance.GetBattleScienceIcon (path2);
		if (icon2 != null) {
			IconRight.sprite = icon2;		
		}

		SelectLine.SetActive (false);
	}

	public void MakeSelected(bool value){
		SelectLine.SetActive (value);
	}
	public void SelectLeft(){
		// The server is told only when the choice actually changes; the window is refreshed either
		// way.
		if (CurrentBranch.Choice != 1) {
			CurrentBranch.Choice = 1;		
			ServerController.Instance.ChoiceBattleScience(CurrentBranch.DynamicID, 1);
		}

		BattleScienceWindow.Instance.SetCurrentSpell(SpellID, CurrentUpgrade);
	}

	public void SelectRight(){
		if (CurrentBranch.Choice != 2) {
			CurrentBranch.Choice = 2;		
			ServerController.Instance.ChoiceBattleScience(CurrentBranch.DynamicID, 2);
		}

		BattleScienceWindow.Instance.SetCurrentSpell(SpellID, CurrentUpgrade);
	}
}
