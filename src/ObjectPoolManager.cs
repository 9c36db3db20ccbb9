/*
 * Keeps named pools of pre-built GameObjects that callers activate on demand instead of
 * instantiating them each time. On Start, a coroutine fills the pools one after another, creating
 * one instance per frame, and sets isReady only once every pool has reached its initialSize.
 * SpawnPooledObject reuses a random inactive instance and grows the pool when none is free.
 * Deactivating a spawned object is what makes it available again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolManager : MonoBehaviour
{
    public static ObjectPoolManager instance { get; private set; }
    public bool isReady { get; private set; }

    public List<ObjectPool> objectPools = new List<ObjectPool>();

    private void Awake()
    {
        // Singleton pattern
        if (instance != null)
        {
            // A second manager destroys its own GameObject, so the static instance keeps pointing
            // at the first one.
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    private IEnumerator Start()
    {
        foreach (var objectPool in objectPools)
        {
            yield return InstantiateObjectsToPool(objectPool);
        }
        isReady = true;
    }

    public GameObject SpawnPooledObject(string poolName)
    {
        return SpawnPooledObject(poolName, Vector3.zero, Quaternion.identity);
    }

    public GameObject SpawnPooledObject(string poolName, Vector3 position, Quaternion rotation)
    {
        //check pool existence by their name
        ObjectPool pool = objectPools.Find(x => x.name == poolName);
        // An unknown pool name yields null rather than an error, so callers must check the result.
        if (pool == null)
        {
            return null;
        }

        //try to get object from pool that are not yet activated
        GameObject gameObject;
        List<GameObject> inactiveObjects = pool.gameObjects.FindAll(x => !x.activeSelf);
        if (inactiveObjects == null || inactiveObjects.Count == 0)
        {
            //if no available inactive objects in pool, instantiate a new one
            gameObject = InstantiateObjectToPool(pool);
        }
        else
        {
            //otherwise, do random access within inactive objects
            int randInt = Random.Range(0, inactiveObjects.Count);
            gameObject = inactiveObjects[randInt];
        }

        //set position to prop object position
        gameObject.transform.position = new Vector3(position.x, gameObject.transform.parent != null ? gameObject.transform.parent.position.y : position.y, position.z);
        gameObject.transform.rotation = rotation;
        gameObject.SetActive(true);
        return gameObject;
    }

    // Create all initial objects and deactivate them
    private IEnumerator InstantiateObjectsToPool(ObjectPool objectPool)
    {
        for (int i = 0; i < objectPool.initialSize; i++)
        {
            InstantiateObjectToPool(objectPool);
            // Spreads creation over frames, one instance per frame.
            yield return null;  
        }
    }

    private GameObject InstantiateObjectToPool(ObjectPool objectPool)
    {
        GameObject gameObject = Instantiate(objectPool.prefabs[Random.Range(0, objectPool.prefabs.Length)]);
        if (objectPool.parent != null)
        {
            gameObject.transform.SetParent(objectPool.parent);
        }

        gameObject.SetActive(false);
        objectPool.gameObjects.Add(gameObject);
        return gameObject; ;
    }
}
