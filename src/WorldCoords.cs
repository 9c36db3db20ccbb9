using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A world position made of shard, tile and a local coordinate inside the tile. Tiles are 50 units
/// and a shard is 1000 tiles.
/// </summary>
[System.Serializable]
public struct WorldCoords : IEquatable<WorldCoords>
{
    public Vector2 currentShard;
    public Vector2 currentTile;
    public Vector2 currentCoordinate;

    public WorldCoords(Vector2 shard, Vector2 tile, Vector2 coordinate)
    {
        currentShard = shard;
        currentTile = tile;
        currentCoordinate = coordinate;
    }

    public WorldCoords(WorldCoords worldCoords)
    {
        currentShard = worldCoords.currentShard;
        currentTile = worldCoords.currentTile;
        currentCoordinate = worldCoords.currentCoordinate;
    }

    public WorldCoords(Vector3 pos)
    {
        // A Vector3 is treated as x/z offsets from the origin tile and normalized into tiles and
        // shards.
        currentShard = Vector2Int.zero;
        currentTile = Vector2Int.zero;
        currentCoordinate = new Vector2(pos.x, pos.z);
        ValidateTilePosition();
    }

    public WorldCoords(float[] locationArray)
    {
        // The array must hold exactly six values, in order shard x,y, tile x,y, coordinate x,y;
        // any other length gives the origin.
        if (locationArray.Length == 6)
        {
            currentShard = new Vector2Int((int)locationArray[0], (int)locationArray[1]);
            currentTile = new Vector2Int((int)locationArray[2], (int)locationArray[3]);
            currentCoordinate = new Vector2(locationArray[4], locationArray[5]);
        }
        else
        {
            currentShard = Vector2.zero;
            currentTile = Vector2.zero;
            currentCoordinate = Vector2.zero;
        }
    }

    public WorldCoords(List<float> locationList)
    {
        if (locationList.Count == 6)
        {
            currentShard = new Vector2Int((int)locationList[0], (int)locationList[1]);
            currentTile = new Vector2Int((int)locationList[2], (int)locationList[3]);
            currentCoordinate = new Vector2(locationList[4], locationList[5]);
        }
        else
        {
            currentShard = Vector2.zero;
            currentTile = Vector2.zero;
            currentCoordinate = Vector2.zero;
        }
    }

    /// <summary>
    /// Carries the coordinate into the range [0, 50) of its tile and the tile into [0, 1000) of its
    /// shard, adjusting the next level up. Example: x = -20 becomes tile -1 and coordinate 30.
    /// </summary>
    public void ValidateTilePosition()
    {
        int tileSize = 50;
        int shardSize = 1000;

        if (currentCoordinate.x < 0 || currentCoordinate.x >= tileSize)
        {
            //Using integer division can round strangely, so an if is used to check for exact turn over value.
            int newCoordinate = (int)currentCoordinate.x / tileSize;

            // The remainder decides the step down, so -50 stays at -1 while -0.5 becomes -1
            // and 49.5.
            if (currentCoordinate.x % tileSize != 0 && currentCoordinate.x < 0)
            {
                newCoordinate -= 1;
            }

            currentCoordinate.x -= (newCoordinate * tileSize);
            currentTile.x += newCoordinate;
        }

        if (currentTile.x < 0 || currentTile.x >= shardSize)
        {
            //Using integer division can round strangely, so an if is used to check for exact turn over value.
            int newTile = (int)currentTile.x / shardSize;

            if ((currentTile.x % shardSize != 0 && currentTile.x < 0))
            {
                newTile -= 1;
            }

            currentTile.x -= (newTile * shardSize);
            currentShard.x += newTile;
        }

        if (currentCoordinate.y < 0 || currentCoordinate.y >= tileSize)
        {
            //Using integer division can round strangely, so an if is used to check for exact turn over value.
            int newCoordinate = (int)currentCoordinate.y / tileSize;

            if (currentCoordinate.y % tileSize != 0 && currentCoordinate.y < 0)
            {
                newCoordinate -= 1;
            }

            currentCoordinate.y -= (newCoordinate * tileSize);
            currentTile.y += newCoordinate;
        }

        // The shard carry applies only to the integer part held in tile, not to leftover
        // fractional tile values.
        if (currentTile.y < 0 || currentTile.y >= shardSize)
        {
            //Using integer division can round strangely, so an if is used to check for exact turn over value.
            int newTile = (int)currentTile.y / shardSize;

            if ((currentTile.y % shardSize != 0 && currentTile.y < 0))
            {
                newTile -= 1;
            }

            currentTile.y -= (newTile * shardSize);
            currentShard.y += newTile;
        }
    }

    public Vector3 ToWorldPos()
    {
        return WorldOriginManager.GetWorldPosFromWorldCoords(this);
    }

