using System.Collections.Generic;
using GameData.ShipParts;
using GameData.Officers;
using GameData;
using PlayerData.Inventory;
using UnityEngine;
using UnityEngine.Events;
using Narrative;
using UnityEngine.Serialization;

public class PlayerAirship : MonoBehaviour
{
    public enum StatisticTypes
    {
        Win,
        Battle,
        Retreat,
        Kill,
        Capsize,
    }

    [SerializeField]
    private Transform escortContainer;

    [SerializeField]
    private PlayerAnimation playerAnimation;

    [SerializeField]
    private AirshipCruisingProcesser cruisingProcesser;

    [SerializeField]
    private Transform shipIndicatorPrefab;

    [SerializeField]
    private Transform shipLocationIndicatorPrefab;

    public PlayerAnimation PlayerAnimation => playerAnimation;

    public AirshipState BattleState;

    public AirshipState CruiseState;

    public AirshipState IdleState;

    private AirshipPointer airshipPointer;

    private List<AirshipPointer> escortPointers;

    private AirshipLocation location;

    private static readonly float FLEET_DISTANCE = 50f;

    private bool isDataChanged;

    private DataCenterBase.DataCenterEvents onSavedCallback;

    private int objectSavedCount;

    private PlayerShip playerShips;

    private PlayerShipDetail playerShipDetail;

    private PlayerShipPart playerShipPart;

    private List<ShipData> playerAvailableShips;

    private FleetResource fleetResource;

    UnityAction onPlayerFleetPowerUpdate;

    public AirshipLocation Location => location;

    public ShipIndicatorController ShipIndicator { get; private set; }

    public ShipLocationIndicator LocationIndicator { get; private set; }

    public AirshipCruisingProcesser CruisingProcesser => cruisingProcesser;
    public FleetResource FleetResource => fleetResource;
    public PlayerShipDetail PlayerShipDetail => playerShipDetail;
    public int PlayerFleetPower { get; private set; }

    private void Awake()
    {
        playerAvailableShips = new List<ShipData>();
        airshipPointer = new AirshipPointer();
        escortPointers = new List<AirshipPointer>
        {
            new AirshipPointer(),
            new AirshipPointer()
        };
        location = new AirshipLocation();
        playerShips = new PlayerShip();
        playerShipDetail = new PlayerShipDetail();
        playerShipPart = new PlayerShipPart();
        fleetResource = new FleetResource();
    }

    public void InitInGame()
    {
        transform.position = Vector3.zero;
        InitPlayerFlagShip();
        InitEscortAirship(ShipSelectedMode.FirstEscort);
        InitEscortAirship(ShipSelectedMode.SecondEscort);
        SetupAllyShip(true);
        SetupEscortPosition();
        InitShipIndicatorAndManaDust();

    }

    public void InitData()
    {
        playerShips.InitData("Ships");
        playerShipDetail.InitData("ShipDetails");
        playerShipPart.InitData("ShipPart");
    }

    public void Load(string slot, string directoryPath)
    {
        currentSaveSlot = slot;
        isDataChanged = true;
        playerShips.Load(directoryPath);
        playerShipDetail.Load(directoryPath);
        playerShipPart.Load(directoryPath);
        while (playerShipDetail.GetAllShipDetails().Count < playerShips.GetAllShips().Count)
        {
            var detailData = new ShipDetailData
            {
                LaunchedTime = ServerTime.Inst.GetEraDateTime().Date,
                Location = new ItemLocation(LOCATION_TYPES.Warehouse, 0),
                Fuel = -1,
                Ammo = -1,
                Material = -1,
                Crew = -1,
                Morale = -1
            };
            var index = playerShips.GetAllShips().Count - 1;
            playerShipDetail.SetShipDetail(index, detailData);
        }

        foreach (var ship in playerShips.GetAllShips())
        {
            StoryLineManager.Inst.CheckUpdateStorylineShipAcquire(ship.FrameId);
        }

        ProcessAvailableShip();
    }

    public void CreateStarterAirship()
    {
        CreateDefaultPlayerData();
        ProcessAvailableShip();
    }

    public void IncreaseShipSpeed()
    {
        airshipPointer.GetShip().PerformanceSystem.DebugAddOverallForwardSpeed(5000);
    }

    public void DecreseShipSpeed()
    {
        airshipPointer.GetShip().PerformanceSystem.DebugAddOverallForwardSpeed(-5000);
    }

    public void AddFivePlayerCrew()
    {
        airshipPointer.GetShip().ResourceSystem.AddCrew(5);
    }

    public void RemoveFivePlayerCrew()
    {
        airshipPointer.GetShip().ResourceSystem.AddCrew(-5);
    }

    public void RefillPlayerFuel()
    {
        PlayerManager.Inst.Airship.FleetResource.AddFuel(500);
    }

    public void ConsumePlayerSupply()
    {
        PlayerManager.Inst.Airship.FleetResource.ConsumeFuel(500);
    }

    public void AddPlayerSupplyCrate()
    {
        PlayerManager.Inst.Inventory.Add("consume0", LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.ActiveShip);
    }

    public void RemovePlayerShipMorale()
    {
        airshipPointer.GetShip().ResourceSystem.ConsumeMorale(-9999);
    }

    public void PrintPlayerShipCoordinate()
    {
        Debug.Log("Current coordinate : " + WorldOriginManager.GetWorldCoordsFromScenePos(airshipPointer.GetShip().Position()));
    }

    public void InitShipIndicatorAndManaDust()
    {
        var playerAirship = airshipPointer.GetShip();

        if (!ShipIndicator)
        {
            var shipIndicator = Instantiate(shipIndicatorPrefab, transform);
            ShipIndicator = shipIndicator.GetComponent<ShipIndicatorController>();
        }

        var ships = new List<Airship> { airshipPointer.GetShip() };
        foreach (var escortPointer in escortPointers)
        {
            Airship escortShip = escortPointer.GetShip();
            if (escortShip != null)
            {
                ships.Add(escortShip);
            }
        }

        ShipIndicator.BindShip(ships);
        ShipIndicator.ShowIndicator(false);

        if (!LocationIndicator)
        {
            var locationIndicator = Instantiate(shipLocationIndicatorPrefab, transform);
            LocationIndicator = locationIndicator.GetComponent<ShipLocationIndicator>();
        }

        VisualEffectManager.Inst.CreateManadustAndAttachToAirship(playerAirship.transform);

    }

