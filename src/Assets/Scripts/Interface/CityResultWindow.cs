/*
 * Shows the result of a city battle. SetBattleResult stores the outcome, switches between the win
 * and loss visuals, stores the city and reports achievements. When the window is enabled,
 * UpdateWindow takes the world's current city and the battle reward to fill the labels. OnEnable
 * then decides whether the final trigger is shown. Close hands control back to Interface, advances
 * tutorial step 7 and, after a win on the island's last city, shows message window 6.
 * battle_result and CurrentCity are shared between these calls.
 */
using static Enums;
using UnityEngine;
using UnityEngine.UI;

public class CityResultWindow : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later instances never replace it.
    /// </summary>
    public static CityResultWindow Instance;

    public Text CityName;
    public Text CityDesc;
    public Text GoldLabel;
    public Text CryLabel;
    public Text ExpLabel;
    public Text WindowTitle;
    public Text MagicDustLabel;
    public GameObject MagicDustPanel;

    public GameObject WinBack;
    public GameObject LooseBack;
    public GameObject WinAnim;
    public GameObject LooseAnim;
    public Text WinLabel;
    public Text LooseLabel;

    City CurrentCity;
    public ImageSwitcher CitySwitcher;

    public GameObject RewardPanel;
    public GameObject FinalTriger;

    void Awake ()
    {
        if(Instance == null)
        {
            Instance = this;
        }
    }

    void OnEnable()
    {
        UpdateWindow();
        // The trigger appears only for the city whose ID equals the island's city count, e.g. city
        // 5 when the island has 5 cities.
        if (CurrentCity.ID == WorldController.Instance.GetIslandCityCount())
        {
            FinalTriger.SetActive(true);
        } else
        {
            FinalTriger.SetActive(false);
        }
    }

    public void Close()
    {
        Interface.Instance.CloseCityResult();
        if (TutorialController.InProgress && TutorialController.Step == 7)
        {
            TutorialController.Instance.FinishStep(7);
        }
        // A value of 1 is the win case in SetBattleResult, so the last-island message only follows
        // a victory.
        if (battle_result == 1)
        {
            if (CurrentCity.ID == WorldController.Instance.GetLastIslandID())
            {
                WarningWindow w = Interface.Instance.GetMessageWindow(6);
                Interface.Instance.ShowMessageWindow(w);
            }
        }
    }

    /// <summary>
    /// Set by SetBattleResult and read later by Close and CheckAchievement; 1 means a win, and any
    /// other value takes the loss branch.
    /// </summary>
    private int battle_result;

    public void SetBattleResult(City city, int value)
    {
        battle_result = value;
        if (value== 1)
        {
            
            WinLabel.text = TextController.Instance.getText(LabelType.Label_Victory.ToString());
            WinAnim.SetActive(true);
            WinBack.SetActive(true);
            LooseBack.SetActive(false);
            LooseAnim.SetActive(false);
            RewardPanel.SetActive(true);
        }
        else
        {
            LooseLabel.text = TextController.Instance.getText(LabelType.Label_Loose.ToString());
            WinAnim.SetActive(false);
            WinBack.SetActive(false);
            LooseBack.SetActive(true);
            LooseAnim.SetActive(true);
            RewardPanel.SetActive(false);
        }

        // CheckAchievement reads battle_result, so it must run after the value is stored above.
        CurrentCity = city;
        CheckAchievement();
    }

    public void UpdateWindow()
    {
        if (WorldController.Instance.CurrentCity != null)
        {
            CurrentCity = WorldController.Instance.CurrentCity;

            if (CitySwitcher != null)
            {
                Debug.Log("type:" + CurrentCity.CityType);
                // CityType is shifted down by one for the switcher, so city type 1 selects state
                // 0.
                CitySwitcher.SetState(CurrentCity.CityType-1);    
            }


            string buffName = TextController.Instance.getText(CurrentCity.Name);

            CityName.text = buffName.ToUpper();
            string descTemp = TextController.Instance.getText(CurrentCity.Description);
            // Both placeholder forms are replaced with the localized name, which is not
            // upper-cased in the description.
            descTemp = descTemp.Replace("<x>", buffName);
            descTemp = descTemp.Replace("XXX", buffName);
            CityDesc.text = descTemp;

            Reward reward = MainController.BattleReward;

            GoldLabel.text = reward.Gold.ToString();
            CryLabel.text = reward.Crystals.ToString();
            ExpLabel.text = reward.Exp.ToString();
            // Dust gained is the current amount minus the snapshot held in the reward. For
            // example, 130 - 100 shows "30", while zero or less hides the panel and shows "-".
            int dust = Player.Instance.MagicDust - reward.PrevMagicDust;
            if(dust > 0)
            {
                MagicDustLabel.text = dust.ToString();
                MagicDustPanel.SetActive(true);
            } else
            {
                MagicDustPanel.SetActive(false);
                MagicDustLabel.text = "-";
            }


        }
    }

    private void CheckAchievement()
    {
        // LIBERATOR is counted only on a win, but DESTROYER below is reported after every battle.
        if (battle_result == 1)
        {
            GameServiceController.GetInstance().manager.UpdateAchievement(AchievmentType.LIBERATOR);
        }

        int total_damage = 0;
        // Sums the damage from analytic slots 0 to 5 for side 1, skipping empty slots. Each slot's
        // damage is cast to int before it is added.
        for (int i = 0; i < 6; i++)
        {
            BattleStatistic analytic = BattleController.Instance.GetAnalytic(i, 1);
            if (analytic != null)
            {
                total_damage += (int)analytic.Damage;
            }
        }
        GameServiceController.GetInstance().manager.UpdateAchievement(AchievmentType.DESTROYER, total_damage);
    }
}
