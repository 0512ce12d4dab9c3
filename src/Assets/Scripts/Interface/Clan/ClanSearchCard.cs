/*
 * Fills one row of a clan search list from the ClanController entry at the row's Index, and keeps
 * the clan it shows in CurrentClan.
 */
using UnityEngine;
using UnityEngine.UI;
using static Enums;

public class ClanSearchCard : ListMember
{
    public Text RankLabel;
    public Image CountryIcon;
    public Text LevelLabel;
    public Text NameLabel;
    public Text StatusLabel;
    public Text MinGloryLabel;
    public Text MembersLabel;
    public Text GloryLabel;

    public ClanInfo CurrentClan;
    
    void Start()
    {

    }

    void Update()
    {

    }

    public override void UpdateInfo()
    {
        int ClanIndex = (Index);
        ClanInfo info = ClanController.Instance.getClanInfo(ClanIndex);

        // If no clan is found at this index, the labels and CurrentClan keep their previous
        // values.
        if (info != null)
        {
            CurrentClan = info;
            // The rank is one more than the list index, so the row at Index 0 reads 1.
            RankLabel.text = (ClanIndex + 1).ToString();
            LevelLabel.text = info.Level.ToString();
            NameLabel.text = info.Name.ToUpper();
            StatusLabel.text = ClanController.Instance.GetTypeText(info.GetJoinType());
            MinGloryLabel.text = info.MinGlory.ToString();
            MembersLabel.text = info.MembersCount.ToString();
            GloryLabel.text = info.Glory.ToString();
        }

    }

}
