/*
 * Defines the JSON-backed data for a new player's starting setup. StartingConfigurationData holds
 * saved key rebinds, identity fields and gameplay settings. StartingItemData names one item and
 * its inventory location, and StartingInventoryData holds the starting item list. Each top-level
 * class loads from a fixed path under ContentCreationData/ManagePlayer and saves its whole self
 * through JSONHelper.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization;

public class StartingConfigurationData
{
    /// <summary>
    /// Maps a key built as "Rebinds" + action map name + "/" + action name to that action's
    /// override JSON.
    /// </summary>
    public Dictionary<string, string> Rebinds = new Dictionary<string, string>();

    //pages I
    public int StartingEagle;
    public string FirstName;
    public string MiddleName;
    public string LastName;
    public string Alias;


    //gameplay settings
    public int ControlType;
    public float ZoomSensitivity;
    public float OrbitSensitivity;
    public int CameraShake;
    public int DamageNumber;

    public int Language;
    public int BattleControlGuide;
    public int TravelClickNavigate;
    public int BattleClickNavigate;
    public int RightClickToStop;
    /// <summary>
    /// Insert or overwrite: a repeated key replaces the stored JSON instead of throwing as
    /// Dictionary.Add would.
    /// </summary>
    public void AddRebinds(string key, string save)
    {
        if (!Rebinds.ContainsKey(key))
        {
            Rebinds.Add(key, save);
        }
        else
        {
            Rebinds[key] = save;
        }
    }
    public void SaveJSON(string filename, bool streaming = false)
    {
        JSONHelper.SaveJSONObject(filename, this, streaming);
    }
    public static StartingConfigurationData LoadData()
    {
        return JSONHelper.LoadJSONAsObject<StartingConfigurationData>("ContentCreationData/ManagePlayer/StartConfigurationData.json");
    }
}

public class StartingItemData
{
    public string itemId;
    public PlayerData.Inventory.LOCATION_TYPES locationType;
}

public class StartingInventoryData 
{
    public List<StartingItemData> items = new List<StartingItemData>();
    /// <summary>
    /// Clears the list, then copies every element of _items in order, so earlier contents are
    /// replaced; a null _items throws on Count.
    /// </summary>
    public void AddTtem(List<StartingItemData> _items)
    {
        if (items != null)
        {
            items.Clear();
        }

        for (int i = 0; i < _items.Count; i++)
        {
            items.Add(_items[i]);
        }
    }
    public void SaveJSON(string filename, bool streaming = false)
    {
        JSONHelper.SaveJSONObject(filename, this, streaming);
    }
    public static StartingInventoryData LoadData()
    {
        return JSONHelper.LoadJSONAsObject<StartingInventoryData>("ContentCreationData/ManagePlayer/StartingInventoryData.json");
    }

}
