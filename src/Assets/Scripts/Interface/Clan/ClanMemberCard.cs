/*
 * One row of the clan member list. UpdateInfo takes the member at this row's Index from
 * ClanController, hides the row when there is none, marks the player's own row, and fills the
 * position, name, level, wins, glory, rank and league icon.
 */
using UnityEngine;
using UnityEngine.UI;
using static Enums;

public class ClanMemberCard : ListMember {

    public Text RankLabel;
    public Image LeagueIcon;
    public Text LevelLabel;
    public Text NameLabel;
    public Text LastWins;
    public Text TotalWins;
    public Text GloryLabel;
    public Text ClanRankLabel;

    public ClanMember CurrentMember;
    /// <summary>
    /// Set by UpdateInfo; GetID returns 0 before the first update.
    /// </summary>
    private int MemberID;

    public int GetID()
    {
        return MemberID;
    }

    public override void UpdateInfo()
    {
        int members_count = ClanController.Instance.GetMemberCount();

        CurrentMember = ClanController.Instance.getMember(Index);

        if(CurrentMember == null) {
            this.gameObject.SetActive(false);
            return;
        }

        MemberID = CurrentMember.PlayerID;
        if (CurrentMember != null)
        {
            if (CurrentMember.PlayerID == Player.Instance.PlayerID)
            {
                SetType((int)ListMemberType.Self);
            }

            // The position is one-based: Index 0 shows "1".
            RankLabel.text = (Index+1).ToString();
            NameLabel.text = CurrentMember.Name.ToString().ToUpper();
            LevelLabel.text = CurrentMember.PublicData.Level.ToString();

            LastWins.text = CurrentMember.LastWins.ToString();
            TotalWins.text = CurrentMember.Wins.ToString();
            GloryLabel.text = CurrentMember.PublicData.Glory.ToString();
            ClanRankLabel.text = ClanController.Instance.getClanRankName(CurrentMember.Rank).ToUpper();

            // The icon changes only when the league is found; otherwise the sprite already on the
            // row stays.
            LeagueStat stat = BalanceController.Instance.GetLeague(CurrentMember.PublicData.LeagueID);
            if (stat != null)
            {
                LeagueIcon.sprite = Storage.Instance.GetLeagueIcon(stat.ID);
                LeagueIcon.SetNativeSize();
            }
        }
    }

}
