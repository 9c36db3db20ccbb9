/*
 * Runs a world map editor: clicking a port, encounter or spectacle marker copies that record from
 * its data manager into private fields, shows the panel rows for its type, and lets UI callbacks
 * edit the fields until Save writes them back and reloads. Every step shares one selection
 * (selectedLocationType, currentLocationID, currentEncounter, currentLocationPoint), so a click
 * handler or CreateNewLocationPoint must set it before Save, RemoveLocationPoint or any list
 * editor runs. After a save, the old marker, info entry and location object are destroyed and
 * rebuilt from the reloaded data. Picker panels are cloned from template slots and report the
 * chosen row index through captured lambdas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WorldMapEditor : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake; if more than one editor exists in the scene, it refers to whichever
    /// instance ran Awake last.
    /// </summary>
    public static WorldMapEditor inst;
    /// <summary>
    /// Decides which Show, Get and Save branch runs. It is assigned only in ChangeLocationType and
    /// CreateNewLocationPoint, never read from the clicked point itself.
    /// </summary>
    LocationType selectedLocationType;//選擇的地圖上的座標種類
    /// <summary>
    /// Holds a port ID or an encounter ID, depending on the selected type. It is the lookup key
    /// into the data managers and into the rebuilt location dictionaries, and it is printed in
    /// parentheses after the location name.
    /// </summary>
    int currentLocationID;//選中座標的ID
    /// <summary>
    /// The encounter or spectacle data object being edited. The Get methods read from it, SaveData
    /// writes to it, and it is cast to ScriptedEncounterData or RandomEncounterData for the
    /// type-specific fields; ports do not use it.
    /// </summary>
    BaseEncounterData currentEncounter;//當前選中的Encounter
    /// <summary>
    /// UpdateLocationPoint and RemoveMapMarker find buttons, info entries and manager entries by
    /// reference equality with this object, so it must be the exact instance those collections
    /// hold.
    /// </summary>
    AbstractLocationPoint currentLocationPoint;//當前選中的座標物件

    //新增地圖物件時使用下方座標列表
    List<float> newLocation = new List<float>();


    /// <summary>
    /// The editor's own five-way type, separate from AbstractLocationPoint.LocationType. The two
    /// click handlers map the point's type onto it, choosing the spectacle variants by which
    /// handler was called.
    /// </summary>
    public enum LocationType
    {
        Port,
        ScriptedEncounter,
        RandomEncounter,
        ScriptedSpectacle,
        RandomSpectacle
    }

    /// <summary>
    /// Owns the marker dictionary keyed by name and BaseId. UpdateLocationPoint deletes entries
    /// from it directly, and RefreshAllMapMarkers redraws from it.
    /// </summary>
    [SerializeField]
    WorldMapModule mapModule;

    /// <summary>
    /// Holds the map buttons, the info panel entries and the preview pin. The editor destroys and
    /// re-adds these entries itself when a location is saved or removed.
    /// </summary>
    [SerializeField]
    WorldMap worldMap;

    //獲取各座標種類的PoolManager
    public EncounterManager encounterManager;
    /// <summary>
    /// Owns the port location dictionary, keyed by port ID. The editor rebuilds it with
    /// InitPortLocationForEditor after every port save or creation.
    /// </summary>
    public PortManager portManager;


    /// <summary>
    /// Type chooser opened by OnClickCreateLocationPoint. It is hidden again once
    /// CreateNewLocationPoint receives the chosen type string.
    /// </summary>
    [Header("Create")]
    [SerializeField]
    GameObject selectNewLocationPointType;



    /// <summary>
    /// Inputs for SearchLocationPoint. The text is matched against the GameObject names of info
    /// entries, and each toggle decides whether matching entries of one kind may be shown.
    /// </summary>
    [Header("Search Location Point")]
    [SerializeField]
    TMP_InputField searchLocationInput;
    [SerializeField]
    Toggle isSearchPort;
    [SerializeField]
    Toggle isSearchFleet;
    [SerializeField]
    Toggle isSearchHavestable;
    [SerializeField]
    Toggle isSearchSpectacle;

    private void Awake()
    {
        // Every other script reaches the editor through this static reference, so nothing may call
        // into it before this Awake has run.
        inst = this;
    }

    #region Location Data Panel

    /// <summary>
    /// Root of the detail panel. ChangeLocationType and CreateNewLocationPoint show it;
    /// RemoveLocationPoint and HideLocationInfoPanel hide it.
    /// </summary>
    [Header("DataPanel")]
    [SerializeField]
    GameObject locationInfo;//整個資訊面板
    [SerializeField]
    TMP_Text LocationName;//地點名字
    /// <summary>
    /// Ordered rows of the detail panel. The Show methods switch rows on by fixed index, so the
    /// inspector list must keep its order and hold at least 55 entries, or indexing throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    [SerializeField]
    List<GameObject> locationData = new List<GameObject>();//對應配置表的項目列表

    /// <summary>
    /// 隱藏所有配置表的項目
    /// </summary>
    private void HideAllData()
    {
        // Every row is turned off first because the Show methods only ever turn rows on. Without
        // this step, rows from the previously shown type would stay visible.
        foreach (GameObject data in locationData)
        {
            data.SetActive(false);
        }
    }

    //對應配置表的項目
    #region Port
    //行為將列表清空行為 例如陣列等
    private void ClearList()
    {
        // Empties the port condition and conversation lists and the three item lists, so a new
        // location does not start with the previous selection's entries. moveConditions gets a new
        // list rather than being cleared, which leaves untouched whatever list object the field
        // referred to before.
        approachConvarsations.Clear();
        arrivalConvarsations.Clear();
        departureConvarsations.Clear();
        approachItemConditions.Clear();
        arrivalItemConditions.Clear();
        departureItemConditions.Clear();

        keyItem.Clear();
        Rewardlist.Clear();
        sightingitem.Clear();
        moveConditions = new List<MoveConditions>();
    }
    //這邊是目前選到的編輯列表
    enum EditingList
    {
        itemConditions,
        keyItem,
        Rewardlist,
        sightingitem,
        moveConditions,
        itemList,
        displayList
    }
    /// <summary>
    /// Names the list that AddItemInList, RemoveItemInList and ApplyItem act on. It is set by
    /// OnChangeKeyItem, OnChangeSightingItem, OnChangeRewardList and OnChangeMoveConditions, by the
    /// departure condition rows, and by the two loot list toggles.
    /// </summary>
    EditingList currentEditingList;
    /// <summary>
    /// Shows rows 1 to 3 and 6 to 17. Row 0 and all rows from 18 upward stay hidden. HideAllData
    /// must run first.
    /// </summary>
    private void ShowPortData()
    {
        locationData[1].SetActive(true);
        locationData[2].SetActive(true);
        locationData[3].SetActive(true);
        locationData[6].SetActive(true);
        locationData[7].SetActive(true);
        locationData[8].SetActive(true);
        locationData[9].SetActive(true);
        locationData[10].SetActive(true);
        locationData[11].SetActive(true);
        locationData[12].SetActive(true);
        locationData[13].SetActive(true);
        locationData[14].SetActive(true);
        locationData[15].SetActive(true);
        locationData[16].SetActive(true);
        locationData[17].SetActive(true);
    }
    #endregion
    #region Encounter
    /// <summary>
    /// Names the port list that ApplyConversation, ApplyItemCondition and the add and remove
    /// condition methods work on. spotConversation is used only by ApplyConversation, which writes
    /// the single spot conversation.
    /// </summary>
    enum EditingConversationAndCondition
    {
        spotConversation,
        approachItemConditionsAndConversation,
        arrivalItemConditionsAndConversation,
        departureItemConditionsAndConversation
    }
    /// <summary>
    /// Set by the OnChange handlers for the spot, approach, arrival and departure entries before
    /// their panels open. It stays set until another of those handlers runs.
    /// </summary>
    EditingConversationAndCondition currentEditingConversationAndCondition;

    /// <summary>
    /// Turns on rows 0, 2 to 5, 18 to 23, 25, 26 and 28 to 54. Compared with
    /// ShowRandomEncounterData it adds rows 23 and 28 and leaves out rows 24 and 27.
    /// </summary>
    private void ShowScriptedEncounterData()
    {
        locationData[0].SetActive(true);
        locationData[2].SetActive(true);
        locationData[3].SetActive(true);
        locationData[4].SetActive(true);
        locationData[5].SetActive(true);
        locationData[18].SetActive(true);
        locationData[19].SetActive(true);
        locationData[20].SetActive(true);
        locationData[21].SetActive(true);
        locationData[22].SetActive(true);
        locationData[23].SetActive(true);
        locationData[25].SetActive(true);
        locationData[26].SetActive(true);
        locationData[28].SetActive(true);
        locationData[29].SetActive(true);
        locationData[30].SetActive(true);
        locationData[31].SetActive(true);
        locationData[32].SetActive(true);
        locationData[33].SetActive(true);
        locationData[34].SetActive(true);
        locationData[35].SetActive(true);
        locationData[36].SetActive(true);
        locationData[37].SetActive(true);
        locationData[38].SetActive(true);
        locationData[39].SetActive(true);
        locationData[40].SetActive(true);
        locationData[41].SetActive(true);
        locationData[42].SetActive(true);
        locationData[43].SetActive(true);
        locationData[44].SetActive(true);
        locationData[45].SetActive(true);
        locationData[46].SetActive(true);
        locationData[47].SetActive(true);
        locationData[48].SetActive(true);
        locationData[49].SetActive(true);
        locationData[50].SetActive(true);
        locationData[51].SetActive(true);
        locationData[52].SetActive(true);
        locationData[53].SetActive(true);
        locationData[54].SetActive(true);
    }
    /// <summary>
    /// Same row set as the scripted view, except that it shows 24 and 27 in place of 23 and 28.
    /// </summary>
    private void ShowRandomEncounterData()
    {
        locationData[0].SetActive(true);
        locationData[2].SetActive(true);
        locationData[3].SetActive(true);
        locationData[4].SetActive(true);
        locationData[5].SetActive(true);
        locationData[18].SetActive(true);
        locationData[19].SetActive(true);
        locationData[20].SetActive(true);
        locationData[21].SetActive(true);
        locationData[22].SetActive(true);
        locationData[24].SetActive(true);
        locationData[25].SetActive(true);
        locationData[26].SetActive(true);
        locationData[27].SetActive(true);
        locationData[29].SetActive(true);
        locationData[30].SetActive(true);
        locationData[31].SetActive(true);
        locationData[32].SetActive(true);
        locationData[33].SetActive(true);
        locationData[34].SetActive(true);
        locationData[35].SetActive(true);
        locationData[36].SetActive(true);
        locationData[37].SetActive(true);
        locationData[38].SetActive(true);
        locationData[39].SetActive(true);
        locationData[40].SetActive(true);
        locationData[41].SetActive(true);
        locationData[42].SetActive(true);
        locationData[43].SetActive(true);
        locationData[44].SetActive(true);
        locationData[45].SetActive(true);
        locationData[46].SetActive(true);
        locationData[47].SetActive(true);
        locationData[48].SetActive(true);
        locationData[49].SetActive(true);
        locationData[50].SetActive(true);
        locationData[51].SetActive(true);
        locationData[52].SetActive(true);
        locationData[53].SetActive(true);
        locationData[54].SetActive(true);
    }
    #endregion
    #region Spectacle
    /// <summary>
    /// A smaller set than the encounter view: rows 0, 2 to 4, 20 to 23, 25, 26, 28, 39 and 41.
    /// </summary>
    private void ShowScriptedSpectacleData()
    {
        locationData[0].SetActive(true);
        locationData[2].SetActive(true);
        locationData[3].SetActive(true);
        locationData[4].SetActive(true);

        locationData[20].SetActive(true);
        locationData[21].SetActive(true);
        locationData[22].SetActive(true);
        locationData[23].SetActive(true);

        locationData[25].SetActive(true);
        locationData[26].SetActive(true);

        locationData[28].SetActive(true);

        locationData[39].SetActive(true);

        locationData[41].SetActive(true);
    }
    /// <summary>
    /// Rows 0, 2 to 4, 20 to 22 and 24 to 27, then 39 and 41. The only differences from the
    /// scripted spectacle set are 24 and 27 in place of 23 and 28.
    /// </summary>
    private void ShowRandomSpectacleData()
    {
        locationData[0].SetActive(true);
        locationData[2].SetActive(true);
        locationData[3].SetActive(true);
        locationData[4].SetActive(true);

        locationData[20].SetActive(true);
        locationData[21].SetActive(true);
        locationData[22].SetActive(true);

        locationData[24].SetActive(true);

        locationData[25].SetActive(true);
        locationData[26].SetActive(true);
        locationData[27].SetActive(true);

        locationData[39].SetActive(true);

        locationData[41].SetActive(true);
    }
    #endregion
    #endregion
    #region Map Marker Func
    /// <summary>
    /// 處理整個地圖的座標
    /// </summary>
    public void ProcessLocationInWorldMap()
    {
        // Steps run in order: the map is initialised, the managers build their location
        // dictionaries, each dictionary is handed to the map, and only then are markers refreshed.
        // Scripted and random encounters share the encounter-style method; both spectacle
        // dictionaries go through the spectacle-style one.
        worldMap.Init();
        portManager.InitPortLocationForEditor();
        encounterManager.InitEncounterLocationsInEditor();
        worldMap.ProcessPortLocationInEditor(portManager.PortLocationPoints);
        worldMap.ProcessEncounterLocationInEditor(encounterManager.ScriptedEncounterLocations);
        worldMap.ProcessSpectacleLocationInEditor(encounterManager.ScriptedSpectacleLocations);
        worldMap.ProcessEncounterLocationInEditor(encounterManager.RandomEncounterLocations);
        worldMap.ProcessSpectacleLocationInEditor(encounterManager.RandomSpectacleLocations);
        RefreshAllMapMarkers();

        // Builds the item and conversation pickers once, here. Every item row and condition icon
        // looks items up in itemList, so the list editors depend on this call having run; with
        // itemList still null, their foreach throws NullReferenceException.
        GenerateItemSlot();
        GenerateConversationSlot();
    }
    /// <summary>
    /// 更新當前選擇的座標物件
    /// </summary>
    void UpdateLocationPoint()
    {
        //移除舊的座標物件
        string LocationKey = currentLocationPoint.LocationName + '_' + currentLocationPoint.BaseId;
        // Rebuilds the map object for the current selection after a save. The marker key is the
        // point's LocationName, an underscore and its BaseId; a point named Harbor with BaseId 3
        // gives Harbor_3. All removal uses the old currentLocationPoint reference, so it must
        // finish before the switch below replaces that reference.
        WorldMapModule.MapMarkerData currentLocationData = mapModule.GetMapMarker(LocationKey);//依照key搜尋座標物件

        // Finds the button by comparing it with the marker's stored button. The loop exits right
        // after Remove, so the dictionary is not enumerated further once it has changed.
        foreach (KeyValuePair<int, LocationPointButton> buttons in worldMap.MapButtons)//去查看所有地圖上的座標道是哪個
        {
            if (buttons.Value == currentLocationData.button)
            {
                Destroy(buttons.Value.gameObject);//刪除物件
                worldMap.MapButtons.Remove(buttons.Key);//移除列表中的數值
                break;
            }
        }

        // Drops the stale marker entry. The rebuilt point gets a fresh entry through
        // AddLocationPointInEditor and the RefreshAllMapMarkers call at the end.
        mapModule.mapMarkerDict.Remove(LocationKey);

        // Each branch follows the same pattern. It destroys the info entry and the manager entry
        // that reference the old point, reloads that type's data, rebuilds the manager dictionary,
        // fetches the new point by currentLocationID, and adds it to the map.
        switch (selectedLocationType)
        {
            case LocationType.Port:

                // Ports and encounters keep their info entries in LocationInformations; the
                // spectacle branches below search SpectacleInformations instead.
                foreach (KeyValuePair<int, LocationInformation> locationInfos in worldMap.mapLocationPanel.LocationInformations)
                {
                    if (locationInfos.Value.RefLocationPoint == currentLocationPoint)
                    {
                        Destroy(locationInfos.Value.gameObject);
                        worldMap.mapLocationPanel.LocationInformations.Remove(locationInfos.Key);
                        break;
                    }
                }
                foreach (KeyValuePair<int, PortLocationPoint> list in portManager.PortLocationPoints)//Port刪除上一個項目
                {
                    if (list.Value == currentLocationPoint)
                    {
                        Destroy(list.Value.gameObject);
                        portManager.PortLocationPoints.Remove(list.Key);
                        break;
                    }
                }

                // SaveData has already reloaded the port manager, so this rebuild picks up the
                // saved values. The new point is fetched by the same ID; the dictionary indexer
                // throws KeyNotFoundException if the rebuild produced no entry for it.
                portManager.InitPortLocationForEditor();
                currentLocationPoint = portManager.PortLocationPoints[currentLocationID];//更新列表
                worldMap.AddLocationPointInEditor(currentLocationPoint);//添加至地圖上
                break;

            case LocationType.ScriptedEncounter:
                foreach (KeyValuePair<int, LocationInformation> locationInfos in worldMap.mapLocationPanel.LocationInformations)
                {
                    if (locationInfos.Value.RefLocationPoint == currentLocationPoint)
                    {
                        Destroy(locationInfos.Value.gameObject);
                        worldMap.mapLocationPanel.LocationInformations.Remove(locationInfos.Key);
                        break;
                    }
                }
                foreach (KeyValuePair<int, EncounterLocationPoint> list in encounterManager.ScriptedEncounterLocations)//ScriptedEncounter刪除上一個項目
                {
                    if (list.Value == currentLocationPoint)
                    {
                        Destroy(list.Value.gameObject);
                        encounterManager.ScriptedEncounterLocations.Remove(list.Key);
                        break;
                    }
                }

                // Reloads scripted encounter records before ProcessLocationInEditor runs, so the
                // rebuilt dictionary holds the values SaveData just wrote.
                ScriptedEncounterDataManager.Inst.LoadEncounterData();
                encounterManager.ProcessLocationInEditor(ScriptedEncounterDataManager.Inst.ScriptedEncounterDataList, encounterManager.ScriptedEncounterLocations);
                currentLocationPoint = encounterManager.ScriptedEncounterLocations[currentLocationID];//更新列表
                worldMap.AddLocationPointInEditor(currentLocationPoint);//添加至地圖上
                break;

            case LocationType.RandomEncounter:
                foreach (KeyValuePair<int, LocationInformation> locationInfos in worldMap.mapLocationPanel.LocationInformations)
                {
                    if (locationInfos.Value.RefLocationPoint == currentLocationPoint)
                    {
                        Destroy(locationInfos.Value.gameObject);
                        worldMap.mapLocationPanel.LocationInformations.Remove(locationInfos.Key);
                        break;
                    }
                }
                foreach (KeyValuePair<int, EncounterLocationPoint> list in encounterManager.RandomEncounterLocations)//RandomEncounter刪除上一個項目
                {
                    if (list.Value == currentLocationPoint)
                    {
                        Destroy(list.Value.gameObject);
                        encounterManager.RandomEncounterLocations.Remove(list.Key);
                        break;
                    }
                }

                // Random encounters are rebuilt through ProcessRandomEncounterInEditor rather than
                // ProcessLocationInEditor, and their data comes from RandomEncounterDataManager.
                RandomEncounterDataManager.Inst.LoadEncounterData();
                encounterManager.ProcessRandomEncounterInEditor(RandomEncounterDataManager.Inst.RandomEncounterDataList, encounterManager.RandomEncounterLocations);
                currentLocationPoint = encounterManager.RandomEncounterLocations[currentLocationID];//更新列表
                worldMap.AddLocationPointInEditor(currentLocationPoint);//添加至地圖上
                break;
            case LocationType.ScriptedSpectacle:
                // Spectacles differ from encounters in two ways: they are looked up in
                // SpectacleInformations, and they are re-added with AddSpectaclePointInEditor
                // rather than AddLocationPointInEditor.
                foreach (KeyValuePair<int, LocationInformation> locationInfos in worldMap.mapLocationPanel.SpectacleInformations)
                {
                    if (locationInfos.Value.RefLocationPoint == currentLocationPoint)
                    {
                        Destroy(locationInfos.Value.gameObject);
                        worldMap.mapLocationPanel.SpectacleInformations.Remove(locationInfos.Key);
                        break;
                    }
                }
                foreach (KeyValuePair<int, EncounterLocationPoint> list in encounterManager.ScriptedSpectacleLocations)//ScriptedSpectacle刪除上一個項目
                {
                    if (list.Value == currentLocationPoint)
                    {
                        Destroy(list.Value.gameObject);
                        encounterManager.ScriptedSpectacleLocations.Remove(list.Key);
                        break;
                    }
                }

                // Reloads from the spectacle data list, not the encounter one; the rebuilt
                // dictionary is then indexed by the same currentLocationID.
                ScriptedEncounterDataManager.Inst.LoadSpectacleData();
                encounterManager.ProcessLocationInEditor(ScriptedEncounterDataManager.Inst.ScriptedSpectacleDataList, encounterManager.ScriptedSpectacleLocations);
                currentLocationPoint = encounterManager.ScriptedSpectacleLocations[currentLocationID];//更新列表
                worldMap.AddSpectaclePointInEditor(currentLocationPoint);//添加至地圖上
                break;

            case LocationType.RandomSpectacle:
                foreach (KeyValuePair<int, LocationInformation> locationInfos in worldMap.mapLocationPanel.SpectacleInformations)
                {
                    if (locationInfos.Value.RefLocationPoint == currentLocationPoint)
                    {
                        Destroy(locationInfos.Value.gameObject);
                        worldMap.mapLocationPanel.SpectacleInformations.Remove(locationInfos.Key);
                        break;
                    }
                }
                foreach (KeyValuePair<int, EncounterLocationPoint> list in encounterManager.RandomSpectacleLocations)//RandomSpectacle刪除上一個項目
                {
                    if (list.Value == currentLocationPoint)
                    {
                        Destroy(list.Value.gameObject);
                        encounterManager.RandomSpectacleLocations.Remove(list.Key);
                        break;
                    }
                }

                RandomEncounterDataManager.Inst.LoadSpectacleData();
                encounterManager.ProcessRandomEncounterInEditor(RandomEncounterDataManager.Inst.RandomSpectacleDataList, encounterManager.RandomSpectacleLocations);
                currentLocationPoint = encounterManager.RandomSpectacleLocations[currentLocationID];//更新列表
                worldMap.AddSpectaclePointInEditor(currentLocationPoint);//添加至地圖上
                break;
        }

        // Redraws every marker after the old entry was removed and the new point added.
        RefreshAllMapMarkers();
    }

    /// <summary>
    /// Passes straight through to the module. UpdateLocationPoint and ProcessLocationInWorldMap
    /// call it after they change map entries.
    /// </summary>
    public void RefreshAllMapMarkers()
    {
        mapModule.RefreshAllMapMarkers();
    }

    /// <summary>
    /// 搜尋特定屬性的座標物件
    /// </summary>
    public void SearchLocationPoint()
    {
        // An empty query shows every entry in both lists, whatever the toggles are set to.
        if (string.IsNullOrEmpty(searchLocationInput.text))
        {
            foreach (LocationInformation item in worldMap.mapLocationPanel.LocationInformations.Values)
            {
                item.gameObject.SetActive(true);
            }
            foreach (LocationInformation item in worldMap.mapLocationPanel.SpectacleInformations.Values)
            {
                item.gameObject.SetActive(true);
            }
        }
        else
        {

            // Everything is hidden first; the loops below only switch matching entries back on.
            foreach (LocationInformation item in worldMap.mapLocationPanel.LocationInformations.Values)
            {
                item.gameObject.SetActive(false);
            }
            foreach (LocationInformation item in worldMap.mapLocationPanel.SpectacleInformations.Values)
            {
                item.gameObject.SetActive(false);
            }

            foreach (LocationInformation item in worldMap.mapLocationPanel.LocationInformations.Values)
            {
                // Matching is a case-sensitive substring test on the entry's GameObject name. The
                // cast gives null for ports, which is harmless here because the result is only
                // dereferenced in the two encounter branches.
                if (item.name.Contains(searchLocationInput.text))
                {
                    EncounterLocationPoint currentEncounterLocationPoint = item.RefLocationPoint as EncounterLocationPoint;
                    // Port matches need the port toggle. An encounter is considered only if its
                    // flags include BATTLE or TRADE: it shows when the fleet toggle is on, or
                    // otherwise when it also has HARVEST and the harvestable toggle is on.
                    // Example: BATTLE|HARVEST with fleet off and harvestable on is shown; HARVEST
                    // alone is never shown by this branch.
                    switch (item.RefLocationPoint.Type)
                    {
                        case AbstractLocationPoint.LocationType.PORT:
                            if (isSearchPort.isOn)
                                item.gameObject.SetActive(true);
                            break;
                        case AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER:
                            if (currentEncounterLocationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.BATTLE) || currentEncounterLocationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.TRADE))
                            {
                                if (isSearchFleet.isOn)
                                    item.gameObject.SetActive(true);
                                else if (currentEncounterLocationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.HARVEST) && isSearchHavestable.isOn)
                                    item.gameObject.SetActive(true);
                            }
                            break;
                        case AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER:
                            if (currentEncounterLocationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.BATTLE) || currentEncounterLocationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.TRADE))
                            {
                                if (isSearchFleet.isOn)
                                    item.gameObject.SetActive(true);
                                else if (currentEncounterLocationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.HARVEST) && isSearchHavestable.isOn)
                                    item.gameObject.SetActive(true);
                            }
                            break;
                    }
                }
            }
            // Spectacle entries need only a name match and the spectacle toggle; their encounter
            // flags are not checked.
            foreach (LocationInformation item in worldMap.mapLocationPanel.SpectacleInformations.Values)
            {
                if (item.name.Contains(searchLocationInput.text) && isSearchSpectacle.isOn)
                {
                    item.gameObject.SetActive(true);
                }
            }
        }
    }
    /// <summary>
    /// 顯示座標範圍
    /// </summary>
    public void ToggleEncounterRange(bool isOn)
    {
        // Passes the toggle state on to the module, which owns the range display.
        mapModule.ToggleEncounterRange(isOn);
    }
    /// <summary>
    /// Resets the panel, then for each type shows its rows, loads the record into the fields and
    /// sets the label. Ports are labelled with shortName, every other type with introducetext.
    /// Spectacles reuse the encounter loaders, so currentEncounter must already be set, as the
    /// click handlers do. AssignDataToPanel runs last so the inputs show the freshly loaded fields.
    /// </summary>
    public void ChangeLocationType(LocationType locationType)
    {
        selectedLocationType = locationType;
        HideAllData();
        locationInfo.SetActive(true);
        switch (selectedLocationType)
        {
            case LocationType.Port:
                ShowPortData();
                GetPortData();
                ChangeLocationNameText(shortName, currentLocationID);
                break;
            case LocationType.ScriptedEncounter:
                ShowScriptedEncounterData();
                GetScriptedEncounterData();
                ChangeLocationNameText(introducetext, currentLocationID);
                break;
            case LocationType.RandomEncounter:
                ShowRandomEncounterData();
                GetRandomEncounterData();
                ChangeLocationNameText(introducetext, currentLocationID);
                break;
            case LocationType.ScriptedSpectacle:
                ShowScriptedSpectacleData();
                GetScriptedEncounterData();
                ChangeLocationNameText(introducetext, currentLocationID);
                break;
            case LocationType.RandomSpectacle:
                ShowRandomSpectacleData();
                GetRandomEncounterData();
                ChangeLocationNameText(introducetext, currentLocationID);
                break;
        }
        AssignDataToPanel();
    }
    //地點名稱根據地點種類會顯示配置表不同項目
    void ChangeLocationNameText(string name, int id)
    {
        // Example: name Harbor with ID 4 gives Harbor ( 4 ).
        LocationName.text = name + " ( " + id.ToString() + " )";
    }
    /// <summary>
    /// 點選地圖上的港口或Encounter座標
    /// </summary>
    public void OnClickEncounterMarker(AbstractLocationPoint location)
    {
        // The ID comes from PortID or from EncounterData.Encounterid and is used straight away to
        // look up the record, so it must be a valid key into that data list. A point of any type
        // other than these three cases leaves the selection unchanged and opens nothing.
        switch (location.Type)
        {
            case AbstractLocationPoint.LocationType.PORT:
                currentLocationID = ((PortLocationPoint)location).PortID;
                currentLocationPoint = location;
                ChangeLocationType(LocationType.Port);
                break;
            case AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER:
                currentLocationID = ((EncounterLocationPoint)location).EncounterData.Encounterid;
                currentLocationPoint = location;
                currentEncounter = ScriptedEncounterDataManager.Inst.ScriptedEncounterDataList[currentLocationID];
                ChangeLocationType(LocationType.ScriptedEncounter);
                break;
            case AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER:
                currentLocationID = ((EncounterLocationPoint)location).EncounterData.Encounterid;
                currentLocationPoint = location;
                currentEncounter = RandomEncounterDataManager.Inst.RandomEncounterDataList[currentLocationID];
                ChangeLocationType(LocationType.RandomEncounter);
                break;
        }
    }
    /// <summary>
    /// 點選地圖上的Spectacle座標
    /// </summary>
    public void OnClickSpectacleMarker(AbstractLocationPoint location)
    {
        // Handles only SCRIPTED_ENCOUNTER and RANDOM_ENCOUNTER points. Whether the spectacle data
        // lists are used depends on which click handler the marker calls, not on the point's type.
        switch (location.Type)
        {
            case AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER:
                currentLocationID = ((EncounterLocationPoint)location).EncounterData.Encounterid;
                currentLocationPoint = location;
                currentEncounter = ScriptedEncounterDataManager.Inst.ScriptedSpectacleDataList[currentLocationID];
                ChangeLocationType(LocationType.ScriptedSpectacle);
                break;
            case AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER:
                currentLocationID = ((EncounterLocationPoint)location).EncounterData.Encounterid;
                currentLocationPoint = location;
                currentEncounter = RandomEncounterDataManager.Inst.RandomSpectacleDataList[currentLocationID];
                ChangeLocationType(LocationType.RandomSpectacle);
                break;
        }
    }
    /// <summary>
    /// 準備新增座標物件 記錄預覽標記的座標
    /// </summary>
    public void OnClickCreateLocationPoint()
    {
        // Runs first so the new location does not inherit list entries from the location that was
        // shown before.
        ClearList();
        // When the preview pin is visible, its shard, tile and coordinate x and y are captured in
        // that order. These match location[0] to location[5] as edited by the coordinate inputs.
        // With the pin hidden, all six values are zero.
        if (worldMap.previewPinMarker.refObject.gameObject.activeSelf)
        {
            newLocation.Clear();
            newLocation.Add(worldMap.previewPinMarker.coords.currentShard.x);
            newLocation.Add(worldMap.previewPinMarker.coords.currentShard.y);
            newLocation.Add(worldMap.previewPinMarker.coords.currentTile.x);
            newLocation.Add(worldMap.previewPinMarker.coords.currentTile.y);
            newLocation.Add(worldMap.previewPinMarker.coords.currentCoordinate.x);
            newLocation.Add(worldMap.previewPinMarker.coords.currentCoordinate.y);
        }
        else
        {
            newLocation.Clear();
            for (int i = 0; i < 6; i++)
            {
                newLocation.Add(0f);
            }
        }
        // Only the chooser opens here. Nothing is created until the chooser calls
        // CreateNewLocationPoint with a type string.
        selectNewLocationPointType.SetActive(true);
    }
    /// <summary>
    /// 依照種類新增座標物件
    /// </summary>
    public void CreateNewLocationPoint(string locationType)
    {
        // Each branch follows the same order: set the type, pick a starting record and load it
        // into the fields, overwrite name and location, clear lists, save, reload, rebuild the
        // manager dictionary, and take the last entry as the new point. The string must match a
        // case label exactly; any other string leaves the panel open with the previous selection's
        // data.
        HideAllData();
        selectNewLocationPointType.SetActive(false);
        locationInfo.SetActive(true);
        switch (locationType)
        {
            case "Port":
                selectedLocationType = LocationType.Port;
                // The new port starts from the values of the port whose ID is the count minus one;
                // with 5 IDs that is ID 4. The label and currentLocationID then use the count
                // itself, 5, so SavePortData writes under a new ID.
                currentLocationID = PortsTravelDataManager.Inst.GetPortIDList().Count - 1;
                ShowPortData();
                GetPortData();
                shortName = "NewPort";
                ChangeLocationNameText(shortName, PortsTravelDataManager.Inst.GetPortIDList().Count);
                currentLocationID = PortsTravelDataManager.Inst.GetPortIDList().Count;
                // location now refers to the same list object as newLocation, so later coordinate
                // edits change newLocation as well.
                location = newLocation;
                description = "";
                fullDescription = "";
                keyItem.Clear();
                SaveData();
                PortsTravelDataManager.Inst.Load();
                portManager.InitPortLocationForEditor();
                // The new point is taken as the last entry, in enumeration order, of the rebuilt
                // port dictionary.
                currentLocationPoint = portManager.PortLocationPoints.ElementAt(portManager.PortLocationPoints.Count - 1).Value;
                worldMap.AddLocationPointInEditor(currentLocationPoint);
                break;
            case "ScriptedEncounter":
                selectedLocationType = LocationType.ScriptedEncounter;
                // The working object is the last element of the data list, at the count minus one.
                // Its Encounterid is then set to the count: with 8 records, the object at position
                // 7 gets Encounterid 8 before SaveData writes it.
                currentLocationID = ScriptedEncounterDataManager.Inst.ScriptedEncounterDataList.Count;
                currentEncounter = ScriptedEncounterDataManager.Inst.ScriptedEncounterDataList[currentLocationID - 1];
                ShowScriptedEncounterData();
                GetScriptedEncounterData();
                introducetext = "NewScriptedEncounter";
                ChangeLocationNameText(introducetext, ScriptedEncounterDataManager.Inst.ScriptedEncounterDataList.Count);
                currentEncounter.Encounterid = currentLocationID;
                location = newLocation;
                descriptiontext = "";
                keyItem.Clear();
                Rewardlist.Clear();
                sightingitem.Clear();
                SaveData();
                // The reload and rebuild happen after SaveData, so the dictionary's last entry
                // should be the record just saved; that entry is then placed on the map.
                ScriptedEncounterDataManager.Inst.ReLoadEncounterData();
                encounterManager.ProcessLocationInEditor(ScriptedEncounterDataManager.Inst.ScriptedEncounterDataList, encounterManager.ScriptedEncounterLocations);
                currentLocationPoint = encounterManager.ScriptedEncounterLocations.ElementAt(encounterManager.ScriptedEncounterLocations.Count - 1).Value;
                worldMap.AddLocationPointInEditor(currentLocationPoint);
                break;
            case "RandomEncounter":
                selectedLocationType = LocationType.RandomEncounter;
                currentLocationID = RandomEncounterDataManager.Inst.RandomEncounterDataList.Count;
                currentEncounter = RandomEncounterDataManager.Inst.RandomEncounterDataList[currentLocationID - 1];
                ShowRandomEncounterData();
                GetRandomEncounterData();
                introducetext = "NewRandomEncounter";
                ChangeLocationNameText(introducetext, RandomEncounterDataManager.Inst.RandomEncounterDataList.Count);
                currentEncounter.Encounterid = currentLocationID;
                location = newLocation;
                descriptiontext = "";
                keyItem.Clear();
                Rewardlist.Clear();
                sightingitem.Clear();
                SaveData();
                RandomEncounterDataManager.Inst.ReLoadEncounterData();
                encounterManager.ProcessRandomEncounterInEditor(RandomEncounterDataManager.Inst.RandomEncounterDataList, encounterManager.RandomEncounterLocations);
                currentLocationPoint = encounterManager.RandomEncounterLocations.ElementAt(encounterManager.RandomEncounterLocations.Count - 1).Value;
                worldMap.AddLocationPointInEditor(currentLocationPoint);
                break;
            // The spectacle branches clear keyItem and sightingitem but not Rewardlist. They save
            // through SaveSpectacleData, which writes a smaller set of fields.
            case "ScriptedSpectacle":
                selectedLocationType = LocationType.ScriptedSpectacle;
                currentLocationID = ScriptedEncounterDataManager.Inst.ScriptedSpectacleDataList.Count;
                currentEncounter = ScriptedEncounterDataManager.Inst.ScriptedSpectacleDataList[currentLocationID - 1];
                ShowScriptedSpectacleData();
                GetScriptedEncounterData();
                introducetext = "NewScriptedSpectacle";
                ChangeLocationNameText(introducetext, ScriptedEncounterDataManager.Inst.ScriptedSpectacleDataList.Count);
                currentEncounter.Encounterid = currentLocationID;
                location = newLocation;
                descriptiontext = "";
                keyItem.Clear();
                sightingitem.Clear();
                SaveData();
                ScriptedEncounterDataManager.Inst.ReLoadSpectacleData();
                encounterManager.ProcessLocationInEditor(ScriptedEncounterDataManager.Inst.ScriptedSpectacleDataList, encounterManager.ScriptedSpectacleLocations);
                currentLocationPoint = encounterManager.ScriptedSpectacleLocations.ElementAt(encounterManager.ScriptedSpectacleLocations.Count - 1).Value;
                worldMap.AddSpectaclePointInEditor(currentLocationPoint);
                break;
            case "RandomSpectacle":
                selectedLocationType = LocationType.RandomSpectacle;
                currentLocationID = RandomEncounterDataManager.Inst.RandomSpectacleDataList.Count;
                currentEncounter = RandomEncounterDataManager.Inst.RandomSpectacleDataList[currentLocationID - 1];
                ShowRandomSpectacleData();
                GetRandomEncounterData();
                introducetext = "NewRandomSpectacle";
                ChangeLocationNameText(introducetext, RandomEncounterDataManager.Inst.RandomSpectacleDataList.Count);
                currentEncounter.Encounterid = currentLocationID;
                location = newLocation;
                descriptiontext = "";
                keyItem.Clear();
                sightingitem.Clear();
                SaveData();
                RandomEncounterDataManager.Inst.ReLoadSpectacleData();
                encounterManager.ProcessRandomEncounterInEditor(RandomEncounterDataManager.Inst.RandomSpectacleDataList, encounterManager.RandomSpectacleLocations);
                currentLocationPoint = encounterManager.RandomSpectacleLocations.ElementAt(encounterManager.RandomSpectacleLocations.Count - 1).Value;
                worldMap.AddSpectaclePointInEditor(currentLocationPoint);
                break;
        }
        // Fills the inputs from the fields that the branch above set. If the type string matched
        // no case, the inputs show whatever the fields last held.
        AssignDataToPanel();
    }
    #endregion
    #region GetData
    /// <summary>
    /// Pulls every port field for currentLocationID. The list fields are copied into new lists
    /// here, so panel edits reach the manager only when SavePortData runs. Key items are looked up
    /// with the ID as a string, while the other getters take the int.
    /// </summary>
    private void GetPortData()
    {
        shortName = PortsTravelDataManager.Inst.GetShortNameByID(currentLocationID);
        location = PortsTravelDataManager.Inst.GetLocationByID(currentLocationID);
        keyItem = new List<string>();
        keyItem.AddRange(PortsTravelDataManager.Inst.GetKeyItemByID(currentLocationID.ToString()));
        prefix = PortsTravelDataManager.Inst.GetPrefixByID(currentLocationID);
        description = PortsTravelDataManager.Inst.GetDescriptionByID(currentLocationID);
        fullDescription = PortsTravelDataManager.Inst.GetFullDescriptionByID(currentLocationID);
        // AssignDataToPanel and the dock inputs read positions 0 and 1 of this list. A non-empty
        // dock position must therefore hold at least two values.
        dockPosition = new List<float>();
        dockPosition.AddRange(PortsTravelDataManager.Inst.GetDockPositionByID(currentLocationID));
        dockRotation = PortsTravelDataManager.Inst.GetDockRotationByID(currentLocationID);
        streamAssetsName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(currentLocationID);
        spotConvarsation = PortsTravelDataManager.Inst.GetSpotConvarsationByID(currentLocationID);
        approachConvarsations = new List<string>();
        approachConvarsations.AddRange(PortsTravelDataManager.Inst.GetApproachConvarsationsByID(currentLocationID));
        arrivalConvarsations = new List<string>();
        arrivalConvarsations.AddRange(PortsTravelDataManager.Inst.GetArrivalConvarsationsByID(currentLocationID));
        departureConvarsations = new List<string>();
        departureConvarsations.AddRange(PortsTravelDataManager.Inst.GetDepartureConvarsationsByID(currentLocationID));
        approachItemConditions = new List<string>();
        approachItemConditions.AddRange(PortsTravelDataManager.Inst.GetApproachItemConditionsByID(currentLocationID));
        arrivalItemConditions = new List<string>();
        arrivalItemConditions.AddRange(PortsTravelDataManager.Inst.GetArrivalItemConditionsByID(currentLocationID));
        departureItemConditions = new List<string>();
        departureItemConditions.AddRange(PortsTravelDataManager.Inst.GetDepartureItemConditionsByID(currentLocationID));
        portMusic = PortsTravelDataManager.Inst.GetPortMusicByID(currentLocationID);
        portIcon = PortsTravelDataManager.Inst.GetPortIconByID(currentLocationID);
    }
    /// <summary>
    /// Copies the common encounter fields from currentEncounter. Rewardlist, keyItem and
    /// sightingitem go into fresh lists; every other value is taken as returned. The last two lines
    /// cast to ScriptedEncounterData, so scripted spectacles, which also use this method, must be
    /// that type, or the cast throws InvalidCastException.
    /// </summary>
    private void GetScriptedEncounterData()
    {
        encounterConditions = currentEncounter.ENCOUNTERCONDITIONS;
        location = currentEncounter.Location;
        fleetid = currentEncounter.Fleetid;
        merchantid = currentEncounter.Merchantid;
        harvestid = currentEncounter.Harvestid;
        hostility = currentEncounter.Hostility;
        encounterOptions = currentEncounter.ENCOUNTEROPTIONS;
        encounterObjectives = currentEncounter.ENCOUNTEROBJECTIVES;
        introducetext = currentEncounter.Introducetext;
        descriptiontext = currentEncounter.Descriptiontext;
        encountermusic = currentEncounter.Encountermusic;
        trademusic = currentEncounter.Trademusic;
        battlemusic = currentEncounter.Battlemusic;
        Rewardlist = new List<string>();
        Rewardlist.AddRange(currentEncounter.Rewardlist);
        lootlist = currentEncounter.Lootlist;
        detectionConvarsations = currentEncounter.DetectionConvarsations;
        startConversations = currentEncounter.StartConversations;
        endConversations = currentEncounter.EndConversations;
        retreatConversations = currentEncounter.RetreatConversations;
        defeatedSurrenderConversations = currentEncounter.DefeatedSurrenderConversations;
        victorySurrenderConversations = currentEncounter.VictorySurrenderConversations;
        keyItem = new List<string>();
        keyItem.AddRange(currentEncounter.Keyitem);
        sightingitem = new List<string>();
        sightingitem.AddRange(currentEncounter.Sightingitem);
        surrenderallow = currentEncounter.Surrenderallow;
        markericon = currentEncounter.Markericon;
        hostileOpenFireConversations = currentEncounter.HostileOpenFireConversations;
        hostileLoseConversations = currentEncounter.HostileLoseConversations;
        hostileIntegrityConversations = currentEncounter.HostileIntegrityConversations;
        playerIntegrityConversations = currentEncounter.PlayerIntegrityConversations;
        battleStartConversations = currentEncounter.BattleStartConversations;
        stationary = currentEncounter.Stationary;
        guarded = currentEncounter.Guarded;
        scrapDrop = currentEncounter.ScrapDrop;
        pursueRange = currentEncounter.PursueRange;
        pursueDistance = currentEncounter.PursueDistance;
        activity = currentEncounter.Activity;
        illegalEncounter = currentEncounter.IllegalEncounter;
        respawnCooldown = currentEncounter.RespawnCooldown;
        proximityrange = ((ScriptedEncounterData)currentEncounter).Proximityrange;
        moveConditions = ((ScriptedEncounterData)currentEncounter).MOVECONDITIONS;
    }
    /// <summary>
    /// Same common fields as the scripted loader, then areaRange and lengthOfStay through a
    /// RandomEncounterData cast. proximityrange and moveConditions are not set, so they keep the
    /// values from the previous selection.
    /// </summary>
    private void GetRandomEncounterData()
    {
        encounterConditions = currentEncounter.ENCOUNTERCONDITIONS;
        location = currentEncounter.Location;
        fleetid = currentEncounter.Fleetid;
        merchantid = currentEncounter.Merchantid;
        harvestid = currentEncounter.Harvestid;
        hostility = currentEncounter.Hostility;
        encounterOptions = currentEncounter.ENCOUNTEROPTIONS;
        encounterObjectives = currentEncounter.ENCOUNTEROBJECTIVES;
        introducetext = currentEncounter.Introducetext;
        descriptiontext = currentEncounter.Descriptiontext;
        encountermusic = currentEncounter.Encountermusic;
        trademusic = currentEncounter.Trademusic;
        battlemusic = currentEncounter.Battlemusic;
        Rewardlist = new List<string>();
        Rewardlist.AddRange(currentEncounter.Rewardlist);
        lootlist = currentEncounter.Lootlist;
        detectionConvarsations = currentEncounter.DetectionConvarsations;
        startConversations = currentEncounter.StartConversations;
        endConversations = currentEncounter.EndConversations;
        retreatConversations = currentEncounter.RetreatConversations;
        defeatedSurrenderConversations = currentEncounter.DefeatedSurrenderConversations;
        victorySurrenderConversations = currentEncounter.VictorySurrenderConversations;
        keyItem = new List<string>();
        keyItem.AddRange(currentEncounter.Keyitem);
        sightingitem = new List<string>();
        sightingitem.AddRange(currentEncounter.Sightingitem);
        surrenderallow = currentEncounter.Surrenderallow;
        markericon = currentEncounter.Markericon;
        hostileOpenFireConversations = currentEncounter.HostileOpenFireConversations;
        hostileLoseConversations = currentEncounter.HostileLoseConversations;
        hostileIntegrityConversations = currentEncounter.HostileIntegrityConversations;
        playerIntegrityConversations = currentEncounter.PlayerIntegrityConversations;
        battleStartConversations = currentEncounter.BattleStartConversations;
        stationary = currentEncounter.Stationary;
        guarded = currentEncounter.Guarded;
        scrapDrop = currentEncounter.ScrapDrop;
        pursueRange = currentEncounter.PursueRange;
        pursueDistance = currentEncounter.PursueDistance;
        activity = currentEncounter.Activity;
        illegalEncounter = currentEncounter.IllegalEncounter;
        respawnCooldown = currentEncounter.RespawnCooldown;
        areaRange = ((RandomEncounterData)currentEncounter).Arearange;
        lengthOfStay = ((RandomEncounterData)currentEncounter).LengthOfStay;
    }
    #endregion
    #region Assign Data
    /// <summary>
    /// Pushes every field into every input, including inputs on hidden rows, which therefore show
    /// whatever their fields held last. location must hold six values or the indexing throws
    /// ArgumentOutOfRangeException. The music labels show the row index chosen in the BGM picker,
    /// not an event name.
    /// </summary>
    public void AssignDataToPanel()
    {
        introduceText_Input.text = introducetext;
        shotName_Input.text = shortName;
        shardX_Input.text = location[0].ToString();
        shardY_Input.text = location[1].ToString();
        TileX_Input.text = location[2].ToString();
        TileY_Input.text = location[3].ToString();
        CoordinateX_Input.text = location[4].ToString();
        CoordinateY_Input.text = location[5].ToString();
        Prefix_Input.text = prefix;
        description_Input.text = description;
        fullDescription_Input.text = fullDescription;
        // Dock inputs are only filled when a position exists. With an empty list they keep their
        // previous text, and typing into them makes OnChangeDockPositionX or Y index an empty
        // list.
        if (dockPosition.Count != 0)
        {
            dockX_Input.text = dockPosition[0].ToString();
            dockY_Input.text = dockPosition[1].ToString();
        }
        dockRotation_Input.text = dockRotation.ToString();
        streamAssetsName_Input.text = streamAssetsName;
        spotConvarsation_Input.text = spotConvarsation;
        portMusic_Input.text = portMusic.ToString();
        portIcon_Input.text = portIcon;
        encounterConditions_Input.text = encounterConditions.ToString();
        fleetid_Input.text = fleetid.ToString();
        merchantid_Input.text = merchantid.ToString();
        harvestid_Input.text = harvestid.ToString();
        hostility_Input.isOn = hostility;
        encounterOptions_Input.text = encounterOptions.ToString();
        encounterObjectives_Input.text = encounterObjectives.ToString();
        descriptiontext_Input.text = descriptiontext;
        encountermusic_Input.text = encountermusic.ToString();
        trademusic_Input.text = trademusic.ToString();
        battlemusic_Input.text = battlemusic.ToString();
        lootlist_Input.text = lootlist.ToString();
        detectionConvarsations_Input.text = detectionConvarsations;
        startConversations_Input.text = startConversations;
        endConversations_Input.text = endConversations;
        retreatConversations_Input.text = retreatConversations;
        defeatedSurrenderConversations_Input.text = defeatedSurrenderConversations;
        victorySurrenderConversations_Input.text = victorySurrenderConversations;
        surrenderallow_Input.isOn = surrenderallow;
        markericon_Input.text = markericon;
        hostileOpenFireConversations_Input.text = hostileOpenFireConversations;
        hostileLoseConversations_Input.text = hostileLoseConversations;
        hostileIntegrityConversations_Input.text = hostileIntegrityConversations;
        playerIntegrityConversations_Input.text = playerIntegrityConversations;
        battleStartConversations_Input.text = battleStartConversations;
        stationary_Input.isOn = stationary;
        guarded_Input.isOn = guarded;
        scrapDrop_Input.isOn = scrapDrop;
        pursueRange_Input.text = pursueRange.ToString();
        pursueDistance_Input.text = pursueDistance.ToString();
        activity_Input.text = activity;
        illegalEncounter_Input.isOn = illegalEncounter;
        respawnCooldown_Input.text = respawnCooldown.ToString();
        areaRange_Input.text = areaRange.ToString();
        lengthOfStay_Input.text = lengthOfStay.ToString();
        proximityrange_Input.text = proximityrange.ToString();
    }
    #endregion
    #region Data Panel
    /// <summary>
    /// Rows for moveConditions are cloned from this template into the parent. If the template sits
    /// under the same parent, its name must start with an asterisk, or ClearChildren destroys it on
    /// the next rebuild.
    /// </summary>
    [Header("EditMoveCondition")]
    public RectTransform moveConditionSlotTemplate;
    public RectTransform moveConditionSlotParent;
    /// <summary>
    /// Shared by the key item, sighting item and reward list editors. ItemHeader shows which list
    /// is being edited, and GenerateLootListItem also writes to it.
    /// </summary>
    [Header("EditItemList")]
    public RectTransform itemDataSlotTemplate;
    public RectTransform itemDataSlotParent;
    public TMP_Text ItemHeader;
    /// <summary>
    /// Port condition rows are cloned from ConversationAndConditionSlotTemplate. Each row's small
    /// condition icons come from ItemConditionSlotTemplate.
    /// </summary>
    [Header("ConversationAndItemCondition")]
    public GameObject ConversationAndConditionPanel;
    public RectTransform ConversationAndConditionSlotTemplate;
    public RectTransform ConversationAndConditionSlotParent;
    public RectTransform ItemConditionSlotTemplate;
    public TMP_Text ConversationAndConditionConditionHeader;
    /// <summary>
    /// Row index in whichever list panel was built last. Every Generate method resets it to -1, and
    /// the row toggles set it. Remove and Apply methods index with it, so after each rebuild a row
    /// must be picked before they run.
    /// </summary>
    int selectingSlot;
    [Header("EditItemConditionList")]
    public GameObject ItemConditionPanel;
    public RectTransform itemConditionDataSlotTemplate;
    public RectTransform itemConditionDataSlotParent;
    public TMP_Text ItemConditionHeader;
    public GameObject ConditionList;
    /// <summary>
    /// Parallel lists for the condition editor. Entry i of itemCondition, condition and itemAmount
    /// together describe one condition; for example X, &gt;= and 3 stand for X&gt;=3. Their lengths
    /// must stay equal, because CombineItemCondition reads all three at each index.
    /// </summary>
    List<string> itemCondition = new List<string>(),
        condition = new List<string>(),
        itemAmount = new List<string>();
    /// <summary>
    /// Index into the three condition lists, or -1 when no condition row has been picked since the
    /// last rebuild.
    /// </summary>
    int selectingCondition;
    [Header("ItemList")]
    public RectTransform itemSlotPanel;
    [SerializeField]
    RectTransform itemSlotTemplate;
    [SerializeField]
    RectTransform itemSlotParent;
    /// <summary>
    /// Every built item slot is kept here so that SearchItemSlot can show and hide slots without
    /// rebuilding them.
    /// </summary>
    List<RectTransform> itemSlotList = new();
    /// <summary>
    /// Position in itemList of the item picked in the item picker; ApplyItem reads itemList at this
    /// index.
    /// </summary>
    int selectingItem;
    /// <summary>
    /// Item keys from GameItemManager. Stored IDs are matched against GetItemData(key).Id, not
    /// against the key itself.
    /// </summary>
    string[] itemList;
    [Header("ConversationList")]
    public RectTransform conversationSlotPanel;
    [SerializeField]
    RectTransform conversationSlotTemplate;
    [SerializeField]
    RectTransform conversationSlotParent;
    List<RectTransform> conversationSlotList = new();
    /// <summary>
    /// Position in conversationList of the picked conversation, or -1 before any pick.
    /// </summary>
    int selectingConversation;
    /// <summary>
    /// Conversation IDs from NarrativeDataManager. ApplyConversation stores the string found at the
    /// picked position.
    /// </summary>
    string[] conversationList;
    [Header("BGM")]
    public RectTransform BGMmusicSlotPanel;
    [SerializeField]
    RectTransform BGMmusicSlotTemplate;
    [SerializeField]
    RectTransform BGMmusicSlotParent;
    List<RectTransform> BGMmusicSlotList = new();
    /// <summary>
    /// Position in BGMmusicList of the picked or playing track; ApplyBGMMusic stores this number
    /// directly as the music value.
    /// </summary>
    int selectingBGMMusic;
    MusicWwiseEvent[] BGMmusicList;
    /// <summary>
    /// Selects which of the four music fields ApplyBGMMusic writes to.
    /// </summary>
    enum EditingBGMMusic
    {
        Port,
        Battle,
        Encounter,
        Trade
    }
    EditingBGMMusic currentEditingBGMMusic;


    /// <summary>
    /// Widgets refreshed by AssignDataToPanel. The input fields feed the OnChange handlers, while
    /// the TMP_Text fields act as labels that pickers and the dropdown-style handlers update.
    /// </summary>
    [Header("Input")]
    [SerializeField]
    TMP_InputField introduceText_Input;
    [SerializeField]
    TMP_InputField shotName_Input;
    [SerializeField]
    TMP_InputField shardX_Input;
    [SerializeField]
    TMP_InputField shardY_Input;
    [SerializeField]
    TMP_InputField TileX_Input;
    [SerializeField]
    TMP_InputField TileY_Input;
    [SerializeField]
    TMP_InputField CoordinateX_Input;
    [SerializeField]
    TMP_InputField CoordinateY_Input;
    [SerializeField]
    TMP_InputField Prefix_Input;
    [SerializeField]
    TMP_InputField description_Input;
    [SerializeField]
    TMP_InputField fullDescription_Input;
    [SerializeField]
    TMP_InputField dockX_Input;
    [SerializeField]
    TMP_InputField dockY_Input;
    [SerializeField]
    TMP_InputField dockRotation_Input;
    [SerializeField]
    TMP_InputField streamAssetsName_Input;
    [SerializeField]
    TMP_Text spotConvarsation_Input;
    [SerializeField]
    TMP_Text portMusic_Input;
    [SerializeField]
    TMP_Text portIcon_Input;
    [SerializeField]
    TMP_Text encounterConditions_Input;
    [SerializeField]
    TMP_InputField fleetid_Input;
    [SerializeField]
    TMP_InputField merchantid_Input;
    [SerializeField]
    TMP_InputField harvestid_Input;
    [SerializeField]
    Toggle hostility_Input;
    [SerializeField]
    TMP_Text encounterOptions_Input;
    [SerializeField]
    TMP_Text encounterObjectives_Input;
    [SerializeField]
    TMP_InputField descriptiontext_Input;
    [SerializeField]
    TMP_Text encountermusic_Input;
    [SerializeField]
    TMP_Text trademusic_Input;
    [SerializeField]
    TMP_Text battlemusic_Input;
    [SerializeField]
    TMP_InputField lootlist_Input;
    [SerializeField]
    TMP_InputField detectionConvarsations_Input;
    [SerializeField]
    TMP_InputField startConversations_Input;
    [SerializeField]
    TMP_InputField endConversations_Input;
    [SerializeField]
    TMP_InputField retreatConversations_Input;
    [SerializeField]
    TMP_InputField defeatedSurrenderConversations_Input;
    [SerializeField]
    TMP_InputField victorySurrenderConversations_Input;
    [SerializeField]
    Toggle surrenderallow_Input;
    [SerializeField]
    TMP_Text markericon_Input;
    [SerializeField]
    TMP_InputField hostileOpenFireConversations_Input;
    [SerializeField]
    TMP_InputField hostileLoseConversations_Input;
    [SerializeField]
    TMP_InputField hostileIntegrityConversations_Input;
    [SerializeField]
    TMP_InputField playerIntegrityConversations_Input;
    [SerializeField]
    TMP_InputField battleStartConversations_Input;
    [SerializeField]
    Toggle stationary_Input;
    [SerializeField]
    Toggle guarded_Input;
    [SerializeField]
    Toggle scrapDrop_Input;
    [SerializeField]
    TMP_InputField pursueRange_Input;
    [SerializeField]
    TMP_InputField pursueDistance_Input;
    [SerializeField]
    TMP_InputField activity_Input;
    [SerializeField]
    Toggle illegalEncounter_Input;
    [SerializeField]
    TMP_InputField respawnCooldown_Input;
    [SerializeField]
    TMP_InputField areaRange_Input;
    [SerializeField]
    TMP_InputField lengthOfStay_Input;
    [SerializeField]
    TMP_InputField proximityrange_Input;
    #endregion
    #region Data
    /// <summary>
    /// Working copy of the selected record. Port and encounter fields sit side by side, and
    /// SaveData reads only the ones for the selected type.
    /// </summary>
    [Header("Data")]
    List<float> location = new List<float>();
    /// <summary>
    /// Two values, x then y, edited by OnChangeDockPositionX and OnChangeDockPositionY.
    /// </summary>
    List<float> dockPosition = new List<float>();
    /// <summary>
    /// Index i of approachItemConditions pairs with index i of approachConvarsations, and the same
    /// holds for arrival and departure. The add and remove methods change both lists together to
    /// keep the pairing. Each condition string is one or more item conditions joined by |.
    /// </summary>
    List<string> approachConvarsations = new List<string>(),
        arrivalConvarsations = new List<string>(),
        departureConvarsations = new List<string>(),
        approachItemConditions = new List<string>(),
        arrivalItemConditions = new List<string>(),
        departureItemConditions = new List<string>();
    /// <summary>
    /// Item ID lists. An entry starting with ! is stored when its HasToggle is off; the rest of the
    /// string is the item ID.
    /// </summary>
    List<string> keyItem = new List<string>(),
        Rewardlist = new List<string>(),
        sightingitem = new List<string>();
    /// <summary>
    /// Edited through the row components built by GenerateMoveConditionsSlot. It is saved for
    /// scripted encounters and scripted spectacles.
    /// </summary>
    List<MoveConditions> moveConditions = new List<MoveConditions>();
    string prefix,
        shortName,
        fullDescription,
        description;
    float dockRotation;
    string streamAssetsName;
    string spotConvarsation;
    int portMusic;
    string portIcon;
    #region
    /// <summary>
    /// Encounter fields, loaded by the two encounter loaders and written by SaveEncounterData;
    /// spectacles save only some of them.
    /// </summary>
    EncounterConditions encounterConditions;
    int fleetid, merchantid, harvestid;
    bool hostility;
    EncounterOptions encounterOptions;
    EncounterObjectives encounterObjectives;
    string introducetext, descriptiontext;
    int encountermusic, trademusic, battlemusic, lootlist;
    string detectionConvarsations, startConversations, endConversations, retreatConversations,
        defeatedSurrenderConversations, victorySurrenderConversations;
    bool surrenderallow;
    string markericon;
    string hostileOpenFireConversations, hostileLoseConversations, hostileIntegrityConversations,
        playerIntegrityConversations, battleStartConversations;
    bool stationary, guarded, scrapDrop;
    float pursueRange, pursueDistance;
    string activity;
    bool illegalEncounter;
    /// <summary>
    /// areaRange and lengthOfStay are saved only for random types, and proximityrange only for
    /// scripted types.
    /// </summary>
    float respawnCooldown, areaRange, lengthOfStay, proximityrange;
    #endregion
    #endregion
    #region Toggle Function
    /// <summary>
    /// Query and mode toggles for SearchItemSlot: one toggle matches item IDs, the other matches
    /// short names.
    /// </summary>
    [Header("SearchItem")]
    [SerializeField]
    TMP_InputField searchItemInput;
    [SerializeField]
    Toggle itemNameToggle;
    [SerializeField]
    Toggle itemShotnameToggle;

    /// <summary>
    /// Query for SearchConversationSlot, matched as a substring of each conversation ID.
    /// </summary>
    [Header("SearchConversation")]
    [SerializeField]
    TMP_InputField searchConversationInput;

    public void OnChangeIntroduceText(string Input)
    {
        introducetext = Input;
    }
    public void OnChangeShotName(string Input)
    {
        shortName = Input;
    }
    public void OnChangeShardX(string Input)
    {
        // float.Parse uses the current culture and throws FormatException on empty or non-numeric
        // text, which leaves location unchanged. The six indexes are shard x, shard y, tile x,
        // tile y, coordinate x and coordinate y.
        location[0] = float.Parse(Input);
    }
    public void OnChangeShardY(string Input)
    {
        location[1] = float.Parse(Input);
    }
    public void OnChangeTileX(string Input)
    {
        location[2] = float.Parse(Input);
    }
    public void OnChangeTileY(string Input)
    {
        location[3] = float.Parse(Input);
    }
    public void OnChangeCoordinateX(string Input)
    {
        location[4] = float.Parse(Input);
    }
    public void OnChangeCoordinateY(string Input)
    {
        location[5] = float.Parse(Input);
    }
    public void OnChangePrefix(string Input)
    {
        prefix = Input;
    }
    public void OnChangeDescription(string Input)
    {
        description = Input;
    }
    public void OnChangeFullDescription(string Input)
    {
        fullDescription = Input;
    }
    public void OnChangeDockPositionX(string Input)
    {
        // Needs at least two entries in dockPosition; when the record has no dock position, this
        // throws ArgumentOutOfRangeException.
        dockPosition[0] = float.Parse(Input);
    }
    public void OnChangeDockPositionY(string Input)
    {
        dockPosition[1] = float.Parse(Input);
    }
    public void OnChangeDockRotation(string Input)
    {
        // Parsed with float.Parse, so an empty field throws and the previous rotation is kept.
        dockRotation = float.Parse(Input);
    }
    public void OnChangeStreamAssetsName(string Input)
    {
        streamAssetsName = Input;
    }
    public void OnChangeSpotConvarsation()
    {
        // Opens the conversation picker in spot mode. ApplyConversation then writes the chosen ID
        // to spotConvarsation and to its label.
        currentEditingConversationAndCondition = EditingConversationAndCondition.spotConversation;
        conversationSlotPanel.gameObject.SetActive(true);
    }
    public void OnChangeApproachItemConditions()
    {
        // The mode is set before the rows are built, so that ApplyConversation and
        // ApplyItemCondition later target the approach lists.
        currentEditingConversationAndCondition = EditingConversationAndCondition.approachItemConditionsAndConversation;
        ConversationAndConditionPanel.SetActive(true);
        GenerateApproachItemConditionsSlot();
    }
    public void OnChangeArrivalItemConditions()
    {
        currentEditingConversationAndCondition = EditingConversationAndCondition.arrivalItemConditionsAndConversation;
        ConversationAndConditionPanel.SetActive(true);
        GenerateArrivalItemConditionsSlot();
    }
    public void OnChangeDepartureItemConditions()
    {
        currentEditingConversationAndCondition = EditingConversationAndCondition.departureItemConditionsAndConversation;
        ConversationAndConditionPanel.SetActive(true);
        GenerateDepartureItemConditionsSlot();
    }
    public void OnChangePortMusic()
    {
        // Port music draws from the SceneSetting_Port_BGM asset; the three encounter music fields
        // all use SceneSetting_Battle_BGM.
        currentEditingBGMMusic = EditingBGMMusic.Port;
        BGMmusicSlotPanel.gameObject.SetActive(true);
        GenerateMusicSlot("SceneSetting_Port_BGM");
    }
    public void OnChangePortIcon(string Input)
    {
        // The label always takes the input, but portIcon changes only for the two listed strings.
        portIcon_Input.text = Input;
        switch (Input)
        {
            case "Port":
                portIcon = "Port";
                break;
            case "CrashSite":
                portIcon = "Port";
                break;
        }
    }
    public void OnChangeEncounterConditions(string Input)
    {
        // Only None updates encounterConditions; any other text changes the label alone.
        encounterConditions_Input.text = Input;
        if (Input == "None")
        {
            encounterConditions = EncounterConditions.None;
        }
    }
    public void OnChangeKeyItem()
    {
        // The mode is switched before the panel is built, so AddItemInList, RemoveItemInList and
        // ApplyItem then act on keyItem.
        currentEditingList = EditingList.keyItem;
        GenerateKeyItemSlot();
    }
    public void OnChangeSightingItem()
    {
        currentEditingList = EditingList.sightingitem;
        GenerateSightingItemSlot();
    }
    public void OnChangeRewardList()
    {
        currentEditingList = EditingList.Rewardlist;
        GenerateRewardListSlot();
    }
    public void OnChangeMarkerIcon(string Input)
    {
        // The label always takes the input, but markericon changes only for the thirteen listed
        // names. An unlisted name shows on the label while the saved value stays as before.
        markericon_Input.text = Input;
        switch (Input)
        {
            case "law":
                markericon = "law";
                break;
            case "law2":
                markericon = "law2";
                break;
            case "law3":
                markericon = "law3";
                break;
            case "pir":
                markericon = "pir";
                break;
            case "ship1":
                markericon = "ship1";
                break;
            case "ship2":
                markericon = "ship2";
                break;
            case "unk":
                markericon = "unk";
                break;
            case "Balloon":
                markericon = "Balloon";
                break;
            case "Creatures":
                markericon = "Creatures";
                break;
            case "Debris":
                markericon = "Debris";
                break;
            case "Floatsams":
                markericon = "Floatsams";
                break;
            case "Shipwreck":
                markericon = "Shipwreck";
                break;
            case "Spectacle":
                markericon = "Spectacle";
                break;
        }
    }
    public void OnChangeFleetID(string Input)
    {
        // int.Parse throws FormatException on empty or non-numeric text and keeps the previous ID;
        // the merchant and harvest handlers below behave the same way.
        fleetid = int.Parse(Input);
    }
    public void OnChangeMerchantID(string Input)
    {
        merchantid = int.Parse(Input);
    }
    public void OnChangeHarvestID(string Input)
    {
        harvestid = int.Parse(Input);
    }
    public void OnChangeProximityRange(string Input)
    {
        proximityrange = float.Parse(Input);
    }
    public void OnChangeAreaRange(string Input)
    {
        areaRange = float.Parse(Input);
    }
    public void OnChangePursueRange(string Input)
    {
        pursueRange = float.Parse(Input);
    }
    public void OnChangePursueDistance(string Input)
    {
        pursueDistance = float.Parse(Input);
    }
    public void OnChangeLengthOfStay(string Input)
    {
        lengthOfStay = float.Parse(Input);
    }
    public void OnChangeMoveConditions()
    {
        // Sets the mode so that AddItemInList appends MoveConditions.Victory and RemoveItemInList
        // removes the selected row.
        currentEditingList = EditingList.moveConditions;
        GenerateMoveConditionsSlot();
    }
    public void OnChangeHostility(bool Input)
    {
        hostility = Input;
    }
    public void OnChangeGuarded(bool Input)
    {
        guarded = Input;
    }
    public void OnChangeStationary(bool Input)
    {
        stationary = Input;
    }
    public void OnChangeIllegalEncounter(bool Input)
    {
        illegalEncounter = Input;
    }
    public void OnChangeEncounterOptions(string Input)
    {
        // Only None and Battle update encounterOptions; other text changes the label alone.
        encounterOptions_Input.text = Input;
        switch (Input)
        {
            case "None":
                encounterOptions = EncounterOptions.None;
                break;
            case "Battle":
                encounterOptions = EncounterOptions.Battle;
                break;
        }
    }
    public void OnChangeEncounterObjectives(string Input)
    {
        // Only Victory, Elimination and Escape update encounterObjectives; other text changes the
        // label alone.
        encounterObjectives_Input.text = Input;
        switch (Input)
        {
            case "Victory":
                encounterObjectives = EncounterObjectives.Victory;
                break;
            case "Elimination":
                encounterObjectives = EncounterObjectives.Elimination;
                break;
            case "Escape":
                encounterObjectives = EncounterObjectives.Escape;
                break;
        }
    }
    public void OnChangeActivity(string Input)
    {
        activity = Input;
    }
    public void OnChangeEncounterMusic()
    {
        currentEditingBGMMusic = EditingBGMMusic.Encounter;
        BGMmusicSlotPanel.gameObject.SetActive(true);
        GenerateMusicSlot("SceneSetting_Battle_BGM");
    }
    public void OnChangeTradeMusic()
    {
        currentEditingBGMMusic = EditingBGMMusic.Trade;
        BGMmusicSlotPanel.gameObject.SetActive(true);
        GenerateMusicSlot("SceneSetting_Battle_BGM");
    }
    public void OnChangeBattleMusic()
    {
        currentEditingBGMMusic = EditingBGMMusic.Battle;
        BGMmusicSlotPanel.gameObject.SetActive(true);
        GenerateMusicSlot("SceneSetting_Battle_BGM");
    }
    public void OnChangeLootlist(string Input)
    {
        // The loot list is stored as an int ID; non-numeric text throws and keeps the previous
        // value.
        lootlist = int.Parse(Input);
    }
    public void OnChangeScrapDrop(bool Input)
    {
        scrapDrop = Input;
    }
    public void OnChangeDetectionConversations(string Input)
    {
        detectionConvarsations = Input;
    }
    public void OnChangeStartConversations(string Input)
    {
        startConversations = Input;
    }
    public void OnChangeEndConversations(string Input)
    {
        endConversations = Input;
    }
    public void OnChangeRetreatConversations(string Input)
    {
        retreatConversations = Input;
    }
    public void OnChangeVictorySurrenderConversations(string Input)
    {
        victorySurrenderConversations = Input;
    }
    public void OnChangeDefeatedSurrenderConversations(string Input)
    {
        defeatedSurrenderConversations = Input;
    }
    public void OnChangeHostileOpenFireConversations(string Input)
    {
        hostileOpenFireConversations = Input;
    }
    public void OnChangeHostileLoseConversations(string Input)
    {
        hostileLoseConversations = Input;
    }
    public void OnChangeHostileIntegrityConversations(string Input)
    {
        hostileIntegrityConversations = Input;
    }
    public void OnChangePlayerIntegrityConversations(string Input)
    {
        playerIntegrityConversations = Input;
    }
    public void OnChangeBattleStartConversations(string Input)
    {
        battleStartConversations = Input;
    }
    public void OnChangeDescriptionText(string Input)
    {
        descriptiontext = Input;
    }
    public void OnChangeSurrenderAllow(bool Input)
    {
        surrenderallow = Input;
    }
    public void OnChangeRespawnCooldown(string Input)
    {
        respawnCooldown = float.Parse(Input);
    }
    /// <summary>
    /// Rebuilds one row per keyItem entry. Old rows are cleared, the template hidden and the
    /// selection reset to -1 before the rows are built.
    /// </summary>
    void GenerateKeyItemSlot()
    {
        ClearChildren(itemDataSlotParent);
        itemDataSlotTemplate.gameObject.SetActive(false);
        selectingSlot = -1;
        ItemHeader.text = "KeyItem";
        for (int i = 0; i < keyItem.Count; i++)
        {
            RectTransform Slot = Instantiate(itemDataSlotTemplate);
            Slot.SetParent(itemDataSlotParent, false);
            Slot.gameObject.SetActive(true);
            // Clones take the template's name, so removing the asterisk makes each clone eligible
            // for ClearChildren on the next rebuild while the template keeps its own. For example,
            // *Slot(Clone) becomes Slot(Clone).
            Slot.name = Slot.name.Replace("*", "");

            // A copy of i made for each pass: the C# for loop shares one variable across
            // iterations, so capturing i directly would give every listener the final count.
            int slot = i;
            Slot.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    selectingSlot = slot;
                }
            });
            Toggle item = Slot.Find("ItemDetail").GetComponent<Toggle>();

            // Looks for the item whose Id equals the entry with every ! removed. If none matches,
            // the row keeps the template's image and name. itemList must already be filled by
            // GenerateItemSlot.
            foreach (string itemKey in itemList)
            {
                if (keyItem[slot].Replace("!", "") == GameItemManager.Inst.GetItemData(itemKey).Id)
                {
                    item.transform.Find("Image").GetComponent<Image>().sprite = GetItemIcon(GameItemManager.Inst.GetItemData(itemKey));
                    item.transform.Find("ItemName").GetComponent<TMP_Text>().text = GameItemManager.Inst.GetItemData(itemKey).Id;
                    break;
                }
            }
            // Clicking the item part selects this row and opens the item picker; ApplyItem then
            // replaces the entry at selectingSlot.
            item.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    selectingSlot = slot;
                    itemSlotPanel.gameObject.SetActive(true);
                }
            });
            Toggle hasValue = Slot.Find("HasToggle").GetComponent<Toggle>();
            // The toggle's state is set before its listener is added, so this first assignment
            // neither adds nor strips a !.
            if (keyItem[slot].StartsWith("!")) hasValue.isOn = false;
            else hasValue.isOn = true;
            // Turning the toggle on removes every ! in the string; turning it off prepends one.
            // For item X, the stored string therefore alternates between X and !X.
            hasValue.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    keyItem[slot] = keyItem[slot].Replace("!", "");
                }
                else
                {
                    keyItem[slot] = "!" + keyItem[slot];
                }
            });
        }
    }
    /// <summary>
    /// Same row layout and ! handling as the key item list, but reading and writing sightingitem.
    /// </summary>
    void GenerateSightingItemSlot()
    {
        ClearChildren(itemDataSlotParent);
        itemDataSlotTemplate.gameObject.SetActive(false);
        selectingSlot = -1;
        ItemHeader.text = "SightingItem";
        for (int i = 0; i < sightingitem.Count; i++)
        {
            RectTransform Slot = Instantiate(itemDataSlotTemplate);
            Slot.SetParent(itemDataSlotParent, false);
            Slot.gameObject.SetActive(true);
            Slot.name = Slot.name.Replace("*", "");
            int slot = i;
            Slot.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    selectingSlot = slot;
                }
            });
            Toggle item = Slot.Find("ItemDetail").GetComponent<Toggle>();

            foreach (string itemKey in itemList)
            {
                if (sightingitem[slot].Replace("!", "") == GameItemManager.Inst.GetItemData(itemKey).Id)
                {
                    item.transform.Find("Image").GetComponent<Image>().sprite = GetItemIcon(GameItemManager.Inst.GetItemData(itemKey));
                    item.transform.Find("ItemName").GetComponent<TMP_Text>().text = GameItemManager.Inst.GetItemData(itemKey).Id;
                    break;
                }
            }
            item.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    selectingSlot = slot;
                    itemSlotPanel.gameObject.SetActive(true);
                }
            });
            Toggle hasValue = Slot.Find("HasToggle").GetComponent<Toggle>();
            if (sightingitem[slot].StartsWith("!")) hasValue.isOn = false;
            else hasValue.isOn = true;
            hasValue.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    sightingitem[slot] = sightingitem[slot].Replace("!", "");
                }
                else
                {
                    sightingitem[slot] = "!" + sightingitem[slot];
                }
            });
        }
    }
    /// <summary>
    /// Same row layout and ! handling as the key item list, but reading and writing Rewardlist.
    /// </summary>
    void GenerateRewardListSlot()
    {
        ClearChildren(itemDataSlotParent);
        itemDataSlotTemplate.gameObject.SetActive(false);
        selectingSlot = -1;
        ItemHeader.text = "RewardList";
        for (int i = 0; i < Rewardlist.Count; i++)
        {
            RectTransform Slot = Instantiate(itemDataSlotTemplate);
            Slot.SetParent(itemDataSlotParent, false);
            Slot.gameObject.SetActive(true);
            Slot.name = Slot.name.Replace("*", "");
            int slot = i;
            Slot.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    selectingSlot = slot;
                }
            });
            Toggle item = Slot.Find("ItemDetail").GetComponent<Toggle>();

            foreach (string itemKey in itemList)
            {
                if (Rewardlist[slot].Replace("!", "") == GameItemManager.Inst.GetItemData(itemKey).Id)
                {
                    item.transform.Find("Image").GetComponent<Image>().sprite = GetItemIcon(GameItemManager.Inst.GetItemData(itemKey));
                    item.transform.Find("ItemName").GetComponent<TMP_Text>().text = GameItemManager.Inst.GetItemData(itemKey).Id;
                    break;
                }
            }
            item.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    selectingSlot = slot;
                    itemSlotPanel.gameObject.SetActive(true);
                }
            });
            Toggle hasValue = Slot.Find("HasToggle").GetComponent<Toggle>();
            if (Rewardlist[slot].StartsWith("!")) hasValue.isOn = false;
            else hasValue.isOn = true;
            hasValue.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    Rewardlist[slot] = Rewardlist[slot].Replace("!", "");
                }
                else
                {
                    Rewardlist[slot] = "!" + Rewardlist[slot];
                }
            });
        }
    }
    /// <summary>
    /// Builds one row per approach condition string, showing its condition icons and paired
    /// conversation ID. approachConvarsations is read at the same index, so it must be at least as
    /// long as approachItemConditions.
    /// </summary>
    void GenerateApproachItemConditionsSlot()
    {
        ClearChildren(ConversationAndConditionSlotParent);
        ConversationAndConditionSlotTemplate.gameObject.SetActive(false);
        selectingSlot = -1;
        ConversationAndConditionConditionHeader.text = "ApproachItemConditions & Conversation";
        for (int i = 0; i < approachItemConditions.Count; i++)
        {
            RectTransform Slot = Instantiate(ConversationAndConditionSlotTemplate);
            Slot.SetParent(ConversationAndConditionSlotParent, false);
            Slot.gameObject.SetActive(true);
            Slot.name = Slot.name.Replace("*", "");
            int slot = i;
            Slot.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    selectingSlot = slot;
                }
            });

            Transform itemConditionList = Slot.Find("ItemCoditionList");
            List<string> itemConditionList_list = new();
            // Example: A==1|B>2 gives two entries, A==1 and B>2. A string with no | gives a single
            // entry, which is empty if the string is empty.
            if (approachItemConditions[slot].Contains('|'))
            {
                string[] dataArray = approachItemConditions[slot].Split('|');
                foreach (string data in dataArray)
                {
                    itemConditionList_list.Add(data);
                }
            }
            else
            {
                itemConditionList_list.Add(approachItemConditions[slot]);
            }
            foreach (string itemCondition in itemConditionList_list)
            {
                GenerateItemConditionsIcon(itemCondition, itemConditionList);
            }

            // Opens the condition editor with the list parsed for this row only. The lambda
            // captures this row's list object, not a shared one.
            itemConditionList.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    selectingSlot = slot;
                    GenerateItemConditionSlot(itemConditionList_list);
                }
            });
            // Approach rows open the conversation picker for their conversation, whereas arrival
            // and departure rows edit the conversation directly in a text field.
            Transform edit = Slot.Find("EditConversation");
            TMP_Text inputField = edit.Find("Text").GetComponent<TMP_Text>();
            edit.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    selectingSlot = slot;
                    conversationSlotPanel.gameObject.SetActive(true);
                }
            });
            inputField.text = approachConvarsations[slot];
        }
    }
    /// <summary>
    /// Same parsing as the approach rows, but the conversation is a text field bound to
    /// arrivalConvarsations at this row's index.
    /// </summary>
    void GenerateArrivalItemConditionsSlot()
    {
        ClearChildren(ConversationAndConditionSlotParent);
        ConversationAndConditionSlotTemplate.gameObject.SetActive(false);
        selectingSlot = -1;
        ConversationAndConditionConditionHeader.text = "ArrivalItemConditions & Conversation";
        for (int i = 0; i < arrivalItemConditions.Count; i++)
        {
            RectTransform Slot = Instantiate(ConversationAndConditionSlotTemplate);
            Slot.SetParent(ConversationAndConditionSlotParent, false);
            Slot.gameObject.SetActive(true);
            Slot.name = Slot.name.Replace("*", "");
            int slot = i;
            Slot.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    selectingSlot = slot;
                }
            });
            Transform itemConditionList = Slot.Find("ItemCoditionList");
            List<string> itemConditionList_list = new();

            if (arrivalItemConditions[slot].Contains('|'))
            {
                string[] dataArray = arrivalItemConditions[slot].Split('|');
                foreach (string data in dataArray)
                {
                    itemConditionList_list.Add(data);
                }
            }
            else
            {
                itemConditionList_list.Add(arrivalItemConditions[slot]);
            }
            foreach (string itemCondition in itemConditionList_list)
            {
                GenerateItemConditionsIcon(itemCondition, itemConditionList);
            }
            itemConditionList.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    selectingSlot = slot;
                    GenerateItemConditionSlot(itemConditionList_list);
                }
            });
            // Each keystroke writes straight into arrivalConvarsations at this row's index, with
            // no Apply step.
            TMP_InputField conversation = Slot.Find("ConversationInputField").GetComponent<TMP_InputField>();
            conversation.text = arrivalConvarsations[slot];
            conversation.onValueChanged.AddListener(delegate (string inputText)
            {
                arrivalConvarsations[slot] = inputText;
            });
        }
    }
    /// <summary>
    /// Same as the arrival rows, except that clicking the condition icons also switches
    /// currentEditingList to itemConditions.
    /// </summary>
    void GenerateDepartureItemConditionsSlot()
    {
        ClearChildren(ConversationAndConditionSlotParent);
        ConversationAndConditionSlotTemplate.gameObject.SetActive(false);
        selectingSlot = -1;
        ConversationAndConditionConditionHeader.text = "DepartureItemConditions & Conversation";
        for (int i = 0; i < departureItemConditions.Count; i++)
        {
            RectTransform Slot = Instantiate(ConversationAndConditionSlotTemplate);
            Slot.SetParent(ConversationAndConditionSlotParent, false);
            Slot.gameObject.SetActive(true);
            Slot.name = Slot.name.Replace("*", "");
            int slot = i;
            Slot.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    selectingSlot = slot;
                }
            });

            Transform itemConditionList = Slot.Find("ItemCoditionList");
            List<string> itemConditionList_list = new();

            if (departureItemConditions[slot].Contains('|'))
            {
                string[] dataArray = departureItemConditions[slot].Split('|');
                foreach (string data in dataArray)
                {
                    itemConditionList_list.Add(data);
                }
            }
            else
            {
                itemConditionList_list.Add(departureItemConditions[slot]);
            }
            foreach (string itemCondition in itemConditionList_list)
            {
                GenerateItemConditionsIcon(itemCondition, itemConditionList);
            }
            itemConditionList.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    // This row's condition toggle also sets the editing mode.
                    selectingSlot = slot;
                    currentEditingList = EditingList.itemConditions;
                    GenerateItemConditionSlot(itemConditionList_list);
                }
            });

            TMP_InputField conversation = Slot.Find("ConversationInputField").GetComponent<TMP_InputField>();
            conversation.text = departureConvarsations[slot];
            conversation.onValueChanged.AddListener(delegate (string inputText)
            {
                departureConvarsations[slot] = inputText;
            });
        }
    }
    /// <summary>
    /// Each row shows Victory or SceneTransition; any other enum value leaves the template's text
    /// in place.
    /// </summary>
    void GenerateMoveConditionsSlot()
    {
        ClearChildren(moveConditionSlotParent);
        moveConditionSlotTemplate.gameObject.SetActive(false);
        selectingSlot = -1;
        for (int i = 0; i < moveConditions.Count; i++)
        {
            RectTransform Slot = Instantiate(moveConditionSlotTemplate);
            Slot.SetParent(moveConditionSlotParent, false);
            Slot.gameObject.SetActive(true);
            Slot.name = Slot.name.Replace("*", "");
            int slot = i;
            Slot.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    selectingSlot = slot;
                }
            });
            switch (moveConditions[slot])
            {
                case MoveConditions.Victory:
                    Slot.GetComponent<EditMoveConditionList>().SetMoveConditionText("Victory");
                    break;
                case MoveConditions.SceneTransition:
                    Slot.GetComponent<EditMoveConditionList>().SetMoveConditionText("SceneTransition");
                    break;
            }
            // The row component receives the shared moveConditions list and its index, so it can
            // change the entry itself.
            Slot.GetComponent<EditMoveConditionList>().AddListenerToToggle(moveConditions, slot);
        }
    }
    /// <summary>
    /// 加減各種列表的項目
    /// </summary>
    public void AddItemInList()
    {
        // Adds a blank entry to the list named by currentEditingList and rebuilds that list's
        // panel. For conditions, the triple empty item, == and 0 is added, and the rebuild goes
        // through CombineItemCondition: the new entry becomes ==0 and parses back to an empty
        // item, == and 0.
        switch (currentEditingList)
        {
            case EditingList.itemConditions:
                itemCondition.Add("");
                condition.Add("==");
                itemAmount.Add("0");
                GenerateItemConditionSlot(CombineItemCondition());
                break;
            case EditingList.keyItem:
                keyItem.Add("");
                GenerateKeyItemSlot();
                break;
            case EditingList.Rewardlist:
                Rewardlist.Add("");
                GenerateRewardListSlot();
                break;
            case EditingList.sightingitem:
                sightingitem.Add("");
                GenerateSightingItemSlot();
                break;
            case EditingList.moveConditions:
                moveConditions.Add(MoveConditions.Victory);
                GenerateMoveConditionsSlot();
                break;
            case EditingList.itemList:
                itemList_LootList.Add("");
                GenerateLootListItem(itemList_LootList);
                break;
            case EditingList.displayList:
                displayList_LootList.Add("");
                GenerateLootListItem(displayList_LootList);
                break;
        }
    }
    public void RemoveItemInList()
    {
        // Removes the selected row. Right after any rebuild the index is -1 until a row is
        // clicked, and RemoveAt(-1) throws ArgumentOutOfRangeException. Loot list entries use
        // selectinglootListItem rather than selectingSlot.
        switch (currentEditingList)
        {
            case EditingList.itemConditions:
                itemCondition.RemoveAt(selectingCondition);
                condition.RemoveAt(selectingCondition);
                itemAmount.RemoveAt(selectingCondition);
                GenerateItemConditionSlot(CombineItemCondition());
                break;
            case EditingList.keyItem:
                keyItem.RemoveAt(selectingSlot);
                GenerateKeyItemSlot();
                break;
            case EditingList.Rewardlist:
                Rewardlist.RemoveAt(selectingSlot);
                GenerateRewardListSlot();
                break;
            case EditingList.sightingitem:
                sightingitem.RemoveAt(selectingSlot);
                GenerateSightingItemSlot();
                break;
            case EditingList.moveConditions:
                moveConditions.RemoveAt(selectingSlot);
                GenerateMoveConditionsSlot();
                break;
            case EditingList.itemList:
                itemList_LootList.RemoveAt(selectinglootListItem);
                GenerateLootListItem(itemList_LootList);
                break;
            case EditingList.displayList:
                displayList_LootList.RemoveAt(selectinglootListItem);
                GenerateLootListItem(displayList_LootList);
                break;
        }
    }
    /// <summary>
    /// 單獨刪去地圖上的座標物件
    /// </summary>
    private void RemoveMapMarker()
    {
        // Ports and encounters have their buttons in MapButtons, spectacles in SpectacleButtons.
        // The entry is found by reference to currentLocationPoint and removed through the map by
        // its key.
        if (selectedLocationType == WorldMapEditor.LocationType.Port ||
            selectedLocationType == WorldMapEditor.LocationType.ScriptedEncounter ||
            selectedLocationType == WorldMapEditor.LocationType.RandomEncounter)
        {
            foreach (KeyValuePair<int, LocationPointButton> item in worldMap.MapButtons)
            {
                if (item.Value.ReferenceLocationPoint == currentLocationPoint)
                {
                    worldMap.RemoveLocationPoint(item.Key);
                    break;
                }
            }
        }
        else
        {
            foreach (KeyValuePair<int, LocationPointButton> item in worldMap.SpectacleButtons)
            {
                if (item.Value.ReferenceLocationPoint == currentLocationPoint)
                {
                    worldMap.RemoveSpectaclePoint(item.Key);
                    break;
                }
            }
        }
    }
    /// <summary>
    /// 移除當前選中的座標物件
    /// </summary>
    public void RemoveLocationPoint()
    {
        // Removal only flags the record obsolete, then saves and reloads it before taking the
        // marker off the map. Ports go through the port manager by ID; every other type goes
        // through currentEncounter itself.
        switch (selectedLocationType)
        {
            case LocationType.Port:
                PortsTravelDataManager.Inst.SetObsoleteByID(currentLocationID, true);
                PortsTravelDataManager.Inst.Save();
                PortsTravelDataManager.Inst.Load();
                RemoveMapMarker();
                break;
            case LocationType.ScriptedEncounter:
                currentEncounter.SetObsolete(true);
                currentEncounter.Save();
                currentEncounter.Load();
                RemoveMapMarker();
                break;
            case LocationType.RandomEncounter:
                currentEncounter.SetObsolete(true);
                currentEncounter.Save();
                currentEncounter.Load();
                RemoveMapMarker();
                break;
            case LocationType.ScriptedSpectacle:
                currentEncounter.SetObsolete(true);
                currentEncounter.Save();
                currentEncounter.Load();
                RemoveMapMarker();
                break;
            case LocationType.RandomSpectacle:
                currentEncounter.SetObsolete(true);
                currentEncounter.Save();
                currentEncounter.Load();
                RemoveMapMarker();
                break;
        }
        // Clears the destination preview and closes the panel, whichever type was removed.
        worldMap.CancelPreviewDestination(true);
        locationInfo.SetActive(false);
    }
    /// <summary>
    /// 儲存按鈕連結
    /// </summary>
    public void Save()
    {
        // SaveData writes and reloads first, and UpdateLocationPoint then rebuilds the map object
        // from the reloaded data, so the two calls cannot be swapped.
        SaveData();
        UpdateLocationPoint();
    }
    /// <summary>
    /// 各種類別的Save
    /// </summary>
    private void SaveData()
    {
        // Port data is saved and loaded through the manager singleton. Every other type writes
        // into currentEncounter and calls Save and Load on that record.
        switch (selectedLocationType)
        {
            case LocationType.Port:
                SavePortData();
                PortsTravelDataManager.Inst.Save();
                PortsTravelDataManager.Inst.Load();
                break;
            case LocationType.ScriptedEncounter:
                // Writes the common fields first, then the subtype fields through a cast, then
                // saves and reloads the record.
                SaveEncounterData();
                ((ScriptedEncounterData)currentEncounter).SetProximityrange(proximityrange);
                ((ScriptedEncounterData)currentEncounter).SetMoveConditions(moveConditions);
                currentEncounter.Save();
                currentEncounter.Load();
                break;
            case LocationType.RandomEncounter:
                SaveEncounterData();
                ((RandomEncounterData)currentEncounter).SetArearange(areaRange);
                ((RandomEncounterData)currentEncounter).SetLengthOfStay(lengthOfStay);
                currentEncounter.Save();
                currentEncounter.Load();
                break;
            // Spectacles save the smaller field set but still set the subtype fields, so their
            // data objects must be ScriptedEncounterData or RandomEncounterData respectively.
            case LocationType.ScriptedSpectacle:
                SaveSpectacleData();
                ((ScriptedEncounterData)currentEncounter).SetProximityrange(proximityrange);
                ((ScriptedEncounterData)currentEncounter).SetMoveConditions(moveConditions);
                currentEncounter.Save();
                currentEncounter.Load();
                break;
            case LocationType.RandomSpectacle:
                SaveSpectacleData();
                ((RandomEncounterData)currentEncounter).SetArearange(areaRange);
                ((RandomEncounterData)currentEncounter).SetLengthOfStay(lengthOfStay);
                currentEncounter.Save();
                currentEncounter.Load();
                break;
        }
    }
    /// <summary>
    /// 港口地點的Save
    /// </summary>
    private void SavePortData()
    {
        // Writes every port field under currentLocationID; for a new port that is the count-based
        // ID chosen in CreateNewLocationPoint. The lists are handed over as the editor's own list
        // objects.
        PortsTravelDataManager.Inst.SetShortNameByID(currentLocationID, shortName);
        PortsTravelDataManager.Inst.SetLocationByID(currentLocationID, location);
        PortsTravelDataManager.Inst.SetKeyItemByID(currentLocationID, keyItem);
        PortsTravelDataManager.Inst.SetPrefixByID(currentLocationID, prefix);
        PortsTravelDataManager.Inst.SetDescriptionByID(currentLocationID, description);
        PortsTravelDataManager.Inst.SetFullDescriptionByID(currentLocationID, fullDescription);
        PortsTravelDataManager.Inst.SetDockPositionByID(currentLocationID, dockPosition);
        PortsTravelDataManager.Inst.SetDockRotationByID(currentLocationID, dockRotation);
        PortsTravelDataManager.Inst.SetStreamAssetsNameByID(currentLocationID, streamAssetsName);
        PortsTravelDataManager.Inst.SetSpotConvarsationByID(currentLocationID, spotConvarsation);
        PortsTravelDataManager.Inst.SetApproachConvarsationsByID(currentLocationID, approachConvarsations);
        PortsTravelDataManager.Inst.SetArrivalConvarsationsByID(currentLocationID, arrivalConvarsations);
        PortsTravelDataManager.Inst.SetDepartureConvarsationsByID(currentLocationID, departureConvarsations);
        PortsTravelDataManager.Inst.SetApproachItemConditionsByID(currentLocationID, approachItemConditions);
        PortsTravelDataManager.Inst.SetArrivalItemConditionsByID(currentLocationID, arrivalItemConditions);
        PortsTravelDataManager.Inst.SetDepartureItemConditionsByID(currentLocationID, departureItemConditions);
        PortsTravelDataManager.Inst.SetPortMusicByID(currentLocationID, portMusic);
        PortsTravelDataManager.Inst.SetPortIconByID(currentLocationID, portIcon);
    }
    /// <summary>
    /// Encounter地點的Save
    /// </summary>
    private void SaveEncounterData()
    {
        // Writes all common encounter fields. The subtype fields are set afterwards by SaveData
        // through the appropriate cast.
        currentEncounter.SetEncounterConditions(encounterConditions);
        currentEncounter.SetLocation(location);
        currentEncounter.SetFleetid(fleetid);
        currentEncounter.SetMerchantid(merchantid);
        currentEncounter.SetHarvestid(harvestid);
        currentEncounter.SetHostility(hostility);
        currentEncounter.SetEncounterOptions(encounterOptions);
        currentEncounter.SetEncounterObjectives(encounterObjectives);
        currentEncounter.SetIntroducetext(introducetext);
        currentEncounter.SetDescriptiontext(descriptiontext);
        currentEncounter.SetEncountermusic(encountermusic);
        currentEncounter.SetTrademusic(trademusic);
        currentEncounter.SetBattlemusic(battlemusic);
        currentEncounter.SetRewardlist(Rewardlist);
        currentEncounter.SetLootlist(lootlist);
        currentEncounter.SetDetectionConvarsations(detectionConvarsations);
        currentEncounter.SetStartConversations(startConversations);
        currentEncounter.SetEndConversations(endConversations);
        currentEncounter.SetRetreatConversations(retreatConversations);
        currentEncounter.SetDefeatedSurrenderConversations(defeatedSurrenderConversations);
        currentEncounter.SetVictorySurrenderConversations(victorySurrenderConversations);
        currentEncounter.SetKeyitem(keyItem);
        currentEncounter.SetSightingitem(sightingitem);
        currentEncounter.SetSurrenderallow(surrenderallow);
        currentEncounter.SetMarkericon(markericon);
        currentEncounter.SetHostileOpenFireConversations(hostileOpenFireConversations);
        currentEncounter.SetHostileLoseConversations(hostileLoseConversations);
        currentEncounter.SetHostileIntegrityConversations(hostileIntegrityConversations);
        currentEncounter.SetPlayerIntegrityConversations(playerIntegrityConversations);
        currentEncounter.SetBattleStartConversations(battleStartConversations);
        currentEncounter.SetStationary(stationary);
        currentEncounter.SetGuarded(guarded);
        currentEncounter.SetScrapDrop(scrapDrop);
        currentEncounter.SetPursueRange(pursueRange);
        currentEncounter.SetPursueDistance(pursueDistance);
        currentEncounter.SetActivity(activity);
        currentEncounter.SetIllegalEncounter(illegalEncounter);
        currentEncounter.SetRespawnCooldown(respawnCooldown);
    }
    /// <summary>
    /// Spectacle地點的Save
    /// </summary>
    private void SaveSpectacleData()
    {
        // Writes only location, fleet and merchant IDs, loot list, pursue values, intro text, key
        // and sighting items and the detection conversation. Anything else edited in the panel is
        // not saved for spectacles.
        currentEncounter.SetLocation(location);
        currentEncounter.SetFleetid(fleetid);
        currentEncounter.SetMerchantid(merchantid);
        currentEncounter.SetLootlist(lootlist);
        currentEncounter.SetPursueRange(pursueRange);
        currentEncounter.SetPursueDistance(pursueDistance);
        currentEncounter.SetIntroducetext(introducetext);
        currentEncounter.SetKeyitem(keyItem);
        currentEncounter.SetSightingitem(sightingitem);
        currentEncounter.SetDetectionConvarsations(detectionConvarsations);
    }
    /// <summary>
    /// 採集物的Save
    /// </summary>
    private void SaveHavestData()
    {

    }
    public void HideLocationInfoPanel()
    {
        // Only hides the panel; the selection and the working fields keep their values.
        locationInfo.SetActive(false);
    }
    #endregion
    #region Function
    /// <summary>
    /// 清空區塊內的所有Children
    /// </summary>
    private void ClearChildren(Transform _parent)
    {
        // Destroy takes effect at the end of the frame, so childCount and child indexes stay
        // stable during the loop and every child is visited. Children whose names start with * are
        // kept, which is how a template under the same parent survives.
        Transform child = null;
        for (int i = 0; i < _parent.transform.childCount; i++)
        {
            child = _parent.transform.GetChild(i);
            if (!child.name.StartsWith("*")) Destroy(child.gameObject);
        }
    }
    public void GenerateItemSlot()
    {
        // itemList is refreshed from GameItemManager here, and every item picker and icon lookup
        // reads it. Slot i corresponds to itemList[i], which ApplyItem relies on through
        // selectingItem.
        itemList = GameItemManager.Inst.GetItemList().ToArray();
        ClearChildren(itemSlotParent);
        itemSlotList?.Clear();
        itemSlotTemplate.gameObject.SetActive(false);
        selectingItem = -1;
        for (int i = 0; i < itemList.Length; i++)
        {
            RectTransform Slot = Instantiate(itemSlotTemplate);
            Slot.SetParent(itemSlotParent, false);
            Slot.gameObject.SetActive(true);
            Slot.name = Slot.name.Replace("*", "");
            int itemId = i;
            Slot.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    selectingItem = itemId;
                }
            });
            // The short name shown here is the text that SearchItemSlot matches when its short
            // name toggle is on.
            GameData.Item.ItemData item = GameItemManager.Inst.GetItemData(itemList[itemId]);
            Slot.Find("Image").GetComponent<Image>().sprite = GetItemIcon(item);
            Slot.Find("ItemName").GetComponent<TMP_Text>().text = item.Id;
            Slot.Find("ItemShotName").GetComponent<TMP_Text>().text = item.ShortName;
            itemSlotList.Add(Slot);
        }
    }
    public void GenerateConversationSlot()
    {
        // Conversation slot i shows conversationList[i], and ApplyConversation reads the same
        // position through selectingConversation.
        conversationList = NarrativeDataManager.Inst.GetDialoguesList().ToArray();
        ClearChildren(conversationSlotParent);
        conversationSlotList?.Clear();
        conversationSlotTemplate.gameObject.SetActive(false);
        selectingConversation = -1;
        for (int i = 0; i < conversationList.Length; i++)
        {
            RectTransform Slot = Instantiate(conversationSlotTemplate);
            Slot.SetParent(conversationSlotParent, false);
            Slot.gameObject.SetActive(true);
            Slot.name = Slot.name.Replace("*", "");
            int conversationId = i;
            Slot.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    selectingConversation = conversationId;
                }
            });
            Slot.Find("ConversationId").GetComponent<TMP_Text>().text = conversationList[conversationId];
            conversationSlotList.Add(Slot);
        }
    }
    public void ApplyItem()
    {
        // Writes the picked item's Id into the list named by currentEditingList. For key, reward
        // and sighting entries a leading ! is kept, so !A replaced by B becomes !B. Both
        // selectingItem and the row index must be set, or the indexing throws.
        switch (currentEditingList)
        {
            case EditingList.itemConditions:
                itemCondition[selectingCondition] = GameItemManager.Inst.GetItemData(itemList[selectingItem]).Id;
                GenerateItemConditionSlot(CombineItemCondition());
                break;
            case EditingList.keyItem:
                string key = GameItemManager.Inst.GetItemData(itemList[selectingItem]).Id;
                if (keyItem[selectingSlot].StartsWith('!')) keyItem[selectingSlot] = '!' + key;
                else keyItem[selectingSlot] = key;
                GenerateKeyItemSlot();
                break;
            case EditingList.Rewardlist:
                string itemKey = GameItemManager.Inst.GetItemData(itemList[selectingItem]).Id;
                if (Rewardlist[selectingSlot].StartsWith('!')) Rewardlist[selectingSlot] = '!' + itemKey;
                else Rewardlist[selectingSlot] = itemKey;
                GenerateRewardListSlot();
                break;
            case EditingList.sightingitem:
                string Key = GameItemManager.Inst.GetItemData(itemList[selectingItem]).Id;
                if (sightingitem[selectingSlot].StartsWith('!')) sightingitem[selectingSlot] = '!' + Key;
                else sightingitem[selectingSlot] = Key;
                GenerateSightingItemSlot();
                break;
            // Loot list edits also redraw the icons on the edit panel, because
            // AssignDataToEditLootList reads the two loot item lists again.
            case EditingList.itemList:
                string Keys = GameItemManager.Inst.GetItemData(itemList[selectingItem]).Id;
                itemList_LootList[selectinglootListItem] = Keys;
                GenerateLootListItem(itemList_LootList);
                AssignDataToEditLootList();
                break;
            case EditingList.displayList:
                string Key0 = GameItemManager.Inst.GetItemData(itemList[selectingItem]).Id;
                displayList_LootList[selectinglootListItem] = Key0;
                GenerateLootListItem(displayList_LootList);
                AssignDataToEditLootList();
                break;
        }
        // The picker closes after every apply, including when currentEditingList matches no case
        // and nothing changes.
        itemSlotPanel.gameObject.SetActive(false);
    }
    public void ApplyConversation()
    {
        // selectingConversation indexes conversationList. For approach, arrival and departure,
        // selectingSlot names the row whose conversation is replaced, and that row list is then
        // rebuilt.
        switch (currentEditingConversationAndCondition)
        {
            case EditingConversationAndCondition.spotConversation:
                spotConvarsation = conversationList[selectingConversation];
                spotConvarsation_Input.text = spotConvarsation;
                conversationSlotPanel.gameObject.SetActive(false);
                break;
            case EditingConversationAndCondition.approachItemConditionsAndConversation:
                Debug.Log(selectingSlot);
                Debug.Log(selectingConversation);
                approachConvarsations[selectingSlot] = conversationList[selectingConversation];
                conversationSlotPanel.gameObject.SetActive(false);
                GenerateApproachItemConditionsSlot();
                break;
            case EditingConversationAndCondition.arrivalItemConditionsAndConversation:
                arrivalConvarsations[selectingSlot] = conversationList[selectingConversation];
                conversationSlotPanel.gameObject.SetActive(false);
                GenerateArrivalItemConditionsSlot();
                break;
            case EditingConversationAndCondition.departureItemConditionsAndConversation:
                departureConvarsations[selectingSlot] = conversationList[selectingConversation];
                conversationSlotPanel.gameObject.SetActive(false);
                GenerateDepartureItemConditionsSlot();
                break;
        }
    }
    /// <summary>
    /// Ship parts take their icon from the part type looked up by item Id; every other listed type
    /// uses the item type and sprite name. Unlisted types return null, leaving the Image without a
    /// sprite.
    /// </summary>
    Sprite GetItemIcon(GameData.Item.ItemData item)
    {
        Sprite resultSprite;
        switch (item.Type)
        {
            case GameData.Item.ItemTypes.Currency:
                resultSprite = IconSpriteManager.Inst.GetItemIcon(item.Type, item.Sprite);
                break;
            case GameData.Item.ItemTypes.KeyItem:
                resultSprite = IconSpriteManager.Inst.GetItemIcon(item.Type, item.Sprite);
                break;
            case GameData.Item.ItemTypes.Literature:
                resultSprite = IconSpriteManager.Inst.GetItemIcon(item.Type, item.Sprite);
                break;
            case GameData.Item.ItemTypes.Consumable:
                resultSprite = IconSpriteManager.Inst.GetItemIcon(item.Type, item.Sprite);
                break;
            case GameData.Item.ItemTypes.ShipPart:
                resultSprite = IconSpriteManager.Inst.GetPartIcon(PartManager.Inst.GetPartData(item.Id).PartType, item.Sprite);
                break;
            case GameData.Item.ItemTypes.Component:
                resultSprite = IconSpriteManager.Inst.GetItemIcon(item.Type, item.Sprite);
                break;
            case GameData.Item.ItemTypes.Material:
                resultSprite = IconSpriteManager.Inst.GetItemIcon(item.Type, item.Sprite);
                break;
            case GameData.Item.ItemTypes.Resource:
                resultSprite = IconSpriteManager.Inst.GetItemIcon(item.Type, item.Sprite);
                break;
            case GameData.Item.ItemTypes.Goods:
                resultSprite = IconSpriteManager.Inst.GetItemIcon(item.Type, item.Sprite);
                break;
            case GameData.Item.ItemTypes.Permit:
                resultSprite = IconSpriteManager.Inst.GetItemIcon(item.Type, item.Sprite);
                break;
            case GameData.Item.ItemTypes.Valuable:
                resultSprite = IconSpriteManager.Inst.GetItemIcon(item.Type, item.Sprite);
                break;
            default:
                resultSprite = null;
                break;
        }
        return resultSprite;
    }
    private void GenerateItemConditionsIcon(string ItemId, Transform ItemConditionList)
    {
        // Creates one icon under the Content child of the given list, before the string is parsed.
        RectTransform Slot = Instantiate(ItemConditionSlotTemplate);
        Transform content = ItemConditionList.Find("Content");
        Slot.SetParent(content, false);
        Slot.gameObject.SetActive(true);
        Slot.name = Slot.name.Replace("*", "");
        string[] dataArray = new string[0];
        string operatorString = "";
        // == is checked first, then >= and <= ahead of > and <, because X>=3 also contains >, and
        // splitting on > would leave =3 as the amount. Example: keyitem0==0 splits into keyitem0
        // and 0 with operator ==, so the label reads == : 0.
        if (ItemId.Contains("=="))
        {
            dataArray = ItemId.Split("==");
            operatorString = "==";
        }
        else if (ItemId.Contains(">="))
        {
            dataArray = ItemId.Split(">=");
            operatorString = ">=";
        }
        else if (ItemId.Contains("<="))
        {
            dataArray = ItemId.Split("<=");
            operatorString = "<=";
        }
        else if (ItemId.Contains(">"))
        {
            dataArray = ItemId.Split(">");
            operatorString = ">";
        }
        else if (ItemId.Contains("<"))
        {
            dataArray = ItemId.Split("<");
            operatorString = "<";
        }
        // With no operator found, the slot has already been created and stays blank.
        if (dataArray.Length < 2) return;

        // Finds the item whose Id equals the text before the operator; if none matches, the icon
        // keeps the template's image and text.
        foreach (string itemKey in itemList)
        {
            GameData.Item.ItemData currentData = GameItemManager.Inst.GetItemData(itemKey);
            if (dataArray[0] == currentData.Id)
            {
                Slot.transform.Find("Image").GetComponent<Image>().sprite = GetItemIcon(currentData);
                Slot.transform.Find("Text").GetComponent<TMP_Text>().text = operatorString + " : " + dataArray[1];
                break;
            }
        }
    }
    private void GenerateItemConditionSlot(List<string> ItemConditionList)
    {
        // Parses the given strings into the three parallel lists, using the same operator order as
        // GenerateItemConditionsIcon; strings with no operator are dropped. Example: A>=3 adds A,
        // 3 and >=. If an operator appears twice, only the first two parts are kept.
        itemCondition.Clear();
        condition.Clear();
        itemAmount.Clear();
        foreach (string conditionString in ItemConditionList)
        {
            if (conditionString.Contains("=="))
            {
                string[] dataArray = conditionString.Split("==");
                itemCondition.Add(dataArray[0]);
                itemAmount.Add(dataArray[1]);
                condition.Add("==");
            }
            else if (conditionString.Contains(">="))
            {
                string[] dataArray = conditionString.Split(">=");
                itemCondition.Add(dataArray[0]);
                itemAmount.Add(dataArray[1]);
                condition.Add(">=");
            }
            else if (conditionString.Contains("<="))
            {
                string[] dataArray = conditionString.Split("<=");
                itemCondition.Add(dataArray[0]);
                itemAmount.Add(dataArray[1]);
                condition.Add("<=");
            }
            else if (conditionString.Contains(">"))
            {
                string[] dataArray = conditionString.Split(">");
                itemCondition.Add(dataArray[0]);
                itemAmount.Add(dataArray[1]);
                condition.Add(">");
            }
            else if (conditionString.Contains("<"))
            {
                string[] dataArray = conditionString.Split("<");
                itemCondition.Add(dataArray[0]);
                itemAmount.Add(dataArray[1]);
                condition.Add("<");
            }
        }

        // Opens the editor and rebuilds one row per parsed condition, with the selection reset to
        // -1.
        ItemConditionPanel.SetActive(true);
        ClearChildren(itemConditionDataSlotParent);
        itemConditionDataSlotTemplate.gameObject.SetActive(false);
        selectingCondition = -1;
        ItemConditionHeader.text = "ItemConditions";
        for (int i = 0; i < itemCondition.Count; i++)
        {
            RectTransform Slot = Instantiate(itemConditionDataSlotTemplate);
            Slot.SetParent(itemConditionDataSlotParent, false);
            Slot.gameObject.SetActive(true);
            Slot.name = Slot.name.Replace("*", "");
            int slot = i;
            Slot.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    selectingCondition = slot;
                }
            });
            Transform item = Slot.Find("ItemDetail");
            foreach (string itemKey in itemList)
            {
                GameData.Item.ItemData currentData = GameItemManager.Inst.GetItemData(itemKey);
                if (itemCondition[slot] == currentData.Id)
                {
                    item.Find("Image").GetComponent<Image>().sprite = GetItemIcon(currentData);
                    item.Find("ItemName").GetComponent<TMP_Text>().text = currentData.Id;
                    break;
                }
            }
            // Clicking the item selects this condition and opens the item picker. ApplyItem writes
            // to itemCondition at this index only when currentEditingList is itemConditions.
            item.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    selectingCondition = slot;
                    itemSlotPanel.gameObject.SetActive(true);
                }
            });
            Transform conditionPanel = Slot.Find("Condition");
            conditionPanel.Find("Text").GetComponent<TMP_Text>().text = condition[slot];
            // Opens the operator list; OnChangeCondition then replaces the operator at this index.
            conditionPanel.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    selectingCondition = slot;
                    ConditionList.SetActive(true);
                }
            });
            TMP_InputField itemValue = Slot.Find("ItemAmount").GetComponent<TMP_InputField>();
            itemValue.text = itemAmount[slot];
            // Typed text goes straight into itemAmount without any number check, and
            // CombineItemCondition uses it exactly as typed.
            itemValue.onValueChanged.AddListener(delegate (string inputText)
            {
                itemAmount[slot] = inputText;
            });
        }
    }
    public void OnChangeCondition(string condi)
    {
        // An unknown operator leaves the entry as it was. Either way the lists are combined,
        // parsed again and rebuilt, which resets selectingCondition to -1.
        switch (condi)
        {
            case "==":
                condition[selectingCondition] = "==";
                break;
            case ">":
                condition[selectingCondition] = ">";
                break;
            case "<":
                condition[selectingCondition] = "<";
                break;
            case ">=":
                condition[selectingCondition] = ">=";
                break;
            case "<=":
                condition[selectingCondition] = "<=";
                break;
        }
        GenerateItemConditionSlot(CombineItemCondition());
        ConditionList.SetActive(false);
    }
    /// <summary>
    /// Concatenates item, operator and amount at each index with no separators; A, &gt;= and 3 give
    /// A&gt;=3. The three lists must be the same length.
    /// </summary>
    private List<string> CombineItemCondition()
    {
        List<string> CombineItemConditionList = new();
        for (int i = 0; i < itemCondition.Count; i++)
        {
            string dataString = itemCondition[i] + condition[i] + itemAmount[i];
            CombineItemConditionList.Add(dataString);
        }
        return CombineItemConditionList;
    }
    public void ApplyItemCondition()
    {
        // Joins the combined strings with | and no trailing separator: A==1 and B>2 give A==1|B>2,
        // and no conditions give an empty string. The result then replaces row selectingSlot in
        // the list chosen by the current mode.
        string data = "";
        for (int i = 0; i < CombineItemCondition().Count; i++)
        {
            data += CombineItemCondition()[i];
            if (i != (CombineItemCondition().Count - 1)) data += '|';
        }
        switch (currentEditingConversationAndCondition)
        {
            case EditingConversationAndCondition.approachItemConditionsAndConversation:
                approachItemConditions[selectingSlot] = data;
                ItemConditionPanel.SetActive(false);
                GenerateApproachItemConditionsSlot();
                break;
            case EditingConversationAndCondition.arrivalItemConditionsAndConversation:
                arrivalItemConditions[selectingSlot] = data;
                ItemConditionPanel.SetActive(false);
                GenerateArrivalItemConditionsSlot();
                break;
            case EditingConversationAndCondition.departureItemConditionsAndConversation:
                departureItemConditions[selectingSlot] = data;
                ItemConditionPanel.SetActive(false);
                GenerateDepartureItemConditionsSlot();
                break;
        }
    }
    public void AddItemConditionAndConversation()
    {
        switch (currentEditingConversationAndCondition)
        {
            case EditingConversationAndCondition.approachItemConditionsAndConversation:
                // Adds a condition with the default keyitem0==0 and an empty conversation at the
                // same time, so the two lists stay paired by index.
                approachItemConditions.Add("keyitem0==0");
                approachConvarsations.Add("");
                GenerateApproachItemConditionsSlot();
                break;
            case EditingConversationAndCondition.arrivalItemConditionsAndConversation:
                arrivalItemConditions.Add("keyitem0==0");
                arrivalConvarsations.Add("");
                GenerateArrivalItemConditionsSlot();
                break;
            case EditingConversationAndCondition.departureItemConditionsAndConversation:
                departureItemConditions.Add("keyitem0==0");
                departureConvarsations.Add("");
                GenerateDepartureItemConditionsSlot();
                break;
        }
    }
    public void RemoveItemConditionAndConversation()
    {
        switch (currentEditingConversationAndCondition)
        {
            case EditingConversationAndCondition.approachItemConditionsAndConversation:
                // Both lists lose the same index, so the pairing holds; with selectingSlot at -1
                // the first RemoveAt throws.
                approachItemConditions.RemoveAt(selectingSlot);
                approachConvarsations.RemoveAt(selectingSlot);
                GenerateApproachItemConditionsSlot();
                break;
            case EditingConversationAndCondition.arrivalItemConditionsAndConversation:
                arrivalItemConditions.RemoveAt(selectingSlot);
                arrivalConvarsations.RemoveAt(selectingSlot);
                GenerateArrivalItemConditionsSlot();
                break;
            case EditingConversationAndCondition.departureItemConditionsAndConversation:
                departureItemConditions.RemoveAt(selectingSlot);
                departureConvarsations.RemoveAt(selectingSlot);
                GenerateDepartureItemConditionsSlot();
                break;
        }
    }
    /// <summary>
    /// Parallel to harvestDataList by position, filled by OnChangeHavestData, edited by the row
    /// inputs and written back by ApplyHarvestData.
    /// </summary>
    List<string> streamAssetsNameList = new List<string>();
    List<int> moveSpeedList = new List<int>();
    /// <summary>
    /// Selects which harvest panel the add, remove, edit and apply methods act on.
    /// </summary>
    enum EditingHarvestData
    {
        HarvestData,
        HarvestLootList,
        LootList
    }
    EditingHarvestData currentEditHarvestData;
    [Header("HarvestData")]
    [SerializeField]
    GameObject harvestDataPanel;
    [SerializeField]
    RectTransform harvestDataSlotParent;
    [SerializeField]
    RectTransform harvestDataSlotTemplate;
    /// <summary>
    /// Harvest IDs as strings, in the order the manager returns them; its length gives the index
    /// for a new entry.
    /// </summary>
    string[] harvestDataList;
    /// <summary>
    /// Set by clicking or typing in a harvest row; RemoveItemInHarvestData passes it on as an ID.
    /// </summary>
    int selectingHarvestData;
    [Header("LootList")]
    [SerializeField]
    GameObject SelectLootListPanel;
    [SerializeField]
    TMP_Text SelectlootListHeader;
    [SerializeField]
    RectTransform lootListSlotParent;
    [SerializeField]
    RectTransform lootListSlotTemplate;
    [SerializeField]
    RectTransform lootListItemIconTemplate;

    [Header("EditLootList")]
    [SerializeField]
    GameObject editLootListPanel;
    [SerializeField]
    TMP_InputField lootListHeader;
    public TMP_InputField lootMinSizeInput;
    public TMP_InputField lootMaxSizeInput;
    public TMP_InputField duplicationInput;
    public Toggle itemListToggle;
    public Toggle displayListToggle;
    int lootMinSize;
    int lootMaxSize;
    int duplication;

    [Header("EditLootListItem")]
    [SerializeField]
    GameObject editLootListItemPanel;
    public RectTransform lootListItemSlotTemplate;
    public RectTransform lootListItemSlotParent;
    /// <summary>
    /// Every loot list ID as a string, obsolete ones included, as returned by the manager; it is
    /// used to compute the next free ID.
    /// </summary>
    string[] listOflootList;
    /// <summary>
    /// Holds an actual loot list ID, not a row index, so gaps left by obsolete lists do not shift
    /// it.
    /// </summary>
    int selectinglootList;
    /// <summary>
    /// Row index in the loot list item editor; ApplyItem and RemoveItemInList use it in the
    /// itemList and displayList modes.
    /// </summary>
    int selectinglootListItem;
    /// <summary>
    /// Working copies of the item and display lists being edited. ApplyHarvestData writes them back
    /// under selectinglootList.
    /// </summary>
    List<string> itemList_LootList = new List<string>();
    List<string> displayList_LootList = new List<string>();

    /// <summary>
    /// 打開HavestData的編輯頁面
    /// </summary>
    public void OnChangeHavestData()
    {
        // Each harvest ID string is parsed to an int and used to fetch its stream asset name and
        // move speed into the two parallel lists. int.Parse throws FormatException if an ID is not
        // numeric.
        harvestDataPanel.SetActive(true);
        currentEditHarvestData = EditingHarvestData.HarvestData;
        harvestDataList = HarvestDataManager.Inst.GetHarvestIDList().ToArray();
        streamAssetsNameList.Clear();
        moveSpeedList.Clear();
        foreach (string data in harvestDataList)
        {
            string res_streamAssetsName = HarvestDataManager.Inst.GetStreamAssetsName(int.Parse(data));
            streamAssetsNameList.Add(res_streamAssetsName);
            int res_moveSpeed = HarvestDataManager.Inst.GetMoveSpeed(int.Parse(data));
            moveSpeedList.Add(res_moveSpeed);
        }
        GenerateHavestData();
    }
    /// <summary>
    /// 打開HavestLootList的編輯頁面
    /// </summary>
    public void OnChangeHavestLootList()
    {
        // Only the selector opens here; editing a loot list needs a row pick and then
        // EditHarvestData.
        SelectLootListPanel.SetActive(true);
        currentEditHarvestData = EditingHarvestData.HarvestLootList;
        SelectlootListHeader.text = "HarvestLootlist";
        GenerateHavestLootList();
    }
    /// <summary>
    /// 打開LootList的編輯頁面
    /// </summary>
    public void OnChangeLootList()
    {
        // Same selector as the harvest loot lists but fed from the general loot list IDs, with
        // LootList as the mode.
        SelectLootListPanel.SetActive(true);
        currentEditHarvestData = EditingHarvestData.LootList;
        SelectlootListHeader.text = "Lootlist";
        GenerateLootList();
    }
    private void GenerateHavestData()
    {
        // Row i uses i both as list position and as harvest ID.
        ClearChildren(harvestDataSlotParent);
        harvestDataSlotTemplate.gameObject.SetActive(false);
        selectingHarvestData = -1;
        for (int i = 0; i < streamAssetsNameList.Count; i++)
        {
            // A row is built when the ID entry at position i is null or ID i is not obsolete, so
            // obsolete entries are skipped but keep their positions in the lists.
            if (HarvestDataManager.Inst.GetHarvestIDList().ToArray()[i] == null || !HarvestDataManager.Inst.GetIsObsolete(i))
            {
                RectTransform Slot = Instantiate(harvestDataSlotTemplate);
                Slot.SetParent(harvestDataSlotParent, false);
                Slot.gameObject.SetActive(true);
                Slot.name = Slot.name.Replace("*", "");
                int harvestDataID = i;
                Slot.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
                {
                    if (value)
                    {
                        selectingHarvestData = harvestDataID;
                    }
                });

                TMP_InputField streamAssetsNameInputField = Slot.Find("StreamAssetsName").GetComponent<TMP_InputField>();
                streamAssetsNameInputField.text = streamAssetsNameList[harvestDataID];
                // Typing in either field also selects the row, so RemoveItemInHarvestData targets
                // the row last typed in.
                streamAssetsNameInputField.onValueChanged.AddListener(delegate (string input)
                {
                    selectingHarvestData = harvestDataID;
                    streamAssetsNameList[harvestDataID] = input;
                });

                TMP_InputField moveSpeedInputField = Slot.Find("MoveSpeed").GetComponent<TMP_InputField>();
                moveSpeedInputField.text = moveSpeedList[harvestDataID].ToString();
                moveSpeedInputField.onValueChanged.AddListener(delegate (string input)
                {
                    selectingHarvestData = harvestDataID;
                    // int.Parse throws on an empty or non-numeric field, which leaves the stored
                    // speed unchanged.
                    moveSpeedList[harvestDataID] = int.Parse(input);
                });
            }
        }
    }
    /// <summary>
    /// 生成特殊列表的Panel
    /// </summary>
    private void GenerateHavestLootList()
    {
        // Lists every harvest loot list that is not obsolete. The row toggle stores the real ID,
        // and each row shows icons for the items in that list.
        ClearChildren(lootListSlotParent);
        listOflootList = LootListDataManager.Inst.GetHarvestLootListidList().ToArray();
        lootListSlotTemplate.gameObject.SetActive(false);
        selectinglootList = -1;
        for (int i = 0; i < listOflootList.Length; i++)
        {
            if (!LootListDataManager.Inst.GetHarvestObsolete(int.Parse(listOflootList[i])))
            {
                RectTransform Slot = Instantiate(lootListSlotTemplate);
                Slot.SetParent(lootListSlotParent, false);
                Slot.gameObject.SetActive(true);
                Slot.name = Slot.name.Replace("*", "");
                int lootListID = int.Parse(listOflootList[i]);
                Slot.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
                {
                    if (value)
                    {
                        selectinglootList = lootListID;
                    }
                });

                Slot.Find("ID").GetComponent<TMP_Text>().text = lootListID.ToString();
                Transform itemListIcon = Slot.Find("ItemListIcon");
                foreach (string itemId in LootListDataManager.Inst.GetHarvestItemListByID(lootListID))
                {
                    GenerateItemIcon(itemId, itemListIcon);
                }
            }
        }
    }
    /// <summary>
    /// 生成一般列表的Panel
    /// </summary>
    private void GenerateLootList()
    {
        // Same as the harvest selector, but it reads the general loot lists and their obsolete
        // flags.
        ClearChildren(lootListSlotParent);
        listOflootList = LootListDataManager.Inst.GetLootListidList().ToArray();
        lootListSlotTemplate.gameObject.SetActive(false);
        selectinglootList = -1;
        for (int i = 0; i < listOflootList.Length; i++)
        {
            if (!LootListDataManager.Inst.GetObsolete(int.Parse(listOflootList[i])))
            {
                RectTransform Slot = Instantiate(lootListSlotTemplate);
                Slot.SetParent(lootListSlotParent, false);
                Slot.gameObject.SetActive(true);
                Slot.name = Slot.name.Replace("*", "");
                int lootListID = int.Parse(listOflootList[i]);
                Slot.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
                {
                    if (value)
                    {
                        selectinglootList = lootListID;
                    }
                });

                Slot.Find("ID").GetComponent<TMP_Text>().text = lootListID.ToString();
                Transform itemListIcon = Slot.Find("ItemListIcon");
                foreach (string itemId in LootListDataManager.Inst.GetItemListByID(lootListID))
                {
                    GenerateItemIcon(itemId, itemListIcon);
                }
            }
        }
    }
    private void AssignDataToEditLootList()
    {
        // Clears the icons under both toggles, then refills the number inputs and icons from
        // lootMinSize, lootMaxSize, duplication and the two working lists. Typing into the inputs
        // writes the fields back through int.Parse.
        ClearChildren(itemListToggle.transform.Find("Content"));
        ClearChildren(displayListToggle.transform.Find("Content"));
        lootMinSizeInput.text = lootMinSize.ToString();
        lootMinSizeInput.onValueChanged.AddListener(delegate (string input)
        {
            lootMinSize = int.Parse(input);
        });
        lootMaxSizeInput.text = lootMaxSize.ToString();
        lootMaxSizeInput.onValueChanged.AddListener(delegate (string input)
        {
            lootMaxSize = int.Parse(input);
        });
        duplicationInput.text = duplication.ToString();
        duplicationInput.onValueChanged.AddListener(delegate (string input)
        {
            duplication = int.Parse(input);
        });
        foreach (string itemId in itemList_LootList)
        {
            GenerateItemIcon(itemId, itemListToggle.transform);
        }
        // Turning the toggle on opens the item editor in itemList mode for the loot item list; the
        // display toggle below does the same for the display list.
        itemListToggle.onValueChanged.AddListener(delegate (bool value)
        {
            if (value)
            {
                editLootListItemPanel.SetActive(true);
                currentEditingList = EditingList.itemList;
                GenerateLootListItem(itemList_LootList);
            }
        });
        foreach (string itemId in displayList_LootList)
        {
            GenerateItemIcon(itemId, displayListToggle.transform);
        }
        displayListToggle.onValueChanged.AddListener(delegate (bool value)
        {
            if (value)
            {
                editLootListItemPanel.SetActive(true);
                currentEditingList = EditingList.displayList;
                GenerateLootListItem(displayList_LootList);
            }
        });
    }
    /// <summary>
    /// 增加HavestData的項目
    /// </summary>
    public void AddItemInHarvestData()
    {
        switch (currentEditHarvestData)
        {
            case EditingHarvestData.HarvestData:
                // A new harvest entry uses the current array length as its index, with an empty
                // asset name and speed 0. The panel is then reopened to rebuild the lists.
                HarvestDataManager.Inst.SetStreamAssetsName(harvestDataList.Length, "");
                HarvestDataManager.Inst.SetMoveSpeed(harvestDataList.Length, 0);
                HarvestDataManager.Inst.Save();
                HarvestDataManager.Inst.Load();
                OnChangeHavestData();
                break;
            case EditingHarvestData.HarvestLootList:
                int Hid = 0;
                // The next ID is one past the highest ID in listOflootList: for IDs 0, 3 and 1,
                // the value goes from 0 to 1 to 4 and stays at 4. With no IDs it is 0. Obsolete
                // IDs are in the list too, so they are never reused.
                foreach (string Hid0 in listOflootList) if (Hid <= int.Parse(Hid0)) Hid = int.Parse(Hid0) + 1;
                LootListDataManager.Inst.SetHarvestLootMinSizeByID(Hid, 0);
                LootListDataManager.Inst.SetHarvestLootMaxSizeByID(Hid, 0);
                LootListDataManager.Inst.SetHarvestDuplicationByID(Hid, 0);
                LootListDataManager.Inst.SetHarvestItemListByID(Hid, new List<string>());
                LootListDataManager.Inst.SetHarvestDisplayListByID(Hid, new List<string>());
                LootListDataManager.Inst.SetHarvestObsolete(Hid, false);
                LootListDataManager.Inst.Save();
                LootListDataManager.Inst.Load();
                GenerateHavestLootList();
                break;
            case EditingHarvestData.LootList:
                int id = 0;
                foreach (string id0 in listOflootList) if (id <= int.Parse(id0)) id = int.Parse(id0) + 1;
                LootListDataManager.Inst.SetLootMinSizeByID(id, 0);
                LootListDataManager.Inst.SetLootMaxSizeByID(id, 0);
                LootListDataManager.Inst.SetDuplicationByID(id, 0);
                LootListDataManager.Inst.SetItemListByID(id, new List<string>());
                LootListDataManager.Inst.SetDisplayListByID(id, new List<string>());
                LootListDataManager.Inst.SetObsolete(id, false);
                LootListDataManager.Inst.Save();
                LootListDataManager.Inst.Load();
                GenerateLootList();
                break;
        }
    }
    /// <summary>
    /// 移除HavestData的項目
    /// </summary>
    public void RemoveItemInHarvestData()
    {
        // Each case only sets an obsolete flag on the selected ID, then saves, reloads and
        // rebuilds its panel; nothing is deleted from the data.
        switch (currentEditHarvestData)
        {
            case EditingHarvestData.HarvestData:
                HarvestDataManager.Inst.SetIsObsolete(selectingHarvestData, true);
                HarvestDataManager.Inst.Save();
                HarvestDataManager.Inst.Load();
                OnChangeHavestData();
                break;
            case EditingHarvestData.HarvestLootList:
                LootListDataManager.Inst.SetHarvestObsolete(selectinglootList, true);
                LootListDataManager.Inst.Save();
                LootListDataManager.Inst.Load();
                GenerateHavestLootList();
                break;
            case EditingHarvestData.LootList:
                LootListDataManager.Inst.SetObsolete(selectinglootList, true);
                LootListDataManager.Inst.Save();
                LootListDataManager.Inst.Load();
                GenerateLootList();
                break;
        }
    }
    /// <summary>
    /// 打開LootList的編輯Panel
    /// </summary>
    public void EditHarvestData()
    {
        // Loads the selected loot list into the edit panel's fields, replacing the working item
        // and display lists. The HarvestData mode has no case here.
        switch (currentEditHarvestData)
        {
            case EditingHarvestData.HarvestLootList:
                editLootListPanel.SetActive(true);
                SelectLootListPanel.SetActive(false);

                // The header shows the ID and can be edited; ApplyHarvestData reads it back to
                // decide which ID to save under.
                lootListHeader.text = selectinglootList.ToString();
                lootMinSize = LootListDataManager.Inst.GetHarvestLootMinSizeByID(selectinglootList);
                lootMaxSize = LootListDataManager.Inst.GetHarvestLootMaxSizeByID(selectinglootList);
                duplication = LootListDataManager.Inst.GetHarvestDuplicationByID(selectinglootList);
                itemList_LootList.Clear();
                itemList_LootList.AddRange(LootListDataManager.Inst.GetHarvestItemListByID(selectinglootList));
                displayList_LootList.Clear();
                displayList_LootList.AddRange(LootListDataManager.Inst.GetHarvestDisplayListByID(selectinglootList));
                AssignDataToEditLootList();
                break;
            case EditingHarvestData.LootList:
                editLootListPanel.SetActive(true);
                SelectLootListPanel.SetActive(false);

                lootListHeader.text = selectinglootList.ToString();
                lootMinSize = LootListDataManager.Inst.GetLootMinSizeByID(selectinglootList);
                lootMaxSize = LootListDataManager.Inst.GetLootMaxSizeByID(selectinglootList);
                duplication = LootListDataManager.Inst.GetDuplicationByID(selectinglootList);
                itemList_LootList.Clear();
                itemList_LootList.AddRange(LootListDataManager.Inst.GetItemListByID(selectinglootList));
                displayList_LootList.Clear();
                displayList_LootList.AddRange(LootListDataManager.Inst.GetDisplayListByID(selectinglootList));
                AssignDataToEditLootList();
                break;
        }
    }
    public void ApplyHarvestData()
    {
        switch (currentEditHarvestData)
        {
            case EditingHarvestData.HarvestData:
                // Writes every row back by position, using i as the harvest ID, including rows
                // hidden as obsolete.
                for (int i = 0; i < streamAssetsNameList.Count; i++)
                {
                    HarvestDataManager.Inst.SetStreamAssetsName(i, streamAssetsNameList[i]);
                    HarvestDataManager.Inst.SetMoveSpeed(i, moveSpeedList[i]);
                }
                HarvestDataManager.Inst.Save();
                HarvestDataManager.Inst.Load();
                harvestDataPanel.SetActive(false);
                break;
            case EditingHarvestData.HarvestLootList:
                // If the header now holds a different number, the old ID is marked obsolete, the
                // new one unmarked, and the data saved under the new ID: editing list 3 with
                // header 7 retires 3 and writes to 7. int.Parse throws on non-numeric header text.
                if (int.Parse(lootListHeader.text) != selectinglootList)
                {
                    LootListDataManager.Inst.SetHarvestObsolete(selectinglootList, true);
                    selectinglootList = int.Parse(lootListHeader.text);
                    LootListDataManager.Inst.SetHarvestObsolete(selectinglootList, false);
                }
                LootListDataManager.Inst.SetHarvestLootMinSizeByID(selectinglootList, lootMinSize);
                LootListDataManager.Inst.SetHarvestLootMaxSizeByID(selectinglootList, lootMaxSize);
                LootListDataManager.Inst.SetHarvestDuplicationByID(selectinglootList, duplication);
                LootListDataManager.Inst.SetHarvestItemListByID(selectinglootList, itemList_LootList);
                LootListDataManager.Inst.SetHarvestDisplayListByID(selectinglootList, displayList_LootList);
                LootListDataManager.Inst.Save();
                LootListDataManager.Inst.Load();
                editLootListPanel.SetActive(false);
                SelectLootListPanel.SetActive(true);
                GenerateHavestLootList();
                break;
            case EditingHarvestData.LootList:
                if (int.Parse(lootListHeader.text) != selectinglootList)
                {
                    LootListDataManager.Inst.SetObsolete(selectinglootList, true);
                    selectinglootList = int.Parse(lootListHeader.text);
                    LootListDataManager.Inst.SetObsolete(selectinglootList, false);
                }
                LootListDataManager.Inst.SetLootMinSizeByID(selectinglootList, lootMinSize);
                LootListDataManager.Inst.SetLootMaxSizeByID(selectinglootList, lootMaxSize);
                LootListDataManager.Inst.SetDuplicationByID(selectinglootList, duplication);
                LootListDataManager.Inst.SetItemListByID(selectinglootList, itemList_LootList);
                LootListDataManager.Inst.SetDisplayListByID(selectinglootList, displayList_LootList);
                LootListDataManager.Inst.Save();
                LootListDataManager.Inst.Load();
                editLootListPanel.SetActive(false);
                SelectLootListPanel.SetActive(true);
                GenerateLootList();
                break;
        }
    }
    /// <summary>
    /// Adds one icon under the Content child of the given transform. An ID not found in itemList
    /// leaves the icon blank.
    /// </summary>
    private void GenerateItemIcon(string ItemId, Transform ItemList)
    {
        RectTransform Slot = Instantiate(lootListItemIconTemplate);
        Transform content = ItemList.Find("Content");
        Slot.SetParent(content, false);
        Slot.gameObject.SetActive(true);
        Slot.name = Slot.name.Replace("*", "");
        foreach (string itemKey in itemList)
        {
            GameData.Item.ItemData currentData = GameItemManager.Inst.GetItemData(itemKey);
            if (ItemId == currentData.Id)
            {
                Slot.transform.Find("Image").GetComponent<Image>().sprite = GetItemIcon(currentData);
                Slot.transform.Find("ItemKey").GetComponent<TMP_Text>().text = currentData.Id;
                break;
            }
        }
    }
    /// <summary>
    /// Builds rows for whichever loot item list is passed in. The rows reuse the item picker, and
    /// ApplyItem writes into that list at selectinglootListItem.
    /// </summary>
    private void GenerateLootListItem(List<string> ItemList)
    {
        ClearChildren(lootListItemSlotParent);
        lootListItemSlotTemplate.gameObject.SetActive(false);
        selectinglootListItem = -1;
        ItemHeader.text = "Edit Item list";
        for (int i = 0; i < ItemList.Count; i++)
        {
            RectTransform Slot = Instantiate(lootListItemSlotTemplate);
            Slot.SetParent(lootListItemSlotParent, false);
            Slot.gameObject.SetActive(true);
            Slot.name = Slot.name.Replace("*", "");
            int slot = i;
            Slot.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    selectinglootListItem = slot;
                }
            });
            Toggle item = Slot.Find("ItemDetail").GetComponent<Toggle>();
            foreach (string itemKey in itemList)
            {
                GameData.Item.ItemData currentData = GameItemManager.Inst.GetItemData(itemKey);
                if (ItemList[slot] == currentData.Id)
                {
                    item.transform.Find("Image").GetComponent<Image>().sprite = GetItemIcon(currentData);
                    item.transform.Find("ItemName").GetComponent<TMP_Text>().text = currentData.Id;
                    break;
                }
            }
            item.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    selectinglootListItem = slot;
                    itemSlotPanel.gameObject.SetActive(true);
                }
            });
        }
    }
    /// <summary>
    /// 搜尋道具
    /// </summary>
    public void SearchItemSlot()
    {
        // An empty query shows every slot. Otherwise a slot shows if the name toggle is on and its
        // Id contains the query, or the short name toggle is on and its short name does. Contains
        // is case-sensitive, and with both toggles off nothing is shown.
        if (string.IsNullOrEmpty(searchItemInput.text))
        {
            foreach (RectTransform card in itemSlotList)
            {
                card.gameObject.SetActive(true);
            }
        }
        else
        {
            foreach (RectTransform card in itemSlotList)
            {
                card.gameObject.SetActive(false);
            }

            foreach (RectTransform card in itemSlotList)
            {
                if (itemNameToggle.isOn)
                {
                    string NameItemKey = card.Find("ItemName").GetComponent<TMP_Text>().text;
                    if (NameItemKey.Contains(searchItemInput.text)) card.gameObject.SetActive(true);
                }
                if (itemShotnameToggle.isOn)
                {
                    string ShortItemKey = card.Find("ItemShotName").GetComponent<TMP_Text>().text;
                    if (ShortItemKey.Contains(searchItemInput.text)) card.gameObject.SetActive(true);
                }
            }
        }
    }
    /// <summary>
    /// 搜尋對話
    /// </summary>
    public void SearchConversationSlot()
    {
        // An empty query shows every slot; otherwise only slots whose conversation ID contains the
        // query, case-sensitively, stay visible.
        if (string.IsNullOrEmpty(searchConversationInput.text))
        {
            foreach (RectTransform card in conversationSlotList)
            {
                card.gameObject.SetActive(true);
            }
        }
        else
        {
            print(1);
            foreach (RectTransform card in conversationSlotList)
            {
                card.gameObject.SetActive(false);
            }
            foreach (RectTransform card in conversationSlotList)
            {
                print(2);
                string NameItemKey = card.Find("ConversationId").GetComponent<TMP_Text>().text;
                if (NameItemKey.Contains(searchConversationInput.text)) card.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// 編輯特定地點的音樂
    /// </summary>
    /// <param name="path">SceneBGM資源名稱</param>
    public void GenerateMusicSlot(string path)
    {
        // Loads the event list from the SceneBGM asset named by path. GetSceneBGM returns null
        // when no asset matches, and reading Length then throws NullReferenceException, so the
        // name must match an asset under Resources/SceneBGM.
        BGMmusicList = GetSceneBGM(path);
        ClearChildren(BGMmusicSlotParent);
        BGMmusicSlotList?.Clear();
        BGMmusicSlotTemplate.gameObject.SetActive(false);
        selectingBGMMusic = -1;
        for (int i = 0; i < BGMmusicList.Length; i++)
        {
            RectTransform Slot = Instantiate(BGMmusicSlotTemplate);
            Slot.SetParent(BGMmusicSlotParent, false);
            Slot.gameObject.SetActive(true);
            Slot.name = Slot.name.Replace("*", "");
            int bgmId = i;
            Slot.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    selectingBGMMusic = bgmId;
                }
            });
            Slot.Find("MusicId").GetComponent<TMP_Text>().text = BGMmusicList[bgmId].key;
            // StopBGM always leaves currentBGM at -1, so the following PlayBGM never takes its
            // early return and clicking the same entry restarts it. After playback starts, a Wwise
            // switch is set on the main camera's GameObject.
            Slot.Find("PlayToggle").GetComponent<Toggle>().GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                selectingBGMMusic = bgmId;
                //value 可以捨棄...因為 這個 toggle 只有 Turm on. 但這樣的寫法似乎比較好理解. 有需要可以加上 Turn off 的判斷
                StopBGM();
                PlayBGM(bgmId);
                AkSoundEngine.SetSwitch("Battle_Intensity", "sw3", CameraManager.Inst.MainCamera.gameObject);
            });
            BGMmusicSlotList.Add(Slot);
        }
    }
    List<MusicWwiseEvent> BGMKeys = new List<MusicWwiseEvent>();
    /// <summary>
    /// Loads every SceneBGM under Resources/SceneBGM on each call and returns the event array of
    /// the first asset whose name equals BGMname exactly.
    /// </summary>
    public MusicWwiseEvent[] GetSceneBGM(string BGMname)
    {
        BGMKeys.Clear();
        IEnumerable<SceneBGM> SceneBGMDataCollection = Resources.LoadAll("SceneBGM", typeof(SceneBGM)).Cast<SceneBGM>();
        foreach (var data in SceneBGMDataCollection)
        {
            if (data.name == BGMname)
            {
                return data.bgmWwiseEvents;
            }
        }
        return null;
    }
    /// <summary>
    /// 編輯音樂Panel中的應用按鈕
    /// </summary>
    public void ApplyBGMMusic()
    {
        // Stores the chosen row's index, not its key; with nothing picked it stores -1. Music then
        // stops and the panel closes.
        switch (currentEditingBGMMusic)
        {
            case EditingBGMMusic.Port:
                portMusic = selectingBGMMusic;
                portMusic_Input.text = selectingBGMMusic.ToString();
                break;
            case EditingBGMMusic.Battle:
                battlemusic = selectingBGMMusic;
                battlemusic_Input.text = selectingBGMMusic.ToString();
                break;
            case EditingBGMMusic.Trade:
                trademusic = selectingBGMMusic;
                trademusic_Input.text = selectingBGMMusic.ToString();
                break;
            case EditingBGMMusic.Encounter:
                encountermusic = selectingBGMMusic;
                encountermusic_Input.text = selectingBGMMusic.ToString();
                break;
        }
        StopBGM();
        BGMmusicSlotPanel.gameObject.SetActive(false);
    }
    /// <summary>
    /// 編輯音樂Panel中的關閉按鈕
    /// </summary>
    public void BackBGMMusic()
    {
        StopBGM();
        BGMmusicSlotPanel.gameObject.SetActive(false);
    }
    /// <summary>
    /// Means nothing is playing; StopBGM sets currentBGM back to this value.
    /// </summary>
    protected const int DEFAULT_BGM = -1;
    /// <summary>
    /// Index into BGMmusicList of the track started by PlayBGM. StopBGM uses it to post the
    /// matching stop event.
    /// </summary>
    private int currentBGM;
    /// <summary>
    /// 編輯音樂Panel中播放音樂
    /// </summary>
    protected void PlayBGM(int bgm)
    {
        // Posts the play event for BGMmusicList[bgm] on the main camera's GameObject and records
        // the index; a call with the index already playing does nothing.
        if (currentBGM == bgm)
        {
            return;
        }
        if (currentBGM != DEFAULT_BGM)
        {
            StopBGM();
        }

        print(BGMmusicList[bgm].playEvent);
        AkSoundEngine.PostEvent(BGMmusicList[bgm].playEvent, CameraManager.Inst.MainCamera.gameObject);
        currentBGM = bgm;
    }
    /// <summary>
    /// 編輯音樂Panel中停止音樂
    /// </summary>
    protected void StopBGM()
    {
        // Posts the stop event of the recorded index, so BGMmusicList must still be the list that
        // index came from.
        if (currentBGM == DEFAULT_BGM)
        {
            return;
        }
        AkSoundEngine.PostEvent(BGMmusicList[currentBGM].stopEvent, CameraManager.Inst.MainCamera.gameObject);
        currentBGM = DEFAULT_BGM;
    }
    #endregion
}
