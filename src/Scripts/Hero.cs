/*
 * Keeps a hero's saved record (HeroData, which Json.NET reads and writes) next to a dictionary of
 * float parameters keyed by integer id, and derives combat values from both. Stats enter through
 * SetBasicParameters, Train, AddMight and UpdateHero. UpdateBonuses then rewrites the class-bonus
 * slots and adds skill-branch effects. Strength, Intellect and Agility are scaled by the
 * BalanceController stat-branch bonus, using the player's or the opponent's bonus depending on
 * whether UserID equals Player.Instance.PlayerID. Health, CritPower and the UpdateKooficients
 * tiers all build on those scaled values, so they should be read after the stats and bonuses are
 * set.
 */
using UnityEngine;
using Newtonsoft.Json;
using Random = UnityEngine.Random;
using System.Collections.Generic;

public class Hero
{
	/// <summary>
	/// Any id not yet stored reads as 0 through GetParameter, so an unset stat acts as zero instead
	/// of throwing.
	/// </summary>
	private Dictionary<int, float> HeroParameters = new Dictionary<int, float>(15);

	public bool isChoosen;

	// training status
	public bool isTraining;
	public Training currentTraining;

	public RareBonus RarityStats;

	public int HirePrice;

	/// <summary>
	/// Level, ID, UserID, Name, BasicClass, SubClass and RarityID all read and write this object.
	/// SetHeroData replaces it whole, and GetHeroObject serializes only this, never HeroParameters.
	/// </summary>
	private HeroData Data = new HeroData();

	private string localized_name;

	BonusEffect ClassBonus;

	public int PrimaryStatID;
	public int SecondaryStatID;
	
	/// <summary>
	/// The Level setter ignores lvl &lt;= 0, which leaves the HeroData default of 1. When user_id
	/// is negative, PrimaryStatID stays 0 and CalculateAttackPower then reads parameter 0.
	/// </summary>
	public Hero (int lvl, int basic_class, int classID, int user_id) //basic_class - класс в игре., classID- берется из мыссива классов
	{		
		Level = lvl;
		BasicClass = basic_class;
		HeroSubClass = classID;		
		UserID = user_id;

		if (user_id >= 0)
		{
			Branch b = BalanceController.Instance.getBranch(basic_class);
			PrimaryStatID = b.primaryStatID;
			SecondaryStatID = b.secondaryStatID;
		}
	}

	/// <summary>
	/// CalculateAttackPower applies RangeAtkKooficient when BasicClass is 4 or 5, HealthKooficient
	/// multiplies scaled Strength, and IsNeedSubclass uses the three level constants.
	/// </summary>
	private static float RangeAtkKooficient = 1.7f;
	private static int HealthKooficient = 14;
	private static int NormalLevelConstant = 10;
	private static int BeginnerLevelConstant = 10;
	private static int BegginerClassLevel = 5;
	private static float CritMultiplicator = 2.0f;

