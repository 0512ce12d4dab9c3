/*
 * Represents one slot in the team panel. SetHero binds a hero and sets up its profile view.
 * SetState chooses which state objects are visible: a chosen hero, an unlocked hero that is shown
 * greyed, or an empty slot. An empty slot is further sorted into add-hero, buy-slot or hidden,
 * based on the player's team slot counts. Press reads the resulting HasHero and SlotType to open
 * ManagePanel buttons, the team window, or the buy-slot dialog. Presses on these cards also finish
 * tutorial steps 15 and 16.
 */
using System;

using UnityEngine;
using UnityEngine.UI;


public class HeroCard : MonoBehaviour 
{
	public Text LevelLabel;
	public Text NameLabel;

    public Image EmptyGrass;                    // Сама трава внизу
    public Image EmptyFlag;

    public Text UpLabel;                        // "Up" label

    public Text NeedLevelLabel;                 // For slot text
    public Text NeedLevelText;                  // set main text (prelevel, hero_up, etc)

    public Text CenterLabel;                    // For Add Hero Text, and for 'Up' text

	public Hero CurrentHero = null;
	public GameObject ActiveState;
	public GameObject EmptyState;
    public GameObject DisabledState;
    public GameObject LockedState;              // slot locked by level
	public GameObject BuySlotState;

	public Text SlotPrice;
    public Text AddHeroLabel;

    public Text BuySlotText;                    // Купите положение в команду (за золото)

	public HeroProfile ProfileObject;

	public GameObject StatusFlag;

    public Image GrassImages;

    public Material ShineMaterial;
    public Material GreyMaterial;

    /// <summary>
    /// Scale applied to the hero profile on every SetHero call.
    /// </summary>
    private Vector3 HeroScale = new Vector3(1.0f, 1.0f, 1.0f);

    bool showButtons = false;

    bool HasHero = false;

    /// <summary>
    /// Written only by the empty-slot branch of SetState, and read by Press only when the slot has
    /// no hero.
    /// </summary>
    public int SlotType = 0;                // 0 - hero, 1 - add hero, 2 - buy

    bool TrainingAvaliable = false;         // is hero place for training

	/// <summary>
	/// Position of the card in the panel; SetState compares Index + 1 with the player's team slot
	/// counts.
	/// </summary>
	int index;
	public int Index
	{
		get{return index;}
		set{index = value;}
	}

    GradientRunner GradientRunner;

	void Start()
	{
        // The runner is cached here for ShowGradientFlag, so that method relies on Start having
        // already run; SetState fetches the component itself.
        this.GradientRunner = StatusFlag.GetComponent<GradientRunner>();
	}

	public void SetHero(Hero h)
	{
		CurrentHero = h;
		NameLabel.text = h.FullName.ToUpper();
		LevelLabel.text = h.Level.ToString();

		ProfileObject.SetScale(HeroScale);

		// Heroes marked as chosen get a Static profile; all others get the Hiden profile type.
		if(CurrentHero.isChoosen)
            ProfileObject.UpdateProfile(CurrentHero.BasicClass, CurrentHero.HeroSubClass, Enums.ProfileType.Static);        
        else
            ProfileObject.UpdateProfile(CurrentHero.BasicClass, CurrentHero.HeroSubClass, Enums.ProfileType.Hiden);
    }

	public void OpenHeroWindow()
	{
		Interface.Instance.OpenHeroWindow(CurrentHero);	
	}

	public void OpenClassWindow()
	{
        Interface.Instance.SetCurrentHero(CurrentHero);
		Interface.Instance.OpenClassWindow();		
	}

	/// <summary>
	/// Any value other than Choosen or Unlocked, including Locked, falls into the empty-slot branch
	/// of SetState.
	/// </summary>
	public static class CardState { public const int Locked = 0, Choosen = 1, Unlocked = 2; }

