/*
 * Holds the data for one spoil-of-war slot. A null itemID, which CargoGridButton treats as an
 * empty slot, and a uuid of -1 are the defaults. The constructor replaces a null stackable list
 * with a new empty one.
 */
using System.Collections.Generic;


namespace SpoilOfWar {
    public class SpoilOfWarItem {
        public int uuid = -1;

        public string itemID;
        public List<int> stackableList;
        public ItemQuality quality;

        public SpoilOfWarItem(int in_uuid = -1, string in_ItemID = null, List<int> in_stackableList = null, ItemQuality in_quality = ItemQuality.I) {
            this.uuid = in_uuid;
            this.itemID = in_ItemID;

            if (in_stackableList != null) {
                this.stackableList = in_stackableList;
            } else {
                this.stackableList = new List<int>();
            }

            this.quality = in_quality;
        }
    }
}