	/// <summary>
	/// There are two phases, each in its own try, so a failure in the first does not skip the
	/// second. Class-bonus values overwrite their slots, while skill effects are added on top.
	/// Because phase one resets only ids 5–13, a skill effect on any other id is added again on
	/// every call.
	/// </summary>
	public void UpdateBonuses()
	{
		try
		{
			if (HeroSubClass > 0)
			{
				ClassBonus = BalanceController.Instance.GetClassBonus(HeroSubClass);
				int count = ClassBonus.GetCount();
				// reset all node
				for (int i = 5; i <= 13; i++)
				{
					SetParameter(i, 0);
				}
				for (int i = 0; i < count; i++)
				{
					StatNode node = ClassBonus.GetEffectAtIndex(i);
					SetParameter(node.ID, node.Value);
				}
			}
		}
		catch(System.Exception ex)
		{
			// The label is chosen by UserID: equal to PlayerID means own hero, any other positive
			// value means opponent, and anything else means NPC.
			if (UserID == Player.Instance.PlayerID)
			{
				ServerController.Instance.SendLog(1, "Exception when update MY HERO class bonus");
			}
			else if (UserID > 0)
			{
				ServerController.Instance.SendLog(1, "Exception when update OPPONENT class bonus");
			}
			else
			{
				ServerController.Instance.SendLog( 1, "Exception when update NPC class bonus");
			}
		}

		// NPCs carry a UserID <= 0.
		if (UserID > 0) // for NPC bonus are useless
		{
			try
			{
				SkillBranch sb = BalanceController.Instance.GetSkillBranch(BasicClass);
				BonusEffect be = null;
				// The own hero gets TotalEffect and every other hero gets TotalEffectOpponent.
				if (UserID == Player.Instance.PlayerID)
				{
					be = sb.TotalEffect;
				}
				else
				{
					be = sb.TotalEffectOpponent;
				}

				for (int i = 0; i < be.GetCount(); i++)
				{
					StatNode node = be.GetEffectAtIndex(i);
					float v = GetParameter(node.ID);
					// Only positive values are added; zero or negative nodes leave the parameter
					// as it is. For example, a stored 0.1 plus a node of 0.05 becomes 0.15.
					if (node.Value > 0)
					{					
						v += node.Value;
						SetParameter(node.ID, v);
					}
				}


				int CritPower = this.CritPower;
			}
			catch (System.Exception ex)
			{
				if (UserID == Player.Instance.PlayerID)
				{
					ServerController.Instance.SendLog(1, "Exception when update MY HERO skills bonus");
				}
				else
				{
					ServerController.Instance.SendLog(1, "Exception when update OPPONENT skills bonus");
				}
			}
		}
	}

	float CritK = 0.7f;
	public float CritKooficient
	{
		get
		{
			return CritK;
		}
	}

	float DodgeK = 0.7f;
	public float DodgeKooficient
	{
		get
		{
			return DodgeK;
		}
	}
	
	/// <summary>
	/// Each tier's upper bound is inclusive. For example, Intellect 150 gives CritK 0.8, 201 gives
	/// 1.0, and anything above 2000 gives 1.75. Agility 450 gives DodgeK 1.2 with DodgeLimit 0.42.
	/// Until this runs, the getters return the defaults of 0.7 and 0.35.
	/// </summary>
	public void UpdateKooficients()
	{
		int intelect = this.Intellect;
		if (intelect <= 100)
		{
			CritK = 0.7f;
		}
		else if (intelect > 100 && intelect <= 200)
		{
			CritK = 0.8f;
		}
		else if (intelect > 200 && intelect <= 400)
		{
			CritK = 1.0f;
		}
		else if (intelect > 400 && intelect <= 800)
		{
			CritK = 1.2f;
		}
		else if (intelect > 800 && intelect <= 2000)
		{
			CritK = 1.5f;
		}
		else
		{
			CritK = 1.75f;
		}
		
		int agility = this.Agility;
		if (agility <= 100)
		{
			DodgeK = 0.7f;
			DodgeLimit = 0.35f;
		}
		else if (agility > 100 && agility <= 200)
		{
			DodgeK = 0.8f;
			DodgeLimit = 0.37f;
		}
		else if (agility > 200 && agility <= 400)
		{
			DodgeK = 1.0f;
			DodgeLimit = 0.40f;
		}
		else if (agility > 400 && agility <= 800)
		{
			DodgeK = 1.2f;
			DodgeLimit = 0.42f;
		}
		else if (agility > 800 && agility <= 2000)
		{
			DodgeK = 1.5f;
			DodgeLimit = 0.44f;
		}
		else
		{
			DodgeK = 1.75f;
			DodgeLimit = 0.46f;
		}
	}

	private float DodgeLimit = 0.35f;
	public float getDodgeLimit()
	{
		return DodgeLimit;
	}
	
	public int Level
	{
		get
		{
			return Data.Level;
		}
		set
		{
			// Values of zero or less are ignored.
			if (value > 0)
			{
				Data.Level = value;
			}  
		}
	}


	/// <summary>
	/// This reads RarityStats without loading it, so it relies on IsMaxLevel, HasRarityToUpgrade or
	/// RareLevel having set it first. It returns null when the current rarity is the maximum.
	/// </summary>
	public RareBonus GetNextRarity()
	{
		if (!RarityStats.MaxRarity)
		{
			RareBonus NewRareBonus = BalanceController.Instance.GetRarityBonus(this.RarityID + 1);
			return NewRareBonus;
		}

		return null;
	}

