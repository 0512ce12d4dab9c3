/*
 * Runs the current league's info window: a vertically scrolling list of reward cards, one per
 * rank, plus the league name, status text, icon and a countdown. Start sets the list layout, then
 * loads the list and fills the labels. OnEnable does the same without the layout, so reopening
 * shows the league that is current then. UpdateCards overrides the list hook that fills the cards.
 * FixedUpdate keeps the countdown label ticking.
 */
using UnityEngine;
using UnityEngine.UI;
using SampleClassLibrary;
using SampleClassLibraryLeagueInfo;

public class LeagueInfoWindow : MemberList {
	public GameObject InfoPrefab;
	public Text LeagueLabel;
	public Text TimeLabel;
	public Text StatusText;
	public Image LeagueIcon;

	Vector3 Top = new Vector3 (-24, 83.11f, 0);
	float Offset = 40;
	int Visible = 8;
    
	int CurrentLeague=0;
	LeagueStat CurrentLeagueStat;
	float LastUpdateTime = 0;
	bool Loaded = false;


	int MaxCount = 0;
	
	// Use this for initialization
	void Start () {
		MaxCount = LeagueController.Instance.getRewardCount ();
		
		SetParametersVertical(Top, Offset, Visible);
		UpdateList();

		UpdateWindow ();
	}
	
	void UpdateList(){
        Load(MaxCount);
    }
	
	void OnEnable(){
		// MaxCount is read again on every enable, so the list length follows the reward count at
		// the moment the window opens.
		MaxCount = LeagueController.Instance.getRewardCount ();
		
		UpdateList();

		UpdateWindow ();
	}
	
	public void OnScroll(Vector2 dir) {
		OnScroll (dir, MaxCount);
	}

	/// <summary>
	/// Card i shows the reward for rank i+1 of the current league, so CardList[0] shows rank 1 and
	/// CardList[2] shows rank 3. A rank with no reward entry leaves its card as it was.
	/// </summary>
	public override void UpdateCards(int member_count){
		int curr_league = LeagueController.CurrentLeague;
		for (int i=0; i<CardList.Count; i++){
			LeagueReward reward = LeagueController.Instance.getRewardInfo(curr_league, i+1);
			if (reward!=null){
				LeagueRewardInfo card = (LeagueRewardInfo)CardList[i];
				card.SetParameters(i+1, reward.Gold, reward.Crystal);
				card.UpdateInfo();
			}
		}
	}

	void FixedUpdate(){
		// Uses real time, so the countdown keeps moving even when game time is scaled. The label
		// is redrawn at most once per real second rather than every physics step.
		if (Time.realtimeSinceStartup - LastUpdateTime > 1) {
			LastUpdateTime = Time.realtimeSinceStartup;
			int league_timer = LeagueController.Instance.GetLeagueTimer();
			System.TimeSpan span = Interface.GetTimeSpan(league_timer);
			// Duration() turns the span non-negative before it is formatted.
			TimeLabel.text = span.Duration().ToString();
		}
	}
	
	void UpdateWindow(){
		CurrentLeague = LeagueController.CurrentLeague;
		string league_name = TextController.Instance.getText (LeagueController.Instance.CurrentLeagueInfo.Description);

		LeagueLabel.text = league_name.ToUpper ();
		string status_text = LeagueController.Instance.GetLeagueText ();
		StatusText.text = TextController.MakeEnter (status_text);
		int league_timer = LeagueController.Instance.GetLeagueTimer();
		System.TimeSpan span = Interface.GetTimeSpan(league_timer);
		TimeLabel.text = span.Duration().ToString();

		Sprite league_icon = Storage.Instance.GetLeagueIcon (LeagueController.CurrentLeague);
		if (league_icon != null){
			LeagueIcon.sprite=league_icon;
			LeagueIcon.SetNativeSize();
		}
	}
	public void Close(){
		Interface.Instance.CloseLeagueInfo ();
	}
	
	public void Back(){
		Interface.Instance.CloseLeagueInfo ();
		Interface.Instance.ShowLeagueList();

		// Advances the tutorial only when it is in progress and waiting at step 22.
		if (TutorialController.InProgress && TutorialController.Step==22){
			TutorialController.Instance.FinishStep (22);
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

}
