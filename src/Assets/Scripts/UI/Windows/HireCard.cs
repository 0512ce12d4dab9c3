/*
 * One card in the hire-type list. UpdateInfo loads the HireStat at this card's Index from
 * BalanceController and asks ScienceController whether it is unlocked. It then switches between
 * unlocked and locked visuals, naming the required science when locked. MakeSelected and MakeReset
 * tween the card's Image colour to HireWindow's SelectedColor or back to white. Start sets the
 * icon from Storage.
 */
using UnityEngine;
using UnityEngine.UI;

public class HireCard : ListMember {
    public Text NameLabel;
    public
        Text QualityLevel;
	public Text SearchCost;
    public HireStat CurrentHire;

    public Image Icon;
    public Image Back;
    public GameObject LockedState;
    public GameObject UnlockedState;
	public Text NeedScienceLabel;
	/// <summary>
	/// Read by HireWindow through IsUnlocked to decide whether selecting the card starts a hire.
	/// </summary>
	bool Unlocked;

    public override void MakeSelected() {
        Image m_Image = GetComponent<Image>();
        GoTweenConfig cfg=new GoTweenConfig().colorProp("color",HireWindow.Instance.SelectedColor,false);
		
		Go.to(m_Image,0.3f,cfg);
    }

    public override void SetType(int i) {

    }

    void Start() {


        // Index is 0-based while icon IDs start at 1, so Index 0 loads icon 1. A null sprite keeps
        // the existing icon.
        int icon_id = Index+1;
        Sprite IconSprite = Storage.Instance.GetHireIcon(icon_id);
        if (IconSprite != null) {
            Icon.sprite = IconSprite;
            Icon.SetNativeSize();
        }

    }

    public override void MakeReset() {
        Image m_Image = GetComponent<Image>();
        GoTweenConfig cfg = new GoTweenConfig().colorProp("color", Color.white, false);
        Go.to(m_Image, 0.1f, cfg);

    }

	public bool IsUnlocked(){
		return Unlocked;
	}
    public override void UpdateInfo() {
        HireStat hire = BalanceController.Instance.GetHireByIndex(Index);
        CurrentHire = hire;

		// With no HireStat at this Index, nothing on the card changes and Unlocked keeps its
		// previous value.
		if (CurrentHire !=null) {
						GeneralUpgrade science=null;
						if (ScienceController.Instance.IsHireUnlocked (hire.ID, out science)) {
								Unlocked = true;
								// A null material returns the images to the default UI rendering;
								// locked cards share Interface's DisabledMaterial.
								Back.material = null;
								Icon.material = null;
								UnlockedState.SetActive (true);
								LockedState.SetActive (false);
						} else {
							Unlocked=false;
						    Back.material =Interface.Instance.DisabledMaterial;
							Icon.material =Interface.Instance.DisabledMaterial;
							UnlockedState.SetActive (false);
							LockedState.SetActive (true);
							// The science name is written only when the lock check supplied one;
							// otherwise the label keeps its old text.
							if(science!=null){
								string ScienceName = TextController.Instance.getText(science.Name);
								NeedScienceLabel.text=ScienceName;
							}
						}
								// Price, name and type text are filled whether the card is locked
								// or not.
								SearchCost.text = CurrentHire.SearchPrice.ToString ();
						NameLabel.text = TextController.Instance.getText (CurrentHire.Name).ToUpper ();
						QualityLevel.text = "Hire Type" + CurrentHire.ID;

				}

    }


}
