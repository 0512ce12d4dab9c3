/*
 * Data holders for clans, clan members and enemies, plus comparers used to sort clans and members.
 * Each comparer names its parameters in reverse, which produces a descending order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ClanInfo {
    public int ClanID;
    
    
    public string Name = string.Empty;
    public string Description = string.Empty;

    public int Rank;
    public int Country;
    public int Level;
    public int JoinType;
    public int MinGlory;

    public int MembersCount;
    public int Glory;
    public int Regions;
    public int Experience;

    public ClanInfo() {

    }

    public JoinType GetJoinType() {
        // Casts the stored integer to the JoinType enum without checking that the value is
        // defined.
        JoinType type = (JoinType)this.JoinType;
        return type;
    }

}

public class ClanComparer : IComparer<ClanInfo> {

    public ClanComparer() {

    }

    /// <summary>
    /// Parameters are named in reverse, so a sort puts higher Glory first; for example, a clan with
    /// 500 Glory comes before one with 300. Equal Glory returns 0.
    /// </summary>
    public int Compare(ClanInfo m2, ClanInfo m1)
    {
        if (m1.Glory > m2.Glory)
        {
            return 1;
        }
        if (m1.Glory < m2.Glory)
        {
            return -1;
        }
        return 0;
    }

}

public class ClanMember : Member {
    public int LastWins;
	public int JoinTime;
	public int ClanID;
    public int DynamicID;

    public ClanMember() {
    }


}

public class ClanMemberComparer : IComparer<ClanMember> {

    public ClanMemberComparer() {

    }

    /// <summary>
    /// Sorts members by PublicData.Level, highest first, in the same reversed pattern as
    /// ClanComparer.
    /// </summary>
    public int Compare(ClanMember m2, ClanMember m1)
    {
        if (m1.PublicData.Level > m2.PublicData.Level)
        {
            return 1;
        }
        if (m1.PublicData.Level < m2.PublicData.Level)
        {
            return -1;
        }
        return 0;
    }

}

public class Enemy : Member {
    /// <summary>
    /// Created when the Enemy is constructed, so PlayerData is never null until it is replaced.
    /// </summary>
    public Player.PublicData PlayerData = new Player.PublicData();
    public Enemy() {

    }

}
