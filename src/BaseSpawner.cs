/*
 * Generic pooled spawner for a MonoBehaviour type T. Enabling starts the Spawn coroutine, which
 * waits one second and then waits for the pool to report ready before the subclass places its
 * start-up objects. SpawnObject takes an instance from the pool named poolName, places the
 * transform chosen by GetSpawnedObjectTransform, runs the OnObjectSpawned hook and tracks the
 * instance in spawnedObjects. Update then despawns every tracked object that IsOutOfRange reports.
 * Disabling despawns all tracked objects and stops the coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class BaseSpawner<T> : MonoBehaviour where T : MonoBehaviour {
    public string poolName;

    [MinMaxInt(0, 100)]
    public Vector2Int minMaxStartSpawn;
    
    [MinMax(-10000, 10000)]
    public Vector2 minMaxY;
    
    /// <summary>
    /// Only SpawnObject adds entries and only Despawn(T) removes them, so subclasses can cap
    /// spawning by reading Count.
    /// </summary>
    protected readonly List<T> spawnedObjects = new List<T>();

    private Coroutine spawnRoutine;

    protected abstract void SpawnObjectsAtStart();
    protected abstract bool IsOutOfRange(T spawnedObject);

    protected virtual void OnEnable() {
        spawnRoutine = StartCoroutine(Spawn());
    }

    protected virtual void OnDisable() {
        // Iterates backwards because Despawn(T) removes the entry from the list being walked; null
        // entries are skipped.
        for (int i = spawnedObjects.Count - 1; i >= 0; --i) {
            T spawnedObject = spawnedObjects[i];
            if (spawnedObject != null) {
            	Despawn(spawnedObject);
            }
        }
        if (spawnRoutine != null) {
            StopCoroutine(spawnRoutine);
            spawnRoutine = null;
        }
    }

    protected virtual IEnumerator Spawn() {
        yield return new WaitForSeconds(1f);
        // Checked once per frame after the one-second delay, so start-up spawning never begins
        // before the pool is ready.
        while (!ObjectPoolManager.instance.isReady) {
            yield return null;
        }
        SpawnObjectsAtStart();
    }

    protected Vector3 GetRandomEulerAngles() {
        float randomRotY = Random.Range(0f, 360f);
        return new Vector3(0, randomRotY, 0);
    }

    protected virtual void Update() {
        Despawn();
    }

    protected virtual void OnDrawGizmosSelected() {}

    public virtual void OnObjectSpawned(T spawnedObject) {}

    public virtual void OnObjectDespawning(T spawnedObject) {}

    public virtual T SpawnObject(Vector3 position, Quaternion rotation) {
        T spawnedObject = ObjectPoolManager.instance.SpawnPooledObject(poolName).GetComponent<T>();
        var spawnedObjectTransform = GetSpawnedObjectTransform(spawnedObject);
        // Position is set local to the transform's parent, while rotation is set in world space.
        spawnedObjectTransform.localPosition = position;
        spawnedObjectTransform.rotation = rotation;
        OnObjectSpawned(spawnedObject);
        spawnedObjects.Add(spawnedObject);
        return spawnedObject;
    }
    
    public virtual T SpawnObject(Vector3 position, Vector3 eulerAngles) {
        T spawnedObject = ObjectPoolManager.instance.SpawnPooledObject(poolName).GetComponent<T>();
        var spawnedObjectTransform = GetSpawnedObjectTransform(spawnedObject);
        spawnedObjectTransform.localPosition = position;
        spawnedObjectTransform.eulerAngles = eulerAngles;
        OnObjectSpawned(spawnedObject);
        spawnedObjects.Add(spawnedObject);
        return spawnedObject;
    }
    
    public virtual void Despawn() {
        // Backwards for the same reason as OnDisable: a removal inside a forward loop would skip
        // the next element.
        for (int i = spawnedObjects.Count - 1; i >= 0; --i) {
            T spawnedObject = spawnedObjects[i];
            if (IsOutOfRange(spawnedObject)) {
                Despawn(spawnedObject);
            }
        }
    }

    public virtual void Despawn(T spawnedObject) {
        OnObjectDespawning(spawnedObject);
        
        var spawnedObjectTransform = GetSpawnedObjectTransform(spawnedObject);
        // The pose is reset to identity rotation and zero local position before deactivation, so a
        // reused instance does not keep its old placement until SpawnObject sets a new one.
        spawnedObjectTransform.rotation = Quaternion.identity;
        spawnedObjectTransform.localPosition = Vector3.zero;
        spawnedObject.gameObject.SetActive(false);
        spawnedObjects.Remove(spawnedObject);
    }

    protected virtual Transform GetSpawnedObjectTransform(T spawnedObject) {
        return spawnedObject?.transform;
    }
}
