/*
 * Shows the player's heroes as pages of team cards and lets the player add or remove a hero from
 * the team, sell a hero, or use one hero on another. UpdateWindow redraws the cards, the team
 * health total, the slot bar and the page dots, and it runs on enable, on profile changes, after
 * team edits and on paging. The per-card buttons rely on SetCurrentCard and SetCurrentHero being
 * called before ShowButtons and the actions. Using a hero takes two steps: UseHero marks the
 * source, then UseCurrentHero takes the target and opens the confirm window.
 */
using System;
using System.Collections.Generic;
using BalanceSettings;
using UnityEngine;
using UnityEngine.UI;
using Stores;

public class TeamManager : MonoBehaviour
{
	public GameObject ManageButtons;
	public GameObject FromTeamButton;
	public GameObject ToTeamButton;
	public List<Image> BottomDots = new List<Image>();
	
	public Hero CurrrentHero;
	private CardHeroTeam CurrentCard;
	/// <summary>
	/// Only the first instance to run Awake is stored here, and later instances leave it unchanged.
	/// </summary>
	public static TeamManager Instance;
	public Sprite SpriteNormal;
	public Sprite SpriteSelected;
	
	public List<CardHeroTeam> TeamList = new List<CardHeroTeam>();
	
	private int PageNumber = 0;
	private int PageCount = 1;
	public ColorBar Bar;
	public Text CountLabel;
	public Text HealthPoints;

	/// <summary>
	/// This is the number of heroes shown per page, and the paging math in UpdateWindow uses it.
	/// </summary>
	private int VisibleCount = 6;

