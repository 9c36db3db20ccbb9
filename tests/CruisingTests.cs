using System;
using Xunit;

// Job 9: the cruising drive's fuel. Each burn takes (drive factor - 1) x the fleet's fuel use from the
// fleet's pool and is refused when the pool can't pay it; steering and the drive's thrust stages move
// ships in the travel scene.
[Collection("Game")]
public class CruisingTests : IDisposable
{
    readonly PlayerManager pm;
    readonly AirshipCruisingProcesser drive;

    public CruisingTests()
    {
        var airship = Stage.Add<PlayerAirship>();
        pm = Stage.Add<PlayerManager>(airship.gameObject);
        drive = Stage.Add<AirshipCruisingProcesser>();
        // A fleet whose slowest drive allows factor 3 and that uses 10 fuel: a burn costs 20.
        Stage.Set(drive, "totalFleetLimitMaxAccelerateFactor", 3f);
        Stage.Set(drive, "totalFleetFuelLimitConsumption", 10f);
        Stage.Set(pm.Airship.FleetResource, "currentFleetFuelCapacity", 200);
    }

    public void Dispose() => Scene.Clear();

    [Fact]
    public void EachBurnTakesItsCostFromTheFleetsFuelUntilItCantBePaid()
    {
        var fleet = pm.Airship.FleetResource;
        fleet.InitFleetResource(new PlayerGameSession.FleetResourceGameSession { FleetFuel = 250 });
        Assert.Equal(200, fleet.CurrentFleetFuel);

        drive.ProcessAirshipCruisingFuelConsumption(true);
        Assert.Equal(180, fleet.CurrentFleetFuel);

        fleet.SetFuel(20);
        drive.ProcessAirshipCruisingFuelConsumption(true);
        Assert.Equal(20, fleet.CurrentFleetFuel);
    }

    [Fact]
    public void WithoutTheMinuteTickNoFuelIsBurned()
    {
        var fleet = pm.Airship.FleetResource;
        fleet.InitFleetResource(new PlayerGameSession.FleetResourceGameSession { FleetFuel = 100 });
        drive.ProcessAirshipCruisingFuelConsumption();
        Assert.Equal(100, fleet.CurrentFleetFuel);
        fleet.ConsumeFuel(150);
        Assert.Equal(0, fleet.CurrentFleetFuel);
    }

    // The drive turns the flagship's engine loops off as it comes on and back on when it is cancelled: a ship still under way
    // then plays its cruise loop again.
    [Fact]
    public void TheCruiseLoopPlaysAgainWhenEngineSoundComesBackUnderWay()
    {
        var ship = Scene.Airship();
        Stage.Set(ship, "airshipEffect", ship.gameObject.AddComponent<AirshipVFX>());
        Stage.Set(ship.ShipAnimation, "data", new AirshipAnimation.DataPayload { avgForwardAccel = 1 });
        ship.ShipAnimation.SetEngineSoundState(true);
        ship.ShipAnimation.UpdateShipMovingSound();
        ship.ShipAnimation.SetEngineSoundState(false);
        ship.ShipAnimation.UpdateShipMovingSound();
        AkSoundEngine.PostedEvents.Clear();
        ship.ShipAnimation.SetEngineSoundState(true);
        ship.ShipAnimation.UpdateShipMovingSound();
        Assert.Contains(AkSoundEngine.PostedEvents, e => e.eventName == "Play_Ship_MAB_Cruise_M" && e.gameObject == ship.gameObject);
    }
}
