/*
 * Horizontal list with one card per quest group, plus a quest-point meter and refill timer. Start
 * and OnEnable reload the cards and redraw the meter. FixedUpdate, about once a second, shows the
 * countdown to the next point or "Max" when full, and redraws the meter whenever the player's
 * points change. Picking a group card that has quests makes it the controller's current faction
 * and swaps this window for the quest start window.
 */
using UnityEngine;
using SharedData;
using UnityEngine.UI;

public class QuestWindow : MemberList
{
	public static QuestWindow Instance;



	public Text TimeButton;

	public Vector3 Left = new Vector3(0f, 83f, 0f);
	public float CardOffset = 44f;

	public float RightOffset = 10f;

	private float MaxTime;
	private float LastUpdateTime;
	public Color SelectedColor;

	public ColorBar ProgressBar;
	public Text PointsLabel;

	private int VisibleMembers = 4;
	private int PointsCurrentValue;

	private int QuestGroupCount = 7;
	/// <summary>
	/// Used until OnEnable reads the maximum from BalanceController.
	/// </summary>
	private int MaxQuestPoints = 10;
	
	void Awake ()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}

	private void Start()
	{
        QuestGroupCount = QuestController.Instance.GetGroupCount();

		OnSelect += OnMemberSelect;
        SetParametersHorizontal(Left, CardOffset, VisibleMembers);

        SetRightOffset(RightOffset);

		UpdateList();
		UpdateWindow();


			if (TutorialController.InProgress)
			{
				DisableScroll();
			}


	}

	private void FixedUpdate()
	{
		// LastUpdateTime is reset only in the not-full branch, so once points are full these
		// checks run on every fixed step.
		if (Time.realtimeSinceStartup - LastUpdateTime > 1f)
		{
			if(Player.Instance.QuestPoints < Player.MaxQuestPoints)
			{
				LastUpdateTime = Time.realtimeSinceStartup;

				int seconds = QuestController.Instance.GetQuestTimer();

				System.TimeSpan time = Interface.GetTimeSpan(seconds);
				
				// Minutes and seconds get two digits each, e.g. 2 minutes 5 seconds reads "02:05".
				string fullTime = string.Format("{0:00}:{1:00}", time.Minutes, time.Seconds);

				TimeButton.text = fullTime;
			}
			else
			{
				TimeButton.text =  "Max";
			}

			if(PointsCurrentValue != Player.Instance.QuestPoints)
			{
				UpdateWindow();
			}


		}
	}

	public void OnScroll(Vector2 dir)
	{
		OnScroll(dir, QuestGroupCount);
	}

	private void UpdateList()
	{
		int questCount = QuestGroupCount;

        Load(questCount);
	}

	private void OnEnable()
	{
		QuestGroupCount = QuestController.Instance.GetGroupCount();

		UpdateList();
		UpdateWindow();
		
		ResetAll();

		MaxQuestPoints = BalanceController.Instance.GetMaxQuestPoints();
		ServerController.Instance.UpdateQuests();
	}

	public void DisableScroll()
	{
		SlideArea.enabled = false;
	}
	public void EnableScroll()
	{
		SlideArea.enabled = true;
	}
	public void UpdateWindow()
	{
		PointsLabel.text = Player.Instance.QuestPoints.ToString() +"/"+ MaxQuestPoints;

		// Both values are cast to float, so 6 of 10 points fills 0.6 of the bar.
		float progress = (float)Player.Instance.QuestPoints / (float)MaxQuestPoints;

		PointsCurrentValue = Player.Instance.QuestPoints;
        
		ProgressBar.SetProgress(progress);
	}






	
	public void OnMemberSelect(ListMember card)
	{
		FractionCard c = (FractionCard)card;


			// A group with no quests ignores the tap and the window stays open.
			if (c != null && QuestController.Instance.getQuestCount(c.Fraction) > 0)
			{
				QuestController.Instance.SetFraction(c.Fraction);
				
				if (QuestController.Instance.getQuestCount(c.Fraction) > 0)
				{

					Interface.Instance.closeQuestWindow();
					
						Interface.Instance.OpenStartQuest();
					
				}
			}
	

	}
	
	public void CloseWindow()
	{
		Interface.Instance.closeQuestWindow();
	}
}
