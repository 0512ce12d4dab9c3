/*
 * Defines plain data for a branch of battle skills, the skills in it and the spell figures each
 * skill carries. A branch component holds its skills in an IndexedDictionary keyed by skill ID, so
 * callers can fetch a skill either by that ID or by its position.
 */
using System;
using UnityEngine;

public class BattleScienceBranch : MonoBehaviour 
{

    public string SpellName;
    public int BranchID;
    public string DescLeftShort;
    public string DescLeftLong;
    public string DescRightShort;
    public string DescRightLong;
    public int NeedLevel;
    public int Level;
    public IndexedDictionary SkillList = new IndexedDictionary();
    public int Choice;
    public int DynamicID;

    public void AddSkill(BattleScienceSkill skill)
    {
        SkillList.Add(skill.ID, skill);
    }
    /// <summary>
    /// Returns null, not an exception, when no skill has this ID.
    /// </summary>
    public BattleScienceSkill GetSkill(int key)
    {
        BattleScienceSkill result = null;
        if (SkillList.ContainsKey(key))
        {
            result = (BattleScienceSkill)SkillList[key];
        }

        return result;
    }
    public bool HasSkill(int id)
    {
        return SkillList.ContainsKey(id);
    }
    /// <summary>
    /// Looks a skill up by position; any index outside 0 to Count-1, negatives included, yields
    /// null.
    /// </summary>
    public BattleScienceSkill GetSkillByIndex(int index)
    {
        if(index >= 0 && index < SkillList.Count)
        {
            return ((BattleScienceSkill)SkillList.ElementAtIndex(index));
        }
        return null;
    }
}

public class BattleScienceSkill
{
    public int ID;
    public int DynamicID;

   

    public int Level;
    public int NeedLevel;
    public int NeedDust;
    public int NeedUpgradeID;
    public int BranchID;

    public string Description;

    public SpellStats Spell1;
    public SpellStats Spell2;



}


public class SpellStats
{
    public int ActivationPrice;
    public int Damage;
    public int TargetNumber;

    /// <summary>
    /// Stores the three values as given, with no range checks.
    /// </summary>
    public SpellStats(int activation_price,int damage,int targets)
    {
        ActivationPrice = activation_price;
        Damage = damage;
        TargetNumber = targets;

    }

}
