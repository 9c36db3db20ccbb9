/*
 * One promotion step: a level, plus item IDs and amounts kept as parallel lists, looked up through
 * a dictionary built from those lists on first use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class OfficerPromoteRequirement
{
    public int Level;
    public List<string> ItemIDs;
    public List<int> ItemAmount;
    private Dictionary<string, int> ItemDict = new Dictionary<string, int>();

    public int GetRequireItemAmount(string itemID)
    {
        if (ItemDict == null)
            ItemDict = new Dictionary<string, int>();

        // The dictionary is filled only while empty. Pairs run to the shorter list, null IDs are
        // skipped and a repeated ID keeps its last amount, so IDs [a, b, a] with amounts [1, 2, 3]
        // give a=3, b=2.
        if (ItemDict.Count == 0 && ItemIDs != null && ItemAmount != null)
        {
            for (int i = 0; i < ItemIDs.Count && i < ItemAmount.Count; i++)
            {
                if (ItemIDs[i] != null)
                    ItemDict[ItemIDs[i]] = ItemAmount[i];
            }
        }

        int itemAmount = -1;
        ItemDict.TryGetValue(itemID, out itemAmount);
        return itemAmount;
    }
}
