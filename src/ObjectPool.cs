/*
 * Serialized settings for one named pool, plus the runtime list of every instance the pool has
 * created.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ObjectPool
{
    public string name;
    public GameObject[] prefabs;
    public Transform parent;
    public int initialSize;

    [HideInInspector] public List<GameObject> gameObjects = new List<GameObject>();
}
