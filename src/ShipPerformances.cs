/// <summary>
/// Top speeds of a ship used by path planning: forward and side speed in units per second, turn
/// rate in degrees per second.
/// </summary>
public class ShipPerformances
{
    public float maxForwardSpeed;
    public float maxSideSpeed;
    public float maxTurnRate;

    public ShipPerformances(float maxForwardSpeed, float maxSideSpeed, float maxTurnRate)
    {
        this.maxForwardSpeed = maxForwardSpeed;
        this.maxSideSpeed = maxSideSpeed;
        this.maxTurnRate = maxTurnRate;
    }
}
