/*
 * ItemLocation packs a location type and an id into one number, the enum's integer value plus the
 * id, kept as a string, and can unpack such a string back into type and id. ItemSaveData holds one
 * saved item's identifiers and current state fields for Databox, and draws an editor panel where
 * only Id and integrity can be edited.
 */
using Databox;
using UnityEngine;
using System;
namespace PlayerData.Inventory
{
    public struct ItemLocation
    {
        public LOCATION_TYPES LocationType;

        public int LocationId;
        string locationString;
        public ItemLocation(LOCATION_TYPES locationType, int baseId = 0)
        {
            LocationType = locationType;
            // The zero type always gets id 0, so its string is "0" whatever baseId was passed.
            if (locationType == 0)
            {
                LocationId = 0;
            }
            else
            {
                LocationId = baseId;
            }
            // For a type valued 20000 and id 7 this gives "20007".
            locationString = ((int)LocationType + LocationId).ToString();
        }
        public ItemLocation(string locationstring)
        {
            locationString = locationstring;
            // A non-numeric string makes Convert throw, while a value of zero or below skips the
            // search and reaches the fallback.
            int loc = System.Convert.ToInt32(locationString);
            if (loc > 0)
            {
                Array types = Enum.GetValues(typeof(LOCATION_TYPES));
                // Largest base first: a WorldMap key such as 30005 divided by Ship's base is 1 too.
                Array.Reverse(types);
                foreach (LOCATION_TYPES locType in types)
                {
                    if (locType != 0)
                    {
                        // Integer division equals 1 only when loc lies between the type value and
                        // twice it, so parsing "20007" against a type valued 20000 yields id 7.
                        if (loc / (int)locType == 1)
                        {
                            LocationType = locType;
                            LocationId = loc % (int)locType;
                            return;
                        }
                    }
                }
            }
            // Reached when no type matches or loc is not positive.
            LocationType = LOCATION_TYPES.Treasury;
            LocationId = 0;
        }
        public string LocationString()
        {
            if (locationString == null)
            {
                // Built lazily because a default-initialized struct has a null string.
                locationString = ((int)LocationType + LocationId).ToString();
            }
            return locationString;
        }
        public static bool operator ==(ItemLocation c1, ItemLocation c2)
        {
            // Only type and id are compared; the cached string is ignored.
            return c1.LocationType == c2.LocationType && c1.LocationId == c2.LocationId;
        }
        public static bool operator !=(ItemLocation c1, ItemLocation c2)
        {
            return c1.LocationType != c2.LocationType || c1.LocationId != c2.LocationId;
        }
    }

    [System.Serializable]
    [DataboxType(Name = "ItemInventory")]
    public class ItemSaveData : DataboxType
    {
        [SerializeField]
        public int UUID;
        [SerializeField]
        public string Id;

        [SerializeField]
        public int CurrentIntegrity;
        [SerializeField]
        public ItemCondition CurrentCondition;
        [SerializeField]
        public int CurrentDurability;
        [SerializeField]
        public ItemQuality CurrentQuality;
        
        public override void DrawEditor(DataboxObject _databox)
        {
            using (new GUILayout.VerticalScope())
            {
                GUILayout.Label("UUID:" + UUID.ToString());
                GUILayout.Label("ItemGameID:");
                Id = GUILayout.TextField(Id);
                
                string itemIntegrity = CurrentIntegrity.ToString();
                GUILayout.Label("Current Integrity:");
                // TryParse sets CurrentIntegrity to 0 when the typed text is not a number.
                int.TryParse(GUILayout.TextField(itemIntegrity), out CurrentIntegrity);
                
                GUILayout.Label("Current Condition:" + CurrentCondition.ToString());
                GUILayout.Label("Current Durability:" + CurrentDurability.ToString());
                GUILayout.Label("Current Quality:" + CurrentQuality.ToString());
            }
        }
    }
}
