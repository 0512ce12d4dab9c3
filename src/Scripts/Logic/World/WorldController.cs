using UnityEngine;

// The world of the current player: the islands and their cities, and the map events
public partial class WorldController : MonoBehaviour {
	public static WorldController Instance;
	public static int IslandID;
	public static int MaxIslandCount;
	public City CurrentCity;

	void Awake() {
		if (Instance == null) {
			Instance = this;
		}
	}

	void Start() {
		ServerController.OnStaticLoaded += UpdateIslandID;
		ServerController.OnEventsUpdate += ShowEvents;
	}

	public void SetCurrentCity(City city) {
		CurrentCity = city;
	}

	// A city of any island
	public City GetCity(int id) {
		for (int i = 1; Storage.Instance.GetIsland(i) != null; i++) {
			City city = Storage.Instance.GetIsland(i).GetCity(id);
			if (city != null) {
				return city;
			}
		}
		return null;
	}

	public int GetFirstCityID() {
		Island island = Storage.Instance.GetIsland(IslandID);
		return island.CityList.KeyAtIndex(0);
	}

	public int GetIslandCityCount() {
		return Storage.Instance.GetIsland(IslandID).CityList.Count;
	}

	// The id of the last city of the current island
	public int GetLastIslandID() {
		Island island = Storage.Instance.GetIsland(IslandID);
		return island.CityList.KeyAtIndex(island.CityList.Count - 1);
	}

	// The player's island, and how many islands there are
	public void UpdateIslandID() {
		IslandID = OnlineBuffer.Instance.CurrentUserData.island_id;
		MaxIslandCount = 0;
		while (Storage.Instance.GetIsland(MaxIslandCount + 1) != null) {
			MaxIslandCount++;
		}
	}
}
