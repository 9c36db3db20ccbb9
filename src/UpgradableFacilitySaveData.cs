/*
 * Holds one integer upgrade level, shown and edited as text in the Databox editor.
 */
using UnityEngine;
using Databox;


public class UpgradableFacilitySaveData : DataboxType
{
    [SerializeField]
    public int CurrentUpgrade;

    public override void DrawEditor(DataboxObject _databox)
    {
        using (new GUILayout.VerticalScope())
        {
            string s = CurrentUpgrade.ToString();
            GUILayout.Label("Current Upgrade :");
            // If the typed text fails to parse, the level becomes 0.
            int.TryParse(GUILayout.TextField(s), out CurrentUpgrade);
        }
    }
}
