/*
 * Builds a port island when it starts, in edit mode as well. It disables every child light,
 * including inactive ones, waits one frame, runs each terrain generator in order and then the tree
 * generator. SetRenderEnable toggles the listed render objects.
 */
using ProceduralGeneration;
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class PortIsland : MonoBehaviour
{
    public TerrainGenerator[] terrainGenerators;
    public TreeGeneratorFromMoistureMap treeGenerator;
    public GameObject[] renderObjects;

    private IEnumerator Start()
    {
        foreach (var l in GetComponentsInChildren<Light>(true))
        {
            l.gameObject.SetActive(false);
        }

        yield return null;

        foreach (var terrain in terrainGenerators)
        {
            // A null entry yields null, which only waits one frame.
            yield return terrain?.Generate();
        }

        treeGenerator?.Generate();
    }

    public void SetRenderEnable(bool enable)
    {
        foreach (var obj in renderObjects)
        {
            obj.SetActive(enable);
        }
    }
}
