/*
 * Tracks buildings of one kind across cities, with at most one building per city, and a price
 * table keyed by building count.
 */
using UnityEngine;
using System.Collections.Generic;


public class BuildingInfo {
    public int ID;
    public string Name;
    public string Desc;

    public int GoldReward;
    public int CrystalReward;
    public int ExpReward;
    public int DustReward;
    public int QuestPoints;
    public int TrainingPoints;
    public int BuildingCount;
    
    public Dictionary<int, BuildingPrice> PriceList = new Dictionary<int, BuildingPrice>();
    public Dictionary<int, CityBuilding> BuildingList = new Dictionary<int, CityBuilding>();

    public BuildingInfo()
    { 
    }

    public void AddPrice(BuildingPrice price) {
        // Only the first price given for each count is kept.
        if (!PriceList.ContainsKey(price.Count)) {
            PriceList.Add(price.Count, price);
        }
    }

    public BuildingPrice GetPrice() {
        // With no buildings the price for count 1 is used; otherwise the entry keyed by the
        // current count is used, e.g. 2 built gives entry 2. Returns null when the table has no
        // matching entry.
        int count = BuildingList.Count;
        if (count < 1)
        {
            count = 1;
        }
        if (PriceList.ContainsKey(count))
            {
            return PriceList[count];
        }
        
        return null;
    }

    public void AddBuilding(CityBuilding build) {
        // Keyed by the city's dynamic ID, so a second building of this kind in the same city is
        // ignored.
        if (!BuildingList.ContainsKey(build.CityDynamicID)) {
            BuildingList.Add(build.CityDynamicID, build);
        }
    }
    
    public bool HasBuildingInCity(int dynamic_city_id, out CityBuilding building) {
        if (BuildingList.ContainsKey(dynamic_city_id)) {
            building = BuildingList[dynamic_city_id];
            return true;
        }
        building = null;
        return false;
    }

    public bool HasBuildingInCity(int dynamic_city_id) {
        if (BuildingList.ContainsKey(dynamic_city_id))
        {
            return true;
        }
        return false;
    }

    public int GetBuildingCount() {
        // Returns the stored BuildingCount field, which is separate from the number of entries in
        // BuildingList.
        return BuildingCount;
    }

    public int GetTotalIncome() {
        if (GoldReward > 0)
        {
            // For example, a GoldReward of 50 with 3 buildings gives 150. A reward of 0 or less
            // gives 0.
            return GoldReward * BuildingList.Count;
        }
        return 0;
    }

}
public class BuildingPrice {
    public int ID;
    public int BuildingID;
    public int Count;
    public int ConditionGold;
    public int ConditionCrystal;
}

public class CityBuilding {
    public int DynamicID;
    public int CityDynamicID;
    public int BuildingType;
}
