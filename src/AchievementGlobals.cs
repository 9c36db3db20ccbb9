/// <summary>
/// Collects the string constants for achievement data: a table name, an API key name, the key names
/// for trigger type, item ID, stat amount and achieved flag, the trigger-type values, three action
/// names and the player-data entry name for achievement progress.
/// </summary>
public static class AchievementGlobals {
    public const string TableName = "Achievements";
    public const string APIKeyName = "APIKey";

    public const string TriggerTypeName = "TriggerType";
    public const string ItemIDKeyName = "ItemID";
    public const string StatAmountKeyName = "StatAmount";
    public const string IsAchievedKeyName = "IsAchieved";

    public const string AddItemTrigger = "add_item";
    public const string RemoveItemTrigger = "remove_item";
    public const string ItemAmountTrigger = "item_amount";
    public const string ActionCounttTrigger = "action_count";
    public const string TBDTrigger = "fill_in"; // Placeholder
    public const string CustomTrigger = "custom";

    public const string Action_Selling = "selling";
    public const string Action_DestroyShip = "destroy_ship";
    public const string Action_AddShip = "add_ship";

    //Player Data Entries
    public const string PlayerAchievement_DB_Entry_Name = "ProgressAchievementData";
}

/// <summary>
/// Members mirror the trigger strings above by name, but no conversion between the two is defined
/// here.
/// </summary>
public enum AchievementType {
    Add_item,
    Remove_item,
    Custom,
    Item_Amount,     // Needs to check stat amount
    Action_Count,
    TBD,
}
