/*
 * Keeps the main status bar in step with the player and league state: gold, crystals, level,
 * league text and timer, a green or orange league button, and three feature indicators.
 * UpdatePanel runs on a language change, on enable once static data is loaded, and from
 * FixedUpdate at most once per real second while outside battle in interface mode 1.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class StatusPanel : MonoBehaviour {

	public static StatusPanel Instance;

	public Text GoldLabel;
	public Text CrystalLabel;
	public Text GloryLabel;

	public Text TimerLabel;
	public Text LeagueLabel;

	public GameObject IndicatorQuest;
	public GameObject IndicatorClan;
	public GameObject IndicatorClanWar;


	public GameObject GreenButton;
	public GameObject OrangeButton;

	/// <summary>
	/// Only the first instance subscribes, so one panel answers language changes.
	/// </summary>
	void Awake() {
		if (Instance == null) {
			Instance = this;
			ServerController.OnLanguageChange += UpdatePanel;
		}
	}

	// Use this for initialization
	void Start () {
		this.UpdateIndicators();
	}

	void OnEnable() {
		if (ServerController.StaticLoaded) {
			this.UpdatePanel();		
		}
	}

	private float LastUpdate = 0.0f;

	private Vector3 LabelPos1 = new Vector3(0.0f, 1.0f, 0.0f);
	private Vector3 LabelPos2 = new Vector3(0.0f, 7.0f, 0.0f);

	public void FixedUpdate() {
		if (!MainController.InBattle && ServerController.StaticLoaded) {
			// realtimeSinceStartup ignores time scale; after a refresh at 1.02 the next comes once
			// it reaches 2.02.
			if (Interface.InterfaceMode == 1 && Time.realtimeSinceStartup - LastUpdate >= 1) {
				LastUpdate = Time.realtimeSinceStartup;
				UpdatePanel ();
			}
		} 
	}

	public void UpdateIndicators() {
		this.IndicatorQuest.SetActive(MainController.QuestAvaliable);
		this.IndicatorClan.SetActive(MainController.ClanAvaliable);
        this.IndicatorClanWar.SetActive(MainController.ClanWarAvaliable);
	}

	public void UpdatePanel() {

		// With no player the labels keep their old text, but the indicators still refresh below.
		if (Player.Instance != null) {

			this.GoldLabel.text = Player.Instance.Gold.ToString();
			this.CrystalLabel.text = Player.Instance.Crystals.ToString();
			this.GloryLabel.text = Player.Instance.Level.ToString();

			string league = LeagueController.Instance.GetLeagueText();
			league = league.Replace("<n>", " ");
			this.LeagueLabel.text = league;

			// Tournament states 1 and 2 show the orange button and all others the green; while
			// state 2 has battles left, the timer shows that count instead of a time.
			if (LeagueController.Instance.isJoined()) {				
				if (LeagueController.TournamentState == 1 || LeagueController.TournamentState == 2) {
					this.GreenButton.SetActive(false);
					this.OrangeButton.SetActive(true);
				}
				else {
					this.GreenButton.SetActive(true);
					this.OrangeButton.SetActive(false);
				}
				if (LeagueController.TournamentState == 2 && LeagueController.BattlesLeft > 0) {					
					this.TimerLabel.text = "" + LeagueController.BattlesLeft;							
					this.TimerLabel.gameObject.SetActive(true);
				}
				else {
					int timer = LeagueController.Instance.GetLeagueTimer();
					TimeSpan span = Interface.GetTimeSpan(timer);
					// Duration makes the span non-negative, so it prints as [d.]hh:mm:ss.
					this.TimerLabel.text = span.Duration().ToString();
					this.TimerLabel.gameObject.SetActive(true);
				}	
				this.LeagueLabel.transform.localPosition = this.LabelPos2;
			}
			else {
				this.TimerLabel.gameObject.SetActive(false);
				this.LeagueLabel.transform.localPosition = this.LabelPos1;
			}
		}
		this.UpdateIndicators();
	}
}
