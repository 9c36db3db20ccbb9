/*
 * Builds the spawn tables for each faction when the map starts. After the last faction it waits to
 * the end of the frame and instantiates the map-elements prefab under the map at
 * elementSpawnPoint. It then yields on that object's landscape spawn at landscapeSpawnPoint.
 * PVPFactionSpawnPoints turns each team transform's children into an ordered spawn list, keyed by
 * the team transform.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class PVPMap : MonoBehaviour
{
    public PVPFactionSpawnPoints[] FactionSpawnPoints;

    [Header("SpawnPoints")]
    [SerializeField] private Transform elementSpawnPoint;
    [SerializeField] private Transform landscapeSpawnPoint;

    [Header("Prefab")]
    [SerializeField] private SpawnOnStart mapElementsPrefab;
    
    IEnumerator Start()
    {
        // The element spawning sits inside the loop at the last index, so a map with no faction
        // entries spawns no elements or landscape.
        for (int i = 0; i < FactionSpawnPoints.Length; i++)
        {
            FactionSpawnPoints[i].Initialize();
            if (i == FactionSpawnPoints.Length - 1)
            {
                yield return new WaitForEndOfFrame();

                var tmpMapElements = Instantiate(mapElementsPrefab);
                tmpMapElements.transform.SetParent(transform);
                tmpMapElements.transform.SetPositionAndRotation(elementSpawnPoint.transform.position, elementSpawnPoint.transform.rotation);

                yield return tmpMapElements.SpawnMapLandscapeObject(landscapeSpawnPoint.position, landscapeSpawnPoint.rotation, transform);
            }
        }
    }

}

[Serializable]
public class PVPFactionSpawnPoints
{
    [FormerlySerializedAs("Team")]
    public Transform[] Teams;

    /// <summary>
    /// Keyed by the team Transform itself. The value arrays keep child order, so spawn index j is
    /// child j.
    /// </summary>
    public Dictionary<Transform, Transform[]> TeamSpawnPoints = new Dictionary<Transform, Transform[]>();
    bool initialized = false;

    /// <summary>
    /// Maps each team transform to its children as spawn points; a team with no children gets no
    /// entry. A spawn point read before the map's Start has already initialized it.
    /// </summary>
    public void Initialize()
    {
        if (initialized)
        {
            return;
        }
        for (int i = 0; i < Teams.Length; i++)
        {
            var tmp = new Transform[Teams[i].childCount];
            for (int j = 0; j < Teams[i].childCount; j++)
            {
                tmp[j] = Teams[i].GetChild(j);

                if (j == Teams[i].childCount - 1)
                {
                    TeamSpawnPoints.Add(Teams[i], tmp);
                }

                // The flag is set only inside the child loop. If no team has children it stays
                // false, and later calls rescan without adding entries.
                initialized = true;
            }

        }
    }

    public Transform GetSpawnPositionFromTeam(int team, int spawnIndex)
    {
        if (!initialized)
        {
            Initialize();
        }

        // Bounds-checks the team and the spawn index and returns null when either is too large.
        // For example, team 1 with 3 children and spawnIndex 3 returns null.
        if (Teams.Length > team && TeamSpawnPoints[Teams[team]].Length > spawnIndex)
        {
            return TeamSpawnPoints[Teams[team]][spawnIndex];
        }
        return null;
    }
}
