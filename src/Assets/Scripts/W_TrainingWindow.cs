/*
 * Runs the hero training screen. Trainings are split into four difficulty tabs of six IDs each,
 * and only buttons inside the visible tab's ID range get refreshed. Opening the window updates
 * hero parameters, selects the Easy tab and redraws the profile with no training chosen. Buttons
 * report a press through RefreshButtons with their hash code, which fills the cost panel, the
 * description and the bonus labels for Interface.selectedTraining. A profile change event redraws
 * the window and keeps the last pressed button selected.
 */
using System;
using System.Collections.Generic;
using BalanceSettings;
using UnityEngine;
using UnityEngine.UI;
using static Enums;

public class TrainingWindow : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake by the first instance only; the buttons read their sprites through it.
	/// </summary>
	public static TrainingWindow Instance;
	
	public List<TrainingButton> ButtonList = new List<TrainingButton>();
	public ColorBar Bar;
	public Text StrLabel;
	public Text AgLabel;
	public Text IntLabel;
	public Text SpeedLabel;

	public Text Bonus1Label;
	public Text Bonus2Label;
	public Text Bonus3Label;
	public Text Bonus4Label;

	public GameObject EasyTrainings;
	public GameObject MediumTrainings;
	public GameObject HardTrainings;
	public GameObject UltraTrainings;

	public Button EasyButton;
	public Button MediumButton;
	public Button HardButton;
	public Button UltraButton;

	public Sprite NormalButton;
	public Sprite SelectedButton;
	public Sprite DisabledButton;

	public Text TrainPointsLabel;
	/// <summary>
	/// Hash code of the last pressed button, passed back by OnTrainFinish so the selection survives
	/// a profile refresh.
	/// </summary>
	private int pressedButton;

	public Text LevelLabel;
	public Text NameLabel;
	public Text TPCostLabel;
	public Text CrystalsCost;
	public Text TrainingLabel;
	public HeroProfile ProfileObject;
	private Vector3 HeroScale = new Vector3(0.7f, 0.7f, 1f);
	public Text GoldLabel;
	public Text DescLabel;
	public GameObject CostPanel;
	public GameObject TrainingButton;
	public GameObject PaidPanel;
	
	/// <summary>
	/// MinID and MaxID form the inclusive training ID range of the visible tab; before any SetTab
	/// call it spans all IDs from 1 to 24.
	/// </summary>
	private int TabIndex = 1;
	private int MinID = 1;
	private int MaxID = 24;


	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}

	// Use this for initialization
	void Start () 
	{
		MainController.OnProfileChanged += OnTrainFinish;
		ResetBonusLabels();
	}

	void ResetBonusLabels()
	{
		Bonus1Label.text = string.Empty;
		Bonus2Label.text = string.Empty;
		Bonus3Label.text = string.Empty;
		Bonus4Label.text = string.Empty;
	}

	void OnEnable() 
	{
		Player.Instance.UpdateHeroParameters();
		ResetBonusLabels();
		SetEasy();
		UpdateProfile(0);
	}

	private void OnTrainFinish()
	{
		// Unity's overloaded null check is true for a destroyed component, so a handler that is
		// still attached does nothing after destruction; inactive windows are also skipped.
		if (this != null && gameObject.activeInHierarchy == true)
		{
			UpdateProfile(pressedButton);
			RefreshButtons(pressedButton);
		}
	}

	public void BuyTrainingPoints()
	{
		Interface.Instance.OpenTrainingShop();
	}

	private void SetTab(int id)
	{
		TabIndex = id;
		
		// Tab n covers IDs 6n-5 to 6n, e.g. tab 3 gives 13 to 18; any other id changes TabIndex
		// but leaves the range as it was.
		if (id == 1)
		{
			MinID = 1;
			MaxID = 6;
		}
		else if (id == 2)
		{
			MinID = 7;
			MaxID = 12;
		}
		else if (id == 3)
		{
			MinID = 13;
			MaxID = 18;
		}
		else if (id == 4)
		{
			MinID = 19;
			MaxID = 24;
		}
	}
	
	private void UpdateProfile(int selected)
	{
		Debug.Log("Update Profile");
		if (Interface.Instance.SelectedHero != null)
		{
			Hero hero = Interface.Instance.SelectedHero;
			
			ProfileObject.SetScale(HeroScale);
			ProfileObject.UpdateProfile(hero, ProfileType.Dynamic);

			StrLabel.text = hero.Strength.ToString();
			AgLabel.text = hero.Agility.ToString();
			IntLabel.text = hero.Intellect.ToString();
			SpeedLabel.text = hero.Speed.ToString();
			
			LevelLabel.text = hero.Level.ToString();
			NameLabel.text = hero.FullName.ToUpper();
			
			TrainPointsLabel.text = Player.Instance.TrainingPoints.ToString()+"/"+Player.Instance.MaxTrainPoints;

			// Fill fraction of the points bar, e.g. 30 of 120 points gives 0.25.
			float s = (float)Player.Instance.TrainingPoints / (float)Player.Instance.MaxTrainPoints;
			Bar.SetProgress(s);
			
			// Passing 0 clears the training label and the selection, so a hero switch or a fresh
			// opening starts with no chosen training.
			if (selected == 0)
			{
				TrainingLabel.text = string.Empty;
				Interface.Instance.selectedTraining = 0;
			}
		}
	}

	public void LoadBonusLabels()
	{
		// RefreshButtons calls this only when a training is selected, so the stats are looked up
		// for a nonzero ID.
		TrainingStats stats = BalanceController.Instance.GetTrainingStats(Interface.Instance.selectedTraining);
		
		// Each of the four bonuses is shown as "+n" only when it is positive, e.g. STR 3 gives
		// "+3"; zero or a negative value leaves the label blank.
		if ( stats.StatList.STR > 0)
		{
			Bonus1Label.text = "+" + stats.StatList.STR;
		}
		else
		{
			Bonus1Label.text = string.Empty;
		}
		
		if ( stats.StatList.AGIL > 0)
		{
			Bonus2Label.text = "+" + stats.StatList.AGIL;
		}
		else
		{
			Bonus2Label.text = string.Empty;
		}
		
		if ( stats.StatList.INT > 0)
		{
			Bonus3Label.text = "+" + stats.StatList.INT;
		}
		else
		{
			Bonus3Label.text = string.Empty;
		}
		
		if ( stats.StatList.SPEED > 0)
		{
			Bonus4Label.text = "+" + stats.StatList.SPEED;
		}
		else
		{
			Bonus4Label.text = string.Empty;
		}
	}

	public void RefreshButtons(int pressed)
	{

		if (Interface.Instance.selectedTraining != 0)
		{
			TrainingStats stats = BalanceController.Instance.GetTrainingStats(Interface.Instance.selectedTraining);
			
			TPCostLabel.text = string.Empty + stats.TrainingPoints;
			GoldLabel.text = string.Empty + stats.GoldPrice;
			CrystalsCost.text = string.Empty + stats.CrystalPrice;
			
			
			TrainingLabel.text = TextController.Instance.getText(stats.Name);
			CostPanel.SetActive(true);

			// The paid cost panel is hidden while free trainings remain.
			if (BalanceController.FreeTrainCount > 0)
			{
				PaidPanel.SetActive(false);
			}
			else
			{
				PaidPanel.SetActive(true);
			}


			
			int TrainigID = stats.TrainingID;
			Hero hero = Interface.Instance.SelectedHero;
			
			if (hero != null)
			{
				// BasicClass 1 or 2 maps to group 1, 3 or 4 to group 2 and anything else to group
				// 3; training 5 with class 3 reads the key "Training5.Description2".
				int heroGroup = 1;
				if (hero.BasicClass == 1 || hero.BasicClass == 2)
				{
					heroGroup = 1;
				}
				else if (hero.BasicClass == 3 || hero.BasicClass == 4)
				{
					heroGroup = 2;
				}
				else
				{
					heroGroup = 3;
				}
				
				string label = "Training" + TrainigID + ".Description" + heroGroup;
				
				string trLabel = TextController.Instance.getText("Label_Training");
				string descText = TextController.Instance.getText(label);

				DescLabel.text = trLabel+" "+descText;

				bool enableTraining = TrainingController.Instance.IsTrainingUnlocked(stats.TrainingID);
				if (enableTraining == true)
				{
					// A null material restores the default look, while a locked training dims the
					// train button with DisabledMaterial.
					TrainingButton.GetComponent<Image>().material = null;
				}
				else
				{
					TrainingButton.GetComponent<Image>().material = Interface.Instance.DisabledMaterial;
				}
			}
		}
		else
		{
			TPCostLabel.text = string.Empty;
			TrainingLabel.text = string.Empty;
			GoldLabel.text = string.Empty;
			DescLabel.text = string.Empty;
			CostPanel.SetActive(false);
		}

		// Only buttons within the visible tab's ID range are touched; buttons on the other tabs
		// keep their current sprites.
		foreach (TrainingButton button in ButtonList)
		{
			if (button.TrainingID >= MinID && button.TrainingID <= MaxID)
			{
				
				bool enableTraining = TrainingController.Instance.IsTrainingUnlocked(button.TrainingID);

				if (enableTraining == false)
				{
					button.SetAvaliable(false);
					button.SetDisabled();
				}
				else
				{
					button.SetAvaliable(true);
					// Locked buttons switch to the disabled sprite; among unlocked ones, only the
					// button whose hash equals pressed keeps its selected sprite.
					if (button.GetHashCode() != pressed)
					{
						button.Deselect();
					}
				}
			}
		}

		// Stored after the refresh so that OnTrainFinish can repeat it with the same button.
		pressedButton = pressed;

		if (Interface.Instance.selectedTraining != 0)
		{
			LoadBonusLabels();
		}
		else
		{
			ResetBonusLabels();
		}
	}
	
	public void ApplyTraining()
	{
		Interface.Instance.ApplyTraining();
        // During tutorial step 18, applying a training also closes all windows and returns to
        // status mode 0 before the step is finished.
        if (TutorialController.InProgress &&TutorialController.Step == 18)
        {
            Interface.Instance.CloseAllWindows();
            Interface.Instance.SetStatusMode(0);
            TutorialController.Instance.FinishStep(18);
            
        }
	}

	public void NextHero()
	{
		Hero hero = Player.Instance.getNextHero(Interface.Instance.SelectedHero);
		if (hero != null)
		{
			setHero(hero);
		}
	}
	
	public void PrevHero()
	{
		Hero hero = Player.Instance.getPrevHero(Interface.Instance.SelectedHero);
		if (hero != null)
		{
			setHero(hero);
		}
	}
	
	public void setHero(Hero h)
	{
		Interface.Instance.SelectedHero = h;
		
		// UpdateProfile(0) clears the selected training before RefreshButtons(0), so the cost
		// panel is hidden and every available button is deselected for the new hero.
		UpdateProfile(0);
		RefreshButtons(0);
	}

	private void SelecteButton(Button but)
	{
		// Every difficulty tab except the one with this hash reverts to its normal sprite, then
		// the chosen tab takes its selected sprite from ButtonState.
		CleanButtons(but.GetHashCode());
		but.image.sprite = but.gameObject.GetComponent<ButtonState>().selectedSprite;
	}

	public void CleanButtons(int code)
	{
		if (HardButton.GetHashCode() != code)
		{
			HardButton.image.sprite = HardButton.gameObject.GetComponent<ButtonState>().normalSprite;
		}
		
		if (MediumButton.GetHashCode() != code)
		{
			MediumButton.image.sprite = MediumButton.gameObject.GetComponent<ButtonState>().normalSprite;
		}
		
		if (EasyButton.GetHashCode() != code)
		{
			EasyButton.image.sprite = EasyButton.gameObject.GetComponent<ButtonState>().normalSprite;
		}
		
		if (UltraButton.GetHashCode() != code)
		{
			UltraButton.image.sprite = UltraButton.gameObject.GetComponent<ButtonState>().normalSprite;
		}
		
	}

	public void SetEasy()
	{
		// SetTab must run before RefreshButtons so the refresh uses the new tab's ID range.
		SetTab(1);
		RefreshButtons(0);
		EasyTrainings.SetActive(true);
		MediumTrainings.SetActive(false);
		HardTrainings.SetActive(false);
		UltraTrainings.SetActive(false);
		SelecteButton(EasyButton);
	}

	public void SetMedium()
	{
		SetTab(2);
		RefreshButtons(0);
		EasyTrainings.SetActive(false);
		MediumTrainings.SetActive(true);
		HardTrainings.SetActive(false);
		UltraTrainings.SetActive(false);
		SelecteButton(MediumButton);
	}
	
	public void SetHard()
	{
		SetTab(3);
		RefreshButtons(0);
		EasyTrainings.SetActive(false);
		MediumTrainings.SetActive(false);
		HardTrainings.SetActive(true);
		UltraTrainings.SetActive(false);
		SelecteButton(HardButton);
	}
	
	public void SetUltra()
	{
		SetTab(4);
		RefreshButtons(0);
		EasyTrainings.SetActive(false);
		MediumTrainings.SetActive(false);
		HardTrainings.SetActive(false);
		UltraTrainings.SetActive(true);
		SelecteButton(UltraButton);
	}
}