    void InitPlayerFlagShip()
    {
        int currentActiveShipID = PlayerManager.Inst.Profile.ActiveShip;
        var availableShips = playerShips.GetAllShips();

        if (currentActiveShipID > availableShips.Count - 1)
        {
            currentActiveShipID = availableShips.Count - 1;
        }

        if (currentActiveShipID < 0)
        {
            currentActiveShipID = 0;
        }

        List<GameData.Officers.OfficerSaveData>  officers = PlayerManager.Inst.Officers.GetOfficerInLocation(LOCATION_TYPES.Ship, currentActiveShipID);

        var airship = CreateAirshipObject(currentActiveShipID);
        airship.controlMode = AirshipControlMode.Player;
        airship.transform.parent = transform;
        airship.gameObject.AddComponent<TweenRotation>();
        var mybundle = airship.GetComponent<TweenRotation>();

        mybundle.curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        mybundle.time = 3;
        airship.Init(availableShips[currentActiveShipID].FrameId, GetCurrentShipPart(), officers);
        airship.SetShipDetailID(currentActiveShipID);

        airship.SetGodMode(DebugConsoleManager.Inst.IsPlayerGodMode);
        airship.SetColliderLayer(LayerMask.NameToLayer("WhiteAirShip"));
        airship.NavData.SetShipFaction(Faction.WhiteFaction);
        airship.NavData.SetIsPlayer(true);

        var shipDetail = playerShipDetail.GetShipDetail(currentActiveShipID);
        SetupShipDetailResourceData(shipDetail, airship, () =>
        {
            playerShipDetail.SetShipDetailAndSetDataChanged(currentActiveShipID, shipDetail);
            airship.ResourceSystem.SetCrew(shipDetail.Crew);
            fleetResource.CalculateTotalFleetResourceCapacity();
            fleetResource.RecalculateFleetResourceRemain();
        });

        airship.ResourceSystem.SetFleetResource(fleetResource);
        airship.ResourceSystem.SetBlockRepairOnTravel(false);

        if (airship.AirshipEffect != null)
        {
            airship.AirshipEffect.Init(airship.PartSystem.Parts);
        }

        airship.StateController.SetFlagship(airship);

        playerAnimation.Init(airship.transform, Location);
        airshipPointer.SetShip(airship);
        FloatingTextManager.inst.AddAirship(airship, true);
        AAFreeCamera.UpdateCurrentPlayerShipFocusTarget();

        SumUpPlayerFleetPower();
    }

    void InitEscortAirship(ShipSelectedMode escortMode)
    {
        int currentEscortShipID = -1;
        switch (escortMode)
        {
            case ShipSelectedMode.FirstEscort:
                currentEscortShipID = PlayerManager.Inst.Profile.FirstEscortShipIndex;
                break;
            case ShipSelectedMode.SecondEscort:
                currentEscortShipID = PlayerManager.Inst.Profile.SecondEscortShipIndex;
                break;
        }

        if (currentEscortShipID < 0 || currentEscortShipID > playerShips.GetAllShips().Count - 1)
        {
            return;
        }

        List<GameData.Officers.OfficerSaveData> officers = PlayerManager.Inst.Officers.GetOfficerInLocation(LOCATION_TYPES.Ship, currentEscortShipID);

        var airship = CreateAirshipObject(currentEscortShipID);
        airship.controlMode = AirshipControlMode.PlayerEscortAI;
        airship.transform.parent = escortContainer;
        airship.Init(playerShips.GetShip(currentEscortShipID).FrameId, playerShipPart.GetPartSaveDataList(currentEscortShipID), officers);
        airship.SetGodMode(DebugConsoleManager.Inst.IsPlayerGodMode);
        airship.SetColliderLayer(LayerMask.NameToLayer("WhiteAirShip"));
        airship.NavData.SetShipFaction(Faction.WhiteFaction);
        airship.NavData.SetIsPlayer(false);
        airship.NavData.SetIsFlagShip(false);

        airship.BodyCollider.enabled = false;

        airship.PerformanceSystem.SetupCurrentPerformance();

        var shipDetail = playerShipDetail.GetShipDetail(currentEscortShipID);
        airship.SetShipDetailID(currentEscortShipID);
        airship.ResourceSystem.SetFleetResource(fleetResource);
        airship.ResourceSystem.SetBlockRepairOnTravel(false);
        SetupShipDetailResourceData(shipDetail, airship, () =>
        {
            airship.ResourceSystem.SetCrew(shipDetail.Crew);
            playerShipDetail.SetShipDetail(currentEscortShipID, shipDetail);
            fleetResource.CalculateTotalFleetResourceCapacity();
            fleetResource.RecalculateFleetResourceRemain();
        });

        if (airship.AirshipEffect != null)
        {
            airship.AirshipEffect.Init(airship.PartSystem.Parts);
        }

        escortPointers[(int)escortMode - 1].SetShip(airship);

        FloatingTextManager.inst.AddAirship(airship);

        SumUpPlayerFleetPower();

    }

    public void SetupEscortPosition()
    {
        var playerAirship = GetPlayerShip();
        int posIndex = 1;
        foreach (var airshipPointer in escortPointers)
        {
            Airship escortShip = airshipPointer.GetShip();
            if (escortShip == null)
            {
                continue;
            }

            escortShip.transform.position = playerAirship.transform.position +
                GetFleetFormationPosition(escortShip, playerAirship, posIndex);
            Vector3 escortPos = escortShip.transform.position;
            escortPos.y = 0;
            escortShip.transform.position = escortPos;
            escortShip.transform.rotation = playerAirship.transform.rotation;
            posIndex++;
        }
    }

    public void ResetPlayerFleetNav()
    {
        GetPlayerShip().navData.Reset(GetPlayerShip());
        foreach (var airshipPointer in escortPointers)
        {
            Airship escortShip = airshipPointer.GetShip();
            if (escortShip == null)
            {
                continue;
            }

            escortShip.navData.Reset(escortShip);
        }

    }

    private Vector3 GetFleetFormationPosition(Airship airship, Airship flagShip, int posIndex)
    {
        var t = flagShip.transform;
        var start_pos = t.right * (posIndex % 2 == 0 ? 1.0f : -1.0f);
        var distance = airship.StateController.FleetFormationDistance;
        return ( -t.forward / 2.0f + start_pos ) * distance;
    }

    private void SetupAllyShip(bool init)
    {
        List<Airship> allyShips = new List<Airship>
        {
            airshipPointer.GetShip()
        };
        foreach (var airshipPointer in escortPointers)
        {
            Airship escortShip = airshipPointer.GetShip();
            if (escortShip != null)
            {
                allyShips.Add(escortShip);
            }
        }

        airshipPointer.GetShip().StateController.SetFlagship(airshipPointer.GetShip());
        airshipPointer.GetShip().StateController.SetupFleetShip(allyShips);

        foreach (var escortPointer in escortPointers)
        {
            if (escortPointer.GetShip() != null)
            {
                escortPointer.GetShip().StateController.SetFlagship(airshipPointer.GetShip());
                escortPointer.GetShip().StateController.SetupFleetShip(allyShips);
                escortPointer.GetShip().navData.SetIsFlagShip(false);
            }
        }

        cruisingProcesser.InitializeFleet(allyShips);

        fleetResource.InitializeFleet(allyShips, null);
    }

