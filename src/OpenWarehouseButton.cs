/*
 * Wires one button either to open a port's warehouse cargo view from the map or to run a
 * facility's callback, and checks the save profile for visited warehouse ports; Reset hides the
 * button and drops its handlers.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OpenWarehouseButton : MonoBehaviour
{
    [SerializeField] Button btn;
    int cachePortId = -1;

    public static bool IsPortVisited(int basePortId)
    {
        return PlayerManager.Inst.Profile.SaveVisitedWarehousePortIDList.Contains(basePortId);
    }

    public void SetupClickButtonFromMap(int basePortId)
    {
        cachePortId = basePortId;

        // Listeners are cleared before adding so repeated setups never stack click handlers.
        btn.onClick.RemoveAllListeners();
        btn.gameObject.SetActive(true);

        btn.onClick.AddListener(() =>
        {
            if (PersistencePanel.Inst != null)
            {
                PersistencePanel.Inst.OpenShipCargo(cachePortId, -1);
            }
        });
    }

    public void SetupClickButtonFromFacility(UnityAction callback)
    {
        btn.onClick.RemoveAllListeners();
        btn.gameObject.SetActive(true);

        btn.onClick.AddListener(() =>
        {
            callback?.Invoke();
        });
    }


    public void Reset()
    {
        btn.onClick.RemoveAllListeners();
        btn.gameObject.SetActive(false);
    }
}
