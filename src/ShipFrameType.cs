/// <summary>
/// Starts at 1 so that 0 is no valid frame, and a larger value means a bigger frame.
/// </summary>
public enum ShipFrameType // Used as airframe ranking
{
    Gunboat = 1, Corvette, Frigate, Destroyer, Cruiser, Battleship, Dreadnought
}
