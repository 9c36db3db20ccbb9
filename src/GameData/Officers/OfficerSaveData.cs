using Databox;
using System.Collections.Generic;
using UnityEngine;
using PlayerData.Inventory;

namespace GameData.Officers
{
    [System.Serializable]
    [DataboxType(Name = "Officer Save Data")]
    public class OfficerSaveData : DataboxType
    {
        [SerializeField]
        public string UUID; //This is Primary key. Immutable (cannot be changed)
        [SerializeField]
        public int BaseID; //This must be matching the Officer DBEntry Set BaseName. Only meant to referenced by other than 0
        [SerializeField]
        public int CurrentLevel;
        [SerializeField]
        public int CurrentEXP;
        [SerializeField]
        public int VictoryPoint;
        [SerializeField]
        public int CurrentRelationship;
        [SerializeField]
        public ItemLocation Location;
        /// <summary>
        /// ChapItems, Chapters and ChapterHeader are parallel lists: index i in each belongs to the
        /// same entry.
        /// </summary>
        [SerializeField]
        //Each chapterdatabase will have their own Juncture (that's stored in the chapter)
        public List<string> ChapItems = new List<string>(); //This is the SubItem.
        [SerializeField]
        public List<string> Chapters = new List<string>(); //This is the chapterLocalID link
        [SerializeField]
        public List<string> ChapterHeader = new List<string>(); //This is the chapterHeader.

        public override void DrawEditor(DataboxObject _databox)
        {
            using (new GUILayout.VerticalScope())
            {
                GUILayout.Label("UUID : " + UUID);
                GUILayout.Label("BaseID : " + BaseID);
                GUILayout.Label("CurrentLevel : " + CurrentLevel);
                GUILayout.Label("CurrentEXP : " + CurrentEXP);
                GUILayout.Label("VictoryPoint : " + VictoryPoint);
                GUILayout.Label("CurrentRelationship : " + CurrentRelationship);
                GUILayout.Label("Location : " + Location.LocationString());
                GUILayout.Label("Item ID / Chapterheader / Chapter: ");
                GUILayout.Space(0.5f);
                // Only ChapItems sets the count; if either other list is shorter, indexing it
                // throws.
                for (int i = 0; i < ChapItems.Count; i++)
                {
                    GUILayout.Label("ItemID: " + ChapItems[i]);
                    GUILayout.Label("ChapterHeaderLocalID: " + ChapterHeader[i]);
                    GUILayout.Label("ChapterLocalID: " + Chapters[i]);
                }
            }
        }

    }
}