    private Airship CreateAirshipObject(int playerShipId)
    {
        var newAirship = AirshipManager.Inst.InstantiateAirship(playerShips.GetShip(playerShipId), PlayerManager.Inst.Profile.EmblemColor, PlayerManager.Inst.Profile.EmblemID);
        newAirship.gameObject.AddComponent<MoveAbleObject>();
        newAirship.transform.tag = "WhiteFaction";
        newAirship.ShipName = playerShips.GetShip(playerShipId).GetShipName();
        newAirship.name = newAirship.ShipName;

        return newAirship;
    }

    public void AddNewShipFromMerchantToPlayer(string itemID, int locationID, bool isRemoteAccess)
    {
        var id = itemID.Substring("Tship_".Length);
        int newIndex = AddNewShipToPlayer(int.Parse(id), GenerateShipOriginName(itemID + "_"), locationID, LOCATION_TYPES.WorldMap);

        if (!isRemoteAccess)
        {
            if (PlayerManager.Inst.Profile.FirstEscortShipIndex == -1)
            {
                PlayerManager.Inst.Airship.SwitchEscort(ShipSelectedMode.FirstEscort, newIndex);
                PlayerManager.Inst.Profile.SetDataChanged();
            }
            else if (PlayerManager.Inst.Profile.SecondEscortShipIndex == -1)
            {
                PlayerManager.Inst.Airship.SwitchEscort(ShipSelectedMode.SecondEscort, newIndex);
                PlayerManager.Inst.Profile.SetDataChanged();
            }
        }

        CheckTriggerAddingAirshipToPlayerAchievements();
    }

    public void AddNewShipFromIndustryToPlayer(string itemID, LOCATION_TYPES locationType, int locationID)
    {
        var id = itemID.Substring("Tship_".Length);
        int newIndex = AddNewShipToPlayer(int.Parse(id), GenerateShipOriginName(itemID + "_"), locationID, locationType);
    }

    public void AddNewShipFromQuestToPlayer(string itemID)
    {
        var id = itemID.Substring("Tship_".Length);
        int newIndex = AddNewShipToPlayer(int.Parse(id), GenerateShipOriginName("Quest_" + id + "_"), -1);

        if (PlayerManager.Inst.Profile.FirstEscortShipIndex == -1)
        {
            PlayerManager.Inst.Airship.SwitchEscort(ShipSelectedMode.FirstEscort, newIndex);
            PlayerManager.Inst.Profile.SetDataChanged();
        }
        else if (PlayerManager.Inst.Profile.SecondEscortShipIndex == -1)
        {
            PlayerManager.Inst.Airship.SwitchEscort(ShipSelectedMode.SecondEscort, newIndex);
            PlayerManager.Inst.Profile.SetDataChanged();
        }

        CheckTriggerAddingAirshipToPlayerAchievements();
    }

    public int AddNewShipToPlayer(int shipID, string originId = "", int locationID = -1, LOCATION_TYPES locationType = LOCATION_TYPES.WorldMap)
    {
        Color newShipColors = Color.white;

#if !UNITY_SERVER || UNITY_EDITOR
        if (PlayerManager.Inst)
        {
            switch (PlayerManager.Inst.Commander.NationalityId)
            {
                case 0:
                    newShipColors = new Color(0.55f, 0.06f, 0, 1);
                    break;
                case 1:
                    newShipColors = new Color(0.04f, 0.38f, 0.68f, 1);
                    break;
                case 2:
                    newShipColors = new Color(0.65f, 0.44f, 0.01f, 1);
                    break;
            }
        }
#endif


        ShipData shipConfig = AirshipManager.Inst.GetShipDataByShipId(shipID);
        var shipData = new ShipData
        {
            ShipName = shipConfig.GetShipName(),
            FrameId = shipConfig.FrameId,
            OriginId = originId != "" ? originId : GenerateShipOriginName("empty_"),
            ShipColor1 = newShipColors,
            ShipColor2 = newShipColors,
        };

        var availableShipCount = playerShips.GetAllShips().Count;

        playerShips.SetShip(availableShipCount, shipData);

        if (locationID == -1)
        {
            locationID = PlayerManager.Inst.Profile.SavePortID - 100000;
        }

        List<PartSaveData> partSaveData = ShipPartLayoutDataManager.Inst.GetShipPartLayout(shipID);
        var newPartSaveData = new List<PartSaveData>();
        foreach (var data in partSaveData)
        {
            var newData = new PartSaveData
            {
                UUID = data.UUID,
                PosX = data.PosX,
                PosY = data.PosY,
                Type = data.Type,
                PartID = data.PartID,
                Orientation = data.Orientation,
            };
            newPartSaveData.Add(newData);
        }

        var shipID2 = playerShips.GetAllShips().Count - 1;
        AddPartToInventoryAndSetPartUUID(newPartSaveData, shipID2);
        playerShipPart.SetPartSaveDataList(shipID2, newPartSaveData);

        ShipDetailData detailData = new ShipDetailData
        {
            LaunchedTime = ServerTime.Inst.GetEraDateTime().Date,
            Location = new ItemLocation(locationType, locationID),
            Fuel = -1,
            Ammo = -1,
            Material = -1,
            Crew = -1,
            Morale = -1,
        };

        playerShipDetail.SetShipDetail(availableShipCount, detailData);

        playerAvailableShips.Add(shipData);

        StoryLineManager.Inst.CheckUpdateStorylineShipAcquire(shipData.FrameId);

        if (playerAvailableShips.Count >= 10)
        {
            if (!PlayerManager.Inst.achievements.IsAchievementAlreadyAchieved("ACH_MAKING_IT_BIG"))
            {
                PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_MAKING_IT_BIG");
            }
        }

        if (playerAvailableShips.Count >= 30)
        {
            if (!PlayerManager.Inst.achievements.IsAchievementAlreadyAchieved("ACH_THAT_IS_SOME_FLEET"))
            {
                PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_THAT_IS_SOME_FLEET");
            }
        }

        PlayerManager.Inst.Loadout.AddAirframeToWhitelist(shipData.FrameId);
        isDataChanged = true;

        return shipID2;
    }

    private void CheckTriggerAddingAirshipToPlayerAchievements()
    {
        if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1 && PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
        {
            PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_OUR_TINY_LITTLE");
        }
    }

