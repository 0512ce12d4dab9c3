/*
 * Shows one city as a marker on the map. SetCity binds the marker to a City and copies that city's
 * status. SetStatus then updates the CityCircle on RootObject (rotation, colour, visibility) and
 * the tax bag icon. UpdateBuilding re-reads the bound city's status, so SetCity must be called
 * first. Pressing the marker selects the city and opens a window chosen by whether the city is
 * owned.
 */
using UnityEngine;


public class Building : MapObject
{

    private City CurrentCity;
    /// <summary>
    /// Kept so UpdateInfo can fetch the City from WorldController again by its ID.
    /// </summary>
    private int CityID;
    public int BuildingType;
    public GameObject RootObject;
    public GameObject BagIcon;




    private BuildingStatus CurrentStatus;

	// Use this for initialization
	void Start () {
	
	}



    /// <summary>
    /// Must run before UpdateBuilding, and before SetStatus is given Captured, because both read
    /// CurrentCity.
    /// </summary>
    public void SetCity(City c)
    {
        CurrentCity = c;
        CityID = c.ID; 

        SetStatus(CurrentCity.Status);
    }



    public void UpdateBuilding()
    {
        SetStatus(CurrentCity.Status);
    }



    public BuildingStatus getStatus()
    {
        return CurrentStatus;
    }



    public void SetStatus(BuildingStatus status)
    {
        CurrentStatus = status;
        // If RootObject has no CityCircle, only the bag icon below is updated.
        CityCircle circle = RootObject.GetComponent<CityCircle>();
        if (circle != null)
        {
            if (status == BuildingStatus.NotAvaliable)
            {
                circle.SetRotation(false);
                circle.SetColor(MapController.Instance.ClosedColor);
                circle.gameObject.SetActive(false);
            }
            else if (status == BuildingStatus.Avaliable)
            {
                circle.SetRotation(true);
                circle.SetColor(MapController.Instance.AvaliableColor);
                circle.gameObject.SetActive(true);
            }
            else if (status == BuildingStatus.Captured)
            {
                circle.SetRotation(false);
                circle.gameObject.SetActive(true);
                // A captured city that can still build more gets CapturedColor, and one that can't
                // gets BuildedColor.
                if (CurrentCity.IsCanBuildMore())
                {
                    circle.SetColor(MapController.Instance.CapturedColor);
                }
                else
                {
                    circle.SetColor(MapController.Instance.BuildedColor);
                }
            }
            else if (status == BuildingStatus.Riot)
            {
                circle.SetRotation(true);
                
                circle.SetColor(MapController.Instance.AvaliableColor);

                circle.gameObject.SetActive(true);
            }

            

        }

        // The bag is shown only for a captured city while MainController allows tax collection;
        // every other status hides it.
        if (CurrentStatus == BuildingStatus.Captured && MainController.CanCollectTaxes)
            BagIcon.gameObject.SetActive(true);
        else
            BagIcon.gameObject.SetActive(false);
    }







    private void UpdateInfo()
    {
        CurrentCity = WorldController.Instance.GetCity(CityID);
    }



    private void UpdatePosition()
    {
        transform.localPosition = CurrentCity.Position;
    }







    public override void OnPress()
    {
        if (CurrentCity != null)
        {
            Debug.Log("Pressed on Castle");
            Debug.Log("City:" + CurrentCity.Name);
			ServerController.Instance.DebugOut(0, "City:" + CurrentCity.Name);
            WorldController.Instance.SetCurrentCity(CurrentCity);
            // An unowned city opens the city window and, if it is under attack, is also passed to
            // OnlineBuffer as besieged; an owned city opens the buildings window.
            if(!CurrentCity.Owned)
            {
                Interface.Instance.OpenCityWindow();
                if (CurrentCity.UnderAttack)
                {
                    OnlineBuffer.SetCityUnderSiege(CurrentCity);
                }
            }
            else
                Interface.Instance.OpenBuildingsWindow();
            
        }
    }

}
