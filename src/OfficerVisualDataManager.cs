/*
 * Exposes read-only lookups of officer visual asset names held by GameDataCenter in the
 * officer_visual data set. Awake publishes the static Inst and loads the set. Each getter turns
 * the numeric id into its string row key and reads one string column of the OfficerVisuals table.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using UnityEngine;


public class OfficerVisualDataManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it is null for any caller that runs before this component wakes, and a
    /// later instance overwrites it.
    /// </summary>
    public static OfficerVisualDataManager Inst;
    readonly string refName = "officer_visual";
    string tableName = "OfficerVisuals";

    string portraitValueName = "Portrait";
    string landscapeValueName = "Landscape";
    string badgeValueName = "Badge";
    string insigniaValueName = "Insignia";
    string bannerValueName = "Banner";
    string questIconValueName = "PortIcon";

    void Awake()
    {
        Inst = this;
        GameDataCenter.Inst.Load(refName);
    }

    public System.Collections.Generic.ICollection<string> GetOfficerVisualidList()
    {
        return GameDataCenter.Inst.GetEntryList(refName, tableName);
    }


    /// <summary>
    /// The id becomes the row key through ToString, so id 12 reads the row keyed "12". The other
    /// getters follow the same pattern with a different column.
    /// </summary>
    public string GetPortraitByID(int officerVisualid)
    {
        return GameDataCenter.Inst.GetString(refName, officerVisualid.ToString(), tableName, portraitValueName);
    }

    public string GetLandscapeByID(int officerVisualid)
    {
        return GameDataCenter.Inst.GetString(refName, officerVisualid.ToString(), tableName, landscapeValueName);
    }

    public string GetBadgeByID(int officerVisualid)
    {
        return GameDataCenter.Inst.GetString(refName, officerVisualid.ToString(), tableName, badgeValueName);
    }

    public string GetInsigniaByID(int officerVisualid)
    {
        return GameDataCenter.Inst.GetString(refName, officerVisualid.ToString(), tableName, insigniaValueName);
    }

    public string GetBannerByID(int officerVisualid)
    {
        return GameDataCenter.Inst.GetString(refName, officerVisualid.ToString(), tableName, bannerValueName);
    }

    /// <summary>
    /// Reads the PortIcon column, not a column named after quest icons.
    /// </summary>
    public string GetQuestIconByID(int officerVisualid)
    {
        return GameDataCenter.Inst.GetString(refName, officerVisualid.ToString(), tableName, questIconValueName);
    }



}
