/*
 * One standings row, filled from the league member at this card's Index. It shows the position,
 * name, wins, losses, rating, a fight marker, and a medal icon for the top three.
 */
using UnityEngine;
using UnityEngine.UI;

public class MemberCard : ListMember {
	public Text RankLabel;
	public Text NameLabel;
	public Text WinLabel;
	public Text LooseLabel;
	public Text RatingLabel;
	public Image RankIcon;
    public GameObject FightStatus;
	Member CurrentMember;
	
	public override void UpdateInfo(){
	
		int member_count = LeagueController.Instance.GetMemberCount ();
		
		CurrentMember = LeagueController.Instance.getMember (Index);
		
		if (CurrentMember != null) {
			// The player's own row is switched to card type 2.
			if (CurrentMember.PlayerID == Player.Instance.PlayerID) {
				SetType (2);
			} 

			RankLabel.text = (Index + 1).ToString ();
			
            // An empty name leaves the label's previous text in place.
            if (CurrentMember.Name.Length > 0) {
				NameLabel.text = CurrentMember.Name.ToString().ToUpper();
			}
						
			WinLabel.text = CurrentMember.Wins.ToString ();
			LooseLabel.text = CurrentMember.Losses.ToString ();		
			RatingLabel.text = CurrentMember.Rating.ToString ();
            // The marker shows only when the member has performed at least one fight.
            if(CurrentMember.FightPerformed>0){
                FightStatus.SetActive(true);
            }
            else {
                 FightStatus.SetActive(false);
            }
			int rank = Index+1;
			// Index 0–2 maps to ranks 1–3, which get medal icons. If no icon is found, the icon
			// object keeps its previous state.
			if (rank>=1 && rank<=3){
				Sprite rank_icon = LeagueController.Instance.getRankIcon(rank);
				if (rank_icon!=null){
					RankIcon.sprite = rank_icon;
					RankIcon.gameObject.SetActive(true);
					RankIcon.SetNativeSize();
				}
				
			}
			else {
				RankIcon.gameObject.SetActive(false);
			}
			

		}
	}
}
