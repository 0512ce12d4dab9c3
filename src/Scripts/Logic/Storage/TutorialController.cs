/*
 * Runs a numbered, step-by-step tutorial overlay. StartTutorial shows the overlay and opens step
 * 1. BeginStep shows only the window and backdrop whose Code matches the step number, then
 * performs set-up for particular steps. FinishStep either advances to the next step, hides the
 * overlay at steps 5, 6 and 13, or ends the tutorial when the step number equals the window count.
 * Some steps change shared scene state, such as panel layer, camera and hero pause, and a later
 * step undoes each change.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TutorialController : MonoBehaviour
{

    public static TutorialController Instance;
    public List<TutorialWindow> TutorialBack;
    public List<TutorialWindow> TutorialWindows;
    public GameObject AllTutorial;
    /// <summary>
    /// Static flags read by other code: InProgress is true from StartTutorial until FinishAll, and
    /// Step holds the step most recently begun.
    /// </summary>
    public static bool InProgress;
    public static int Step = 0;

    public Canvas TutorialCanvas;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    void Start()
    {
        // The overlay starts hidden until StartTutorial or BeginStep turns it on.
        AllTutorial.SetActive(false);
    }


    public void FinishStep(int number) {


        Debug.Log("Finish Step: " + number);
        try
        {
            // Step numbers of 0 or below are ignored.
            if (number > 0)
            {
                // The last step is the one whose number equals the number of tutorial windows, so
                // adding or removing a window changes which step ends the tutorial.
                if (number == TutorialWindows.Count)
                {
                    FinishAll();
                }
                else
                {
                    // At steps 5, 6 and 13 the overlay is hidden without beginning the next step,
                    // so the tutorial waits until BeginStep is called again.
                    if (number == 5 || number == 6 || number == 13)
                    {
                        AllTutorial.SetActive(false);
                    }
                    else
                    {
                        BeginStep(number + 1);
                    }
                }

                if (number == 2)
                {
                    // Undoes the ToFrontLayer call made when step 2 began.
                    ManagePanel.Instance.ToDefaultLayer();
                }
                if (number == 6)
                {
                    AllTutorial.SetActive(false);
                    // Resumes the heroes paused when step 6 began.
                    FightController.Instance.PauseHeroes(false);
                }

                if (number == 13)
                {
                    AllTutorial.SetActive(false);

                }
                // These actions also run after FinishAll if the step number happens to equal the
                // window count.
                if (number == 20)
                {
                    Interface.Instance.CloseAllWindows();
                    Interface.Instance.ShowLeagueList();
                }
                if (number == 23)
                {
                    Interface.Instance.CloseAllWindows();
                    Interface.Instance.SetStatusMode(0);
                }
            }
        }
        catch (Exception) { Debug.Log("Exception when finish tutorial step"); }
    }

    public void FinishAll() {
        InProgress = false;
        // Stores 25 as the saved tutorial progress.
        PlayerPrefs.SetInt("TutorialProgress", 25);
        AllTutorial.SetActive(false);

        // Re-enables the map scrolling that StartTutorial disabled. The quest and hire windows are
        // re-enabled only if they exist.
        MapController.Instance.EnableScroll();
        if (QuestWindow.Instance != null) {
            QuestWindow.Instance.EnableScroll();
        }
        if (HireWindow.Instance != null) {
            HireWindow.Instance.EnableScroll();
        }
    }

    public void StartTutorial() {
        InProgress = true;
        AllTutorial.SetActive(true);
     
        BeginStep(1);
        if (MapController.Instance != null)
        {
            MapController.Instance.DisableScroll();
        }

       
    }
    public void BeginStep(int number) {
        
        Step = number;
        // Every window is toggled, so at most the windows whose Code equals the step number stay
        // visible.
        foreach(TutorialWindow window in TutorialWindows)
        {
            if (window.GetComponent<TutorialWindow>().Code == number) {
                window.gameObject.SetActive(true);
            }
            else {
                window.gameObject.SetActive(false);
            }
        }
        foreach (TutorialWindow window in TutorialBack) {
			if (window.GetComponent<TutorialWindow>().Code == number) {
				window.gameObject.SetActive(true);
			} else {
				window.gameObject.SetActive(false);
			}
		}
        AllTutorial.SetActive(true);
        if (number == 2) {
            ManagePanel.Instance.ToFrontLayer();
        }
        if (number == 4) {
            MapController.Instance.MoveToFirstCity();
        }
        if (number == 6)
        {
            // Step 6 takes place over the fight view, so the canvas renders with the fight camera;
            // step 7 switches it back to the main camera.
            TutorialCanvas.worldCamera = FightController.CurrentCamera;
            FightController.Instance.PauseHeroes(true);
        }
        if (number == 7) {
            TutorialCanvas.worldCamera = Camera.main;
        }
    }

	
	
}