    /// <summary>
    /// A fast hash function (based on FNV) that generates a random enough int from three ints.
    /// </summary>
    /// <returns>An int representing a seed made from the WorldCoords.</returns>
    public int GenerateSeed()
    {
        uint hash1 = FNVHash((int)currentShard.x, (int)currentShard.y); // Hash for shard
        int hash2 = (int)FNVHash((int)currentTile.x, (int)currentTile.y); // Hash for tile
        int hash3 = (int)FNVHash((int)currentCoordinate.x, (int)currentCoordinate.y); // Hash for coordinate
        return Mathf.Abs((int)hash1 * hash2 * hash3) % (int)Mathf.Pow(2, 16); // Return hash adjusted down
    }

    /// <summary>
    /// Hashing function based on FNV, should be applied to each component of the WorldCoords to get a unique enough seed.
    /// </summary>
    /// <param name="x">The x value we want to hash.</param>
    /// <param name="y">The y value we want to hash.</param>
    /// <returns>A deterministic result based on the given x and y which is unique enough for most seed generation.</returns>
    private uint FNVHash(int x, int y)
    {
        // Only the product x*y is hashed, so (2,3) and (3,2), and any pair containing 0, give the
        // same hash.
        string str = Mathf.Abs((x * y)).ToString();
        uint hash = 0;
        for (uint i = 0; i < str.Length; i++)
        {
            // With hash starting at 0, the first multiply has no effect.
            hash *= 2166136261;
            hash ^= (byte)str[(int)i];
        }
        return hash;
    }

    public override string ToString()
    {
        return string.Format("[{0},{1}][{2},{3}][{4},{5}]",
                             currentShard.x,
                             currentShard.y,
                             currentTile.x,
                             currentTile.y,
                             Mathf.FloorToInt(currentCoordinate.x),
                             Mathf.FloorToInt(currentCoordinate.y));
    }

    public static bool operator !=(WorldCoords c1, WorldCoords c2)
    {
        return !c1.Equals(c2);
    }

    public static bool operator ==(WorldCoords c1, WorldCoords c2)
    {
        return c1.Equals(c2);
    }

    public static WorldCoords operator +(WorldCoords c1, WorldCoords c2)
    {
        WorldCoords c = new WorldCoords(c1.currentShard + c2.currentShard, c1.currentTile + c2.currentTile, c1.currentCoordinate + c2.currentCoordinate);
        c.ValidateTilePosition();
        return c;
    }

    public static WorldCoords operator +(WorldCoords c1, Vector3 c2)
    {
        WorldCoords c = c1;
        c.currentCoordinate += new Vector2(c2.x, c2.z);
        c.ValidateTilePosition();
        return c;
    }

    public static WorldCoords operator +(WorldCoords c1, Vector2 c2)
    {
        WorldCoords c = c1;
        c.currentCoordinate += new Vector2(c2.x, c2.y);
        c.ValidateTilePosition();
        return c;
    }

    public static WorldCoords operator -(WorldCoords c1, WorldCoords c2)
    {
        WorldCoords c = new WorldCoords(c1.currentShard - c2.currentShard, c1.currentTile - c2.currentTile, c1.currentCoordinate - c2.currentCoordinate);
        c.ValidateTilePosition();
        return c;
    }

    public static WorldCoords operator -(WorldCoords c1, Vector3 c2)
    {
        WorldCoords c = c1;
        c.currentCoordinate -= new Vector2(c2.x, c2.z);
        c.ValidateTilePosition();
        return c;
    }

    public static WorldCoords operator -(WorldCoords c1, Vector2 c2)
    {
        WorldCoords c = c1;
        c.currentCoordinate -= new Vector2(c2.x, c2.y);
        c.ValidateTilePosition();
        return c;
    }

    public static float Distance(WorldCoords c1, WorldCoords c2)
    {
        // The difference is normalized and then turned into a world position, so its length is the
        // distance.
        return (c1 - c2).ToWorldPos().magnitude;
    }

    public bool Equals(WorldCoords other)
    {
        // Exact float comparison: two positions are equal only if the same normalized values are
        // stored.
        return other.currentShard == currentShard
            && other.currentTile == currentTile
            && other.currentCoordinate == currentCoordinate;
    }

    public override int GetHashCode()
    {
        int hashCode = 1975556036;
        hashCode = hashCode * -1521134295 + EqualityComparer<Vector2>.Default.GetHashCode(currentShard);
        hashCode = hashCode * -1521134295 + EqualityComparer<Vector2>.Default.GetHashCode(currentTile);
        hashCode = hashCode * -1521134295 + EqualityComparer<Vector2>.Default.GetHashCode(currentCoordinate);
        return hashCode;
    }
}
