/*
 * Holds one quest's identity, group, reward amounts, gold and gem ranges, and the NPC entries
 * added through AddNPC. Active and InProgress are plain fields that other code sets.
 */
using System.Collections.Generic;


public class Quest
{
	public int ID = 0;

	public int DynamicID = 0;

	public int QuestGroupID = 0;
	public string Name = "";
	public string Description = "";

	public int GoldReward = 0;
	public int CrystalReward = 0;
	public int ExpReward = 0;
	public int ReputationReward = 0;
	public int QuestPoints = 0;
	public int MinGold = 0;
	public int MaxGold = 0;
	public int MinGems = 0;
	public int MaxGems = 0;

	public bool InProgress = false;

	public List<NPCStat> NPCList = new List<NPCStat>();

	public bool Active = false;

	public Quest(int id, int group_id, string name, string desc)
	{
		ID = id;
		QuestGroupID = group_id;
		Name = name;
		Description = desc;
	}

	public void AddNPC(NPCStat npc)
	{
		// Appends with no duplicate check, so adding the same NPCStat twice lists it twice.
		NPCList.Add(npc);
	}
}
