/*
 * Holds app-wide static state (volumes, battle status and reward, feature flags, language, current
 * event) and connects server, map and player events to UI panel refreshes. After login,
 * StartTaxesUpdate runs UpdateTaxes on a timer. UpdateTaxes turns the time since the last
 * collection into an accrued amount, a period index and a progress value, then raises
 * OnTaxesChanged, which redraws the panels. ToBattleScene loads the battle scene additively; on
 * return, OpenMainScene refreshes panels, builds the PVP reward if needed, shows the result window
 * and advances the tutorial. Raycast helpers report which UI objects lie under the mouse.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class MainController : MonoBehaviour 
{
    public static MainController Instance;

    public static System.Action OnTaxesChanged;
    public static System.Action OnProfileChanged;
    public static System.Action OnLevelUP;

    /// <summary>
    /// Seconds between the repeating UpdateTaxes calls started in StartTaxesUpdate.
    /// </summary>
    public static float TaxesIncomeTimeout = 10f;
    public static float TaxesProgress  = 0f;
    public static float LastTaxesCollect = 0f;
    public static float CurrentTaxesAmount = 0;
    public static float TaxesPerHour = 0;
    public static float SecondsToNextPeriod = 0;
    public static int TaxPeriodIndex = 0;
    private float[] TaxesCooficients = new float[] { 0.50f, 0.30f, 0.20f, 0.10f, 0.05f };
    public static float MaxTaxesAmmount = 100;

    public static float ScrollSencity = 150;

    public int HireLocation = 0;
    public bool HireReady = false;
	public static float SoundVolume = 0.3f;
	public static float MusicVolume = 0.3f;

    public bool DebugBuild = false;
    public Canvas DebugCanvas;

    public static bool TaxesHintActive = false;

    //battle related
    public static bool InBattle = false;
    public static bool BattleFinished = false;
    public static int BattleResult = 0;
    public static AsyncOperation SceneLoadingProgress = null;
    public System.Action OnReload;

    public static BattleType CurrentBattle = BattleType.PVE;
    public static Reward BattleReward;

    public static bool QuestAvaliable = false;
    public static bool LeagueAvaliable = false;
    public static bool ClanAvaliable = false;
    public static bool ClanWarAvaliable = false;
    public static bool TrainingAvaliable = false;

    public bool CleanFirstRun = false;

    public static string ClientVersion = "1.012";

    public static int CurrentLanguage = 0;

    public static int SelectedEventID = 0;
    public static GameEvent CurrentEvent;

    public static bool TestFlag;

    public static bool CanCollectTaxes = false;

    /// <summary>
    /// Only the first instance runs setup. CleanFirstRun wipes PlayerPrefs before the volumes are
    /// read, so those volumes fall back to 0.3. Test flags are switched off on every platform
    /// except the Windows editor.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            if (CleanFirstRun)
            {
                PlayerPrefs.DeleteAll();
            }

			if (Application.platform != RuntimePlatform.WindowsEditor) 
			{
				FightController.TestFlag = false;
                MainController.TestFlag = false;
			}

			SoundVolume = PlayerPrefs.GetFloat ("SoundVolume", 0.3f);
			MusicVolume = PlayerPrefs.GetFloat ("MusicVolume", 0.3f);       

            Instance = this;
            HireReady = false;            
        }
    }

    void Start()
    {
        // These subscriptions are removed in OnDestroy.
        ServerController.OnLoginFinished += StartTaxesUpdate;
        ServerController.OnLoginFinished += OnLogin;
        MapController.OnMapLoaded += OnMapLoadedEvent;
        ServerController.OnStaticLoaded += this.ActionOnReload;
        OnReload += this.ActionOnReload;
        ServerController.OnStaticLoaded += this.UpdateAllPanels;
        OnReload += this.UpdateAllPanels;
        OnTaxesChanged += this.UpdateAllPanels;
        Player.OnResourcesChanged += this.UpdateAllPanels;

        if (DebugBuild)
        {
            ForceShowConsole();
        }

        SoundController.Instance.FadeIn();
        SoundController.Instance.ResumeMusic(0f);
    }

    void OnDestroy()
    {
        ServerController.OnLoginFinished -= StartTaxesUpdate;
        ServerController.OnLoginFinished -= OnLogin;
        MapController.OnMapLoaded -= OnMapLoadedEvent;
        ServerController.OnStaticLoaded -= this.ActionOnReload;
        ServerController.OnStaticLoaded -= this.UpdateAllPanels;
        OnTaxesChanged -= this.UpdateAllPanels;
        Player.OnResourcesChanged -= this.UpdateAllPanels;
    }

    public void ForceShowConsole()
    {
        DebugCanvas.sortingOrder = 5;
        ServerController.Instance.ShowConsole(true);
    }

    public void OnLogin()
    {
        Interface.Instance.CloseServerLoading();
        Debug.Log("On Login");
    }

    /// <summary>
    /// OnReload runs before any reward window, so hero and status panels are refreshed first. For
    /// league and clan PVP, SetLeagueReward must fill BattleReward before ShowBattleReward reads
    /// it. Music resumes with 6f after a battle and 0f otherwise.
    /// </summary>
    public void OpenMainScene()
    {        
        StaticContent.Instance.ShowInterface(true);

        if (OnReload != null)
        {
            OnReload.Invoke();
        }

        if (InBattle)
        {
            InBattle = false;
            Debug.Log("Return from battle");
            if (CurrentBattle == BattleType.PVPLeague || CurrentBattle == BattleType.PVPClan)
            {                
                SetLeagueReward();
            }

            ShowBattleReward();
			SoundController.Instance.ResumeMusic (6f);
        }
		else 
		{
			SoundController.Instance.ResumeMusic (0f);
		}

        OnlineBuffer.Instance.InvokeUpdate();

        // Tutorial steps 6 and 13 advance to 7 and 14. The level-up window is shown only when no
        // tutorial is running, and the flag is cleared so it appears once.
        if (TutorialController.InProgress)
        {
            if (TutorialController.Step == 6)
            {
                TutorialController.Instance.BeginStep(7);
            }

            if (TutorialController.Step == 13)
            {
                TutorialController.Instance.BeginStep(14);
            }
        }
        else
        {
            if (OnlineBuffer.LevelChanged)
            {
                OnlineBuffer.LevelChanged = false;
                Interface.Instance.ShowLevelWindow();
            }
        }

    }

    /// <summary>
    /// Builds team_size NPCs with IDs 1 to team_size; the last argument is half of PrimaryPower,
    /// truncated, so 150 gives 75.
    /// </summary>
    public void LoadDebugBattle(int team_size, int PrimaryPower)
    {
        CurrentBattle = BattleType.Debug;
        List<NPCStat> data = new List<NPCStat>();

        for (int i = 1; i <= team_size; i ++)
        {
            NPCStat stat = new NPCStat(i, 1, 5, 0, 1, PrimaryPower, (int)(PrimaryPower * 0.5f));
            data.Add(stat);
        }
        OnlineBuffer.Instance.LoadNPCHeroes(data);
        Interface.Instance.ToBattle();
    }

    /// <summary>
    /// The server is only asked when the code changes, but the value is stored either way.
    /// </summary>
    public void SetLanguage(int code)
    {
        if (CurrentLanguage != code)
        {
            ServerController.Instance.ChangeLocalization(code);
        }
        CurrentLanguage = code;
    }

    /// <summary>
    /// Stores MagicDust and Glory from before the reward on the passed reward object itself, then
    /// makes it the current BattleReward.
    /// </summary>
    public static void SetBattleReward(Reward reward)
    {
        reward.PrevMagicDust = Player.Instance.MagicDust;
        reward.PrevGlory = Player.Instance.Glory;
        BattleReward = reward;
    }

    private void OnMapLoadedEvent()
    {
        Debug.Log("Map Loaded");
    }

    private void ActionOnReload()
    {
        HeroPanel.Instance.Load();
    }

    /// <summary>
    /// Each panel is checked for null first, so only the panels that currently exist are refreshed.
    /// </summary>
    private void UpdateAllPanels()
    {
        if (MainStatusPanel.Instance != null)
        {
            MainStatusPanel.Instance.UpdatePanel();
        }

        if (StatusPanel.Instance != null)
        {
            StatusPanel.Instance.UpdatePanel();
        }

        if (TaxesWindow.Instance != null)
        {
            TaxesWindow.Instance.UpdateWindow();
        }

        if (BuildingsWindow.Instance != null)
        {
            BuildingsWindow.Instance.UpdateTaxes();
        }       
    }

    /// <summary>
    /// Uses the stats of the static CurrentLeague. BattleResult 1 counts as a win and any other
    /// value as a loss. Glory is the change since the battle began, for example 1250 − 1200 = 50,
    /// and can be negative.
    /// </summary>
    public void SetLeagueReward()
    {        
        LeagueStat league = BalanceController.Instance.GetLeague(LeagueController.CurrentLeague);

        Reward reward = new Reward();
        if (BattleResult == 1)
        {
            reward.Gold = league.FightWin.Gold;
            reward.Crystals = league.FightWin.Crystal;
            reward.Glory = Player.Instance.Glory - Player.BeforeBattleGlory;
        }
        else
        {
            reward.Gold = league.FightLoose.Gold;
            reward.Crystals = league.FightLoose.Crystal;
            reward.Glory = Player.Instance.Glory - Player.BeforeBattleGlory;
        }

        SetBattleReward(reward);
        Debug.Log("Show Battle Reward for PVP");
    }

    /// <summary>
    /// PVE and Riot battles use the City sounds; every other battle type uses the Battle sounds.
    /// </summary>
    public void ShowBattleReward()
    {
        if (BattleResult == 1)
        {
            Interface.Instance.ShowWinWindow(CurrentBattle,BattleReward);
            if ((CurrentBattle == BattleType.PVE) || (CurrentBattle == BattleType.Riot))
            {
                SoundController.Instance.PlaySound("VictoryCity");
            }
            else
            {
                SoundController.Instance.PlaySound("VictoryBattle");
            }            
        }
        else
        {
            Interface.Instance.ShowLooseWindow(CurrentBattle, BattleReward);
            if ((CurrentBattle == BattleType.PVE) || (CurrentBattle == BattleType.Riot))
            {
                SoundController.Instance.PlaySound("LooseCity");
            }
            else
            {
                SoundController.Instance.PlaySound("LooseBattle");
            }            
        }
    }

    /// <summary>
    /// InvokeRepeating calls UpdateTaxes by name, the first time immediately.
    /// </summary>
    public void StartTaxesUpdate()
    {
        Debug.Log("Start Update Taxes");
		InvokeRepeating ("UpdateTaxes", 0f, TaxesIncomeTimeout);
    }

    /// <summary>
    /// Returns true once TaxesCooldown has passed since LastTaxTime; the map cities are refreshed
    /// only when the flag turns from false to true.
    /// </summary>
    public bool IsCanCollect()
    {
        float pastTime = OnlineBuffer.ServerTime - OnlineBuffer.Instance.LastTaxTime;     

        if (pastTime >= BalanceController.TaxesCooldown)
        {
            if (!CanCollectTaxes)
            {
                CanCollectTaxes = true;
                MapController.Instance.UpdateCities();
            }

            return true;
        }
        else
        {
            CanCollectTaxes = false;
            return false;
        }
    }

    public void UpdateTaxes()
    {
        float pastTime = 0;
        // A LastTaxTime of 0 or less leaves pastTime at 0, so nothing accrues.
        if (OnlineBuffer.Instance.LastTaxTime > 0)
        {
            pastTime = OnlineBuffer.ServerTime - OnlineBuffer.Instance.LastTaxTime;  
        }

        // pastTime is measured in TaxPeriod units and capped at 240; if TaxPeriod were 3600, 18000
        // seconds would give 5.
        float hours = pastTime / BalanceController.TaxPeriod;

        if (hours > 240)
        {
            hours = 240;
        }

        float coof = 1;
        float pastPeriods = 0;
        float nextPeriodSeconds = 0;

        //update current period     
        if (hours <= 4)
        {
            coof = 1;
            nextPeriodSeconds = 4 * 3600;
            TaxPeriodIndex = 0;
            pastPeriods = 0;
        }
        else if (hours <= 8)
        {
            coof = BalanceController.Tax_5_8;
            nextPeriodSeconds = 8 * 3600;
            TaxPeriodIndex = 1;
            pastPeriods = 4;
        }
        else if(hours <= 16)
		{
			coof = BalanceController.Tax_9_16;
            nextPeriodSeconds = 16 * 3600;
            TaxPeriodIndex = 2;
            pastPeriods = 8;
        }
        else if(hours <= 24)
		{
			coof = BalanceController.Tax_17_24;
            nextPeriodSeconds = 24 * 3600;
            TaxPeriodIndex = 3;
            pastPeriods = 16;
        }
        else if (hours <= 48)
        {
            coof = BalanceController.Tax_25_48;
            nextPeriodSeconds = 48 * 3600;
            TaxPeriodIndex = 4;
            pastPeriods = 24;
        }
        else if (hours <= 96)
        {
            coof = BalanceController.Tax_49_96;
            nextPeriodSeconds = 96 * 3600;
            TaxPeriodIndex = 5;
            pastPeriods = 48;
        }
        else if (hours <= 240)
        {
            coof = BalanceController.Tax_97_240;
            nextPeriodSeconds = 240 * 3600;
            TaxPeriodIndex = 6;
            pastPeriods = 96;
        }

        // Time until the current band ends, never below 0.
        float nextPeriodTime = nextPeriodSeconds - pastTime;
        if (nextPeriodTime < 0)
        {
            nextPeriodTime = 0;
        }
        SecondsToNextPeriod = nextPeriodTime;
     
        // The band rate scales total income, then general branch 2 adds its upgrade bonus, so a
        // bonus of 0.2 multiplies the result by 1.2.
        TaxesPerHour = Storage.Instance.GetTotalIncome() * coof;


        GeneralScienceBranch branch = BalanceController.Instance.GetGeneralBranch(2);
        if (branch.Progress > 0)
        {
            GeneralUpgrade upgrade = branch.GetUpgradeByIndex(branch.Progress - 1);
            float bonus = upgrade.RewardValue;
            TaxesPerHour *= (1 + bonus);
        }

        // All elapsed hours are charged at the current band's rate, and the result is truncated to
        // a whole number.
        CurrentTaxesAmount = (int)(hours * TaxesPerHour);

        if (pastTime > nextPeriodSeconds)
        {
            pastTime = nextPeriodSeconds;
        }

        // Progress is the time spent in the band divided by the band's end time. Example: 18000 s
        // in the band starting at hour 4 gives 3600 / 28800 = 0.125.
        float periodTime = pastTime - pastPeriods * 3600;   
        if (periodTime < 0)
        {
            periodTime = 0;
        }     

        TaxesProgress = periodTime / nextPeriodSeconds;
        // Progress is shown as 0 until at least 1 unit of tax has accrued.
        if (CurrentTaxesAmount < 1)
        {
            TaxesProgress = 0;
        }

        // Called for its side effects: updating CanCollectTaxes and refreshing the map.
        IsCanCollect();

        // No change event is raised during a battle.
        if (OnTaxesChanged != null && !InBattle)
        {
            OnTaxesChanged.Invoke();
        }        
    }

    public void ResetTaxes()
    {
        TaxesProgress = 0;
        CurrentTaxesAmount = 0;
        if (OnTaxesChanged != null && !InBattle)
        {
            OnTaxesChanged.Invoke();
        }
    }

    void Update()
    {
    }


    public void ToBattleScene()
    {        
        Interface.Instance.CloseAllWindows();
        SoundController.Instance.PauseMusic(0f);
        StartCoroutine("LoadBattleScene");
    }

    /// <summary>
    /// Waits for the end of the frame, then loads "battle" additively so the main scene stays
    /// loaded underneath.
    /// </summary>
    public IEnumerator LoadBattleScene()
    {
        yield return new WaitForEndOfFrame();

        ServerController.Instance.SendLog(2, "Battle Scene Loading Start");

        SceneManager.LoadScene("battle", LoadSceneMode.Additive);

    }

    public void UpdateLoading()
    {
    }

    public void StartHire(int location_id)
    {
        Interface.Instance.SetHireState(1);
        ServerController.Instance.HireStart(location_id);
    }

    /// <summary>
    /// Raycasts the UI at the mouse position and returns true if any hit object's name matches any
    /// name in NameList; an empty list always gives false.
    /// </summary>
    public bool isObjectSelected(string[] NameList)
    {        
        //use this to handle ui events
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = Input.mousePosition;
        
        List<RaycastResult> hits = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointer, hits);
        foreach (RaycastResult hit in hits)
        {
            foreach (string name in NameList)
            {
                if (hit.gameObject.name == name)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first hit whose name matches exactly, or sets result to null and returns false.
    /// </summary>
    public bool IsObjectSelected(string need_name,out GameObject result)
    {
        //use this to handle ui events
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = Input.mousePosition;

        List<RaycastResult> hits = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointer, hits);
        foreach (RaycastResult hit in hits)
        {
            if (hit.gameObject.name == need_name)
            {
                result = hit.gameObject;
                return true;
            }
        }

        result = null;
        return false;
    }

    /// <summary>
    /// Returns the ListMember of the first raycast hit that has one, or null.
    /// </summary>
    public ListMember GetSelectedMember()
    {
        //use this to handle ui events
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = Input.mousePosition;

        List<RaycastResult> hits = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointer, hits);
        foreach (RaycastResult hit in hits)
        {
            if (hit.gameObject.GetComponent<ListMember>() != null)
            {
                return hit.gameObject.GetComponent<ListMember>();
            }
        }

        return null;
    }
}
