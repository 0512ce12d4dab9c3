/*
 * Shows the battle result screen. A caller sets the battle type and outcome with SetWindowType and
 * the reward with SetReward, and enabling the object then runs UpdateWindow. UpdateWindow hides
 * every panel, shows either the win or the loss label and animation, and picks the quest layout
 * for Quest and Event battles or the PvP layout for league and clan battles. Win screens and PvP
 * loss screens read CurrentReward, so SetReward has to run before the window is enabled.
 */
using System;
using static Enums;

using UnityEngine;
using UnityEngine.UI;

public class VictoryWindow : MonoBehaviour 
{
	public GameObject QuestRewardPanel;
	public GameObject PVPRewardPanel;
	public GameObject QuestLoosePanel;
	public GameObject PVPLoosePanel;

	public GameObject WinAnim;
	public GameObject LooseAnim;

	public GameObject WinBack;
	public GameObject LooseBack;

	public Text WinLabel;
	public Text LooseLabel;

	public Image Icon;
	public Text FractionLabel;
	public Text ReputationLabel;
	public Text LeagueName;

	public GameObject LeftPanelQuest;
	public GameObject LeftPanelPVP;

	public GameObject DustPanel;

	private Reward CurrentReward;

	private BattleType RewardType;
	private bool isWin;

	void OnEnable () 
	{
		UpdateWindow();
	}


	public void SetWindowType(BattleType type, bool result)
	{
		RewardType = type;
		isWin = result;

		// The achievement is reported once per SetWindowType call, not each time the window is
		// enabled.
		CheckAchievement();
	}

	public void SetReward(Reward r)
	{
		CurrentReward = r;
	}
	
	public void UpdateWindow()
	{
		// All result panels are hidden first so nothing from a previous battle type stays visible.
		QuestLoosePanel.SetActive(false);
		QuestRewardPanel.SetActive(false);
		PVPRewardPanel.SetActive(false);
		PVPLoosePanel.SetActive(false);
		LeftPanelPVP.SetActive(false);
		LeftPanelQuest.SetActive(false);
		
		if (isWin == true)
		{
			WinLabel.text = TextController.Instance.getText(LabelType.Label_Victory.ToString());
			WinAnim.SetActive(true);
			WinBack.SetActive(true);
			LooseAnim.SetActive(false);
			LooseBack.SetActive(false);
		}
		else
		{
			LooseLabel.text = TextController.Instance.getText(LabelType.Label_Loose.ToString());
			LooseAnim.SetActive(true);
			LooseBack.SetActive(true);
			WinAnim.SetActive(false);
			WinBack.SetActive(false);
		}

		// Any other battle type gets only the label and animation, with no side panel.
		if (RewardType == BattleType.Quest || RewardType == BattleType.Event)
		{
			ShowQuestResult();
		}
		else if ( RewardType == BattleType.PVPLeague || RewardType == BattleType.PVPClan )
		{
			ShowPVPResult();
		}
	}

	private void ShowQuestResult()
	{
		LeftPanelQuest.SetActive(true);

		QuestGroup group = BalanceController.Instance.GetQuestGroup(QuestController.Instance.currentFraction);
		
		// A missing group yields an empty faction label instead of a lookup.
		string groupLabel = group != null ? TextController.Instance.getText(group.Name) : string.Empty;
		FractionLabel.text = groupLabel.ToUpper();
		
		Reputation rep = QuestController.Instance.getReputation(QuestController.Instance.GetCurrentReputation(), QuestController.Instance.currentFraction);
		ReputationLabel.text = TextController.Instance.getReputationText((int)rep);
		
		if (isWin == true)
		{
			RewardPanel panel = QuestRewardPanel.GetComponent<RewardPanel>();
            // Dust earned is current dust minus the snapshot stored in the reward, e.g. 130 now
            // and 100 before gives 30; the dust panel shows only when this is positive.
            int dust = Player.Instance.MagicDust - CurrentReward.PrevMagicDust;
			panel.SetReward(CurrentReward.Gold, CurrentReward.Reputation, CurrentReward.Exp, dust);
            if(dust > 0){
                DustPanel.SetActive(true);
            }else{
                DustPanel.SetActive(false);
            }
			QuestRewardPanel.SetActive(true);
		}
		else
		{
			QuestLoosePanel.SetActive(true);
		}
		
		Sprite icon = Storage.Instance.GetQuestGroupIcon(QuestController.Instance.currentFraction);
		if (icon != null)
		{
			Icon.sprite = icon;
			Icon.SetNativeSize();
		}
	}


	private void ShowPVPResult()
	{
		LeftPanelPVP.SetActive(true);

		LeagueName.text = TextController.Instance.getText(LeagueController.Instance.CurrentLeagueInfo.Description);

		Sprite icon = Storage.Instance.GetLeagueIcon(LeagueController.CurrentLeague);
		if (icon != null)
		{
			Icon.sprite = icon;
			Icon.SetNativeSize();
		}

		if (isWin == true)
		{
			RewardPanel panel = PVPRewardPanel.GetComponent<RewardPanel>();
			panel.SetRewardPVP(CurrentReward.Gold, CurrentReward.Glory, CurrentReward.Exp, CurrentReward.Crystals);
			PVPRewardPanel.SetActive(true);
		}
		else
		{
			RewardPanel panel = PVPLoosePanel.GetComponent<RewardPanel>();
			// A PvP loss shows only the glory value, through SetDrop.
			panel.SetDrop(CurrentReward.Glory);
			PVPLoosePanel.SetActive(true);
		}

	}

	private void CheckAchievement()
	{
		if (isWin == true)
		{
			if (RewardType == BattleType.Quest)
			{
				// Only quest wins count toward SAGE; Event wins update no achievement.
				GameServiceController.GetInstance().manager.UpdateAchievement(AchievmentType.SAGE);
			}
			else if (RewardType == BattleType.PVPLeague ||RewardType == BattleType.PVPClan )
			{
				GameServiceController.GetInstance().manager.UpdateAchievement(AchievmentType.INVINCIBLE);
			}
		}
	}

	void Start() 
	{
	
	}
	
	// Update is called once per frame
	void Update() 
	{	
	}

	public void CloseWindow()
	{
		Interface.Instance.CloseResultWindow();
        // Tutorial step 14 finishes only if the window is closed while that step is active.
        if(TutorialController.InProgress && TutorialController.Step == 14) 
        {

            TutorialController.Instance.FinishStep(14);
        }	
	}
}
