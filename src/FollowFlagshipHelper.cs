/*
 * Works out an escort's 1-based place in the player's fleet, then an offset behind and to one side
 * of the flagship.
 */
using UnityEngine;

public static class FollowFlagshipHelper
{
    /// <summary>
    /// Counts from 1 in escort order, so with escorts A, B, C and airship B the result is 2; a ship
    /// not in the list gets count plus one.
    /// </summary>
    public static int FindSelfShipIndex(Airship airship)
    {
        var escortShips = PlayerManager.Inst.Airship.GetEscortShipsPointer();

        int posIndex = 1;

        foreach (var _ship in escortShips)
        {
            if (_ship.GetShip() == airship)
                break;

            ++posIndex;
        }

        return posIndex;
    }

    /// <summary>
    /// Even indices go to the flagship's right and odd ones to its left, half a unit back. With
    /// distance 10, forward (0,0,1), right (1,0,0) and index 2, the result is (10,0,-5); no
    /// position is added.
    /// </summary>
    public static Vector3 GetFleetFormationPosition(Airship airship, Airship flagShip, int posIndex)
        => (-flagShip.transform.forward / 2f + (posIndex % 2 == 0 ? flagShip.transform.right : -flagShip.transform.right)) * airship.StateController.FleetFormationDistance;
}
