/*
 * Spawns a row-by-column grid of randomly picked island prefabs, spaced distance apart on the XZ
 * plane; seeding the global random from seed makes the picks and island seeds repeatable.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ProceduralGeneration
{
    public class SimpleSpawner : MonoBehaviour
    {
        public ProceduralIsland[] islandPrefabs;

        public int seed;
        public int row;
        public int column;
        public float distance = 2000f;

        readonly List<ProceduralIsland> islands = new List<ProceduralIsland>();

        void Start()
        {
            Random.InitState(seed);
            for (int row = 0; row < this.row; row++)
            {
                for (int column = 0; column < this.column; column++)
                {
                    int index = Random.Range(0, islandPrefabs.Length);
                    ProceduralIsland island = Instantiate(islandPrefabs[index]);
                    island.transform.position = new Vector3(distance * column, 0f, distance * row);
                    // Int overload, so int.MaxValue itself is never drawn; the island's Start runs
                    // after Instantiate returns, so it sees this seed.
                    island.seed = Random.Range(int.MinValue, int.MaxValue);
                    islands.Add(island);
                }
            }
        }
    }
}