    public void AddCapturedShipToFeet(int shipID)
    {
        var playerPortID = PlayerManager.Inst.Profile.SavePortID - 100000;
        var location = new ItemLocation(LOCATION_TYPES.WorldMap, playerPortID);

        int newIndex = AddCapturedShipToPlayer(shipID, GenerateShipOriginName("Captured_" + shipID.ToString() + "_"), location);

        if (PlayerManager.Inst.Profile.FirstEscortShipIndex == -1)
        {
            PlayerManager.Inst.Airship.SwitchEscort(ShipSelectedMode.FirstEscort, newIndex);
            PlayerManager.Inst.Profile.SetDataChanged();
        }
        else if (PlayerManager.Inst.Profile.SecondEscortShipIndex == -1)
        {
            PlayerManager.Inst.Airship.SwitchEscort(ShipSelectedMode.SecondEscort, newIndex);
            PlayerManager.Inst.Profile.SetDataChanged();
        }

        CheckTriggerAddingAirshipToPlayerAchievements();
    }

    public void AddCapturedShipToHangar(int shipID, int portID)
    {
        var location = new ItemLocation(LOCATION_TYPES.WorldMap, portID);
        AddCapturedShipToPlayer(shipID, GenerateShipOriginName("Captured_" + shipID.ToString() + "_"), location);
    }

    private int AddCapturedShipToPlayer(int shipID, string originId, ItemLocation location)
    {
        ShipData shipConfig = AirshipManager.Inst.GetShipDataByShipId(shipID);

        var shipData = new ShipData
        {
            ShipName = shipConfig.GetShipName(),
            FrameId = shipConfig.FrameId,
            OriginId = originId,
            ShipColor1 = shipConfig.ShipColor1,
            ShipColor2 = shipConfig.ShipColor2,
        };

        var availableShipCount = playerShips.GetAllShips().Count;

        playerShips.SetShip(availableShipCount, shipData);

        ShipDetailData detailData = new ShipDetailData
        {
            LaunchedTime = ServerTime.Inst.GetEraDateTime().Date,
            Location = location,
            Fuel = -1,
            Ammo = -1,
            Material = -1,
            Crew = -1,
            Morale = -1,
        };

        playerShipDetail.SetShipDetail(availableShipCount, detailData);

        List<PartSaveData> partSaveData = ShipPartLayoutDataManager.Inst.GetShipPartLayout(shipID);
        var newPartSaveData = new List<PartSaveData>();
        foreach (var data in partSaveData)
        {
            var newData = new PartSaveData
            {
                UUID = data.UUID,
                PosX = data.PosX,
                PosY = data.PosY,
                Type = data.Type,
                PartID = data.PartID,
                Orientation = data.Orientation,
            };
            newPartSaveData.Add(newData);
        }

        var shipID2 = playerShips.GetAllShips().Count - 1;
        AddPartToInventoryAndSetPartUUID(newPartSaveData, shipID2);
        playerShipPart.SetPartSaveDataList(shipID2, newPartSaveData);

        playerAvailableShips.Add(shipData);

        PlayerManager.Inst.Loadout.AddAirframeToWhitelist(shipData.FrameId);
        isDataChanged = true;

        PlayerManager.Inst.achievements.CheckPlayerAchievementByType("add_ship", AchievementType.Action_Count);

        return shipID2;
    }

    public void ChangePlayerShipStatus(string originId, ShipDetailData.ShipStatus status)
    {
        var index = playerShips.GetAllShips().FindIndex(s => s.OriginId == originId);
        if (index != -1)
        {
            ChangePlayerShipStatus(index, status);
        }
    }

    public void ChangePlayerShipStatus(int shipIndex, ShipDetailData.ShipStatus status)
    {
        if (PlayerManager.Inst.Profile.FirstEscortShipIndex == shipIndex)
        {
            SwitchEscort(ShipSelectedMode.FirstEscort, -1);
        }
        else if (PlayerManager.Inst.Profile.SecondEscortShipIndex == shipIndex)
        {
            SwitchEscort(ShipSelectedMode.SecondEscort, -1);
        }

        isDataChanged = true;
        if (status == ShipDetailData.ShipStatus.Sold)
        {
            RemoveOfficerFromShip(shipIndex);
        }

        playerShipDetail.SetStatus(shipIndex, status);

        if (status != ShipDetailData.ShipStatus.Availiable)
        {
            playerAvailableShips.Remove(playerShips.GetShip(shipIndex));
        }
    }

    public void RemoveOfficerFromShip(int shipIndex)
    {
        if (shipIndex == -1)
        {
            return;
        }

        var shipOfficers = PlayerManager.Inst.Officers.GetOfficerInLocation(LOCATION_TYPES.Ship, shipIndex);
        foreach (var officer in shipOfficers)
        {
            var itemloc = new ItemLocation()
            {
                LocationType = LOCATION_TYPES.Warehouse,
                LocationId = PlayerManager.Inst.Airship.Location.LocationPoint.BaseId
            };
            PlayerManager.Inst.Officers.MoveLocation(officer.UUID, itemloc);
        }

        PlayerManager.Inst.Officers.SetDataChanged();
    }

    public ShipData GetShipDataFromOriginId(string originId)
    {
        var index = playerShips.GetAllShips().FindIndex(s => s.OriginId == originId);
        if (index != -1)
        {
            return playerShips.GetShip(index);
        }

        return null;
    }

    private void CreateDefaultPlayerData()
    {
        playerShips.CreateDefault();
        playerShipDetail.CreateDefault();
        playerShipPart.CreateDefault();


        switch (PlayerManager.Inst.Commander.NationalityId)
        {
            case 0:
                AddNewShipToPlayer(HomeNationPanel.Inst.homeNationData.defaultShipId_AK, "default_1", 0, LOCATION_TYPES.WorldMap);
                break;
            case 1:
                AddNewShipToPlayer(HomeNationPanel.Inst.homeNationData.defaultShipId_NVR, "default_1", 0, LOCATION_TYPES.WorldMap);
                break;
            case 2:
                AddNewShipToPlayer(HomeNationPanel.Inst.homeNationData.defaultShipId_TC, "default_1", 0, LOCATION_TYPES.WorldMap);
                break;
        }

        PlayerManager.Inst.Inventory.SetDataChanged();
    }

    public List<PartSaveData> GetCurrentShipPart()
    {
        return playerShipPart.GetPartSaveDataList(PlayerManager.Inst.Profile.ActiveShip);
    }

    public List<PartSaveData> GetShipPart(int shipIndex, bool forceDirty = false)
    {
        return playerShipPart.GetPartSaveDataList(shipIndex, forceDirty);
    }

    public void SetShipPart(int shipIndex, List<PartSaveData> partSaveDataList)
    {
        playerShipPart.SetPartSaveDataList(shipIndex, partSaveDataList);
    }

    private void AddPartToInventoryAndSetPartUUID(List<PartSaveData> shipPart, int shipId)
    {
        foreach (var part in shipPart)
        {
            var id = PlayerManager.Inst.Inventory.Add(part.PartID, LOCATION_TYPES.Ship, shipId);
            part.UUID = id;
        }
    }

