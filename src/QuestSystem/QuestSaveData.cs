/*
 * Databox record of one quest line's saved progress, with an editor drawer that shows the ID and
 * timestamp and lets the current quest index be edited.
 */
using System;
using Databox;
using UnityEngine;

namespace QuestSystem
{
    [Serializable, DataboxType(Name = "QuestSaveData")]
    public class QuestSaveData : DataboxType
    {
        [SerializeField]
        public string QuestLineID;
        [SerializeField]
        public int CurrentQuest;
        [SerializeField]
        public long CountdownTimeStamp;


        public override void DrawEditor(DataboxObject _databox) {
            using (new GUILayout.VerticalScope()) {
                GUILayout.Label($"QuestLineID : {QuestLineID}");
                string str = CurrentQuest.ToString();
                GUILayout.Label("Current Quest:");
                // TryParse writes 0 on invalid or empty text, so clearing the field resets
                // CurrentQuest to 0.
                int.TryParse(GUILayout.TextField(str), out CurrentQuest);
                GUILayout.Label($"CountdownTimeStamp : {CountdownTimeStamp}");
            }
        }
    }
}