	public void SetState(int state)
	{
		if(state == CardState.Choosen)
		{
	 		ActiveState.SetActive(true);
            DisabledState.SetActive(false);
			EmptyState.SetActive(false);
			BuySlotState.SetActive(false);
            LockedState.SetActive(false);

            ProfileObject.SetVisible(true);

            GrassImages.material = null;
            HasHero = true;

            StatusFlag.GetComponent<Image>().material = ShineMaterial;
            StatusFlag.GetComponent<GradientRunner>().enabled = true;
        }
        else if(state == CardState.Unlocked)
        {
            // An unlocked hero keeps both ActiveState and DisabledState visible but hides the
            // profile and greys the grass and status flag.
            EmptyState.SetActive(false);
            ActiveState.SetActive(true);
            DisabledState.SetActive(true);
            LockedState.SetActive(false);
            
            BuySlotState.SetActive(false);
            ProfileObject.SetVisible(false);

            GrassImages.material = GreyMaterial;

            StatusFlag.GetComponent<Image>().material = GreyMaterial;
            StatusFlag.GetComponent<GradientRunner>().enabled = false;

            HasHero = true;
        }
        else
        {
	 		ActiveState.SetActive(false);
            DisabledState.SetActive(false);
			BuySlotState.SetActive(false);
            LockedState.SetActive(false);
            
			EmptyState.SetActive(true);

            // Clearing the hero here also makes the flag block at the end of SetState do nothing
            // for empty slots.
            CurrentHero = null;
            HasHero = false;

            GrassImages.material = GreyMaterial;

            int TeamCount = Player.Instance.FirstSlotsCount;

            TeamSlot CurrentSlot = BalanceController.Instance.GetSlot(TeamCount);            

            int CurSlotType = 0;                                // 0-hide, 1-Add Type, 2-Buy Slot Type

            // For example, with TeamSlots 3 and FirstSlotsCount 4, indices 0–2 become add-hero
            // slots, index 3 becomes the buy slot, and higher indices stay hidden (type 0).
            if(Index + 1 <= Player.Instance.TeamSlots)
            {
                CurSlotType = 1;                                // Add hero slot
            }
            else if(Index + 1 == TeamCount)
            {
                CurSlotType = 2;                                // Buy slot state
            }

            SlotType = CurSlotType;
            
	 		if(CurSlotType == 1)
            {
                CenterLabel.text = "Add\nHero";

                CenterLabel.gameObject.SetActive(true);
                UpLabel.gameObject.SetActive(false);
                NeedLevelLabel.gameObject.SetActive(false);

                
                EmptyGrass.material = null;
                EmptyFlag.material = null;
            }
            else if( CurSlotType == 2)
            {
                // Without slot data for this count, the buy slot stays in its plain EmptyState and
                // no labels are set.
                if(CurrentSlot != null)
                {
                    // A player at or above the slot's required level sees the buy panel with its
                    // gold price; otherwise the locked panel shows the level needed.
                    if(Player.Instance.Level >= CurrentSlot.NeedLevel)
                    {
                        string BuyText = TextController.Instance.getText(Enums.LabelType.Label_BuySlot.ToString());
                        string BuyText2 = TextController.MakeEnter(BuyText);

                        BuySlotText.text = BuyText2;

                        SlotPrice.text = string.Empty + CurrentSlot.NeedGold;

                        NeedLevelLabel.gameObject.SetActive(false);
                        CenterLabel.gameObject.SetActive(true);
                        UpLabel.gameObject.SetActive(false);

                        EmptyState.SetActive(false);
                        BuySlotState.SetActive(true);
                    }
                    else
                    {
                        string NeedText = TextController.Instance.getText(Enums.LabelType.Label_NeedLevel.ToString());
                        string NeedText2 = TextController.MakeEnter(NeedText);

                        NeedLevelText.text = NeedText2;

                        NeedLevelLabel.text = CurrentSlot.NeedLevel.ToString();
                    
                        NeedLevelLabel.gameObject.SetActive(true);

                        EmptyState.SetActive(false);
                        LockedState.SetActive(true);
                    }
                }
            }
            else if(CurSlotType == 0)
            {
                NeedLevelLabel.gameObject.SetActive(false);
                UpLabel.gameObject.SetActive(false);
                CenterLabel.gameObject.SetActive(false);

                EmptyGrass.material = GreyMaterial;
                EmptyFlag.material = GreyMaterial;
            }
        }

        // set current flag for heroes
        if(CurrentHero != null)
        {
            // For a chosen hero, ShowGradientFlag replaces the flag material set above with
            // HeroPanel's shine material and starts the gradient.
            if (CurrentHero.isChoosen)
                ShowGradientFlag(true);             
            else
            {
                StatusFlag.GetComponent<Image>().material = GreyMaterial;
                StatusFlag.GetComponent<GradientRunner>().enabled = false;

            }
        }

    }

