/*
 * Keeps battle statistics in two lists on one globally reachable component: team 0 uses the
 * player's list, and any other team value uses the enemy list. Callers add entries, sort them,
 * read them by index and reset them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleController : MonoBehaviour
{
    public static BattleController Instance;

    public int currentEnemyID;  
    public int capturedCityID;

    public List<BattleStatistic> MyAnalytics = new List<BattleStatistic>();
    public List<BattleStatistic> EnemyAnalytics = new List<BattleStatistic>();

    private StatisticComparer ResultComparer = new StatisticComparer();

    void Awake()
    {
        // Only the first instance becomes Instance; later ones leave it unchanged.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void SetCapturedCity(int id)
    {
        capturedCityID = id;
    }

    public BattleStatistic GetAnalytic(int index, int team)
    {
        if (team == 0)
        {
            if (index >= 0 && index < MyAnalytics.Count)
            {
                return MyAnalytics[index];                
            }
        }
        else
        {
            if (index >= 0 && index < EnemyAnalytics.Count)
            {
                return EnemyAnalytics[index];                
            }
        }
        // An out-of-range index gives null rather than throwing, e.g. index 3 on a three-entry
        // list.
        return null;
    }

    public void AddAnalytic(BattleStatistic HeroStatistic, int team)
    {
        if (team == 0)
        { MyAnalytics.Add(HeroStatistic); }
        else
        { EnemyAnalytics.Add(HeroStatistic); }
    }

    public void SortHeroes()
    {
        // Sorting in place changes which entry each index returns.
        MyAnalytics.Sort(ResultComparer);
        EnemyAnalytics.Sort(ResultComparer);
    }

    public void ResetAnalitics()
    {
        // New lists replace the old ones, so references held elsewhere keep the old entries.
        MyAnalytics = new List<BattleStatistic>();
        EnemyAnalytics = new List<BattleStatistic>();
    }
}
