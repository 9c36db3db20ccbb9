/*
 * Spawns an optional landscape prefab at a given position and rotation under a given parent, after
 * one end-of-frame wait. With no prefab set, the coroutine yields once and ends. PVPMap yields on
 * this coroutine, so its Start finishes only after the landscape has been instantiated.
 */
using System.Collections;
using UnityEngine;

public class SpawnOnStart : MonoBehaviour
{
    [SerializeField] private GameObject landScapePrefab;

    public IEnumerator SpawnMapLandscapeObject(Vector3 targetPosition, Quaternion rotation, Transform parent)
    {

        if (landScapePrefab == null)
        {
            yield return null;
        }
        else
            yield return StartCoroutine(DelaySpawnInLandscape(targetPosition, rotation, parent));
    }

    IEnumerator DelaySpawnInLandscape(Vector3 targetPosition, Quaternion rotation, Transform parent)
    {
        yield return new WaitForEndOfFrame();

        var tmpLandscapeObj = Instantiate(landScapePrefab);
        tmpLandscapeObj.transform.SetParent(parent);
        tmpLandscapeObj.transform.SetPositionAndRotation(targetPosition, rotation);
    }
}
