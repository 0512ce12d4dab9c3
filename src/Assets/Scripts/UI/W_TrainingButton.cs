/*
 * Drives one training button: on enable it looks up its TrainingID's stats and shows the localized
 * name, and Train asks the interface to train the hero. Select shows the selected sprite and
 * notifies the parent window, which deselects the rest.
 */
using UnityEngine;
using BalanceSettings;
using UnityEngine.UI;
using static Enums;

public class TrainingButton : MonoBehaviour 
{
	private Button button;
	public Text NameLabel;
	private bool Avaliable;
	
	public int TrainingID = 1;

	// Use this for initialization
	void Start () 
	{
		button = this.gameObject.GetComponent<Button>();
	}
	
	void OnEnable() 
	{
		TrainingStats stats = BalanceController.Instance.GetTrainingStats(TrainingID);
		if (stats != null)
		{

			string training_name_label = TextController.Instance.getText(stats.Name);
			NameLabel.text = training_name_label;
		}
	}

	public void Train()
	{
		// An ID of 0 means no training, matching the window's use of 0 for nothing selected.
		if (TrainingID != 0)
		{
			Interface.Instance.TrainHero(TrainingID);
		}
	}

	public void SetAvaliable(bool value)
	{
		// A button going from unavailable to available still shows the disabled sprite, so it is
		// reset to normal here.
		if (Avaliable == false && value == true)
		{
			Deselect();
		}
		
		Avaliable = value;
	}	
	
	public void Select()
	{
		
		if (button == null)
		{
			button = this.gameObject.GetComponent<Button>();
		}
		
		if (button != null)
		{
			button.image.sprite =  TrainingWindow.Instance.SelectedButton;
			// The hash code identifies this button to RefreshButtons in the parent window, which
			// deselects every other available button on the current tab.
			SendMessageUpwards("RefreshButtons",this.GetHashCode());
		}
        if(TutorialController.InProgress && TutorialController.Step ==17)
        {
            TutorialController.Instance.FinishStep(17);
            
        }
		
	}
	
	public void Deselect()
	{

		if (button == null)
		{
			button = this.gameObject.GetComponent<Button>();
		}

		button.image.sprite = TrainingWindow.Instance.NormalButton;
	}
	
	public void SetDisabled()
	{
		if (button == null)
		{
			button = this.gameObject.GetComponent<Button>();
		}
		
		if (button != null)
		{
			button.image.sprite = TrainingWindow.Instance.DisabledButton;
		}
	}
}
