// The scenes, which are not written: each scene name to the objects it holds, what Unity's loader gives a serialized field
// that no scene filled, and small tables of what the game's code fixes that a scene would hold (slots, components beside a
// script, values of the object behind a field, prefab lists). A script missing from the build is skipped with a log line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Host
{
    public static class Scenes
    {
        // "A+B" puts components A and B on one object; "P/C" puts an object with C under the object of P ("P/X/Y/C" under
        // its child X/Y); "N=A+B" names the object N ("N=" an object with none); "A#T" tags A's object T;
        // "!A" adds A disabled (its code enables it).
        public static readonly Dictionary<string, string[]> Table = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            ["LanguageSelection"] = new[] { "LanguageSelectionMenu" },
            ["PersistenceScene"] = new[]
            {
                "SceneController", "PersistencePanel+Canvas", "PreCutsceneController", "PlayerManager+PlayerAirship+PlayerAnimation+TweenPositionAnimation+!PlayerInputController", "HomeNationPanel",
                "GameDataCenter", "PlayerDataCenter", "WorldDataCenter", "RecordDataCenter", "AccountDataCenter",
                "GameDataCenter/AirframesManager", "GameDataCenter/DLCDataManager", "GameDataCenter/FleetDataManager", "GameDataCenter/GameItemManager",
                "GameDataCenter/HarvestDataManager", "GameDataCenter/LandscapeDataManager", "GameDataCenter/LootListDataManager", "GameDataCenter/MerchantManager",
                "GameDataCenter/NarrativeDataManager", "GameDataCenter/OfficerActiveSkillsDataManager", "GameDataCenter/OfficerDataManager",
                "GameDataCenter/OfficerPassiveSkillsDataManager", "GameDataCenter/OfficerSaveDefaultDataManager", "GameDataCenter/OfficerSaveNPCDataManager",
                "GameDataCenter/OfficerVisualDataManager", "GameDataCenter/ParasiteFighterDataManager", "GameDataCenter/PortsTravelDataManager",
                "GameDataCenter/ProductionFacilityDataManager", "GameDataCenter/ProjectilesDataManager", "GameDataCenter/QuestListDataManager",
                "GameDataCenter/RandomEncounterDataManager", "GameDataCenter/RecipeDataManager", "GameDataCenter/ScriptedEncounterDataManager",
                "GameDataCenter/ShipDefaultDataManager", "GameDataCenter/ShipPartDataManager", "GameDataCenter/ShipPartLayoutDataManager",
                "GameDataCenter/StoreManager", "GameDataCenter/StoryLineManager", "GameDataCenter/SupplyStationDataManager", "GameDataCenter/AchievementDatabase",
                "WorldDataCenter/IndustryWorldManager", "WorldDataCenter/ItemWorldManager", "WorldDataCenter/MerchantWorldManager",
                "WorldDataCenter/OfficerWorldManager", "WorldDataCenter/ShipWorldManager", "WorldDataCenter/PartWorldManager",
                "RecordDataCenter/TransactionRecordManager",
                "SoundManager", "CameraManager", "CameraManager/CombinedCamaraRig=!TravelCamera+!PortCamera+!BattleCamera",
                "CameraManager/CombinedCamaraRig/Pivot/MasterCamera=Camera+CameraPostProcessAutoFocus+Volume+connectSuntoFullVolumeCloudsURP#MainCamera", "InputSystemManager+PlayerInput", "EventSystem+InputSystemUIInputModule", "DebugConsoleManager", "ServerTime", "TimeOfDay", "LocalizationManager",
                "NarrativeManager", "TimelineManager", "QuestManager", "QuestLogManager", "DLCManager", "AirshipStoreManager", "ObjectivePanel",
                "AchievementsManager", "ItemTrackingManager", "IndustryProductionManager", "OfficersManager", "IconSpriteManager", "PartManager",
                "AirshipManager", "OfficerSkillManager", "GameOverManager", "KillFeedManager", "FloatingTextManager", "ShipControllerCanvas",
                "GlobalUiVisibilityManager", "GlobalTooltipPanel", "DebugCanvas", "VisualEffectManager", "AINavManager",
                "GameMenuEvents", "FiringArcManager",
                "ProjectilesManager", // the pools' projectiles and fighters, and the part panel's fighter turn rate in port and shipyard alike
                "WorldOriginManager", // the floating origin of travel and battle alike, there before the player's ship registers with it
            },
            ["MAINMENU"] = new[] { "MainMenuController", "ApplicationManager", "CareerProfileCreation", "CareerProfileCreation/BackgroundCareerPanel", "CareerProfileCreation/StartingConfigurationPanel", "CareerProfileCreation/StartingInventoryPanel" },
            ["TRAVEL"] = new[] { "TravelController", "EncounterManager", "PortManager", "LocationPointsManager", "LandscapeManager", "ObjectPoolManager",
                "IslandsSpawner", "CloudStack" }, // the spawner's islands, whose surface clones join the cloud stack,
            ["PORT"] = new[] { "PortController" },
            ["BATTLE"] = new[] { "BattleController", "GameManager", "AIManager", "BulletPoolManager", "OfficerSkillManager" },
            ["PVPMenu"] = new[] { "PVPMenuController" },
            ["PVP"] = new[] { "PVPController", "PVPBattleManager", "AIManager", "NetworkBulletPoolManager", "OfficerSkillManager" },
            ["Tutorial_Combat"] = new[] { "TutorialCombatController", "GameManager", "AIManager", "BulletPoolManager", "OfficerSkillManager" },
            ["Tutorial_Shipyard"] = new[] { "TutorialShipyardController" },
            ["Shipyard"] = new[] { "ShipEditorManager", "BulletPoolManager" }, // the pool its test drive fires from where no BATTLE is loaded (a continued career)
            ["ShipyardLoadout"] = new[] { "ShipEditorLoadoutManager", "BulletPoolManager" }, // the pool its test drive fires from (the PvP menu loads no BATTLE)
            ["DriveSimulator"] = new[] { "DriveSimulatorManager" },
            // The content tools, opened alone in the editor: no SceneController; of the persistence scene, what the tools' shared UI
            // reads: the player's data (the places tool's entries and panels, the part inventory) and the persistent canvas (popups, part panel).
            ["UserShipEditorStandAlone"] = new[]
            {
                "GameDataCenter", "GameDataCenter/AirframesManager", "GameDataCenter/FleetDataManager", "GameDataCenter/GameItemManager",
                "GameDataCenter/HarvestDataManager", "GameDataCenter/LootListDataManager", "GameDataCenter/OfficerDataManager", "GameDataCenter/OfficerSaveNPCDataManager",
                "GameDataCenter/OfficerVisualDataManager", "GameDataCenter/PortsTravelDataManager", "GameDataCenter/RandomEncounterDataManager",
                "GameDataCenter/ScriptedEncounterDataManager", "GameDataCenter/ShipDefaultDataManager", "GameDataCenter/ShipPartDataManager",
                "GameDataCenter/ShipPartLayoutDataManager", "GameDataCenter/ProjectilesDataManager", "GameDataCenter/ParasiteFighterDataManager",
                "GameDataCenter/OfficerActiveSkillsDataManager", "GameDataCenter/OfficerPassiveSkillsDataManager", "GameDataCenter/AchievementDatabase",
                "GameDataCenter/StoryLineManager", "GameDataCenter/OfficerSaveDefaultDataManager", "GameDataCenter/NarrativeDataManager",
                "WorldDataCenter", "WorldDataCenter/ItemWorldManager", "WorldDataCenter/OfficerWorldManager", "WorldDataCenter/MerchantWorldManager",
                "WorldDataCenter/IndustryWorldManager", "IndustryProductionManager", "PlayerDataCenter", "RecordDataCenter", "RecordDataCenter/TransactionRecordManager",
                "AccountDataCenter", "PlayerManager+PlayerAirship", "SoundManager", "CameraManager",
                "CameraManager/CombinedCamaraRig/Pivot/MasterCamera=Camera+CameraPostProcessAutoFocus+Volume+connectSuntoFullVolumeCloudsURP#MainCamera", "InputSystemManager", "DebugConsoleManager",
                "LocalizationManager", "IconSpriteManager", "PartManager", "AirshipManager", "AIManager", "ServerTime", "ItemTrackingManager", "OfficersManager", "OfficerSkillManager", "FloatingTextManager",
                "GlobalUiVisibilityManager", "GlobalTooltipPanel", "TimeOfDay", "PersistencePanel",
                "ContentCreationManager", "ManagePlayerTool", "ManageAirShipTool", "ManageAirShipTool/ShipEditorStandAloneManager",
                "ShipEditorStandAloneManager/AirframeDataPanel", "ManageAirShipTool/FleetEditor", "ManageAirShipTool/AIEditor", "ManagePlacesTool",
                "ManagePlacesTool/WorldMapEditor",
            },
            // The terrain test bed named in MapGeneratorManager.Init: no PlayerManager, a "PlayerShip" and the main camera.
            // The procedural island: its height and moisture generators (wired in Listeners), the terrain two levels under the island
            // (TerrainGenerator.Generate takes the island as its parent's parent), the trees.
            ["ProceduralIsland"] = new[] { "ProceduralIsland", "ProceduralIsland/Terrain/TerrainGenerator", "ProceduralIsland/TreeGeneratorFromMoistureMap" },
            // The port preview: the main camera under a rotation pivot under a position pivot (PortPreviewManager.Start).
            ["PortPreview"] = new[] { "PortPreviewManager", "camPos=", "camPos/camRot/Main Camera=Camera#MainCamera" },
            ["TestRiverGenerator"] = new[] { "TestRiverGenerator" },
            // The airship rigging test bed: the test ship (its player mode takes the keys) and the camera following it.
            ["TestAirshipRigging"] = new[] { "TestAirshipRigging", "DebugConsoleManager", "LocalizationManager", "Main Camera=Camera+TestCameraFollow#MainCamera" },
            // The effects test bed: a button per explosion and per projectile of the table, fired from the bullet pool.
            ["TestVfxComponent"] = new[] { "SceneController", "GameDataCenter", "GameDataCenter/ProjectilesDataManager", "VisualEffectManager", "BulletPoolManager", "ProjectilesManager",
                "TestVfxComponent", "Main Camera=Camera#MainCamera" },
            // The camera test bed: the rig (AbstractCamera.Init takes the camera's parent as its pivot) and the test ship.
            ["TestBedCamera"] = new[] { "TestBedCamera+Animator", "TestBedCamera/Pivot/Main Camera=Camera#MainCamera" },
            ["worldGenTest"] = new[] { "MapGeneratorManager+RasterGeometries", "PlayerShip=TestMove+Rigidbody", "CameraManager", "Main Camera=Camera#MainCamera" },
            // The other test beds, each its script with what it reads: a body pushed by the arrow keys, an object following the
            // mouse in front of the camera, a bar set to random values by Space, damage groups added by Enter, a body landing on
            // a floor, a projectile flying into a target, an island built from its maps.
            ["TestPhysic"] = new[] { "TestPhysic" },
            ["TestParticleMovement"] = new[] { "TestParticleMovement" },
            ["TestMouseFollow"] = new[] { "TestMouseFollow", "Main Camera=Camera#MainCamera" },
            ["TestUiBar"] = new[] { "TestUiBar" },
            ["TestModuleGroup"] = new[] { "TestModuleGroup" },
            ["TestParticleImpact"] = new[] { "TestParticleImpact+BoxCollider+Rigidbody", "Floor=BoxCollider" },
            ["TestProjectilesMove"] = new[] { "TestProjectilesMove+SphereCollider+Rigidbody", "Target=BoxCollider" },
            ["TestIslandLocationPoint"] = new[] { "TestIslandLocationPoint" },
        };

        // Arrays and lists the code indexes by an enum, one slot per value (TYPE.field -> the enum), or by a fixed count of its
        // own (-> the count), or by the keys of a class of constants (-> the class; each entry's "key" is one): a scene holds an
        // object in each slot; or objects the scene holds elsewhere (-> their paths from another of the holder's fields, each
        // slot the component there or the one its script points at); or the game objects of another of the holder's arrays, slot
        // for slot (-> its name).
        public static readonly Dictionary<string, object> Slots = new Dictionary<string, object>
        {
            ["KeyBindingPanel.bindingUiTransitions"] = typeof(KeyBindingPanel.KeyBindingTab),
            ["DefaultKeyBindingPanel.bindingUi"] = typeof(DefaultKeyBindingPanel.KeyBindingTab),
            ["DefaultKeyBindingPanel.dotToggles"] = typeof(DefaultKeyBindingPanel.KeyBindingTab),
            ["CareerProfileCreation.nationStarterShipSlots"] = typeof(StarterShipBlueprintVisualize.Nation),
            ["CareerProfileCreation.nationStarterShipNames"] = typeof(StarterShipBlueprintVisualize.Nation),
            ["CareerProfileCreation.nationToggles"] = typeof(StarterShipBlueprintVisualize.Nation),
            ["CareerProfileCreation.nationVideoPath"] = typeof(StarterShipBlueprintVisualize.Nation),
            ["CareerProfileCreation.nationalityTextList"] = typeof(StarterShipBlueprintVisualize.Nation),
            ["CareerProfileCreation.nationalityEmblemSpriteList"] = typeof(StarterShipBlueprintVisualize.Nation),
            ["CareerProfileCreation.nationalityFlagSpriteList"] = typeof(StarterShipBlueprintVisualize.Nation),
            ["CareerProfileCreation.nationalityShipSpriteList"] = typeof(StarterShipBlueprintVisualize.Nation),
            ["CareerProfileCreation.careerBgToggles"] = 3, // careers 0 to 2 (OnCareerBgChanged, SwitchTab)
            ["CareerProfileCreation.careerBgTextList"] = 3,
            ["ShipSlot.colorBGSprite"] = typeof(AirframeClass),
            ["WorldMapModule.mapMarkerTypeSetting"] = typeof(MapMarkerTypeKeys), // "each must match the asset key it is looked up with"
            ["TravelFleetPanel.shipFleetSlotToggles"] = typeof(ShipSelectedMode), // "a slot for every such value"
            ["ShipIndicatorController.engagementLineArray"] = (int)Airship.AirshipType.LENGTH, // a line per fleet ship
            ["LocationInformation.portFacilityIcons"] = 6, // "at most six facility icons are shown"
            ["InteractionLocationHeader.portFacilityIcons"] = 6, // "there are at most six slots"
            ["ItemTrackingLocationSorting.sellLocations"] = 3, // rows per page ("7 entries over 3 rows gives 2")
            ["ItemTrackingLocationSorting.buyLocations"] = 3,
            ["OfficerListPanel.OfficerLabels"] = 6, // "the first officer on a page is page * 6"
            ["OfficerCareerTab.skillTrays"] = 10, // levels 1 to 10, level i in slot i - 1
            ["OfficerCareerSkillTray.activeSkillIcons"] = 5, // "at least five icons of each kind"
            ["OfficerCareerSkillTray.passiveSkillIcons"] = 5,
            ["OfficerCareerSkillTray.activeLinePoses"] = 5, // a line's anchor per icon slot
            ["OfficerCareerSkillTray.passiveLinePoses"] = 5,
            ["OfficerHoverDetailPanel.activeSkillIcons"] = 5, // "five icon slots per kind"
            ["OfficerHoverDetailPanel.passiveSkillIcons"] = 5,
            ["OfficerHoverDetailPanel.activeSkillGrp"] = "activeSkillIcons", // a kind's icons, shown and hidden together
            ["OfficerHoverDetailPanel.passiveSkillGrp"] = "passiveSkillIcons",
            ["QuestLogPanel.QuestLogTabs"] = 5, // "11 entries with 5 tabs gives (11-1)/5 = 2"
            ["SaveLoadPanel.detailShipSlot"] = (int)Airship.AirshipType.LENGTH, // the flagship and two escorts
            ["ProductionFacilityPanel.hideObjects"] = 1, // the order controls, hidden while the facility needs an upgrade
            ["ShipTransferPanel.locations"] = 10, // maxSlotPerPage
            ["SaveLoadSlot.badgeImageLibrary"] = Enum.GetValues(typeof(StarterShipBlueprintVisualize.Nation)).Length * 3, // a badge per nation and career (3 careers)
            ["TradingItemButton.shipColorBG"] = typeof(AirframeClass),
            ["MerchantPlayerOfferSection.locationFilterTab"] = typeof(MerchantPlayerOfferFilter),
            ["MerchantPlayerOfferSection.filterBG"] = typeof(MerchantPlayerOfferFilter),
            ["MerchantPlayerOfferSection.subFilterTabGrp"] = typeof(MerchantPlayerOfferFilter),
            ["MerchantPlayerOfferSection.defaultSubFilterTab"] = typeof(MerchantPlayerOfferFilter),
            ["ShipInformationPopup.gridCycleSprites"] = typeof(ShipGridPanel.GridDisplayMode), // "at least as long as gridCycleGridDisplayMode"
            ["ShipInformationPopup.gridCyclePresetWording"] = typeof(ShipGridPanel.GridDisplayMode),
            ["BaseTutorialController.tutorialActionText"] = 3, // a row per action of a lesson's step (at most three in the shipped lessons)
            ["BaseTutorialController.tutorialCheckMarkAnim"] = 3,
            ["HowToPlayPanel.tabGrpList"] = 3, // the pages' tabs (Under)
            ["HowToPlayPanel.tabToggleList"] = 3,
            ["HowToPlayPanel.defaultToggleInTabList"] = new[] { "contentGrp/011", "contentGrp/111", "contentGrp/211" }, // each tab's first page's toggle
            ["ShipBattlePanel.commandImageIcons"] = 8, // escort commands' icons 0 to 6, 7 the default
            ["ShipBattlePanel.playerPresetToggles"] = 5, // the firing-chain presets I to V (the preset keys' 0 to 4)
            ["FiringChainWithDetailPanel.presetToggles"] = 5, // "presetIndex must be 0 to 4"
            ["FiringChainGroup.firingChainToggles"] = 16, // a toggle per side and chain kind (their values in Set)
            ["FiringChainWithDetailPanel.firingChainWithDetailToggles"] = 4, // a toggle per chain kind of the shown side
            ["TravelShipSlot.commandImageIcons"] = 8, // the same icons on an escort's travel slot
            ["WorldmapQuestLogGroup.tabs"] = 6, // "at most six tracked quests are shown"
            ["PortEncounterDetailPanel.portFacilityIcons"] = 6, // "the inspector needs at least six entries"
            ["FleetEncounterDetailPanel.shipIcons"] = (int)Airship.AirshipType.LENGTH, // a slot per fleet ship
            ["FleetEncounterDetailPanel.lootItemIcons"] = 4, // a row of the loot list's display items
            ["HarvestEncounterDetailPanel.lootItemIcons"] = 4,
            ["ShipControllerCanvas.modes"] = 5, // speed colour modes 1 to 5
            ["SceneBGM.bgmWwiseEvents"] = 2, // travel's calm (0) and hostile (1) tracks
            ["MatchLobbyPanel.playerTeams"] = 2, // the white and black teams (TeamIndex 0 or not)
            ["LobbyTeamPanel.playerFleetPanels"] = (int)PVPGameSettings.MAX_SHIPS, // a slot per player in a team
            ["PvpNameIndicator.factionSprites"] = 2, // a team's (PVPAirship.TeamIndex)
            ["PvpNameIndicator.factionColors"] = 2,
            ["BattleResultPanel.playerNames"] = 2, // a team's (the factions' order)
            ["BattleResultPanel.winnerGraphics"] = 2,
            ["BattleResultPanel.fleetBattleStats"] = 2,
            ["FleetBattleStat.shipRectTransfroms"] = (int)PVPGameSettings.MAX_SHIPS, // a row per ship of the team
            ["FleetBattleStat.shipIcons"] = (int)PVPGameSettings.MAX_SHIPS,
            ["FleetBattleStat.shipNameTexts"] = (int)PVPGameSettings.MAX_SHIPS,
            ["FleetBattleStat.killDeathTexts"] = (int)PVPGameSettings.MAX_SHIPS,
            ["FleetBattleStat.damageTexts"] = (int)PVPGameSettings.MAX_SHIPS,
            ["FleetBattleStat.topDamageTexts"] = (int)PVPGameSettings.MAX_SHIPS,
            ["FleetBattleStat.damageTakeTexts"] = (int)PVPGameSettings.MAX_SHIPS,
            ["PVPMap.FactionSpawnPoints"] = 2, // the white and black teams' points (PVPAirship.TeamIndex)
            ["PVPFactionSpawnPoints.Teams"] = (int)PVPGameSettings.MAX_SHIPS, // a point per slot of the team
            ["FiringChainWithDetailPanel.orientationToggles"] = typeof(OrientationTypes), // "ordered like OrientationTypes"
            ["MapGeneratorManager.detailLevels"] = 1, // one detail level at least (CalculateTerrainLOD)
            ["BackgroundCareerPanel.itemToggles_Combatant"] = 4, // a career's items, at most 4 (AddItem)
            ["BackgroundCareerPanel.itemToggles_Logistician"] = 4,
            ["BackgroundCareerPanel.itemToggles_Industrialist"] = 4,
            ["WorldMapEditor.locationData"] = 55, // the data panel's rows, 0 to 54 (ShowPortData, ShowScriptedEncounterData...)
            ["BattleUiController.enemyPanels"] = (int)Airship.AirshipType.LENGTH, // a panel per enemy fleet ship
            ["BattleUiController.allyPanels"] = (int)Airship.AirshipType.LENGTH - 1, // a panel per escort
            ["TeamIndicatorPrefab.allySpr"] = (int)Airship.AirshipType.LENGTH, // a sprite per fleet index
            ["TeamIndicatorPrefab.enemySpr"] = (int)Airship.AirshipType.LENGTH,
            ["InGameBattleResultPanel.playerShipBattleResultRows"] = (int)Airship.AirshipType.LENGTH, // a row per fleet ship
            ["InGameBattleResultPanel.enemyShipBattleResultRows"] = (int)Airship.AirshipType.LENGTH,
            ["SpoilOfWarPanel.playerShipPageNavObjects"] = 2, // the previous and next page buttons
            ["SpoilOfWarPanel.enemyShipPageNavObjects"] = 2,
            ["SurrenderChangePanel.playerCargoPageNavObjects"] = 2, // the previous and next page buttons
            ["SurrenderChangePanel.lootPageNavObjects"] = 2,
            ["DriveSimulatorManager.spawnPoints"] = 1, // a point per dummy ship (dummyShipIds in Values)
        };

        // Fields that hold a prefab the code instantiates, though not named as one (TYPE.field).
        public static readonly HashSet<string> Prefabs = new HashSet<string> { "NarrativeManager.SpeechBubble" };

        // Lists the scene fills with its own roots of the element type, where the code finds one of each there (TYPE.field).
        public static readonly HashSet<string> RootLists = new HashSet<string> { "CameraManager.cameraObjects" };

        // Lists of prefabs a field holds (TYPE.field -> for each prefab, "COMPONENT TYPE;" if not the element type, then the values
        // of its root component as in Set), where the game's data or code names them: one airship per airframe prefab id in the
        // airframe table; a part prefab per part type (its first is used), the weapons' one per ProjectileTypes value.
        public static readonly Dictionary<string, string[]> PrefabLists = new Dictionary<string, string[]>
        {
            ["AirshipManager.airships"] = new[] { "prefabId=StarterFrigate;layer=Shuttle" }, // on the layer the weapons cast for
            ["PartManager.PrefabCommandParts"] = new[] { "CommandPart" },
            ["PartManager.PrefabEngineParts"] = new[] { "EnginePart" },
            ["PartManager.PrefabPowerPlantParts"] = new[] { "PowerPlantPart" },
            ["PartManager.PrefabStorageParts"] = new[] { "StoragePart" },
            ["PartManager.PrefabProtectionParts"] = new[] { "ProtectionPart" },
            ["PartManager.PrefabRiderBayParts"] = new[] { "RiderBayPart" },
            ["PartManager.PrefabUtilityParts"] = new[] { "BaseExplosionPart" }, // a utility part adds no stats of its own kind
            ["IslandsSpawner.islandPrefabs"] = new[] { "IslandLocationPoint" },
            ["PartManager.PrefabWeaponParts"] = new[] { "WeaponPart", "HomingMissileWeaponPart", "LanceBeamWeaponPart", "BeamWeaponPart", "MineWeaponPart" },
            ["PVPController.map"] = new[] { "" }, // map 0, the settings' default
            ["ProjectilesManager.PrefabBulletProjectiles"] = new[] { "RegularProjectile" },
            ["ProjectilesManager.PrefabMissileProjectiles"] = new[] { "HomingProjectile" },
            ["ProjectilesManager.PrefabLanceProjectiles"] = new[] { "LanceBeamProjectile" },
            ["ProjectilesManager.PrefabBeamProjectiles"] = new[] { "BeamProjectile" },
            ["ProjectilesManager.PrefabMineProjectiles"] = new[] { "MineProjectile" },
            ["GameManager.balloonPrefabs"] = new[] { "", "", "", "", "" }, // a loot balloon per ItemRarities value
            ["ProjectilesManager.PrefabParasiteFighters"] = new[] { "ParasiteFighter" }, // fighter row 0's prefab (PrefabID)
        };

        // Prefab files under Resources (their path -> the root's components, "A+B"), where the code takes a component from the
        // object it loads: the port island each port's streaming assets name.
        public static readonly Dictionary<string, string> ResourcePrefabs = new Dictionary<string, string>
        {
            ["Ports/PF_PortAsset_StarterPort"] = "PortIsland",
            ["Ports/PF_PortAsset_Outpost"] = "PortIsland",
            ["Harvestable/PF_Shipwreck"] = "Shipwreck", // the harvest site's wreck (harvest row 0)
        };

        // Values a scene gives the object behind a field (HOLDER TYPE.field -> "field=value;..." (an asset field's value is its
        // path under Resources (an asset list's, their paths separated by ","), else names a blank asset or is its type's default; an input action reference's is MAP/ACTION of
        // the action asset; "a.b=value" sets b of the object behind a), "active=false" for an object the scene keeps inactive until the holder's code
        // shows it, "+TYPE" for a component beside it (the values after it are its own), "CHILD/+TYPE" for one on a child (CHILD a path; likewise), "under=holder" for an object
        // under the holder's (its code reaches its parent; "under=holder/PATH" under the holder's child at PATH; "at=holder/PATH" for that child itself), "none" for a field the scene leaves empty (its code checks for null; "field=none" one of the object's),
        // "row=NAME" for a template kept in the scene in a row of
        // that name under the holder (below); "group=PATH" for a toggle of the toggle group on the holder's child at PATH, under it;
        // "layer=NAME" its object's layer, "subEmitters=N" a particle system's sub-emitters, "mesh=X,Y,Z" a model's renderer with a
        // mesh of that size around its object (the box the code measures a ship by); a leading "TYPE;" gives an abstract
        // field its concrete type; "HOLDER TYPE.field[KEY]" is the field in one keyed slot only ("[N]" in that slot of every outer slot too), "SCENE:HOLDER TYPE.field" in one
        // scene only), where the holder's code fixes them; or a root component of the scenes (TYPE -> "field=value;...", "active=false"
        // for its object kept inactive at load; "SCENE:TYPE" in one scene only), or one beside a script (SCRIPT+TYPE).
        public static readonly Dictionary<string, string> Set = new Dictionary<string, string>
        {
            ["WorldMap.mapModule"] = "mapMode=VoyagePlanner",
            ["Tutorial_Combat:ShipBattlePanel.cargoStorageText"] = "none", // a tutorial's player has no cargo (the panel's code checks)
            ["Tutorial_Shipyard:ShipEditorTutorialManager.testDriveButton"] = "active=false", // the lesson has no test drive (no port or PvP menu to set one up)
            ["Minimap.mapModule"] = "mapMode=Minimap",
            ["WorldMapEditor.mapModule"] = "mapMode=VoyagePlanner", // the world map's (Same)
            ["TimelineManager.cinematicDummyShip"] = "active=false",
            ["CareerProfileCreation.careerBgToggles"] = "+Animator", // Select/Deselect triggers
            ["LanguageSelectionMenu.languageTogglePrefab"] = "+Toggle;+TextMeshProUGUI",
            ["PlayerAirship.shipIndicatorPrefab"] = "+ShipIndicatorController",
            ["PlayerAirship.shipLocationIndicatorPrefab"] = "+ShipLocationIndicator",
            ["PVPAirship.shipIndicatorPrefab"] = "+ShipIndicatorController",
            ["PVP:ShipBattlePanel.cargoStorageText"] = "none", // no cargo in PvP (the count reads the campaign's profile)
            ["DriveSimulator:ShipBattlePanel.cargoStorageText"] = "none", // nor in a test drive (the PvP loadout's may have no campaign profile)
            // The player's ship panels: the flagship's in battle (given no ship id, so no mine or direct-fire toggle, whose listeners
            // read it), the escorts' and the travel fleet panel's; an enemy's has none of the player's toggles.
            ["BattleUiController.playerPanel"] = "isPlayerShip=true;isFlagShip=true;mineToggle=none;directWeaponToggle=none",
            ["BattleUiController.allyPanels"] = "isPlayerShip=true",
            ["TravelFleetPanel.currentShipPanel"] = "isPlayerShip=true",
            ["BattleUiController.enemyPanels"] = "riderbayToggle=none;mineToggle=none;repairToggle=none;usingShieldToggle=none",
            ["ShipBattlePanel.riderbayToggle"] = "under=holder;m_IsOn=true", // a panel's toggles sit on it (the rider bay's on, as the editor makes one)
            ["ShipBattlePanel.mineToggle"] = "under=holder",
            ["ShipBattlePanel.directWeaponToggle"] = "under=holder",
            ["ShipBattlePanel.repairToggle"] = "under=holder",
            ["ShipBattlePanel.usingShieldToggle"] = "under=holder",
            ["ShipBattlePanel.commandListToggle"] = "under=holder",
            ["TravelShipSlot.commandListToggle"] = "under=holder", // an escort's travel slot's too
            // The firing chains: a player's panel's group (in battle mode) and the shipyard's, beside its toggle per chain kind of the
            // side shown; a group's toggle per side and chain kind.
            ["ShipBattlePanel.playerFiringChain"] = "under=holder",
            ["TRAVEL:ShipBattlePanel.playerFiringChain"] = "under=holder;active=false", // the fleet panel's, hidden in travel (its code skips a hidden group)
            ["PORT:ShipBattlePanel.playerFiringChain"] = "under=holder;active=false", // and in port (bound again as the shipyard closes)
            ["ShipBattlePanel.playerPresetToggles"] = "group=Presets", // one preset on at a time, preset I at load
            ["ShipBattlePanel.playerPresetToggles[0]"] = "group=Presets;m_IsOn=true",
            ["FiringChainWithDetailPanel.presetToggles"] = "group=Presets",
            ["FiringChainWithDetailPanel.presetToggles[0]"] = "group=Presets;m_IsOn=true",
            ["FiringChainWithDetailPanel.firingChainGroup"] = "mode=ShipEditor;under=holder",
            ["FiringChainWithDetailToggle.toggle"] = "under=holder",
            ["FiringChainToggle.toggle"] = "under=holder",
            ["FiringChainWithDetailPanel.firingChainWithDetailToggles[0]"] = "firingChainType=DirectFire", ["FiringChainWithDetailPanel.firingChainWithDetailToggles[1]"] = "firingChainType=Missile",
            ["FiringChainWithDetailPanel.firingChainWithDetailToggles[2]"] = "firingChainType=Torpedo", ["FiringChainWithDetailPanel.firingChainWithDetailToggles[3]"] = "firingChainType=Mine",
            ["FiringChainGroup.firingChainToggles[0]"] = "under=holder;orientationType=Bow;firingChainType=DirectFire", ["FiringChainGroup.firingChainToggles[1]"] = "under=holder;orientationType=Bow;firingChainType=Missile",
            ["FiringChainGroup.firingChainToggles[2]"] = "under=holder;orientationType=Bow;firingChainType=Torpedo", ["FiringChainGroup.firingChainToggles[3]"] = "under=holder;orientationType=Bow;firingChainType=Mine",
            ["FiringChainGroup.firingChainToggles[4]"] = "under=holder;orientationType=Starboard;firingChainType=DirectFire", ["FiringChainGroup.firingChainToggles[5]"] = "under=holder;orientationType=Starboard;firingChainType=Missile",
            ["FiringChainGroup.firingChainToggles[6]"] = "under=holder;orientationType=Starboard;firingChainType=Torpedo", ["FiringChainGroup.firingChainToggles[7]"] = "under=holder;orientationType=Starboard;firingChainType=Mine",
            ["FiringChainGroup.firingChainToggles[8]"] = "under=holder;orientationType=Stern;firingChainType=DirectFire", ["FiringChainGroup.firingChainToggles[9]"] = "under=holder;orientationType=Stern;firingChainType=Missile",
            ["FiringChainGroup.firingChainToggles[10]"] = "under=holder;orientationType=Stern;firingChainType=Torpedo", ["FiringChainGroup.firingChainToggles[11]"] = "under=holder;orientationType=Stern;firingChainType=Mine",
            ["FiringChainGroup.firingChainToggles[12]"] = "under=holder;orientationType=Port;firingChainType=DirectFire", ["FiringChainGroup.firingChainToggles[13]"] = "under=holder;orientationType=Port;firingChainType=Missile",
            ["FiringChainGroup.firingChainToggles[14]"] = "under=holder;orientationType=Port;firingChainType=Torpedo", ["FiringChainGroup.firingChainToggles[15]"] = "under=holder;orientationType=Port;firingChainType=Mine",
            // The PvP map's spawn points, a point under each slot's object, where PVPController places ships with no map: on a
            // circle of 200 around the middle, the teams facing each other (GetSpawnPosition, GetSpawnRotation).
            ["PVPFactionSpawnPoints.Teams[0,0]"] = "position=173.2,0,-100;rotation=0,270,0;Point/+Transform",
            ["PVPFactionSpawnPoints.Teams[0,1]"] = "position=200,0,0;rotation=0,270,0;Point/+Transform",
            ["PVPFactionSpawnPoints.Teams[0,2]"] = "position=173.2,0,100;rotation=0,270,0;Point/+Transform",
            ["PVPFactionSpawnPoints.Teams[1,0]"] = "position=-173.2,0,100;rotation=0,90,0;Point/+Transform",
            ["PVPFactionSpawnPoints.Teams[1,1]"] = "position=-200,0,0;rotation=0,90,0;Point/+Transform",
            ["PVPFactionSpawnPoints.Teams[1,2]"] = "position=-173.2,0,-100;rotation=0,90,0;Point/+Transform",
            ["OfficerSkillTray.notifyUI"] = "ClearAbleNotifyUI", // the officer's level-up badge
            ["PortController.buildingButtonTemplate"] = "+ParentNotifyableUI", // a district's facilities notify through its button
            ["PortIsland.treeGenerator"] = "none", // the plainest port island grows no trees
            ["BeamProjectile.refWeaponPart"] = "none", // the beam's weapon sets it as it fires (its code checks)
            ["ShipsRosterPanel.officerTemplate"] = "+OfficerSlotButton", // a command part's officer slot
            ["OfficerHoverDetailPanel.activeSkillIcons"] = "under=holder", // the skill icons sit in the officer's hover panel
            ["OfficerHoverDetailPanel.passiveSkillIcons"] = "under=holder",
            ["QuestPanel.questDemandItemTemplate"] = "row=DemandRow;active=false", // cloned into its own row, which is cleared for each quest
            ["QuestPanel.questRewarditemTemplate"] = "row=RewardRow;active=false",
            ["QuestPanel.uiTransition"] = "visibleWhenStart=true", // shown with its facility panel; a delivery plays it out and in to the next quest
            ["QuestLogPanel.MSQToggle"] = "m_IsOn=true", // the journal's filters start on: every kind of quest item shows
            ["QuestLogPanel.OQToggle"] = "m_IsOn=true",
            ["QuestLogPanel.SAQToggle"] = "m_IsOn=true",
            ["QuestLogPanel.HTQPToggle"] = "m_IsOn=true",
            ["QuestLogPanel.LOQToggle"] = "m_IsOn=true",
            ["QuestLogPanel.GQToggle"] = "m_IsOn=true",
            ["MerchantPanel.tradingItemButtonTemplate"] = "isDetailActive=true", // the store's offers list their names and prices
            ["SaveLoadPanel.newSaveSlot"] = "+SaveLoadSlot;isNewSaveFileSlot=true", // the slot a new save goes to
            ["InGameSideSettingsPanel.saveGamePanel"] = "panelMode=Save",
            ["InGameSideSettingsPanel.loadGamePanel"] = "panelMode=Load",
            ["MainMenuController.loadGamePanel"] = "panelMode=Load",
            ["GameOverManager.loadGamePanel"] = "panelMode=Load",
            ["ShipSlotToggle.airframeSprite"] = "under=holder/Frame", // EnableFrameSprite shows or hides the group it sits in
            ["ProductionFacilityPanel.hideObjects"] = "at=holder/OrderControls", // the group the order buttons sit in
            ["ProductionFacilityPanel.placeOrderButton"] = "under=holder/OrderControls",
            ["ProductionFacilityPanel.inactivePlaceOrderButton"] = "under=holder/OrderControls",
            ["ShipEditorLoadoutManager.shipGridPanel"] = "+UiTransitionComponent", // its transition in as the editor starts
            ["ShipEditorManager.shipGridPanel"] = "+UiTransitionComponent",
            ["InventoryPanel.partGrpParent"] = "m_AllowSwitchOff=true", // a pick that is no part is unticked at once (ShipEditorManager's click delegate)
            ["DriveSimulatorManager.volCloudTransform"] = "+MeshRenderer", // the test drive's cloud layer, drawn in the transparent queue
            ["DriveSimulatorManager.spawnPoints"] = "position=0,0,300", // the dummy ahead of the ship, in its bow guns' arc
            ["FloatingTextManager.damageFloatingTextPrefab"] = "format={0};totalLifeDuration=1", // a hit's damage shown over the ship for a second
            ["ShipEditorTutorialManager.shipGridPanel"] = "+UiTransitionComponent",
            ["ShipStatusPanel.previewPartParent"] = "active=false", // holds a part only to read its stats
            ["ShipStatusGrp.previewPartParent"] = "active=false",
            ["KeyBindingPanel.bindingUiTransitions"] = "+ScrollRect", // each page scrolls (GetScrollRects)
            // The map markers' prefabs, by their key (MapMarkerTypeKeys): the location buttons, the pin's animator, a quest's guide, the range labels' text.
            ["MapMarkerTypeSetting.prefab[LocationButton_Port]"] = "+LocationPointButton",
            ["MapMarkerTypeSetting.prefab[LocationButton_Battle]"] = "+LocationPointButton",
            ["MapMarkerTypeSetting.prefab[Pin]"] = "+Animator",
            ["MapMarkerTypeSetting.prefab[QuestGuide]"] = "+QuestGuideLocation", // a quest's guide circle
            ["MapMarkerTypeSetting.prefab[MinimapPlayerRangeText0.5km]"] = "Text/+TextMeshProUGUI",
            ["MapMarkerTypeSetting.prefab[MinimapPlayerRangeText1km]"] = "Text/+TextMeshProUGUI",
            ["MapMarkerTypeSetting.prefab[MinimapPlayerRangeText2.5km]"] = "Text/+TextMeshProUGUI",
            ["TimelineManager.startSequenceGrp"] = "TimelineSubtitleText/+TextMeshProUGUI",
            ["CareerProfileCreation.nationVideoPlayer"] = "targetTexture=NationVideoTexture", // released when the page closes
            ["IndicatorLocationIcon.arrowRotationPivot"] = "+Image",
            ["IndicatorLocationIcon.quickInteractionAction"] = "m_Asset=InputActionAsset;m_ActionId=GeneralControl/QuickInteraction",
            ["LocationInformation.shipAmount"] = "Ship1/+Image;Ship2/+Image;Ship3/+Image;Ship4/+Image;Ship5/+Image", // one icon each for one to five ships
            ["ShipControllerCanvas.playerEndangerArrowTemplate"] = "+PlayerEndangerArrow",
            ["IconSpriteManager"] = "emblemSprites=IconSprites/Emblems;gridIconSprites=IconSprites/PartGridIcons;mapIconSprites=IconSprites/MapIcons", // the emblems a player profile picks from; a part size's icon, five sizes a row (GetGridIconByPartSize); a port's map icon and the quest guides' (a quest marker's button)
            ["UiBar.text"] = "under=holder", // a bar's value label
            ["InteractionLocationHeader.perkIconTemp"] = "under=holder/perkIcons", // the fleet's status icons are its parent's children (SetUpPerkIcon hides the rest)
            ["InteractionLocationHeader.shipAmountIcon"] = "under=holder/shipAmount", // the fleet's ship icons and count share a group (SetUpShipAmount)
            ["InteractionLocationHeader.shipAmountText"] = "under=holder/shipAmount",
            ["CameraManager.ssCamera"] = "targetTexture=ScreenshotTexture", // the autosave's screenshot reads its target
            // The ship's wave trails, two levels under it (they reach the AirshipVFX there); a wave prefab each.
            ["AirshipVFX.groupVFXForward"] = "under=holder/Waves",
            ["AirshipVFX.groupVFXBackward"] = "under=holder/Waves",
            ["ShipWaveParticleGroup.divergentWavePrefab"] = "+ParticleSystemRenderer;+DivergentWaveController",
            ["OptionGroupBar.slider"] = "m_MaxValue=100", // a setting's 0..100 (SetMinMaxValue's range; the audio defaults 100, 30, 60)
            ["Airship+Rigidbody"] = "drag=0.5;useGravity=false", // an airship's body floats; its drag as the airframe's (top speed is propulsion / drag)
            ["ParasiteFighter+Rigidbody"] = "drag=1;useGravity=false", // a fighter flies level; its top speed is propulsion / drag
            ["PlayerInput"] = "m_DefaultActionMap=UI", // the map InputSystemManager leaves on (UI, its E_UIKEY actions, the console's toggle)
            // The cameras' free controls, each as its input reaches it: zoom and orbit (in port and PvP, else over the ship-control
            // canvas), the focus's height and the focus stepped through the ships the battle adds.
            ["TravelCamera"] = "allowDolly=true;allowOrbit=true;allowPedestral=true;allowTargetSwitch=true",
            ["PortCamera"] = "allowDolly=true;allowOrbit=true;allowPedestral=true;allowTargetSwitch=true",
            ["BattleCamera"] = "allowDolly=true;allowOrbit=true;allowPedestral=true;allowTargetSwitch=true",
            ["ManagePlayerTool.startingConfigurationPanel"] = "+StartingConfigurationPanel", // each panel's Inst is used once its object is shown
            ["ManagePlayerTool.startingInventoryPanel"] = "+StartingInventoryPanel",
            ["ManagePlayerTool.homeNationPanel"] = "+HomeNationPanel",
            ["ManagePlayerTool.backgroundCareerPanel"] = "+BackgroundCareerPanel",
            ["StartingInventoryPanel.slotTemplate"] = "+Toggle;Image/+Image;ItemName/+TextMeshProUGUI;ItemShotName/+TextMeshProUGUI;LocationType/+TextMeshProUGUI",
            ["StartingInventoryPanel.itemSlotTemplate"] = "+Toggle;Image/+Image;ItemName/+TextMeshProUGUI;ItemShotName/+TextMeshProUGUI;Type/+TextMeshProUGUI",
            ["BackgroundCareerPanel.slotTemplate"] = "+Toggle;Image/+Image;ItemName/+TextMeshProUGUI;ItemShotName/+TextMeshProUGUI;LocationType/+TextMeshProUGUI",
            ["BackgroundCareerPanel.itemSlotTemplate"] = "+Toggle;Image/+Image;ItemName/+TextMeshProUGUI;ItemShotName/+TextMeshProUGUI;Type/+TextMeshProUGUI",
            ["HomeNationPanel.slotTemplate"] = "+Toggle;Image/+Image;ShipName/+TextMeshProUGUI;ShipAirframe/+TextMeshProUGUI",
            ["ShipEditorStandAloneManager.slotTemplate"] = "+Toggle;ShipId/+UnityEngine.UI.Text;FrameName/+UnityEngine.UI.Text;FrameId/+UnityEngine.UI.Text;Name/+UnityEngine.UI.Text;UsingFleet/+UnityEngine.UI.Text;IsError/+Toggle",
            ["ShipEditorStandAloneManager.frameSlotTemplate"] = "+Toggle;FrameId/+UnityEngine.UI.Text;PrefabId/+UnityEngine.UI.Text;Name/+UnityEngine.UI.Text;UsingShip/+UnityEngine.UI.Text",
            ["AirframeDataPanel.frameSlotTemplate"] = "+Toggle;FrameId/+UnityEngine.UI.Text;PrefabId/+UnityEngine.UI.Text;Name/+UnityEngine.UI.Text;UsingShip/+UnityEngine.UI.Text",
            ["AirframeDataPanel.prefabIDSlotTemplate"] = "+Toggle;Name/+UnityEngine.UI.Text",
            ["AirframeDataPanel.prefabIDSlotParent"] = "under=holder/PrefabIDPicker/Scroll View/Viewport", // a pick closes the picker three levels up
            ["ShipEditorStandAloneManager.indexText"] = "under=holder", // Start shows its parent
            ["RebindingButton.button"] = "under=holder", // its button and label sit under it (InitRebindingKey looks there when unset)
            ["RebindingButton.text"] = "under=holder",
            ["TutorialLessonPanel.selectToggle"] = "under=holder", // each lesson's toggles sit on its entry
            ["TutorialLessonPanel.completeToggle"] = "under=holder",
            ["FleetEditor.fleetSlotTemplate"] = "+Toggle;ID/+UnityEngine.UI.Text;FleetName/+UnityEngine.UI.Text;FlashShip/+UnityEngine.UI.Text;Escort1/+UnityEngine.UI.Text;Escort2/+UnityEngine.UI.Text;ThreatLv/+UnityEngine.UI.Text;FleetSpeed/+UnityEngine.UI.Text",
            ["FleetEditor.shipSlotTemplate"] = "ShipInfo/+Button;ShipInfo/ShipID/+TextMeshProUGUI;ShipInfo/ShipName/+TextMeshProUGUI;ShipInfo/ShipSize/+TextMeshProUGUI;AI/+Button;AI/AIType/+TextMeshProUGUI",
            ["FleetEditor.shipSelectionSlotTemplate"] = "+Toggle;ShipId/+UnityEngine.UI.Text;FrameName/+UnityEngine.UI.Text;FrameId/+UnityEngine.UI.Text;Name/+UnityEngine.UI.Text",
            ["FleetEditor.AISlotTemplate"] = "+Toggle;BehaviorText/+TextMeshProUGUI",
            ["AIEditor.aITypeStateSelectionSlotTemplate"] = "+Toggle;BehaviorName/+TextMeshProUGUI;UsingFleets/+TextMeshProUGUI",
            ["AIEditor.subStateSelectionSlotTemplate"] = "+Toggle;BehaviorName/+TextMeshProUGUI",
            ["AIEditor.actionSlotTemplate"] = "+Toggle;Name/+TextMeshProUGUI",
            ["AIEditor.transitionSlotTemplate"] = "+Toggle;DecisionButton/+Button;DecisionButton/Name/+TextMeshProUGUI;TrueStateButton/+Button;TrueStateButton/Name/+TextMeshProUGUI;FalseStateButton/+Button;FalseStateButton/Name/+TextMeshProUGUI",
            ["AIEditor.stateSelectionSlotTemplate"] = "+Toggle;BehaviorName/+TextMeshProUGUI",
            ["AIEditor.actionSelectionSlotTemplate"] = "+Toggle;BehaviorName/+TextMeshProUGUI",
            ["AIEditor.decisionSelectionSlotTemplate"] = "+Toggle;BehaviorName/+TextMeshProUGUI",
            ["WorldMapEditor.itemSlotTemplate"] = "+Toggle;Image/+Image;ItemName/+TextMeshProUGUI;ItemShotName/+TextMeshProUGUI",
            ["WorldMapEditor.conversationSlotTemplate"] = "+Toggle;ConversationId/+TextMeshProUGUI",
            ["BackgroundCareerPanel.itemToggles_Combatant"] = "highlightOnTracked=none", // the tool shows a career's items, tracked or not
            ["BackgroundCareerPanel.itemToggles_Logistician"] = "highlightOnTracked=none",
            ["BackgroundCareerPanel.itemToggles_Industrialist"] = "highlightOnTracked=none",
            ["ManagePlayerTool"] = "active=false", // the tools' objects are hidden at load, as ContentCreationManager.Start leaves them
            ["ManageAirShipTool"] = "active=false",
            ["ManagePlacesTool"] = "active=false",
            ["IslandsSpawner"] = "playerRadius=5;playerOuterRadius=6;islandRadius=1;scale=10", // scale as its comment gives it
            ["MapGeneratorManager"] = "worldGridSize=1024;resolution=128;groundHeight=400;updateInterval=1", // the sizes its comments give
            ["TerrainGenerator.surfaceScript"] = "none", // the island's surface clones belong to the travel scene's cloud stack
            ["TestRiverGenerator"] = "colorMapTexture=ProceduralGeneration/IslandColorMap", // an island (red above 0) of its resolution, 256 (FlattenColorArray, DrawTexture)
            ["MapGeneratorManager.heigthMapGenerator"] = "shapeSettings=ProceduralGeneration/HeightShape", // one noise layer, shifted per tile
            ["ProceduralIsland.heightMapGenerator"] = "resolution=128;shapeSettings=ProceduralGeneration/HeightShape",
            ["ProceduralIsland.moistureMapGenerator"] = "resolution=128",
            ["PortPreviewManager.portData"] = "fileName=Databox/GameDataCenter/ports_travel.json;selectedApplicationPath=1", // the ports table (SetupPort)
            ["TestVfxComponent.buttonTemplate"] = "Text/+UnityEngine.UI.Text",
            // The ship's model its first child, its body as the controller's top speed works it out (drag 1, mass 100), an airship's: no gravity.
            ["TestBedCamera.testShipObject"] = "+PlayerShipMovementController;Ship/+Rigidbody;mass=100;drag=1;useGravity=false",
            ["TestProjectilesMove"] = "position=0,0,-10", // ten units before its target, which it flies at
            ["TestProjectilesMove:Rigidbody"] = "useGravity=false",
            ["TestMove+Rigidbody"] = "useGravity=false", // the worldGenTest airship flies level
            ["TestParticleMovement+Rigidbody"] = "useGravity=false", // pushed on the level by the arrow keys' axes
            ["TestProjectilesMove.muzzlePrefab"] = "+ParticleSystem", // an effect lives for its particle system's duration
            ["TestProjectilesMove.hitPrefab"] = "+ParticleSystem",
            ["TestIslandLocationPoint.heightMapGenerator"] = "resolution=128;shapeSettings=ProceduralGeneration/HeightShape",
            ["TestIslandLocationPoint.moistureMapGenerator"] = "resolution=128",
            ["TestIslandLocationPoint.terrainGenerator"] = "under=holder/Top", // TerrainGenerator.Generate takes the island as its parent's parent
            ["TestIslandLocationPoint.bottomTerrainGenerator"] = "under=holder/Bottom",
            ["PersistencePanel.enemyOfficerTabsPanel"] = "speakerSide=Enemy", // the enemy officers' trays speak for the enemy side
            ["FiringArcManager.firingArcTemplate"] = "+FiringArcComponent;+MeshRenderer", // the arc drawn around each ship
            ["BoardingActionUI.boardingGaugePrefab"] = "+CanvasGroup", // the gauge over two ships in boarding range
            ["AirshipVFX.impactParticle"] = "subEmitters=2", // a hit's sparks (0) and a ramming's debris (1)
            ["Airship.shipModel"] = "mesh=8,4,10", // the frigate's hull around its part grid (4 by 5 cells of 2 units)
            ["GameManager"] = "spawnDistance=600", // the enemy's distance at the battle's start, within the guns' range
            // The travel AI of the player, its escorts and an encounter's patrol, the ships' AI states in battle and the officers' talents, which the skills name.
            ["AirshipManager"] = "cruiseState=PlayerAIBehavior/AirshipStates/CruiseState;escortCruiseState=PlayerAIBehavior/AirshipStates/EscortCruiseState;directPatrolState=PlayerAIBehavior/AirshipStates/DirectPatrolState;battleState=EnemyAIBehavior/AirshipStates/BattleState;orbitConversationState=EnemyAIBehavior/AirshipStates/OrbitConversationState;"
                + "surrenderedState=EnemyAIBehavior/AirshipStates/SurrenderedState;idleState=EnemyAIBehavior/AirshipStates/IdleState"
                + ";parasiteDefaultState=ParasiteAIBehavior/ParasiteDefaultState", // the fighters' AI, which their bay's launch sets
            ["PlayerAirship"] = "BattleState=EnemyAIBehavior/AirshipStates/BattleState",
            ["OfficersManager"] = "activeSkillActions=" + string.Join(",", new[] { "EngageAction", "DisengageAction", "FullAssaultAction", "EvasiveAssaultAction", "RetreatAction", "SternRakeAction", "OutmaneuverAction",
                "YieldTheHelmAction", "DefaultNoCaptainAction", "DefaultNoNavigatorThreeAction", "DefaultNoGunnerAction", "OnMyMarkAction", "BoardingAction", "RegroupAction", "EscortEvasionAction", "SurrenderAction",
                "FullEvasionAction", "FocusFireAction", "FireAtWillAction", "TargetGunsAction", "HoldFireAction", "TargetDriveAction", "HeedlessBarrageAction", "GunsOverloadAction", "ShieldTuningAction",
                "PartsSynthesisAction", "DriveOverclockAction", "ManaChannelingAction", "MixedPropellantAction", "EnchantHullAction", "PatchUpAction", "FuelOverloadAction", "UnpackingAction" }.Select(n => "EnemyAIBehavior/Actions/" + n)),
            ["SpeechBubbleComponent.messageText"] = "+TextTypingComponent",
            ["NarrativeManager.SpeechBubble"] = "+SpeechBubble", // the bubble pinned over a speaking ship in a conversation
        };

        // Design data a scene holds in a script's field (TYPE.field -> its value as JSON, as Unity serializes it; references
        // in it are filled as any other), where no code or data fixes it: the world map's plainest partial map and zoom levels.
        public static readonly Dictionary<string, string> Values = new Dictionary<string, string>
        {
            ["WorldMapModule.partialMapSetting"] = "[{key:'Sagson',mapSizeKm:{x:11025,y:8100},shard:{x:-56,y:-110}}]",
            ["WorldMapModule.zoomSetting"] = "[{key:'World',desiredPixelPerKm:0.01},{key:'Region',desiredPixelPerKm:0.1},{key:'Local',desiredPixelPerKm:1}]",
            ["WorldMapModule.defaultZoomSetting"] = "['World','Region','Local']", // a port's focus opens at level 2
            ["WorldMapModule.minimapZoomSetting"] = "['Local']",
            ["ShipInformationPopup.gridCycleGridDisplayMode"] = "['Parts','Grid']", // the grid button cycles through both views
            ["AirshipBoardingVFX.BoardingVFXStruct"] = "[{key:'Boarding',AksoundEvent:'',VFXquantity:1}]", // one effect the boarding pool plays
            ["DriveSimulatorManager.dummyShipIds"] = "[0]", // the test drive's target, the starter frigate of ship_default
            ["TweenPositionAnimation.curve"] = "{m_Keys:[{time:0,value:1}]}", // the fleet's move to the dock and back, whole at once: no timeline runs its timer
            ["TestPhysic.force"] = "10", // the push whose displacement it predicts
            ["TestProjectilesMove.speed"] = "20",
        };

        // Components a script's object carries in every scene, which its code (or a base class's) takes with GetComponent on its
        // own object and uses without a check (a component its [RequireComponent] names is added with it; an abstract one is
        // given here as the usual concrete type).
        public static readonly Dictionary<string, string[]> Beside = new Dictionary<string, string[]>
        {
            ["AbstractCamera"] = new[] { "Animator" },
            ["AbstractLocationPoint"] = new[] { "BoxCollider", "MoveAbleObject" },
            ["AbstractSettingPanel"] = new[] { "UiTransitionComponent" },
            ["Airship"] = new[] { "AirshipAnimation", "ShipSinking", "AirshipMaterialVariation", "ShipDecay", "AirshipBoardingVFX", "AirshipVFX" },
            ["AirshipAnimation"] = new[] { "Animator" },
            ["BarElement"] = new[] { "Canvas" },
            ["BaseAirship"] = new[] { "Rigidbody", "CapsuleCollider" }, // its body, whose radius and height a returning fighter lands by
            ["BoardingGaugeObj"] = new[] { "CanvasGroup" },
            ["BoidSpawner"] = new[] { "Flock" },
            ["BulkTransactionPopup"] = new[] { "UiTransitionComponent" },
            ["ButtonSoundComponent"] = new[] { "Button" },
            ["CameraMove"] = new[] { "Camera" },
            ["CameraPostProcessAutoFocus"] = new[] { "Volume" },
            ["Canopy"] = new[] { "MeshRenderer", "MeshFilter" },
            ["CloudParameterChange"] = new[] { "MeshRenderer" },
            ["DivergentWaveController"] = new[] { "ParticleSystem", "ParticleSystemRenderer" },
            ["FiringArcComponent"] = new[] { "MeshRenderer" },
            ["Flock"] = new[] { "BoidSpawner" },
            ["GenericProjectile"] = new[] { "BoxCollider", "Rigidbody" },
            ["GizmoGenerator"] = new[] { "MapGeneratorManager" },
            ["InteractionLocationHeader"] = new[] { "Canvas", "UiTransitionComponent" },
            ["IslandSurfaceClone"] = new[] { "MeshFilter" },
            ["LocationDetailPanel"] = new[] { "Canvas" },
            ["MessagePanel"] = new[] { "UiTransitionComponent", "CurveAnimatedComponent" },
            ["OfficerTabsPanel"] = new[] { "UiTransitionComponent" },
            ["ParasiteFighter"] = new[] { "CapsuleCollider", "Rigidbody" },
            ["PersistencePanel"] = new[]
            {
                "Canvas", "ForceAspectRatioContainer/TopPanel/TopBar/UiTransitionComponent", "ForceAspectRatioContainer/HowToPlayPanel/TopBar/UiTransitionComponent",
                "ForceAspectRatioContainer/ActivityPanel/UiTransitionComponent",
            },
            ["PursueRangeController"] = new[] { "PursueRingImage" },
            ["ShipEditorLoadoutManager"] = new[] { "Canvas" },
            ["ShipEditorManager"] = new[] { "Canvas" },
            ["ShipEditorTutorialManager"] = new[] { "Canvas" },
            ["SpeakerPortrait"] = new[] { "UiTransitionComponent" },
            ["TestAirshipRigging"] = new[] { "Airship", "ShipDecay" },
            ["TestMove"] = new[] { "Rigidbody" },
            ["TestParticleMovement"] = new[] { "Rigidbody" },
            ["TestPhysic"] = new[] { "Rigidbody" },
            ["TextTypingComponent"] = new[] { "TextMeshProUGUI" },
            ["TravelFleetPanel"] = new[] { "Canvas", "ToggleGroup" }, // and the group its ship slots' toggles are in (Same)
            ["VictoryAndKeyItemPanel"] = new[] { "UiTransitionComponent" },
            ["WarehouseBulkTransferPopup"] = new[] { "UiTransitionComponent" },
            ["WarehouseLocationPanel"] = new[] { "UiTransitionComponent" },
            ["WarningBattleSummaryPanel"] = new[] { "UiTransitionComponent" },
            ["WarningExtraPanel"] = new[] { "UiTransitionComponent" },
            ["WarningPanel"] = new[] { "UiTransitionComponent" },
            ["WarningPreBattlePanel"] = new[] { "UiTransitionComponent" },
        };

        // Fields the scene fills with the object another field holds, or its component of the field's type (TYPE.field ->
        // HOLDER TYPE.field, the holder being the object filled or one being filled that holds it): the settings menu's display
        // tab is its display manager, the key-binding tab opens through its own transition, and every tab's apply button is
        // the menu's one, the only one whose clicks the menu listens to; a panel several scripts hold (the minimap, the
        // warehouse panel, the PvP lobby, which players join and whose countdown the menu runs). "TYPE.field.property" sets a
        // property of the object behind the field once the object filled has all its fields: the inventory template's toggle
        // is in the inventory's group, and so is each copy.
        public static readonly Dictionary<string, string> Same = new Dictionary<string, string>
        {
            ["SettingMenuPanel.displayManager"] = "SettingMenuPanel.displayPanel",
            ["SettingMenuPanel.keyBindingTransition"] = "SettingMenuPanel.bindingPanel",
            ["AbstractSettingPanel.applyButton"] = "SettingMenuPanel.applyButton",
            ["WorldMap.minimap"] = "PersistencePanel.minimap",
            ["InventoryPanelV2.warehouseStoragePanel"] = "PersistencePanel.warehouseStoragePanel",
            ["WarehouseLocationPanel.warehouseStoragePanel"] = "PersistencePanel.warehouseStoragePanel",
            ["PVPMenuCanvas.pvpLobbyPanel"] = "PVPMenuController.matchLobbyPanel",
            ["BaseMap.mapModule"] = "WorldMapEditor.mapModule", // the places tool's map is the one its editor marks
            ["SpeechBubbleComponent.textTyping"] = "SpeechBubbleComponent.messageText", // the message types itself out
            ["InventoryPanel.partButtonTemplate.toggle.group"] = "InventoryPanel.partGrpParent",
            ["TravelShipSlot.toggle.group"] = "TravelFleetPanel", // the fleet panel's ship slots, one on at a time
        };

        // Objects a scene holds under a script's object or the object behind a field (TYPE or HOLDER TYPE.field), which the code
        // gathers by GetComponentsInChildren or GetChild: each one's "NAME=" and component, then values as in Set. The key-binding
        // page's rebinding buttons; the how-to-play pages (named tab, topic, page as the code opens them; a "*" one is hidden); a
        // lesson of each tutorial type in the tutorials list.
        public static readonly Dictionary<string, string[]> Under = new Dictionary<string, string[]>
        {
            ["KeyBindingPanel"] = new[] { "OpenMap=RebindingButton;actionReference=GeneralControl/OpenMap", "OpenCargo=RebindingButton;actionReference=GeneralControl/OpenCargo" },
            ["HowToPlayPanel.contentGrp"] = new[]
            {
                "011=HowToPlayPageDetail;subIndex=1;subCountMax=2", "012=HowToPlayPageDetail;subIndex=2;subCountMax=2", "*000=HowToPlayPageDetail",
                "021=HowToPlayPageDetail;subIndex=1;subCountMax=3", "022=HowToPlayPageDetail;subIndex=2;subCountMax=3", "023=HowToPlayPageDetail;subIndex=3;subCountMax=3",
                "031=HowToPlayPageDetail;subIndex=1;subCountMax=1",
                "111=HowToPlayPageDetail;subIndex=1;subCountMax=1;howToPlayToggle.tabGrpIndex=1", "121=HowToPlayPageDetail;subIndex=1;subCountMax=1;howToPlayToggle.tabGrpIndex=1",
                "131=HowToPlayPageDetail;subIndex=1;subCountMax=4;howToPlayToggle.tabGrpIndex=1", "132=HowToPlayPageDetail;subIndex=2;subCountMax=4;howToPlayToggle.tabGrpIndex=1",
                "133=HowToPlayPageDetail;subIndex=3;subCountMax=4;howToPlayToggle.tabGrpIndex=1", "134=HowToPlayPageDetail;subIndex=4;subCountMax=4;howToPlayToggle.tabGrpIndex=1",
                "211=HowToPlayPageDetail;subIndex=1;subCountMax=1;howToPlayToggle.tabGrpIndex=2", "221=HowToPlayPageDetail;subIndex=1;subCountMax=4;howToPlayToggle.tabGrpIndex=2",
                "222=HowToPlayPageDetail;subIndex=2;subCountMax=4;howToPlayToggle.tabGrpIndex=2", "223=HowToPlayPageDetail;subIndex=3;subCountMax=4;howToPlayToggle.tabGrpIndex=2",
                "224=HowToPlayPageDetail;subIndex=4;subCountMax=4;howToPlayToggle.tabGrpIndex=2",
            },
            ["TutorialsPanel.tutorialsContainer"] = new[] { "Combat=TutorialLessonPanel;lesson=Tutorials/Lesson_Combat_01", "Shipyard=TutorialLessonPanel;lesson=Tutorials/Lesson_Shipyard_01" },
        };

        // Scenes whose fields' objects lie under the object that holds the field, a tool's whole panel tree under it, so what a
        // tool hidden at load holds sleeps with it.
        static readonly HashSet<string> Nested = new HashSet<string> { "UserShipEditorStandAlone" };

        // The listeners a scene wires to an event of the object behind a field (HOLDER TYPE.field.event -> "ROOT TYPE.Method" of
        // the scene's roots or of the objects that hold the holder, or "field.Method" of the object behind another of the holder's
        // fields, the overload that takes the event's arguments, else one that takes the holder (the page toggles' calls) or none; a
        // toggle array's: the method that takes the index of the toggle turned on).
        public static readonly Dictionary<string, string[]> Listeners = new Dictionary<string, string[]>
        {
            ["ProceduralIsland.heightMapGenerator.resolutionUpdated"] = new[] { "TerrainGenerator.SetResolution", "TreeGeneratorFromMoistureMap.SetResolution" },
            ["ProceduralIsland.heightMapGenerator.textureGenerated"] = new[] { "TerrainGenerator.GenerateTerrain", "TreeGeneratorFromMoistureMap.SetHeightMap" },
            ["ProceduralIsland.moistureMapGenerator.textureGenerated"] = new[] { "TerrainGenerator.SetMoistureMap", "TreeGeneratorFromMoistureMap.SetMoistureMap" },
            ["TestIslandLocationPoint.heightMapGenerator.resolutionUpdated"] = new[] { "terrainGenerator.SetResolution", "bottomTerrainGenerator.SetResolution" },
            ["TestIslandLocationPoint.heightMapGenerator.textureGenerated"] = new[] { "terrainGenerator.GenerateTerrain", "bottomTerrainGenerator.GenerateTerrain" },
            ["TestIslandLocationPoint.moistureMapGenerator.textureGenerated"] = new[] { "terrainGenerator.SetMoistureMap", "bottomTerrainGenerator.SetMoistureMap" },
            ["HowToPlayToggle.toggle.onValueChanged"] = new[] { "HowToPlayPanel.OnHowToPlayToggle" },
            ["FiringChainToggle.toggle.onValueChanged"] = new[] { "FiringChainToggle.OnToggleChangeValue" }, // the toggle's own chain kind
            ["FiringChainWithDetailToggle.toggle.onValueChanged"] = new[] { "FiringChainWithDetailToggle.OnToggleChangeValue" },
            ["ShipBattlePanel.playerPresetToggles.onValueChanged"] = new[] { "ShipBattlePanel.OnChangePreset" },
            ["ShipBattlePanel.riderbayToggle.onValueChanged"] = new[] { "ShipBattlePanel.TogglePlayerRiderBay" },
            ["ShipBattlePanel.mineToggle.onValueChanged"] = new[] { "ShipBattlePanel.TogglePlayerMine" },
            ["ShipBattlePanel.directWeaponToggle.onValueChanged"] = new[] { "ShipBattlePanel.TogglePlayerDirectWeapon" },
            ["ShipBattlePanel.repairToggle.onValueChanged"] = new[] { "ShipBattlePanel.TogglePlayerRepair" },
            ["ShipBattlePanel.usingShieldToggle.onValueChanged"] = new[] { "ShipBattlePanel.ToggleShipUsingShield" }, // it reads the toggle
            ["ShipBattlePanel.commandListToggle.onValueChanged"] = new[] { "ShipBattlePanel.OnClickCommandToggle" },
            ["TravelShipSlot.commandListToggle.onValueChanged"] = new[] { "TravelShipSlot.OnClickCommandToggle" },
        };

        static void Wire(Component holder, IEnumerable<Object> roots)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var entry in Listeners.Where(e => e.Key.StartsWith(holder.GetType().Name + ".")))
            {
                var path = entry.Key.Split('.');
                var source = holder.GetType().GetField(path[1], all)?.GetValue(holder);
                // A toggle array's slots: the one turned on calls the method with its index.
                if (source is UnityEngine.UI.Toggle[] toggles)
                {
                    foreach (var target in entry.Value.Select(t => t.Split('.')))
                    {
                        var call = (Action<int>)Delegate.CreateDelegate(typeof(Action<int>), roots.First(r => r.GetType().Name == target[0]), target[1]);
                        for (int i = 0; i < toggles.Length; i++) { int index = i; toggles[i].onValueChanged.AddListener(on => { if (on) call(index); }); }
                    }
                    continue;
                }
                var unityEvent = source?.GetType().GetField(path[2], all)?.GetValue(source);
                if (unityEvent == null) continue;
                var args = unityEvent.GetType().BaseType.GetGenericArguments();
                var add = unityEvent.GetType().GetMethod("AddListener");
                foreach (var target in entry.Value.Select(t => t.Split('.')))
                {
                    var receiver = holder.GetType().GetField(target[0], all)?.GetValue(holder) ?? roots.FirstOrDefault(r => r.GetType().Name == target[0]);
                    var method = receiver?.GetType().GetMethods().FirstOrDefault(m => m.Name == target[1] && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(args));
                    if (method != null) add.Invoke(unityEvent, new object[] { Delegate.CreateDelegate(add.GetParameters()[0].ParameterType, receiver, method) });
                    else if ((receiver?.GetType().GetMethod(target[1], new[] { holder.GetType() }) ?? receiver?.GetType().GetMethod(target[1], Type.EmptyTypes)) is MethodInfo call)
                        add.Invoke(unityEvent, new object[] { Expression.Lambda(add.GetParameters()[0].ParameterType, Expression.Call(Expression.Constant(receiver), call, call.GetParameters().Select(p => Expression.Constant(holder))), args.Select(Expression.Parameter)).Compile() });
                }
            }
        }

        static readonly Assembly Game = Assembly.Load("Game");
        static Type[] gameTypes;

        public static void Register()
        {
            foreach (var entry in Table)
            {
                var roots = entry.Value;
                SceneManager.RegisterScene(entry.Key, scene => Build(scene, roots));
            }
            Resources.FillPrefab = (path, go) =>
            {
                if (!ResourcePrefabs.TryGetValue(path, out var names)) return;
                var loader = new Loader { prefabs = true };
                foreach (var t in names.Split('+').Select(FindType))
                    if (go.GetComponent(t) == null) { Loader.Animate(go.AddComponent(t)); loader.AddParts(go, t); }
                loader.FillObject(go);
            };
        }

        // A type by its name (or full name): the game's first, then the stand-ins'.
        public static Type FindType(string name)
        {
            if (gameTypes == null)
            {
                var asms = new[] { Game, typeof(Object).Assembly };
                gameTypes = asms.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } }).ToArray();
            }
            return gameTypes.FirstOrDefault(t => t.FullName == name) ?? gameTypes.FirstOrDefault(t => t.Name == name);
        }

        static void Build(Scene scene, string[] roots)
        {
            var loader = new Loader { nested = Nested.Contains(scene.name), sceneName = scene.name };
            var asleep = new HashSet<GameObject>();
            var objects = new List<GameObject>();
            foreach (var root in roots)
            {
                var path = root.Split('/');
                var spec = path[path.Length - 1].Split('#');
                var named = spec[0].Split('=');
                var list = named[named.Length - 1].Split('+');
                var names = list.Select(n => n.TrimStart('!')).ToArray();
                var disabled = list.Select(n => n.StartsWith("!")).ToArray();
                var types = names.Select(FindType).ToArray();
                var missing = names.Where((n, i) => n != "" && (types[i] == null || !typeof(Component).IsAssignableFrom(types[i]))).ToArray();
                if (missing.Length > 0) Debug.Log($"[host] {scene.name}: {string.Join(", ", missing)} not in the build; skipped");
                if (named.Length == 1 && missing.Contains(names[0])) continue;
                var go = new GameObject(named.Length > 1 ? named[0] : names[0], typeof(RectTransform));
                go.SetActive(false);
                if (spec.Length > 1) go.tag = spec[1];
                if (path.Length > 1 && objects.FirstOrDefault(o => o.name == path[0]) is GameObject parent)
                {
                    var at = parent.transform;
                    foreach (var name in path.Skip(1).Take(path.Length - 2))
                        at = at.Find(name) ?? new GameObject(name, typeof(RectTransform)) { transform = { parent = at } }.transform;
                    go.transform.SetParent(at, false);
                }
                for (int i = 0; i < types.Length; i++)
                {
                    if (types[i] == null || !typeof(Component).IsAssignableFrom(types[i])) continue;
                    var c = go.GetComponent(types[i]) ?? go.AddComponent(types[i]);
                    if (disabled[i]) ((Behaviour)c).enabled = false;
                    if ((Set.TryGetValue(scene.name + ":" + names[i], out var values) || Set.TryGetValue(names[i], out values)) && !Loader.Apply(c, values)) asleep.Add(go);
                    loader.roots.Add(c);
                    loader.AddParts(go, types[i]);
                }
                objects.Add(go);
            }
            foreach (var go in objects) loader.FillObject(go);
            foreach (var c in loader.roots) DataAssets.Fill(c);
            foreach (var go in objects) go.SetActive(!asleep.Contains(go));
        }

        // Unity's loader for the fields no scene filled: empty arrays and lists, new serializable objects, "" strings,
        // the scene's own root for a reference of its type, else one blank placeholder per type.
        class Loader
        {
            public readonly List<Component> roots = new List<Component>();
            public bool prefabs, nested;
            public string sceneName;
            bool template;
            readonly Dictionary<(Type, bool), Object> placeholders = new Dictionary<(Type, bool), Object>();
            readonly List<GameObject> parts = new List<GameObject>();
            readonly HashSet<Type> filling = new HashSet<Type>();
            public readonly List<Object> owners = new List<Object>();
            string slotKey;

            // The game's scripts on an object, those that [RequireComponent] added too, and on the children Beside put under it;
            // the engine's own components stay as added, save an asset field of a type with a shipped default (a volume's profile).
            public void FillObject(GameObject go)
            {
                foreach (var c in go.GetComponents<Component>())
                    if (c.GetType().Assembly == Game) Fill(c);
                    else
                        foreach (var f in SerializedFields(c.GetType()))
                            if (typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(c) as Object == null && DefaultAsset(f.FieldType) is Object asset) f.SetValue(c, asset);
                foreach (var child in parts.Where(p => p.transform.parent == go.transform).ToArray())
                    if (parts.Remove(child)) FillObject(child);
            }

            // The components Beside names for a type and its base types (and theirs in turn); a "PATH/TYPE" one on the child at
            // that path, which FillObject fills with its parent.
            public void AddParts(GameObject go, Type type)
            {
                for (var b = type; b != null && b.Assembly == Game; b = b.BaseType)
                    if (Beside.TryGetValue(b.Name, out var names))
                        foreach (var name in names)
                        {
                            var at = go.transform;
                            foreach (var part in name.Split('/').SkipLast(1))
                            {
                                var next = at.Find(part) ?? new GameObject(part, typeof(RectTransform)).transform;
                                if (next.parent != at) { next.SetParent(at, false); parts.Add(next.gameObject); }
                                at = next;
                            }
                            var t = FindType(name.Split('/').Last());
                            var c = at.gameObject.GetComponent(t);
                            bool added = c == null;
                            if (added) Animate(c = at.gameObject.AddComponent(t));
                            if (Set.TryGetValue(type.Name + "+" + t.Name, out var values)) Apply(c, values);
                            if (added) AddParts(at.gameObject, t);
                        }
            }

            // A shipped default asset, loaded once, as every field in every scene that refers to the asset file gets the same one.
            static readonly Dictionary<Type, Object> defaults = new Dictionary<Type, Object>();
            static Object DefaultAsset(Type type)
            {
                if (defaults.TryGetValue(type, out var o) && o != null) return o;
                return Assets.Default(type) is Object asset ? defaults[type] = asset : null;
            }

            public void Fill(object target)
            {
                var type = target.GetType();
                if (!filling.Add(type) && !(target is Object)) return;
                if (target is Object owner) owners.Add(owner);
                try
                {
                    foreach (var f in SerializedFields(type))
                    {
                        if (target is Object left && Empty.Contains((left, f.Name))) continue;
                        if (Values.TryGetValue(f.DeclaringType.Name + "." + f.Name, out var json)) JsonUtility.FromJsonOverwrite($"{{'{f.Name}':{json}}}", target);
                        // A struct given there has its references filled too (an array holds copies, put back).
                        if (json != null && f.GetValue(target) is Array given && given.GetType().GetElementType() is Type { IsValueType: true } held)
                            for (int i = 0; i < given.Length; i++) given.SetValue(Value(held, given.GetValue(i), f, type), i);
                        var value = f.GetValue(target);
                        var filled = Value(f.FieldType, value, f, type);
                        if (filled is IList { Count: 0 } slotted && Slots.TryGetValue(f.DeclaringType.Name + "." + f.Name, out var slots))
                        {
                            var element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
                            // A static class of string constants: one entry per constant, its "key" that constant.
                            var keys = slots is Type { IsAbstract: true, IsSealed: true } k ? k.GetFields().Where(c => c.IsLiteral).Select(c => (string)c.GetValue(null)).ToArray() : null;
                            var paths = slots as string[];
                            var others = slots is string other ? (IList)SerializedFields(type).First(s => s.Name == other).GetValue(target) : null;
                            int n = keys?.Length ?? paths?.Length ?? others?.Count ?? (slots is Type e ? Enum.GetValues(e).Length : (int)slots);
                            if (f.FieldType.IsArray) slotted = Array.CreateInstance(element, n);
                            // A numbered slot's key is its index, after the index of the slot that holds it ("1,2").
                            var outer = slotKey;
                            for (int i = 0; i < n; i++)
                            {
                                slotKey = keys?[i] ?? (outer == null ? "" : outer + ",") + i;
                                var key = f.DeclaringType.Name + "." + f.Name;
                                var v = others != null ? ((Component)others[i]).gameObject : paths != null ? At(target, paths[i], element) : typeof(Object).IsAssignableFrom(element) ? Reference(element, false, Set.ContainsKey($"{key}[{slotKey}]") ? $"{key}[{slotKey}]" : Set.ContainsKey($"{key}[{i}]") ? $"{key}[{i}]" : key, $"{f.Name}[{i}]") : Value(element, null, f, type);
                                slotKey = outer;
                                if (keys != null) element.GetField("key")?.SetValue(v, keys[i]);
                                if (f.FieldType.IsArray) slotted[i] = v; else slotted.Add(v);
                            }
                            filled = slotted;
                        }
                        if (filled is IList { Count: 0 } assets && PrefabLists.TryGetValue(f.DeclaringType.Name + "." + f.Name, out var specs))
                        {
                            var element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
                            var made = specs.Select(spec => Prefab(element, spec)).ToArray();
                            if (f.FieldType.IsArray) { var array = Array.CreateInstance(element, made.Length); Array.Copy(made, array, made.Length); filled = array; }
                            else foreach (var prefab in made) assets.Add(prefab);
                        }
                        if (filled is IList { Count: 0 } items && RootLists.Contains(f.DeclaringType.Name + "." + f.Name))
                            foreach (var r in roots.Where(f.FieldType.GetGenericArguments()[0].IsInstanceOfType)) items.Add(r);
                        if (!ReferenceEquals(filled, value) || f.FieldType.IsValueType) f.SetValue(target, filled);
                    }
                    if (target is Component holder) Wire(holder, roots.Concat(owners));
                    foreach (var link in Same.Where(e => e.Key.StartsWith(type.Name + ".") && e.Key.Count(c => c == '.') > 1))
                    {
                        var names = link.Key.Split('.');
                        var at = names.Skip(1).SkipLast(1).Aggregate(target, (o, n) => SerializedFields(o.GetType()).First(f => f.Name == n).GetValue(o));
                        var property = at.GetType().GetProperty(names[^1]);
                        property.SetValue(at, SameAs(link.Value, property.PropertyType));
                    }
                }
                finally { filling.Remove(type); if (target is Object) owners.RemoveAt(owners.Count - 1); }
            }

            // The object at a path from a holder's field ("field/CHILD"): its component of a type, or the one its script points at.
            static Object At(object holder, string path, Type type)
            {
                var at = path.Split('/', 2);
                var go = ((Component)SerializedFields(holder.GetType()).First(f => f.Name == at[0]).GetValue(holder)).transform.Find(at[1]).gameObject;
                return go.GetComponent(type) ?? go.GetComponents<MonoBehaviour>().SelectMany(c => SerializedFields(c.GetType()).Select(f => f.GetValue(c))).OfType<Object>().First(type.IsInstanceOfType);
            }

            static IEnumerable<FieldInfo> SerializedFields(Type type)
            {
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute)))
                            yield return f;
            }

            static bool IsSerializableClass(Type t) =>
                (t.IsClass || (t.IsValueType && !t.IsPrimitive && !t.IsEnum)) && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");

            object Value(Type type, object value, FieldInfo field, Type owner)
            {
                if (type == typeof(string)) return value ?? "";
                if (type.IsArray) return value ?? Array.CreateInstance(type.GetElementType(), 0);
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return value ?? Activator.CreateInstance(type);
                if (typeof(Object).IsAssignableFrom(type) && value as Object == null && Same.TryGetValue(field.DeclaringType.Name + "." + field.Name, out var same) && SameAs(same, type) is Object other) return other;
                if (typeof(Object).IsAssignableFrom(type)) return value as Object != null ? value : field.IsDefined(typeof(HideInInspector)) ? null : Reference(type, IsTemplate(field), Set.ContainsKey($"{owner.Name}.{field.Name}[{slotKey}]") ? $"{owner.Name}.{field.Name}[{slotKey}]" : owner.Name + "." + field.Name, field.Name, Under.GetValueOrDefault(field.DeclaringType.Name + "." + field.Name));
                if (IsSerializableClass(type))
                {
                    if (value == null)
                    {
                        if (filling.Contains(type) || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null && type.IsClass) return null;
                        value = Activator.CreateInstance(type, true);
                    }
                    Fill(value);
                }
                return value;
            }

            // The object a holder's field holds (HOLDER.field, the holder being filled), filled first if it is not yet, or its
            // component of the type asked for ("HOLDER": the holder's own object's component).
            Object SameAs(string spec, Type type)
            {
                var at = spec.Split('.');
                var holderType = FindType(at[0]);
                if (!(owners.LastOrDefault(holderType.IsInstanceOfType) is Object holder)) return null;
                if (at.Length == 1) return ((Component)holder).gameObject.GetComponent(type);
                var f = SerializedFields(holderType).First(f => f.Name == at[1]);
                if (!(f.GetValue(holder) is Object o) || o == null) f.SetValue(holder, o = (Object)Value(f.FieldType, null, f, holderType));
                return type.IsInstanceOfType(o) ? o : ((Component)o).GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType);
            }

            // A template (a field named as a prefab or template) is a blank asset, which doesn't run until it is instantiated;
            // any other component or GameObject is an object of the scene (a RectTransform serves 2D and 3D alike) named as its
            // field, one per field, save a singleton manager's (a static Inst of its type), which is the one live object of its
            // type or one per scene. The objects a template's or prefab's own fields point at sit under it, so that a copy has its
            // own. An abstract engine type gets its usual concrete one. Art, sound and data are blank assets.
            Object Reference(Type type, bool prefab, string key, string name = null, string[] under = null)
            {
                var set = Set.GetValueOrDefault(sceneName + ":" + key) ?? Set.GetValueOrDefault(key);
                if (set == "none") return null;
                // "at=holder/PATH": the holder's child at that path itself, a group that other fields' objects sit in.
                var at = set?.Split(';').FirstOrDefault(p => p.StartsWith("at=holder/"))?.Substring(10);
                if (at != null && owners.LastOrDefault() is Component holder) return Child(holder.gameObject, at);
                // "row=NAME": a template the scene keeps hidden in a row under the holder, where the code clones it ("*" names
                // what the code keeps when it clears the row).
                var row = set?.Split(';').FirstOrDefault(p => p.StartsWith("row="))?.Substring(4);
                if (row != null) prefab = false;
                if (Concrete.TryGetValue(type, out var concrete)) type = concrete;
                var first = set?.Split(';')[0];
                if (!string.IsNullOrEmpty(first) && !first.Contains('=') && !first.Contains('+')) { type = FindType(first); set = set.Substring(first.Length); }
                bool scene = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
                const BindingFlags statics = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
                bool singleton = (type.GetField("Inst", statics)?.FieldType ?? type.GetProperty("Inst", statics)?.PropertyType)?.IsAssignableFrom(type) == true;
                prefab |= prefabs && (!scene || singleton);
                // The scene's root of the type, else the object being filled that holds this one (a panel its child points back to);
                // a field the Set table gives values has an object of its own (the screenshot camera beside the main one).
                var root = prefab || set != null ? null : roots.FirstOrDefault(type.IsInstanceOfType) ?? owners.LastOrDefault(type.IsInstanceOfType);
                if (root != null) return root;
                bool sceneObject = !prefab && scene;
                if (sceneObject && singleton && Engine.LiveObjects.FirstOrDefault(type.IsInstanceOfType) is Object live) return live;
                bool shared = (!scene || singleton) && set == null;
                if (shared && placeholders.TryGetValue((type, prefab), out var o)) return o;
                if (type.IsAbstract || type == typeof(Object) || type == typeof(Component)) return null;
                if (sceneObject)
                {
                    var go = new GameObject(row != null ? "*" + name : shared || name == null ? type.Name : name, typeof(RectTransform));
                    go.SetActive(false);
                    // Under a template's or prefab's object, the holder's in a nested scene, or "under=holder", the holder's.
                    if ((template || prefabs || nested && !shared) && owners.LastOrDefault() is Object owner) go.transform.SetParent((owner as GameObject ?? ((Component)owner).gameObject).transform, false);
                    PutUnder(go, set);
                    if (row != null && owners.LastOrDefault() is Component rowHolder) go.transform.SetParent(new GameObject(row, typeof(RectTransform)) { transform = { parent = rowHolder.transform } }.transform, false);
                    o = type == typeof(GameObject) ? go : go.AddComponent(type);
                    // "group=PATH": a toggle under the holder's child at PATH, in the toggle group there.
                    if (set?.Split(';').FirstOrDefault(p => p.StartsWith("group="))?.Substring(6) is string group && owners.LastOrDefault() is Component groupHolder)
                    {
                        var groupAt = Child(groupHolder.gameObject, group);
                        go.transform.SetParent(groupAt.transform, false);
                        ((UnityEngine.UI.Toggle)o).group = groupAt.GetComponent<UnityEngine.UI.ToggleGroup>() ?? groupAt.AddComponent<UnityEngine.UI.ToggleGroup>();
                    }
                    AddParts(go, type);
                    bool active = Apply(o, set);
                    Animate(o);
                    Dress(go);
                    if (shared) placeholders[(type, prefab)] = o;
                    FillObject(go);
                    foreach (var spec in under ?? Under.GetValueOrDefault(type.Name) ?? new string[0])
                    {
                        var named = spec.Split(';')[0].Split('=');
                        var child = new GameObject(named[0], typeof(RectTransform)) { transform = { parent = go.transform } };
                        var part = child.AddComponent(FindType(named[named.Length - 1]));
                        FillObject(child);
                        Apply(part, spec.Substring(spec.Split(';')[0].Length));
                    }
                    go.SetActive(active);
                    return o;
                }
                if (DefaultAsset(type) is Object asset) return placeholders[(type, prefab)] = asset;
                // A template's object is a RectTransform one.
                o = !scene || typeof(Transform).IsAssignableFrom(type) ? Resources.CreatePlaceholder(type, type.Name) : ((RectTransform)Resources.CreatePlaceholder(typeof(RectTransform), type.Name)).gameObject;
                if (o is GameObject g && type != typeof(GameObject)) o = g.AddComponent(type);
                if (shared) placeholders[(type, prefab)] = o;
                if (set != null) Apply(o, set);
                // A database asset holds its tables, as the one it names holds them.
                if (o is Databox.DataboxObject database && database.fileName != "") database.LoadDatabase();
                if ((o as GameObject ?? (o as Component)?.gameObject) is GameObject held)
                {
                    PutUnder(held, set);
                    AddParts(held, type);
                    bool was = template;
                    template = true;
                    try { FillObject(held); }
                    finally { template = was; }
                }
                else if (o is ScriptableObject && type.Assembly == Game) Fill(o);
                return o;
            }

            // "under=holder": the object goes under the holder's object ("under=holder/PATH": under its child at PATH).
            void PutUnder(GameObject go, string set)
            {
                var under = set?.Split(';').FirstOrDefault(p => p == "under=holder" || p.StartsWith("under=holder/"));
                if (under != null && (owners.LastOrDefault() as GameObject ?? (owners.LastOrDefault() as Component)?.gameObject) is GameObject holder)
                    go.transform.SetParent(under.Length > 12 ? Child(holder, under.Substring(13)).transform : holder.transform, false);
            }

            // A control as the editor's UI menu makes it (one that a [RequireComponent] brings too): its target graphic (a
            // toggle's also its check mark, a slider's fill in a fill area) on a child.
            static void Dress(GameObject go)
            {
                foreach (var control in go.GetComponents<UnityEngine.UI.Selectable>().Where(c => c.targetGraphic == null))
                {
                    control.targetGraphic = new GameObject("Background", typeof(RectTransform)) { transform = { parent = go.transform } }.AddComponent<UnityEngine.UI.Image>();
                    if (control is UnityEngine.UI.Toggle toggle) toggle.graphic = new GameObject("Checkmark", typeof(RectTransform)) { transform = { parent = go.transform } }.AddComponent<UnityEngine.UI.Image>();
                    if (control is UnityEngine.UI.Slider slider)
                    {
                        var area = new GameObject("Fill Area", typeof(RectTransform)) { transform = { parent = go.transform } };
                        slider.fillRect = new GameObject("Fill", typeof(RectTransform)) { transform = { parent = area.transform } }.AddComponent<UnityEngine.UI.Image>().rectTransform;
                    }
                }
            }

            // The values "field=value;...", "+TYPE" components and "active=false" of a Set entry; false if the object stays inactive.
            // Fields a Set entry leaves empty ("field=none") on the object it fills.
            static readonly HashSet<(Object, string)> Empty = new HashSet<(Object, string)>();

            public static bool Apply(Object o, string set)
            {
                bool active = true;
                var go = o as GameObject ?? (o as Component)?.gameObject;
                foreach (var pair in (set ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=')))
                {
                    if (pair[0] == "active") { active = bool.Parse(pair[1]); continue; }
                    if (pair.Length > 1 && pair[1] == "none") { Empty.Add((o, pair[0])); continue; }
                    if (pair[0] == "layer") { go.layer = LayerMask.NameToLayer(pair[1]); continue; }
                    if (pair[0] == "position" || pair[0] == "rotation")
                    {
                        var v = pair[1].Split(',').Select(x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                        if (pair[0] == "position") go.transform.localPosition = new Vector3(v[0], v[1], v[2]); else go.transform.localEulerAngles = new Vector3(v[0], v[1], v[2]);
                        continue;
                    }
                    if (pair[0] == "subEmitters")
                    {
                        for (int i = 0; i < int.Parse(pair[1]); i++)
                            ((ParticleSystem)o).subEmitters.AddSubEmitter(new GameObject("SubEmitter" + i) { transform = { parent = go.transform } }.AddComponent<ParticleSystem>(),
                                ParticleSystemSubEmitterType.Birth, ParticleSystemSubEmitterProperties.InheritNothing);
                        continue;
                    }
                    if (pair[0] == "mesh")
                    {
                        var v = pair[1].Split(',').Select(x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                        go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = go.name, bounds = new Bounds(Vector3.zero, new Vector3(v[0], v[1], v[2])) };
                        go.AddComponent<MeshRenderer>();
                        continue;
                    }
                    if (pair[0] == "under" || pair[0] == "new" || pair[0] == "row" || pair[0] == "group") continue;
                    if (pair[0].StartsWith("+")) { Animate(o = go.AddComponent(FindType(pair[0].Substring(1)))); Dress(go); continue; }
                    if (pair[0].Contains("/+"))
                    {
                        var child = pair[0].Substring(0, pair[0].IndexOf("/+"));
                        Animate(o = Child(go, child).AddComponent(FindType(pair[0].Substring(child.Length + 2))));
                        continue;
                    }
                    object at = o;
                    var names = pair[0].Split('.');
                    foreach (var n in names.SkipLast(1)) at = SerializedFields(at.GetType()).First(f => f.Name == n).GetValue(at);
                    var f = SerializedFields(at.GetType()).First(f => f.Name == names[^1]);
                    if (f.FieldType == typeof(InputActionReference)) { f.SetValue(at, InputActionReference.Create(((InputActionAsset)DefaultAsset(typeof(InputActionAsset))).FindAction(pair[1], true))); continue; }
                    if (typeof(Object).IsAssignableFrom(f.FieldType)) { f.SetValue(at, Resources.Load(pair[1], f.FieldType) ?? DefaultAsset(f.FieldType) ?? Resources.CreatePlaceholder(f.FieldType, pair[1])); continue; }
                    if (f.FieldType.IsGenericType && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
                    {
                        var list = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (var path in pair[1].Split(',')) list.Add(Resources.Load(path, f.FieldType.GetGenericArguments()[0]));
                        f.SetValue(at, list);
                        continue;
                    }
                    f.SetValue(at, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, pair[1]) : Convert.ChangeType(pair[1], f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                }
                return active;
            }

            // The child at a path under an object, made where missing (an asset's children are assets too).
            static GameObject Child(GameObject go, string path)
            {
                var at = go.transform;
                foreach (var name in path.Split('/'))
                {
                    var next = at.Find(name);
                    if (next == null)
                    {
                        var child = go.scene.IsValid() ? new GameObject(name, typeof(RectTransform)) : (GameObject)Resources.CreatePlaceholder(typeof(GameObject), name);
                        child.transform.SetParent(at, false);
                        next = child.transform;
                    }
                    at = next;
                }
                return at.gameObject;
            }

            // A prefab asset of a component type with the values of a Set entry; what its fields point at sits under it, save art
            // and data (blank assets).
            Object Prefab(Type type, string set)
            {
                var first = set.Split(';')[0];
                if (first != "" && !first.Contains('=') && !first.Contains('+')) { type = FindType(first); set = set.Substring(first.Length); }
                var go = (GameObject)Resources.CreatePlaceholder(typeof(GameObject), type.Name);
                var o = go.AddComponent(type);
                var loader = new Loader { prefabs = true, owners = { o } };
                loader.AddParts(go, type);
                if (set != null) Apply(o, set);
                Animate(o);
                loader.FillObject(go);
                return o;
            }

            public static void Animate(Object o)
            {
                if (o is Animator animator) animator.runtimeAnimatorController = (RuntimeAnimatorController)Assets.Default(typeof(RuntimeAnimatorController));
            }

            static bool IsTemplate(FieldInfo f) =>
                f.Name.Contains("prefab", StringComparison.OrdinalIgnoreCase) || f.Name.Contains("template", StringComparison.OrdinalIgnoreCase) || Prefabs.Contains(f.DeclaringType.Name + "." + f.Name);

            static readonly Dictionary<Type, Type> Concrete = new Dictionary<Type, Type>
            {
                [typeof(TMPro.TMP_Text)] = typeof(TMPro.TextMeshProUGUI), [typeof(UnityEngine.UI.Graphic)] = typeof(UnityEngine.UI.Image),
                [typeof(UnityEngine.UI.MaskableGraphic)] = typeof(UnityEngine.UI.Image), [typeof(Collider)] = typeof(BoxCollider), [typeof(Renderer)] = typeof(MeshRenderer),
            };
        }
    }
}
