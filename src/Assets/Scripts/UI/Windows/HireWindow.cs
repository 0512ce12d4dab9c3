/*
 * Horizontal scrolling list of hire types built on MemberList. Start sets the layout (start
 * vector, card spacing, four visible cards, right offset), subscribes OnMemberSelect, and loads
 * one card per hire type counted by BalanceController. OnEnable reloads the list and resets the
 * selection. Selecting an unlocked card starts a hire when the player has enough gold. Scrolling
 * is disabled while the tutorial runs.
 */
using UnityEngine;

public class HireWindow : MemberList {

    /// <summary>
    /// Offset size between icons of neighbors
    /// </summary>
    public Vector3 Left = new Vector3(0, 83, 0);
    public float CardOffset = 44;
    public float RightOffset = 10;
	public Color SelectedColor;
	public static HireWindow Instance;
	int VisibleMembers = 4;
	/// <summary>
	/// The default of 15 is replaced by GetHireCount in Start and again in OnEnable.
	/// </summary>
	int HireCount=15;
    // Use this for initialization

	void Awake() {
		if (Instance == null) {
			Instance=this;
		}
	}
    void Start() {
		HireCount =BalanceController.Instance.GetHireCount();
		OnSelect += OnMemberSelect;
		SetParametersHorizontal( Left,  CardOffset,  VisibleMembers);
		SetRightOffset( RightOffset);
		UpdateList ();
		UpdateWindow();
		if(TutorialController.InProgress){
			DisableScroll();
		}

    }

    void OnEnable() {
		HireCount =BalanceController.Instance.GetHireCount();
        UpdateList();
        UpdateWindow();
		ResetAll();
    }

    private void UpdateList() {

       
        int member_count = HireCount;

        Load(member_count);
       

    }

    /// <summary>
    /// Disables scrolling of information cards.
    /// </summary>
    public void DisableScroll() {
        SlideArea.enabled = false;
    }

    public void EnableScroll() {
        SlideArea.enabled = true;
    }



    public void UpdateWindow() {

    }
    public void OnScroll(Vector2 dir) {
        OnScroll(dir, HireCount);
    }

    public void OnMemberSelect(ListMember member) {
		// The cast assumes every member of this list is a HireCard.
		HireCard c=((HireCard)member);
		if(c.IsUnlocked()){
			StartHiring(c.CurrentHire); 	
		}
		else{
			Debug.Log("Locked");
		}

    }
	public void StartHiring(HireStat SelectedType) {
	
		// With too little gold nothing happens. Otherwise HireLocation is stored and the window
		// closed before StartHire runs.
		if (SelectedType.SearchPrice  <= Player.Instance.Gold) {
			MainController.Instance.HireLocation = SelectedType.ID;
			Interface.Instance.closeHireWindow();
			
			MainController.Instance.StartHire(SelectedType.ID);
			// The tutorial advances only when it is running and on step 9.
			if(TutorialController.InProgress && TutorialController.Step==9){
				TutorialController.Instance.FinishStep(9);
			}
		} 

	}

	public void CloseWindow() {
		Interface.Instance.closeHireWindow ();

	}

}
