/*
 * Gives the UI a single access point to the quest groups held by BalanceController, and tracks the
 * chosen faction, its current quest and the selected quest. SetFraction uses the faction number as
 * the group ID and picks that group's first quest. Reputation values are turned into tiers by
 * comparing them with each group's maximum.
 */
using UnityEngine;

public class QuestController : MonoBehaviour
{
	public static QuestController Instance;

	public int currentFraction;
	public int currentQuestID;
	public int CurrentQuestDynamicID;

	/// <summary>
	/// The first instance to wake becomes Instance. Later copies leave it unchanged.
	/// </summary>
	void Awake()
	{
		if(Instance == null)
		{
			Instance = this;
		}
	}

	public int SelectedQuest
	{
		get{return this.CurrentQuestDynamicID;}
		set{this.CurrentQuestDynamicID = value;} 
	}

	/// <summary>
	/// Returns the time left until the next quest point, on a repeating cooldown. For example, with
	/// 250 elapsed and a cooldown of 100, 250 % 100 = 50, so 100 - 50 = 50 is left. At an exact
	/// multiple of the cooldown it returns the full cooldown.
	/// </summary>
	public int GetQuestTimer()
	{
		int value = 0;
		value = OnlineBuffer.ServerTime - OnlineBuffer.Instance.LastQuestPointTime;
		value %= BalanceController.QuestPointCooldown;
		value = BalanceController.QuestPointCooldown - value; 
		return value;
	}

	public int getQuestCount (int group_id){
		QuestGroup group = BalanceController.Instance.GetQuestGroup (group_id);
		if (group != null) {
			return group.GetQuestCount ();
		} 
		return 0;
	}

	public int GetGroupCount ()
	{
		return BalanceController.Instance.QuestGroupList.Count;
	}

	/// <summary>
	/// The faction number is also the group ID. getFirstQuest returns null for an unknown group, so
	/// the group must exist before this is called.
	/// </summary>
	public void SetFraction (int fraction){
		currentFraction =fraction;
		currentQuestID = getFirstQuest(fraction).ID;
		Debug.Log ("Quest id "+currentQuestID);
	}

	public Quest getFirstQuest(int group_id)
	{
		if(BalanceController.Instance.QuestGroupList.ContainsKey(group_id))
		{
			Debug.Log("Get First Quest");
			Quest result = BalanceController.Instance.QuestGroupList[group_id].GetFirst();
			Debug.Log("first quest"+result.Name);
			return result;
		}
		return null;
	}

	/// <summary>
	/// Unlike getQuest, this and getPrev do not check the group, so the group ID must be valid.
	/// </summary>
	public Quest getNext(int quest_id, int group_id)
	{
		QuestGroup group =  BalanceController.Instance.GetQuestGroup (group_id);
		Quest result = group.GetNext (quest_id);		
		return result;
	}

	public Quest getPrev (int quest_id, int group_id)
	{
		QuestGroup group = BalanceController.Instance.GetQuestGroup (group_id);
		Quest result = group.GetPrev (quest_id);
		return result;
	}

	public Quest getQuest(int group_id, int id)
	{
		if(BalanceController.Instance.QuestGroupList.ContainsKey(group_id))
		{
			Quest result = BalanceController.Instance.QuestGroupList[group_id].getQuest(id);
			return result;
		}
		return null;
	}	

	/// <summary>
	/// Returns 0 when currentFraction does not match a group.
	/// </summary>
	public int GetCurrentReputation()
	{
		QuestGroup group = BalanceController.Instance.GetQuestGroup(this.currentFraction);
		if(group != null) {		
			return group.Reputation;
		}
		return 0;
	}	

	/// <summary>
	/// Sets the tier by the share of the group's maximum: below 0.1 is Neutral, below 0.5 is
	/// Friendly, below 1.0 is Respect, and anything else is Honorable. For example, 50 of 200 is
	/// 0.25, which gives Friendly. With a maximum of 0, float division gives Infinity or NaN, and
	/// either one falls through to Honorable.
	/// </summary>
	public Enums.Reputation getReputation (int reputation, int group_id)
	{
		QuestGroup group = BalanceController.Instance.GetQuestGroup (group_id);
		if (group == null) {
			return Enums.Reputation.Neutral;
		}

		int maxReput = group.MaxReputation;		
		float percent = ((float)reputation) / ((float)maxReput);
		Enums.Reputation result = Enums.Reputation.Neutral;
		if (percent < 0.1f) {
			result = Enums.Reputation.Neutral;
		} else if (percent < 0.5f) {
			result = Enums.Reputation.Friendly;
		} else if (percent < 1.0f) {
			result = Enums.Reputation.Respect;
		} else {
			result = Enums.Reputation.Honorable;
		}
		return result;
	}
}
