/// <summary>
/// Eight airship control sources; None is 0, so an unset field defaults to it.
/// </summary>
public enum AirshipControlMode
{
    None ,
    Player ,
    EnemyAI ,
    Environment ,
    ShipEditor ,
    TestRigging ,
    Networked ,
    PlayerEscortAI ,
}