    private void ProcessAvailableShip()
    {
        playerAvailableShips.Clear();
        var details = playerShipDetail.GetAllShipDetails();
        for (int i = 0; i < details.Count; i++)
        {
            if (details[i].Status == ShipDetailData.ShipStatus.Availiable)
            {
                playerAvailableShips.Add(playerShips.GetShip(i));
            }
        }
    }

    public void RepairAirship()
    {
        airshipPointer.GetShip().PartSystem.RepairAllParts();
        foreach (var airshipPointer in escortPointers)
        {
            Airship escortShip = airshipPointer.GetShip();
            if (escortShip != null)
            {
                escortShip.PartSystem.RepairAllParts();
            }
        }
        Debug.Log("airship is repaired");
    }

    public void RefillAmmo()
    {
        airshipPointer.GetShip().ResourceSystem.RefillAllAmmo();
        Debug.Log("Ammo Refilled");
    }

    void CalculateSoundCameraRange()
    {
        float shipCamDistance = Vector3.Distance(CameraManager.Inst.MainCamera.transform.position, airshipPointer.GetShip().transform.position);
        shipCamDistance = Mathf.Clamp((shipCamDistance - 100) / 560 * 100, 0, 100);
        AkSoundEngine.SetRTPCValue("Ship_Cam_Range", shipCamDistance, CameraManager.Inst.MainCamera.gameObject);
    }

    string GenerateShipOriginName(string originName)
    {
        var index = 0;

        var newOriginName = "";
        bool nameTaken;
        do
        {
            nameTaken = false;
            foreach (var playerShip in playerShips.GetAllShips())
            {
                newOriginName = originName + index.ToString();
                if (playerShip.OriginId == newOriginName)
                {
                    nameTaken = true;
                    index++;
                    break;
                }

            }
        } while (nameTaken);

        return newOriginName;
    }

    void CopyPlayerShipToAutoSave()
    {
    }

    public void SumUpPlayerFleetPower()
    {
        PlayerFleetPower = 0;
        foreach (var airshipPointer in escortPointers)
        {
            Airship escortShip = airshipPointer.GetShip();
            if (escortShip != null)
            {
                PlayerFleetPower += AirframesManager.Inst.GetFleetPowerByID(escortShip.FrameId);
            }
        }

        PlayerFleetPower += AirframesManager.Inst.GetFleetPowerByID(GetPlayerShip().FrameId);

        onPlayerFleetPowerUpdate?.Invoke();
    }

    public void SubToOnPlayerFleetPowerUpdate(UnityAction onUpdate)
    {
        onPlayerFleetPowerUpdate += onUpdate;
    }

    public void UnsubToOnPlayerFleetPowerUpdate(UnityAction onUpdate)
    {
        onPlayerFleetPowerUpdate -= onUpdate;
    }

    public void SwitchAirship(int targetShipIndex, bool checkSwitchShipInFleet = true)
    {
        ShipSelectedMode targetMode = ShipSelectedMode.None;
        if (checkSwitchShipInFleet)
        {
            if (targetShipIndex == PlayerManager.Inst.Profile.FirstEscortShipIndex)
            {
                targetMode = ShipSelectedMode.FirstEscort;
            }
            else if (targetShipIndex == PlayerManager.Inst.Profile.SecondEscortShipIndex)
            {
                targetMode = ShipSelectedMode.SecondEscort;
            }
        }

         //Set original flagship's port id
         playerShipDetail.SetLocation(PlayerManager.Inst.Profile.ActiveShip, new ItemLocation(LOCATION_TYPES.Warehouse, PlayerManager.Inst.Airship.location.LocationPoint.BaseId));

        var airship = airshipPointer.GetShip();
        var rotation = airship.Rotation();
        var position = airship.Position();

        PlayerManager.Inst.Officers.MoveVIPToNewShip(PlayerManager.Inst.Profile.ActiveShip, targetShipIndex);

        int origninalShipID = PlayerManager.Inst.Profile.ActiveShip;
        PlayerManager.Inst.Profile.ActiveShip = targetShipIndex;

        ShipDetailData detailData = playerShipDetail.GetShipDetail(origninalShipID);
        fleetResource.SpendResourceToFleetShipDetail(-1);
        if (!checkSwitchShipInFleet)
        {
            detailData = fleetResource.RemoveShipResourceFromFleet(detailData, airship);
            playerShipDetail.SetShipDetailAndSetDataChanged(origninalShipID, detailData);
        }

        airship.RemoveAllParts();
        airship.ShipAnimation.SetEngineSoundState(false);
        if (DebugConsoleManager.Inst.CruisingDebug)
        {
            AINavManager.Inst.ClearPlayerFleetFloatingText();
        }

        Destroy(airship.gameObject);

        InitPlayerFlagShip();

        airship = airshipPointer.GetShip();
        airship.transform.SetPositionAndRotation(position, rotation);
        airship.StateController.SetAirshipState(AirshipManager.Inst.idleState);
        airship.StateController.SetFlagship(airship);
        airship.ShipAnimation.SetEngineSoundState(true);
        airship.ShipAnimation.SetActiveInActiveValueOverDuration(-1, 0);
        PersistencePanel.Inst.OfficerTabsPanel.Init();

        PersistencePanel.Inst.InitPlayerAirshipData(PlayerManager.Inst.Airship.CurrentShipData());
        NarrativeManager.Inst.SetupPlayerShip(airship.OfficerSkillSystem.Officers);
        SetupAllyShip(false);
        InitShipIndicatorAndManaDust();

        PersistencePanel.Inst.InitTravelFleetUI();
        Resources.UnloadUnusedAssets();

        // Switch flagship to the original escort's position
        if (checkSwitchShipInFleet && targetMode != ShipSelectedMode.None)
        {
            SwitchEscort(targetMode, origninalShipID, false);
        }

        SumUpPlayerFleetPower();
    }

    void SetupShipDetailResourceData(ShipDetailData detailData, Airship airship, UnityAction callback)
    {
        if (detailData.Fuel < 0)
        {
            detailData.Fuel = airship.PerformanceSystem.TotalFuelStorage;
        }

        if (detailData.Ammo < 0)
        {
            detailData.Ammo = airship.PerformanceSystem.GetTotalAmmoStorage();
        }

        if (detailData.Material < 0)
        {
            detailData.Material = airship.PerformanceSystem.TotalMaterialStorage;
        }

        if (detailData.Crew < 0)
        {
            detailData.Crew = airship.PerformanceSystem.TotalCrewCapacity;
        }

        if (detailData.Morale < 0)
        {
            if (airship.ResourceSystem.GetCurrentMoraleCapacity() > 0)
            {
                detailData.Morale = airship.ResourceSystem.GetCurrentMoraleCapacity();
            }
            else
            {
                detailData.Morale = airship.PerformanceSystem.TotalCrewCapacity * 10;
            }
        }

        callback?.Invoke();
    }

