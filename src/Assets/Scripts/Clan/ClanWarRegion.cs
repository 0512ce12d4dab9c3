/*
 * Holds a clan war region with one reward range per clan level, looked up by that level.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClanWarRegion 
{
    public int ID;
    public string RegionName;
    public string Description;
    public int IsDefault;
    public Dictionary<int, RegionBonus> RegionBonusList = new Dictionary<int, RegionBonus>();

    public void AddBonus(RegionBonus bonus)
    {
        // A second bonus for the same clan level is ignored, so the first one added stays.
        if (!RegionBonusList.ContainsKey(bonus.ClanLevel))
        {
            RegionBonusList.Add(bonus.ClanLevel, bonus);
        }
    }
    /// <summary>
    /// Returns null when no bonus exists for this clan level.
    /// </summary>
    public RegionBonus GetBonus(int clan_level)
    {
        if(RegionBonusList.ContainsKey(clan_level))
        {
            return RegionBonusList[clan_level];
        }
        return null;
    }

}

public class RegionBonus
{
    public int ID;
    public int ClanWarZoneID;
    public int ClanLevel;
    public int GoldMin;
    public int GoldMax;
    public int CrystalMin;
    public int CrystalMax;
}
