/*
 * Tracks the player's league tournament on the client: membership, the member ranking, fight
 * history, rewards and the phase timer. Member data comes from OnlineBuffer when ServerController
 * raises its league update. LoadOnlineMembers then rebuilds MembersHash and the sorted MemberList,
 * copies the player's own wins and losses, recounts BattlesLeft and raises OnLeagueUpdate for
 * listeners. JoinLeague sends a join request, JoinOk applies the confirmation and FinishTournament
 * ends membership; the static flags finished, RewardCollected, TournamentState and LeagueTime are
 * shared with other classes. GetLeagueTimer counts down the running phase and, once it expires,
 * asks the server for an update at most once per TimerCheckTimeout seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LeagueController : MonoBehaviour 
{
    /// <summary>
    /// Fixed count handed out by getRewardCount.
    /// </summary>
    public const int RewardCount = 8;
    public static LeagueController Instance;

    /// <summary>
    /// GetLeagueText and GetLeagueTimer treat 1 and 2 as the two running phases and 3 as finished;
    /// any other value gives empty text and a zero timer.
    /// </summary>
    public static int TournamentState = 0;
    public static int LastLeagueID = 0;
    public static int LastLeaguePlace = 0;

    public static System.Action OnLeagueUpdate;

    public int LeagueWins
    { set { Wins = value; } get { return Wins; } }

    public LeagueStat CurrentLeagueInfo
    { get { return BalanceController.Instance.GetLeague(CurrentLeague);} }

    public int LeagueLooses
    { set { Losses = value; } get { return Losses; } }

    /// <summary>
    /// Derived from the stored results, so 3 wins and 2 losses give 5.
    /// </summary>
    public int MatchNumber
    {get { return Wins + Losses; } }

	private int Wins, Losses;
    /// <summary>
    /// Starts at 1 and is overwritten by JoinLeague before the server request is sent.
    /// </summary>
    public static int CurrentLeague = 1;//current league
    /// <summary>
    /// Added to the phase cooldown and compared against OnlineBuffer.ServerTime in GetLeagueTimer,
    /// so it shares ServerTime's units.
    /// </summary>
    public static int LeagueTime = 0;//joint time

    /// <summary>
    /// Starts true, so LoadOnlineMembers leaves the member lists empty until JoinOk clears it.
    /// </summary>
    public static bool finished = true;
    public static bool RewardCollected = false;
    /// <summary>
    /// Only JoinOk sets this and only FinishTournament clears it; it selects the text in
    /// GetLeagueText and gates the server re-check in GetLeagueTimer.
    /// </summary>
    private bool joined = false;

    /// <summary>
    /// Zero means no re-check has run yet, which lets the first expired-timer call reach the server
    /// at once.
    /// </summary>
    private float lastCheckTime = 0;
    private int TimerCheckTimeout = 60;

	public List<Member> MemberList = new List<Member>();
    /// <summary>
    /// Holds the same Member objects as MemberList, keyed by player ID for lookups, while
    /// MemberList keeps the ranked order.
    /// </summary>
    public Dictionary<int, Member> MembersHash = new Dictionary<int, Member>();
    private MemberComparer Comparer = new MemberComparer();
    private FightComparer ComparerFights = new FightComparer();

    //league rewards
    private Dictionary<int, RewardInfo> RewardsList = new Dictionary<int, RewardInfo>();

    //rank icons
    public List<Sprite> RankIcons = new List<Sprite>();
    public List<Sprite> RankIconsBig = new List<Sprite>();

    //fight history
    public List<FightInfo> FightHistory = new List<FightInfo>();

    public static int BattlesLeft = 0;

    /// <summary>
    /// Only the first instance becomes Instance and subscribes Load; any later instance does
    /// neither.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            ServerController.OnStaticLoaded += this.Load;
        }
    }

    void Start()
    {
        ServerController.OnLeagueUpdate += LoadOnlineMembers;
    }

    void Load()
    {
    }

    public bool Finished
    { get { return finished; } }

	public bool isJoined()
	{
		return joined;
	}

    /// <summary>
    /// Ranks 1 to 3 get their own rewards; any other rank, including 0 or a negative value, gets
    /// RewardOther. Returns null when no league stat is found for league_id.
    /// </summary>
    public LeagueReward getRewardInfo(int league_id, int rank)
    {
        LeagueStat stat = BalanceController.Instance.GetLeague(league_id);
        if (stat != null)
        {
            if (rank == 1)
            {
                return stat.Reward1;
            }
            else if (rank == 2)
            {
                return stat.Reward2;
            }
            else if (rank == 3)
            {
                return stat.Reward3;
            }
            else
            {
                return stat.RewardOther;
            }        
        }

        return null;
    }

    public int getRewardCount()
    {
        return RewardCount;
    }    

    public class RewardInfo
    {
        public int gold;
        public int crystals;
 
        public int upRanking;

        public RewardInfo(int g,int c,int upRank)
        {
            gold = g; crystals = c; upRanking = upRank;
        }
    }

    /// <summary>
    /// Moves at most one league based on Glory. Example: league 2 with max_rating 1000 and Glory
    /// 1200 gives 3, unless 3 exceeds GetLeaguesCount, in which case 2 is returned. Glory inside
    /// the range returns ID unchanged.
    /// </summary>
    public int getNextLeague(int ID)
    {     
        LeagueStat stat = BalanceController.Instance.GetLeague(ID);
        int move = 0;
        if (Player.Instance.Glory > stat.max_rating)
        {
            move = 1;
        }
        else if (Player.Instance.Glory < stat.min_rating)
        {
            move = -1;
        }

        int currentID = ID;
        ID += move;

        // Keeps the result within 1 and the league count by staying in the current league instead
        // of stepping out of range.
        if (ID > BalanceController.Instance.GetLeaguesCount())
            return currentID;
        if (ID < 1)
            return currentID;

        return ID;
    }

    //add new fight into story
    public void AddFightInfo(FightInfo info)
    {
        FightHistory.Add(info);
        Debug.Log("Story added:"+info.ID);
    }

    //clean all results
    public void CleanFightStory()
    {
        FightHistory.Clear();
    }

    //sort all fights by id if needed
    public void SortFights()
    {
        // FightComparer puts the highest ID first.
        FightHistory.Sort(ComparerFights);    

        for (int i = 0; i < FightHistory.Count; i++)
            Debug.Log("Fight Story:" + FightHistory[i].ID);
    }
    //load all online members
	public void LoadOnlineMembers()
	{
        // Read before the reset below so the source dictionary is not affected by it.
        Dictionary<int, Member> members = OnlineBuffer.Instance.LeagueMembers;

        // New collections replace the old ones, so any list reference taken earlier keeps its old
        // contents.
        MembersHash = new Dictionary<int, Member>();
        MemberList = new List<Member>();
        // While finished, both collections stay empty, so GetMemberCount returns 0 and BattlesLeft
        // becomes 0.
        if (!finished)
        {
            foreach (KeyValuePair<int, Member> pair in members)
            {
                // Keys come from a dictionary, so Add never meets a duplicate here.
                MembersHash.Add(pair.Key, pair.Value);    
                this.MemberList.Add(pair.Value);

                // Only the player's own entry updates wins and losses; if it is absent, the
                // previous values remain.
                if (pair.Key == Player.Instance.PlayerID)
                {
                    Member info = pair.Value;
                    LeagueWins = info.Wins;
                    LeagueLooses = info.Losses;
                }
            }
        }
        if (this.MemberList.Count > 0)
        {
            // GetPlayerPlace and getMember rely on this MemberComparer order.
            this.MemberList.Sort(this.Comparer); //sorting   
        }		

        // Computed after the rebuild because GetBattlesLeft scans the new MemberList; listeners
        // are notified last so they see the final state.
        BattlesLeft = GetBattlesLeft();
        if (OnLeagueUpdate != null)
        {
            OnLeagueUpdate.Invoke();
        }
	}

    /// <summary>
    /// Returns a 1-based place, so a member at index 2 is third. An unknown ID gets
    /// MemberList.Count, which is last place, or 0 when the list is empty.
    /// </summary>
    public int GetPlayerPlace(int ID)
    {
        if (MembersHash.ContainsKey(ID))
        {
            Member member = MembersHash[ID];  
            int place = MemberList.IndexOf(member);
            return place + 1;
        }
        else
        {
            return MemberList.Count;
        }            
    }
    //load test members if needed
	private void LoadTestMembers()
	{
		for (int i = 0; i < 10; i++) 
		{
			Member member = new Member();

			if (i + 1 == 1) 
			{
				member.Name = "YOU";
                member.PlayerID = Player.Instance.PlayerID;
			}
			else
			{
				member.Name = "Player" + i;
                member.PlayerID = i;
			}
			member.Rating = i*100;
			
			if (member.Rating < 0)
				member.Rating = 0;

			this.MemberList.Add(member);
		}
		
		this.MemberList.Sort(this.Comparer);
	}

    public int GetMemberCount()
    {
        return MemberList.Count;
    }

    /// <summary>
    /// Returns null instead of throwing for any index outside the list.
    /// </summary>
    public Member getMember(int index)
    {
        if (index >= 0 && index < this.MemberList.Count)
            return this.MemberList[index];
        return null;
    }

    public Member GetMemberByID(int id)
    {
        if (MembersHash.ContainsKey(id))
        {
            return MembersHash[id];
        }
        else return null;
    }

    /// <summary>
    /// Only requests the join; joined stays false until JoinOk runs.
    /// </summary>
    public void JoinLeague(int ID)
    {
        Debug.Log("Joined in league:"+ ID);
        CurrentLeague = ID;
        ServerController.Instance.JoinTournament();
    }

    /// <summary>
    /// Ends membership and marks the reward as collected in one step.
    /// </summary>
    public void FinishTournament()
    {
        joined = false;
        finished = true;
        RewardCollected = true;
    }

    /// <summary>
    /// Applies the server's join confirmation, reopening the tournament for LoadOnlineMembers and
    /// clearing RewardCollected; it also completes tutorial step 20 if that step is active.
    /// </summary>
    public void JoinOk()
    {        
        joined = true;
        LeagueController.finished = false;
        LeagueController.RewardCollected = false;
        if (TutorialController.InProgress)
        {
            if (TutorialController.Step == 20)
            {
                TutorialController.Instance.FinishStep(20);
            }
        }
    }

    /// <summary>
    /// Counts members other than the player whose FightPerformed is 0. Example: ten members, with
    /// the player and four others already fought, gives 5.
    /// </summary>
    public int GetBattlesLeft()
    {
        int count = 0;
		int ID = Player.Instance.PlayerID;
        foreach (Member member in MemberList)
        {
            if (member.FightPerformed == 0 && member.PlayerID != ID)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Ranks 1 to 3 map to RankIcons[0] to [2]; any other rank gives null.
    /// </summary>
    public Sprite getRankIcon(int rank)
    {
        Sprite icon=null;
        if (rank >= 1 && rank <= 3)
        {
            icon=RankIcons[rank-1];
        }

        return icon;
    }

    /// <summary>
    /// Same as getRankIcon but covers ranks 1 to 4 from RankIconsBig.
    /// </summary>
    public Sprite getRankIconBig(int rank)
    {
        Sprite icon = null;
        if (rank >= 1 && rank <= 4)
        {
            icon = RankIconsBig[rank - 1];
        }

        return icon;
    }

    /// <summary>
    /// Scales with the enum's numeric value, so a value of 2 gives 3000.
    /// </summary>
    public int getMaxReward(Enums.LeagueType type)
    {
        return (((int)type)+1) * 1000;
    }

    public string GetLeagueText()
    {
        string result = string.Empty;
        if (isJoined())
        {
            if (TournamentState == 1)
            {
                result = TextController.Instance.getText(Enums.LabelType.Label_TournamentStart.ToString());
            }
            else if (TournamentState == 2)
            {
                // In phase 2, BattlesLeft of 0 switches to the end label.
                if (BattlesLeft == 0)
                {
                    result = TextController.Instance.getText(Enums.LabelType.Label_TournamentEnd.ToString());
                }
                else
                {
                    result = TextController.Instance.getText(Enums.LabelType.Label_BattlesLeft.ToString());
                }                    
            }
            else if (TournamentState == 3)
            {
                result = TextController.Instance.getText(Enums.LabelType.Label_TournamentFinished.ToString());
            }
        }
        else
        {
            result = TextController.Instance.getText(Enums.LabelType.Label_JoinTournament.ToString());
        }

        return result;
    }

    /// <summary>
    /// Returns the seconds left in phase 1 or 2. Example: LeagueTime 1000, cooldown 3600 and
    /// ServerTime 4000 give 600.
    /// </summary>
    public int GetLeagueTimer()
    {
        int timer = 0;
        int phaseTime = 0;

        if (TournamentState == 1)
        {
            timer = LeagueTime + BalanceController.TournamentPhase1Cooldown - OnlineBuffer.ServerTime;
            phaseTime = BalanceController.TournamentPhase1Cooldown;
        }
        else if (TournamentState == 2)
        {
            timer = LeagueTime + BalanceController.TournamentPhase2Cooldown - OnlineBuffer.ServerTime;
            phaseTime = BalanceController.TournamentPhase2Cooldown;
        }

        // An expired phase reports 0; while joined, it also triggers a throttled UpdateTournament
        // request so the server can move the state on.
        if (timer < 0)
        {
            if (isJoined())
            {
                if (TournamentState == 1 || TournamentState == 2)
                {
                    // Example: a check at 100 s blocks further requests until realtimeSinceStartup
                    // reaches 160 s.
                    if ((Time.realtimeSinceStartup - lastCheckTime) >= TimerCheckTimeout || lastCheckTime == 0)
                    {
                        lastCheckTime = Time.realtimeSinceStartup;
                        Debug.Log("Try Update Tournament");
                        ServerController.Instance.UpdateTournament();
                    }
                }
            }
            
            timer = 0;
        }

        return timer;
    }
}
/// <summary>
/// One fight record in FightHistory; the result is stored as the int isWin.
/// </summary>
public class FightInfo
{
    public int ID;
    public int attacker_id;
    public int defender_id;
    public int timestamp;
    public int isWin;

}

/// <summary>
/// Orders by descending ID, so 7 sorts before 5 and equal IDs compare as 0.
/// </summary>
public class FightComparer : IComparer<FightInfo>
{
    public int Compare(FightInfo m1, FightInfo m2)
    {
        if (m1.ID > m2.ID)
        {
            return -1;
        }

        if (m1.ID < m2.ID)
        {
            return 1;
        }

        return 0;
    }
}
