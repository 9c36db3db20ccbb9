/*
 * Keeps a floating world origin. When the player's ship drifts past a threshold, the ship's offset
 * is added to the static worldCoords and subtracted from every registered MoveAbleObject, so world
 * positions are unchanged while the ship returns near the scene origin. The static helpers convert
 * between world coordinates (shard, tile, coordinate) and scene or absolute positions relative to
 * worldCoords. Each shift also recomputes the skybox shader offset from worldCoords minus
 * originCoords.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldOriginManager : MonoBehaviour
{
    public static WorldOriginManager Inst;
    /// <summary>
    /// Distance checks run only on frames whose frameCount is a multiple of this.
    /// </summary>
    private const int UPDATE_INTERVAL = 3;
    /// <summary>
    /// A shard step is worth 50000 scene units and a tile step 50 in the conversions below.
    /// </summary>
    public const int SIZE_PER_SHARD = 50000;
    public const int SIZE_PER_TILE = 50;
    public const int MAX_SHARD_AMMOUNT = 1000;
    public const int MAX_TILE_AMMOUNT = 1000;

    private float cameraXoffset, cameraYoffset;
    /// <summary>
    /// Horizontal distance from the scene origin the ship may reach before a shift; the check
    /// compares squared lengths.
    /// </summary>
    public float threshold = 1000f;
    /// <summary>
    /// After a shift, rigidbodies whose local position lies beyond this get sleepThreshold
    /// float.MaxValue so they fall asleep, and the rest get defaultSleepThreshold; 0 or less skips
    /// this step.
    /// </summary>
    public float physicsThreshold = 1000f;
    public float defaultSleepThreshold = 0.14f;

    private List<MoveAbleObject> objectsToMove = new List<MoveAbleObject>();

    /// <summary>
    /// The current scene origin in world coordinates; every static conversion is relative to it.
    /// </summary>
    public static WorldCoords worldCoords;
    // origin of skybox moving origin
    public static WorldCoords originCoords = new WorldCoords(new Vector2Int(62, -18), new Vector2Int(0, 500), new Vector2Int(0, 0));
    private static WorldCoords silberblumHqWorldCoords = new WorldCoords(new Vector2Int(60, -18), new Vector2Int(652, 576), new Vector2Int(48, 3));
    public bool disableUpdate = false;

    /// <summary>
    /// Particle buffer reused across systems and grown to the largest maxParticles seen.
    /// </summary>
    private ParticleSystem.Particle[] parts;

    private void Awake()
    {
        Inst = this;
    }

    /// <summary>
    /// Does nothing while disableUpdate is set; otherwise it checks on every third frame.
    /// </summary>
    public void UpdateWorldOrigin()
    {
        if (disableUpdate)
            return;
        if (Time.frameCount % UPDATE_INTERVAL == 0)
            PositionChecker();
    }

    /// <summary>
    /// The fine coordinate difference is rounded to whole units; for example, one tile and 10.4
    /// units east gives x = 50 + 10 = 60. The result is written into the static resultScenePos,
    /// whose y is left as it was, and a copy is returned.
    /// </summary>
    public static Vector3 GetScenePosFromWorldCoords(WorldCoords coords)
    {
        Vector2 shardsDifference = (coords.currentShard - worldCoords.currentShard) * SIZE_PER_SHARD;
        Vector2 tileDiffernece = (coords.currentTile - worldCoords.currentTile) * SIZE_PER_TILE;
        Vector2 coordDifference = Vector2Int.RoundToInt(coords.currentCoordinate - worldCoords.currentCoordinate);
        Vector2 result = shardsDifference + tileDiffernece + coordDifference;
        resultScenePos.x = result.x;
        resultScenePos.z = result.y;
        return resultScenePos;
    }
    /// <summary>
    /// Gives the same rounded result, written into the caller's vector with y set to 0 and without
    /// touching resultScenePos.
    /// </summary>
    public static void GetScenePosFromWorldCoords(WorldCoords coords, ref Vector3 vector3)
    {
        Vector2 shardsDifference = (coords.currentShard - worldCoords.currentShard) * SIZE_PER_SHARD;
        Vector2 tileDiffernece = (coords.currentTile - worldCoords.currentTile) * SIZE_PER_TILE;
        Vector2 coordDifference = Vector2Int.RoundToInt(coords.currentCoordinate - worldCoords.currentCoordinate);
        Vector2 result = shardsDifference + tileDiffernece + coordDifference;
        vector3.x = result.x;
        vector3.y = 0;
        vector3.z = result.y;
    }

    /// <summary>
    /// Like GetScenePosFromWorldCoords, but the fractional coordinate difference is kept.
    /// </summary>
    public static Vector3 GetScenePosFromWorldCoordsPrecise(WorldCoords coords)
    {
        Vector2 shardsDifference = (coords.currentShard - worldCoords.currentShard) * SIZE_PER_SHARD;
        Vector2 tileDiffernece = (coords.currentTile - worldCoords.currentTile) * SIZE_PER_TILE;
        Vector2 coordDifference = (coords.currentCoordinate - worldCoords.currentCoordinate);
        Vector2 result = shardsDifference + tileDiffernece + coordDifference;
        resultScenePos.x = result.x;
        resultScenePos.z = result.y;
        return resultScenePos;
    }

    /// <summary>
    /// Absolute position truncated to whole kilometres: shard 2, tile 3 and coordinate 500 give 100
    /// + 0.15 + 0.5 = 100.65, so 100.
    /// </summary>
    public static Vector3 GetWorldPosFromWorldCoordsInKM(WorldCoords coords)
    {
        Vector2 shardsDifference = (coords.currentShard) * (SIZE_PER_SHARD * 0.001f);
        Vector2 tileDiffernece = (coords.currentTile) * (SIZE_PER_TILE * 0.001f);
        Vector2 coordDifference = new Vector2(coords.currentCoordinate.x / 1000f, coords.currentCoordinate.y / 1000f);
        Vector2 result = shardsDifference + tileDiffernece + coordDifference;
        resultScenePos.x = (int)result.x;
        resultScenePos.z = (int)result.y;
        return resultScenePos;
    }

    /// <summary>
    /// Absolute position in scene units, not relative to worldCoords, truncated toward zero.
    /// </summary>
    public static Vector3 GetWorldPosFromWorldCoords(WorldCoords coords)
    {
        Vector2 shardsDifference = (coords.currentShard) * SIZE_PER_SHARD;
        Vector2 tileDiffernece = (coords.currentTile) * SIZE_PER_TILE;
        Vector2 coordDifference = new Vector2(coords.currentCoordinate.x, coords.currentCoordinate.y);
        Vector2 result = shardsDifference + tileDiffernece + coordDifference;
        resultScenePos.x = (int)result.x;
        resultScenePos.z = (int)result.y;
        return resultScenePos;
    }

    /// <summary>
    /// Shared output of the conversion methods above, none of which writes its y.
    /// </summary>
    public static Vector3 resultScenePos;

    /// <summary>
    /// Adds the scene x and z to worldCoords' coordinate, then ValidateTilePosition normalises the
    /// result into tile and shard terms.
    /// </summary>
    public static WorldCoords GetWorldCoordsFromScenePos(Vector3 pos)
    {
        WorldCoords result = worldCoords;
        result.currentCoordinate += new Vector2(pos.x, pos.z);
        result.ValidateTilePosition();
        return result;
    }

    public void AddObjectToMove(MoveAbleObject objectToMove)
    {
        objectsToMove.Add(objectToMove);
    }
    public void RemoveObjectToMove(MoveAbleObject objectToMove)
    {
        objectsToMove.Remove(objectToMove);
    }

    public Vector2 GetCurrentWorldTile()
    {
        return worldCoords.currentShard;
    }

    public Vector2 GetCurrent175Tile()
    {
        return worldCoords.currentTile;
    }

    public Vector2 GetCurrentWorldPosition()
    {
        return worldCoords.currentCoordinate;
    }


    /// <summary>
    /// Shifts at once, whatever the threshold; a ship already at the origin gives a zero shift.
    /// </summary>
    public void ForceMovePosition()
    {
        PositionChecker(true);
    }
    private void PositionChecker(bool force = false)
    {
        // The ship's position acts as the camera position; y is dropped so only horizontal
        // distance counts and objects never shift vertically.
        Vector3 cameraPosition = PlayerManager.Inst.Airship.GetPlayerShip().Position();
        cameraPosition.y = 0;
        if (!force && cameraPosition.sqrMagnitude <= threshold * threshold)
            return;
        // The same offset goes into worldCoords and out of every object, which keeps world
        // positions constant.
        CalculateTilePosition(cameraPosition);
        MoveGameObjects(cameraPosition);
    }
    private void CalculateTilePosition(Vector3 moveVector)
    {
        worldCoords.currentCoordinate.x += moveVector.x;
        worldCoords.currentCoordinate.y += moveVector.z;
        worldCoords.ValidateTilePosition();
        UpdateSkyboxOrigin();
    }
    private void MoveGameObjects(Vector3 moveVector)
    {
        foreach (var item in objectsToMove)
        {
            // Moving each registered root back by the ship's offset brings the ship near the scene
            // origin.
            item.transform.localPosition -= moveVector;

            var ps = item.gameObject.GetComponentsInChildren<ParticleSystem>();
            foreach (var particleSystem in ps)
            {
                // Only world-space particles need moving; local-space particles follow their
                // transform.
                if (particleSystem.main.simulationSpace != ParticleSystemSimulationSpace.World)
                    continue;

                int maxParticles = particleSystem.main.maxParticles;
                if (maxParticles <= 0)
                    continue;

                bool isPaused = particleSystem.isPaused;
                bool isPlaying = particleSystem.isPlaying;
                // The system is paused while its particles are read and rewritten, and played
                // again only if it was playing, so a paused system stays paused.
                if (!isPaused)
                    particleSystem.Pause();
                if (parts == null || parts.Length < maxParticles)
                {
                    parts = new ParticleSystem.Particle[maxParticles];
                }
                int particleCount = particleSystem.GetParticles(parts);
                for (int i = 0; i < particleCount; i++)
                {
                    parts[i].position -= moveVector;
                }
                particleSystem.SetParticles(parts, particleCount);
                if (isPlaying)
                    particleSystem.Play();
            }

            var swps = item.gameObject.GetComponentsInChildren<ShipWaveParticleGroup>();
            foreach (var swp in swps)
            {
                swp.Reorigin();
            }

            if (physicsThreshold > 0)
            {
                float sqrPhysicsThreshold = physicsThreshold * physicsThreshold;
                var rigs = item.gameObject.GetComponentsInChildren<Rigidbody>();
                foreach (var rig in rigs)
                {
                    if (rig.gameObject.transform.localPosition.sqrMagnitude > sqrPhysicsThreshold)
                        rig.sleepThreshold = float.MaxValue;
                    else
                        rig.sleepThreshold = defaultSleepThreshold;
                }
            }

            var cloths = item.gameObject.GetComponentsInChildren<Cloth>();
            foreach (var cloth in cloths)
            {
                // ClearTransformMotion stops the cloth from simulating the jump as movement;
                // inactive cloth is skipped.
                if (cloth.gameObject.activeInHierarchy)
                    cloth.ClearTransformMotion();
            }

            // Listeners are called only after the particles, rigidbodies and cloth of this object
            // have been adjusted.
            item.InvokeOnMoveWorldCoordinate();
        }
    }

    /// <summary>
    /// The offset is the negated absolute position of worldCoords relative to originCoords,
    /// truncated to whole units.
    /// </summary>
    public static void UpdateSkyboxOrigin()
    {
        Vector3 originPosition = GetWorldPosFromWorldCoords(worldCoords - originCoords);
        originPosition *= -1;
        Shader.SetGlobalVector("_FloatingOriginOffset", new Vector4(originPosition.x, originPosition.y, originPosition.z, 0));
    }

    /// <summary>
    /// Sets the scene origin to one of two fixed coordinates and refreshes the skybox offset; scene
    /// objects are not moved.
    /// </summary>
    public static void ResetWorldCoordsAndUpdateSkyboxOrigin(bool toSilberblumHq = false)
    {
        if (toSilberblumHq)
        {
            worldCoords = silberblumHqWorldCoords;
        }
        else
        {
            worldCoords = originCoords;
        }

        UpdateSkyboxOrigin();
    }
}
