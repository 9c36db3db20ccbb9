using System;
using UnityEngine;

public class VoyageManager
{
    /// <summary>
    /// Moves the ship along the straight line toward the destination by the distance it could
    /// travel since the last play time.
    /// </summary>
    public static WorldCoords CalculateOfflineDistance(WorldCoords current, WorldCoords destination, long lastPlaytime)
    {
        float distance = WorldCoords.Distance(current, destination);
        double travelDistance = CalculateTravelDistanceWhileAway(lastPlaytime);
        // Lerp clamps the percentage, so a long absence stops the ship at the destination.
        // A zero distance places the ship at the destination.
        float percentage = distance > 0f ? (float)travelDistance / distance : 1f;

        return new WorldCoords(Vector3.Lerp(current.ToWorldPos(), destination.ToWorldPos(), percentage));
    }

    private static double CalculateTravelDistanceWhileAway(long lastPlaytime)
    {
        float playerShipSpeed = PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.GetMaxForwardSpeed();
        // The last play time must be a UTC file time value.
        DateTime lastPlaytimeDateTime = DateTime.FromFileTimeUtc(lastPlaytime);
        DateTime now = DateTime.UtcNow;
        // A clock set back before the last play time gives no progress instead of negative
        // progress.
        if (now < lastPlaytimeDateTime)
            return 0;
        // Uses full max speed for the whole time away: 3600 s at 10 units/s is 36000 units.
        return (now - lastPlaytimeDateTime).TotalSeconds * playerShipSpeed;
    }
}
