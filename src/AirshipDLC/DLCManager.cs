/*
 * Reads the game's DLC list from Steam once at startup and sorts it into lists of installed DLC
 * app ids and of item keys. Start fills dlcList first, then InitDLCItems walks it. Each available
 * DLC (or every DLC in the editor) is checked for installation. Its item keys, fetched from
 * DLCDataManager, go to either the installed or the not-installed list. If Steam is not
 * initialized, all lists stay empty but non-null. Before Start runs they are null, so readers must
 * run afterwards.
 */
using Projectiles;
using Steamworks;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AirshipDLC
{
    public class DLCManager : MonoBehaviour
    {
        public static DLCManager Inst;

        /// <summary>
        /// Snapshot of one Steam DLC entry; AppId is kept as a string and turned back into an
        /// AppId_t with uint.Parse wherever Steam is queried again.
        /// </summary>
        public struct DLCDetail
        {
            public string AppId;
            public bool Available;
            public string DLCName;

            public DLCDetail(string appId, bool available, string dlcName)
            {
                AppId = appId;
                Available = available;
                DLCName = dlcName;
            }
        }

        private List<DLCDetail> dlcList;
        public List<DLCDetail> DLCList => dlcList;

        private List<string> allInstalledDLC;
        public List<string> AllInstalledDLC => allInstalledDLC;

        private List<string> allInstalledDLCKeyItems;
        public List<string> AllInstalledDLCKeyItems => allInstalledDLCKeyItems;

        private List<string> allNoneInstalledDLCKeyItems;
        public List<string> AllNoneInstalledDLCKeyItems => allNoneInstalledDLCKeyItems;

        private void Awake()
        {
            // The first instance stays the singleton; a later one leaves Inst unchanged.
            if (Inst == null)
            {
                Inst = this;
            }
        }

        private void Start()
        {
            dlcList = new List<DLCDetail>();
            allInstalledDLC = new List<string>();
            allInstalledDLCKeyItems = new List<string>();
            allNoneInstalledDLCKeyItems = new List<string>();
            // The lists are created before the Steam check, so callers get empty lists rather than
            // null when Steam is unavailable.
            if (SteamManager.Initialized)
            {
                GetDLCCount();
                InitDLCItems();
            }
        }

        private void GetDLCCount()
        {
            int appCount = SteamApps.GetDLCCount();
            for (int i = 0; i < appCount; i++)
            {
                // 128 is the name buffer size passed to Steam; indices for which Steam returns
                // false are skipped, so dlcList can hold fewer entries than appCount.
                if (SteamApps.BGetDLCDataByIndex(i, out AppId_t dlcs, out bool available, out string dlcName, 128))
                {
                    dlcList.Add(new DLCDetail(dlcs.ToString(), available, dlcName));
                }
            }
        }

        private void InitDLCItems()
        {
            foreach (DLCDetail item in dlcList)
            {
                // Unavailable DLC are skipped in builds but processed in the editor; skipped DLC
                // add nothing to any of the three lists.
                if (item.Available || Application.isEditor)
                {
                    if (SteamApps.BIsDlcInstalled(new AppId_t(uint.Parse(item.AppId))))
                    {
                        allInstalledDLC.Add(item.AppId);
                        // DLCDataManager.Inst must already be set up when Start runs, since every
                        // processed DLC queries it.
                        foreach (var val in DLCDataManager.Inst.GetDLCItemListByID(item.AppId))
                        {
                            allInstalledDLCKeyItems.Add(val);
                        }
                    }
                    else
                    {
                        foreach (var val in DLCDataManager.Inst.GetDLCItemListByID(item.AppId))
                        {
                            allNoneInstalledDLCKeyItems.Add(val);
                        }
                    }
                }
            }
        }
    }
}
