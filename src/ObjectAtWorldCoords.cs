/*
 * On Start, moves this object to the scene position of its world coordinates, with the height
 * replaced by yPos.
 */
using UnityEngine;

public class ObjectAtWorldCoords : MonoBehaviour
{
    [SerializeField]
    private WorldCoords worldCoords;

    [SerializeField]
    private float yPos;
    void Start()
    {
        Vector3 posCache = WorldOriginManager.GetScenePosFromWorldCoords(worldCoords);
        posCache.y = yPos;
        transform.position = posCache;
    }    
}
