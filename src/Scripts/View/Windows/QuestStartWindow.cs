/*
 * Shows the quest that QuestController's currentFraction and currentQuestID point to: faction
 * title, texts, rewards, point cost, reputation, difficulty and icon. Next and Prev change
 * currentQuestID and redraw, and UpdateWindow also runs on every enable. Engage starts the quest
 * on the server when the player has enough quest points and otherwise opens the quest shop.
 */
using UnityEngine;
using SharedData;
using UnityEngine.UI;

public class QuestStartWindow : MonoBehaviour {

	/// <summary>
	/// The first instance to wake keeps this; later ones don't replace it.
	/// </summary>
	public static QuestStartWindow Instance;

	public SpriteBar DifficultyBar;
	public Text QuestName;
	public Text QuestDesc;
	public Text GoldLabel;
	public Text CryLabel;
	public Text ProgressLabel;
	public Text PointsLabel;
	public Text ReputationLabel;
	public Text ReputationPoints;
	public Text FractionLabel;

	public Text WindowTitle;
	public Text ExpLabel;

	public Quest CurrentQuest;

	private QuestGroup CurrentFraction;

	public Image Icon;

	void Awake ()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}

	public void OnEnable()
	{
		UpdateWindow();
	}

	/// <summary>
	/// Besides resolving faction and quest from their ids, this records the quest's DynamicID as
	/// the controller's SelectedQuest.
	/// </summary>
	private void SetParameters(int quest_group, int quest_id)
	{
		CurrentFraction = BalanceController.Instance.GetQuestGroup(quest_group);

		CurrentQuest = CurrentFraction.getQuest(quest_id);
		QuestController.Instance.SelectedQuest = CurrentQuest.DynamicID;
	}

	/// <summary>
	/// When getNext returns null, as at the end of the faction's quests, the window stays on the
	/// current quest.
	/// </summary>
	public void Next()
	{
		Quest q = QuestController.Instance.getNext(CurrentQuest.ID, CurrentFraction.ID);

		if (q != null)
		{

			QuestController.Instance.currentQuestID = q.ID;
			UpdateWindow();
		}
	}

	public void Prev()
	{
		Quest q = QuestController.Instance.getPrev(CurrentQuest.ID, CurrentFraction.ID);
		
		if (q!=null)
		{

			QuestController.Instance.currentQuestID = q.ID;
			UpdateWindow();
		}
	}

	public void Engage()
	{
		Reward data = new Reward();

		data.Gold = CurrentQuest.GoldReward;
		data.Crystals = CurrentQuest.CrystalReward;
		data.Reputation = CurrentQuest.ReputationReward;

		// With 5 points and a cost of 3 the quest starts; with 2 against 3 the quest shop opens
		// instead.
		if(Player.Instance.QuestPoints >= CurrentQuest.QuestPoints)
		{
			Interface.Instance.CloseStartQuest();
			ServerController.Instance.StartQuest(CurrentQuest.DynamicID); 
		}
		else
		{
			int pointsLack = CurrentQuest.QuestPoints - Player.Instance.QuestPoints;

			Interface.Instance.OpenQuestShop();
		}

	}

	public void Back()
	{
		Interface.Instance.CloseStartQuest();
		Interface.Instance.openQuestWindow();
	}

	public void Close() 
	{
		Interface.Instance.CloseStartQuest();
	}

	public void UpdateWindow()
	{
        // If the current faction has no quests, every field keeps what it showed before.
        if ( QuestController.Instance.getQuestCount(QuestController.Instance.currentFraction) > 0 )
        {
            SetParameters (QuestController.Instance.currentFraction, QuestController.Instance.currentQuestID);

            OnlineBuffer.Instance.LoadNPCHeroes (CurrentQuest.NPCList);
            float progress = OnlineBuffer.Instance.GetDifficultyValue ();

            // The difficulty is truncated to int, so 2.7 fills two slots of the sprite bar.
            DifficultyBar.SetProgress( (int)progress );

            Debug.Log (CurrentQuest.Name);

            string fractionTextLabel = TextController.Instance.getText (Enums.LabelType.Label_QuestFaction.ToString ()) + ": " + TextController.Instance.getText (CurrentFraction.Name);

            WindowTitle.text = fractionTextLabel.ToUpper ();
            FractionLabel.text = TextController.Instance.getText (CurrentFraction.Name).ToUpper ();


            QuestName.text = TextController.Instance.getText (CurrentQuest.Name).ToUpper ();

            QuestDesc.text = TextController.Instance.getText (CurrentQuest.Description);

            GoldLabel.text = CurrentQuest.GoldReward.ToString (); 


            CryLabel.text = CurrentQuest.CrystalReward.ToString ();

            ExpLabel.text = CurrentQuest.ExpReward.ToString ();

            ProgressLabel.text = CurrentQuest.ReputationReward.ToString ();

            // The cost is shown as a negative, e.g. 3 points reads "-3".
            PointsLabel.text = "-"+CurrentQuest.QuestPoints.ToString();

            // The reputation label comes from the level worked out from the faction's points, and
            // the raw "current/max" is shown beside it.
            var rep = QuestController.Instance.getReputation(CurrentFraction.Reputation, CurrentFraction.ID);

            ReputationLabel.text = TextController.Instance.getReputationText((int)rep);
            ReputationPoints.text = "" + CurrentFraction.Reputation + "/" + CurrentFraction.MaxReputation;

            Sprite iconSprite = Storage.Instance.GetQuestGroupIcon (CurrentFraction.ID);

            // Without a stored icon the previous sprite stays.
            if ( iconSprite != null )
            {
                Icon.sprite = iconSprite;
                Icon.SetNativeSize ();
            }
		}




	}

}
