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
        gdc = Stage.Center<GameDataCenter>("gameitem", "achievement", "storyline", "store", "merchant", "airframe", "ship_default",
            "officer_detail", "quest", "ports_travel");
        Stage.Center<PlayerDataCenter>("Profile", "Inventory", "Officers", "Quests", "Commander", "GameSession", "Notification",
            "PortFacilities", "Ships", "ShipDetails", "ShipPart");
        Stage.Center<AccountDataCenter>("Achievements", "Loadout", "Tutorials");
        Stage.Center<WorldDataCenter>("OfficerWorld", "ItemWorld", "MerchantWorld", "IndustryWorld");
        Stage.Center<RecordDataCenter>("TransactionRecord");
        Stage.Add<GameItemManager>();
        Stage.Add<ItemWorldManager>();
        Stage.Add<OfficerWorldManager>();
        Stage.Add<AchievementDatabase>();
        Stage.Add<StoryLineManager>();
        Stage.Add<QuestLogManager>();
        var store = Stage.Add<AirshipStoreManager>();
        store.SteamAchievements = store.gameObject.AddComponent<AirshipSteamAchievements>();
        var airship = Stage.Add<PlayerAirship>();
        pm = Stage.Add<PlayerManager>(airship.gameObject);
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
        Engine.RunFrames(1);
    }

    public void Item(string id, ItemTypes type, int price = 100, int stack = 1)
    {
        gdc.SetInt("gameitem", id, "ItemTable", "MedianPrice", price);
        gdc.SetInt("gameitem", id, "ItemTable", "StackSize", stack);
        Stage.Db(gdc, "gameitem").AddData("ItemTable", id, "Type", new ItemEnumType { ItemType = type });
    }
}
