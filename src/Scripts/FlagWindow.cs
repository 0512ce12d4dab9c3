/*
 * Lets the player pick one of ten flags; SetFlag records the choice and moves the SelectImage
 * marker onto its button, and Next passes it to Player.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FlagWindow : MonoBehaviour {

	public GameObject SelectImage;
	public List<Button> ButtonList = new List<Button>();

	private int SelectedFlag = 1;

	// Use this for initialization
	void Start () 
	{
		SetFlag(1);
	}

	void OnEnable()
	{
		SetFlag(1);
	}

	public void SetFlag(int i)
	{

		SelectedFlag = i;
		UpdateWindow();
	}


	public void UpdateWindow()
	{
		// Flag 3 maps to ButtonList[2]; values outside 1 to 10 leave the marker where it was.
		if(SelectedFlag >= 1 && SelectedFlag <= 10 && SelectImage != null)
		{
			Button butt = ButtonList[SelectedFlag - 1];
			SelectImage.transform.position = butt.transform.position;
		}
	}

	public void Next()
	{
		Interface.Instance.CloseFlagWindow();
        Player.Instance.setHeroFlag(SelectedFlag);
        Debug.Log("Selected" + SelectedFlag);

        // A missing key reads as 0, so the tutorial starts.
        int Tutorial = PlayerPrefs.GetInt("TutorialProgress", 0);

        if (Tutorial == 0)
            TutorialController.Instance.StartTutorial();
    }

    public void Prev()
    {

    }
}
