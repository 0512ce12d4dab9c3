/*
 * Fills a league summary window each time it is enabled, using data from LeagueController,
 * TextController, Player and Storage. It refreshes every LeagueMark, then shows the current
 * league's gold reward, its localized upper-case name, the player's Glory and the league icon.
 * SetDivisions moves DivisionPanel over the mark for the league's basic ID and passes it the
 * division number. Close and Back both close the window through Interface, and Back also reopens
 * the league list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AllLeaguesWindow : MonoBehaviour {
    public Image LeagueIcon;
    public Text LeagueName;
    public Text LeagueReward;
    public Text Rating;
    public List<LeagueMark> MarkList = new List<LeagueMark>();
    public DivisionSelect DivisionPanel;
    int CurrentLeague;

    // Use this for initialization
    void Start() {

    }

    void OnEnable() {
        CurrentLeague = LeagueController.CurrentLeague;
        foreach (LeagueMark m in MarkList) {
            m.UpdateInfo();
        }
        // The reward shown is whatever getRewardInfo returns for the current league with a second
        // argument of 1.
        LeagueReward l = LeagueController.Instance.getRewardInfo(CurrentLeague, 1);
        LeagueReward.text = l.Gold + "";
        string name = TextController.Instance.getText(LeagueController.Instance.CurrentLeagueInfo.Description);
        LeagueName.text = name.ToUpper();
        Rating.text = Player.Instance.Glory + "";

        LeagueStat stat = LeagueController.Instance.CurrentLeagueInfo ;
        SetDivisions(stat.BasicID,stat.Division);
        Sprite sprite = Storage.Instance.GetLeagueIcon(LeagueController.CurrentLeague);
        LeagueIcon.sprite = sprite;
        LeagueIcon.SetNativeSize();
    }
    /// <summary>
    /// Type is 1-based, so type 1 picks MarkList[0]; a type above MarkList.Count throws before the
    /// null check is reached. Only x is copied from the mark, so the panel keeps its own height and
    /// depth.
    /// </summary>
    public void SetDivisions(int type,int div) {
        int list_index = type - 1;
        LeagueMark m = MarkList[list_index];
        if (m != null) {
            Vector3 newPos = DivisionPanel.transform.position;
            newPos.x = m.transform.position.x;
            DivisionPanel.transform.position = newPos;
        }
        DivisionPanel.SetDivision(div);

    }
    public void Close() {
        Interface.Instance.CloseLeagueAll();
    }

    public void Back() {
        Interface.Instance.CloseLeagueAll();
        Interface.Instance.ShowLeagueList();
    }
}
