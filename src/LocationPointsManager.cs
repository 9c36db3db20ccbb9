/*
 * Each frame, once a SceneController exists and the player ship is present, pushes the ship's
 * position to every registered location point. Points join and leave through AddLocationPoint and
 * RemoveLocationPoint.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocationPointsManager : MonoBehaviour
{
    public static LocationPointsManager Inst;

    private List<AbstractLocationPoint> locationPointList = new List<AbstractLocationPoint>();

    private void Awake()
    {
        Inst = this;
    }

    private void Update()
    {
        if (SceneController.Inst == null) return;

        Airship ship = PlayerManager.Inst.Airship.GetPlayerShip();
        if (ship == null) return;
        Vector3 shipPosition = ship.Position();
        // If UpdatePlayerPosition adds or removes a point, the list changes mid-loop and the
        // enumeration throws.
        foreach (AbstractLocationPoint locationPoint in locationPointList)
        {
            locationPoint.UpdatePlayerPosition(shipPosition);
        }
    }
    public void AddLocationPoint(AbstractLocationPoint locationPoint)
    {
        locationPointList.Add(locationPoint);
    }
    public void RemoveLocationPoint(AbstractLocationPoint locationPoint)
    {
        locationPointList.Remove(locationPoint);
    }
}
