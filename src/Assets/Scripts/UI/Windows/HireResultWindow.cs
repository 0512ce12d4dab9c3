/*
 * Shows the heroes offered by a hire and handles buying one. On enable it takes the offer list
 * from OnlineBuffer, fills up to four cards and closes any open confirmation. A card press stores
 * the hero and price and opens message window 2 as a PurchaseConfirm. Confirm sends the purchase
 * to ServerController and closes both windows, and NewHire abandons the hire and reopens the hire
 * window.
 */
using UnityEngine;
using System.Collections.Generic;

public class HireResultWindow : MonoBehaviour {
	public static HireResultWindow Instance;
	Hero CurrentHero;
	int CurrentPrice;

	public HireHeroCard[] CardArray=new HireHeroCard[4];
    public List<Hero> HeroesList=new List<Hero>();

	/// <summary>
	/// The first instance becomes Instance; later ones never replace it.
	/// </summary>
	void Awake() {
		if (Instance == null) {
			Instance=this;
		}
	}
	void OnEnable() {
		LoadHeroes ();
        UpdateWindow();
		CloseConfirm();
	}

	public void LoadHeroes(){

		// When the buffer is missing or empty, the previous HeroesList is kept.
		if(OnlineBuffer.Instance!=null && OnlineBuffer.Instance.HireHeroesList.Count>0){
			HeroesList=OnlineBuffer.Instance.HireHeroesList;
		}
	}
    public void UpdateWindow() {
		int i=0;
		foreach(HireHeroCard card in CardArray){
			// Cards beyond the list length, or facing a null entry, keep their previous contents.
			if(i<HeroesList.Count && HeroesList[i]!=null){
				Hero CurrentHer=HeroesList[i];
				card.SetHero(CurrentHer);
				card.UpdateWindow();
			}
			i++;
			
		}
    }

	public void PressCard(Hero h,int price){

		CurrentHero=h;
		CurrentPrice=price;
		ShowConfirm();

    }

    public void CloseWindow() {
        Interface.Instance.closeHireResult();
        Interface.Instance.CloseMessageWindow(2);
    }

	public void ShowConfirm(){
		PurchaseConfirm m = (PurchaseConfirm)Interface.Instance.GetMessageWindow(2);
		m.SetInfo(CurrentHero.FullName, CurrentPrice);
		Interface.Instance.ShowMessageWindow(m);
	}
	public void CloseConfirm(){

		Interface.Instance.CloseMessageWindow(2);
	}

    /// <summary>
    /// Hero buy confirmed
    /// </summary>
	public void Confirm(){
		// Affordability is checked against the hero's HirePrice, while CurrentPrice only has to be
		// positive.
		if(CurrentHero!=null && CurrentPrice>0 && CurrentHero.HirePrice<=Player.Instance.Gold){
			Interface.Instance.SetHireState( 0);
            ServerController.Instance.BuyHireHero(CurrentHero.ID);
            Interface.Instance.closeHireResult();
			CloseConfirm();
			// The tutorial advances only when it is running and on step 10.
			if(TutorialController.InProgress && TutorialController.Step==10){
				TutorialController.Instance.FinishStep(10);
			}
		}

	}

    public void NewHire() {
        Interface.Instance.SetHireState( 0);
        CloseWindow();
        ServerController.Instance.AbandonHire();
        Interface.Instance.openHireWindow();

    }
	/// <summary>
	/// Clearing the hero makes Confirm do nothing until another card is pressed.
	/// </summary>
	public void Cancel(){
		CloseConfirm();
		CurrentHero=null;
	}
}
