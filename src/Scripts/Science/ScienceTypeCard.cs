/*
 * Tile for one science category that reads its locked state from ScienceController each time it is
 * enabled. An unlocked tile shows its name with normal materials. A locked tile uses the
 * interface's disabled material and shows the required level. Press sends unlocked Battle,
 * General, Heroes or Stats tiles to the matching ScienceSelect handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScienceTypeCard : MonoBehaviour {

	public Image Back;
	public Image Icon;
	public ScienceType Science;
	public GameObject LockedState;
	public GameObject UnlockedState;
	public Text LevelLabel;
	public Text NameLabel;

	private bool Unlocked;

	void OnEnable () {
		// Unlocked is cached here, so Press and IsUnlocked reflect the state as it was at the last
		// enable.
		Unlocked = ScienceController.Instance.IsScienceUnlocked(Science);
		if (Unlocked) {
			Back.material = null;
			Icon.material = null;
			UnlockedState.SetActive(true);
			LockedState.SetActive(false);
			NameLabel.text = ScienceController.Instance.GetScienceName(Science);
		} else {
			Back.material = Interface.Instance.DisabledMaterial;
			Icon.material = Interface.Instance.DisabledMaterial;
			LockedState.SetActive(true);
			UnlockedState.SetActive(false);
			int level = ScienceController.Instance.GetScienceLevelLimit(Science);
			LevelLabel.text = level.ToString();
		}
	}

	public void Press () {
		if (Unlocked) {
			if (Science == ScienceType.Battle) {
				ScienceSelect.Instance.PressScienceSpells();
			} else if (Science == ScienceType.General) {
				ScienceSelect.Instance.PressScienceGeneral();
			} else if (Science == ScienceType.Heroes) {
				ScienceSelect.Instance.PressScienceSkill();
			} else if (Science == ScienceType.Stats) {
				ScienceSelect.Instance.PressScienceStats();
			}
		}
	}

	public bool IsUnlocked () {
		return Unlocked;
	}
}
