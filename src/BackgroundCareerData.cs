/*
 * Holds three starting-item lists, one per career (Combatant, Logistician, Industrialist). Each
 * list is replaced wholesale from a caller's list. The object is round-tripped through JSONHelper:
 * LoadData reads a fixed path under ContentCreationData/ManagePlayer, and SaveJSON writes the
 * whole object to a file the caller names.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundCareerData
{
    public List<StartingItemData> item_Combatant = new List<StartingItemData>();
    public List<StartingItemData> item_Logistician = new List<StartingItemData>();
    public List<StartingItemData> item_Industrialist = new List<StartingItemData>();
    /// <summary>
    /// Replaces rather than appends: the list is cleared, then every element of _items is copied in
    /// order. Only references to the StartingItemData objects are added, not copies. A null _items
    /// throws on Count.
    /// </summary>
    public void AddTtemToCombatant(List<StartingItemData> _items)
    {
        if (item_Combatant != null)
        {
            item_Combatant.Clear();
        }

        for (int i = 0; i < _items.Count; i++)
        {
            item_Combatant.Add(_items[i]);
        }
    }
    /// <summary>
    /// Uses the same clear-then-copy replacement as the Combatant list, targeting item_Logistician.
    /// </summary>
    public void AddTtemToLogistician(List<StartingItemData> _items)
    {
        if (item_Logistician != null)
        {
            item_Logistician.Clear();
        }

        for (int i = 0; i < _items.Count; i++)
        {
            item_Logistician.Add(_items[i]);
        }
    }
    /// <summary>
    /// Uses the same clear-then-copy replacement, targeting item_Industrialist.
    /// </summary>
    public void AddTtemToIndustrialist(List<StartingItemData> _items)
    {
        if (item_Industrialist != null)
        {
            item_Industrialist.Clear();
        }

        for (int i = 0; i < _items.Count; i++)
        {
            item_Industrialist.Add(_items[i]);
        }
    }
    /// <summary>
    /// Passes this whole object, the filename and the streaming flag straight to JSONHelper.
    /// </summary>
    public void SaveJSON(string filename, bool streaming = false)
    {
        JSONHelper.SaveJSONObject(filename, this, streaming);
    }
    public static BackgroundCareerData LoadData()
    {
        return JSONHelper.LoadJSONAsObject<BackgroundCareerData>("ContentCreationData/ManagePlayer/BackgroundCareerData.json");
    }
}
