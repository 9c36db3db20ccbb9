/*
 * Runs when enabled, including in edit mode. It moves every child mesh filter under generated
 * "CombineN" child objects, each carrying a CombineMeshes component, starting a new group once the
 * running vertex total reaches the threshold. It then calls CountVertex on each group and removes
 * itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CombineMeshesAutoGroup : MonoBehaviour
{
    float threshold = 65000f;
    private float vertexCount;
    void OnEnable()
    {
        vertexCount = 0;

        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
        int groupNumber = 1;

        GameObject cb = new GameObject("Combine" + groupNumber.ToString());
        cb.transform.SetParent(this.transform, false);


        cb.AddComponent<CombineMeshes>();

        foreach (MeshFilter mf in meshFilters)
        {
            vertexCount += mf.sharedMesh.vertexCount;
            // For example, meshes of 40000 and 30000 vertices give a total of 70000, which is not
            // below 65000, so the second mesh starts Combine2 with a count of 30000.
            if (vertexCount < threshold)
            {

                mf.transform.SetParent(cb.transform);

            }
            else
            {
                vertexCount = 0;
                groupNumber++;
                cb = new GameObject("Combine" + groupNumber.ToString());
                cb.transform.SetParent(this.transform, false);
                cb.AddComponent<CombineMeshes>();

                vertexCount += mf.sharedMesh.vertexCount;
                mf.transform.SetParent(cb.transform);
            }


        }

        foreach (var item in GetComponentsInChildren<CombineMeshes>())
            item.CountVertex();

        // Removing only this component stops the grouping from running again on a later enable.
        DestroyImmediate(this);
    }
}
