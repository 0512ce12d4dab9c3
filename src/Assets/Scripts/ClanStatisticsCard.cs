/*
 * Fills one row of a clan ranking list. The row's Index selects a clan from ClanController, and
 * that clan's level, name, region count, member count and glory are written into the labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanStatisticsCard : ListMember
{
    public Text RankLabel;
    public Image CountryIcon;
    public Text LevelLabel;
    public Text NameLabel;
    public Text RegionsLabel;
    public Text MembersLabel;
    public Text GloryLabel;

    public ClanInfo CurrentClan;

    public override void UpdateInfo()
    {
        int Number = Index;
        ClanInfo clan = ClanController.Instance.getClanStatistics(Number);
        // If no clan comes back, the labels and CurrentClan keep what the row showed before.
        if (clan != null)
        {
            CurrentClan = clan;
            // Index is zero-based, so index 0 shows rank 1.
            RankLabel.text = (Number + 1).ToString();
            LevelLabel.text = clan.Level.ToString();
            NameLabel.text = clan.Name.ToUpper();
            RegionsLabel.text = clan.Regions.ToString();
            MembersLabel.text = clan.MembersCount.ToString();
            GloryLabel.text = clan.Glory.ToString();
        }
    }
}
