using UnityEngine;
using UnityEngine.UI;
using System.Timers;
using System;

/// <summary>
/// Главная панель статуса. Отображает все ресурсы, текущую лигу и кнопки основных окон
/// </summary>
public class MainStatusPanel : MonoBehaviour
{
    public static MainStatusPanel Instance;                     // Экземпляр компонента главной панели

    public Text GoldLabel;                                      // Метка золота для отображения
    public Text GloryLabel;                                     // Метка славы
    public Text CrystalLabel;                                   // Метка кристаллов
    public Text LeagueLabel;                                    // Метка текущей лиги

    public Text TimerLabel;                                     // Метка таймера до начала лиги
    private bool battle_ready;                                  // Можно ли бой?

    public GameObject IndicatorQuest;                           // Индикация доступности квеста
    public GameObject IndicatorClan;                            // Индикация полученного приглашения в клан
    public GameObject IndicatorClanWar;                         // Индикация состояния клановой войны

    /// <summary>
    /// Кнопки, созданы для визуализации состояния активной лиги
    /// </summary>
    public GameObject GreenButton;
    public GameObject OrangeButton;

    public Image TaskIcon;                                      // Иконка смены статуса
    public Image TaskIconFront;

    public Sprite BlueSprite;                                   // Спрайты смены статуса
    public Sprite GreenSprite;

    public Text WarLabel;
    public Text ClanLabel;
    public Text QuestLabel;
    public Text SearchLabel;
    public Text TeamLabel;
    public Text ScienceLabel;
    public Text ProfileLabel;
    public Text ShopLabel;

    public ColorBar ExpBar;                                     // Интерактивная полоска опыта для отображения сколько опыта до следующего уровня
    public GameObject LightGlow;
    public GameObject RewardText;

    // Используется для обновления главной панели
    private float LastUpdate;
    private Vector3 LabelPos1 = new Vector3(0.0f, 16.34f, 0.0f);
    private Vector3 LabelPos2 = new Vector3(0.0f, 10.75f, 0.0f);


    private void Awake()
    {
        // Only the first instance becomes Instance and subscribes to language changes.
        if (Instance == null)
        {
            Instance = this;

            // Назначаем метод обновления панели на событие смены языка
            ServerController.OnLanguageChange += UpdatePanel;
        }
    }

    private void Start()
    {
        UpdateIndicators();

        ServerController.OnTaskUpdate += UpdateTaskPanel;

        // Проверить нет ли выполненных заданий после увеличения уровня
        MainController.OnLevelUP += CheckTaskButton;
        Interface.OnMainStateOpen += ShowTaskAnimation;

        // The glow starts hidden and turns on only when a level-up check finds a completed task.
        ShowTaskGlow(false);
    }

    /// <summary>
    /// Removes every handler added in Awake and Start, so events do not reach a destroyed panel.
    /// </summary>
    private void OnDestroy()
    {
        ServerController.OnLanguageChange -= UpdatePanel;
        ServerController.OnTaskUpdate -= UpdateTaskPanel;
        MainController.OnLevelUP -= CheckTaskButton;
        Interface.OnMainStateOpen -= ShowTaskAnimation;
    }

    public void ShowTaskAnimation()
    {
        // The reward text only animates while the glow is on.
        if (LightGlow.activeSelf)
        {
            GoTweenConfig scaleConfig = new GoTweenConfig()
                    .scale(new Vector3(0.1f, 0.1f, 1f), false)
                    .setEaseType(GoEaseType.BackOut);

            // Scales from 0.1 back to the current scale over one second, with a BackOut overshoot.
            Go.from(RewardText.transform, 1f, scaleConfig);
        }
    }

    public void CheckTaskButton()
    {
        Debug.Log("Level up");
        TaskInfo task = BalanceController.Instance.IsHaveCompleteTask();
        if (task != null)
        {
            ShowTaskGlow(true);
        }
        else
        {
            ShowTaskGlow(false);
        }
    }

    public void ShowTaskGlow(bool value)
    {
        LightGlow.SetActive(value);
    }

    private void UpdateTaskPanel()
    {
        if (TaskIcon != null)
        {
            // Any exception here is logged and swallowed, so the icons may keep their old sprites.
            try
            {
                TaskInfo task = BalanceController.Instance.IsHaveCompleteTask();
                if (task != null)
                {
                    TaskIcon.sprite = GreenSprite;
                    TaskIconFront.sprite = Storage.Instance.GetTaskIcon(task.TypeID);
                    TaskIconFront.SetNativeSize();
                }
                else
                {
                    // With no completed task, the front icon shows the top task. If there is none,
                    // the previous front sprite stays.
                    TaskIcon.sprite = BlueSprite;
                    TaskInfo blueTask = BalanceController.Instance.GetTopTask();
                    if (blueTask != null)
                    {
                        TaskIconFront.sprite = Storage.Instance.GetTaskIcon(blueTask.TypeID);
                        TaskIconFront.SetNativeSize();
                    }
                }
            }
            catch (Exception)
            {
                Debug.Log("Exception on task icon update");
            }
        }


    }

    /// <summary>
    ///  Обновляет индикаторы. В данный момент есть три индикатора: 
    /// Квест, Приглашение в кан, Участие в клановой войне
    /// </summary>
    public void UpdateIndicators()
    {
        IndicatorQuest.SetActive(MainController.QuestAvaliable);
        IndicatorClan.SetActive(MainController.ClanAvaliable);
        IndicatorClanWar.SetActive(MainController.ClanWarAvaliable);
    }

