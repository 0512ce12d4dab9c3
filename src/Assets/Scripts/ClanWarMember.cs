/*
 * Fills one row of the clan war member list from ClanWarController, using the row's Index. The row
 * shows the member's rank, name, wins, losses and rating. The local player's row is switched to
 * type 2, and ranks one to three get a league icon sized to its sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanWarMember : ListMember
{
    public Text RankLabel;          // Clan Rank
    public Text NameLabel;
    public Text WinLabel;
    public Text LooseLabel;
    public Text RatingLabel;

    public Image RankIcon;

    private Member CurrentMember;

    public override void UpdateInfo()
    {
        int Number = Index;
        int Count = ClanWarController.Instance.GetMemberCount();

        CurrentMember = ClanWarController.Instance.getMember(Number);
        if (CurrentMember != null)
        {
            if (CurrentMember.PlayerID == Player.Instance.PlayerID)
            {
                SetType(2);
            }

            RankLabel.text = (Number + 1).ToString();
            NameLabel.text = CurrentMember.Name.ToString().ToUpper();
            WinLabel.text = CurrentMember.Wins.ToString();
            LooseLabel.text = CurrentMember.Losses.ToString();
            RatingLabel.text = CurrentMember.Rating.ToString();

            int rank = Number + 1;
            // For ranks 1 to 3, a null sprite from getRankIcon leaves the icon's active state as
            // it was. Every lower rank hides the icon.
            if (rank >= 1 && rank <= 3)
            {
                Sprite ranksprite = LeagueController.Instance.getRankIcon(rank);
                if (ranksprite != null)
                {
                    RankIcon.sprite = ranksprite;
                    RankIcon.gameObject.SetActive(true);
                    RankIcon.SetNativeSize();
                }
            }
            else
            {
                RankIcon.gameObject.SetActive(false);
            }
        }
    }
}
