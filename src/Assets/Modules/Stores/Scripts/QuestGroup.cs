/*
 * Groups quests under one reputation pool and lets callers cycle through the active ones.
 * GetQuestCount rebuilds ActiveQuest from each quest's Active flag, and GetFirst, GetNext and
 * GetPrev walk that list of IDs through getQuest, so GetQuestCount must run before navigating.
 * RefreshActive clears both the flags and the list. A group is complete once Reputation reaches
 * MaxReputation, and IsUnlocked checks that for the required group through BalanceController.
 */
using System;
using System.Collections.Generic;

public class QuestGroup
{
	public int ID = 0;
	public int requiredGroupID = 0;
	public string Name = "";

	public string Description = "";

	public int MaxReputation = 0;

	public int Reputation = 0;

	public int AvaliableCount = 0;

	public int DynamicID = 0;

	public bool Active = false;

	public int GenerationMin = 0;
	public int GenerationMax = 0;

	public List<Quest> QuestList = new List<Quest>();
	public List<int> ActiveQuest = new List<int>();
	public QuestGroup(int id, int reqID, int maxRep, string n, string d)
	{
		ID = id;
		requiredGroupID = reqID;
		Name = n;
		Description = d;
		MaxReputation = maxRep;
	}

	public void AddQuest(Quest quest)
	{
		QuestList.Add(quest);
	}

	public Quest GetFirst()
	{
		// Throws if ActiveQuest is empty, as after an inactive GetQuestCount or a RefreshActive.
		int questID = ActiveQuest[0];
		return getQuest(questID);
	}

	public Quest GetNext(int key)
	{
		int index = ActiveQuest.IndexOf(key);

		// An unknown key counts as position 0, so GetNext returns the second active quest.
		if (index < 0)
		{
			index = 0;
		}

		if (index >= 0)
		{
			index += 1;
			if (index < ActiveQuest.Count)
			{
				int questID = ActiveQuest[index];
				return getQuest(questID);
			} else
			{
				// Past the end wraps to the start: with three active IDs, the key at position 2
				// gives position 0.
				int questID = ActiveQuest[0];
				return  getQuest(questID);
			}

		}
		return null;
	}

	public Quest GetPrev(int key)
	{
		int index = ActiveQuest.IndexOf(key);
		
		if (index < 0)
		{
			index = 0;
		}
		
		if (index >= 0)
		{
			index -= 1;
			if (index >= 0)
			{
				int questID = ActiveQuest[index];
				return getQuest(questID);
			} else
			{
				// Before the start wraps to the last entry, which is also where an unknown key
				// lands.
				index = ActiveQuest.Count - 1;
				int questID = ActiveQuest[index];
				return getQuest(questID);
			}
			
		}
		return null;
	}


	public Quest getQuest(int id)
	{
		int index = IndexOfQuest(id);

		if (index >= 0)
		{
			return QuestList[index];
		}

		return null;
	}

	int IndexOfQuest(int id)
	{
		foreach (Quest q in QuestList)
		{
			if (q.ID == id)
			{
				return QuestList.IndexOf(q);
			}
		}
		return -1;
	}

	public int GetQuestCount()
	{
		// The list is emptied even for an inactive group, which returns 0 without touching
		// AvaliableCount.
		ActiveQuest = new List<int>();
		if (Active == false)
		{
			return 0;
		}
		AvaliableCount = 0;
		foreach (Quest q in QuestList)
		{
			if (q.Active == true)
			{
				AvaliableCount++;
				ActiveQuest.Add (q.ID);
			}
		}
		return AvaliableCount;
	}

	public void RefreshActive()
	{
		foreach (int questID in ActiveQuest)
		{
			Quest q = getQuest(questID);
			if (q != null)
			{
				q.Active = false;
			}
		}
		ActiveQuest.Clear();
	}



	public void addReputation(int amount)
	{
		if (amount > 0)
		{
			Reputation += amount;
		}
	}

	public bool IsUnlocked()
	{
		bool result = false;

		if (requiredGroupID > 0)
		{
			QuestGroup group = BalanceController.Instance.GetQuestGroup(requiredGroupID);
			if (group != null && group.isComplete())
			{
				result = true;
			}
		} else
		{
			result = true;
		}

		return result;
	}

	public bool isComplete()
	{
		if (Reputation >= MaxReputation)
		{
			return true;
		}
		return false;
	}


}