    public void FixedUpdate()

    {
        // Refreshing only happens outside battle, after static data has loaded and while
        // InterfaceMode is 0.
        if (MainController.InBattle == false && ServerController.StaticLoaded && Interface.InterfaceMode == 0)
        {
            // Uses real time, so Time.timeScale does not affect the rate. FixedUpdate runs many
            // times per second, but the panel refreshes at most once per second.
            if (Time.realtimeSinceStartup - LastUpdate >= 1)
            {
                LastUpdate = Time.realtimeSinceStartup;
                UpdatePanel();
            }
        }
    }

    /// <summary>
    /// Обновление главной панели. Происходит каждую секунду при открытом интерфейсе, закрытие интерфейса полностью
    /// останавливает вызов метода. Если необходимо подключить метод к событию, то рекомендуется использовать это событие если
    /// открыт интерфейс, вызов этого метода остановлен не был
    /// </summary>
    public void UpdatePanel()
    {
        GoldLabel.text = Player.Instance.Gold.ToString();

        CrystalLabel.text = Player.Instance.Crystals.ToString();

        GloryLabel.text = Player.Instance.Level.ToString();

        string league = LeagueController.Instance.GetLeagueText();
        // "<n>" in the league text becomes a space so the label stays on one line.
        league = league.Replace("<n>", " ");

        LeagueLabel.text = league;

        LevelStat info = BalanceController.Instance.GetLevelInfo(Player.Instance.Level);

        if (info != null)
        {
            float start = 0.0f;
            float split = 1.0f;

            // From level 2 on, the bar counts only the experience earned since the previous
            // level's total, not the whole total.
            if (Player.Instance.Level >= 2)
            {
                LevelStat prevInfo = BalanceController.Instance.GetLevelInfo(Player.Instance.Level - 1);
                split = info.TotalExp - prevInfo.TotalExp;
                start = prevInfo.TotalExp;
            }
            else
            {
                start = 0;
                split = info.TotalExp;
            }


            float progress = 0.0f;
            // Progress within the current level. With previous TotalExp 100, current TotalExp 250
            // and Exp 175: cur = 75, split = 150, progress = 0.5.
            float cur = Player.Instance.Exp - start;
            // Guards the division at level 1, where split equals TotalExp. If TotalExp is 0 or
            // less, progress stays 0.
            if (info.TotalExp > 0)
                progress = (cur / split);

            ExpBar.SetProgress(progress);
        }
        else
        {
            // With no level info, the bar is shown full.
            ExpBar.SetProgress(1.0f);
        }

        // Если пользователь участвует в лиге, будет показан таймер, показывающий, когда
        // начнется лига или закончится. Кнопки подсвечиваются разным цветом в зависимости от текущего состояния.
        if (LeagueController.Instance.isJoined())
        {
            // States 1 and 2 show the orange button, and every other state shows the green one.
            // Exactly one of the two is active.
            if (LeagueController.TournamentState == 1 || LeagueController.TournamentState == 2)
            {
                GreenButton.SetActive(false);
                OrangeButton.SetActive(true);
            }
            else
            {
                GreenButton.SetActive(true);
                OrangeButton.SetActive(false);
            }

            // In state 2, while battles remain, the label shows the remaining battle count instead
            // of a timer.
            if (LeagueController.TournamentState == 2 && LeagueController.BattlesLeft > 0)
            {
                TimerLabel.text = "" + LeagueController.BattlesLeft;
                TimerLabel.gameObject.SetActive(true);
            }
            else
            {
                int timeleft = LeagueController.Instance.GetLeagueTimer();
                TimeSpan remainingTime = Interface.GetTimeSpan(timeleft);
                // Duration() drops the sign, so a negative span is shown as positive.
                TimerLabel.text = remainingTime.Duration().ToString();
                TimerLabel.gameObject.SetActive(true);
            }

            // The league label sits higher while the timer is shown and lower when it is hidden.
            LeagueLabel.transform.localPosition = LabelPos1;
        }
        // Если нигде не участвует, таймер отображен не будет
        else
        {
            TimerLabel.gameObject.SetActive(false);
            LeagueLabel.transform.localPosition = LabelPos2;
        }

        // Menu texts are reloaded on every refresh, so a language change reaches the buttons too.
        UpdateMenuText();

        UpdateIndicators();
    }

    /// <summary>
    /// Обновляет тексты основных кнопок меню
    /// </summary>
    private void UpdateMenuText()
    {
        WarLabel.text = TextController.Instance.getText(Enums.Menu.Menu_Button_War.ToString());
        QuestLabel.text = TextController.Instance.getText(Enums.Menu.Menu_Button_Quest.ToString());
        ClanLabel.text = TextController.Instance.getText(Enums.Menu.Menu_Button_Clan.ToString());
        ShopLabel.text = TextController.Instance.getText(Enums.Menu.Menu_Button_Shop.ToString());
        ProfileLabel.text = TextController.Instance.getText(Enums.Menu.Menu_Button_Profile.ToString());
        TeamLabel.text = TextController.Instance.getText(Enums.Menu.Menu_Button_Team.ToString());
        SearchLabel.text = TextController.Instance.getText(Enums.Menu.Menu_Button_Search.ToString());
        ScienceLabel.text = TextController.Instance.getText(Enums.Menu.Menu_Button_Science.ToString());
    }


}
