/*
 * Card for one general upgrade at a branch and an index. Its look comes from SetColor: 0 is grey
 * and locked, 1 is open, and 2 is ready. SetActive marks the card as owned. Press shows the card
 * as ready when it is inactive and its index equals the branch's current progress in
 * ScienceController, and it records the press in selected. Reset then restores the look of a
 * pressed card.
 */
using UnityEngine;
using UnityEngine.UI;
using GameData;

public class UpgradeCard : MonoBehaviour {

	public Image BackImage;

	private ButtonState states;
	private int index;
	private int branch;
	private bool selected;
	private int ID;
	public bool Active;
	public int UpgradeIconID;
	public Image Icon;
	public Image Lock;
	private bool Loaded;

	private Color GreyColor = new Color (1f, 1f, 1f, 0.3f);
	private Color LightGreyColor = new Color(1f, 1f, 1f, 0.9f);

	public GeneralUpgrade CurrentUpgrade;

	private int number;

	public int Branch {
		get {
			return branch;
		} set {
			branch = value; 
		}
	}

	public int Index {
		get {
			return index;
		} set {
			index = value;
		}
	}

	void Awake () {
		Active = false;
	}

	void Update () {
	
	}

	void OnEnable () {
		UpdateInfo();
	}

	public void SetData (int branch, int index) {
		Index = index;
		Branch = branch;
		UpdateInfo();
		Loaded = true;
	}

	public void Press () {
		if (BackImage != null) {
			// Example: with a branch progress of 3, only the inactive card at index 3 turns ready.
			// Any press with a BackImage is still recorded as selected.
			if (!Active && index == ScienceController.Instance.GetBranchProgress(Branch)) {
				SetColor(2);
			}
			Debug.Log("Science ID" + CurrentUpgrade.ID);
			selected = true;
		}
	}

	public void ApplyGlow (Image im) {
		im.transform.SetParent(BackImage.transform);
		im.transform.localPosition = new Vector3(-4, 0, 0);
		im.gameObject.SetActive(true);
	}
	
	public void Reset () {
		// Only pressed cards are restored: active cards become open, the card at the current
		// progress becomes ready, and all others become grey.
		if (selected && BackImage != null) {
			if (Active) {
				SetColor(1);
			} else {
				int CurrentProgress = ScienceController.Instance.GetBranchProgress(branch);
				if (Index == ScienceController.Instance.GetBranchProgress(branch)) {
					SetNext();
				} else {
					SetColor(0);
				}
			}
			
			selected = false;
		}
	}

	public void SetActive (bool state) {
		Active = state;
		if (!state) {
			SetColor(0);
		} else {
			// A pressed card that becomes active stays shown as ready rather than open.
			if (selected) {
				SetColor(2);
			} else {
				SetColor(1);
			}
		}
	}

	public void SetNext () {
		SetColor(2);
	}

	private void SetColor(int number) {
		if (number == 0) {
			BackImage.sprite = ScienceGeneral.Instance.ButtonGrey;
			Icon.color = GreyColor;
			Lock.gameObject.SetActive(true);
			Lock.transform.localPosition = new Vector2(-5, 0);
		} else if (number == 1) {
			BackImage.sprite = ScienceGeneral.Instance.ButtonOpen;
			Icon.color = Color.white;
			Lock.gameObject.SetActive(false);
		} else if (number == 2) {
			BackImage.sprite = ScienceGeneral.Instance.ButtonReady;
			Icon.color = LightGreyColor;
			Lock.gameObject.SetActive(false);
		}
	}

	public void SetType (int i) {
		// Only 0 and 1 are stored in number; any other value keeps the previous one.
		if (i == 0) {
			number = 0;
		} else if (i == 1) {
			number = 1;
		}
	}

	public void UpdateInfo () {
	}
}