    public void SwitchEscort(ShipSelectedMode escortMode, int toShipIndex, bool isSwitchCheck = true)
    {
        ShipSelectedMode orginalShip = ShipSelectedMode.Flagship;
        if (isSwitchCheck)
        {
            if (toShipIndex == PlayerManager.Inst.Profile.ActiveShip)
            {
                orginalShip = ShipSelectedMode.Flagship;
            }
            else if (toShipIndex == PlayerManager.Inst.Profile.FirstEscortShipIndex)
            {
                orginalShip = ShipSelectedMode.FirstEscort;
            }
            else if (toShipIndex == PlayerManager.Inst.Profile.SecondEscortShipIndex)
            {
                orginalShip = ShipSelectedMode.SecondEscort;
            }
            else
            {
                orginalShip = ShipSelectedMode.None;
            }
        }

        int originalShipIndex = -1;
        switch (escortMode)
        {
            case ShipSelectedMode.FirstEscort:
                originalShipIndex = PlayerManager.Inst.Profile.FirstEscortShipIndex;
                break;
            case ShipSelectedMode.SecondEscort:
                originalShipIndex = PlayerManager.Inst.Profile.SecondEscortShipIndex;
                break;
        }

        if (isSwitchCheck && orginalShip == ShipSelectedMode.Flagship && originalShipIndex < 0)
        {
            return;
        }

        if (originalShipIndex >= 0)
        {
        //Set original escort's port id, so that it won't return back to the current port.
        playerShipDetail.SetLocation(originalShipIndex, new ItemLocation(LOCATION_TYPES.Warehouse, PlayerManager.Inst.Airship.location.LocationPoint.BaseId));
        }

        Airship escortShip = escortPointers[(int)escortMode - 1].GetShip();
        if (escortShip != null)
        {
            var shipDetailData  = playerShipDetail.GetShipDetail(originalShipIndex);
            shipDetailData = fleetResource.RemoveShipResourceFromFleet(shipDetailData, escortShip);
            playerShipDetail.SetShipDetail(originalShipIndex, shipDetailData);
            //adding the resource back to escort ships the fleetresource systems
            fleetResource.SpendResourceToFleetShipDetail(originalShipIndex);
            escortShip.RemoveAllParts();
            escortShip.ShipAnimation.SetEngineSoundState(false);
            if (DebugConsoleManager.Inst.CruisingDebug)
            {
                AINavManager.Inst.ClearPlayerFleetFloatingText();
            }
            Destroy(escortShip.gameObject);

            escortPointers[(int)escortMode - 1].SetShip(null);
        }

        switch (escortMode)
        {
            case ShipSelectedMode.FirstEscort:
                PlayerManager.Inst.Profile.FirstEscortShipIndex = toShipIndex;
                break;
            case ShipSelectedMode.SecondEscort:
                PlayerManager.Inst.Profile.SecondEscortShipIndex = toShipIndex;
                break;
        }

        Resources.UnloadUnusedAssets();

        if (toShipIndex > -1)
        {
            InitEscortAirship(escortMode);

            escortShip = escortPointers[(int)escortMode - 1].GetShip();
            escortShip.StateController.SetAirshipState(AirshipManager.Inst.idleState);
            escortShip.StateController.SetFlagship(GetPlayerShip());
            escortShip.ShipAnimation.SetEngineSoundState(true);
            escortShip.ShipAnimation.SetActiveInActiveValueOverDuration(1, 0);

            escortShip.ResourceSystem.SetUsingShield(escortShip.PerformanceSystem.CurrentShieldCapacity > 0);
        }

        SetupAllyShip(false);
        SetupEscortPosition();
        InitShipIndicatorAndManaDust();

        PersistencePanel.Inst.InitTravelFleetUI();

        if (isSwitchCheck && toShipIndex > -1)
        {
            if (orginalShip == ShipSelectedMode.Flagship)
            {
                SwitchAirship(originalShipIndex, false);
            }
            else if (orginalShip != ShipSelectedMode.None)
            {
                SwitchEscort(orginalShip, originalShipIndex, false);
            }
        }

        SumUpPlayerFleetPower();
    }

    public void UpdateShipTransferArrived()
    {
        // check if player ship transferred arrived by if time is over now
        var now = ServerTime.Inst.GetEraDateTime().Ticks;
        var allData = AllShipDetailData();
        bool isFinished;

        do
        {
            isFinished = true;

            foreach (var data in allData)
            {
                if (data.TimeTransferred > 0 && data.TimeTransferred < now)
                {
                    int index = PlayerManager.Inst.Airship.PlayerShipDetail.GetShipIndexByShipDetailData(data);
                    if (index != -1)
                    {
                        UpdateTargetShipTransferArrived(index);
                        isFinished = false;
                        break; // need to restart the loop once done
                    }
                }
            }
        } while (!isFinished);         
    }
    // update arrival of ship transfer
    public void UpdateTargetShipTransferArrived(int shipIndex)
    {
        var data = PlayerManager.Inst.Airship.PlayerShipDetail.GetAllShipDetails()[shipIndex];

        if (data.TimeTransferred < 0)
        {
            return;
        }

        var shipData = PlayerManager.Inst.Airship.AllShipsData()[shipIndex]; //get frame id
        PlayerManager.Inst.Airship.PlayerShipDetail.SetLocation(shipIndex, data.ToLocation);

        //Generate msg like -  Blue Squadron Super Ultra Dreadnought has transferred to Twin Sisters
        var badge = AirframesManager.Inst.GetFrameBadgeSprite(shipData.FrameId);
        var locationName = LocalizationManager.Inst.GetLocalizedValue(
            PortsTravelDataManager.Inst.GetShortNameByID(data.ToLocation.LocationId)); //location name

        var msg = string.Format(LocalizationManager.Inst.GetLocalizedValue("killfeed_ship_transferred"),
            LocalizationManager.Inst.GetLocalizedValue(shipData.ShipName), locationName);

        KillFeedManager.inst.BroadcastShipTransferredMessage(badge, msg);
        MessageSystem.GetInstance().AddMessage(MessageSystem.MessageType.Trading, msg);

        PlayerManager.Inst.Airship.PlayerShipDetail.SetTransferLocation(shipIndex, default, -1);
        PlayerManager.Inst.Airship.SetDataChanged();
    }

    public void ReloadEscort(ShipSelectedMode escortMode)
    {
        Airship escortShip = escortPointers[(int)escortMode - 1].GetShip();
        if (escortShip != null)
        {
            escortShip.RemoveAllParts();
            escortShip.ShipAnimation.SetEngineSoundState(false);
            Destroy(escortShip.gameObject);
            escortPointers[(int)escortMode - 1].SetShip(null);
        }

        InitEscortAirship(escortMode);
        escortShip = escortPointers[(int)escortMode - 1].GetShip();
        escortShip.StateController.SetAirshipState(AirshipManager.Inst.idleState);
        escortShip.StateController.SetFlagship(GetPlayerShip());
        escortShip.ShipAnimation.SetEngineSoundState(true);
        escortShip.ShipAnimation.SetActiveInActiveValueOverDuration(1, 0);

        SetupAllyShip(false);
        SetupEscortPosition();
        InitShipIndicatorAndManaDust();

        PersistencePanel.Inst.InitTravelFleetUI();
    }

