/*
 * Exposes one public method that asks Unity to unload assets that are no longer referenced.
 */
using UnityEngine;

public class MemoryManager : MonoBehaviour
{
    public void UnloadAssets()
    {
        Resources.UnloadUnusedAssets();
    }
}
