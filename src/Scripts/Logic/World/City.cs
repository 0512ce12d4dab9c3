/*
 * Holds one city's map data, rewards and ownership flags, and works out its status and building
 * capacity. UpdateCity sets the status from ownership, attack state and whether the prerequisite
 * city is owned, which it reads from WorldController. Building capacity depends on CityType, and
 * the current count is read from BalanceController by UserCityID.
 */
using UnityEngine;
using System.Collections.Generic;

public class City  {

    public int ID;
    public int UserCityID;
    public int GoldIncome;
    public int CrystalIncome;
    private int level;
    public int IslandID;
    public int Power;
    public string Name;
    public string Description;
    public int ConditionCityID;
    public int OccupationPrice;
    public int RewardXP;
    public int RewardGold;
    public int RewardCrystals;
    public bool UnderAttack;
    public bool Owned;
    public bool UnderRevolt;
    public int RevoltTime;
    public BuildingStatus Status;

    public List<NPCStat> NPCList = new List<NPCStat>();

    private Vector2 initPos;

    public City() {
        Owned = false;
        UnderAttack = false;
    }

    public void SetStatus(BuildingStatus status)
    {
        Status = status;
    }

    public void AddNPC(NPCStat npc) {
        NPCList.Add(npc);
    }

    public Vector2 Position {
        get { return initPos; }
        set { initPos = value; }
    }



    public void UpdateCity() {

        // Ownership takes priority, then an ongoing attack, then the prerequisite check.
        if (Owned) {
            SetStatus(BuildingStatus.Captured);
        }
        else {
            if (UnderAttack)
            {
                SetStatus(BuildingStatus.Avaliable);
            }
            else {

                bool isAvaliable = false;
                // A ConditionCityID of 0 means there is no prerequisite. A prerequisite city that
                // cannot be found counts as not owned.
                if (ConditionCityID != 0)
                {
                    City city = WorldController.Instance.GetCity(ConditionCityID);

                    if (city != null && city.Owned)
                    {
                        isAvaliable = true;
                    }

                }
                else
                {
                    isAvaliable = true;
                }

                if (isAvaliable)
                {
                    SetStatus(BuildingStatus.Avaliable);
                }
                else
                {
                    SetStatus(BuildingStatus.NotAvaliable);
                }
            }
        }
    }

    public int GetMaxBuildings() {

        // Capacity tiers: types 1 to 3, types 4 and 5, and type 6. A city whose type was never set
        // still reads 0 and uses the first tier.
        if (CityType <= 3) {
            return BalanceController.MaxBuilding1_3;
        }
        if (CityType > 3 && CityType <=5) {
            return BalanceController.MaxBuilding4_5;
        }
        if (CityType >= 6) {
            return BalanceController.MaxBuilding6;
        }
        return BalanceController.MaxBuilding1_3;

    }

    public int GetBuildingCount() {
        return BalanceController.Instance.GetBuildingCount(UserCityID);
    }

    public bool IsCanBuildMore() {
        int maxBuilds = GetMaxBuildings();
        int curBuilds = GetBuildingCount();
        // The limit is exclusive: with a maximum of 3 and 3 already built, no more can be built.
        if (curBuilds < maxBuilds) {
            return true; 
        }
        return false;
    }

    public int CityType
    {
        get { return level; }

        set {
            // Values outside 1 to 6 are ignored and the previous type is kept.
            if (value >= 1 &&  value <= 6)
            {
                level = value;
            }
        }
    }
}
