/*
 * Records which items the player tracks and which ports they have visited, and switches highlights
 * on UI elements that follow an item. UI elements subscribe by item ID through SupToTrackedUI;
 * tracking or untracking an ID then enables or disables every element subscribed under that ID.
 * The visited-port list is rebuilt from saved port IDs, resolved through the travel controller's
 * port manager, and each port is also pushed into the tracking panel's sorting view. The sort-mode
 * flag is seeded from PlayerPrefs in Awake and read and changed by the tracking panel.
 */
using PlayerData;
using Facilities;
using System.Collections.Generic;
using UnityEngine;

public class ItemTrackingManager : MonoBehaviour
{
    /// <summary>
    /// Visited ports keyed by BaseId; the key check in AddVisitedLocation keeps one entry per port.
    /// </summary>
    Dictionary<int, PortLocationPoint> VisitedLocationDict = new();


    [SerializeField]
    string debugItemID = "mat_huntingEquipment";

    public static ItemTrackingManager Inst;
      
    /// <summary>
    /// Subscribed highlight elements grouped by item ID; a list stays in the dictionary even after
    /// all its elements unsubscribe.
    /// </summary>
    Dictionary<string, List<IItemHighlight>> TrackingDict = new ();

    PortManager portManager;

    /// <summary>
    /// True sorts ports by profit and false by distance. Awake only reads or seeds the stored
    /// preference.
    /// </summary>
    public bool IsSortingProfit;
    const string SortingProfit = "SortingProfit";
    private void Awake()
    {
        Inst = this;

        // PlayerPrefs holds no bools, so the flag is stored as 1 or 0; on first run the default of
        // 1 is written so later reads find the key.
        if (PlayerPrefs.HasKey(SortingProfit))
        {
            IsSortingProfit = PlayerPrefs.GetInt(SortingProfit) == 1 ? true : false;
        }
        else
        {
            IsSortingProfit = true;
            PlayerPrefs.SetInt(SortingProfit, 1);
        }
    }

    /// <summary>
    /// Rebuilds from scratch: the dictionary and the panel's listing are both cleared first, so
    /// ports from an earlier call do not linger.
    /// </summary>
    public void TrackingPlayerVisitedPortMerchant()
    {
        //clear current data dict
        VisitedLocationDict.Clear();

        //clear current data on UI
        PersistencePanel.Inst.TrackingPanel.Sorting.ClearDataOnNewListing();

        //get visit port list
        List<int> l = PlayerManager.Inst.Profile.SaveVisitedWarehousePortIDList;
            
        GetPortManager();

        // Without a port manager nothing can be resolved and both lists stay empty; saved IDs
        // missing from PortLocationPoints are skipped.
        if (portManager != null)
        {
            foreach(int id in l)
            {
                if (portManager.PortLocationPoints.TryGetValue(id, out var c1))
                {
                    AddVisitedLocation(c1);

                }
            }
        }
    }


    /// <summary>
    /// Caches the port manager once found; while it is still null, each call asks the scene again.
    /// </summary>
    void GetPortManager()
    {
        if(portManager == null)
        {
            TravelController controller = SceneController.Inst.GetGameController<TravelController>();

            if (controller != null)
            {
                portManager = controller.portManager;
            }
        }

    }


    public void AddVisitedLocation(PortLocationPoint locationInfo)
    {
        //prevent adding repeat
        if (VisitedLocationDict.ContainsKey(locationInfo.BaseId) == true)
        {
            return;
        }

        VisitedLocationDict.Add(locationInfo.BaseId, locationInfo);
        PersistencePanel.Inst.TrackingPanel.Sorting.AddVisitedPortToTracking(locationInfo);
    }


    public void SetCurrentTrackedItemID(string itemID)
    {
        // Saves the ID first, then lights up elements already subscribed under it; elements that
        // subscribe later are not switched on here.
        PlayerManager.Inst.Profile.AddToTrackedItemIDList(itemID);
        NotifyEnableHighlight(itemID);
    }

    public bool IsTrackingItemID(string itemID)
    {
        // A profile with no saved list counts as tracking nothing.
        if (PlayerManager.Inst.Profile.SaveTrackedItemIDList == null)
        {
            return false;
        }


        return PlayerManager.Inst.Profile.SaveTrackedItemIDList.Contains(itemID);
    }

    public void UntrackItemID(string itemID)
    {
        PlayerManager.Inst.Profile.RemoveTrackingItemIDFromList(itemID);
        NotifyDisableHighlight(itemID);
    }




    public Dictionary<int, PortLocationPoint> GetVisitedLocationDict()
    {
        return VisitedLocationDict;
    }

    /// <summary>
    /// Creates the ID's list on first use and ignores a repeat subscription of the same element;
    /// subscribing does not change the element's highlight.
    /// </summary>
    public void SupToTrackedUI(IItemHighlight itemHighlight)
    {
        if (TrackingDict.ContainsKey(itemHighlight.HighlightItemID) == false)
        {
            TrackingDict.Add(itemHighlight.HighlightItemID, new List<IItemHighlight>());
        }

        if(TrackingDict[itemHighlight.HighlightItemID].Contains(itemHighlight) == false)
        {
            TrackingDict[itemHighlight.HighlightItemID].Add(itemHighlight);
        }
    }

    public void UnSubToTrackedUI(IItemHighlight itemHighlight)
    {
        if(string.IsNullOrEmpty(itemHighlight.HighlightItemID))
        {
            return;
        }
        if(TrackingDict.ContainsKey(itemHighlight.HighlightItemID) == false)
        {
            return;
        }

        // The highlight is turned off before removal, so an element leaving the list is never left
        // lit.
        if(TrackingDict[itemHighlight.HighlightItemID].Contains(itemHighlight))
        {
            itemHighlight.DisableHighlight();
            TrackingDict[itemHighlight.HighlightItemID].Remove(itemHighlight);
        }
    }

    void NotifyEnableHighlight(string itemID)
    {
        // A null ID or one with no subscribers is a no-op.
        if (itemID == null || !TrackingDict.TryGetValue(itemID, out List<IItemHighlight> highlights))
        {
            return;
        }

        foreach(IItemHighlight hl in highlights)
        {
            hl.EnableHighlight();
        }
    }

    void NotifyDisableHighlight(string itemID)
    {
        if (itemID == null || !TrackingDict.TryGetValue(itemID, out List<IItemHighlight> highlights))
        {
            return;
        }

        foreach (IItemHighlight hl in highlights)
        {
            hl.DisableHighlight();
        }
    }

}
