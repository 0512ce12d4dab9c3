/*
 * A skill branch keeps SkillUpgrade entries in an IndexedDictionary keyed by upgrade ID, so they
 * can be found by ID or by insertion position. It also keeps running BonusEffect totals for the
 * owner and the opponent, which the Reset methods replace with new empty objects.
 */
using System;

public class SkillBranch
{
	public int ID = 0;
	public string Name = "";
	public string Description = "";
	public int Progress = 0;
	public int NeedLevel = 0;
	public BonusEffect TotalEffect = new BonusEffect();
	public BonusEffect TotalEffectOpponent = new BonusEffect();
	
	public IndexedDictionary UpgradeList = new IndexedDictionary();
	
	public SkillBranch(int id, int req_level, string n, string d)
	{
		ID = id;
		Name = n;
		Description = d;
		NeedLevel = req_level;
	}
	
	public int GetCount()
	{
		return UpgradeList.Count;
	}
	
	public void ResetTotalEffect()
	{
		TotalEffect = new BonusEffect();
	}
	public void ResetOpponentEffect()
	{
		TotalEffectOpponent = new BonusEffect();
	}
	
	public SkillUpgrade getSkillOfIndex(int index)
	{
		return (SkillUpgrade)UpgradeList.ElementAtIndex(index);
	}
	
	public int ProgressOfSkill(int id)
	{
		int index = UpgradeList.IndexOf(id);
		
		// Positions count in pairs: index 0 or 1 gives progress 1, and index 4 gives 3.
		int progress = index / 2 + 1;
		return progress;
	}
	
	public SkillUpgrade GetSkill(int ID)
	{
		if (UpgradeList.ContainsKey(ID))
		{
			return (SkillUpgrade)UpgradeList[ID];
		}
		return null;
	}
	
	public bool HasSkill(int ID)
	{
		return UpgradeList.ContainsKey(ID);
	}
	
	public void AddSkill(SkillUpgrade upgrade)
	{
		UpgradeList.Add(upgrade.ID, upgrade);
	}
}

public class SkillUpgrade
{
	public int ID = 0;
	public int DynamicID = 0;
	public int ReqID = 0;
	public int Price = 0;
	
	public int Level = 0;
	public int NeedLevel = 0;
	public string Name = "";
	public string Description = "";
	
	/// <summary>
	/// Null until SetEffect is called; GetEffect returns it exactly as stored.
	/// </summary>
	private BonusEffect Effect;
	
	public bool Upgraded = false;
	
	public SkillUpgrade(int id, int reqid, int req_level, int level, int price, string n, string d)
	{
		ID = id;
		ReqID = reqid;
		NeedLevel = req_level;
		Level = level;
		Price = price;
		Name = n;
		Description = d;
	}
	
	public void SetEffect(BonusEffect effect)
	{
		Effect = effect;
	}
	
	public BonusEffect GetEffect()
	{
		return Effect;
	}
}
