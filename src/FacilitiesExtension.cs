/*
 * Works out hangar capacity and occupancy for a port from the player's stored hangar upgrade level
 * and the port's hangar data. Both methods first raise a stored level below the port's start level
 * to that start level and save it, so reading capacity can write player state. Level N maps to
 * UpgradedValue[N - 1], and level 0 yields zero.
 */
using Facilities;
using System.Collections.Generic;
using UnityEngine;

public static class FacilitiesExtension
{
    public static int GetHangarSpace(string portName, int portId, PortFacilities portFacilities, out int maxSpace)
    {
        int upgradeLevel = PlayerManager.Inst.PortFacilities.GetHangarUpgradeTime(portName);
        if (upgradeLevel < portFacilities.hangarData.StartLevel)
        {
            PlayerManager.Inst.PortFacilities.SetHangarUpgradeTime(portName, portFacilities.hangarData.StartLevel);
            upgradeLevel = portFacilities.hangarData.StartLevel;
        }

        maxSpace = 0;
        if (upgradeLevel > 0)
        {
            maxSpace = portFacilities.hangarData.UpgradedValue[upgradeLevel - 1];

            // Counts the ships parked at portId. A ship is dropped if it is not available, is the
            // active or an escort ship, or is elsewhere. A ship with TimeTransferred above zero is
            // judged by its destination rather than its current location.
            var views = new List<ShipData>(PlayerManager.Inst.Airship.AllShipsData());
            // Walks backwards so RemoveAt never shifts entries not yet visited. This keeps i valid
            // both in views and in the detail list it indexes in parallel.
            for (var i = views.Count - 1; i >= 0; i--)
            {
                var viewDetailData = PlayerManager.Inst.Airship.AllShipDetailData()[i];
                if(viewDetailData.Status != ShipDetailData.ShipStatus.Availiable ||
                   PlayerManager.Inst.Profile.ActiveShip == i ||
                   PlayerManager.Inst.Profile.FirstEscortShipIndex == i ||
                   PlayerManager.Inst.Profile.SecondEscortShipIndex == i)
                    views.RemoveAt(i);
                else
                {
                    if (viewDetailData.TimeTransferred > 0)
                    {
                        if (viewDetailData.ToLocation.LocationId != portId)
                            views.RemoveAt(i);
                    }
                    else
                    {
                        if (viewDetailData.Location.LocationId != portId)
                            views.RemoveAt(i);
                    }
                }
            }

            return views.Count;
        }

        return 0;
    }

    public static int GetHangerMaxSpace(string portName, PortFacilities portFacilities)
    {
        int upgradeLevel = PlayerManager.Inst.PortFacilities.GetHangarUpgradeTime(portName);
        if (upgradeLevel < portFacilities.hangarData.StartLevel)
        {
            PlayerManager.Inst.PortFacilities.SetHangarUpgradeTime(portName, portFacilities.hangarData.StartLevel);
            upgradeLevel = portFacilities.hangarData.StartLevel;
        }

        int itemSlotCounter = 0;
        if (upgradeLevel > 0)
        {
            itemSlotCounter = portFacilities.hangarData.UpgradedValue[upgradeLevel - 1];
        }
        return itemSlotCounter;
    }
}
