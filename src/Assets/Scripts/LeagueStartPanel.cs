/*
 * Join screen for the current league, refreshed on every enable. It shows the league name and
 * icon, the player's profile icon and Glory rating, and three record slots driven by
 * LeagueController.LeagueWins. JoinLeague joins the league type captured at the last refresh and
 * then closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeagueStartPanel : MonoBehaviour {
	public Image Record1;
	public Image Record2;
	public Image Record3;

	public Image WinIcon1;
	public Image WinIcon2;
	public Image WinIcon3;

	public Image HeroIcon;
	public Image LeagueIcon;

	public Text RatingLabel;
	public Text LeagueName;
	
	public int RecordState=0;
	int LeagueType = 0;

	// Use this for initialization
	void Start () {
	
	}
	
	void OnEnable(){
		UpdateWindow();
	}
	// Update is called once per frame
	void Update () {
	
	}

	public void Close(){
		Interface.Instance.CloseLeagueJoin ();
	}

	public void UpdateWindow(){
		LeagueType = LeagueController.CurrentLeague;
		string league_name = TextController.Instance.getText (LeagueController.Instance.CurrentLeagueInfo.Description).ToUpper();
		LeagueName.text = league_name;

		Sprite hero_icon = Storage.Instance.getProfile (Player.Instance.IconID);
		if (hero_icon != null){
			HeroIcon.sprite=hero_icon;
		}
		
		LeagueStat league_stat = BalanceController.Instance.GetLeague (LeagueController.CurrentLeague);

		Sprite league_icon = Storage.Instance.GetLeagueIcon (league_stat.ID);
		if (league_icon != null){
			LeagueIcon.sprite=league_icon;
			LeagueIcon.SetNativeSize();
		}

		RatingLabel.text = Player.Instance.Glory.ToString ();
		
		SetButtons();
	}

	void SetButtons(){
		// Slot n shows its win icon once LeagueWins is at least n. For example, 2 wins shows win
		// icons in slots 1 and 2 and the empty record in slot 3; 3 or more wins fills all three
		// slots.
		RecordState = LeagueController.Instance.LeagueWins;
		if (RecordState>0){
			Record1.gameObject.SetActive (false);
			WinIcon1.gameObject.SetActive (true);
		}
		else {
			Record1.gameObject.SetActive (true);
			WinIcon1.gameObject.SetActive (false);

		}
		
		if (RecordState>1){
			Record2.gameObject.SetActive (false);
			WinIcon2.gameObject.SetActive (true);
		}
		else {
			Record2.gameObject.SetActive (true);
			WinIcon2.gameObject.SetActive (false);
		}
		
		if (RecordState>2){
			Record3.gameObject.SetActive (false);
			WinIcon3.gameObject.SetActive (true);
		}
		else {
			Record3.gameObject.SetActive (true);
			WinIcon3.gameObject.SetActive (false);
		}
	}
		
	public void JoinLeague(){
		// LeagueType was set by UpdateWindow, so this joins the league that was current when the
		// panel was last enabled.
		LeagueController.Instance.JoinLeague (LeagueType);
		Close ();
	}
}
