/*
 * Builds the end-of-tournament reward screen each time it is enabled. It shows the player's place
 * in the current league, the matching rank icon and reward, the experience earned, and the league
 * the player moves to next. Ok finishes the tournament on the server unless the reward was already
 * collected, then closes the window. Both showing and collecting send a log entry.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class LeagueRewardWindow : MonoBehaviour {
	public RewardPanel Rewards;
	public Image RankIcon;
	public Image LeagueIcon;
	public Text LeagueName;
	public Text RankText;
	public Text NextLeagueLabel;
	public Text RankNumber;
	public Text ExpLabel;
	public Image NextImage;
	public Image ButtonGrade;

	public void OnEnable(){
		UpdateWindow();
	}

	private void UpdateWindow(){
		int player_id = Player.Instance.PlayerID;

		LeagueStat league_stat = BalanceController.Instance.GetLeague (LeagueController.CurrentLeague);
		string f_name = TextController.Instance.getText (LeagueController.Instance.CurrentLeagueInfo.Description);
		LeagueName.text = f_name.ToUpper ();
		// rank keeps the real place for the number and rank text. place is then capped at 4 for
		// the icon, reward and experience lookups, so place 9 uses the icon and reward of entry 4.
		int place = LeagueController.Instance.GetPlayerPlace (ServerController.UserID);
		int rank = place;
		RankNumber.text = rank.ToString ();
		if (place>4) place=4;
		Sprite rank_icon = LeagueController.Instance.getRankIconBig (place);
		if (rank_icon!=null){
			RankIcon.sprite=rank_icon;
			RankIcon.SetNativeSize();
		}

		LeagueReward reward_info = LeagueController.Instance.getRewardInfo (league_stat.ID, place);
		if (reward_info!=null){
			Rewards.SetReward(reward_info.Gold, reward_info.Crystal);
		}

		// Place 1 and places 2–3 use their own balance values. Every other place, including a
		// capped 4 and a place of 0, shows 0.
		if (place==1) {
			ExpLabel.text = BalanceController.LeagueExpPlace1.ToString ();
		}
		else if (place==2 || place==3){
			ExpLabel.text = BalanceController.LeagueExpPlace2_3.ToString ();
		}
		else {
			ExpLabel.text = "0";
		}

		int next_league = LeagueController.Instance.getNextLeague (league_stat.ID);
		LeagueStat next_league_stat = BalanceController.Instance.GetLeague (next_league);

		string league_name = TextController.Instance.getText (next_league_stat.Description);
		NextLeagueLabel.text = league_name.ToUpper ();

		// The grade button shows normalSprite when the next league ID is higher and
		// normalAlternative when it is lower. It is hidden when the player stays in the same
		// league.
		if (next_league>league_stat.ID){
			ButtonGrade.sprite=ButtonGrade.GetComponent<ButtonState>().normalSprite;
			ButtonGrade.gameObject.SetActive(true);
		}
		else if (next_league<league_stat.ID){
			ButtonGrade.sprite=ButtonGrade.GetComponent<ButtonState>().normalAlternative;
			ButtonGrade.gameObject.SetActive(true);
		}
		else {
			ButtonGrade.gameObject.SetActive(false);
		}
		
		// A place of 0 or below shows a dash instead of rank text.
		if (rank>0){
			string rank_string = TextController.Instance.getRankText(rank);
			RankText.text = rank_string.ToUpper();
		}
		else {
			RankText.text = "-";
		}



		int league_number = league_stat.ID;
		
		Sprite league_icon = Storage.Instance.GetLeagueIcon (league_stat.ID);
		if (league_icon != null){
			LeagueIcon.sprite=league_icon;
			LeagueIcon.SetNativeSize();
		}
		league_icon = Storage.Instance.GetLeagueIcon (LeagueController.Instance.getNextLeague(league_number));
		if (league_icon != null){
			NextImage.sprite=league_icon;
			NextImage.SetNativeSize();
		}

		ServerController.Instance.SendLog (2, "Show League Reward:"+rank);
	}
	
	public void Ok(){
		// Finishes the tournament only while the reward is uncollected; the window closes either
		// way.
		if (!LeagueController.RewardCollected){
			ServerController.Instance.FinishTournament();
		}
		Interface.Instance.CloseLeagueReward ();
		ServerController.Instance.SendLog (2, "League Reward Collected OK");
	}
}