    public void DestroyAndResetToDefautAirship()
    {
        var airship = airshipPointer.GetShip();

        ChangePlayerShipStatus(PlayerManager.Inst.Profile.ActiveShip, ShipDetailData.ShipStatus.Destroyed);

        AddNewShipToPlayer(3, GenerateShipOriginName("default_"), PlayerManager.Inst.Profile.SavePortID - 100000);
        var newPlayerShip = playerShips.GetAllShips().Count - 1;

        PlayerManager.Inst.Officers.MoveVIPToNewShip(PlayerManager.Inst.Profile.ActiveShip, newPlayerShip);
        var itemloc = new ItemLocation(LOCATION_TYPES.Ship, newPlayerShip);
        var whLoc = new ItemLocation()
        {
            LocationType = LOCATION_TYPES.Warehouse,
            LocationId = PlayerManager.Inst.Airship.location.LocationPoint.BaseId
        };

        List<string> currentOfficerUUID = new List<string>();
        foreach (var officer in airship.OfficerSkillSystem.Officers)
        {
            currentOfficerUUID.Add(officer.UUID);
        }

        PlayerManager.Inst.Officers.SetDataChanged();

        PlayerManager.Inst.Profile.ActiveShip = newPlayerShip;
        var rotation = airship.Rotation();
        var position = airship.Position();

        airship.RemoveAllParts();
        airship.ShipAnimation.SetEngineSoundState(false);
        cruisingProcesser.InterruptCruising(false);
        cruisingProcesser.StopAllCoroutine();

        Destroy(airship.gameObject);

        InitPlayerFlagShip();

        InitShipIndicatorAndManaDust();

        airship = airshipPointer.GetShip();
        airship.transform.SetPositionAndRotation(position, rotation);
        airship.StateController.SetAirshipState(AirshipManager.Inst.cruiseState);
        airship.StateController.SetFlagship(airship);
        airship.ShipAnimation.SetEngineSoundState(true);
        airship.ShipAnimation.SetActiveInActiveValueOverDuration(-1, 0);
        foreach (var uuid in currentOfficerUUID)
        {
            var officerSO = PlayerManager.Inst.Officers.GetOfficerSaveByUUID(uuid);
            var data = OfficersManager.Inst.GetOfficerData(officerSO.BaseID);
            var officer = OfficersManager.CreateShipOfficer(data, officerSO);
            if (airship.PartSystem.AssignOfficerToCommand(officer))
            {
                airship.OfficerSkillSystem.AssignShipOfficer(officerSO);
                PlayerManager.Inst.Officers.MoveLocation(officer.UUID, itemloc);
            }
            else
            {
                PlayerManager.Inst.Officers.MoveLocation(officer.UUID, whLoc);
            }
        }

        PersistencePanel.Inst.OfficerTabsPanel.Init();
        PersistencePanel.Inst.InitPlayerAirshipData(PlayerManager.Inst.Airship.CurrentShipData());
        NarrativeManager.Inst.SetupPlayerShip(airship.OfficerSkillSystem.Officers);

        Resources.UnloadUnusedAssets();
    }

    public void DestroyEscortAirship(Airship airship)
    {
        int id = 1;
        foreach (var ap in escortPointers)
        {
            if (ap.GetShip() == airship)
            {
                ap.SetShip(null);
                break;
            } 
            id++;
        }

        ShipSelectedMode mode = (ShipSelectedMode)id;
        int currentShipId;
        switch (mode)
        {
            case ShipSelectedMode.FirstEscort:
                currentShipId = PlayerManager.Inst.Profile.FirstEscortShipIndex;
                PlayerManager.Inst.Profile.FirstEscortShipIndex = -1;
                break;
            case ShipSelectedMode.SecondEscort:
                currentShipId = PlayerManager.Inst.Profile.SecondEscortShipIndex;
                PlayerManager.Inst.Profile.SecondEscortShipIndex = -1;
                break;
            default:
                return;
        }

        ChangePlayerShipStatus(currentShipId, ShipDetailData.ShipStatus.Destroyed);

        var whLoc = new ItemLocation()
        {
            LocationType = LOCATION_TYPES.Warehouse,
            LocationId = PlayerManager.Inst.Airship.location.LocationPoint.BaseId
        };


        List<string> currentOfficerUUID = new List<string>();
        foreach (var officer in airship.OfficerSkillSystem.Officers)
        {
            currentOfficerUUID.Add(officer.UUID);
        }

        foreach (var uuid in currentOfficerUUID)
        {
            var officerSO = PlayerManager.Inst.Officers.GetOfficerSaveByUUID(uuid);
            var data = OfficersManager.Inst.GetOfficerData(officerSO.BaseID);
            var officer = OfficersManager.CreateShipOfficer(data, officerSO);
            PlayerManager.Inst.Officers.MoveLocation(officer.UUID, whLoc);
        }

        Resources.UnloadUnusedAssets();
        SetupAllyShip(false);
    }

    public void ReLoad()
    {
        var airship = airshipPointer.GetShip();
        var rotation = airship.Rotation();
        var position = airship.Position();
        airship.RemoveAllParts();
        airship.ShipAnimation.SetEngineSoundState(false);

        Destroy(airship.gameObject);

        InitPlayerFlagShip();

        airship = airshipPointer.GetShip();
        airship.transform.SetPositionAndRotation(position, rotation);
        airship.StateController.SetAirshipState(AirshipManager.Inst.idleState);
        airship.StateController.SetFlagship(airship);
        airship.ShipAnimation.SetEngineSoundState(true);
        airship.ShipAnimation.SetActiveInActiveValueOverDuration(-1, 0);
        PersistencePanel.Inst.OfficerTabsPanel.Init();
        PersistencePanel.Inst.InitPlayerAirshipData(PlayerManager.Inst.Airship.CurrentShipData());
        NarrativeManager.Inst.SetupPlayerShip(airship.OfficerSkillSystem.Officers);

        Resources.UnloadUnusedAssets();

        SetupAllyShip(false);
        InitShipIndicatorAndManaDust();

        PersistencePanel.Inst.InitTravelFleetUI();
    }

    public Airship GetPlayerShip()
    {
        if (airshipPointer == null)
            return null;
        return airshipPointer.GetShip();
    }

    public AirshipPointer GetPlayerShipPointer()
    {
        return airshipPointer;
    }

    public List<AirshipPointer> GetEscortShipsPointer()
    {
        return escortPointers;
    }

