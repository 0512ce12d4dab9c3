/*
 * Window with strength, agility and wisdom stat cards, refreshed when enabled and on each server
 * science update while it is active in the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatScienceWindow : MonoBehaviour {
	
	public StatCard StrSkill;
	public StatCard AgilSkill;
	public StatCard WisdomSkill;
	
	void Start () {
		ServerController.OnScienceUpdate += OnServerUpdate;
	}

	void OnServerUpdate() {
		// Unity reports a destroyed component as null, so the refresh is skipped after
		// destruction.
		if (this != null && this.gameObject.activeInHierarchy) {
			UpdateWindow();
		}
	}
	
	void Update () {
		
	}
	
	void OnEnable () {
		UpdateWindow();
	}
	
	void UpdateWindow () {
		StrSkill.UpdateInfo();
		AgilSkill.UpdateInfo();
		WisdomSkill.UpdateInfo();
	}
	
	public void Close () {
		Interface.Instance.CloseStatSciece();
	}
}
