/*
 * Builds one item record in its constructor by reading each column of a single table entry through
 * GameDataCenter.Inst, then works out the quest-guide flag and map icon from the raw values. The
 * core attributes have getters only and are fixed after construction, while the guide and quest
 * members are public and can be changed later. Several lookups pass fallback values, so columns
 * that return nothing still give usable numbers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameData.Item
{
    [Serializable]
    public class ItemData
    {
        /// <summary>
        /// These backing fields have no setters, so the constructor is the only place in this class
        /// that assigns them.
        /// </summary>
        private string id;
        private string shortName;
        private string fullName;
        private string shortDescription;
        private string fullDescription;
        private string itemFucntion;
        private int weight = 0;

        private ItemRarities rarity;
        private ItemTypes type;
        private string subType;
        private int medianPrice;
        private string sprite;
        private int stackSize;
        private int durability;

        private ItemVisibility visibility;

        public string Id
        {
            get { return id; }
        }

        public string ShortName
        {
            get { return shortName; }
        }

        public string FullName
        {
            get { return fullName; }
        }

        public string ShortDescription
        {
            get { return shortDescription; }
        }

        public string FullDescription
        {
            get { return fullDescription; }
        }

        public string ItemFucntion
        {
            get { return itemFucntion; }
        }

        public int Weight
        {
            get { return weight; }
        }

        public ItemRarities Rarity
        {
            get { return rarity; }
        }

        public ItemTypes Type
        {
            get { return type; }
        }

        public string SubType
        {
            get { return subType; }
        }

        public int MedianPrice
        {
            get { return medianPrice; }
        }

        public string Sprite
        {
            get { return sprite; }
        }

        public int StackSize
        {
            get { return stackSize; }
        }

        public int Durability
        {
            get { return durability; }
        }

        public ItemVisibility Visibility
        {
            get { return visibility; }
        }

        /// <summary>
        /// Filled from the OfficerVisualID column; -1 means none, and any value above -1 forces the
        /// OQ map icon.
        /// </summary>
        public int IconVisualID;

        public bool IsQuestLogItem;
        /// <summary>
        /// Set only for PORT and SCRIPTED_ENCOUNTER guide locations; for every other location type
        /// it keeps its default of false.
        /// </summary>
        public bool IsNoGuideLoQuestLogItem;
        public List<int> UnlockingPortIDs = new List<int>();

        public AbstractLocationPoint.LocationType GuideLocation { get; set; }
        public int GuideLocationID { get; set; }
        public GuideMapIconType GuideMapIconID { get; set; }
        public WorldCoords GuideMapWorldCoord { get; set; }
        public int GuideMapRadius { get; set; }

        public ItemData(
            string refName,
            string entry,
            string tableName)
        {
            // The entry key doubles as the item id, and refName, entry and tableName together
            // select the row for every lookup below.
            this.id = entry;
            this.shortName = GameDataCenter.Inst.GetString(refName, entry, tableName, "Shortname");
            this.fullName = GameDataCenter.Inst.GetString(refName, entry, tableName, "Fullname");
            this.shortDescription = GameDataCenter.Inst.GetString(refName, entry, tableName, "ShortDescription");
            this.fullDescription = GameDataCenter.Inst.GetString(refName, entry, tableName, "FullDescription");
            this.itemFucntion = GameDataCenter.Inst.GetString(refName, entry, tableName, "ItemFunction");
            this.sprite = GameDataCenter.Inst.GetString(refName, entry, tableName, "Sprite");
            this.weight = GameDataCenter.Inst.GetInt(refName, entry, tableName, "Weight");
            this.type = GameDataCenter.Inst.GetItemTypes(refName, entry, tableName, "Type");
            this.rarity = GameDataCenter.Inst.GetItemRarities(refName, entry, tableName, "Rarity");
            this.subType = GameDataCenter.Inst.GetString(refName, entry, tableName, "SubType");
            // Fallbacks are MedianPrice 100, StackSize 1 and Durability 3, while Weight passes no
            // fallback.
            this.medianPrice = GameDataCenter.Inst.GetInt(refName, entry, tableName, "MedianPrice", 100);
            this.stackSize = GameDataCenter.Inst.GetInt(refName, entry, tableName, "StackSize", 1);
            this.visibility = GameDataCenter.Inst.GetItemVisibility(refName, entry, tableName, "Visibility");
            this.durability = GameDataCenter.Inst.GetInt(refName, entry, tableName, "Durability", 3);

            // Replaces the empty list from the field initializer with whatever the lookup returns.
            UnlockingPortIDs = GameDataCenter.Inst.GetIntList(refName, entry, tableName, "UnlockingPort");

            GuideLocation = GameDataCenter.Inst.GetLocationType(refName, entry, tableName, "GuideLocation");
            GuideLocationID = GameDataCenter.Inst.GetInt(refName, entry, tableName, "GuideLocationID", -1);
            // A port guide whose GuideLocationID comes back as -1, the fallback value, is marked
            // as having no guide location.
            if (GuideLocation == AbstractLocationPoint.LocationType.PORT)
            {
                IsNoGuideLoQuestLogItem = GuideLocationID == -1;
            }
            string mapIcon = GameDataCenter.Inst.GetString(refName, entry, tableName, "GuideMapIconID");
            GuideMapIconID = QuestSystem.QuestList.GetMapIconEnumFromMapIconStringName(mapIcon);
            // Scripted encounters count as having a guide only when coordinates come back; other
            // location types copy or default the coordinates without touching the flag.
            WorldCoords? coords = GameDataCenter.Inst.GetWorldCoords(refName, entry, tableName, "GuideMapWorldCoord");
            if (coords != null)
            {
                GuideMapWorldCoord = (WorldCoords)coords;
                if(GuideLocation == AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER)
                {
                    IsNoGuideLoQuestLogItem = false;
                }
            }
            else
            {
                // A default struct value keeps the property assigned when no coordinate is found.
                GuideMapWorldCoord = new WorldCoords();
                if(GuideLocation == AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER)
                {
                    IsNoGuideLoQuestLogItem = true;
                }
            }
            GuideMapRadius = GameDataCenter.Inst.GetInt(refName, entry, tableName, "GuideMapRadius", -1);

            // The icon is settled in order: the parsed GuideMapIconID, then OQ when
            // OfficerVisualID is 0 or more, then GQ for quest log items with an empty icon string
            // and no officer visual. The last two cannot both apply. Example: IsQuestLogItem true,
            // empty icon string and OfficerVisualID -1 gives GQ, while OfficerVisualID 4 gives OQ
            // whatever the icon string said.
            IconVisualID = GameDataCenter.Inst.GetInt(refName, entry, tableName, "OfficerVisualID", -1);
            if(IconVisualID > -1)
            {
                GuideMapIconID = GuideMapIconType.OQ;
            }
            IsQuestLogItem = GameDataCenter.Inst.GetBool(refName, entry, tableName, "IsQuestLogItem");
            if (IsQuestLogItem && string.IsNullOrEmpty(mapIcon) && IconVisualID <= -1)
            {
                GuideMapIconID = GuideMapIconType.GQ;
            }
        }
    }
}
