/*
 * Describes one event with its rewards, difficulty and state flags, along with the NPCs gathered
 * through AddNPC.
 */
using UnityEngine;

public class GameEvent
{
	public int ID;
	public int DynamicID;
	public int EventTypeID;
	public int EventGenerationTime;
	public int Difficulty;
	public int ExchangeLimit;

	public string EventName;
	public string EventDesc;
	public int GoldReward;
	public int CrystalReward;
	public bool Active;
	public bool Performed;

	public System.Collections.Generic.List<NPCStat> NPCList = new System.Collections.Generic.List<NPCStat>();

	/// <summary>
	/// Only ID and Difficulty are set here, so Active and Performed start false.
	/// </summary>
	public GameEvent(int static_id, int difficulty)
	{
		ID = static_id;
		Difficulty = difficulty;
	}
	
	public TypeOfEvent GetEventType()
	{
		return (TypeOfEvent)EventTypeID;
	}
	
	public void AddNPC(NPCStat npc)
	{
		NPCList.Add(npc);
	}
}
