/*
 * Builds and serves a clan war member table with fixed test settings, reached through a static
 * Instance set in Awake. Start fills ten members once and sorts them with MemberComparer; the
 * getters read that list and the fixed score pair.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClanWarController : MonoBehaviour
{
    public static ClanWarController Instance;
    public List<Member> MemberList = new List<Member>();
    private MemberComparer ComparerWar = new MemberComparer();

    //Match Settings
    public string YourClanName = "RISED MACHINES";
    public string EnemyClanName = "BLACK WOLFES";
    public int YourClanRating = 70;
    public int EnemyClanRating = 40;
    public int MaxRating = 100;
    
    //Test
    public int CurrentRank = 1;

    private int[] WarScores = new int[] { 30, 20 };


    // Use this for initialization
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    void Start()
    {
        LoadMembers();
    }
    public int[] getWarScores()
    {
        // Returns the stored array itself, so a caller's changes show up here.
        return WarScores;
    }
    public Member getMember(int index)
    {
        if (index >= 0 && index < MemberList.Count)
        {
            return MemberList[index];
        }

        return null;
    }
    public int GetMemberCount()
    {
        return MemberList.Count;
    }

    private void LoadMembers()
    {
        for (int i = 0; i < 10; i++)
        {
            Member member = new Member();
            // Only the slot matching CurrentRank, counted from 1, becomes the local player;
            // outside 1 to 10, none does.
            if (i + 1 == CurrentRank)
            {
                member.Name = "YOU";
                member.PlayerID = Player.Instance.PlayerID;
                member.Wins = 5;
                member.Losses = 0;
            }
            else
            {
                member.Name = "Player" + i;
                member.PlayerID = i;
                // Unity's integer Random.Range excludes the upper bound, so wins and losses fall
                // in 0 to 3.
                member.Wins = Random.Range(0, 4);
                member.Losses = Random.Range(0, 4);
            }

            // Example: 1 win and 3 losses gives 300 - 150 = 150; 0 wins and 2 losses gives -100,
            // clamped to 0 below. The local player gets 1500.
            member.Rating =  (member.Wins) * 300 - (member.Losses) * 50;

            if (member.Rating < 0)
                member.Rating = 0;

            MemberList.Add(member);
        }

        MemberList.Sort(ComparerWar);

    }
   
}
