/*
 * One reward row. SetParameters stores rank, gold and crystals, and UpdateInfo then writes them to
 * the labels and picks the rank icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeagueRewardInfo : ListMember {
	public Text Reward1;
	public Text Reward2;
	public Image RankIcon;
	int Rank;
	int Gold;
	int Crystals;
	
	public Text TempRank;

	// Use this for initialization
	void Start () {
	
	}

	public void SetParameters(int rank, int gold, int crystals){
		Rank = rank;
		Gold = gold;
		Crystals = crystals;
	}
	
	public override void UpdateInfo(){
		
		Reward1.text = Gold.ToString ();
		Reward2.text = Crystals.ToString ();
		TempRank.text = Rank.ToString ();
		int icon_number = Rank;
		// Ranks above 4 share icon 4, so rank 7 shows the same icon as rank 4.
		if (icon_number>4) icon_number=4;
		Sprite rank_icon = Storage.Instance.getRankIcon (icon_number);
		if (rank_icon != null){
			RankIcon.sprite=rank_icon;
			RankIcon.SetNativeSize();
		}
	}
}
