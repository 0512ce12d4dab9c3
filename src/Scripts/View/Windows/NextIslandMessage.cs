/*
 * Window offering the move to the next island: a sound plays each time it is enabled, it stays
 * open until Go or Close, and Go asks the server for the following island.
 */
using UnityEngine;
using UnityEngine.UI;

public class NextIslandMessage : WarningWindow
{
	public Text Label;

	// Use this for initialization
	void Start ()
	{
		AutoHide = false;
	}

	public void SetInfo(string message)
	{
		Label.text = message;
	}

	void OnEnable()
	{
		SoundController.Instance.PlaySound("NewIsland");
	}
	public void Go()
	{
		
		// At island 3 of 5 this requests island 4; at the last island it only logs, and the window
		// closes either way.
		if (WorldController.IslandID < WorldController.MaxIslandCount)
		{
			ServerController.Instance.SetIsland(WorldController.IslandID + 1); 
		}
		else
		{
			Interface.Instance.DebugOutToConsole(0, "This is Last Island");
		}
		Close();
		
	}
	public void Close()
	{
		Interface.Instance.CloseMessageWindow((int)Enums.Windows.NextIsland);
	}
}
