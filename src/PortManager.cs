/*
 * Builds and keeps a map from port ID to a scene object generated for each port in the travel
 * data, parented under the configured container. Awake must run before either init method, because
 * both fill the dictionary it creates. The runtime init checks each port against the player's
 * treasury items and destroys points whose key requirements no longer hold; the editor variant
 * skips that check. Location IDs are port IDs plus 100000, and the nearest-port queries scan every
 * created point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PlayerData.Inventory;
using UnityEngine;

public class PortManager : MonoBehaviour
{
    [SerializeField] private Transform locationContainer;

    private Dictionary<int, PortLocationPoint> portLocationPoints;

    public Dictionary<int, PortLocationPoint> PortLocationPoints
    {
        get { return portLocationPoints; }
        set { portLocationPoints = value; }
    }

    public void Awake()
    {
        this.portLocationPoints = new Dictionary<int, PortLocationPoint>();
    }

    public void InitPortLocation()
    {
        ICollection<string> portList = PortsTravelDataManager.Inst.GetPortIDList();
        List<PlayerData.Inventory.ItemSaveData> listKey = PlayerManager.Inst.Inventory.GetAllTreasuryItems();
        foreach (var s in portList)
        {
            var id = int.Parse(s);
            var portKeyList = PortsTravelDataManager.Inst.GetKeyItemByID(s);
            // A port with an empty key list is always eligible. Otherwise the player's items must
            // satisfy every entry, and an existing point is destroyed once they stop doing so, so
            // calling this again follows inventory changes.
            if (portKeyList.Count != 0 && !IsMatchKeyItem(listKey, portKeyList))
            {
                if (portLocationPoints.ContainsKey(id))
                {
                    portLocationPoints[id].DestroyEncounter();
                    portLocationPoints.Remove(id);
                }
                continue;
            }

            // Points that already exist are kept, so repeated calls only add newly eligible ports.
            // Obsolete ports are never created.
            if (portLocationPoints.ContainsKey(id))
                continue;
            if (PortsTravelDataManager.Inst.GetObsoleteByID(id))
            {
                continue;
            }
            var point = CreatePortLocation(id);
            this.portLocationPoints.Add(id, point);
        }
    }

    public void InitPortLocationForEditor()
    {
        ICollection<string> portList = PortsTravelDataManager.Inst.GetPortIDList();

        foreach (var s in portList)
        {
            var id = int.Parse(s);
            if (portLocationPoints.ContainsKey(id))
                continue;
            if (PortsTravelDataManager.Inst.GetObsoleteByID(id))
            {
                continue;
            }
            var point = CreatePortLocation(id);
            this.portLocationPoints.Add(id, point);
        }
    }

    public PortLocationPoint GetPortByLocationID(int locationId)
    {
        // Reverses the offset applied in CreatePortLocation: location 100007 maps to port 7. An ID
        // with no matching port falls back to the entry for port 0.
        int portID = locationId - 100000;
        if (portLocationPoints.ContainsKey(portID))
        {
            return portLocationPoints[portID];
        }

        return portLocationPoints[0];
    }

    private PortLocationPoint CreatePortLocation(int portid)
    {
        GameObject go = new GameObject();
        go.transform.SetParent(locationContainer, false);
        go.layer = 14;
        go.AddComponent<BoxCollider>();
        go.AddComponent<MoveAbleObject>();
        PortLocationPoint portLocationPoint = go.AddComponent<PortLocationPoint>();
        portLocationPoint.LocationId = 100000 + portid;
        go.name = PortsTravelDataManager.Inst.GetShortNameByID(portid);
        // The name is the prefix, a space, then the short name. With an empty prefix it is the
        // short name alone, so "Port" plus "Royal" gives "Port Royal".
        portLocationPoint.LocationName = (String.IsNullOrEmpty(PortsTravelDataManager.Inst.GetPrefixByID(portid))
            ? ""
            : PortsTravelDataManager.Inst.GetPrefixByID(portid) + " ") + PortsTravelDataManager.Inst.GetShortNameByID(portid);
        portLocationPoint.LocationDescription = PortsTravelDataManager.Inst.GetFullDescriptionByID(portid);
        portLocationPoint.ShortDescription = PortsTravelDataManager.Inst.GetDescriptionByID(portid);
        portLocationPoint.SetWorldCoordOriginPosition(
            new WorldCoords(PortsTravelDataManager.Inst.GetLocationByID(portid)));
        portLocationPoint.PortID = portid;
        portLocationPoint.InitFacility();
        return portLocationPoint;
    }

    /// <summary>
    /// Every entry must hold. An entry starting with "!" has the mark stripped and requires the
    /// player to lack that item, while any other entry requires the player to own it. For example,
    /// ["A","!B"] matches only when A is owned and B is not, and an empty list matches.
    /// </summary>
    private bool IsMatchKeyItem(List<PlayerData.Inventory.ItemSaveData> playerKeys, List<string> portKeys)
    {
        var result = true;
        foreach (var keyItemId in portKeys)
        {
            int index = 0;
            if (keyItemId.StartsWith("!"))
            {
                string keyitemName = keyItemId;
                keyitemName = keyitemName.Remove(0, 1);
                index = playerKeys.FindIndex(0, (i => i.Id == keyitemName));
                result &= index == -1;
            }
            else
            {
                index = playerKeys.FindIndex(0, (i => i.Id == keyItemId));
                result &= index != -1;
            }
        }

        return result;
    }


    /// <summary>
    /// Linear scan that replaces the best point only when one is strictly closer, so on a tie the
    /// first point found wins. With no points, it returns a default WorldCoords.
    /// </summary>
    public WorldCoords GetNearestPortByWorldCoords(WorldCoords worldCoords)
    {
        var minDist = float.PositiveInfinity;
        float dist;
        var outCoords = new WorldCoords();
        foreach (var pcId in this.portLocationPoints.Keys)
        {
            var p = this.portLocationPoints[pcId];
            dist = WorldCoords.Distance(p.WorldCoords, worldCoords);
            if (dist >= minDist)
            {
                continue;
            }

            minDist = dist;
            outCoords = p.WorldCoords;
        }

        return outCoords;
    }

    /// <summary>
    /// The range check is inclusive, so a port exactly range away counts as in range.
    /// </summary>
    public bool IsNearestPortInRange(WorldCoords worldCoords, float range)
    {
        return WorldCoords.Distance(this.GetNearestPortByWorldCoords(worldCoords), worldCoords) <= range;
    }
}
