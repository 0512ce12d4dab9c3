/*
 * A stat branch keeps StatUpgrade entries by ID in insertion order and records Progress as the
 * furthest position reached.
 */
using System;
using UnityEngine;

public class StatBranch
{
	public int ID = 0;
	public string Name = "";
	public string Description = "";
	public int Progress = 0;
	public int NeedLevel = 0;
	public float TotalBonus = 0;
	public float OpponentBonus =0;

	public IndexedDictionary UpgradeList = new IndexedDictionary();

	public StatBranch (int id, int req_lvl, string n, string d)
	{
		ID = id;
		Name = n;
		Description = d;
		NeedLevel = req_lvl;
	}

	public void AddUpgrade(StatUpgrade upgrade)
	{
		UpgradeList.Add(upgrade.ID, upgrade);
	}

	public StatUpgrade GetUpgrade(int index)
	{
		// An out-of-range index logs a message and returns null instead of throwing.
		if (index >= 0 && index < UpgradeList.Count)
		{
			return (StatUpgrade)UpgradeList.ElementAtIndex(index);
		} else
		{
			Debug.Log("No element at this stat index");
			return null;
		}
	}

	public StatUpgrade GetUpgradeByID(int id)
	{
		if (UpgradeList.ContainsKey(id))
		{
			return (StatUpgrade)UpgradeList[id];
		}
		return null;
	}

	public bool UpdateBranchProgress(int upgrade_id)
	{
		
		
		if (UpgradeList.ContainsKey(upgrade_id))
		{
			int index = UpgradeList.IndexOf(upgrade_id);
			// Progress is 1-based and only grows: marking the third upgrade sets it to 3, and
			// marking the first afterwards leaves it at 3.
			index++;

			if (index > Progress)
			{
				Progress = index;
			}
			return true;
		} else
		{
			return false;
		}
	}
}
