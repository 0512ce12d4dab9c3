/*
 * Handles the science selection menu's buttons: each press closes the menu through the shared
 * Interface singleton, then opens the matching science panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScienceSelect : MonoBehaviour {
	public static ScienceSelect Instance;

	void Awake(){
		// Only the first instance to wake is stored; later copies stay active but are never
		// referenced.
		if (Instance == null) {
						Instance = this;		
				}
	}

	public void PressScienceStats(){
		Interface.Instance.CloseScienceSelect ();
		Interface.Instance.OpenStatScience ();
	}

	public void PressScienceGeneral(){
		Interface.Instance.CloseScienceSelect ();
		Interface.Instance.OpenScienceGeneral ();
	}

	public void PressScienceSkill(){
		Interface.Instance.CloseScienceSelect ();
		Interface.Instance.OpenScienceSkills ();
	}

	public void PressScienceSpells(){
		Interface.Instance.CloseScienceSelect ();
		// The spells button opens the battle science panel.
		Interface.Instance.OpenBattleSciece ();
	}

	public void CloseWindow(){
		Interface.Instance.CloseScienceSelect ();		
	}
}
