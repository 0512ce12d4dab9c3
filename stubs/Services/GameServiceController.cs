// Stand-in for the Google Play Games sign-in and achievements service: no platform user signs in
// here, so no achievement is reported. Compiled into the game.
using System;
using UnityEngine;

[Serializable]
public class GameServiceController {
	private static GameServiceController instance;
	public AchievementsManager manager = new AchievementsManager();

	public static GameServiceController GetInstance() {
		if (instance == null) {
			instance = new GameServiceController();
		}
		return instance;
	}

	public void StartConnection() {
		Debug.Log("Game services are not available");
	}

	public class AchievementsManager {
		public void UpdateAchievement(AchievmentType type) {
			UpdateAchievement(type, 1);
		}

		public void UpdateAchievement(AchievmentType type, int steps) {
			Debug.Log("Achievement not reported (no game services): " + type + " +" + steps);
		}
	}
}
