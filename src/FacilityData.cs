/*
 * Describes one facility: its texts, the connection types and IDs allowed on arrival and
 * departure, its item conditions, and the names of its icon and button sprite. It is built either
 * from explicit values or by reading one entry from a GameDataCenter table, column by column.
 */
using System.Collections.Generic;
using UnityEngine;
using Facilities;

public class FacilityData
{
    public string Name { get; set; }
    public string Description { get; set; }
    public string ShortDescription { get; set; }
    public List<FacilityConnectionTypes> Arrivalconnectiontypes { get; set; }
    public List<FacilityConnectionTypes> Departureconnectiontypes { get; set; }
    public List<string> Arrivalconnectionids { get; set; }
    public List<string> Departureconnectionids { get; set; }
    public List<string> Arrivalitemconditions { get; set; }
    public List<string> Departureitemconditions { get; set; }
    public string IconName { get; set; }
    public string ButtonSpriteName { get; set; }

    /// <summary>
    /// Stores each list reference as given, so later changes to a passed list show through this
    /// object.
    /// </summary>
    public FacilityData(string name, string description, string shortDescription, List<FacilityConnectionTypes> arrivalconnectiontypes, List<FacilityConnectionTypes> departureconnectiontypes, List<string> arrivalconnectionids, List<string> departureconnectionids, List<string> arrivalitemconditions, List<string> departureitemconditions, string iconName, string buttonSpriteName)
    {
        Name = name;
        Description = description;
        ShortDescription = shortDescription;
        Arrivalconnectiontypes = arrivalconnectiontypes;
        Departureconnectiontypes = departureconnectiontypes;
        Arrivalconnectionids = arrivalconnectionids;
        Departureconnectionids = departureconnectionids;
        Arrivalitemconditions = arrivalitemconditions;
        Departureitemconditions = departureitemconditions;
        IconName = iconName;
        ButtonSpriteName = buttonSpriteName;
    }
    /// <summary>
    /// Every field is read from the same refName, entry and tableName triple, with the quoted
    /// string naming the column.
    /// </summary>
    public FacilityData(string refName, string entry, string tableName)
    {
        // Text fields pass an empty string as the default to GetString.
        Name = GameDataCenter.Inst.GetString(refName, entry, tableName, "Name", "");
        Description = GameDataCenter.Inst.GetString(refName, entry, tableName, "Description", "");
        ShortDescription = GameDataCenter.Inst.GetString(refName, entry, tableName, "ShortDescription", "");
        Arrivalconnectiontypes = GameDataCenter.Inst.GetFacilityConnectionTypesList(refName, entry, tableName, "ArrivalConnectionTypes");
        Departureconnectiontypes = GameDataCenter.Inst.GetFacilityConnectionTypesList(refName, entry, tableName, "DepartureConnectionTypes");
        Arrivalconnectionids = GameDataCenter.Inst.GetStringList(refName, entry, tableName, "ArrivalConnectionIDs");
        Departureconnectionids = GameDataCenter.Inst.GetStringList(refName, entry, tableName, "DepartureConnectionIDs");
        Arrivalitemconditions = GameDataCenter.Inst.GetStringList(refName, entry, tableName, "ArrivalItemConditions");
        Departureitemconditions = GameDataCenter.Inst.GetStringList(refName, entry, tableName, "DepartureItemConditions");
        IconName = GameDataCenter.Inst.GetString(refName, entry, tableName, "IconName", "");
        // A missing or empty icon name becomes CBuilding, so IconName is never empty after this
        // constructor.
        if(string.IsNullOrEmpty(IconName))
        {
            IconName = "CBuilding";
        }
        // ButtonSpriteName gets no such fallback and may stay empty.
        ButtonSpriteName = GameDataCenter.Inst.GetString(refName, entry, tableName, "ButtonSpriteName", "");
    }
}
