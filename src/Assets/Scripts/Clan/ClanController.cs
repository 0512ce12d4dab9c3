/*
 * Keeps the client's copy of the player's clan and of the clan lists sent by the server, along
 * with rank-based permission checks for clan actions. Server events trigger rebuilds: each handler
 * copies a dictionary from OnlineBuffer into a sorted list for index access and a new dictionary
 * for id lookup, then fires a static event so listeners can redraw. Each rebuild makes new
 * collection objects, so a reference taken before an update still points at the old snapshot. The
 * permission checks return "0" when allowed, or a message key. Invites and requests are kept
 * separately, in insertion order, with duplicates dropped by ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class ClanController : MonoBehaviour 
{
    /// <summary>
    /// Set only by the first instance to run Awake; a later instance leaves it unchanged.
    /// </summary>
    public static ClanController Instance;

    /// <summary>
    /// Each event is null-checked before it is raised, so having no subscribers is harmless.
    /// </summary>
    public static System.Action OnMembersUpdate;
    public static System.Action OnTopListUpdate;
    public static System.Action OnSearchUpdate;

    /// <summary>
    /// MemberList holds the members sorted by ClanMemberComparer for index access, and MemberHash
    /// holds them keyed by the buffer's key for id lookup; LoadMembers replaces both together.
    /// </summary>
    public List<ClanMember> MemberList = new List<ClanMember>();
    public Dictionary<int, ClanMember> MemberHash = new Dictionary<int, ClanMember>();
    public List<ClanInfo> SearchResult = new List<ClanInfo>();
    /// <summary>
    /// Holds the same clans as SearchResult, keyed by the buffer's key, and is rebuilt alongside
    /// it.
    /// </summary>
    public Dictionary<int, ClanInfo> SearchResultHash = new Dictionary<int,ClanInfo>();
    public List<ClanInfo> StatisticsResult = new List<ClanInfo>();
    /// <summary>
    /// Paired with StatisticsResult; both are rebuilt in UpdateClanList.
    /// </summary>
    public Dictionary<int, ClanInfo> ClanListHash = new Dictionary<int, ClanInfo>();
    public List<ClanInvite> InviteList = new List<ClanInvite>();
    /// <summary>
    /// Keyed by invite.ID so that AddInvite can reject a repeated invite.
    /// </summary>
    public Dictionary<int, ClanInvite> InviteHash = new Dictionary<int, ClanInvite>();
    public List<ClanRequest> RequestList = new List<ClanRequest>();
    public Dictionary<int, ClanRequest> RequestHash = new Dictionary<int, ClanRequest>();

    public ClanInfo CurrentClan;
    public ClanInfo PreviewClan;
    /// <summary>
    /// Chooses which buffer LoadMembers reads: Preview reads OtherClanMembers, and any other mode
    /// reads ClanMembers.
    /// </summary>
    public ClanViewType ViewMode;

    private ClanMemberComparer CompareClanMember = new ClanMemberComparer();
    private ClanComparer CompareClan = new ClanComparer();

    //Clan Settings
    private string ClanDescription = string.Empty;

    /// <summary>
    /// points, next_points, max_members and exp are never filled by UpdateMyClanInfo; they change
    /// only through their setters.
    /// </summary>
    private int points = 0;//current activity points
    private int next_points = 0; //points for next level
    private int max_members = 50;
    private int clan_id;
    //new fields
    private int join_type;
    private int countryID;
    private int minGlory;
    private int level;
    private int exp;
    private int total_glory;

    /// <summary>
    /// Static and set from ClanID &gt; 0 each time UpdateMyClanInfo runs.
    /// </summary>
    public static bool Joined;

    /// <summary>
    /// The local player's rank on the same scale as ClanMember.Rank (1 Member to 4 Leader, per
    /// getClanRankName), compared in every permission check.
    /// </summary>
    public static int CurrentRank = 1;
    private string status = string.Empty;
    private string clan_name = string.Empty;
    public static int JoinTypesCount = 3;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            //init current Clan
            ClanInfo info = new ClanInfo();
            // Seeding with a blank ClanInfo keeps CurrentClan non-null for callers and resets
            // every copied setting; Joined then follows whatever ClanID that blank object holds.
            UpdateMyClanInfo(info);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Members are loaded once before subscribing, so the lists reflect the buffer at startup
        // even if no server event arrives.
        LoadMembers();

        ServerController.OnClanUpdate += OnServerUpdate;
        ServerController.OnClanListUpdate += UpdateClanList;
        ServerController.OnClanSearchUpdate += UpdateSearchResult;
        
    }

    public ClanInfo getCurrentClan(){return CurrentClan;}
    public void SetPreviewClan(ClanInfo clan)
    {
        PreviewClan = clan;
    }
    /// <summary>
    /// Public route to the same reload and OnMembersUpdate that a server push triggers, useful
    /// after changing ViewMode.
    /// </summary>
    public void UpdateClan()
    {
        OnServerUpdate();
    }
    private void UpdateSearchResult()
    {
        Dictionary<int, ClanInfo> list = OnlineBuffer.Instance.ClanSearchList;

        // New objects replace the old ones instead of being cleared, so lists handed out earlier
        // keep their old contents.
        SearchResult = new List<ClanInfo>();
        SearchResultHash = new Dictionary<int, ClanInfo>();


        foreach (KeyValuePair<int, ClanInfo> pair in list)
        {
            SearchResult.Add(pair.Value);
            SearchResultHash.Add(pair.Key, pair.Value);
        }
        // Sorting with ClanComparer makes the indexes passed to getClanInfo follow display order.
        SearchResult.Sort(CompareClan);

        if(OnSearchUpdate != null)
        {
           OnSearchUpdate();
        }
    }

    public void SetVievMode(ClanViewType type)
    {
        ViewMode = type;
    }

    /// <summary>
    /// Copies the clan's settings into this controller's properties; for example ClanID 0 leaves
    /// Joined false, while ClanID 57 sets it true.
    /// </summary>
    public void UpdateMyClanInfo(ClanInfo info)
    {
        CurrentClan = info;

        ClanName = CurrentClan.Name;
        Description = CurrentClan.Description;
        ClanID = CurrentClan.ClanID;
        CountryID = CurrentClan.Country;
        JoinType = CurrentClan.JoinType;
        MinGlory = CurrentClan.MinGlory;
        Level = CurrentClan.Level;
        TotalGlory = CurrentClan.Glory;

        if (ClanID > 0)
        {
            Joined = true;
        }
        else
        {
            Joined = false;
        }

    }
    private void OnServerUpdate()
    {
        LoadMembers();
        if(OnMembersUpdate != null)
        {
            OnMembersUpdate();
        }
    }
    public void UpdateClanList()
    {
        StatisticsResult = new List<ClanInfo>();
        ClanListHash = new Dictionary<int, ClanInfo>();

        Dictionary<int, ClanInfo> list  = OnlineBuffer.Instance.ClanList;
        // A null buffer leaves both collections empty, and OnTopListUpdate still fires so
        // listeners can clear their view.
        if (list != null)
        {
            foreach (KeyValuePair<int, ClanInfo> info in list)
            {
                StatisticsResult.Add(info.Value);
                ClanListHash.Add(info.Key, info.Value);
            }
        }


        StatisticsResult.Sort(CompareClan);
       
        

        if (OnTopListUpdate != null)
        {
            OnTopListUpdate();
        }
        
    }


    public int ClanID
    {
        get { return clan_id; }
        set { clan_id = value; }
    }
    public int CountryID
    {
        get { return countryID; }
        set { countryID = value; }
    }
    public string ClanName
    {
        get { return clan_name; }
        set { clan_name = value; }
    }
    public string Status
    {
        get { return status; }
        set { status = value; }
    }
    public int NextPoints
    {
        get { return next_points; }
        set { next_points = value; }
    }

    public int MaxMembers
    {
        get { return max_members; }
        set { max_members = value; }
    }

    public string Description
    {
        get { return ClanDescription; }
        set { ClanDescription = value; }
    }
    public int MinGlory
    {
        get { return minGlory; }
        set { minGlory = value; }
    }
    public int Points
    {
        get { return points; }
        set { points = value; }
    }
    public int Level
    {
        get { return level; }
        set { level = value; }
    }
    public int Experience
    {
        get { return exp; }
        set { exp = value; }
    }
    public int TotalGlory
    {
        get { return total_glory; }
        set { total_glory = value; }
    }
    public int JoinType
    {
        get { return join_type; }
        set { join_type = value; }
    }
    public int GetMemberCount()
    {
       return MemberList.Count;
    }
    public ClanMember getMember(int index)
    {
        // Out-of-range indexes, such as -1 or Count, return null instead of throwing; getClanInfo
        // and getClanStatistics follow the same rule.
        if(index >= 0 && index < MemberList.Count)
        {
            return MemberList[index];
        }

        return null;
    }
    public ClanInfo getClanInfo(int index)
    {
        if (index >= 0 && index < SearchResult.Count)
        {
            return SearchResult[index];
        }

        return null;
    }
    public ClanInfo getClanStatistics(int index)
    {
        if (index >= 0 && index < StatisticsResult.Count)
        {
            return StatisticsResult[index];
        }

        return null;
    }
    public int getStatisticCount()
    {
        return StatisticsResult.Count;
    }
    public ClanMember getMemberWithID(int id)
    {
        if(MemberHash.ContainsKey(id))
        {
            return MemberHash[id];
        }

        return null;
    }
    /// <summary>
    /// Any value other than the three handled join types returns the empty result.
    /// </summary>
    public string GetTypeText(JoinType t)
    {
        string result = string.Empty;
       
        if (t == global::JoinType.Open)
        {
            return TextController.Instance.getText(Enums.LabelType.Label_JoinType1.ToString());
        }
        else if (t == global::JoinType.Invitations)
        {
            return TextController.Instance.getText(Enums.LabelType.Label_JoinType2.ToString());
        }
        else if (t == global::JoinType.Closed)
        {
            return TextController.Instance.getText(Enums.LabelType.Label_JoinType3.ToString());
        }

        return result;
    }
    /// <summary>
    /// Rank 3 is the co-leader rank, per getClanRankName; CanPromote uses this count to enforce the
    /// level's co-leader cap.
    /// </summary>
    public int GetCoLeaderCount()
    {
        int count = 0;
        foreach (ClanMember member in MemberList)
        {
            if (member.Rank == 3)
            {
                count++;
            }        
            
        }
        return count;
    }

    /// <summary>
    /// Only ids 1 to 4 map to label text; any other id yields an empty string.
    /// </summary>
    public string getClanRankName(int id)
    {
        if (id == 1)
        {
            return TextController.Instance.getText(Enums.LabelType.Label_Member.ToString());//"Member";
        }
       
        if (id == 2)
        {
            return TextController.Instance.getText(Enums.LabelType.Label_Elder.ToString());//"Elder";
        }
        if (id == 3)
        {
            return TextController.Instance.getText(Enums.LabelType.Label_CoLeader.ToString());//"Co-Leader";
        }
        if (id == 4)
        {
            return TextController.Instance.getText(Enums.LabelType.Label_Leader.ToString());//"Leader";
        }
        return string.Empty;
    }

    public int getSearchCount()
    {
        return SearchResult.Count;
    }
    /// <summary>
    /// Promoting a rank-2 member creates a co-leader, so the clan level's cap is checked first; for
    /// example, with a cap of 2 and two existing co-leaders, 2+1 &gt; 2 fails with msg.clan.6.
    /// After that the player's rank must be strictly above the member's: a co-leader (3) may
    /// promote an elder (2) but not another co-leader.
    /// </summary>
    public bool CanPromote(ClanMember member,out string result)
    {
        result = "0";
       
        if(member.Rank == 2)
        {
            ClanLevelInfo info = Storage.Instance.GetClanLevel(CurrentClan.Level);
            int max_cols = info.coleader_count;

            // A level whose cap is 0 allows no co-leaders at all.
            if (max_cols < 1)
            {
                result = "msg.clan.6";
                return false;
            }

            int col_count = GetCoLeaderCount();
            if (col_count+1 > max_cols)
            {
                result = "msg.clan.6";
                return false;
            }
        }

        if (CurrentRank > member.Rank)
        {
            result = "0";
            return true;
        }
        Interface.Instance.DebugOutToConsole(0, "Not enought Rank to Promote");
        result = "msg.clan.5";
            return false;
    }
    /// <summary>
    /// Uses the same strict comparison as promotion, so equal ranks cannot demote each other.
    /// </summary>
    public bool CanDemote(ClanMember member, out string result)
    {
        result = "0";
        if (CurrentRank > member.Rank)
        {
            result = "0";
            return true;
        }
        Interface.Instance.DebugOutToConsole(0, "Not enought Rank to Demote");
        result = "msg.clan.6";
        return false;
    }
    /// <summary>
    /// The rule is the same as for demotion; only the refusal key, msg.clan.7, differs.
    /// </summary>
    public bool CanKick(ClanMember member, out string result)
    {
        result = "0";
        if (CurrentRank > member.Rank)
        {
            result = "0";
            return true;
        }
        Interface.Instance.DebugOutToConsole(0, "Not enought Rank to Kick");
        result = "msg.clan.7";
        return false;
    }
    /// <summary>
    /// A leader (rank 4) may leave only when the member list holds at most one entry; every other
    /// rank may always leave.
    /// </summary>
    public bool CanLeaveClan(ClanInfo clan, out string result)
    {
        result = "0";
        if (CurrentRank == 4)
        {
            //if leader
            //check how many members
            if (MemberList.Count <= 1)
            {
                return true;
            }
            else
            {
                result = "msg.clan.8";
                Interface.Instance.DebugOutToConsole(0, "Clan Leader Have To Assign new Leader");
                return false;
            }

        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// The checks run in order: unknown level info, then closed type, then already in a clan, then
    /// the member cap, then minimum glory. The first failure sets the message key, but unknown
    /// level info returns false with an empty key.
    /// </summary>
    public bool CanJoinThisClan(ClanInfo clan,out string result_id)
    {
        result_id = string.Empty;
        ClanLevelInfo info = Storage.Instance.GetClanLevel(clan.Level);
        if(info != null)
        {
            if (clan.JoinType == (int)global::JoinType.Closed)
            {
                result_id = "msg.clan.3";
                Interface.Instance.DebugOutToConsole(0, "This clan is closed type");
                return false;
            }
            if(Joined)
            {
                result_id = "msg.clan.4";
                Interface.Instance.DebugOutToConsole(0, "You already in clan");
                return false;
            }
            // The cap is exclusive: with max_members 50, a clan of 49 admits a player and a clan
            // of 50 returns msg.clan.1.
            if (clan.MembersCount < info.max_members)
            {
                // The glory minimum is inclusive: glory equal to MinGlory is enough.
                if (clan.MinGlory <= Player.Instance.Glory)
                {
                    result_id = "0";
                    return true;
                }
                else
                {
                    result_id = "msg.clan.2";
                    Interface.Instance.DebugOutToConsole(0, "Need More Glory to Join");
                    return false;
                }
            }
            else
            {
                result_id = "msg.clan.1";
                Interface.Instance.DebugOutToConsole(0, "Max Members Limit");
            }
        }
        // Reached with result_id still empty when no level info exists, or with msg.clan.1 when
        // the clan is full.
        return false;
    }

    private void LoadMembers()
    {
        // New collections are built so that earlier references stay as snapshots, the same as the
        // other rebuilds.
        MemberList = new List<ClanMember>();
        MemberHash = new Dictionary<int, ClanMember>();

        Dictionary<int, ClanMember> list = OnlineBuffer.Instance.ClanMembers;
        if(ViewMode == ClanViewType.Preview)
        {
            list = OnlineBuffer.Instance.OtherClanMembers;
        }

        Debug.Log("Online Member count=" + MemberList.Count);
        if (list != null)
        {
            foreach (KeyValuePair<int, ClanMember> pair in list)
            {
                MemberList.Add(pair.Value);
                MemberHash.Add(pair.Key, pair.Value);

            }
        }
        Debug.Log("Clan Member count=" + MemberList.Count);
        // Sorting only when non-empty keeps MemberList in ClanMemberComparer order for getMember
        // indexes.
        if (MemberList.Count > 0)
        {
            MemberList.Sort(CompareClanMember);
        }

    }

    public void AddInvite(ClanInvite invite)
    {
        // A repeated ID is ignored, so the first invite received with that ID is the one kept.
        if(!InviteHash.ContainsKey(invite.ID))
        {
            InviteList.Add(invite);
            InviteHash.Add(invite.ID, invite);
        }
    }
    public void AddRequest(ClanRequest req)
    {
        if(!RequestHash.ContainsKey(req.ID))
        {
            RequestList.Add(req);
            RequestHash.Add(req.ID, req);
        }
    }
    /// <summary>
    /// Clearing empties the existing objects in place, unlike the rebuilds, so anyone holding
    /// InviteList sees it emptied.
    /// </summary>
    public void CleanInvites()
    {
        InviteList.Clear();
        InviteHash.Clear();
    }
    public void CleanRequests()
    {
        RequestList.Clear();
        RequestHash.Clear();
    }

    public ClanInvite GetInvite(int ID)
    {
        if(InviteHash.ContainsKey(ID))
        {
            return InviteHash[ID];
        }
        return null;
    }

    public ClanRequest GetRequest(int ID)
    {
        if(RequestHash.ContainsKey(ID))
        {
            return RequestHash[ID];
        }
        return null;
    }


}
