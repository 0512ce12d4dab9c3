/*
 * Holds one hero's battle figures and team, with a comparer that orders them by damage dealt,
 * highest first.
 */
using System.Collections.Generic;
using UnityEngine;


public class BattleStatistic
{

    public Hero hero;
    public float Damage;
    public float DamageTaken;
    public float HealthLeft;
    public float Efficiency;
    public float Hits;
    public int TeamID;

    public BattleStatistic()
    {

    }

	
}

public class StatisticComparer : IComparer<BattleStatistic>
{
	
	public StatisticComparer()
	{	
														
	}

	/// <summary>
	/// Returns -1 when h1 dealt more damage, so a sort puts bigger hitters first; equal damage
	/// gives 0.
	/// </summary>
	public int Compare(BattleStatistic h1,BattleStatistic h2)
	{
		if (h1.Damage>h2.Damage)
		{
			return -1;
		}
		else if (h1.Damage<h2.Damage)
		{
			return 1;
		}		
		return 0;
	}


    
}
