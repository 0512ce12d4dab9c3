using UnityEngine;

// The world of the current player: islands, cities and map events
public class WorldController : MonoBehaviour {
	public static WorldController Instance;
	public static int IslandID;
	public static int MaxIslandCount;
	public City CurrentCity;

	void Awake() {
		if (Instance == null) {
			Instance = this;
		}
	}

	public void SetCurrentCity(City city) { CurrentCity = city; }
	public City GetCity(int id) { return null; }
	public int GetFirstCityID() { return 0; }
	public int GetIslandCityCount() { return 0; }
	public int GetLastIslandID() { return 0; }
	public void UpdateIslandID() { }
	public GameEvent GetEventWithType(TypeOfEvent type) { return null; }
	public GameEvent GetEventWithTime(TypeOfEvent type, int time) { return null; }
	public bool IsEventActive(int id) { return false; }
}