	private CardHeroTeam PickedCard;
	private int PickedHeroID;
	private int TargetHeroID;
	private Hero PickedHero;
	public bool StartHeroUse;
	public Color UseSelectColor;


	

	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}

	void Start() 
	{
		// Profile changes can fire while the window is hidden, so UpdateWindow checks that this
		// object still exists and is active before drawing.
		MainController.OnProfileChanged += UpdateWindow;
	}

	void OnEnable()
	{
		// Hero parameters are refreshed before drawing, and any use step still pending from a
		// prior visit is cancelled.
		Player.Instance.UpdateHeroParameters();
		StartHeroUse = false;
		ManageButtons.SetActive(false);
		UpdateWindow();
	}

	private void UpdateWindow()
	{
		if (this != null && gameObject.activeInHierarchy == true && Player.Instance!= null)
		{
			// Integer division rounds the page count up. With 13 heroes the result is 1 + 12/6 = 3
			// pages, with 12 heroes it is 2, and with 0 heroes it is 1.
			PageCount = 1 + (Player.Instance.getHeroesCount() - 1) / VisibleCount;
			Debug.Log("Update Page Number" + PageNumber);
			
			int HealthSummary = 0;
			
			// Each card takes the next hero index starting at this page's first slot, and cards
			// with no hero are hidden.
			int startIndex = PageNumber * VisibleCount;
			
			foreach (CardHeroTeam carTeam in TeamList)
			{
				Hero hero = Player.Instance.getHeroAtIndex(startIndex);
				if (hero != null)
				{
					
					// The card picked as the use source keeps its highlight, while every other
					// card is reset.
					if (hero.ID != PickedHeroID)
					{
						carTeam.SetNormal();
					}
					
					carTeam.ShowCard();
					carTeam.SetHero(hero);
					carTeam.UpdateWindow();

					// Only team members on the current page are added to this total.
					if (hero.isChoosen == true)
					{
						HealthSummary+=hero.Health;
					}
				}
				else
				{
					carTeam.HideCard();
				}
				startIndex++;
			}


			HealthPoints.text = "" + HealthSummary;

			int TeamCount = Player.Instance.getTeamCount();
			// The float casts avoid integer division. For example, 3 team members with 5 slots
			// gives 0.6.
			float progress = (float)TeamCount/(float)Player.Instance.TeamSlots;
			
			
			

			Bar.SetProgress(progress);
			
			CountLabel.text = string.Empty+TeamCount+"/"+Player.Instance.TeamSlots;

			// One dot is shown per page, up to the number of dots available, and the current
			// page's dot is white.
			int i = 0;
			foreach (Image dotImage in  BottomDots)
			{
				if (i < PageCount)
				{

					if (i == PageNumber)
					{
						dotImage.color = Color.white;
					}
					else
					{
						
						dotImage.color = Color.grey;
					}

					dotImage.gameObject.SetActive(true);
				}
				else
				{
					dotImage.gameObject.SetActive(false);
				}

				i++;
			}
		}
	}
	
	public void ShowButtons()
	{
		if (CurrentCard != null)
		{
			// This needs SetCurrentCard to have run first, because the buttons are placed over
			// that card.
			Vector3 point = CurrentCard.transform.position; 
			ManageButtons.transform.position = point;
			if (CurrrentHero != null)
			{
				if (CurrrentHero.isChoosen == false)
				{
					ToTeamButton.SetActive(true);
					FromTeamButton.SetActive(false);
				}
				else
				{
					ToTeamButton.SetActive(false);
					FromTeamButton.SetActive(true);
				}
			}
			
			ManageButtons.SetActive(true);
		}
	}
	
	public void CloseButtons()
	{
		CurrrentHero = null;
		ManageButtons.SetActive(false);
	}

	public void SetCurrentCard(CardHeroTeam card)
	{
		CurrentCard = card;
	}

	public void ConfirmSell()
	{
		ServerController.Instance.SellHero(CurrrentHero.ID);
		CloseButtons();
		Interface.Instance.CloseMessageWindow(3);
	}

	public void CancelSell()
	{
		Interface.Instance.CloseMessageWindow(3);
		CloseButtons();
	}


	public void ShowConfirmUse(Hero targetHero)
	{
		

		UseConfirm window = (UseConfirm)Interface.Instance.GetMessageWindow(4);

		string label = TextController.Instance.getText("msg.use_text");
		label = label.Replace("<x>",PickedHero.FullName);
		label = label.Replace("<y>",targetHero.FullName);
		label = label.Replace("<n>","\n");

		float efficiency = BalanceController.Instance.GetConsumeEfficiency(PickedHero);

		// The bonus comes from the source hero's primary stat but is shown against the target's
		// stat. For example, efficiency 0.5 with a stat of 25 gives 12.5, which is truncated to
		// 12.
		float primaryStatValue = PickedHero.GetParameter(PickedHero.PrimaryStatID);
		float addStatValue = efficiency * primaryStatValue;
		int addStat = (int) addStatValue;

		window.SetInfo(label, targetHero.PrimaryStatID, addStat);

		Interface.Instance.ShowMessageWindow(window);
	}

	public void CancelUse()
	{
		Interface.Instance.CloseMessageWindow(4);
		CloseButtons();
	}

	public void ConfirmUse()
	{
		ServerController.Instance.UseHero(PickedHeroID,TargetHeroID);
		Interface.Instance.CloseMessageWindow(4);
		CloseButtons();
	}

	public void ShowConfirmSell(Hero hero)
	{
		PurchaseConfirm window = (PurchaseConfirm)Interface.Instance.GetMessageWindow(3);
		int price = BalanceController.Instance.GetHeroSellPrice(hero);

		window.SetInfo(hero.FullName,price);

		Interface.Instance.ShowMessageWindow(window);
	}

	public void UseCurrentHero(Hero hero)
	{
		// This has an effect only after UseHero, and choosing the source hero again is ignored.
		if (StartHeroUse == true && hero.ID != PickedHeroID)
		{
			TargetHeroID = hero.ID;
			PickedCard.SetNormal();
			ShowConfirmUse(hero);
			StartHeroUse = false;
		}
	}

	public void SetCurrentHero(Hero hero)
	{
		CurrrentHero = hero;
	}

	public void OpenProfile()
	{
		Interface.Instance.CloseTeamWindow();
		Interface.Instance.OpenHeroWindow(CurrrentHero);
	}

	public void SellHero()
	{
		if (CurrrentHero != null)
		{
			bool allow = true;
			
			// A sale is refused when it would leave no heroes or an empty team.
			if (CurrrentHero.isChoosen == true && Player.Instance.getTeamCount() <= 1)
			{
				allow = false;
			}

			if (Player.Instance.getHeroesCount() <= 1)
			{
				allow = false;
			}
			
			if (allow == true)
			{
				ShowConfirmSell(CurrrentHero);
			}
			else
			{
				Debug.Log("You can't sell last hero");
				Interface.Instance.ShowMessageWindow(MessageType.Information, TextController.Instance.getText("msg.team.2"));
				CloseButtons();
			}
		}
	}
	
	public void UseHero()
	{
		if (Player.Instance.getHeroesCount() <= 1)
		{
			Interface.Instance.ShowMessageWindow(MessageType.Information, TextController.Instance.getText("msg.team.3"));
			CloseButtons();
		}
		else
		{
			// The hero is captured before CloseButtons clears CurrrentHero. CurrentCard is not
			// cleared, so it can still be read afterwards.
			PickedHeroID = CurrrentHero.ID;
			PickedHero = CurrrentHero;
			StartHeroUse = true;
			CloseButtons();
			PickedCard = CurrentCard;
			CurrentCard.SetUseSelect();
		}
	}
	
	public void ToTeam()
	{
		if (CurrrentHero != null)
		{

			if (CurrrentHero.isChoosen == false)
			{
				Player.Instance.AddToTeam(CurrrentHero);
			}
			else
			{
				Player.Instance.RemoveFromTeam(CurrrentHero);
			}

			CloseButtons();
			UpdateWindow();
		}
	}

	public void Next()
	{
		CloseButtons();

		int HeroCound = Player.Instance.getHeroesCount();

		if (PageCount > 1)
		{
			
			
			Debug.Log("Current Page" + PageNumber);
			Debug.Log("Page count" + PageCount);

			// Going past the last page wraps to the first page, and Prev wraps the other way.
			if (PageNumber + 1 < PageCount)
			{
				PageNumber++;
			}
			else
			{
				PageNumber = 0;
			}

			UpdateWindow();
		}
	}
	
	public void Prev()
	{
		CloseButtons();
		if (PageNumber > 0 )
		{
			PageNumber--;
		}
		else
		{
			PageNumber = PageCount - 1;
		}

		UpdateWindow();
	}

	public void CloseWindow()
	{
		CloseButtons();
		Interface.Instance.CloseTeamWindow();
		// Both confirm windows are closed so that neither stays open once the team window is gone.
		Interface.Instance.CloseMessageWindow(3);
		Interface.Instance.CloseMessageWindow(4);


	}
	
}
