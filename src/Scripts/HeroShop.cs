/*
 * Shows two premium hero offers whose names and crystal prices come from
 * BalanceController.GetPremiumHire(1) and (2), and refreshes the labels each time the window is
 * enabled. Each recruit button checks the player's crystals against its offer's price. It then
 * either asks ServerController to start the purchase or shows how many crystals are missing. The
 * navigation methods close this window before opening another shop.
 */
using System.Collections.Generic;
using UnityEngine.UI;

using UnityEngine;


public class HeroShop : MonoBehaviour {

	public Text RecruitName1;
	public Text RecruitName2;

	public Text Rarity11;
	public Text Rarity12;

	public Text Rarity21;
	public Text Rarity22;

	public Text Price1;
	public Text Price2;

	public Text Damage1;
	public Text Damage2;

	public Text RecruitBut1;
	public Text RecruitBut2;




	List<Hero> HeroList = new List<Hero>();

	public List<PremiumCard> CardList = new List<PremiumCard>();


	// Use this for initialization
	void Start () 
	{
    }
	
	// Update is called once per frame
	void Update () 
	{
		
	}

    public void CloseWindow()
    {
        Interface.Instance.CloseHeroShop();
    }

    public void OnEnable()
    {
        UpdateWindow();
    }

    public void GoldRecruit()
    {
        Debug.Log("Gold Recruit");

        // Offer 1 backs the gold recruit; the same index goes to StartPremiumPurchase, so the
        // price check and the purchase refer to one offer.
        HeroShopStat stat = BalanceController.Instance.GetPremiumHire(1);

        if(Player.Instance.Crystals >= stat.PriceCrystals)
        {
            ServerController.Instance.StartPremiumPurchase(1);
        }
        else
        {
            Debug.Log("Need more crystals");
            // Shows the shortfall: with a price of 500 and 320 crystals, the player is told 180
            // more are needed.
            Interface.Instance.ShowNeedResource(stat.PriceCrystals - Player.Instance.Crystals, ResourceType.Crystals);
        }
        
    }

    public void TitanRecruit()
    {
        Debug.Log("Titan Recruit");

        // Offer 2 backs the titan recruit, mirroring GoldRecruit.
        HeroShopStat stat = BalanceController.Instance.GetPremiumHire(2);

        if (Player.Instance.Crystals >= stat.PriceCrystals)
        {
            ServerController.Instance.StartPremiumPurchase(2);
        }
        else
        {
            Debug.Log("Need more crystals");
            Interface.Instance.ShowNeedResource(stat.PriceCrystals - Player.Instance.Crystals, ResourceType.Crystals);
        }
    }
    

    public void UpdateWindow()
    {
        HeroShopStat shopStat1 = BalanceController.Instance.GetPremiumHire(1);
        HeroShopStat shopStat2 = BalanceController.Instance.GetPremiumHire(2);

        RecruitName1.text = TextController.Instance.getText(shopStat1.Name);
        RecruitName2.text = TextController.Instance.getText(shopStat2.Name);

        // Both offers show the Legendary rarity text, looked up once and shared.
        string rarityStr = TextController.Instance.getRarityText((int)Enums.Rarity.Legendary);
        
        Rarity12.text = rarityStr;
        Rarity22.text = rarityStr;

        Damage1.text = "400-1700";
        Damage2.text = "1000-3500";

        // Prices are read fresh from BalanceController here, matching the values the recruit
        // methods compare against.
        Price1.text = shopStat1.PriceCrystals.ToString();
        Price2.text = shopStat2.PriceCrystals.ToString();

        RecruitBut1.text = TextController.Instance.getText(shopStat1.Name);
        RecruitBut2.text = TextController.Instance.getText(shopStat2.Name);
    }


    public void ToPackageShop()
    {
        CloseWindow();
        Interface.Instance.OpenPackageShop();
    }

    public void ToResourceShop()
    {
        CloseWindow();
        Interface.Instance.OpenResourceShop();
    }
}