    public void ShowGradientFlag(bool value)
    {
        if(StatusFlag != null)
        {
            if (value)
            {
                StatusFlag.GetComponent<Image>().material = HeroPanel.Instance.ShineMaterial;
                // The gradient runs through the runner cached in Start, with 0.5 as its second
                // argument.
                this.GradientRunner.ShowGradient(true, 0.5f);
            }
            else
            {
                // Turning the flag off only swaps the material; the runner's state is left as it
                // was.
                StatusFlag.GetComponent<Image>().material = HeroPanel.Instance.SimpleMaterial;
                
            }
        }
    }

    public void OpenTraining()
    {
        // Tutorial step 16 is finished before the training window opens, and only while that step
        // is current.
        if(TutorialController.InProgress && TutorialController.Step == 16)
        {
            TutorialController.Instance.FinishStep(16);
        }

        Debug.Log("Open Training");
        Interface.Instance.showTrainingWindow(CurrentHero);
    }
	
	public bool Press()
	{
        // SelectedHero is set on every press, so pressing an empty slot sets it to null.
        Interface.Instance.SelectedHero = CurrentHero;

        Debug.Log("Press HeroCard");

        if(TutorialController.InProgress && TutorialController.Step == 15)
        {
            TutorialController.Instance.FinishStep(15);
        }

        if (HasHero)
		{
			if(CurrentHero != null)
			{
				if(CurrentHero.isChoosen)
				{
	     			// A hero that needs a subclass gets the ClassLevel buttons even at max level.
	     			// Otherwise, a hero below max level gets NormalLevel when HasRarityToUpgrade
	     			// holds for its level, or RarityLevel when it does not. A hero at max level
	     			// that needs no subclass gets MaxLevel.
	     			if(!CurrentHero.IsMaxLevel() || CurrentHero.IsNeedSubclass())
	     			{
	     				if(CurrentHero.IsNeedSubclass())
	     				{
     						ManagePanel.Instance.ShowButtons(ManagePanel.ButtonState.ClassLevel, this);
	     				}
	     				else if(CurrentHero.HasRarityToUpgrade(CurrentHero.Level))
						{
							ManagePanel.Instance.ShowButtons(ManagePanel.ButtonState.NormalLevel, this);
						}
						else
						{
							ManagePanel.Instance.ShowButtons(ManagePanel.ButtonState.RarityLevel, this);
						}
	     			}
	     			else
	     			{
	     				Debug.Log("Max Level Reached");
	     				ManagePanel.Instance.ShowButtons(ManagePanel.ButtonState.MaxLevel, this);
	     			}
				}
				else
				{
					ManagePanel.Instance.ShowButtons(ManagePanel.ButtonState.NotInTeam, this);
				}
			}
		}
		else if(SlotType == 1)
		{
			Interface.Instance.OpenTeamWindow();
		}
		else if(SlotType == 2)
		{
			// A slot can be bought only while the team is smaller than
			// BalanceController.MaxTeamSize and the player meets the slot's level; the dialog is
			// opened with the slot data's own Index.
			if(Player.Instance.TeamSlots < BalanceController.MaxTeamSize)
            {
                int FirstSlot = Player.Instance.FirstSlotsCount;

                TeamSlot CurrentSlot = BalanceController.Instance.GetSlot(FirstSlot);

				if(CurrentSlot != null)
				{

					if(Player.Instance.Level >= CurrentSlot.NeedLevel)
					{
						Debug.Log("Open buy slot");
						Interface.Instance.OpenBuySlot(CurrentSlot.Index);
					}
					else
					{
						Interface.Instance.DebugOutToConsole(0, "Need level " + CurrentSlot.NeedLevel + " to open slot");
					}
				}
				else
					Debug.Log("Can't find slot info for this index");
			}
			else
				Debug.Log("Max Slot Count");
		}
		
		// Always returns true, whatever branch was taken.
		return true;
	}

	public void ToTeam()
	{
		Player.Instance.AddToTeam(CurrentHero);
	}

	public void FromTeam()
	{
		Player.Instance.RemoveFromTeam(CurrentHero);
	}

}
