/// <summary>
/// Eight obstacle sides around a ship, Bow = 0 through Stern_Port = 7.
/// </summary>
public enum AvoidingOrientationType
{
    Bow,
    Bow_Starboard,
    Bow_Port,
    Starboard,
    Port,
    Stern,
    Stern_Starboard,
    Stern_Port
}
