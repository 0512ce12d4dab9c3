// Stand-in for the Facebook sign-in service: nobody is signed in here. Compiled into the game.
using UnityEngine;

public class SocialManager {
	private static SocialManager instance;

	public static SocialManager GetInstance() {
		if (instance == null) {
			instance = new SocialManager();
		}
		return instance;
	}

	public bool IsLoggedInFB() {
		return false;
	}

	public void LoginToFB() {
		Debug.Log("Facebook sign-in is not available");
	}
}
