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
