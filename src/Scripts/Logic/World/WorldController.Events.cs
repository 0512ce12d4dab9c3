using UnityEngine;

public partial class WorldController {
	public GameEvent GetEventWithType(TypeOfEvent type) { return null; }
	public GameEvent GetEventWithTime(TypeOfEvent type, int time) { return null; }
	public bool IsEventActive(int id) { return false; }
}
