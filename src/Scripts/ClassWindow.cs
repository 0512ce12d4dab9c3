/*
 * Lets the player advance the selected hero to a next subclass. On enable it takes the hero from
 * Interface, refreshes the player's hero parameters, and fills two ClassCards from the hero's
 * class branch. It then preselects the first card and refreshes the labels. Engage checks the
 * player's crystals against the chosen class's price. If there are enough, it spends them and asks
 * the server for the class-up; if not, it reports how many crystals are missing. A profile change
 * closes the window.
 */
using System;

using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

using DarkTonic.MasterAudio;


public class ClassWindow : MonoBehaviour
{
    /// <summary>
    /// Only the first instance registers itself in Awake and numbers the cards; any later instance
    /// leaves Instance unchanged.
    /// </summary>
    public static ClassWindow Instance;

    public List<ClassCard> CardList;

    public Text LvlLabel;
    public Text NameLabel;
    public Text ClassLabel;
    public Text NextClassLabel;

    public GameObject AdvanceButton;

    public Hero CurrentHero = null;

    public GameObject Shield;

    public Transform ShieldPoint1;
    public Transform ShieldPoint2;

    public Image SelectRect;

    public SubClass SelectedClass = null;

    public bool isSelected = false;

	// Use this for initialization
	void Awake () 
    {
        if(Instance == null)
        {
            Instance = this;

            // CardList needs at least two cards; indices 0 and 1 match the two branch choices used
            // in LoadSubClasses and SelectCard.
            CardList[0].Index = 0;
            CardList[1].Index = 1; 
        }
	}
	
    void Start()
    {
        MainController.OnProfileChanged += CloseWindow;
    }

    private void OnEnable()
    {
        CurrentHero = Interface.Instance.SelectedHero;
        Player.Instance.UpdateHeroParameters();
        AdvanceButton.SetActive(false);

        LoadSubClasses();

        // The first card's class becomes the default choice, which makes UpdateWindow show its
        // name and the Advance button.
        SelectedClass = CardList[0].GetClass();

        SelectCard(0);

        UpdateWindow();
    }

    public void CloseWindow()
    {
        // Unity overloads the comparison with null, so once this object is destroyed `this !=
        // null` is false and a late profile-change event does nothing.
        if (this != null && gameObject.activeInHierarchy)
        {
            Interface.Instance.CloseClassWindow();
        }
    }

    public void UpdateWindow()
    {
        if(this != null && gameObject.activeInHierarchy && CurrentHero != null)
        {
            LvlLabel.text = CurrentHero.Level.ToString();
            NameLabel.text = TextController.Instance.getText(CurrentHero.Name);



            SubClass curClass = BalanceController.Instance.getSubClass(CurrentHero.BasicClass, CurrentHero.HeroSubClass);


            // Subclass 0 means the hero still has only its basic class, so the basic name is shown
            // instead of the advanced one.
            if(CurrentHero.HeroSubClass == 0)
                ClassLabel.text = TextController.Instance.getText(curClass.BasicName);    // Показывается базовый класс
            else
                ClassLabel.text = TextController.Instance.getText(curClass.ClassName);    // Показывается продвинутый класс

            if(SelectedClass != null)
            {
                NextClassLabel.text = TextController.Instance.getText(SelectedClass.ClassName);
                AdvanceButton.SetActive(true);
            }
            else
            {
                NextClassLabel.text = string.Empty;
                AdvanceButton.SetActive(false);
            }
        }
    }

    void LoadSubClasses()
    {
        Branch CurrentBranch = BalanceController.Instance.getBranch(CurrentHero.BasicClass);

        if(CurrentBranch != null)
        {
            // Branch choice i (0 or 1) is asked for the class that follows the hero's current
            // subclass; GetNextClass also reports through IsMax whether the hero is at the end of
            // the branch.
            for(int i = 0; i < 2; i++)
            {
                ClassCard card = CardList[i];

                bool IsMax =  false;
                SubClass next_class = CurrentBranch.GetNextClass(CurrentHero.HeroSubClass, i, out IsMax);

                if(next_class != null && IsMax == false)
                {
                    card.SetClass(next_class.BasicClass, next_class.ID);
                    card.UpdateWindow();
                    card.gameObject.SetActive(true);
                }
                else{
                    // A card with no valid next class is cleared to class 0/0, hidden, and a
                    // level-2 log is sent to the server.
                    card.SetClass(0, 0);
                    card.gameObject.SetActive(false);
                    ServerController.Instance.SendLog(2, "Class Not Finded: Out of Class ID");
                }
            }
        }
    }

    /// <summary>
    /// The shared Shield and SelectRect are moved under the chosen card; sibling index 1 places the
    /// rect right after the card's first child, and any index other than 0 or 1 is ignored.
    /// </summary>
    public void SelectCard(int index)
    {
        if(index == 0)
        {
            Shield.transform.SetParent(ShieldPoint1);
            Shield.transform.localPosition = Vector3.zero;

            SelectRect.transform.SetParent(CardList[0].transform);
            SelectRect.transform.SetSiblingIndex(1);
            SelectRect.transform.localPosition = new Vector3(0f, -31.9f, 0f);
        }
        else if( index == 1 )
        {
            Shield.transform.SetParent(ShieldPoint2);
            Shield.transform.localPosition = Vector3.zero;

            SelectRect.transform.SetParent(CardList[1].transform);
            SelectRect.transform.SetSiblingIndex(1);
            SelectRect.transform.localPosition = new Vector3(0f, -31.9f, 0f);
        }
    }

    /// <summary>
    /// Each card is compared by its GetHashCode, so the calling card passes its own hash to stay
    /// selected while every other card is deselected.
    /// </summary>
    public void Refresh(int window_code)
    {
        foreach(ClassCard card in CardList)
        {
            if(card.GetHashCode() != window_code)
            {
                card.Deselect();
            }
        }
    }
    
    public void Engage()
    {
        if(SelectedClass != null)
        {
            int NeedCrystals = SelectedClass.Price;

            // If the player cannot afford the class, only the shortfall is reported; for example,
            // a price of 50 with 30 crystals shows a need of 20.
            if(NeedCrystals <= Player.Instance.Crystals)
            {
                // Crystals are deducted locally before the server's ClassUp request is sent.
                Player.Instance.SpendCrystals(NeedCrystals);
                ServerController.Instance.ClassUp(CurrentHero.ID, SelectedClass.ID);
            }
            else
            {
                int NeedCount = NeedCrystals - Player.Instance.Crystals;
                Interface.Instance.ShowNeedResource(NeedCount, ResourceType.Crystals);            
            }
        }
    }

    public void Back()
    {
        Interface.Instance.CloseClassWindow();
        Interface.Instance.OpenHeroWindow(CurrentHero);
    }
}
