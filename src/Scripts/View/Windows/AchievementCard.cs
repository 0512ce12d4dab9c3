/*
 * Fills one list card from the player's achievement at the card's Index: a progress bar, a
 * "progress/max" label, and a name and description looked up by the achievement's type. SetData
 * stores the index and redraws at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementCard : ListMember
{
	public Text NameLabel;
	public Text DescLabel;
	public ColorBar ProgressBar;
	public Text ProgressLabel;


	private int progress;
	private int maxProgress;
	private Achievement CurrentAchiev;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	public override void UpdateInfo()
	{
		CurrentAchiev = Player.Instance.getAchievement(Index);

		// When no achievement is found at Index, every label and the bar keep what they showed
		// before.
		if (CurrentAchiev != null)
		{
			Achievement achievement = CurrentAchiev;

			progress = achievement.Progress;
			maxProgress = achievement.maxProgress;
			// Both values are cast to float so the division isn't done in integers, e.g. 3 of 4
			// gives 0.75 rather than 0.
			ProgressBar.SetProgress(((float)progress / (float)maxProgress));
			
			ProgressLabel.text = ""+progress+"/"+maxProgress;

			string name = TextController.Instance.getText(Enums.TextType.AchievementName, (int)achievement.CurrentType);
			string desc = TextController.Instance.getText(Enums.TextType.AchievementDesc, (int)achievement.CurrentType);

			NameLabel.text = name;
			DescLabel.text = desc;
		}
		
	}
	public void SetData(int index)
	{
		Index = index;
		UpdateInfo();
	}

	public override void SetType(int i)
	{
	
	}
}
