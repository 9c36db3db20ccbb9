/*
 * Wraps a list of officer save records so it can be written to and read from JSON through
 * JSONHelper. The static loaders build a path either from a ship layout id or from a fixed
 * player-default file, and they hand back whatever JSONHelper deserializes.
 */
using GameData.Officers;
using System.Collections.Generic;
using UnityEngine;

namespace GameData.Officers
{
    public class OfficersJSONData
    {
        //This was originally supposed to exist as 1 file only
        //but since we have to segregate OfficerData for each ships, that's not possible
        public List<OfficerSaveData> OfficerList
        {
            get;
            set;
        }
        public OfficersJSONData()
        {
            // A new instance starts with an empty list, so saving it before anything is added
            // writes an empty officer list.
            OfficerList = new List<OfficerSaveData>();
        }

        public void SaveJSON(string filename, bool toStreamingAssets = false)
        {
            JSONHelper.SaveJSONObject(filename, this, toStreamingAssets);
        }

        public static OfficersJSONData LoadShipOfficersData(int layoutId)
        {
            // For example, layoutId 12 reads "ShipsData/ShipOfficers/12.json".
            return LoadOfficerJSON("ShipsData/ShipOfficers/" + layoutId.ToString() + ".json");
        }

        public static OfficersJSONData LoadPlayerDefaultOfficersData()
        {
            return LoadOfficerJSON("PlayerDefault/DefaultOfficers.json");
        }

        /// <summary>
        /// Returns null when deserialization fails and only logs the error, so callers must check
        /// the result before using OfficerList.
        /// </summary>
        private static OfficersJSONData LoadOfficerJSON(string path)
        {
            OfficersJSONData officerData = JSONHelper.LoadJSONAsObject<OfficersJSONData>(path);
            if (officerData == null)
            {
                Debug.LogError("Error :: Can't Deserialize Default Officers");
            }

            return officerData;
        }
    }
}
