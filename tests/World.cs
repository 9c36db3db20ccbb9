// The persistence scene's data side, built in memory for tests: the data centers with the databases the player's save
// objects and the world managers use, the managers that read them, and the player with its save objects set up.
using System.Collections.Generic;
using GameData.Item;
using UnityEngine;

class World
{
    public readonly GameDataCenter gdc;
    public readonly PlayerManager pm;

    public World()
    {
        // Each data center is registered with the database names listed after it, the game data
        // center getting the static tables and the others the player, account, world and record
        // data.
        gdc = Stage.Center<GameDataCenter>("gameitem", "achievement", "storyline", "store", "merchant", "airframe", "ship_default",
            "officer_detail", "quest", "ports_travel", "shippart_layout");
        Stage.Center<PlayerDataCenter>("Profile", "Inventory", "Officers", "Quests", "Commander", "GameSession", "Notification",
            "PortFacilities", "Ships", "ShipDetails", "ShipPart");
        Stage.Center<AccountDataCenter>("Achievements", "Loadout", "Tutorials");
        Stage.Center<WorldDataCenter>("OfficerWorld", "ItemWorld", "MerchantWorld", "IndustryWorld");
        Stage.Center<RecordDataCenter>("TransactionRecord");
        // The managers are added after the data centers and before PlayerManager, which is placed
        // on the PlayerAirship's GameObject.
        Stage.Add<GameItemManager>();
        Stage.Add<ItemWorldManager>();
        Stage.Add<OfficerWorldManager>();
        Stage.Add<IndustryWorldManager>();
        Stage.Add<PortsTravelDataManager>();
        Stage.Add<OfficersManager>();
        Stage.Add<AchievementDatabase>();
        Stage.Add<StoryLineManager>();
        Stage.Add<QuestLogManager>();
        var store = Stage.Add<AirshipStoreManager>();
        store.SteamAchievements = store.gameObject.AddComponent<AirshipSteamAchievements>();
        var airship = Stage.Add<PlayerAirship>();
        pm = Stage.Add<PlayerManager>(airship.gameObject);
        // Save info must be set up first, since SlotFixture's Root reads the save directory from
        // it; the commander's data is not initialised here but by the fixtures that use it.
        pm.InitSaveInfo();
        pm.Profile.InitData("Profile");
        pm.Inventory.InitData("Inventory");
        pm.Officers.InitData("Officers");
        pm.Quests.InitData("Quests");
        pm.GameSession.InitData("GameSession");
        pm.PortFacilities.InitData("PortFacilities");
        pm.Notification.InitData("Notification");
        pm.achievements.InitData("Achievements");
        pm.Airship.InitData();
        pm.Inventory.AddDatabaseTable("Items");
        // Both escort ship indices are set to -1.
        pm.Profile.FirstEscortShipIndex = pm.Profile.SecondEscortShipIndex = -1;
        // One frame is run before the world is returned to a test.
        Engine.RunFrames(1);
    }

    // A port whose warehouse starts at level 1 with 2 slots and grows to 4, and one factory (facility 0) with 1 then 2 slots.
    public void Port(int id, string name)
    {
        // The port's StreamAssetsName names its own port_facilities database, which the following
        // calls fill under the key "port_facilities:" plus that name.
        gdc.SetString("ports_travel", id.ToString(), "PortsTravelData", "StreamAssetsName", name);
        Stage.Managed(gdc, "port_facilities", name);
        var ports = "port_facilities:" + name;
        gdc.SetInt(ports, "0", "Warehouse", "StartLevel", 1);
        // The warehouse's upgraded values are 2 then 4, and the facilities' are 1 then 2.
        gdc.SetIntList(ports, "0", "Warehouse", "UpgradedValue", new List<int> { 2, 4 });
        gdc.SetStringList(ports, "0", "Warehouse", "ExpansionItem", new List<string> { "rope:1", "rope:2|currency1:500" });
        gdc.SetIntList(ports, "0", "Facilities", "UpgradedValue", new List<int> { 1, 2 });
    }

    public void Item(string id, ItemTypes type, int price = 100, int stack = 1)
    {
        // Each item gets a median price (100 by default) and a stack size (1 by default); its type
        // is stored as an ItemEnumType object through the database directly instead of through a
        // setter on the data center.
        gdc.SetInt("gameitem", id, "ItemTable", "MedianPrice", price);
        gdc.SetInt("gameitem", id, "ItemTable", "StackSize", stack);
        Stage.Db(gdc, "gameitem").AddData("ItemTable", id, "Type", new ItemEnumType { ItemType = type });
    }
}
