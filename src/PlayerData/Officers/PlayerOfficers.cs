/*
 * Manages the player's officer roster by keeping one ownership entry per officer UUID in the
 * "Officers" table, next to the world save data held by OfficerWorldManager. Reads merge the two
 * sources: they fetch the world save and then overwrite its Location from the ownership entry. Add
 * creates both records and may seat the new officer on the active ship's command parts.
 * CalculateOfficerPoint turns EXP into levels, checking and consuming promotion items. Chapter
 * unlocks are queued by item ID and applied later in one batch. A scan over the active ship and
 * the escort ships collects skill bonuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameData.Officers;
using PlayerData.Inventory;
using QuestSystem;
using UnityEngine.Events;

namespace PlayerData.Officers
{
    public class PlayerOfficers : BasePlayerSaveObject
    {
        /// <summary>
        /// After the base load, StoryLineManager is told about each owned officer's base ID, so
        /// storyline state follows the loaded roster.
        /// </summary>
        public override void Load(string path)
        {
            base.Load(path);
            foreach (OfficerSaveData officerSaveData in GetAllOfficers())
            {
                StoryLineManager.Inst.CheckUpdateStorylineOfficer(officerSaveData.BaseID);
            }
        }

        #region Databox Handler

        /// <summary>
        /// Each officer is one entry in this table, keyed by its UUID. The entry holds one
        /// ObjectOwnershipData value under OFFICER_DB_VALUE_NAME.
        /// </summary>
        private readonly string OFFICER_DB_TABLE_NAME = "Officers";
        private readonly string OFFICER_DB_VALUE_NAME = "OfficerOwner";

        #endregion

        /// <summary>
        /// Filled by RegisterToUnlockOfficerChapter and emptied by CheckAllOfficerChapterRegister.
        /// The same item ID can be queued more than once.
        /// </summary>
        private List<string> itemIdsInWaiting = new();

        /// <summary>
        /// With isDefault true, the method returns right after the ownership entry is written. In
        /// that case there is no seating, no notification refresh and no storyline check;
        /// CreateDefault uses this path.
        /// </summary>
        public OfficerSaveData Add(OfficersData officer, LOCATION_TYPES location, int locationId, bool isDefault = false)
        {
            // create world officer save
            OfficerSaveData officerSave = OfficerWorldManager.Inst.Add(officer);

            // create player ownership save
            ObjectOwnershipData officerOwnerShip = new()
            {
                UUID = officerSave.UUID,
                Location = new ItemLocation(location, locationId)
            };

            SetObjectOwnershipData(OFFICER_DB_TABLE_NAME, officerSave.UUID, OFFICER_DB_VALUE_NAME, officerOwnerShip);

            if (isDefault)
            {
                return officerSave;
            }

            #region Insert to ship

            Airship playerShip = PlayerManager.Inst.Airship.GetPlayerShip();

            // If any non-VIP officer already aboard has the same type, the new officer is not
            // seated. The method then returns before the notification refresh and the storyline
            // check. A new VIP officer never fails this test.
            bool canInsertSkill = true;
            foreach (BaseOfficer shipOfficer in playerShip.OfficerSkillSystem.Officers)
            {
                if (shipOfficer.OfficerType != OfficerTypes.VIP && shipOfficer.OfficerType == officer.OFFICERTYPES)
                {
                    canInsertSkill = false;
                    break;
                }
            }

            if (!canInsertSkill)
            {
                return officerSave;
            }

            List<CommandPart> commandParts = playerShip.PartSystem.GetCommandParts();

            // The officer is seated on the first command part with a free matching post only.
            bool isSeated = false;
            // For each allowed post type, isAllNull stays true when no officer on that part
            // already holds that type. Example: a part allows types A and B and an A officer is
            // seated. Then post A is skipped and a new B officer is seated on post B.
            for (int i = 0; i < commandParts.Count && !isSeated; i++)
            {
                int length = commandParts[i].OfficerTypeAllow.Length;
                for (int e = 0; e < length; e++)
                {
                    bool isAllNull = true;
                    foreach (BaseOfficer baseOfficer in commandParts[i].Officers)
                    {
                        if (baseOfficer != null && baseOfficer.OfficerType == commandParts[i].OfficerTypeAllow[e])
                        {
                            isAllNull = false;
                            break;
                        }
                    }

                    if (isAllNull && officer.OFFICERTYPES == commandParts[i].OfficerTypeAllow[e])
                    {
                        ItemLocation itemLocation = new()
                        {
                            LocationType = LOCATION_TYPES.Ship,
                            LocationId = PlayerManager.Inst.Profile.ActiveShip
                        };

                        // Seating updates the ownership entry through MoveLocation and the
                        // in-memory save's Location. It then registers the officer with the skill
                        // system, adds a ship officer to the part and reloads the airship.
                        MoveLocation(officerSave.UUID, itemLocation);
                        officerSave.Location = new ItemLocation(LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.ActiveShip);

                        playerShip.OfficerSkillSystem.AssignShipOfficer(officerSave);

                        BaseOfficer shipsOfficer = OfficersManager.CreateShipOfficer(officer, officerSave);

                        commandParts[i].AddOfficer(shipsOfficer);

                        PlayerManager.Inst.Airship.ReLoad();

                        isSeated = true;
                        break;
                    }
                }
            }

            // The officer notification is refreshed in TRAVEL or PORT mode, whether or not the
            // officer was seated.
            if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.TRAVEL)
            {
                SceneController.Inst.GetGameController<TravelController>().RefreshOfficerNotification();
            }

            if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.PORT)
            {
                SceneController.Inst.GetGameController<PortController>().RefreshOfficerNotification();
            }

            #endregion

            StoryLineManager.Inst.CheckUpdateStorylineOfficer(officerSave.BaseID);

            return officerSave;
        }

        /// <summary>
        /// Deletes both records, the world save and the ownership entry.
        /// </summary>
        public void Remove(string uuid)
        {
            OfficerWorldManager.Inst.Remove(uuid);
            RemoveEntry(OFFICER_DB_TABLE_NAME, uuid);
        }

        public void Remove(OfficerSaveData officerSave)
        {
            Remove(officerSave.UUID);
        }

        public OfficerSaveData FindOfficerByBaseID(int officerId)
        {
            OfficerSaveData officerSaveData = OfficerWorldManager.Inst.FindOfficerByBaseID(officerId);

            // If OfficerWorldManager has no officer with this base ID, the method returns null.
            // Otherwise the Location read from the ownership table replaces the one in the world
            // save.
            if (officerSaveData == null) return null;

            // update with ownership data
            ObjectOwnershipData officerOwnerData = GetObjectOwnershipData(OFFICER_DB_TABLE_NAME, officerSaveData.UUID, OFFICER_DB_VALUE_NAME);
            officerSaveData.Location = officerOwnerData.Location;

            return officerSaveData;
        }

        public void MoveLocation(string uuid, ItemLocation toLocation)
        {
            ObjectOwnershipData officerOwnerShip = GetObjectOwnershipData(OFFICER_DB_TABLE_NAME, uuid, OFFICER_DB_VALUE_NAME);
            officerOwnerShip.Location = toLocation;

            SetObjectOwnershipData(OFFICER_DB_TABLE_NAME, uuid, OFFICER_DB_VALUE_NAME, officerOwnerShip);
        }

        public OfficerSaveData GetOfficerSaveByUUID(string uuid)
        {
            OfficerSaveData officerSaveData = OfficerWorldManager.Inst.GetOfficerSaveByUUID(uuid);

            if (officerSaveData != null)
            {
                // update with ownership data
                ObjectOwnershipData officerOwnerData = GetObjectOwnershipData(OFFICER_DB_TABLE_NAME, uuid, OFFICER_DB_VALUE_NAME);

                // If the world save lacks a UUID, it is filled in from the lookup key, so callers
                // can rely on UUID being set.
                if (string.IsNullOrEmpty(officerSaveData.UUID))
                {
                    officerSaveData.UUID = uuid;
                }
                officerSaveData.Location = officerOwnerData.Location;
            }

            return officerSaveData;
        }

        /// <summary>
        /// Walks every ownership key and keeps those whose location type and id both match. Each
        /// match is then fetched again through GetOfficerSaveByUUID, which reads the ownership
        /// entry a second time. An empty or missing table gives an empty list.
        /// </summary>
        public List<OfficerSaveData> GetOfficerInLocation(LOCATION_TYPES locationType, int locationId)
        {
            List<OfficerSaveData> officerList = new();

            ICollection<string> keys = GetEntryList(OFFICER_DB_TABLE_NAME);

            if (keys == null)
            {
                return officerList;
            }

            foreach (string uuid in keys)
            {
                ObjectOwnershipData officerOwnerShip = GetObjectOwnershipData(OFFICER_DB_TABLE_NAME, uuid, OFFICER_DB_VALUE_NAME);

                if (officerOwnerShip.Location.LocationType == locationType && officerOwnerShip.Location.LocationId == locationId)
                {
                    // If OfficerWorldManager has no save for a matching UUID, GetOfficerSaveByUUID
                    // returns null and that null is added to the list.
                    officerList.Add(GetOfficerSaveByUUID(uuid));
                }
            }

            return officerList;
        }

        public List<OfficerSaveData> GetAllOfficers()
        {
            List<OfficerSaveData> officerList = new();

            ICollection<string> keys = GetEntryList(OFFICER_DB_TABLE_NAME);

            // A table with no entry list gives an empty list, as a roster with no officers does.
            if (keys == null)
            {
                return officerList;
            }

            foreach (string uuid in keys)
            {
                officerList.Add(GetOfficerSaveByUUID(uuid));
            }

            return officerList;
        }

        /// <summary>
        /// Only officers whose static data type is VIP are moved; the others stay on fromShipId.
        /// Only the ownership entry changes, not the world save.
        /// </summary>
        public void MoveVIPToNewShip(int fromShipId, int toShipId)
        {
            var shipOfficers = GetOfficerInLocation(LOCATION_TYPES.Ship, fromShipId);

            foreach (var officerSaveData in shipOfficers)
            {
                var officerData = OfficersManager.Inst.GetOfficerData(officerSaveData.BaseID);

                if (officerData.OFFICERTYPES == OfficerTypes.VIP)
                {
                    MoveLocation(officerSaveData.UUID, new ItemLocation
                    {
                        LocationType = LOCATION_TYPES.Ship,
                        LocationId = toShipId
                    });
                }
            }
        }

        /// <summary>
        /// Every VIP officer, wherever it is currently located, is moved to the active ship.
        /// </summary>
        public void ForceMoveVIPToFlagship()
        {
            var officerSaves = GetAllOfficers();

            foreach (var officerSaveData in officerSaves)
            {
                var officerData = OfficersManager.Inst.GetOfficerData(officerSaveData.BaseID);

                if (officerData.OFFICERTYPES == OfficerTypes.VIP)
                {
                    MoveLocation(officerSaveData.UUID, new ItemLocation
                    {
                        LocationType = LOCATION_TYPES.Ship,
                        LocationId = PlayerManager.Inst.Profile.ActiveShip
                    });
                }
            }
        }

        /// <summary>
        /// Returns the level after adding points, or -1 when the UUID is unknown. A level that needs
        /// items is reached only when the player holds them, and they are removed on promotion.
        /// </summary>
        public int IncreaseOfficerPoint(string uuid, int exp, int victory = 0)
        {
            OfficerSaveData officerSaveData = GetOfficerSaveByUUID(uuid);
            if (officerSaveData != null)
            {
                officerSaveData.CurrentEXP += exp;
                officerSaveData.VictoryPoint += victory;

                // Levels up automatically, checks the item requirements itself
                // (alreadyCheckRequirements is false) and removes items on promotion. The updated
                // save is then written back through OfficerWorldManager.
                officerSaveData = CalculateOfficerPoint(officerSaveData, true, false, true);

                OfficerWorldManager.Inst.Set(officerSaveData);

                return officerSaveData.CurrentLevel;
            }

            return -1;
        }

        // officer Chapter things
        public void RegisterToUnlockOfficerChapter(string itemID)
        {
            // The item is only queued here; no officer changes until
            // CheckAllOfficerChapterRegister runs.
            itemIdsInWaiting.Add(itemID);
        }

        public void CheckAllOfficerChapterRegister(UnityAction callback = null)
        {
            // With nothing queued, the callback runs at once and nothing is written.
            if (itemIdsInWaiting.Count == 0)
            {
                callback?.Invoke();
                return;
            }

            // One snapshot of all officers is taken and shared by every queued item, so an update
            // from an earlier item is visible to later ones.
            List<OfficerSaveData> allOfficers = GetAllOfficers();

            bool isChangedFound = false;

            for (int i = 0; i < itemIdsInWaiting.Count; i++)
            {
                isChangedFound = UpdateOfficerUnlockedBioByItemID(itemIdsInWaiting[i], allOfficers);

                if (i == itemIdsInWaiting.Count - 1)
                {
                    if (isChangedFound)
                    {
                        SetDataChanged();
                    }

                    // The callback runs inside the loop on its last pass, and only after that is
                    // the queue cleared.
                    callback?.Invoke();
                }
            }

            itemIdsInWaiting.Clear();
        }

        bool UpdateOfficerUnlockedBioByItemID(string itemID, List<OfficerSaveData> saveDatas)
        {
            bool result = false;
            foreach (OfficerSaveData officerSave in saveDatas)
            {
                OfficersData officerSO = OfficersManager.Inst.GetOfficerData(officerSave.BaseID);
                // For each save, the officer's static data is looked up, and the matching chapter
                // is applied through the overload below.
                result = UpdateOfficerUnlockedBioByItemID(itemID, saveDatas, officerSO, officerSave);
            }

            return result;
        }

        /// <summary>
        /// Finds the chapter whose ItemId equals itemID. The item is recorded only if this officer
        /// has not recorded it before. In that case the chapter id and the header id are also
        /// added, each only if absent, the save is written and true is returned. An item already
        /// recorded, no matching chapter, or null data returns false with no write.
        /// </summary>
        bool UpdateOfficerUnlockedBioByItemID(string itemID,
            List<OfficerSaveData> officerSaveList,
            OfficersData officerData,
            OfficerSaveData officerSaveData
        )
        {
            if (officerSaveList != null && officerData != null)
            {
                int itemIndex = -1;

                itemIndex = officerData.ChapterDatas.FindIndex(x => x.ItemId == itemID);


                if (officerData.ChapterDatas.Count > 0 && itemIndex > -1 && itemIndex != -1 && officerData.ChapterDatas.Count > itemIndex)
                {
                    string headerLocalID = officerData.ChapterDatas[itemIndex].HeaderLocalID;
                    string chapterid = officerData.ChapterDatas[itemIndex].ChapterLocalID;

                    // Update ChapterItem
                    if (!officerSaveData.ChapItems.Contains(itemID))
                    {
                        officerSaveData.ChapItems.Add(itemID);

                        if (!officerSaveData.Chapters.Contains(chapterid))
                        {
                            officerSaveData.Chapters.Add(chapterid);
                        }

                        if (!officerSaveData.ChapterHeader.Contains(headerLocalID))
                        {
                            officerSaveData.ChapterHeader.Add(headerLocalID);
                        }

                        OfficerWorldManager.Inst.Set(officerSaveData);

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Walks levels from the current one up to MaxLevel and raises the level while the EXP
        /// threshold is met. The item requirement is looked up for each step, for the level it
        /// reaches.
        /// </summary>
        public OfficerSaveData CalculateOfficerPoint(OfficerSaveData officerSaveData, bool autoUpLV, bool alreadyCheckRequirements = false, bool autoRemoveItem = false)
        {
            // The level is kept in a local copy while the loop runs, and
            // officerSaveData.CurrentLevel is updated only at the end of each step. The comparison
            // at 754 depends on that lag.
            int currentEXP = officerSaveData.CurrentEXP;
            int currentVICPoint = officerSaveData.VictoryPoint;
            int currentLevel = officerSaveData.CurrentLevel;

            OfficersData officersData = OfficersManager.Inst.GetOfficerData(officerSaveData.BaseID);
            // Looked up again for each level in the loop below.
            OfficerPromoteRequirement nextLevelReq = officersData.GetPromotionRequirementAtLevel(officerSaveData.CurrentLevel + 1);
            bool levelIsRequireItem = false;
            if (officerSaveData.CurrentLevel + 1 <= OfficersManager.MaxLevel)
            {
                levelIsRequireItem = nextLevelReq != null && nextLevelReq.ItemIDs.Count > 0;
            }

            // EXP left after paying the threshold of the current step. It is applied only when
            // that step really raises the level.
            int remainsEXP = 0;

            int startingLevel = 0;
            startingLevel = currentLevel;

            // Trace: level 2, EXP 150, EXPRequire[2] = 100, no items, autoUpLV true. Step 2 leaves
            // 50 EXP and reaches level 3. Step 3 checks 50 against EXPRequire[3]; if that fails,
            // the save is returned at level 3 with 50 EXP.
            for (int level = startingLevel; level <= OfficersManager.MaxLevel; level++)
            {
                nextLevelReq = officersData.GetPromotionRequirementAtLevel(currentLevel + 1);
                // The requirement is looked up for the local level + 1, while the EXP check uses
                // the loop level. If a step does not raise the level, the loop still advances, and
                // the two indexes then differ.
                levelIsRequireItem = currentLevel + 1 <= OfficersManager.MaxLevel && nextLevelReq != null && nextLevelReq.ItemIDs.Count > 0;
                bool allRequired = false;
                allRequired = true;
                for (int conditionID = 0; conditionID < 3; conditionID++)
                {
                    // Once the EXP check fails, the next condition pass returns the save as it
                    // stands. Values written in earlier steps are kept, and later levels are not
                    // tried.
                    if (!allRequired) return officerSaveData;

                    switch (conditionID)
                    {
                        case (int)NextLevelConditions.EXPPoint:
                            // EXP is compared to the threshold of the loop level; a level gained
                            // pays it from currentEXP. Example: with 150 EXP and a threshold of
                            // 100, the remainder is 50.
                            if (currentEXP >= OfficersManager.EXPRequire[level])
                            {
                                remainsEXP = currentEXP - OfficersManager.EXPRequire[level];
                            }
                            else
                            {
                                allRequired = false;
                            }
                            break;
                        case (int)NextLevelConditions.Quest:
                            break;
                        case (int)NextLevelConditions.VictoryPoint:
                            break;
                    }
                }

                if (allRequired)
                {
                    // With no promotion items, only autoUpLV decides the level-up. With items,
                    // autoUpLV is not read. When autoRemoveItem is set, the level rises only if
                    // removing the items succeeds.
                    if (!levelIsRequireItem)
                    {
                        if (autoUpLV)
                        {
                            currentLevel++;
                        }
                    }
                    else
                    {
                        if (!alreadyCheckRequirements)
                        {
                            // When the requirements are not checked beforehand,
                            // CheckAllPromoteRequirementMet checks both the EXP and the held
                            // items, using the stored CurrentEXP and CurrentLevel.
                            if (CheckAllPromoteRequirementMet(officerSaveData))
                            {
                                if (autoRemoveItem)
                                {
                                    if (RemoveRequirementItemOnPromoteOfficer(officerSaveData))
                                    {
                                        currentLevel++;
                                    }
                                }
                                else
                                {
                                    currentLevel++;
                                }
                            }
                        }
                        else
                        {
                            if (autoRemoveItem)
                            {
                                if (RemoveRequirementItemOnPromoteOfficer(officerSaveData))
                                {
                                    currentLevel++;
                                }
                            }
                            else
                            {
                                currentLevel++;
                            }
                        }
                    }

                    // The stored level still holds the value from the start of this step. So a
                    // difference means this step raised the level, and only then is the
                    // threshold's EXP deducted.
                    if (officerSaveData.CurrentLevel != currentLevel)
                    {
                        officerSaveData.CurrentEXP = remainsEXP;
                        currentEXP = remainsEXP;
                    }
                    else // if the level does not upgrade, then does not remove EXP
                    {
                        officerSaveData.CurrentEXP = currentEXP;
                    }

                    // check max EXP
                    if (officerSaveData.CurrentEXP > OfficersManager.EXPRequire[officerSaveData.CurrentLevel])
                    {
                        officerSaveData.CurrentEXP = OfficersManager.EXPRequire[officerSaveData.CurrentLevel];
                    }

                    // EXP that exactly equals the threshold, including EXP that was just capped,
                    // triggers an XP notification check. Its callback queues a profile
                    // notification for this one UUID.
                    if (officerSaveData.CurrentEXP == OfficersManager.EXPRequire[officerSaveData.CurrentLevel])
                    {
                        PlayerManager.Inst.Notification.CheckAndSetOfficerXPNotification(officerSaveData, () =>
                        {
                            List<string> uuidList = new();
                            uuidList.Add(officerSaveData.UUID);
                            GUINotificationManager.Inst.AddOfficerProfileNotify(uuidList);
                        });
                    }

                    // Clamped so the stored level never exceeds OfficersManager.MaxLevel.
                    officerSaveData.CurrentLevel = currentLevel <= OfficersManager.MaxLevel ? currentLevel : OfficersManager.MaxLevel;
                    // Victory points are written back with the value read at the start, so this
                    // method leaves them unchanged.
                    officerSaveData.VictoryPoint = currentVICPoint;
                }
            }

            return officerSaveData;
        }

        public void ReLoad()
        {
            // Reloads from the path recorded by the last Load, which also repeats the storyline
            // checks.
            Load(lastestLoadPath);
        }

        public void SetOfficerLevelAndEXP(string uuid, int level, int exp)
        {
            OfficerSaveData officerSaveData = GetOfficerSaveByUUID(uuid);
            if (officerSaveData != null)
            {
                // Written directly, without thresholds, caps, items or notifications, and then
                // stored through OfficerWorldManager.
                officerSaveData.CurrentEXP = exp;
                officerSaveData.CurrentLevel = level;

                OfficerWorldManager.Inst.Set(officerSaveData);
            }
        }

        public override void CreateDefault()
        {
            // The existing roster is cleared before the defaults are added. Each default is added
            // with isDefault true, so none is seated on a ship.
            Clear();
            foreach (OfficerSaveData officerSaveData in OfficerSaveDefaultDataManager.Inst.officersSaveDataList)
            {
                // Create Officer Save
                OfficersData officeSo = OfficersManager.Inst.GetOfficerData(officerSaveData.BaseID);

                OfficerSaveData newOfficer = Add(officeSo,
                    officerSaveData.Location.LocationType,
                    officerSaveData.Location.LocationId, true);

                // An officer with a quest line gets that quest line created at index 0. The quest
                // notification is keyed to the new officer's UUID, and the quest data is marked as
                // changed.
                if (!string.IsNullOrEmpty(officeSo.QuestLineID))
                {
                    QuestList questList = QuestManager.Inst.GetQuestListByID(officeSo.QuestLineID);

                    QuestSaveData newQuestSaveData = PlayerManager.Inst.Quests.AddNewQuestLineData(questList, 0);

                    PlayerManager.Inst.Quests.SetQuestNotificationKey(questList.QuestLineID, new List<string>(){newOfficer.UUID});
                    GUINotificationManager.Inst.AddOfficerQuestNotify(newOfficer.UUID,
                        newQuestSaveData.QuestLineID,
                        newQuestSaveData.CurrentQuest);
                    PlayerManager.Inst.Quests.SetDataChanged();
                }

                TrySetupOfficerBio(officeSo, newOfficer);
            }

            // Marked changed once, after all the default officers are added.
            SetDataChanged();
        }

        private void TrySetupOfficerBio(OfficersData officerData, OfficerSaveData officerSaveData)
        {
            // Only the first chapter is unlocked for a new officer. An officer with no chapter
            // data gets none.
            if (officerData.ChapterDatas.Count > 0)
            {
                officerSaveData.ChapItems.Add(officerData.ChapterDatas[0].ItemId);
                officerSaveData.ChapterHeader.Add(officerData.ChapterDatas[0].HeaderLocalID);
                officerSaveData.Chapters.Add(officerData.ChapterDatas[0].ChapterLocalID);
            }
        }


        #region Skill Performance

        /// <summary>
        /// Scans all the officers aboard the active ship and the escort ships, and obtains the 
        /// values of the ModTypes that, also, corresponds to a certain PerformanceType. However,
        /// this funtion scans for only one PerformanceType, ModType
        /// </summary>
        /// <param name="type">Performance type</param>
        /// <param name="modType">Modification type</param>
        /// <returns>Values of the ModType from all the active and passive skills that matches the conditions</returns>
        public List<float> GetGlobalTraitBonusList(PerformanceTypes type, ModTypes modType)
        {
            List<OfficerSaveData> officersToScan = new();

            var officerToAdd = GetOfficerInLocation(LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.ActiveShip);
            officersToScan.AddRange(officerToAdd);


            // An escort index of -1 means there is no escort in that slot. Officers on both escort
            // ships are scanned together with those on the active ship.
            if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
            {
                var officerEscheck = GetOfficerInLocation(LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.FirstEscortShipIndex);
                officersToScan.AddRange(officerEscheck);
            }

            if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
            {
                var officerEscheck2 = GetOfficerInLocation(LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.SecondEscortShipIndex);
                officersToScan.AddRange(officerEscheck2);
            }

            List<float> retVal = new();

            foreach (OfficerSaveData osd in officersToScan)
            {
                // A ship officer is built for each save only to read its skill lists; it is not
                // added to any ship.
                BaseOfficer bo = OfficersManager.CreateShipOfficer(OfficersManager.Inst.GetOfficerData(osd.BaseID), osd);

                foreach (PassiveSkillsData psd in bo.PassiveSkillsList)
                {
                    // The skill lists are parallel and indexed by the same i. Each pair that
                    // matches both the performance type and the mod type adds one bonus, and the
                    // bonuses are returned unsummed. No match gives an empty list.
                    for (int i = 0; i < psd.PERFORMANCETYPES.Count; i++)
                    {
                        if (psd.PERFORMANCETYPES[i] == type && psd.MODTYPES[i] == modType)
                        {
                            retVal.Add(psd.Bonus[i]);
                        }
                    }
                }

                foreach (ActiveSkillsData asd in bo.ActiveSkillsList)
                {
                    for (int i = 0; i < asd.PerformanceTypeList.Count; i++)
                    {
                        if (asd.PerformanceTypeList[i] == type && asd.ModTypes[i] == modType)
                        {
                            retVal.Add(asd.BonusList[i]);
                        }
                    }
                }
            }

            return retVal;
        }

        #endregion

        #region Requirement

        public bool CheckAllPromoteRequirementMet(OfficerSaveData officerSaveData)
        {
            // check if the current exp is met
            if (officerSaveData.CurrentEXP < OfficersManager.EXPRequire[officerSaveData.CurrentLevel])
            {
                return false;
            }

            // check if items are met
            OfficersData officerSO = OfficersManager.Inst.GetOfficerData(officerSaveData.BaseID);

            OfficerPromoteRequirement currentRequireData = officerSO.GetPromotionRequirementAtLevel(officerSaveData.CurrentLevel + 1);

            // A level with no requirement record fails here, even when no items would be needed.
            if (currentRequireData != null)
            {
                // Maps each item instance key to its item ID, drawing on the treasury and on the
                // fleet cargo and warehouse. Dictionary.Add throws if the same key occurs in both
                // sources.
                Dictionary<int, string> itemIdPair = new();
                List<ItemSaveData> items = PlayerManager.Inst.Inventory.GetAllTreasuryItems();
                foreach (ItemSaveData itemSave in items)
                {
                    itemIdPair.Add(itemSave.UUID, itemSave.Id);
                }

                Dictionary<int, string> warehouseItems = PlayerManager.Inst.Inventory.GetFleetCargoAndWarehouseItems();
                foreach (KeyValuePair<int, string> item in warehouseItems)
                {
                    itemIdPair.Add(item.Key, item.Value);
                }

                for (int i = 0; i < currentRequireData.ItemIDs.Count; i++)
                {
                    if (GameItemManager.Inst.GetItemData(currentRequireData.ItemIDs[i]) == null)
                    {
                        return false;
                    }

                    List<KeyValuePair<int, string>> matchingItems = itemIdPair.ToList().FindAll(x => x.Value == currentRequireData.ItemIDs[i]);

                    // Each required ID must be known to GameItemManager, and at least
                    // ItemAmount[i] instances must be held. Example: 2 required and 1 held returns
                    // false.
                    if (matchingItems.Count == 0 || matchingItems.Count < currentRequireData.ItemAmount[i])
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// removes the required items and assert true
        /// if it does not satisfied the require, will return false
        /// </summary>
        /// <param name="officerSaveData"></param>
        /// <returns></returns>
        public bool RemoveRequirementItemOnPromoteOfficer(OfficerSaveData officerSaveData)
        {
            // Builds the same key-to-ID map as the check above. A level with no requirement record
            // returns true and removes nothing.
            OfficersData officerSO = OfficersManager.Inst.GetOfficerData(officerSaveData.BaseID);

            OfficerPromoteRequirement currentRequireData = officerSO.GetPromotionRequirementAtLevel(officerSaveData.CurrentLevel + 1);

            if (currentRequireData != null)
            {
                Dictionary<int, string> itemIdPair = new();
                List<ItemSaveData> items = PlayerManager.Inst.Inventory.GetAllTreasuryItems();
                foreach (ItemSaveData itemSave in items)
                {
                    itemIdPair.Add(itemSave.UUID, itemSave.Id);
                }

                Dictionary<int, string> warehouseItems = PlayerManager.Inst.Inventory.GetFleetCargoAndWarehouseItems();
                foreach (KeyValuePair<int, string> item in warehouseItems)
                {
                    itemIdPair.Add(item.Key, item.Value);
                }

                for (int i = 0; i < currentRequireData.ItemIDs.Count; i++)
                {
                    var matchingItems = itemIdPair.ToList().FindAll(x => x.Value == currentRequireData.ItemIDs[i]);

                    // Items are removed ID by ID as the loop goes. The first ItemAmount[i] matches
                    // are removed by key, and each removal also drops its item notification.
                    if (matchingItems.Count >= currentRequireData.ItemAmount[i])
                    {
                        for (int j = 0; j < currentRequireData.ItemAmount[i]; j++)
                        {
                            PlayerManager.Inst.Inventory.RemoveItemByUUID(matchingItems[j].Key);
                            GUINotificationManager.Inst.RemoveItemNotify(matchingItems[j].Value);
                        }
                    }
                    else
                    {
                        // When a later ID falls short, false is returned with the items of earlier
                        // IDs already removed.
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion
    }
}
