using UnityEngine;

/// <summary>
/// Inspector values that replace a ship's forward thrust, turning torque and mass, for tuning a
/// ship by hand. A value left at zero keeps the ship's own.
/// </summary>
public class OverridePerformance : MonoBehaviour
{
    [SerializeField] private float forwardPropulsion;
    [SerializeField] private float turnRate;
    [SerializeField] private float mass;

    private Airship airship;

    public void SetupAirship(Airship airship)
    {
        this.airship = airship;
    }

    public void UpdateAttribute()
    {
        if (airship == null)
        {
            return;
        }

        if (forwardPropulsion > 0)
        {
            airship.PerformanceSystem.SetForwardSpeed(forwardPropulsion);
        }

        if (turnRate > 0)
        {
            airship.PerformanceSystem.SetTurnSpeed(turnRate);
        }

        if (mass > 0)
        {
            airship.PerformanceSystem.SetTotalMass(mass);
        }
    }
}
