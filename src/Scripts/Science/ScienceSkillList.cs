/*
 * Drives a science-skill screen: a horizontally scrolling list of cards, one per step of the
 * selected tree, each holding a pair of skills, plus a right panel detailing the selected card's
 * pair. Start registers the member-select handler and the server science-update handler. Tabs set
 * CurrentTree and then refresh the list, the window and every card. A click on a card raycasts
 * under the mouse to decide whether it hit a skill button, which sends a choice to the server, or
 * an unlock button, which attempts an unlock.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class ScienceSkillList : MemberList {

	/// <summary>
	/// Awake sets this only while it is empty, so the first instance to wake stays registered.
	/// </summary>
	public static ScienceSkillList Instance;
	public SkillButton SkillBut1;
	public SkillButton SkillBut2;
	public GameObject SelectRect;
	public Vector2 Skill1Position;
	public Vector2 Skill2Position;

	public Text SkillName1;
	public Text SkillName2;
	public Text Skill1Description;
	public Text Skill2Description;
	public Text SkillEffect1;
	public Text SkillEffect2;

	public Checkbox CheckBox1;
	public Checkbox CheckBox2;

	public GameObject RightPanel;

	public SkillCard CurrentSkills;

	private int CurrentIndex;

	public enum UpgradeType {
		Knight, Warrior, Magician, Archer, Rogue
	}

	public List<SkillTab> TabList  = new List<SkillTab>();

	/// <summary>
	/// One-based tree number; PressTab maps Knight through Rogue to 1 through 5, and the same
	/// number selects the balance branch and the science progress.
	/// </summary>
	private int CurrentTree = 1;

	private Vector3 Left = new Vector3(-220f, 0, 0);
	private float CardOffset = 110;
	private int VisibleMembers = 5;

	void Awake () {
		if (Instance == null) {
			Instance = this;
		}
	}

	// Use this for initialization
	void Start () {
		CurrentTree = 1;
		OnSelect += OnMemberSelect;
		SetParametersHorizontal(Left, CardOffset, VisibleMembers);
		UpdateList();
		// Progress counts opened steps, so the last opened card is at progress - 1; for example,
		// progress 3 selects CardList[2]. At 0, CurrentSkills stays null and UpdateWindow hides
		// the right panel.
		int progress = ScienceController.Instance.getSkillProgress(CurrentTree);
		if (progress > 0) {
			CurrentSkills = (SkillCard)CardList[progress - 1];
		}
		UpdateWindow();
		// The event is static, so it is removed again in OnDestroy to keep it from calling a
		// destroyed list.
		ServerController.OnScienceUpdate += OnServerUpdate;
	}

	void OnDestroy () {
		ServerController.OnScienceUpdate -= OnServerUpdate;
	}

	public void OnServerUpdate() {
		// The this != null test uses Unity's overloaded comparison to catch a destroyed object
		// that is still subscribed; inactive screens skip the refresh.
		if (this != null && this.gameObject.activeInHierarchy) {
			UpdateAll();
			UpdateAllCards();
		}
	}

	private void UpdateTabs() {
		// Branches are numbered from 1, so the nth tab in TabList shows the name of branch n.
		int index = 1;
		foreach (SkillTab tab in TabList) {
			SkillBranch branch = BalanceController.Instance.GetSkillBranch(index);
			string name = TextController.Instance.getText(branch.Name).ToUpper();
			tab.SetName(name);
			index ++;
		}
	}

	private void Test () {

	}

	public void PressTab(int tab) {


	}

	public void OnScroll (Vector2 dir) {
		OnScroll(dir, ScienceController.TreeLength);
	}

	private void UpdateList () {
		int membersCount = ScienceController.TreeLength;
		Load(membersCount);
	}
	
	void OnEnable () {
		UpdateList();
		UpdateWindow();
		UpdateTabs();
		PressTab(UpgradeType.Knight);
	}

	void UpdateAll () {
		UpdateList();
		UpdateWindow();
	}

	/// <summary>
	/// Opened cards show both buttons in state 2, except the selected side, which gets state 1, a
	/// checked box and the highlight rectangle at its stored position. Locked cards show both
	/// buttons in state 0 with no highlight.
	/// </summary>
	void UpdateWindow () {
		if (CurrentSkills != null) {
			SkillBut1.SetSkill(CurrentSkills.skill1);
			SkillBut2.SetSkill(CurrentSkills.skill2);

			if (!CurrentSkills.Opened) {
				SkillBut1.SetState(0);
				SkillBut2.SetState(0);
				CheckBox1.Uncheck();
				CheckBox2.Uncheck();
				SelectRect.gameObject.SetActive(false);
			} else if (CurrentSkills.ButtonUP.Selected) {
				SkillBut1.SetState(1);
				SkillBut2.SetState(2);
				CheckBox1.Check();
				CheckBox2.Uncheck();
				SelectRect.transform.localPosition = Skill1Position;
				SelectRect.gameObject.SetActive(true);
			} else if (CurrentSkills.ButtonDown.Selected) {
				SkillBut1.SetState(2);
				SkillBut2.SetState(1);
				CheckBox1.Uncheck();
				CheckBox2.Check();
				SelectRect.transform.localPosition = Skill2Position;
				SelectRect.gameObject.SetActive(true);
			} else {
				SkillBut1.SetState(2);
				SkillBut2.SetState(2);
				CheckBox1.Uncheck();
				CheckBox2.Uncheck();
				SelectRect.gameObject.SetActive(false);
			}
			RightPanel.SetActive(true);

			SkillName1.text =  TextController.Instance.getText(CurrentSkills.skill1.Name);
			SkillName2.text = TextController.Instance.getText(CurrentSkills.skill2.Name);
			BonusEffect effect1 = CurrentSkills.skill1.GetEffect();
			if (effect1.GetCount() > 0) {
				int statID = effect1.EffectIDList[0];
				StatNode stat = effect1.GetEffect(statID);
				// Only the first effect ID is shown, and its value is treated as a fraction; for
				// example, 0.15 shows as "+15 %".
				SkillEffect1.text = "+" + stat.Value * 100 + " %";
				BasicStat st = BalanceController.Instance.GetStat(stat.ID);
				string name = TextController.Instance.getText(st.Name);
				Skill1Description.text = name;
			} else {
				SkillEffect1.text = string.Empty;
			}
			BonusEffect effect2 = CurrentSkills.skill2.GetEffect();
			if (effect2.GetCount() > 0) {
				int statID = effect2.EffectIDList[0];
				StatNode stat = effect2.GetEffect(statID);
				SkillEffect2.text = "+" + stat.Value * 100 + " %";
				BasicStat st = BalanceController.Instance.GetStat(stat.ID);
				string name = TextController.Instance.getText(st.Name);
				Skill2Description.text = name;
			} else {
				SkillEffect2.text = string.Empty;
			}
			if (CurrentSkills.Opened) {
				SkillUpgrade SkillState1 = ScienceController.Instance.getSkill(CurrentTree, CurrentSkills.skill1.ID);
				SkillUpgrade SkillState2 = ScienceController.Instance.getSkill(CurrentTree, CurrentSkills.skill2.ID);
			}
		} else {
			RightPanel.SetActive(false);
		}
	}

	/// <summary>
	/// Returns the first raycast hit under the mouse that carries a SkillButton or an UnlockButton,
	/// or null if none does.
	/// </summary>
	private GameObject GetSelectedButton () {
		PointerEventData pointer = new PointerEventData(EventSystem.current);
		pointer.position = Input.mousePosition;
		List<RaycastResult> hits = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pointer, hits);
		foreach (RaycastResult h in hits) {
			if (h.gameObject.GetComponent<SkillButton>()) {
				return h.gameObject;
			}
			if (h.gameObject.GetComponent<UnlockButton>()) {
				return h.gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Card i gets skills 2i and 2i+1 of the current branch; it is opened when Progress &gt; i and
	/// marked as next when Progress == i. With Progress 2, cards 0 and 1 are open, card 2 is next,
	/// and card 1 holds skills 2 and 3. Cards at i &gt;= max_member are left as they were.
	/// </summary>
	public override void UpdateCards (int max_member) {
		int i = 0;
		foreach (ListMember member in CardList) {
			SkillBranch branch = BalanceController.Instance.GetSkillBranch(CurrentTree);
			if (i < max_member) {
				member.Index = i;
				bool opened = false;
				int Progress = branch.Progress;
				if (Progress > i) {
					opened = true;
				}

				int skillIndex = i * 2;

				SkillCard card = (SkillCard)member;
				SkillUpgrade state1 = branch.getSkillOfIndex(skillIndex);
				SkillUpgrade state2 = branch.getSkillOfIndex(skillIndex + 1);
				if (Progress == i) {
					card.SetNext(true);
				} else {
					card.SetNext(false);
				}
				card.setSkills(state1, state2);
				card.setState(opened, state1.Upgraded, state2.Upgraded);
			}
			i ++;
		}
	}

	/// <summary>
	/// Number 1 or 2 picks the skill. A choice goes to the server only for an opened card whose
	/// skill is not yet upgraded. CurrentSkills must be set, since the log line reads it first.
	/// </summary>
	public void OnButtonSelect (int number) {
		Debug.Log("Button" + number + "CurrentSkills" + CurrentSkills.Index);
		CurrentIndex = CurrentSkills.Index;
		if (CurrentSkills.Opened) {
			if (number == 1) {
				if (!CurrentSkills.skill1.Upgraded) {
					ServerController.Instance.ChoiceUnitScience(CurrentSkills.skill1.DynamicID);
				}
			}
			if (number == 2) {
				if (!CurrentSkills.skill2.Upgraded) {
					ServerController.Instance.ChoiceUnitScience(CurrentSkills.skill2.DynamicID);
				}
			}
			UpdateWindow();
		}
	}

	/// <summary>
	/// The clicked card always becomes current. What else happens depends on the control under the
	/// mouse: a skill button on an opened card sends that skill's choice, and an unlock button on a
	/// locked card tries to unlock it.
	/// </summary>
	public void OnMemberSelect (ListMember member) {
		GameObject SelectedButton = GetSelectedButton();
		SkillCard SelectedMember = (SkillCard)member;
		CurrentSkills = SelectedMember;
		CurrentIndex = SelectedMember.Index;
		if (SelectedButton != null) {
			if (CurrentSkills.Opened) {
				if (SelectedButton.GetComponent<SkillButton>()) {
					SkillButton button = SelectedButton.GetComponent<SkillButton>();
					if (!button.CurrentSkill.Upgraded) {
						ServerController.Instance.ChoiceUnitScience(button.CurrentSkill.DynamicID);
					}
				}
			} else {
				if (SelectedButton.GetComponent<UnlockButton>()) {
					Unlock(CurrentSkills);
				}
			}
		}
		UpdateWindow();
	}

	public void UpdateAllCards () {
		foreach (ListMember member in CardList) {
			SkillCard card = (SkillCard)member;
			card.UpdateInfo();
		}
	}


	/// <summary>
	/// Each tab's selected look is refreshed before the tree switch, and then the window and all
	/// cards are rebuilt for the new tree.
	/// </summary>
	public void PressTab(UpgradeType type) {
		Debug.Log(type);
		RefreshTabs(type);
		if (type == UpgradeType.Knight) {
			CurrentTree = 1;
		} else if (type == UpgradeType.Warrior) {
			CurrentTree = 2;
		} else if (type == UpgradeType.Magician) {
			CurrentTree = 3;
		} else if (type == UpgradeType.Archer) {
			CurrentTree = 4;
		} else if (type == UpgradeType.Rogue) {
			CurrentTree = 5;
		}

		UpdateAll();
		UpdateAllCards();
	}

	public void Back () {
		Interface.Instance.CloseScienceSkills();
	}

	public void Upgrade () {
		if (CurrentSkills != null) {
			bool[] SelectState = CurrentSkills.getState();
			// getState gives two flags. The server request is sent only when exactly one flag is
			// set and the tree has at least one opened step.
			if (SelectState[0] != SelectState[1]) {
				int progress = ScienceController.Instance.getSkillProgress(CurrentTree);
				if (progress > 0) {
					if (SelectState[0]) {
						Debug.Log("Upgrade Skill" + CurrentSkills.skill1.DynamicID);
						ServerController.Instance.ChoiceUnitScience(CurrentSkills.skill1.DynamicID);
					} else if (SelectState[1]) {
						Debug.Log("Upgrade Skill" + CurrentSkills.skill2.DynamicID);
						ServerController.Instance.ChoiceUnitScience(CurrentSkills.skill2.DynamicID);
					}
					UpdateAll();
				}
			}
		}
	}

	/// <summary>
	/// The whole card is gated by skill1's required level and price. When crystals fall short,
	/// nothing is logged or sent, and skill1's ID is what UnlockSkills receives.
	/// </summary>
	public void Unlock (SkillCard card) {
		int price = card.skill1.Price;
		if (Player.Instance.Level >= card.skill1.NeedLevel) {
			if (Player.Instance.Crystals >= price) {
				int SkillNumber = card.skill1.ID;
				Debug.Log("skill number:" + SkillNumber);
				ScienceController.Instance.UnlockSkills(SkillNumber);
			}
		} else {
			Debug.Log("Not enought level. Need: " + card.skill1.NeedLevel);
		}
	}

	/// <summary>
	/// Every tab whose ClassType equals type is selected and every other tab is unselected, so
	/// duplicate types would select more than one tab.
	/// </summary>
	private void RefreshTabs (UpgradeType type) {
		foreach (SkillTab tab in TabList) {
			if (tab.ClassType != type) {
				tab.Unselect();
			} else {
				tab.Select();
			}
		}
	}

	public void Close () {
		Interface.Instance.CloseScienceSkills();
	}
}
