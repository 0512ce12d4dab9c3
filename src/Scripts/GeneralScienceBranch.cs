/*
 * Holds one science branch and its upgrades. Progress records how far into the branch's upgrade
 * list learning has reached.
 */
using UnityEngine;

public class GeneralScienceBranch {
	public int ID;
	public string Name;
	public string Description;
	public int Progress;
	public int ReqLevel;
	IndexedDictionary UpgradeList = new IndexedDictionary();

	public GeneralScienceBranch(int id, string n, string d, int req_level)
	{
		ID = id;
		Name = n;
		Description = d;
		ReqLevel = req_level;
	}

	public int GetCount()
	{
		return UpgradeList.Count;
	}

	public void AddUpgrade(GeneralUpgrade up)
	{
		up.BranchID = ID;
		UpgradeList.Add(up.ID, up);
	}

	public void TryUpdateProgress(int skill_id)
	{
		int index = UpgradeList.IndexOf(skill_id);
		// Progress only grows. If upgrades sit at positions 0, 1 and 2, learning the one at
		// position 1 sets Progress to 2, and learning position 0 afterwards leaves it at 2.
		if (index+1 > Progress)
		{
			Progress = index + 1;
		}
	}

	public GeneralUpgrade GetUpgradeByIndex(int index)
	{
		return (GeneralUpgrade)UpgradeList.ElementAtIndex(index);
	}

	public GeneralUpgrade GetUpgrade(int ID)
	{
		if (UpgradeList.ContainsKey(ID))
		{
			return (GeneralUpgrade)UpgradeList[ID];
		}

		return null;
	}
}
