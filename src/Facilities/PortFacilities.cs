/*
 * Builds and caches one facilities record per port from a GameDataCenter database whose name joins
 * a fixed prefix and the port name. GetPortFacilitie returns the cached object for a port name, so
 * each port's database is read only once. The constructor loads that database when it is
 * available. It turns every Facilities entry into both a FacilityData and an
 * UpgradableFacilityData, and reads warehouse and hangar data from row "0" of their own tables.
 * When a table or the whole database is missing, it uses default-constructed objects instead. The
 * index getters return null for an index at or past the end of their lists.
 */
using System.Collections.Generic;

namespace Facilities
{
    public class PortFacilities
    {
        private readonly string refNamePrefix = "port_facilities";
        /// <summary>
        /// Computed on each read; for example, portName "north" gives "port_facilities:north".
        /// </summary>
        private string refName { get => refNamePrefix + ":" + portName; }
        private string portName;

        private const string FacilitiesTableName = "Facilities";
        public List<FacilityData> facilitiesData;

        private List<UpgradableFacilityData> upgradableFacilitiesData;

        private const string WarehouseTableName = "Warehouse";
        public UpgradableFacilityData warehouseData;

        private const string HangarTableName = "Dock";
        public UpgradableFacilityData hangarData;
        
        /// <summary>
        /// Static cache shared by every caller and keyed by port name; nothing here removes
        /// entries, so a port's data is built once per run.
        /// </summary>
        private static Dictionary<string, PortFacilities> portFacilitieCaches = new Dictionary<string, PortFacilities>();

        public static PortFacilities GetPortFacilitie(string portNameIn) {
            if(!portFacilitieCaches.ContainsKey(portNameIn)) {
                portFacilitieCaches[portNameIn] = new PortFacilities(portNameIn);
            }
            return portFacilitieCaches[portNameIn];
        }
        public PortFacilities(string portNameIn) {
            portName = portNameIn;
            facilitiesData = new List<FacilityData>();
            upgradableFacilitiesData = new List<UpgradableFacilityData>();

            // warehouseData and hangarData are assigned on every branch below, so they are never
            // null after construction.
            if(GameDataCenter.Inst.IsDatabaseAvailable(refName)) {
                GameDataCenter.Inst.Load(refName);

                var entryList = GameDataCenter.Inst.GetEntryList(refName, FacilitiesTableName);
                if(entryList != null) {
                    foreach(var entry in entryList) {
                        // Both objects come from the same entry in the same order, so
                        // facilitiesData and upgradableFacilitiesData stay parallel by index.
                        FacilityData data = new FacilityData(refName, entry, FacilitiesTableName);
                        facilitiesData.Add(data);

                        UpgradableFacilityData upgradableData = new UpgradableFacilityData(refName, entry, FacilitiesTableName);
                        upgradableFacilitiesData.Add(upgradableData);
                    }
                }
                if(IsHasBuildingTable(WarehouseTableName)) {
                    // The warehouse and dock tables are read from row key "0" only.
                    warehouseData = new UpgradableFacilityData(refName, "0", WarehouseTableName);
                }
                else {
                    warehouseData = new UpgradableFacilityData();
                }
                if(IsHasBuildingTable(HangarTableName)) {
                    hangarData = new UpgradableFacilityData(refName, "0", HangarTableName);
                }
                else {
                    hangarData = new UpgradableFacilityData();
                }
            }
            else {
                warehouseData = new UpgradableFacilityData();
                hangarData = new UpgradableFacilityData();
            }
        }

        public FacilityData GetFacilityDataByIndex(int index) {
            if(index >= facilitiesData.Count) {
                return null;
            }
            return facilitiesData[index];
        }

        public UpgradableFacilityData GetUpgradableFacilityDataByIndex(int index) {
            if(index >= upgradableFacilitiesData.Count) {
                return null;
            }
            return upgradableFacilitiesData[index];
        }

        public bool IsHasBuildingTable(string table) {
            return GameDataCenter.Inst.IsDatabaseContainTable(refName, table);
        }

        /// <summary>
        /// Reads the Facilities column of row "0" in the given table as a list of ints.
        /// </summary>
        public List<int> GetFacilitiesList(string tableName) {
            return GameDataCenter.Inst.GetIntList(refName, "0", tableName, FacilitiesTableName);
        }

    }
}
