/*
 * Databox value type holding one merchant's restock state: restockable and unrestockable ID lists,
 * two restock timestamps and the spent budget. DrawEditor draws an IMGUI form whose text fields
 * and list rows write straight back into these fields on each GUI pass.
 */
using System.Collections.Generic;
using UnityEngine;
using Databox;

public class MerchantSaveData : DataboxType
{
    [SerializeField]
    public List<string> RestockableIDList = new List<string>();

    [SerializeField]
    public long LastRestockInventoryTimeStamp;

    [SerializeField]
    public long LastRestockBudgetTimeStamp;

    [SerializeField]
    public List<string> UnrestockableIDList = new List<string>();

    [SerializeField]
    public int SpentBudget;


    public override void DrawEditor(DataboxObject _databox)
    {
        using (new GUILayout.VerticalScope())
        {
            string inputLRITimeStamp = LastRestockInventoryTimeStamp.ToString();
            GUILayout.Label("Last Restock Inventory TimeStamp :");
            // long.TryParse sets the out value to 0 on failure, so typing "12a" replaces the
            // timestamp with 0 on that pass.
            long.TryParse(GUILayout.TextField(inputLRITimeStamp), out LastRestockInventoryTimeStamp);
            string inputLRBTimeStamp = LastRestockBudgetTimeStamp.ToString();
            GUILayout.Label("Last Restock Budget TimeStamp :");
            long.TryParse(GUILayout.TextField(inputLRBTimeStamp), out LastRestockBudgetTimeStamp);
            GUILayout.Label("RestockableIDList :");
            // Appends an empty ID, which shows as a blank row on the next draw.
            if (GUILayout.Button("add entry"))
            {
                RestockableIDList.Add("");
            }

            for (int i = 0; i < RestockableIDList.Count; i++)
            {
                using (new GUILayout.HorizontalScope())
                {
                    RestockableIDList[i] = GUILayout.TextArea(RestockableIDList[i]);
                    if (GUILayout.Button("-", GUILayout.Width(20)))
                    {
                        // Count is re-read on each iteration, so the loop shortens after a
                        // removal. The item that shifts into index i is not drawn until the next
                        // GUI pass.
                        RestockableIDList.RemoveAt(i);
                    }
                }
            }

            GUILayout.Label("UnrestockableIDList :");
            if (GUILayout.Button("add entry"))
            {
                UnrestockableIDList.Add("");
            }

            for (int i = 0; i < UnrestockableIDList.Count; i++)
            {
                using (new GUILayout.HorizontalScope())
                {
                    UnrestockableIDList[i] = GUILayout.TextArea(UnrestockableIDList[i]);
                    if (GUILayout.Button("-", GUILayout.Width(20)))
                    {
                        UnrestockableIDList.RemoveAt(i);
                    }
                }
            }
            string inputUSB = SpentBudget.ToString();
            GUILayout.Label("Spent Budget :");
            // Same parse rule as the timestamps: text that is not an integer sets SpentBudget to
            // 0.
            int.TryParse(GUILayout.TextField(inputUSB), out SpentBudget);
        }
    }
}
