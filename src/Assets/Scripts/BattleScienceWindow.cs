/*
 * Shows and upgrades battle-science branches. Each BattleSciencePanel shows one branch, and this
 * window shows the currently chosen branch in detail: its level, the chosen spell's long
 * description with current and next values, the dust price, and an upgrade or max-level button
 * gated by player level. A panel click goes through SetCurrentSpell, and a server science update
 * goes through OnServerUpdate; both redraw every panel and then the detail area. Upgrades are only
 * requested from the server here, and the redraw comes from the server's update event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleScienceWindow : MonoBehaviour {
	public static BattleScienceWindow Instance;
	/// <summary>
	/// Static, so the chosen branch survives closing and reopening the window; it starts on branch
	/// 1.
	/// </summary>
	public static int CurrentSpellID = 1;

	public Text SkillName;
	public Text SkillDesc1;
	public Text SkillDesc2;
	public Text LevelLabel;
	public Image Icon;
	public List<BattleSciencePanel> ScienceList;
	private BattleScienceSkill CurrentSkill;
	private BattleScienceBranch CurrentBranch;
	public Text PriceLabel;
	public Text MagicDustLabel;
	public Text NeedObject;
	public Text NeedLabel;
	private int SelectedSide = 0;
	public GameObject UpgradeButton;
	public GameObject MaxLevelButton;
	/// <summary>
	/// Static and set in Start. Unity calls OnEnable before Start, so the first OnEnable skips
	/// UpdateAll, which would need CurrentBranch.
	/// </summary>
	private static bool Initialized = false;

	private void Awake(){
		if (Instance == null) {
			Instance = this;	
		}
		else {
			// Removes only this component when a second copy appears; the first instance stays the
			// target of Instance.
			Destroy(this);
		}	
	}

	// Use this for initialization
	void Start () {
		// Removed again in OnDestroy, so a destroyed window stays off the static event.
		ServerController.OnScienceUpdate += OnServerUpdate;

		Initialized = true;
		CurrentBranch = BalanceController.Instance.GetBattleBranch (CurrentSpellID);
		int index = CurrentBranch.Level - 1;
		if (index < 0) {
			index = 0;		
		}
		CurrentSkill = CurrentBranch.GetSkillByIndex (index);
		UpdateAll ();
	}

	void OnDestroy(){
		ServerController.OnScienceUpdate -= OnServerUpdate;
	}

	void Update () {
	}

	public void OnServerUpdate(){
		// Updates that arrive while the window is hidden are skipped; OnEnable redraws when it is
		// shown again.
		if (gameObject.activeInHierarchy) {
			UpdateAll();
		}
	}
	
	private void UpdateAll(){
		Debug.Log ("Update All");

		foreach (BattleSciencePanel card in ScienceList) {
			card.UpdateInfo();
			// Exactly the panel whose SpellID matches CurrentSpellID gets the highlight line;
			// UpdateInfo has just turned it off on every panel.
			if (card.SpellID == CurrentSpellID) {
				card.MakeSelected(true);			
			}
			else {
				card.MakeSelected(false);			
			}
		}
		
		UpdateWindow ();
	}

	void OnEnable(){
		if (Initialized) {
			UpdateAll();
		}
	}
	
	public void CloseWindow(){
		Interface.Instance.CloseBattleScience ();
	}

	public void SetCurrentSpell(int spellID, BattleScienceSkill skill){
		Debug.Log ("Select" + spellID);
		CurrentSpellID = spellID;
		CurrentSkill = skill;
		CurrentBranch = BalanceController.Instance.GetBattleBranch (spellID);
		UpdateAll ();
	}

	private void UpdateWindow(){
		int selected = CurrentBranch.Choice;

		int index = CurrentBranch.Level - 1;
		if(index < 0){
			index = 0;		
		}

		MagicDustLabel.text = Player.Instance.MagicDust.ToString ();

		int count = CurrentBranch.SkillList.Count;
		// CurrentSkill is recomputed from the branch level here, so the skill passed to
		// SetCurrentSpell is replaced on every redraw.
		CurrentSkill = CurrentBranch.GetSkillByIndex (index);

		// Level also serves as the index of the next skill. With 5 skills and Level 5 the index is
		// clamped to 4, and the max-level button replaces the upgrade button.
		int nextLevel = CurrentBranch.Level;
		if (nextLevel >= count) {
			nextLevel = count - 1;
			UpgradeButton.SetActive (false);
			MaxLevelButton.SetActive(true);
		}
		else {
			UpgradeButton.SetActive (true);		
			MaxLevelButton.SetActive(false);
		}
		
		BattleScienceSkill nextSkill = CurrentBranch.GetSkillByIndex (nextLevel);
		// The next level's player-level requirement greys out the upgrade button and shows the
		// needed level.
		if (nextSkill.NeedLevel > Player.Instance.Level) {
			NeedLabel.text = "" + nextSkill.NeedLevel;
			NeedObject.gameObject.SetActive (true);
			UpgradeButton.GetComponent<Image>().material = Interface.Instance.DisabledMaterial;
			UpgradeButton.GetComponent<Button>().interactable = false;
		}
		else {
			NeedLabel.text = string.Empty;
			NeedObject.gameObject.SetActive (false);
			UpgradeButton.GetComponent<Image>().material = null;
			UpgradeButton.GetComponent<Button>().interactable = true;		
		}
		
		string name = TextController.Instance.getText (CurrentBranch.SpellName);
		SkillName.text = name;

		LevelLabel.text = TextController.Instance.getText (Enums.LabelType.Label_Lvl.ToString ()) + ": " + CurrentBranch.Level.ToString ();

		PriceLabel.text = nextSkill.NeedDust.ToString ();

		// Only choice 1 or 2 fills the text. With no choice made, the long description stays empty
		// and the icon is left as it was.
		string skillDesc1 = string.Empty;
		if (selected == 1) {
			string path = string.Empty + CurrentSpellID + 1;
			Sprite icon = Storage.Instance.GetBattleScienceIcon(path);
			if (icon != null) {
				Icon.sprite = icon;		
				Icon.SetNativeSize();
			}
			skillDesc1 = TextController.Instance.getText (CurrentBranch.DescLeftLong);
			// <x>, <y> and <t> take the current skill's values, while <a> and <b> take the next
			// level's values.
			skillDesc1 = skillDesc1.Replace ("<x>", CurrentSkill.Spell1.ActivationPrice.ToString ());
			skillDesc1 = skillDesc1.Replace ("<y>", CurrentSkill.Spell1.Damage.ToString ());
			skillDesc1 = skillDesc1.Replace ("<t>", CurrentSkill.Spell1.TargetNumber.ToString ());

			skillDesc1 = skillDesc1.Replace ("<a>", nextSkill.Spell1.ActivationPrice.ToString ());
			skillDesc1 = skillDesc1.Replace ("<b>", nextSkill.Spell1.Damage.ToString ());

			// Every period gets a blank line after it, so each sentence becomes its own paragraph.
			skillDesc1 = skillDesc1.Replace (".", ".\n\n");

		}
		else if(selected == 2) {
			string path = string.Empty + CurrentSpellID + 2;
			Sprite icon = Storage.Instance.GetBattleScienceIcon(path);
			if (icon != null) {
				Icon.sprite = icon;				
				Icon.SetNativeSize();
			}
			skillDesc1 = TextController.Instance.getText (CurrentBranch.DescRightLong);
			skillDesc1 = skillDesc1.Replace ("<x>", CurrentSkill.Spell2.ActivationPrice.ToString ());
			skillDesc1 = skillDesc1.Replace ("<y>", CurrentSkill.Spell2.Damage.ToString ());
			skillDesc1 = skillDesc1.Replace ("<t>", CurrentSkill.Spell2.TargetNumber.ToString ());

			skillDesc1 = skillDesc1.Replace ("<a>", nextSkill.Spell2.ActivationPrice.ToString ());
			skillDesc1 = skillDesc1.Replace ("<b>", nextSkill.Spell2.Damage.ToString ());

			skillDesc1 = skillDesc1.Replace (".", ".\n\n");
		}

		SkillDesc1.text = skillDesc1;
	}
	
	public void UpgradeScience(){
		BattleScienceBranch scienceBranch = BalanceController.Instance.GetBattleBranch (CurrentSpellID);

		int level = CurrentBranch.Level;
		// Guards against asking for a skill past the last level; Level equals the next skill's
		// index.
		if (level < CurrentBranch.SkillList.Count) {
			BattleScienceSkill skill = scienceBranch.GetSkillByIndex(scienceBranch.Level);

			if (Player.Instance.MagicDust >= skill.NeedDust) {
				// Dust is not deducted here; the new level and balance are expected back through
				// the science update event.
				ServerController.Instance.UpgradeBattleScience(skill.ID);
			}
			else {
				Debug.Log ("Need more magic dust");
				// Passes the shortfall, for example 50 needed minus 30 owned gives 20.
				Interface.Instance.ShowNeedResource(skill.NeedDust - Player.Instance.MagicDust, ResourceType.MagicDust);
			}	
		}
		else {
			Debug.Log("Max Level");
		}
	}
}
