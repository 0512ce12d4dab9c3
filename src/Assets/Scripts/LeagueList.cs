/*
 * Controls the league standings window: a scrolling list with one card per league member, the
 * league title and a find-battle button. The first instance registers as the static Instance and
 * subscribes to LeagueController.OnLeagueUpdate, rebuilding list and header whenever that fires
 * while the window is visible. While the window is active, FixedUpdate asks the server for a
 * tournament refresh every 20 real seconds. Opening the window rebuilds it, scrolls back to the
 * top and restarts that timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeagueList : MemberList {
	public static LeagueList Instance;
	public Text LeagueTitle;
	int CurrentLeague=0;
	public GameObject FindButton;

	float LastUpdateTime = 0;

	Vector3 Top = new Vector3 (0, 83, 0);
	Vector3 ListTop = new Vector3 (0, 50.1f, 0);
	float CardOffset = 44;
	int VisibleMembers=7;
	
	float UpdateTimer = 20.0f;
	
	void Awake () {
		// Only the first instance claims Instance; later ones are not registered.
		if (Instance == null){
			Instance = this;
		}
	}
	
	// Use this for initialization
	void Start () {
		SetParametersVertical(Top, CardOffset, VisibleMembers);
		UpdateList ();
		UpdateWindow();

		LeagueController.OnLeagueUpdate += new System.Action(OnServerUpdate);
	}

	void OnDestroy(){
		// Unsubscribing here stops the static event from calling into a destroyed window.
		LeagueController.OnLeagueUpdate -= OnServerUpdate;
	}
	
	void OnServerUpdate(){
		// Updates are skipped while the window is hidden, because OnEnable rebuilds everything
		// when it reopens.
		if (this!=null && gameObject.activeInHierarchy){
			UpdateList();
			UpdateWindow();
		}
	}
	void OnEnable(){
		UpdateList();
		UpdateWindow ();
		ResetList ();

		LastUpdateTime = Time.realtimeSinceStartup;
	}

	void ResetList(){
		SlideObject.transform.localPosition = ListTop;
	}

	void UpdateList(){
		int member_count = LeagueController.Instance.GetMemberCount ();	
		Load (member_count);
	}

	void FixedUpdate(){
		if (Time.realtimeSinceStartup-LastUpdateTime>UpdateTimer){
			LastUpdateTime=Time.realtimeSinceStartup;
			ServerController.Instance.UpdateTournament();
		}
	}

	public void UpdateWindow(){
		if (LeagueController.Instance.isJoined()){
			
			CurrentLeague = LeagueController.CurrentLeague;
			string league_name = TextController.Instance.getText (LeagueController.Instance.CurrentLeagueInfo.Description);
			LeagueTitle.text = league_name.ToUpper ();
			
			// The find button shows only in tournament state 2 with battles left. For example,
			// state 2 with BattlesLeft 0 hides it, and any other state hides it too.
			if (LeagueController.TournamentState==2){
				if (LeagueController.BattlesLeft>0){
					FindButton.SetActive(true);
				}
				else {
					FindButton.SetActive(false);
				}
			}
			else {
				FindButton.SetActive(false);
			}
		}
		else {
			// A player who has not joined a league gets the window closed instead of filled.
			Close ();
		}
	}

	public void OnScroll(Vector2 dir) {
		OnScroll (dir, LeagueController.Instance.GetMemberCount ());
	}
	
	public void Close(){
		Interface.Instance.CloseLeagueList ();
	}
	
	public void ShowInfo(){
		Interface.Instance.CloseLeagueList ();
		Interface.Instance.ShowLeagueInfo ();

		if (TutorialController.InProgress && TutorialController.Step==21){
			TutorialController.Instance.FinishStep (21);
		}
	}

	public void ShowAll(){
		Interface.Instance.CloseLeagueList ();
		Interface.Instance.OpenLeagueAll ();
	}
	
	public void Find(){
		
		// Searching requires at least one team. The tournament state only changes the log message,
		// because both branches start the same search.
		if (Player.Instance.getTeamCount()>0){
			if (LeagueController.TournamentState==2){
				Debug.Log ("Find");
				ServerController.Instance.SearchLeagueFight();
			}
			else {
				Debug.Log ("League waiting for other players");
				ServerController.Instance.SearchLeagueFight();
			}
		}
		else {
			Debug.Log ("You need team to start battle");
		}
	}
}
