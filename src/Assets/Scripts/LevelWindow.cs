/*
 * Level-up window. On enable it fills the reward cards for the player's new level, raises
 * MainController.OnLevelUP if anything is subscribed, and plays the level-up sound. Cards are
 * filled in slot order from the upgrades unlocked at this level, followed by at most one
 * quest-point card and at most one science-branch card. Unused cards are hidden, and when no card
 * is visible the reward panel moves lower. StartAnimation separately tweens the flag and both
 * chains into place.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SampleClassLibrary;
using SampleClassLibraryShared;

public class LevelWindow : MonoBehaviour {
	public Text LevelLabel;
	public Text GoldLabel;
	public GameObject FlagObject;
	public GameObject Chain1;
	public GameObject Chain2;
	public List<RewardCard> CardList;

	public Sprite QuestPointIcon;
	public Sprite BattleScienceIcon;
	public Sprite GeneralScienceIcon;
	public Sprite SkillScienceIcon;
	public Sprite StatScienceIcon;
    public GameObject RewardPanel;

	/// <summary>
	/// Scales passed to cards: upgrade icons at half size, quest and science-type icons at full
	/// size.
	/// </summary>
	Vector3 QuestIconSize = new Vector3(1.0f,1.0f, 1.0f);
	Vector3 ScienceIconSize = new Vector3(0.5f,0.5f, 1.0f);
	Vector3 ScienceTypeSize = new Vector3(1.0f,1.0f, 1.0f);

    /// <summary>
    /// Reward panel positions: -33 when at least one card is visible, -70 when none are.
    /// </summary>
    Vector3 RewardPositionNormal = new Vector3(0,-33, 0);
    Vector3 RewardPositionEmpty = new Vector3(0,-70, 0);

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnEnable(){
        UpdateWindow();
		// Invoked only when something is subscribed, since a delegate with no subscribers is null.
		if (MainController.OnLevelUP!=null){
			MainController.OnLevelUP.Invoke ();
		}
		SoundController.Instance.PlaySound ("LevelUp");
    }

	public void Close(){
		Interface.Instance.CloseLevelWindow ();
	}

	public void UpdateWindow(){
		LevelStat new_level = BalanceController.Instance.GetLevelInfo (Player.Instance.Level);
		
		LevelLabel.text = Player.Instance.Level.ToString ();
        if(new_level!=null){
		    GoldLabel.text = new_level.Gold.ToString();
        }
		List<GeneralUpgrade> list = BalanceController.Instance.GetUpgradesForLevel(Player.Instance.Level);
		int i = 0;
		bool quest_added = false;
		bool science_type_added = false;
		int item_count = 0;
		// Each card slot i tries, in order, the i-th upgrade of this level, then the quest-point
		// card if it is still unused, then a science-type card if that is still unused. For
		// example, with one upgrade and new quest points, card 0 shows the upgrade, card 1 the
		// quest points, and card 2 a science type if one unlocks at this level.
		for (i = 0; i < CardList.Count; i++) {
			bool item_added = false;
			if (i<list.Count){			
				GeneralUpgrade upg = list[i];
				// A null entry hides the card here, but the quest or science checks below can
				// still fill the slot.
				if (upg == null){
					CardList[i].SetVisible(false);
				}
				else {
					// The card reuses the icon sprite from the upgrade's card in ScienceController
					// and shows the localized name of the upgrade's general branch.
					GameObject upgrade_object = ScienceController.Instance.getUpgradeCard(upg.ID);
					Image icon = upgrade_object.GetComponent<UpgradeCard>().Icon;
					GeneralScienceBranch gen_branch = BalanceController.Instance.GetGeneralBranch(upg.BranchID);
					string branch_name =TextController.Instance.getText(gen_branch.Name);
					CardList[i].SetInfo(branch_name, icon.sprite, ScienceIconSize);
					CardList[i].SetVisible(true);
					item_added = true;
				}
			}

			if (!item_added && !quest_added){
				int max_quests = BalanceController.Instance.HasNewQuestPoints (Player.Instance.Level);
				// The card is added only for a positive count, and its label shows the new
				// maximum, such as "max: 5".
				if (max_quests>0) {
					CardList[i].SetInfo("max: "+max_quests,QuestPointIcon, QuestIconSize );
					CardList[i].SetVisible(true);
					item_added=true;
					quest_added=true;
				}
			}
			
			if (!item_added && !science_type_added){
				int battle_new_level = ScienceController.Instance.GetScienceLevelLimit(ScienceType.Battle);
				int general_new_level = ScienceController.Instance.GetScienceLevelLimit(ScienceType.General);
				int heroes_new_level = ScienceController.Instance.GetScienceLevelLimit(ScienceType.Heroes);
				int stats_new_level = ScienceController.Instance.GetScienceLevelLimit(ScienceType.Stats);
				// Branches are checked in the order Battle, General, Heroes, Stats. Only the first
				// one whose level limit equals the player's level gets a card, even if several
				// match.
				if (battle_new_level == Player.Instance.Level){
					item_added = true;
					science_type_added = true;
					string science_name = ScienceController.Instance.GetScienceName(ScienceType.Battle);
					CardList[i].SetInfo(science_name,BattleScienceIcon, ScienceTypeSize );
				}
				else if (general_new_level == Player.Instance.Level){
					item_added = true;
					science_type_added = true;
					string science_name = ScienceController.Instance.GetScienceName(ScienceType.General);
					CardList[i].SetInfo(science_name,GeneralScienceIcon, ScienceTypeSize );
				}
				else if (heroes_new_level == Player.Instance.Level){
					item_added = true;
					science_type_added = true;
					string science_name = ScienceController.Instance.GetScienceName(ScienceType.Heroes);
					CardList[i].SetInfo(science_name,SkillScienceIcon, ScienceTypeSize );
				}
				else if (stats_new_level == Player.Instance.Level){
					item_added = true;
					science_type_added = true;
					string science_name = ScienceController.Instance.GetScienceName(ScienceType.Stats);
					CardList[i].SetInfo(science_name,StatScienceIcon, ScienceTypeSize );
				}
			}

			// Sets the final visibility of the card and counts visible cards for the panel
			// position chosen below.
			if (!item_added){
				CardList[i].SetVisible(false);
			}
			else {
				CardList[i].SetVisible(true);
				item_count++;
			}
		}

        if (item_count > 0) {
            this.RewardPanel.transform.localPosition = RewardPositionNormal;
        } else {
            this.RewardPanel.transform.localPosition = RewardPositionEmpty;
        }
	}
	
	public void StartAnimation(){
		GoTweenChain chain = new GoTweenChain();

		Vector3[] path = new Vector3[] {new Vector3(0,8,0), new Vector3(0,0,0), new Vector3(0,1.75f,0), new Vector3(0,0,0) };
		GoSpline spline1 = new GoSpline(path, false);
		spline1.closePath();

		// Go.from places each transform at the given local position and tweens it back to its
		// current one over 1 second with a back-out ease. Passing false makes the given position
		// absolute rather than relative.
		GoTweenConfig itemTweenConfig = new GoTweenConfig().localPosition(new Vector3(0,500,0), false)
			.setEaseType( GoEaseType.BackOut );
		Go.from(FlagObject.transform, 1f, itemTweenConfig );
		
		GoTweenConfig itemTweenConfig1 = new GoTweenConfig().localPosition(new Vector3(-193.8f,100,0), false)
			.setEaseType( GoEaseType.BackOut );
		Go.from(Chain1.transform, 1f, itemTweenConfig1 );
		
		GoTweenConfig itemTweenConfig2 = new GoTweenConfig().localPosition(new Vector3(199.1f,490,0), false)
			.setEaseType( GoEaseType.BackOut );
		Go.from(Chain2.transform, 1f, itemTweenConfig2 );
	}
}
