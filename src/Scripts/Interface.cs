/*
 * Runs the game's window-based UI as a scene singleton: it activates and deactivates panel
 * GameObjects assigned in the inspector and switches the screen between a main state and a modal
 * state through SetStatusMode. Nearly every Open/Show method calls SetStatusMode(1) and then
 * EnableWindow, and the matching Close method calls SetStatusMode(0) and then DisableWindow.
 * EnableWindow plays a scale-bounce and fade-in and records the window's instance ID, so
 * CloseAllWindows can later deactivate everything opened since its last call. Several open paths
 * also complete a tutorial step when TutorialController is on the matching step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class Interface : MonoBehaviour  {



	/// <summary>
	/// Invoked at the end of every SetStatusMode(0) call, so subscribers run each time the UI
	/// returns to the main state. A null value is skipped.
	/// </summary>
	public static  Action OnMainStateOpen = null;
	/// <summary>
	/// Set by the first Awake only. A later instance leaves it pointing at the first one.
	/// </summary>
	public static Interface Instance;
    /// <summary>
    /// Only the hero's ID is stored. SelectedHero resolves it through Player each time it is read.
    /// </summary>
    public int selected_hero;
	public GameObject StartQuestWindow;
	public GameObject TrainingWindow;
	public GameObject QuestWindow;
	public GameObject HireWindow;
	public GameObject HireResultWindow;
	public GameObject ClassWindow;
	public GameObject HeroShopWindow;
	public GameObject ResultWindow;
	public GameObject FlagWindow;
	public GameObject LeagueStartWindow;
	public GameObject BattlePanel;
	public GameObject LeagueListWindow;
	public GameObject BottomPanel;
	public GameObject LeagueInfoWindow;
	public GameObject LeagueAllWindow;
	public GameObject LeagueRewardWindow;
	public GameObject ClanWarListWindow;
	public GameObject ClanWindow;
	public GameObject ScienceSkillWindow;
	public GameObject ScienceSelectWindow;
	public GameObject ScienceGeneralWindow;
	public GameObject ClanSearchWindow;
	public GameObject ClanStatsWindow;
	public GameObject TaxesWindow;
	public GameObject BuildingsWindow;
	public GameObject CityCaptureWindow;
	public GameObject StatScienceWindow;
	public GameObject SpellScienceWindow;
	public GameObject LevelUpWindow;
	public GameObject UpdateWindow;
	public GameObject RestartWindow;
	public GameObject MaintanceWindow;
	public GameObject PlayerWindow;
	public GameObject ResorceShopWindow;
	public GameObject PackageShopWindow;
	public Button HireButton;
	public GameObject StatusPanelMain;
	public GameObject StatusPanel;
	public GameObject HeroWindow;
	public GameObject TeamWindow;
	public GameObject BlackPanel;
	public GameObject OnlineLoadingScreen;
	public GameObject ClanEditWindow;
	public GameObject LoadingAnimation;
	public GameObject CityResultWindow;
	public GameObject SettingWindow;
	public GameObject ConnectionWindow;
	public GameObject SlotWindow;
	public GameObject BlackPanelFront;
	public ChatMover Chat;
	public GameObject TrainingShopWindow;
	public GameObject QuestShopWindow;
	public GameObject ReportWindow;
	public GameObject TaskWindow;
	public GameObject TradingWindow;
	/// <summary>
	/// Searched by WarningWindow.Code. ShowMessageWindow and CloseMessageWindow act on every entry
	/// with a matching code, while GetMessageWindow returns only the first.
	/// </summary>
	public List<WarningWindow> MessageWindows;
	/// <summary>
	/// ColorGrade1 to ColorGrade6 are returned by GetColor for indexes 1 to 6.
	/// </summary>
	public Color ColorGrade1;
	public Color ColorGrade2;
	public Color ColorGrade3;
	public Color ColorGrade4;
	public Color ColorGrade5;
	public Color ColorGrade6;
	public Material ActiveMaterial;
	public Material DisabledMaterial;
	public Material BlueMaterial;
	public int selectedTraining;
	/// <summary>
	/// Instance IDs of windows opened through EnableWindow, one entry per call. A window opened
	/// twice is listed twice, and DisableWindow removes only one entry.
	/// </summary>
	private List<int> WindowList = new List<int>();
	/// <summary>
	/// Maps an instance ID to its window so CloseAllWindows can reach it. Entries are added once
	/// and never removed.
	/// </summary>
	private Dictionary<int, GameObject> WindowDictionary = new Dictionary<int, GameObject>();
	/// <summary>
	/// 1 while a modal window is shown and 0 in the main state, as written by SetStatusMode. Other
	/// values never set it.
	/// </summary>
	public static int InterfaceMode;
	/// <summary>
	/// UIWidth and UIHeight are screen size in canvas units, computed once in Start. For example,
	/// 1920 px at scaleFactor 1.5 gives 1280.
	/// </summary>
	public float UIWidth;
	public float UIHeight;
	public float ScaleFactor;
	public Canvas currentCanvas;
	public static bool WaitForReload;
	/// <summary>
	/// Width divided by height, set in Awake. For example, 1920x1080 gives about 1.78.
	/// </summary>
	public static float ScreenRatio;

	private void Awake()
	{
		
		// Computed before the singleton check, so every instance updates the shared static ratio.
		ScreenRatio = (float)Screen.width / (float)Screen.height;

		if (Instance == null)
		{
			Instance = this;
			Debug.Log("Ratio:" + ScreenRatio);
			// The online loading screen is visible from startup until CloseServerLoading is
			// called.
			ShowServerLoading();
			Debug.LogWarning("Interface Awake");
		}
		
	}

	/// <summary>
	/// The getter looks the hero up by the stored ID on every read. The setter ignores null, so the
	/// previous selection stays.
	/// </summary>
	public Hero SelectedHero
	{
		get { return Player.Instance.getHero(selected_hero); }
		set {
			if (value != null)
				selected_hero = value.ID;
		}
	}

	// Use this for initialization
	void Start()
	{
		Debug.LogWarning("Interface Start");
		InitState();

		// Puts the UI into the main state, which also fires OnMainStateOpen.
		SetStatusMode(0);
		
		// Start runs after Awake, so currentCanvas must be assigned by then. Pixel sizes are
		// divided by its scale factor.
		UIWidth = Screen.width / currentCanvas.scaleFactor;
		UIHeight = Screen.height / currentCanvas.scaleFactor;
		ScaleFactor = currentCanvas.scaleFactor;

        StaticContent.Instance.ShowInterface(true);
	}

	


	private void InitState()
	{
	}

	/// <summary>
	/// Uses 1.61 as the threshold, so 16:9 (about 1.78) counts as wide but 16:10 (1.6) and 4:3
	/// (about 1.33) do not. The ratio output is set on both branches.
	/// </summary>
	public static bool IsWideScreen(out float ratio)
	{
		if (ScreenRatio> 1.61f)
		{
			ratio = ScreenRatio;
			return true;
		}
		else
		{
			ratio = ScreenRatio;
			return false;
		}
	}

	/// <summary>
	/// Forwards the request only when a ServerController instance exists, otherwise it does
	/// nothing.
	/// </summary>
	public void PressConsole()
	{
		if (ServerController.Instance != null)
			ServerController.Instance.PressConsole();
	}

	public void DebugOutToConsole(int messageType, string text)
	{
		if (ServerController.Instance != null)
			ServerController.Instance.DebugOut(messageType, text);
	}

	public void ShowNotHeroesMessage()
	{
		ShowMessageWindow(MessageType.Information, TextController.Instance.getText("msg.team.4"));
	}

	/// <summary>
	/// A null or empty message keeps the window's existing text. The warning sound plays even if no
	/// window has the code.
	/// </summary>
	public void ShowMessageWindow(int code, string message)
	{
		foreach (WarningWindow window in MessageWindows)
		{
			if (window.Code == code)
			{
				if (message != null && message.Length > 0)
				{
					window.SetText(message);
				}
				EnableWindow(window.gameObject);
			}
		}
		SoundController.Instance.PlaySound("WarningSound");
	}

	/// <summary>
	/// Returns the first window with the code, or null when none matches.
	/// </summary>
	public WarningWindow GetMessageWindow(int code)
	{
		foreach (WarningWindow window in MessageWindows)
		{
			if (window.Code == code)
			{
				return window;
			}
		}
		return null;
	}

	public void ShowMessageWindow(WarningWindow window)
	{
		EnableWindow(window.gameObject);
	}

	/// <summary>
	/// Deactivates every window with the code and drops each one from WindowList.
	/// </summary>
	public void CloseMessageWindow(int code)
	{
		foreach (WarningWindow window in MessageWindows)
		{
			if (window.Code == code)
			{
				DisableWindow(window.gameObject);
			}
		}
	}

	/// <summary>
	/// Selects the hero before switching to the modal state and showing the hero window.
	/// </summary>
	public void OpenHeroWindow(Hero h)
	{
		SetCurrentHero(h);
		SetStatusMode(1);
		EnableWindow(HeroWindow);
	}

	public void CloseHeroWindow()
	{
		SetStatusMode(0);
		DisableWindow(HeroWindow);
	}

	/// <summary>
	/// Records the training type that a later ApplyTraining call uses.
	/// </summary>
	public void TrainHero(int type_id)
	{
		selectedTraining = type_id;
		TrainingStats ts = BalanceController.Instance.GetTrainingStats(selectedTraining);

		if (ts != null)
		{
		}
		

	}




	/// <summary>
	/// Uses the hero from SelectedHero and the type from TrainHero. If no hero is selected, result
	/// stays false and msg stays "0", which falls through to the final text-lookup branch.
	/// </summary>
	public void ApplyTraining()
	{
		bool result = false;
		string msg = "0";
		if (SelectedHero != null)
		{
			Debug.Log("apply" + selectedTraining);
			// AddTraining reports failure by returning false and putting a text key into msg. The
			// branches below compare against that key.
			result = TrainingController.Instance.AddTraining(SelectedHero.ID, selectedTraining, out msg);
		}
		if (result)
		{
			Debug.Log("Training " + selectedTraining + "started");
		}
		else
		{
			Debug.Log("Can't train this");
			TrainingStats ts = BalanceController.Instance.GetTrainingStats(selectedTraining);
			if (msg == "msg.needgold")
			{
				// Shortfall is price minus holdings. For example, GoldPrice 500 with 320 gold
				// shows 180.
				int need = ts.GoldPrice - Player.Instance.Gold;
				ShowNeedResource(need, ResourceType.Gold);
			}
			else if (msg == "msg.needcrystals")
			{
				int need = ts.CrystalPrice - Player.Instance.Crystals;
				ShowNeedResource(need, ResourceType.Crystals); 
			}
			else if (msg == "msg.need_tp")
			{
				int need = ts.TrainingPoints - Player.Instance.TrainingPoints;
				ShowNeedResource(need, ResourceType.TrainingPoints);
			}
			else
			{
				// Any other key is shown as translated text in the information message window.
				string result_text = TextController.Instance.getText(msg);
				ShowMessageWindow(MessageType.Information, result_text);
			}

		}

	}

	public void showTrainingWindow(Hero selected)
	{
		SetStatusMode(1);
		SelectedHero = selected;
		EnableWindow(TrainingWindow);

	}

	public void closeTrainingWindow()
	{
		SetStatusMode(0);
		DisableWindow(TrainingWindow);
	}

	/// <summary>
	/// Closes all tracked windows first, so the quest window opens alone. Tutorial step 11
	/// completes here.
	/// </summary>
	public void openQuestWindow()
	{
		CloseAllWindows();
		SetStatusMode(1);
		EnableWindow(QuestWindow);
		if (TutorialController.InProgress  && TutorialController.Step == 11)
		{
			TutorialController.Instance.FinishStep(11);
		}
	}

	public void closeQuestWindow()
	{
		SetStatusMode(0);
		DisableWindow(QuestWindow);
	}

	public void openHireWindow()
	{
		SetStatusMode(1);
		// HireReady comes from SetHireState(1). When it is set, the result window opens instead of
		// the hire window.
		if (!MainController.Instance.HireReady)
		{
			EnableWindow(HireWindow);

		}
		else
		{
			openHireResult();
		}
		if (TutorialController.InProgress && TutorialController.Step == 8)
		{
			TutorialController.Instance.FinishStep(8);
		}
	}

	public void openHireResult()
	{
		SetStatusMode(1);
		EnableWindow(HireResultWindow);
	}

	public void closeHireResult()
	{
		SetStatusMode(0);
		DisableWindow(HireResultWindow);
	}

	public void closeHireWindow()
	{
		SetStatusMode(0);
		DisableWindow(HireWindow);
	}

	/// <summary>
	/// Mode 1 dims the background and hides the main status bar, bottom panel and chat. Mode 0
	/// reverses this, refreshes HeroPanel, also hides BlackPanelFront, and then fires
	/// OnMainStateOpen. Any other value changes nothing.
	/// </summary>
	public void SetStatusMode(int value)
	{
		if (value == 1)
		{
			InterfaceMode = 1;
			BlackPanel.SetActive( true);
            StatusPanelMain.SetActive(false);
            StatusPanel.SetActive(true);
			HeroPanel.Instance.SetActiveMode(false);
			BottomPanel.SetActive(false);
			HideChat();
		}
		else if (value == 0)
		{
			InterfaceMode = 0;
            StatusPanel.SetActive(false);
            StatusPanelMain.SetActive(true);
            HeroPanel.Instance.UpdatePanel();
            BlackPanel.SetActive(false);
			BlackPanelFront.SetActive(false);
			HeroPanel.Instance.SetActiveMode(true);
			BottomPanel.SetActive(true);
			ShowChat();
			if (OnMainStateOpen != null)
				OnMainStateOpen();
		}
	}

	/// <summary>
	/// State 0 shows the button's normal sprite and clears HireReady. State 1 sets HireReady and
	/// shows the selected sprite. Other values are ignored.
	/// </summary>
	public void SetHireState(int state)
	{
		if (state == 0 )
		{
			ButtonState button = HireButton.GetComponent<ButtonState>();
			HireButton.image.sprite = button.normalSprite;
			MainController.Instance.HireReady = false;
		}
		if (state == 1)
		{
			MainController.Instance.HireReady = true;
			ButtonState button = HireButton.GetComponent<ButtonState>();
			HireButton.image.sprite = button.selectedSprite;
		}
	}

	public void CloseTeamWindow()
	{
		SetStatusMode(0);
		DisableWindow(TeamWindow);
	}
	public void OpenTeamWindow()
	{
		SetStatusMode(1);
		EnableWindow(TeamWindow);
	}

	public void OpenClassWindow()
	{
		SetStatusMode(1);
		EnableWindow(ClassWindow);
	}
	public void CloseClassWindow()
	{
		SetStatusMode(0);
		DisableWindow(ClassWindow);
	}

	public void OpenHeroShop()
	{
		SetStatusMode(1);
		EnableWindow(HeroShopWindow);
	}
	public void CloseHeroShop()
	{
		SetStatusMode(0);
		DisableWindow(HeroShopWindow);
	}

	public void OpenStartQuest()
	{
		SetStatusMode(1);
		EnableWindow(StartQuestWindow);
		if (TutorialController.InProgress && TutorialController.Step == 12)
		{
			TutorialController.Instance.FinishStep(12);
		}
	}

	public void CloseStartQuest()
	{
		SetStatusMode(0);
		DisableWindow(StartQuestWindow);
	}

	/// <summary>
	/// After closing windows, a joined player's tournament is refreshed. The code then picks one
	/// window: the reward window when TournamentState is 3 and the reward is uncollected, the join
	/// window when not joined, or the league list when joined and not finished. If none of these
	/// applies, nothing opens.
	/// </summary>
	public void PressLeague()
	{
		if (TutorialController.InProgress && TutorialController.Step == 19)
		{
			TutorialController.Instance.FinishStep(19);
		}
		
		CloseAllWindows();

		if (LeagueController.Instance.isJoined())
		{
			ServerController.Instance.UpdateTournament();
		}

		// The reward check runs before the join check, so an uncollected reward wins even for a
		// player who is not joined.
		if (LeagueController.TournamentState == 3 && !LeagueController.RewardCollected)
		{
            ServerController.Instance.SendLog(2, "Show League Reward Collect");
			ShowLeagueReward();
		}
		else if (!LeagueController.Instance.isJoined())
		{
			OpenLeagueJoin();
		}
		else if (!LeagueController.Instance.Finished)
		{
			ShowLeagueList();
		}
		
	}
	public void OpenPVPBattleStart()
	{
		SetStatusMode(1);
		EnableWindow(BattlePanel);
	}



	public void CloseBattleStart()
	{
		SetStatusMode(0);
		DisableWindow(BattlePanel);
	}

	public void OpenLeagueJoin()
	{
		SetStatusMode(1);
		EnableWindow(LeagueStartWindow);
	}

	public void CloseLeagueJoin()
	{
		SetStatusMode(0);
		DisableWindow(LeagueStartWindow);
	}

	public void CloseFlagWindow()
	{
		SetStatusMode(0);
		DisableWindow(FlagWindow);
	}

	public void OpenFlagWindow()
	{
		SetStatusMode(1);
		EnableWindow(FlagWindow);
	}

	public void ShowLeagueInfo()
	{
		SetStatusMode(1);
		EnableWindow(LeagueInfoWindow);
	}
	public void CloseLeagueInfo()
	{
		SetStatusMode(0);
		DisableWindow(LeagueInfoWindow);
	}

	public void OpenLeagueAll()
	{
		SetStatusMode(1);
		EnableWindow(LeagueAllWindow);
	}

	public void CloseLeagueAll()
	{
		SetStatusMode(0);
		DisableWindow(LeagueAllWindow);
	}

	/// <summary>
	/// Battle and Riot results go to the city result window with result 1. Other types configure
	/// VictoryWindow with the type, a win flag and the reward.
	/// </summary>
	public void ShowWinWindow(BattleType type, Reward reward)
	{
		if (type == BattleType.Battle || type == BattleType.Riot)
		{
			OpenCityResult(WorldController.Instance.CurrentCity, 1);
		}
		else
		{

			SetStatusMode(1);
			ResultWindow.GetComponent<VictoryWindow>().SetWindowType(type, true);

			ResultWindow.GetComponent<VictoryWindow>().SetReward(reward);
			EnableWindow(ResultWindow);
		}
	}

	/// <summary>
	/// Mirrors ShowWinWindow, passing 0 for the city result and false as the win flag.
	/// </summary>
	public void ShowLooseWindow(BattleType type, Reward reward)
	{
		if (type == BattleType.Battle || type == BattleType.Riot)
		{
			OpenCityResult(WorldController.Instance.CurrentCity, 0);
		}
		else
		{
			SetStatusMode(1);
			ResultWindow.GetComponent<VictoryWindow>().SetWindowType(type, false);
			ResultWindow.GetComponent<VictoryWindow>().SetReward(reward);
			EnableWindow(ResultWindow);
		}
	}

	public void CloseResultWindow()
	{
		SetStatusMode(0);
		DisableWindow(ResultWindow);
	}

	public void ShowLeagueList()
	{
		SetStatusMode(1);
		EnableWindow(LeagueListWindow);
	}

	public void CloseLeagueList()
	{
		SetStatusMode(0);
		DisableWindow(LeagueListWindow);
	}


	/// <summary>
	/// Does nothing while the tutorial is running, so the modal state is not entered either.
	/// </summary>
	public void ShowLeagueReward()
	{
		if (TutorialController.InProgress)
			return;


		SetStatusMode(1);
		EnableWindow(LeagueRewardWindow);
	}

	public void CloseLeagueReward()
	{
		SetStatusMode(0);
		DisableWindow(LeagueRewardWindow);
	}

	public void OpenClanWarList()
	{
		CloseAllWindows();
		SetStatusMode(1);
		EnableWindow(ClanWarListWindow);
	}
	public void CloseClanWarList()
	{
		SetStatusMode(0);
		DisableWindow(ClanWarListWindow);
	}

	/// <summary>
	/// Sets the view mode and requests a clan update, then chooses the window from
	/// ClanController.Joined as it stands at this moment.
	/// </summary>
	public void OpenMyClan()
	{
		CloseAllWindows();
		ClanController.Instance.SetVievMode(ClanViewType.MyClan);
		ClanController.Instance.UpdateClan();

		if (ClanController.Joined)
			OpenClanWindow();
		else
			OpenClanSearch();
	}

	public void OpenClanWindow()
	{

		SetStatusMode(1);		
		
		EnableWindow(ClanWindow);
	}

	public void CloseClanWindow()
	{
		SetStatusMode(0);
		DisableWindow(ClanWindow);
	}

	public void OpenScienceSkills()
	{
		SetStatusMode(1);
		EnableWindow(ScienceSkillWindow);
	}

	public void CloseScienceSkills()
	{
		SetStatusMode(0);
		DisableWindow(ScienceSkillWindow);
	}

	public void OpenScienceSelect()
	{
		SetStatusMode(1);
		EnableWindow(ScienceSelectWindow);
	}

	public void CloseScienceSelect()
	{
		SetStatusMode(0);
		DisableWindow(ScienceSelectWindow);
	}

	public void OpenScienceGeneral()
	{
		SetStatusMode(1);
		EnableWindow(ScienceGeneralWindow);
	}

	public void CloseScienceGeneral()
	{
		SetStatusMode(0);
		DisableWindow(ScienceGeneralWindow);
	}

	public void OpenClanSearch()
	{
		SetStatusMode(1);
		EnableWindow(ClanSearchWindow);
	}

	public void CloseClanSearch()
	{
		SetStatusMode(0);
		DisableWindow(ClanSearchWindow);
	}

	/// <summary>
	/// Requests the clan list from the server before showing the stats window.
	/// </summary>
	public void OpenClanStats()
	{
		SetStatusMode(1);
		ServerController.Instance.ClanList();
		EnableWindow(ClanStatsWindow);
	}

	public void CloseClanStats()
	{
		SetStatusMode(0);
		DisableWindow(ClanStatsWindow);
	}

	/// <summary>
	/// Pings the server before closing the other windows and opening taxes. OpenBuildingsWindow
	/// follows the same order.
	/// </summary>
	public void OpenTaxesWindow()
	{
		ServerController.Instance.Ping();
		CloseAllWindows();
		SetStatusMode(1);
		EnableWindow(TaxesWindow);
	}

	public void OpenBuildingsWindow()
	{
		ServerController.Instance.Ping();
		CloseAllWindows();
		SetStatusMode(1);
		EnableWindow(BuildingsWindow);
	}

	/// <summary>
	/// Static entry point for code without an Interface reference. It is a no-op before any Awake
	/// has set Instance.
	/// </summary>
	public static void OnHireResult()
	{
		if (Instance != null)
			Instance.openHireResult();
	}

	public void CloseTaxesWindow()
	{
		SetStatusMode(0);
		DisableWindow(TaxesWindow);
	}

	public void CloseBuildingsWindow()
	{
		SetStatusMode(0);
		DisableWindow(BuildingsWindow);
	}

	public void ShowUpdateWindow()
	{
		SetStatusMode(1);
		EnableWindow(UpdateWindow);
	}

	public void CloseUpdateWindow()
	{
		SetStatusMode(0);
		DisableWindow(UpdateWindow);
	}

	/// <summary>
	/// Shows the loading screen, deletes every PlayerPrefs key, clears Player and then starts a
	/// fresh login, in that order.
	/// </summary>
	public void RestartGame()
	{
		ShowServerLoading();
		PlayerPrefs.DeleteAll();
		Player.Instance.CleanAll();
		ServerController.Instance.BeginLogin();
	}

	public void ShowMaintanceWindow()
	{
		SetStatusMode(1);
		EnableWindow(MaintanceWindow);
	}

	public void CloseMaintanceWindow()
	{
		SetStatusMode(0);
		DisableWindow(MaintanceWindow);
	}

	public void CloseRestartWindow()
	{
		SetStatusMode(0);
		DisableWindow(RestartWindow);
	}

	public void ShowPlayerWindow()
	{
		SetStatusMode(1);
		EnableWindow(PlayerWindow);
	}

	public void ClosePlayerWindow()
	{
		SetStatusMode(0);
		DisableWindow(PlayerWindow);
	}

	/// <summary>
	/// Sets Player.IsMyProfile to true before opening the shared player window. OpenOtherProfile
	/// sets it to false.
	/// </summary>
	public void OpenMyProfile()
	{
		CloseAllWindows();
		Player.IsMyProfile = true;
		ShowPlayerWindow();
	}

	public void OpenCityWindow()
	{
		SetStatusMode(1);
		EnableWindow(CityCaptureWindow);
		// Tutorial step 4 completes when the city window opens.
		if (TutorialController.InProgress && TutorialController.Step == 4)
		{
			TutorialController.Instance.FinishStep(4);
		}
	}

	public void CloseCityWindow()
	{
		SetStatusMode(0);
		DisableWindow(CityCaptureWindow);
	}

	public void OpenOtherProfile()
	{
		CloseAllWindows();
		Player.IsMyProfile = false;
		ShowPlayerWindow();
	}

	/// <summary>
	/// Negative input is clamped to zero and hours are not wrapped. For example, 3725 s gives
	/// total_minutes 62 and total_hours 1, so 1:02:05. 90000 s gives 25 hours.
	/// </summary>
	public static TimeSpan GetTimeSpan(int total_seconds)
	{
		if (total_seconds < 0) total_seconds = 0;
		int total_minutes = total_seconds / 60;
		int total_hours = total_minutes / 60;
		int hours = total_hours; int minutes = total_minutes - (total_hours * 60); int seconds = total_seconds - (total_minutes * 60);
		TimeSpan result = new TimeSpan(hours, minutes, seconds);
		return result;
	}

	public void OpenResourceShop()
	{
		SetStatusMode(1);
		EnableWindow(ResorceShopWindow);
	}

	public void CloseResourceShop()
	{
		SetStatusMode(0);
		DisableWindow(ResorceShopWindow);
	}

	public void OpenPackageShop()
	{
		CloseAllWindows();
		SetStatusMode(1);
		EnableWindow(PackageShopWindow);
	}

	public void ClosePackageShop()
	{
		SetStatusMode(0);
		DisableWindow(PackageShopWindow);
	}

	public void ShowClanEditor()
	{
		SetStatusMode(1);
		EnableWindow(ClanEditWindow);
	}

	public void CloseClanEditor()
	{
		SetStatusMode(0);
		DisableWindow(ClanEditWindow);
	}

	/// <summary>
	/// Bypasses SetStatusMode. It disables HeroPanel and raises the front black panel over the
	/// current state, and CloseSlotWindow undoes exactly these two changes.
	/// </summary>
	public void OpenBuySlot(int SlotSize)
	{
		Debug.Log("Open buy slot window, index: " + SlotSize);
		HeroPanel.Instance.SetActiveMode(false);
		BlackPanelFront.SetActive(true);

		SlotWindow.GetComponent<SlotWindow>().SetSlotInfo(SlotSize);
		EnableWindow(SlotWindow);
	}

	public void CloseSlotWindow()
	{
		Debug.Log("Close slot window");

		BlackPanelFront.SetActive(false);
		HeroPanel.Instance.SetActiveMode(true);
		DisableWindow(SlotWindow);
	}

	public void OpenStatScience()
	{
		SetStatusMode(1);
		EnableWindow(StatScienceWindow);
	}

	public void CloseStatSciece()
	{
		SetStatusMode(0);
		DisableWindow(StatScienceWindow);
	}

	public void OpenBattleSciece()
	{
		SetStatusMode(1);
		EnableWindow(SpellScienceWindow);
	}

	public void CloseBattleScience()
	{
		SetStatusMode(0);
		DisableWindow(SpellScienceWindow);
	}



	/// <summary>
	/// The result is 1 from ShowWinWindow and 0 from ShowLooseWindow, handed to CityResultWindow
	/// together with the city.
	/// </summary>
	public void OpenCityResult(City c, int result)
	{
		SetStatusMode(1);
		CityResultWindow  w = CityResultWindow.GetComponent<CityResultWindow>();
		w.SetBattleResult(c,result);
		EnableWindow(CityResultWindow);
	}

	public void CloseCityResult()
	{
		Debug.Log("Disable Result Window");
		SetStatusMode(0);
		DisableWindow(CityResultWindow);
	}

	public void OpenSettingWindow()
	{
		CloseAllWindows();
		SetStatusMode(1);
		EnableWindow(SettingWindow);
	}

	public void CloseSettingWindow()
	{
		SetStatusMode(0);
		DisableWindow(SettingWindow);
	}

	public void OpenConnectionWindow()
	{
		CloseAllWindows();
		SetStatusMode(1);
		EnableWindow(ConnectionWindow);
	}

	public void CloseConnectionWindow()
	{
		SetStatusMode(0);
		DisableWindow(ConnectionWindow);
	}


	

	public void ShowLoadingAnimation()
	{
		LoadingAnimation.SetActive(true);
	}

	public void ShowChat()
	{
		Chat.gameObject.SetActive(true);
	}

	public void HideChat()
	{
		Chat.gameObject.SetActive(false);
	}

	/// <summary>
	/// The training shop, quest shop and report window open without changing the status mode, so
	/// they layer over whatever state is current.
	/// </summary>
	public void OpenTrainingShop()
	{
		EnableWindow(TrainingShopWindow);
	}

	public void CloseTrainingShop()
	{
		DisableWindow(TrainingShopWindow);
	}

	public void OpenQuestShop()
	{
		EnableWindow(QuestShopWindow);
	}

	/// <summary>
	/// Maps the resource type to a text key and translates it. For example, a gold shortfall of 180
	/// shows the translated msg.needgold text with 180.
	/// </summary>
	public void ShowNeedResource(int count, ResourceType type)
	{
		string text = string.Empty;
		if (type == ResourceType.Gold)
		{
			text = "msg.needgold";
		}
		else if (type == ResourceType.Crystals)
		{
			text = "msg.needcrystals";
		}
		else if (type == ResourceType.MagicDust)
		{
			text = "msg.needdust";
		}
		else if (type == ResourceType.QuestPoints)
		{
			text = "msg.need_qp";
		}
		else if (type == ResourceType.TrainingPoints)
		{
			text = "msg.need_tp";
		}

		text = TextController.Instance.getText(text);
		// The window with code 5 must be a NeedResourceWindow. The cast throws for any other
		// WarningWindow type.
		NeedResourceWindow win = (NeedResourceWindow)GetMessageWindow(5);
		win.SetInfo(text, count, type);
		ShowMessageWindow(win);
		SoundController.Instance.PlaySound("WarningSound");
	}

	public void CloseQuestShop()
	{
		DisableWindow(QuestShopWindow);
	}

	public void HideLoadingAnimation()
	{
		LoadingAnimation.SetActive(false);
	}

	/// <summary>
	/// Tapping the background hides HeroPanel's buttons, closes all tracked windows and returns to
	/// the main state.
	/// </summary>
	public void BackgroundPress()
	{
		HeroPanel.Instance.HideButtons(true);
		CloseAllWindows();
		SetStatusMode(0);
	}

	public void ToBattle()
	{
		if (TutorialController.InProgress)
		{
		    // Step 5 and step 13 are both checked in sequence, so whichever matches is finished
		    // before the battle starts.
		    if (TutorialController.Step == 5)
		    {
		        // Tutorial battle step 1
		        TutorialController.Instance.FinishStep(5);
		    }
		    if (TutorialController.Step == 13)
			{
				// Tutorial battle step 2
				TutorialController.Instance.FinishStep(13);
			}
		}
		// Stores the current Glory in Player.BeforeBattleGlory before the scene switch.
		Player.BeforeBattleGlory = Player.Instance.Glory;
		MainController.Instance.ToBattleScene();
	}

	public void ShowReportWindow()
	{
		EnableWindow(ReportWindow);
	}

	public void CloseReportWindow()
	{
		DisableWindow(ReportWindow);
	}

	public void OpenTaskWindow()
	{
		SetStatusMode(1);
		EnableWindow(TaskWindow);
	}

	public void CloseTaskWindow()
	{
		SetStatusMode(0);
		DisableWindow(TaskWindow);
	}

	public void OpenTradeWindow()
	{
		SetStatusMode(1);
		EnableWindow(TradingWindow);
	}



	public void CloseTradeWindow()
	{
		SetStatusMode(0);
		DisableWindow(TradingWindow);
	}

	public void ShowServerLoading()
	{
		OnlineLoadingScreen.SetActive(true);
	}

	public void CloseServerLoading()
	{
		OnlineLoadingScreen.SetActive(false);
	}

	/// <summary>
	/// Deactivates only windows opened through EnableWindow since the last clear. The status mode
	/// is left unchanged, so callers set it afterwards. Tutorial step 14 completes here.
	/// </summary>
	public void CloseAllWindows()
	{
		foreach (int key in WindowList)
		{
			if (WindowDictionary.ContainsKey(key))
			{
				WindowDictionary[key].SetActive(false);
            }
		}
		WindowList.Clear();
		if (TutorialController.InProgress && TutorialController.Step == 14)
		{
			TutorialController.Instance.FinishStep(14);
		}
	}

	/// <summary>
	/// Bounces the window up to 110% and back over 0.15 s each while fading alpha in over 0.3 s.
	/// The window must have a CanvasGroup.
	/// </summary>
	public void EnableWindow(GameObject window)
	{
		const float kAnimDuration = 0.15f;


        Vector2 windowScale = window.transform.localScale;        
        float ratio = 0;
        // On wide screens the window's current scale is the target, otherwise the target is 1. For
        // example, a wide-screen scale of 0.9 peaks at 0.99 and settles at 0.9.
        if (Interface.IsWideScreen(out ratio))
        {
            windowScale = window.transform.localScale;
        }
        else
        {
            windowScale = new Vector3(1f, 1f, 1f);
        }



        // Alpha is set to 1 first, because Go.from animates from 0 back to the current value.
        window.GetComponent<CanvasGroup>().alpha = 1;
		GoTweenChain chain = new GoTweenChain();
		
		GoTweenConfig showWithDelay = new GoTweenConfig().scale(new Vector3(windowScale.x * 1.1f, windowScale.y * 1.1f, 1f), false);
		GoTweenConfig showAfterDelay = new GoTweenConfig().scale(new Vector3(windowScale.x, windowScale.y, 1f), false);
		chain.append(Go.to(window.transform, kAnimDuration, showWithDelay));
		chain.append(Go.to(window.transform, kAnimDuration, showAfterDelay));
		chain.play();

		GoTweenConfig showFade = new GoTweenConfig().floatProp("alpha", 0f, false).setEaseType(GoEaseType.Linear);
		GoTween tween = Go.from(window.GetComponent<CanvasGroup>(), 0.3f, showFade);
		
		window.SetActive(true);

		// Add window to active 
		int key = window.GetInstanceID();
		// The ID is added on every call, even if the window is already listed, while the
		// dictionary keeps one entry per window.
		WindowList.Add(key);
		if (!WindowDictionary.ContainsKey(key))
			WindowDictionary.Add(key, window);

	}

	/// <summary>
	/// Indexes outside 1 to 6 fall back to ColorGrade1.
	/// </summary>
	public Color GetColor(int index)
	{
		switch (index)
		{
			case 1:
				return ColorGrade1;

			case 2:
				return ColorGrade2;

			case 3:
				return ColorGrade3;

			case 4:
				return ColorGrade4;

			case 5:
				return ColorGrade5;

			case 6:
				return ColorGrade6;

			default:
				return ColorGrade1;
		}
	}

	delegate void FinalClose(GameObject obj);

	/// <summary>
	/// Deactivates the window immediately with no animation. List.Remove drops only the first
	/// matching ID.
	/// </summary>
	public void DisableWindow(GameObject window)
	{
		// Remove window from active by id

		int key = window.GetInstanceID();

		window.SetActive(false);

		if (WindowList.Contains(key))
			WindowList.Remove(key);
	}

	/// <summary>
	/// Starts LevelWindow's animation and then activates the window. It bypasses WindowList, so
	/// CloseAllWindows does not close it.
	/// </summary>
	public void ShowLevelWindow()
	{
		LevelUpWindow.GetComponent<LevelWindow>().StartAnimation();
		LevelUpWindow.SetActive(true);
	}

	public void CloseLevelWindow()
	{
		LevelUpWindow.SetActive(false);
	}


	public void SetCurrentHero(Hero hero)
	{
		SelectedHero = hero;
	}

	void Update()
	{
		// Pressing Escape, which Unity also reports for the Android back button, quits the
		// application.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}


}
