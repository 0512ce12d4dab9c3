/*
 * Chooses which clan action button to show from the selected clan's join type. It shows exactly
 * one of join, request or closed for Open, Invitations or Closed clans, and none when no clan is
 * selected.
 */
using UnityEngine;
using static Enums;

public class ClanManageButtons : MonoBehaviour {

    public GameObject JoinButton;
    public GameObject RequestButton;
    public GameObject ClosedButton;

	void Start () 
    {

	}
	
	void Update () 
    {
	
	}

    public void SetState(ClanInfo SelectedClan)
    {
        if (SelectedClan != null)
        {

            // A join type outside these three values leaves the buttons as they were; GetJoinType
            // may be called up to three times per update.
            if (SelectedClan.GetJoinType() == JoinType.Open)
            {
                JoinButton.SetActive(true);
                RequestButton.SetActive(false);
                ClosedButton.SetActive(false);
            }
            else if (SelectedClan.GetJoinType() == JoinType.Invitations)
            {
                RequestButton.SetActive(true);
                JoinButton.SetActive(false);
                ClosedButton.SetActive(false);
            }
            else if (SelectedClan.GetJoinType() == JoinType.Closed)
            {
                RequestButton.SetActive(false);
                JoinButton.SetActive(false);
                ClosedButton.SetActive(true);
            }
        }
        else
        {
            RequestButton.SetActive(false);
            JoinButton.SetActive(false);
            ClosedButton.SetActive(false);
        }
    }
}
