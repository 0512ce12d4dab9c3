/*
 * Plain data records for game balance: skills, rarity and level bonuses, training, hiring, shop,
 * factions, leagues, NPCs, tasks, slots and prices, filled through constructors and public fields.
 * Stats packs four attributes into one array that the named properties and SetStat index, and
 * RareBonus, LevelBonus and TrainingStats hold their bonuses as Stats. LeagueStat derives its base
 * league and division from its ID, and TaskComparer orders TaskInfo by progress for sorting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MagicSkillStat
{
	public int ID;
	public float Power;

	public bool Positive = false;

	public string SkillName;
	public string Name;

	public float ActiveTime = 1;
	public float CastTime = 1;

	public int CounterType = 1;
	public int ActivationPrice = 10;


	public int TargetNumber = 1;

	public Vector2 InitPostition = Vector2.zero;


	public MagicSkillStat(int id, float power)
	{
		ID = id;
		Power = power;
	}

	/// <summary>
	/// Builds a new MagicSkillStat with the same values; Vector2 is a struct, so InitPostition is
	/// copied by value, while the strings are shared references to immutable strings.
	/// </summary>
	public MagicSkillStat Copy()
	{
		MagicSkillStat copyStat = new MagicSkillStat(ID, Power)
		{
			Positive = this.Positive,
			ActiveTime = this.ActiveTime,
			CastTime = this.CastTime,
			CounterType = this.CounterType,
			ActivationPrice = this.ActivationPrice,
			TargetNumber = this.TargetNumber,
			SkillName = this.SkillName,
			Name = this.Name,
			InitPostition = this.InitPostition,
		};
		return copyStat;
	}
}

	public class BattleScienceInfo
	{
		public int BranchID = 0;
		public int Level = 0;
		public int Choose = 0;
		public int DynamicID = 0;
		public BattleScienceInfo()
		{

		}

		/// <summary>
		/// Sets Level and Choose to 1, not back to their starting 0; BranchID and DynamicID are
		/// kept.
		/// </summary>
		public void Reset()
		{
			Level = 1;
			Choose = 1;
		}
	}

	public class RareBonus
	{
		/// <summary>
		/// Null until SetBonuses runs, since the constructor does not create it.
		/// </summary>
		public Stats StatList;
		public int BasicClassID;
		public int RariryID;
		public int RarityType; 

		public int MaxLevel;
		public int Price;
		/// <summary>
		/// Not set by the constructor, so it stays false unless assigned directly.
		/// </summary>
		public bool MaxRarity;

		public string RarityName;

		public RareBonus(int basic_id, int rarity_id, int type, int price, int max_level, string name)
		{

			BasicClassID = basic_id;
			Price = price;
			RarityName = name;
			RariryID = rarity_id;
			RarityType = type;
			MaxLevel = max_level;
		}

		/// <summary>
		/// Takes the first four entries in the order STR, AGIL, INT, SPEED; a shorter array throws
		/// IndexOutOfRangeException and extra entries are ignored.
		/// </summary>
		public void SetBonuses(int[] bonus)
		{
		StatList = new Stats(bonus[0], bonus[1],bonus[2],bonus[3]);
		}

	}

	public class LevelBonus
	{
		public Stats StatList;
		public int Level;
		public int BasicClassID;
		public int Price;

		public LevelBonus(int basic_id, int level, int price, int STR, int AGIL, int INT, int SPEED)
		{
			
			BasicClassID = basic_id;
			Level = level;
			
			StatList = new Stats(STR, AGIL, INT, SPEED);
			Price = price;
		}
		
	}

	public class BasicStat
	{
		public int ID;
		public string Name;
		
		public BasicStat(int i, string n)
		{
			ID = i;
			Name = n;
			
		}
		
	}

	public class TrainLimits
	{
		public int basic_parameter;
		public int other_parameters;
		
		public TrainLimits(int basic, int other)
		{
			basic_parameter = basic;
			other_parameters = other;
		}
		
	}

	public class HeroUseStat
	{
		public int RarityID;
		public int MinLevel;
		public int MaxLevel;
		public int StatMin;
		public int StatMax;

		public float Coefficient;

		public HeroUseStat(int rarity, int min_lvl, int max_lvl, int min_stat, int max_stat, float k)
		{
			RarityID = rarity;
			MinLevel = min_lvl;
			MaxLevel = max_lvl;
			StatMin = min_stat;
			StatMax = max_stat;
			Coefficient = k;
		}
	}


public class TrainingStats
{
	
	public int TrainingID;
	public string Name;
	public int RequiredScienceID;
	public int TrainingPoints;
	public int GoldPrice;
	public int CrystalPrice;
	public int TrainingLevel;
	public Stats StatList;
	
	/// <summary>
	/// Keeps the Stats object it is given rather than a copy, so later changes to that object show
	/// up here.
	/// </summary>
	public TrainingStats(int id, string n, int sciece_id, int tp, int gold, int gems, int train_level, Stats stats)
	{
		TrainingID = id;
		Name = n;
		RequiredScienceID = sciece_id;
		TrainingPoints = tp;
		GoldPrice = gold;
		CrystalPrice = gems;
		TrainingLevel = train_level;
		StatList = stats;
	}
}

	public class Stats
	{
	/// <summary>
	/// Backing array for the properties below: index 0 STR, 1 AGIL, 2 INT, 3 SPEED. The
	/// parameterless constructor leaves all four at 0.
	/// </summary>
	int [] StatList = new int[4];


		public Stats()
		{
		
		}

	public Stats(int s, int ag, int intel, int sp)
	{
		STR = s;
		AGIL = ag;
		INT = intel;
		SPEED = sp;
	}

	public int STR
	{
		get { return StatList[0]; }
		set { StatList[0] = value;}
	}

	public int AGIL
	{
		get { return StatList[1]; }
		set { StatList[1] = value;}
	}

	public int INT
	{
		get { return StatList[2]; }
		set { StatList[2] = value;}
	}

	public int SPEED
	{
		get { return StatList[3]; }
		set { StatList[3] = value;}
	}

	public void SetStat(int id, int value)
	{
		// Stat IDs are 1-based: id 1 sets STR and id 4 sets SPEED, and any id outside 1 to 4 is
		// ignored without an error.
		int index = id - 1;
		if (index >= 0 && index < StatList.Length)
		{
			StatList[index] = value;
		}
	}

	/// <summary>
	/// Returns the largest value, not which stat holds it: with 5, 9, 7, 2 it returns 9.
	/// </summary>
	public int GetMain()
    {
        int result = STR;
        if (AGIL > result)
        {
            result = AGIL;
        }
        if (INT > result)
        {
            result = INT;
        }
        if (SPEED > result)
        {
            result = SPEED;
        }
        return result;
    }
}

	public class HireStat
	{
		public int ReqScience;
		public int ID;
		public string Name;
		public string Description;
		public int SearchPrice;
		public HireStat(int id, string n, string d, int price, int req_science)
		{
			ID = id;
			Name = n;
			Description = d;
			SearchPrice = price;
			ReqScience = req_science;
		}
	}

	public class HeroShopStat
	{
		public int ID;
		public int PriceCrystals;
		public string Name;
		public string Description;
		public HeroShopStat(int id, int price, string n, string d)
		{
			ID = id;
			PriceCrystals = price;
			Name = n;
			Description = d;
		}
	}

	public class FactionStat
	{
		public int ID;
		public string Name;
		public string Description;

		public FactionStat(int id, string n, string d)
		{
			ID = id;
			Name = n;
			Description = d;
		}
	}
	public class LevelStat
	{
		public int ID;
		public int Level;
		public int Gold;
		public int Crystals;
		public int TotalExp;

		public LevelStat (int id, int lvl, int exp, int gold, int crystals)
		{
			ID = id;
			Level = lvl;
			TotalExp = exp;
			Gold = gold;
			Crystals = crystals;
		}
	} 

	public class LeagueStat
	{
		public int Division = 0;
		public int BasicID = 0;
		public int ID;
		public string Name;
		public string Description;
		public int min_rating;
		public int max_rating;

		public LeagueReward Reward1;
		public LeagueReward Reward2;
		public LeagueReward Reward3;

		public LeagueReward RewardOther;
		public LeagueReward FightWin;
		public LeagueReward FightLoose;

		public LeagueStat(int id, string n, string d, int min, int max)
		{
			ID = id;
			// IDs come in blocks of three per base league through integer division: IDs 1 to 3
			// give BasicID 1, IDs 4 to 6 give BasicID 2.
			BasicID = (ID - 1) / 3 + 1;
			// Division counts down within each block: ID 4 gives 6 - 4 + 1 = 3, ID 5 gives 2, ID 6
			// gives 1.
			Division = 3 * BasicID - ID + 1;

			Name = n;
			Description = d;
			min_rating = min;
			max_rating = max;
		}
	}

	public class LeagueReward
	{
		public int Gold;
		public int Crystal;
		public int Exp;

		/// <summary>
		/// Exp is not set here and stays 0 until assigned.
		/// </summary>
		public LeagueReward(int gold, int crystal)
		{
			Gold = gold;
			Crystal = crystal;
		}
	}

	public class NPCStat
	{
		public int BasicClass = 0;
		public int ID;
		public int UnitLevel;
		public int UnitClass;
		public int Count;
		public int PrimaryStat;
		public int SecondaryStat;

		public NPCStat(int id, int basic_class_id, int level, int classID, int count, int primary, int secondary)
		{
			ID = id;
			BasicClass = basic_class_id;
			UnitLevel = level;
			UnitClass = classID;
			Count = count;
			PrimaryStat = primary;
			SecondaryStat = secondary;
		}
	}

public class TeamSlot
{
	public int ID = 0;
	public int Index = 0;
	public int NeedLevel = 0;
	public int NeedGold = 0;
	public int NeedCrystals = 0;
	public TeamSlot()
	{
	
	}
}

public class LevelPrice  {
	public int level = 0;
	public int bonus_buy = 0;
	public int bonus_sell = 0;
	public LevelPrice()
	{
		
	}
}

public class RarePrice  {
	public int rarity = 0;
	public int bonus_buy = 0;
	public int bonus_sell = 0;
	public RarePrice()
	{
	
	}
}

public class StatPrice  {
	public int id = 0;
	public int stat_sum_min;
	public int stat_sum_max;
	public int bonus_buy = 0;
	public int bonus_sell = 0;
	public StatPrice()
	{
		
	}
}

public class TrainingPointPack  
{
	public int ID = 0;
	public int Points = 0;
	public int Price = 0;
	public TrainingPointPack()
	{
		
	}
}

	public class QuestPointPack  
	{
		public int ID = 0;
		public int Points = 0;
		public int Price = 0;
		public QuestPointPack()
		{
			
		}
	}

public class TaskInfo
{
	public int ID = 0;
	public int DynamicID = 0;
	public int ConditionLevel = 0;
	public int ConditionTaskID = 0;

	public int TypeID = 0;
	public int ParameterMax = 0;

	public int RewardGold = 0;
	public int RewardExp = 0;
	public int RewardCrystals = 0;

	public bool IsRewarded = false; 

	public int Progress = 0;
	/// <summary>
	/// TaskComparer sorts on this value, not on Progress.
	/// </summary>
	public float ProgressProcent = 0;
	
	public TaskInfo()
	{

	}
}

public class TaskType
{
	public int ID = 0;
	public string Name;
	public string Desc;
	
	
	public TaskType()
	{
		
	}
}

	public class TaskComparer: IComparer<TaskInfo>
	{
		
		public TaskComparer()
		{
			
		}
		
		/// <summary>
		/// Orders by ProgressProcent descending, so sorting puts the most advanced tasks first: 0.8
		/// comes before 0.3. Equal values return 0, and so does NaN, since it is neither greater
		/// nor less.
		/// </summary>
		public int Compare(TaskInfo h1, TaskInfo h2)
		{
		if (h1.ProgressProcent > h2.ProgressProcent)
			{
				return -1;
			} else	if (h1.ProgressProcent < h2.ProgressProcent)
			{
				return 1;
			}
			return 0;
		}		
	}

	public class SubClass
	{

		public int ATK;

        public int ID;
        public int BasicClass = 0;
		public int ClassLevel = 0;
		public int Price = 0;
		public int RequiredLevel = 0;

		public string BasicName = string.Empty;
		public string ClassName = string.Empty;
		public string ClassDescription = string.Empty;
		
		
		public SubClass(int class_id)
		{
			ID = class_id;
		}

		/// <summary>
		/// Returns Price as it is, with no level or scaling applied.
		/// </summary>
		public int GetUpgradePrice() => Price;

	}
