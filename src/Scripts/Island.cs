/*
 * Holds an island's cities keyed by ID and answers whether the island is captured or open.
 * GetIncome recounts CapturedCount from each city's status. IsCaptured and GetLastCapturedCity
 * read whatever count the last GetIncome call or an outside write left.
 */
using UnityEngine;
using System.Collections.Generic;

public class Island
{
	public int IslandID;
	int GoldIncome;
	public int Progress;
	public string IslandName;
	public string Description;
    public int ConditionCity;
	public int CapturedCount;
	public int LastCityID;
	public  IndexedDictionary CityList = new IndexedDictionary();
	public string ImageUrl = string.Empty;
	
	public Island (int id, string Name)
	{
		IslandName = Name;
		IslandID = id;
	}
	
	public void AddCity(City c)
	{
		CityList.Add(c.ID, c);
	}

	public City GetCity(int id)
	{
		if (CityList.ContainsKey(id))
		{
			return (City)CityList[id];
		}

		return null;
	}

	public int GetCityCount()
	{
		return CityList.Count;
	}

	public int GetCapturedCount()
	{
		return CapturedCount;
	}

	public City GetLastCapturedCity()
	{
		// With CapturedCount 3 this reads position 2, and with 0 it reads position 0, the first
		// city.
		int index = CapturedCount;
		if (index > 0)
		{
			index = CapturedCount-1;
		}
		City c =  (City)CityList.ElementAtIndex(index);

		return c;
	}


	public bool IsOpenedIsland()
	{
		if (IsCaptured())
		{	
			return true;
		}

		int prev_id = IslandID - 1;

		// When the ID is 1 or less, prev_id is 0 or below, so the island counts as open without
		// checking any predecessor.
		if (prev_id <= 0)
		{
			return true;
		}

		Island island = Storage.Instance.GetIsland(prev_id);
		if (island != null && island.IsCaptured())
		{
			return true;
		}

		return false;
	}

	public bool IsCaptured()
	{
		try
		{
			// An empty CityList with CapturedCount 0 also counts as captured.
			if (CapturedCount >= CityList.Count)
			{
				return true;
			}

            if (CapturedCount > 0)
            {
                int city_id = this.GetLastCityID();
                // If LastCityID is not in CityList, GetCity returns null and the Status read
                // throws. The catch below then makes the result false.
                City city = GetCity(city_id);
                if (city.Status == BuildingStatus.Captured)
                {
                    return true;
                }
            }
		}	
		catch (System.Exception ex)
		{
			Debug.Log("Cannot find Island status");
		}

		return false;
	}

	public int GetLastCityID()
	{
        return LastCityID;
	}

    public int GetFirstCityID()
    {
        City c = (City)CityList.ElementAtIndex(0);

        if (c != null)
        {
            return c.ID;
        }

        return 1;
    }


	public int GetIncome()
	{
		int count = 0;
		int income = 0;
		foreach (KeyValuePair<int, object> kvp in CityList)
		{
			City c = (City)kvp.Value;
			// A city under revolt adds neither income nor to the captured count.
			if (c.Status == BuildingStatus.Captured && !c.UnderRevolt)
			{
				income += c.GoldIncome;
				count++;
			}
		}
		GoldIncome = income;
		CapturedCount = count;
		return income;
	}
}
