/*
 * Holds the saved layout of a ship's parts as a list of PartSaveData records (id, grid position,
 * type, part id, orientation) and moves it to and from JSON files through JSONHelper. Player
 * layouts sit under a save slot, loadout layouts in their own folder and base ship layouts under
 * ShipsData. The player and loadout loaders log and return null when loading fails, while the base
 * layout loader substitutes an empty layout.
 */
using UnityEngine;
using System.Collections.Generic;
using Databox;
using JsonFx.Json;

namespace GameData.ShipParts
{
    [System.Serializable]
    [DataboxType(Name = "Part Save Data")]
    public class PartSaveData: DataboxType
    {
        [UnityEngine.SerializeField]
        public int UUID;

	    [UnityEngine.SerializeField]
        public int PosX;

	    [UnityEngine.SerializeField]
        public int PosY;

	    [UnityEngine.SerializeField]
        public PartTypes Type;

	    [UnityEngine.SerializeField]
        public string PartID;

	    [UnityEngine.SerializeField]
        public OrientationTypes Orientation;

        /// <summary>
        /// Returns the record as a JSON string via JsonFx rather than a hand-built summary.
        /// </summary>
        public override string ToString()
        {
            return JsonWriter.Serialize(this);
        }

        /// <summary>
        /// Databox editor view that shows each field as a label stacked vertically; nothing here
        /// changes the values.
        /// </summary>
        public override void DrawEditor(DataboxObject _databox)
        {
            using (new UnityEngine.GUILayout.VerticalScope())
            {
                UnityEngine.GUILayout.Label("UUID : " + UUID.ToString());
                UnityEngine.GUILayout.Label("PosX : " + PosX.ToString());
                UnityEngine.GUILayout.Label("PosY : " + PosY.ToString());
                UnityEngine.GUILayout.Label("Type : " + Type.ToString());
                UnityEngine.GUILayout.Label("PartID : " + PartID);
                UnityEngine.GUILayout.Label("Orientation : " + Orientation.ToString());
            }
        }
    }


    public class ShipPartSaveData
    {
        public List<PartSaveData> PartList { get; set; }

        /// <summary>
        /// A fresh instance starts with an empty PartList, which is also what LoadShipPartJSON
        /// falls back to.
        /// </summary>
        public ShipPartSaveData()
        {
            PartList = new List<PartSaveData>();
        }

        public void SaveJSON(string filename, bool toStreamingAssets = false)
        {
            JSONHelper.SaveJSONObject(filename, this, toStreamingAssets);
        }

        // Load data from the player's ship parts file in persistent data
        public static ShipPartSaveData LoadPlayerShipPartDataByIndex(int shipIndex, string slot)
        {
            // The path is relative, for example slot "A" and index 2 give
            // "A/ShipPartLayout/2.json". On failure this logs and returns null, so callers must
            // check for null.
            ShipPartSaveData data = JSONHelper.LoadUserJSONAsObject<ShipPartSaveData>(slot + "/ShipPartLayout/" + string.Concat(shipIndex.ToString(), ".json"));
            if (data == null)
                Debug.LogError("Error :: Can't Deserialize ship part index " + shipIndex.ToString());

            return data;
        }

        // Load data from the loadout dock's ship parts file in persistent data
        public static ShipPartSaveData LoadLoadoutShipPartDataByIndex(int shipIndex)
        {
            // Index 2 reads "LoadoutShipPartLayout/2.json"; unlike player layouts this path has no
            // slot prefix, and callers must handle null.
            ShipPartSaveData data = JSONHelper.LoadUserJSONAsObject<ShipPartSaveData>("LoadoutShipPartLayout/" + string.Concat(shipIndex.ToString(), ".json"));
            if (data == null)
                Debug.LogError("Error :: Can't Deserialize loadout ship part index " + shipIndex.ToString());

            return data;
        }

        // Delete the player's ship parts file in persistent data
        public static void DeletePlayerShipPartDataByIndex(int shipIndex, string slot)
        {
            // Builds the same slot-relative path as LoadPlayerShipPartDataByIndex, so it removes
            // the file that method reads.
            JSONHelper.DeleteUserJSON(slot + "/ShipPartLayout/" + string.Concat(shipIndex.ToString(), ".json"));
        }

        public static ShipPartSaveData LoadShipPartLayout(int shipId)
        {
            // Example: shipId 7 reads "ShipsData/ShipPartLayout/7.json".
            return LoadShipPartJSON("ShipsData/ShipPartLayout/" + shipId.ToString() + ".json");
        }

        private static ShipPartSaveData LoadShipPartJSON(string path)
        {
            var partDictionary = JSONHelper.LoadJSONAsObject<ShipPartSaveData>(path);
            // When the load returns null an empty layout is returned instead, so this path never
            // hands back null and logs nothing.
            if (partDictionary == null)
                partDictionary = new ShipPartSaveData();
            
            return partDictionary;
        }
    }
}
