/*
 * Holds upgrade settings for a facility group, read from a GameDataCenter table entry, and turns
 * the raw ExpansionItem strings into parallel lists of item IDs and amounts. The table constructor
 * must call SplitExpansionItem after _expansionItem is read, because the two nested lists are
 * derived only there.
 */
using System.Collections.Generic;

public class UpgradableFacilityData
{
    public List<int> Facilities { get; set; }
    public bool IsFacilityActive { get; set; }
    public int StartLevel { get; set; }
    public List<int> UpgradedValue { get; set; }
    /// <summary>
    /// Raw ExpansionItem strings, kept private; only the split lists are exposed.
    /// </summary>
    private List<string> _expansionItem { get; set; }
    public List<List<string>> ExpansionItemID { get; set; }
    public List<List<int>> ExpansionItemAmount { get; set; }

    /// <summary>
    /// Gives empty lists everywhere, so an instance made this way can be read without null checks.
    /// </summary>
    public UpgradableFacilityData()
    {
        Facilities = new List<int>();
        IsFacilityActive = false;
        StartLevel = 0;
        UpgradedValue = new List<int>();
        _expansionItem = new List<string>();
        ExpansionItemID = new List<List<string>>();
        ExpansionItemAmount = new List<List<int>>();
    }
    public UpgradableFacilityData(string refName, string entry, string tableName)
    {
        Facilities = GameDataCenter.Inst.GetIntList(refName, entry, tableName, "Facilities");
        IsFacilityActive = GameDataCenter.Inst.GetBool(refName, entry, tableName, "IsFacilityActive");
        StartLevel = GameDataCenter.Inst.GetInt(refName, entry, tableName, "StartLevel", 0);
        UpgradedValue = GameDataCenter.Inst.GetIntList(refName, entry, tableName, "UpgradedValue");
        _expansionItem = GameDataCenter.Inst.GetStringList(refName, entry, tableName, "ExpansionItem");
        SplitExpansionItem();
    }

    /// <summary>
    /// Each string is one expansion step made of id:amount pairs separated by '|'; a:2|b:5 adds IDs
    /// [a, b] and amounts [2, 5] at the same index i.
    /// </summary>
    void SplitExpansionItem()
    {
        ExpansionItemID = new List<List<string>>();
        ExpansionItemAmount = new List<List<int>>();
        for (int i = 0; i < _expansionItem.Count; i++)
        {
            var split = _expansionItem[i].Split('|');
            ExpansionItemID.Add(new List<string>());
            ExpansionItemAmount.Add(new List<int>());
            for (int j = 0; j < split.Length; j++)
            {
                var subsplit = split[j].Split(':');
                ExpansionItemID[i].Add(subsplit[0]);
                // A pair without ':' throws IndexOutOfRangeException and a non-numeric amount
                // throws FormatException, so one bad cell fails the whole constructor.
                ExpansionItemAmount[i].Add(int.Parse(subsplit[1]));
            }
        }
    }
}
