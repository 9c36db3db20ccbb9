/*
 * Merges the active child meshes under this object into one mesh with one submesh per distinct
 * material. In play mode it adds that mesh and a renderer to this object and hides the sources; in
 * edit mode it only totals vertex counts. AdvancedMerge collects the materials, builds one
 * combined mesh per material, then stacks those meshes as submeshes, so the submesh order matches
 * the material array given to the new renderer.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class CombineMeshes : MonoBehaviour
{
    /// <summary>
    /// Vertex total of the active MeshFilters on this object and its children, refreshed by
    /// CountVertex when enabled outside play mode.
    /// </summary>
    public float vertexCount;
    void OnEnable()
    {
        if(!Application.isPlaying)
        CountVertex();
    }
    void Start()
    {
        if (Application.isPlaying)
            AdvancedMerge();
    }

    void Update()
    {
        
    }

    private void AdvancedMerge()
    {
        // The root is moved to the origin with no rotation during the merge and restored
        // afterwards, so worldToLocalMatrix only undoes scale and the merged vertices end up in
        // the root's local space.
        Quaternion oldRot = transform.rotation;
        Vector3 oldPos = transform.position; 
        transform.rotation = Quaternion.identity;
        transform.position = Vector3.zero;

        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>(false);

        List<Material> materials = new List<Material>();
        //gets a list of all materials found on both this gameobject and its children
        foreach (MeshRenderer renderer in GetComponentsInChildren<MeshRenderer>(false))
        {
            // The root's own renderer is skipped, so its materials are not collected.
            if (renderer.transform == transform)
            {
                continue;
            }
            foreach (Material material in renderer.sharedMaterials)
            {
                // Contains keeps each material once; its index in this list becomes its submesh
                // index in the final mesh.
                if (!materials.Contains(material))
                    materials.Add(material);
            }
        }

        //Get a list of all meshes for each material
        List<Mesh> subMeshes = new List<Mesh>();
        foreach (Material material in materials)
        {

            List<CombineInstance> combiners = new List<CombineInstance>();
            foreach (MeshFilter meshFilter in meshFilters)
            {
                if (meshFilter.transform == transform)
                {
                    continue;
                }
                MeshRenderer renderer = meshFilter.GetComponent<MeshRenderer>();

                if (renderer == null)
                {
                    Debug.LogError(meshFilter.name + " has no MeshRenderer");
                    continue;
                }

                Material[] localMaterials = renderer.sharedMaterials;
                for (int materialIndex = 0; materialIndex < localMaterials.Length; materialIndex++)
                {
                    if (localMaterials[materialIndex] != material)
                    {
                        continue;
                    }

                    CombineInstance combiner = new CombineInstance();
                    combiner.mesh = meshFilter.sharedMesh;
                    // Every submesh of a child drawn with this material is added; for example, a
                    // child with materials [A, B] contributes its submesh 1 to B's mesh.
                    combiner.subMeshIndex = materialIndex;
                    combiner.transform = transform.worldToLocalMatrix * meshFilter.transform.localToWorldMatrix;
                    combiners.Add(combiner);
                }
            }

            Mesh mesh = new Mesh();
            // True merges all parts into a single submesh, giving one mesh per material.
            mesh.CombineMeshes(combiners.ToArray(), true);
            subMeshes.Add(mesh);
        }

        //each material has a combined mesh, so now combine the per material meshes into 1 final mesh. (1draw call per material)
        List<CombineInstance> finalCombiners = new List<CombineInstance>();
        foreach (Mesh mesh in subMeshes)
        {
            CombineInstance combiner = new CombineInstance();
            combiner.mesh = mesh;
            combiner.subMeshIndex = 0;
            combiner.transform = Matrix4x4.identity;
            finalCombiners.Add(combiner);
        }
        Mesh finalMesh = new Mesh();
        finalMesh.name = "finalMesh";
        // False keeps each per-material mesh as its own submesh, so materials [A, B] become
        // submeshes 0 and 1, matching the sharedMaterials assigned below.
        finalMesh.CombineMeshes(finalCombiners.ToArray(), false);

        gameObject.AddComponent<MeshFilter>().sharedMesh = finalMesh;
        gameObject.AddComponent<MeshRenderer>().sharedMaterials = materials.ToArray();
        transform.rotation = oldRot;
        transform.position = oldPos;

        // The source objects are deactivated so the merged mesh replaces them.
        foreach (MeshFilter meshFilter in meshFilters)
        {
            meshFilter.gameObject.SetActive(false);
        }
    }
    public void CountVertex()
    {
        vertexCount = 0;
        foreach (MeshFilter mesh in GetComponentsInChildren<MeshFilter>())
        {
            vertexCount += mesh.sharedMesh.vertexCount;
        }
    }
}
