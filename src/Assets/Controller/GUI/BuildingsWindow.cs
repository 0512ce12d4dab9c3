/*
 * Drives the buildings panel for the currently selected city, showing the building count against
 * that city's limit, a progress bar, the tax amount and a countdown until taxes can be collected
 * again. Next and Prev step through city IDs to the nearest captured city that still has room to
 * build. Build sends a server request only while the count shown is below the limit. Refreshes
 * come from the server building-update event, from navigation, and from enabling the window. A
 * repeating once-per-second invoke keeps the tax timer current while the window is active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuildingsWindow : MonoBehaviour 
{
	/// <summary>
	/// Default limit only; UpdateWindow replaces it with the current city's maximum each time it
	/// refreshes.
	/// </summary>
	private int MAX_BUILDING = 6;
	
	/// <summary>
	/// Assigned in Awake, so the most recently awakened instance is the one returned.
	/// </summary>
	public static BuildingsWindow Instance { get; private set;}

	public BuildingsPanel panel;
	public ColorBar progressBar;
	public Button collectButton;
	public Text collectedText;
	public Text taxesText;
	public Text CollectLabel;
	public Text TaxTimer;
	public Text CityName;

	public Sprite greenSprite;
	public Sprite greySprite;
	
	private int currentMaxBuilding;
	private int constructedBuilding;

	private City CurrentCity;
	
	private void Start()
	{
		ServerController.OnBuildingUpdate += UpdateWindow;
		MainController.OnTaxesChanged += UpdateTaxes;
	}

	private void OnDestroy()
	{
		ServerController.OnBuildingUpdate -= UpdateWindow;
		MainController.OnTaxesChanged -= UpdateTaxes;
	}
	
	/// <summary>
	/// Called every second while enabled and also on tax changes. Elapsed time is the server time
	/// minus the last tax time. If the cooldown is 3600 and 600 have passed, 3000 remaining is
	/// shown and the label is raised by 8.5 to make room for the timer. Once the cooldown is over,
	/// the timer is cleared and the label goes back to the origin.
	/// </summary>
	public void UpdateTaxes()
	{
		int time = OnlineBuffer.ServerTime - OnlineBuffer.Instance.LastTaxTime;
		if (time < BalanceController.TaxesCooldown) 
		{
			int remainingTime = BalanceController.TaxesCooldown - time;
			TimeSpan t = Interface.GetTimeSpan(remainingTime);
			TaxTimer.text = t.Duration().ToString();
			CollectLabel.gameObject.transform.localPosition = new Vector3(0, 8.5f, 0);
		} 
		else 
		{
			TaxTimer.text = string.Empty;
			CollectLabel.gameObject.transform.localPosition = Vector3.zero;
		}
	}

	public void Collect()
	{
		Interface.Instance.OpenTaxesWindow();
	}
	
	/// <summary>
	/// Scans IDs upward from current+1 to the last island ID, at most 40 steps, and takes the first
	/// city that is captured and can still build. From city 3, with 4 not captured and 5 captured
	/// with space, city 5 is selected. If none qualifies, the current city stays as it was.
	/// </summary>
	public void Next()
	{
		City prevCity = WorldController.Instance.CurrentCity;

		int cityID = prevCity.ID + 1;
		int LastCityID = WorldController.Instance.GetLastIslandID();
		bool isSuitedIslandFound = false;

		City changedCity = null;
		int iterationCount = 0;
		while (cityID <= LastCityID && !isSuitedIslandFound && iterationCount < 40) 
		{
			changedCity = WorldController.Instance.GetCity(cityID);
			if (changedCity != null && changedCity.Status == BuildingStatus.Captured && changedCity.IsCanBuildMore()) 
			{
				isSuitedIslandFound = true;
			}
			if (!isSuitedIslandFound) 
			{
				cityID++;	
			}

			iterationCount++;
		}
	
		if (isSuitedIslandFound) 
		{
			WorldController.Instance.SetCurrentCity(changedCity);
			UpdateWindow();
		}
	}
	
	/// <summary>
	/// Mirror of Next, scanning downward to the first city ID with the same 40-step cap and the
	/// same rules.
	/// </summary>
	public void Prev()
	{
		City prevCity = WorldController.Instance.CurrentCity;

		int cityID = prevCity.ID - 1;
		int firstCityID = WorldController.Instance.GetFirstCityID();
		bool isSuitedIslandFound = false;
		
		City changedCity = null;
		int iterationCount = 0;
		while (cityID >= firstCityID && !isSuitedIslandFound && iterationCount < 40) 
		{
			changedCity = WorldController.Instance.GetCity(cityID);
			if (changedCity != null && changedCity.Status == BuildingStatus.Captured && changedCity.IsCanBuildMore()) 
			{
				isSuitedIslandFound = true;
			}
			if (!isSuitedIslandFound) 
			{
				cityID--;
			}

			iterationCount++;
		}

		if (isSuitedIslandFound) 
		{
			WorldController.Instance.SetCurrentCity(changedCity);
			UpdateWindow();
		}
	}
	
	/// <summary>
	/// The limit check uses the counts stored by the last UpdateWindow. The window is refreshed by
	/// the building-update event once the server responds, not here.
	/// </summary>
	public void Build(int buildingID)
	{
		Debug.Log("Build " + buildingID);

		CurrentCity = WorldController.Instance.CurrentCity;
		if (CurrentCity != null) 
		{
			if (BuildCount < MaxBuildCount)
			{
				ServerController.Instance.CreateBuilding(CurrentCity.UserCityID, buildingID);
			}
			else
			{
				Debug.Log("Max Building Reached");
			}
		}
	}

	public void CloseThisWindow()
	{
		Interface.Instance.CloseBuildingsWindow();
	}

	private void Awake() 
	{
		Instance = this;
	}
	
	private void OnEnable()
	{
		// Restarting the repeat after CancelInvoke keeps only one timer running, even if the
		// window is enabled more than once.
		MainController.LastTaxesCollect = OnlineBuffer.ServerTime;
		CancelInvoke("UpdateTaxes");
		InvokeRepeating("UpdateTaxes", 0.0f, 1.0f);

		UpdateWindow();
	}

	private void OnDisable()
	{
		CancelInvoke("UpdateTaxes");
	}

	#region Accessors

	public int BuildCount
	{
		get{return constructedBuilding;}
		set{constructedBuilding = value;}
	}

	public int MaxBuildCount
	{
		get{return MAX_BUILDING;}
		set{MAX_BUILDING = value;}
	}

	public bool CanBuildMore()
	{
		if (BuildCount < MaxBuildCount) 
		{
			return true;
		}
		
		return false;
	}

	public void UpdateWindow()
	{
		// Skipped while the window is inactive; OnEnable repeats the refresh when it is shown
		// again.
		if (WorldController.Instance.CurrentCity != null && gameObject.activeSelf) 
		{
			CurrentCity = WorldController.Instance.CurrentCity;
			
			CityName.text = TextController.Instance.getText(CurrentCity.Name);
			MaxBuildCount = CurrentCity.GetMaxBuildings();
			BuildCount = CurrentCity.GetBuildingCount();
			
			collectedText.text = BuildCount + "/" + MaxBuildCount;
			
			// The float cast keeps the fraction from being truncated to zero: 2 of 6 gives about
			// 0.333.
			float progress = BuildCount / (float)MaxBuildCount;
			progressBar.SetProgress(progress);
			
			panel.UpdateCards();
			
			taxesText.text = MainController.CurrentTaxesAmount.ToString();
		}
	}
	#endregion
}
