/*
 * Confirmation window for raising a hero's rarity. SetInfo stores the hero and shows the names of
 * its current and next rarity. Buy compares the player's crystals with the next rarity's price: if
 * there are enough it requests the upgrade and closes window 7, otherwise it opens the
 * need-resource prompt for the shortfall.
 */
using UnityEngine;
using UnityEngine.UI;
using gs;

public class UpRarityMessage : WarningWindow
{
    public Text Message;
    public Text PriceLabel;
    Hero CurrentHero;
    public Text PrevRarity;
    public Text NextRarity;

    void Start()
    {
        AutoHide = false;
    }

    public void SetInfo(Hero hero, string message, int need_points)
    {
        CurrentHero = hero;
        Message.text = message;
        PriceLabel.text = need_points.ToString();
        // The hero must be non-null here, since its rarity data is read straight away.
        RareBonus Rare = CurrentHero.RarityStats;
        
        PrevRarity.text = TextController.Instance.getText(Rare.RarityName);
        RareBonus NextRarityInfo = CurrentHero.GetNextRarity();
        string name = TextController.Instance.getText(NextRarityInfo.RarityName);
        NextRarity.text = name; 
    }

    public void Buy()
    {
        if (CurrentHero != null)
        {
            RareBonus rareInfo = CurrentHero.GetNextRarity();
            if (Player.Instance.Crystals >= rareInfo.Price)
            {
                ServerController.Instance.RarityUp(CurrentHero.ID);
                Interface.Instance.CloseMessageWindow(7);
            } else
            {
                // Example: a price of 50 with 30 crystals shows a prompt for 20 crystals.
                int needpoints = rareInfo.Price - Player.Instance.Crystals;
                Interface.Instance.ShowNeedResource(needpoints, ResourceType.Crystals);
            }
        } else
        {
            // Reached when Buy runs before any SetInfo. It reports to the server with code 1
            // instead of buying.
            ServerController.Instance.SendLog(1, "Up Rarity: Current Hero null");
        }
    }

    public void Close()
    {
        Interface.Instance.CloseMessageWindow(7);
    }
}
