/*
 * Represents a world event on the map. Pressing an Exchange event stores it in MainController and
 * opens the trade window. Pressing a Siege event loads the event's NPCs as opponents, sets an
 * Event battle with the event's gold and crystal reward, and starts the fight. SetEvent must run
 * before any press.
 */
using System;
using UnityEngine;


public class EventObject : MapObject 
{
	public TypeOfEvent Type;
	public int EventID;

	private GameEvent CurrentEvent;

	public override void OnPress()
	{
		if (Type == TypeOfEvent.Exchange)
		{
			MainController.SelectedEventID =  EventID;
			MainController.CurrentEvent = CurrentEvent;
			Interface.Instance.OpenTradeWindow();
		}
		else if (Type == TypeOfEvent.Siege)
		{
			// A siege cannot start with an empty team; a message is shown instead.
			if (Player.Instance.getTeamCount() <= 0)
			{
				Interface.Instance.ShowNotHeroesMessage();
				return;
			}
			MainController.CurrentEvent = CurrentEvent;
			OnlineBuffer.Instance.LoadNPCHeroes(CurrentEvent.NPCList);
			MainController.CurrentBattle = BattleType.Event;
			MainController.SetBattleReward(new Reward() { Gold = CurrentEvent.GoldReward, Crystals = CurrentEvent.CrystalReward });
			Interface.Instance.ToBattle();
		}
	}

	public void SetEvent(GameEvent  data)
	{
		CurrentEvent = data;

		EventID = data.DynamicID;
	}
	
	public void Remove()
	{
		gameObject.SetActive(false);
		Storage.DestroyThis(gameObject);
	}
}