	/// <summary>
	/// The hero is at max only when its rarity is the maximum and Level equals that rarity's
	/// MaxLevel exactly. RarityStats is loaded here only when null, so a cached value is not
	/// reloaded after RarityID changes.
	/// </summary>
	public bool IsMaxLevel()
	{
		if (this.RarityStats == null)
		{
			RarityStats = BalanceController.Instance.GetRarityBonus(RarityID);
		}
		
		if (RarityStats != null)
		{
			if (RarityStats.MaxRarity && this.Level == RarityStats.MaxLevel)
			{
				return true;
			}
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// Returns true only when l is strictly below the rarity's MaxLevel. BuyLevel passes the
	/// current Level, so a hero already at MaxLevel cannot buy another level.
	/// </summary>
	public bool HasRarityToUpgrade(int l)
	{
		if (this.RarityStats == null)
		{
			RarityStats = BalanceController.Instance.GetRarityBonus(RarityID);
		}
		else
		{
			
		}
		
		if (RarityStats != null && l < RarityStats.MaxLevel)
		{
			return true;
		}
		return false;
	}
	
	public int ID
	{
		get
		{
			return Data.ID;
		}
		set
		{
			Data.ID = value;
		}
	}

	public int UserID
	{
		get
		{
			return Data.UserID;
		}
		set
		{
			Data.UserID = value;
		}
	}


	public float GetParameter(int id)
	{
		if (HeroParameters.ContainsKey(id))
		{
			return HeroParameters[id];
		}

		return 0;
	}

	public void SetParameter(int key, float value)
	{
		if (HeroParameters.ContainsKey(key))
		{
			HeroParameters[key] = value;
		}
		else
		{
			HeroParameters.Add(key, value);
		}
	}

	/// <summary>
	/// The minimum is taken over the raw stored values of ids 1–3, not the scaled getters. A limit
	/// of 0 means no cap. Otherwise the stat may train only while current + intensity stays below
	/// the limit: with limit 50, current 45 and intensity 5, the sum reaches 50 and the call
	/// returns false.
	/// </summary>
	public bool CanTrainStat(int param_id, int intensity)
	{
		int max_param = 0;
		int min_param = (int)GetParameter((int)HeroParameterTypes.Strength);
		int bonus_stat_id = (int)HeroParameterTypes.Strength;
		int current_param = (int)GetParameter(param_id);
		for (int i = 1; i <= 3; i++)
		{
			int value = (int)GetParameter(i);
			if (value > max_param)
			{
				max_param = value;
				bonus_stat_id = i;
			}
			if (value < min_param)
			{
				min_param = value;
			}
		}

		int max_diff = BalanceController.Instance.GetAdditionalLimit(min_param);
		if (max_diff == 0)
		{
			return true;
		}
		else
		{
			if (current_param + intensity >= max_diff)
			{
				return false; //you have reached your limit
			}

			return true;
		}
	}

	/// <summary>
	/// The getter multiplies the stored value by (1 + bonus) and truncates: stored 100 with a bonus
	/// of 0.25 gives 125. Callers that increment the stat read GetParameter instead of this getter,
	/// so the bonus is never written back into the stored value.
	/// </summary>
	public int Strength
	{
		get
		{
			int str = (int)GetParameter((int)HeroParameterTypes.Strength);
			StatBranch branch = BalanceController.Instance.GetStatBranch((int)HeroParameterTypes.Strength);
			float f = 0;
			if (UserID == Player.Instance.PlayerID)
			{
				f = str * (1 + branch.TotalBonus);
			}
			else
			{
				f = str * (1 + branch.OpponentBonus);
			}
			return (int)f;
		}

		set
		{
			// The setter ignores values of zero or less, so this property can never set a stat to
			// zero.
			if (value > 0)
			{
				SetParameter((int)HeroParameterTypes.Strength, value);


			}
		}
	}

	/// <summary>
	/// Scaled the same way as Strength, using the Intellect branch.
	/// </summary>
	public int Intellect
	{
		get
		{
			int intellect = (int)GetParameter((int)HeroParameterTypes.Intelect);
			StatBranch branch = BalanceController.Instance.GetStatBranch((int)HeroParameterTypes.Intelect);

			float f = 0;
			if (UserID == Player.Instance.PlayerID)
			{
				f = intellect * (1 + branch.TotalBonus);
			}
			else
			{
				f = intellect * (1 + branch.OpponentBonus);
			}
			return (int)f;
		}

		set
		{
			if (value > 0)
			{
				SetParameter((int)HeroParameterTypes.Intelect, value);
			}
		}
	}

	/// <summary>
	/// Scaled the same way as Strength, using the Agility branch.
	/// </summary>
	public int Agility
	{
		get
		{
			int agility = (int)GetParameter((int)HeroParameterTypes.Agility);
			StatBranch branch = BalanceController.Instance.GetStatBranch((int)HeroParameterTypes.Agility);

			float f = 0;
			if (UserID == Player.Instance.PlayerID)
			{
				f = agility * (1 + branch.TotalBonus);
			}
			else
			{
				f = agility * (1 + branch.OpponentBonus);
			}
			return (int)f;
		}

		set
		{
			if (value > 0)
			{
				SetParameter((int)HeroParameterTypes.Agility, value);
			}
		}
	}

	/// <summary>
	/// Speed is not scaled, so reading it and writing back the sum (as Train does) does not
	/// compound any bonus.
	/// </summary>
	public int Speed
	{
		get
		{
	
			return (int)GetParameter((int)HeroParameterTypes.Speed);
		}

		set
		{
			if (value > 0)
			{
				SetParameter((int)HeroParameterTypes.Speed, value);
			}
		}
	}


	public int Health
	{
		get
		{
			return CalculateHealth();
		}
	}


	/// <summary>
	/// These bonus properties expose raw float parameters, mostly the ones UpdateBonuses writes.
	/// </summary>
	public float CritChanceBonus
	{
		get
		{
			return GetParameter((int)HeroParameterTypes.CriticalHitChance);
		}

		set
		{
			SetParameter((int)HeroParameterTypes.CriticalHitChance, value);
		}
	}


	public float DodgeChanceBonus
	{
		get
		{
			return GetParameter((int)HeroParameterTypes.DodgeChance);
		}

		set
		{
			SetParameter((int)HeroParameterTypes.DodgeChance, value);
		}
	}


	public float HealthBonus
	{
		get
		{
			return GetParameter((int)HeroParameterTypes.HitPoints);
		}

		set
		{
			SetParameter((int)HeroParameterTypes.HitPoints, value);
		}
	}


	public float CritPowerBonus
	{
		get
		{
			return GetParameter((int)HeroParameterTypes.CriticalHitPower);
		}

		set
		{
			SetParameter((int)HeroParameterTypes.CriticalHitPower, value);
		}
	}

	public float AtkSpeedBonus
	{
		get
		{
			return GetParameter((int)HeroParameterTypes.AttackSpeed);
		}

		set
		{
			SetParameter((int)HeroParameterTypes.AttackSpeed, value);
		}
	}


	public float DefCloseBonus
	{
		get
		{
			return GetParameter((int)HeroParameterTypes.HandAttackArmor);
		}

		set
		{
			SetParameter((int)HeroParameterTypes.HandAttackArmor, value);
		}
	}

	public float DefFarBonus
	{
		get
		{
			return GetParameter((int)HeroParameterTypes.RangeAttackArmor);
		}

		set
		{
			SetParameter((int)HeroParameterTypes.RangeAttackArmor, value);
		}
	}


	public float AttackRangeBonus
	{
		get
		{
			return GetParameter((int)HeroParameterTypes.AttackRange);
		}

		set
		{
			SetParameter((int)HeroParameterTypes.AttackRange, value);
		}
	}

	public float SpeedBonus
	{
		get
		{
			return GetParameter((int)HeroParameterTypes.MoveSpeed);
		}

		set
		{
			SetParameter((int)HeroParameterTypes.MoveSpeed, value);
		}
	}

	
	public int AttackPower
	{
		get
		{
			return CalculateAttackPower();
		}
	}

	/// <summary>
	/// CritPower equals AttackPower × 2 × (1 + crit-power parameter). For example, AttackPower 100
	/// with a bonus of 0.5 gives 300.
	/// </summary>
	public int CritPower
	{
		get
		{
			float buff = AttackPower * CritMultiplicator;
            float BonusCritPower = (1 + GetParameter((int)HeroParameterTypes.CriticalHitPower));
			float f = buff * BonusCritPower;
			
			return (int)f;
		}
	}

	/// <summary>
	/// Uses the raw primary stat, not the branch-scaled getter. For BasicClass 4 or 5 it multiplies
	/// by 1.7 and truncates, so a stat of 100 gives 170.
	/// </summary>
	int CalculateAttackPower()
	{
		int primaryStat = (int)GetParameter(PrimaryStatID);
		float f = primaryStat;

		if (BasicClass == 4 || BasicClass == 5)
		{
			f = f * RangeAtkKooficient;
		}

		return (int)f;
	}

	/// <summary>
	/// Scaled Strength × 14 × (1 + HitPoints parameter). For example, Strength 100 with a bonus of
	/// 0.5 gives 1400 × 1.5 = 2100.
	/// </summary>
	int CalculateHealth()
	{
        int health = Strength * HealthKooficient;
        float bonus = 1 + HealthBonus;
        health = (int)(health * bonus);
        return health;
	}
	
	/// <summary>
	/// Needed after SetHeroData, which replaces Data but leaves FullName's cached text unchanged.
	/// </summary>
	public void UpdateName()
	{

		this.localized_name = TextController.Instance.getText(Data.Name);
	}

	public string Name
	{
		get
		{
			return Data.Name;
		}

		set
		{
			Data.Name = value;
			this.localized_name = TextController.Instance.getText(value);
		}
	}

	public string FullName
	{
		get
		{
			return localized_name;
		}
	}

	public int BasicClass
	{
		get
		{
			return Data.BasicClass;
		}

		set
		{
			Data.BasicClass = value;
		}
	}

	public int HeroSubClass
	{
		get
		{
			return Data.SubClass;
		}

		set
		{
			Data.SubClass = value;
		}
	}

	/// <summary>
	/// RarityStats is reloaded on every read, which also refreshes the cache that IsMaxLevel and
	/// GetNextRarity use. It falls back to 1 when the lookup returns null.
	/// </summary>
	public int RareLevel
	{
		get
		{
			RarityStats = BalanceController.Instance.GetRarityBonus(RarityID);
			if (RarityStats != null)
			{
				return RarityStats.RarityType;
			}
			return 1;
		}
	}

	public int RarityID
	{
		get
		{
			return Data.RarityID;
		}

		set
		{
			Data.RarityID = value;
		}
	}

	/// <summary>
	/// Training deltas are added to the raw stored values. Setters drop results of zero or less, so
	/// a delta that would take a stat to zero or below leaves it unchanged. An unknown type_id does
	/// nothing.
	/// </summary>
	public void Train(int type_id)
	{
		TrainingStats ts = BalanceController.Instance.GetTrainingStats(type_id);
		if (ts != null)
		{
			this.Strength = (int)GetParameter((int)HeroParameterTypes.Strength) + ts.StatList.STR;
			this.Agility = (int)GetParameter((int)HeroParameterTypes.Agility) + ts.StatList.AGIL;
			this.Intellect = (int)GetParameter((int)HeroParameterTypes.Intelect) + ts.StatList.INT;
			this.Speed += ts.StatList.SPEED;
		}
	}


	/// <summary>
	/// This only checks gold and rarity locally and asks the server to level up. Level and Gold are
	/// not changed here.
	/// </summary>
	public bool BuyLevel()
	{
		int price = BalanceController.Instance.GetLevelPrice(BasicClass, Level+1);
		if ((price <= Player.Instance.Gold) && HasRarityToUpgrade(Level))
		{	
			ServerController.Instance.LevelUp(ID);
			return true;
		}

		return false;
	}

	public void AddClass(SubClass subclass)
	{
		HeroSubClass = subclass.ID;
	}

	public void SetBasicParameters(Stats stat_list)
	{
		Strength = stat_list.STR;
		Agility = stat_list.AGIL;
		Intellect = stat_list.INT;
		Speed = stat_list.SPEED;
	}

	//replace all with parameters
	public void UpdateHero(Hero newHero)
	{
		// Only ids 1–4 are copied, and only when positive, so a zero in newHero keeps the current
		// value. Bonus parameters are not copied.
		for (int i = 1; i <= 4; i++)
		{
			int temp = (int)newHero.GetParameter(i);
			if (temp > 0)
			{
				SetParameter(i, temp);
			}
		}
		Level = newHero.Level;
		HeroSubClass = newHero.HeroSubClass;
		RarityID = newHero.RarityID;
		isChoosen = newHero.isChoosen;
	}

	public void SetBasicParameters(int[] basic)
	{
		// Arrays with fewer than four entries are ignored, and any entries past the fourth are
		// unused.
		if (basic.Length >= 4)
		{
			Strength = basic[0];
			Agility = basic[1];
			Intellect = basic[2];
			Speed = basic[3];
		}
	}

	public void AddMight()
	{
		// Adds 1 to the raw value, not the scaled Strength.
		Strength = (int)GetParameter((int)HeroParameterTypes.Strength) + 1;
	}

	public string GetHeroObject()
	{
		string hero_object = JsonConvert.SerializeObject(this.Data, Formatting.Indented);

		return hero_object;
	}

	/// <summary>
	/// Sums raw values with no branch scaling. HeroComparer uses this as a tiebreaker.
	/// </summary>
	public float GetStatSum()
	{
		float f = 0;
		f += GetParameter((int)HeroParameterTypes.Strength);
		f += GetParameter((int)HeroParameterTypes.Agility);
		f += GetParameter((int)HeroParameterTypes.Intelect);
		f += GetParameter((int)HeroParameterTypes.Speed);

		return f;
	}

	public bool IsNeedSubclass()
	{
		SubClass sc =  BalanceController.Instance.getSubClass(BasicClass, HeroSubClass);

        bool isNeedSubClass = false;
        // The candidate levels are 5, 20 and every multiple of 10; 20 is already covered by the
        // third test.
        if (Level == BegginerClassLevel)
        {
            isNeedSubClass = true;
        }
        else if (Level == BeginnerLevelConstant * 2)
        {
            isNeedSubClass = true;
        }
        else if (this.Level % NormalLevelConstant == 0)
        {
            isNeedSubClass = true;
        }
        
        if (isNeedSubClass && !isClassUpgraded())
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// With no subclass found, Level is compared against 0, so any positive Level gives false.
	/// </summary>
	public bool isClassUpgraded()
	{
		SubClass sc =  BalanceController.Instance.getSubClass(BasicClass, HeroSubClass);

		int lvl = 0;
		if (sc != null)
		{
			lvl = sc.RequiredLevel;
		}
		if (Level != lvl)
		{
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// Only Data is replaced. HeroParameters, RarityStats, PrimaryStatID and the localized name
	/// keep their old values.
	/// </summary>
	public void SetHeroData(string json_text)
	{
		Data = JsonConvert.DeserializeObject<HeroData>(json_text);
	}

	/// <summary>
	/// The initializers for Level, Rarity and RarityID also apply when the JSON leaves those fields
	/// out.
	/// </summary>
	public class HeroData
	{
		public int ID;
		public string Name; 
		public int Skin; 
		public int BasicClass; 
		public int SubClass; 
		public int Might; 
		public int Intel; 
		public int Speed; 
		public int Agil; 
		public int Atk; 
		public int AtkRange; 
		public int CritChance; 
		public int CritPower; 
		public int DefClose; 
		public int DefFar; 
		public int HP; 
		public int Dodge; 
		public int AtkSpeed; 
		public int UserID;
		public int Level = 1; 
		public int Rarity = 1;
		public int RarityID = 1;
	}

	public Branch GetBasicClass()
	{
		Branch b = BalanceController.Instance.getBranch(BasicClass);
	
		return b;
	}
}
