/*
 * Marks a spot where a random encounter can trigger. Init stores the encounter data,
 * UpdatePlayerPosition then flags whether the player ship lies within its area range, and the flag
 * is read through IsPlayerShipEnter.
 */
using UnityEngine;

public class EncounterRandomArea : MonoBehaviour
{
    public int Id;

    private RandomEncounterData encounterData;
    private bool isPlayerShipInArea = false;
    public RandomEncounterData EncounterData { get => encounterData; set => encounterData = value; }
    public bool IsPlayerShipEnter { get => isPlayerShipInArea; set => isPlayerShipInArea = value; }

    public void Init(RandomEncounterData randomEncounter)
    {
        encounterData = randomEncounter;
    }

    /// <summary>
    /// The test is strict, so a ship exactly at Arearange counts as outside; encounterData must be
    /// set by Init first.
    /// </summary>
    public void UpdatePlayerPosition(Vector3 playerPos)
    {
        isPlayerShipInArea = Vector3.Distance(playerPos, gameObject.transform.position) < encounterData.Arearange;
    }

    private void OnDrawGizmosSelected()
    {
        // Drawn only in play mode, where Init has had a chance to set encounterData.
        if (!Application.isPlaying)
            return;

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, encounterData.Arearange);
    }
}