    public ShipData CurrentShipData()
    {
        return playerShips.GetShip(PlayerManager.Inst.Profile.ActiveShip);
    }

    public ShipDetailData CurrentShipDetailData()
    {
        return playerShipDetail.GetShipDetail(PlayerManager.Inst.Profile.ActiveShip);
    }

    public ShipDetailData GetPlayerFleetShipDetailDataByID(int id)
    {
        return playerShipDetail.GetShipDetail(id);
    }

    public List<ShipData> AllShipsData()
    {
        return playerShips.GetAllShips();
    }

    public List<ShipData> AllAvailableShips()
    {
        return playerAvailableShips;
    }

    public List<ShipDetailData> AllShipDetailData()
    {
        return playerShipDetail.GetAllShipDetails();
    }

    public void SetDataChanged()
    {
        isDataChanged = true;
    }

    public void AutoSave(DataCenterBase.DataCenterEvents onSavedCallback, bool forceSave = false)
    {
        if (isDataChanged | forceSave)
        {
            this.onSavedCallback = onSavedCallback;
            objectSavedCount = 0;
            playerShips.SaveToTemp(OnSaved);
            playerShipDetail.SaveToTemp(OnSaved);
            playerShipPart.SaveToTemp(OnSaved);
        }

        isDataChanged = false;
    }

    private void OnSaved()
    {
        objectSavedCount++;
        if (objectSavedCount == 3)
        {
            onSavedCallback?.Invoke();
        }
    }

    public void ManualSave(DataCenterBase.DataCenterEvents onSavedCallback)
    {
        this.onSavedCallback = onSavedCallback;
        objectSavedCount = 0;
        playerShips.SaveToTemp(OnSaved);
        playerShipDetail.SaveToTemp(OnSaved);
        playerShipPart.SaveToTemp(OnSaved);
    }

    public void GoToLocation(AbstractLocationPoint location)
    {
        var playerAirship = airshipPointer.GetShip();
        playerAirship.transform.localPosition = location.transform.position;
        playerAirship.ResetRigidbody(true);

    }

    public void AddActiveShipStatisticCount(StatisticTypes type)
    {
        foreach (ShipSelectedMode selectedMode in System.Enum.GetValues(typeof(ShipSelectedMode)))
        {
            int index = -1;
            switch (selectedMode)
            {
                case ShipSelectedMode.Flagship:
                    index = PlayerManager.Inst.Profile.ActiveShip;
                    break;
                case ShipSelectedMode.FirstEscort:
                    index = PlayerManager.Inst.Profile.FirstEscortShipIndex;
                    break;
                case ShipSelectedMode.SecondEscort:
                    index = PlayerManager.Inst.Profile.SecondEscortShipIndex;
                    break;
                default:
                    return;
            }

            if (index != -1)
            {
                switch (type)
                {
                    case StatisticTypes.Battle:
                        playerShipDetail.IncreaseBattle(index);
                        break;
                    case StatisticTypes.Win:
                        playerShipDetail.IncreaseWin(index);
                        break;
                    case StatisticTypes.Retreat:
                        playerShipDetail.IncreaseRetreat(index);
                        break;
                    case StatisticTypes.Kill:
                        playerShipDetail.IncreaseKill(index);
                        break;
                    case StatisticTypes.Capsize:
                        playerShipDetail.IncreaseCapsize(index);
                        break;
                }
            }
        }
    }

    public PluggableAI.FiringChainTypes[] GetPreset(int presetIndex)
    {
        return playerShipDetail.GetFiringChainPreset(PlayerManager.Inst.Profile.ActiveShip, presetIndex);
    }

    public PluggableAI.FiringChainTypes[] GetPresetByShipID(int shipID, int presetIndex)
    {
        return playerShipDetail.GetFiringChainPreset(shipID, presetIndex);
    }

    public void SetFiringChainPresetData(int index, PluggableAI.FiringChainTypes[] preset)
    {
        playerShipDetail.SetFiringChainPresetData(PlayerManager.Inst.Profile.ActiveShip, index, preset);
    }

    public void SetFiringChainPresetDataByShipID(int shipID, int index, PluggableAI.FiringChainTypes[] preset)
    {
        playerShipDetail.SetFiringChainPresetData(shipID, index, preset);
        playerShipDetail.SetDataChanged();
    }

    public void SetShipDeployFighter(int shipID, bool isOn)
    {
        playerShipDetail.SetShipDeployFighter(shipID, isOn);
        playerShipDetail.SetDataChanged();
    }

    public void SetShipEscortCommandId(int shipID, int skillId)
    {
        playerShipDetail.SetShipEscortCommandId(shipID, skillId);
        playerShipDetail.SetDataChanged();
    }

    public bool GetShipDeployFighter(int shipID)
    {
        var data = playerShipDetail.GetShipDetail(shipID);

        if(shipID == -1 || data == null)
        {
            Debug.LogError($"GetShipDeployFighter shipID: {shipID} failed".InColor(Color.red));
            return false; // don't trigger error
        }

        return data.DeployFighter;
    }

    public int GetShipEscortCommandId(int shipID)
    {
        var data = playerShipDetail.GetShipDetail(shipID);

        if (shipID == -1 || data == null)
        {
            Debug.LogError($"GetShipEscortCommandId shipID: {shipID} failed".InColor(Color.red));
            return -1; // don't trigger error
        }

        return data.EscortCommandId;
    }


    public void ResetAirship()
    {
        cruisingProcesser.InterruptCruising(false);
        cruisingProcesser.StopAllCoroutine();
        
        if(LocationIndicator != null)
        {
            Destroy(LocationIndicator.gameObject);
            LocationIndicator = null;
        }

        Destroy(airshipPointer.GetShip().gameObject);

        foreach (var airshipPointer in escortPointers)
        {
            if (airshipPointer.GetShip() != null)
            {
                Destroy(airshipPointer.GetShip().gameObject);
                airshipPointer.SetShip(null);
            }
        }
    }

    string currentSaveSlot = "0";

    public string GetCurrentShipSaveSlot()
    {
        return currentSaveSlot;
    }

    /// <summary>
    /// Refetch player emblem sprite with current emblem id and color profile data
    /// </summary>
    public void FetchPlayerEmblem()
    {
        airshipPointer.GetShip().airshipMaterial.SetEmblemTex(IconSpriteManager.Inst.GetEmblemTexture(PlayerManager.Inst.Profile.EmblemID), PlayerManager.Inst.Profile.EmblemColor);

        foreach (var airshipPointer in escortPointers)
        {
            Airship escortShip = airshipPointer.GetShip();
            if (escortShip != null)
            {
                escortShip.airshipMaterial.SetEmblemTex(IconSpriteManager.Inst.GetEmblemTexture(PlayerManager.Inst.Profile.EmblemID), PlayerManager.Inst.Profile.EmblemColor);
            }
        }
    }
   
}
