/*
 * Shows the capture window for the city currently selected in WorldController. Each time the
 * object is enabled, it copies that city's localized name, description, income, rewards and price
 * into UI texts, and it loads the city's NPC list to set a difficulty bar. Attack then starts a
 * paid capture, starts a riot event or reports the missing gold, depending on the city's status.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CityBattleWindow : MonoBehaviour {

    /// <summary>
    /// Set by the first instance to wake; later instances leave it unchanged.
    /// </summary>
    public static CityBattleWindow Instance;

    public SpriteBar DifficultyBar;
    public Text CityName;
    public Text CityDesc;
    public Text GoldLabel;
    public Text ExpLabel;
    public Text RewardGold;
    public Text RewardCrystal;
    public Text AttackPriceLabel;
    public Text WindowTitle;  
    /// <summary>
    /// Cached by UpdateWindow and read by Attack, so Attack relies on the window having been
    /// updated with a non-null city first.
    /// </summary>
    City CurrentCity;
    public GameObject SiegeButton;
    public GameObject AttackPrice;
    public ImageSwitcher CitySwitcher;

    void Awake () {
        if( Instance == null) {
            Instance = this;
        }
    }

    public void OnEnable()
    {
        UpdateWindow();
    }

    public void Next()
    {
        Debug.Log("Next city");
    }

    public void Prev()
    {
        Debug.Log("Next city");
    }

    /// <summary>
    /// For an available city with 500 gold and a price of 800, need_amount is 300 and the shortfall
    /// dialog opens instead of a capture. The captured city is recorded in BattleController before
    /// the server request is sent. Any exception in that branch is only reported through SendLog
    /// with the city ID.
    /// </summary>
    public void Attack()
    {
        if (CurrentCity.Status == BuildingStatus.Avaliable)
        {
            Debug.Log("Attack");
            try
            {
                if (Player.Instance.Gold >= CurrentCity.OccupationPrice)
                {
                    BattleController.Instance.SetCapturedCity(CurrentCity.ID);
                    ServerController.Instance.StartCityCapture(CurrentCity.ID);
                    Close();
                }
                else
                {
                    int need_amount = CurrentCity.OccupationPrice - Player.Instance.Gold;
                    Interface.Instance.ShowNeedResource(need_amount, ResourceType.Gold);
                }
            }
            catch (Exception)
            {
                ServerController.Instance.SendLog(1, "Exception on City " + CurrentCity.ID + " attack start");
            }
        }
        else
        {
            // A city in riot skips the gold check and closes the window straight away.
            if(CurrentCity.Status == BuildingStatus.Riot)
            {
                ServerController.Instance.StartRiotEvent(CurrentCity.ID);
                Close();
            } else
            {
                Debug.Log("Not avaliable for attack");
            }
        }
    }

    public void Close ()
    {
        Interface.Instance.CloseCityWindow();
    }

    public void UpdateWindow()
    {
        // With no selected city, the labels keep whatever values they showed last.
        if (WorldController.Instance.CurrentCity != null)
        {
            CurrentCity = WorldController.Instance.CurrentCity;

            if (CitySwitcher != null)
            {
                Debug.Log("type:" + CurrentCity.CityType);
                // CityType is treated as one-based, so CityType 1 shows switcher entry 0.
                CitySwitcher.SetState(CurrentCity.CityType - 1);
            }

            string title = "CAPTURE CITY";
            Debug.Log(title + ":" + CurrentCity.ID);

            WindowTitle.text = title.ToUpper();

            string buffName = TextController.Instance.getText(CurrentCity.Name);

            CityName.text = buffName.ToUpper();
            string descTemp = TextController.Instance.getText(CurrentCity.Description);
            // Both placeholder forms in the description are replaced with the localized city name.
            descTemp = descTemp.Replace("<x>", buffName);
            descTemp = descTemp.Replace("XXX", buffName);

            CityDesc.text = descTemp;
            GoldLabel.text = CurrentCity.GoldIncome.ToString();
            ExpLabel.text = CurrentCity.RewardXP.ToString();
            RewardGold.text = CurrentCity.RewardGold.ToString();
            RewardCrystal.text = CurrentCity.RewardCrystals.ToString();
            AttackPriceLabel.text = CurrentCity.OccupationPrice.ToString();

            // The siege button and price are shown only for the two statuses that Attack acts on.
            if (CurrentCity.Status == BuildingStatus.Avaliable || CurrentCity.Status == BuildingStatus.Riot)
            {
                SiegeButton.SetActive(true);
                AttackPrice.SetActive(true);
            }
            else
            {
                SiegeButton.SetActive(false);
                AttackPrice.SetActive(false);
            }

            OnlineBuffer.Instance.LoadNPCHeroes(CurrentCity.NPCList);
            float difficult = OnlineBuffer.Instance.GetDifficultyValue();
            // The cast truncates, so a difficulty of 2.9 shows as 2.
            DifficultyBar.SetProgress((int)difficult);
        }
    }

}
