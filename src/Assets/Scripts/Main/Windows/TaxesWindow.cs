/*
 * Shows the tax income state and lets the player collect taxes. While enabled, UpdateTaxes asks
 * MainController to recompute taxes once a second. UpdateWindow runs on enable and on map updates
 * and shows the total, the hourly rate, the collect cooldown, the time to the next income period,
 * a progress bar, and a bar color chosen by period index. Collect proceeds only when
 * MainController allows it and the amount is positive, the same test that turns the button green.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TaxesWindow : MonoBehaviour {
    public static TaxesWindow Instance;

    #region Unity
    public Text GoldTotal;
    public Text GoldPerHour;

    public ColorBar IncomeProgress;
    public Text IncomeText;


    public Text ButtonTimerLabel;
    public GameObject CollectActive;
    public GameObject CollectDisabled;

    public Sprite GreenButton;
    public Sprite GreyButton;
    public GameObject CollectButton;

    public Color Color1;
    public Color Color2;
    public Color Color3;
    public Color Color4;
    public Color Color5;
    public Color Color6;
    public Color Color7;

    #endregion

    /// <summary>
    /// Filled in Awake with Color1 to Color7 under keys 0 to 6; Color is a struct, so later changes
    /// to those fields don't reach the dictionary.
    /// </summary>
    public Dictionary<int, Color> PeriodColors = new Dictionary<int, Color>();

    void Awake() {
        if (Instance == null) {
            Instance = this;
            Debug.Log("Taxes Instance");

            PeriodColors.Add(0, Color1);
            PeriodColors.Add(1, Color2);
            PeriodColors.Add(2, Color3);
            PeriodColors.Add(3, Color4);
            PeriodColors.Add(4, Color5);
            PeriodColors.Add(5, Color6);
            PeriodColors.Add(6, Color7);
        }
    }

    void OnEnable() {
        MainController.LastTaxesCollect = OnlineBuffer.ServerTime;
        // Cancelling first keeps repeated enables from stacking a second one-second repeat; the
        // first call comes at once.
        CancelInvoke("UpdateTaxes");
        InvokeRepeating("UpdateTaxes", 0.0f, 1.0f);
        UpdateWindow();
    }

    void Start() {
        ServerController.OnTaskUpdate += UpdateTaxes;
        ServerController.OnMapUpdated += UpdateWindow;
    }

    void OnDisable() {
        CancelInvoke("UpdateTaxes");
    }

    #region public methods
    public void Collect() {

        if (MainController.Instance.IsCanCollect() && MainController.CurrentTaxesAmount > 0) {
            ServerController.Instance.CollectTaxes();
            MainController.Instance.ResetTaxes();
            SoundController.Instance.PlaySound("TaxCollect");
            MainController.CanCollectTaxes = false;

            //Updating cities status for checking FameBar (ResearchButton) status in TaxesWindow
            MapController.Instance.UpdateCities();
        }
        else {
            Debug.Log("Can't collect taxes");
        }
    }

    public void UpdateTaxes() {
        MainController.Instance.UpdateTaxes();
    }

    /*
     * updating Collect button state and button label
     * 
     */

    public void UpdateWindow() {
        GoldTotal.text = MainController.CurrentTaxesAmount.ToString();

        // The cast truncates, so 12.9 gold per hour shows as "+ 12".
        int gph = (int)MainController.TaxesPerHour;
        GoldPerHour.text = "+ " + gph.ToString();

        // With a cooldown of 3600 and 600 seconds since the last collection, the timer shows 3000
        // seconds and the disabled state; at 3600 seconds or more the active state shows.
        int timeDeltaSec = OnlineBuffer.ServerTime - OnlineBuffer.Instance.LastTaxTime;

        if (timeDeltaSec < BalanceController.TaxesCooldown) {
            int timerSeconds = BalanceController.TaxesCooldown - timeDeltaSec;
            System.TimeSpan span = Interface.GetTimeSpan(timerSeconds);
            ButtonTimerLabel.text = span.Duration().ToString();
            CollectDisabled.SetActive(true);
            CollectActive.SetActive(false);
        }
        else {
            CollectDisabled.SetActive(false);
            CollectActive.SetActive(true);
        }

        System.TimeSpan income = Interface.GetTimeSpan((int)MainController.SecondsToNextPeriod);
        IncomeText.text = income.Duration().ToString();

        IncomeProgress.SetProgress(MainController.TaxesProgress);

        if (MainController.Instance.IsCanCollect() && MainController.CurrentTaxesAmount > 0) {
            CollectButton.GetComponent<Image>().sprite = GreenButton;
        }
        else {
            CollectButton.GetComponent<Image>().sprite = GreyButton;
        }

        int periodIndex = MainController.TaxPeriodIndex;

        // Period indexes outside 0 to 6 leave the bar's previous color.
        if (PeriodColors.ContainsKey(periodIndex)) {
            Color periodColor = PeriodColors[periodIndex];
            IncomeProgress.SetColor(periodColor);
        }
    }
    #endregion

    public void CloseWindow() {
        Interface.Instance.CloseTaxesWindow();
    }
}
