using System.Collections.Generic;
using UnityEngine;

// The main scene's interface, hidden while a battle is shown
public class StaticContent : MonoBehaviour {
	public static StaticContent Instance;
	public List<GameObject> Content = new List<GameObject>();

	void Awake() {
		if (Instance == null) {
			Instance = this;
		}
	}

	public void ShowInterface(bool show) {
		foreach (GameObject obj in Content) {
			obj.SetActive(show);
		}
	}
}
