using System.Collections.Generic;
using UnityEngine;

public partial class WorldController {
	// The events on the player's map by their id (OnlineBuffer.ParseEvents)
	public Dictionary<int, GameEvent> Events = new Dictionary<int, GameEvent>();

	public GameEvent GetEventWithType(TypeOfEvent type) {
		foreach (GameEvent e in Events.Values) {
			if (e.GetEventType() == type && IsEventActive(e.DynamicID)) {
				return e;
			}
		}
		return null;
	}

	// The event of a type made at the given time (a city's revolt time)
	public GameEvent GetEventWithTime(TypeOfEvent type, int time) {
		foreach (GameEvent e in Events.Values) {
			if (e.GetEventType() == type && e.EventGenerationTime == time && IsEventActive(e.DynamicID)) {
				return e;
			}
		}
		return null;
	}

	public bool IsEventActive(int id) {
		GameEvent e;
		return Events.TryGetValue(id, out e) && e.Active && !e.Performed;
	}

	// The map shows the active events and drops the others (ServerController.OnEventsUpdate)
	void ShowEvents() {
		MapController.Instance.RefreshEvents();
		foreach (GameEvent e in Events.Values) {
			if (IsEventActive(e.DynamicID) && !MapController.Instance.IsEventOnMap(e.DynamicID)) {
				MapController.Instance.CreateEvent(e);
			}
		}
	}
}
