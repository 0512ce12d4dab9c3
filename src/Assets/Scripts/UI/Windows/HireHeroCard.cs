/*
 * Displays one hire candidate. SetHero stores the hero, and UpdateWindow then fills level, stats,
 * rarity text and colour, price and an animated profile at 0.55 scale. BuyHero passes the hero to
 * HireResultWindow.Instance.PressCard when the player has enough gold. UpdateWindow does nothing
 * until a hero has been set.
 */
using UnityEngine;
using UnityEngine.UI;

public class HireHeroCard : MonoBehaviour {
    public Text
        RareLabel,
        PriceLabel;
    public Text
        STRLabel,
        AGLabel,
        INTLabel,
        SPEEDLabel,
        ATKLabel,
        LevelLabel
        ;
    public Hero CurrentHero;
  
    public HeroProfile ProfileObject;
	/// <summary>
	/// Copy of HirePrice taken at the last UpdateWindow; BuyHero reads HirePrice directly instead.
	/// </summary>
	int price;
    Vector3 HeroScale=new Vector3(0.55f,0.55f,1);

    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {

    }
    public void SetHero(Hero myHero){
        CurrentHero=myHero;
    }
    public void UpdateWindow() {
        if (CurrentHero !=null) {
            // Scale is set before UpdateProfile because HeroProfile applies it only when it builds
            // a new instance.
            ProfileObject.SetScale(HeroScale );
            ProfileObject.UpdateProfile(CurrentHero.BasicClass, CurrentHero.HeroSubClass,Enums.ProfileType.Dynamic);
            LevelLabel.text = CurrentHero.Level + "";
            STRLabel.text = CurrentHero.Strength+"";
            AGLabel.text = CurrentHero.Agility+"";
            INTLabel.text = CurrentHero.Intellect+"";
            SPEEDLabel.text = CurrentHero.Speed+"";
            ATKLabel.text = CurrentHero.AttackPower+"";
            RareLabel.text = TextController.Instance.getRarityText(CurrentHero.RareLevel).ToUpper();
            RareLabel.color = Interface.Instance.GetColor(CurrentHero.RareLevel);

            price = CurrentHero.HirePrice;
            PriceLabel.text = price + "";
        }

    }

    public void BuyHero() {
        // With too little gold the press is ignored without a message; HireResultWindow.Confirm
        // repeats the gold check.
        if (CurrentHero != null && CurrentHero.HirePrice <= Player.Instance.Gold) {
			HireResultWindow.Instance.PressCard(CurrentHero  ,CurrentHero.HirePrice );

        }
    }
}
