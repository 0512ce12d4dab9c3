/*
 * Stores an edit mode and shows the matching panel: Simple shows SimplePanel, Admin shows
 * AdminPanel, and any other value only stores the mode and leaves both panels as they were.
 */
using UnityEngine;

public class ClanAdminButtons : MonoBehaviour {

    public GameObject SimplePanel;
    public GameObject AdminPanel;

    private EditMode CurrentMode;

    void Start ()
    {
	
	}
	
	public EditMode GetEditMode()
    {
        return CurrentMode;
    }



    public void SetMode(EditMode mode)
    {
        CurrentMode = mode;
        if (mode == EditMode.Simple)
        {
            SimplePanel.SetActive(true);
            AdminPanel.SetActive(false);
        }
        else if (mode == EditMode.Admin)
        {
            SimplePanel.SetActive(false);
            AdminPanel.SetActive(true);
        }
    }

}
