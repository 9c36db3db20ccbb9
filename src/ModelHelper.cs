using UnityEngine;

public static class ModelHelper
{
    /// <summary>
    /// World-space bounds around every renderer under the object, the object's own included. An
    /// object with no renderer gives an empty box at its position.
    /// </summary>
    public static Bounds RecursiveMeshBB(GameObject gameObject)
    {
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        if (renderers.Length == 0)
        {
            return new Bounds(gameObject.transform.position, Vector3.zero);
        }

        Bounds bounds = renderers[0].bounds;
        for (int i = 1; i < renderers.Length; i++)
        {
            bounds.Encapsulate(renderers[i].bounds);
        }

        return bounds;
    }
}
