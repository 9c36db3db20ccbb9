/*
 * Builds a child water plane that takes the island's surface mesh and reshapes its vertices for
 * water. SpawnSurfaceClone creates the child object, hands its renderer to a SurfaceCloneDataHouse
 * for per-frame shading, and records it in two parallel lists. SurfaceCloneShape then assigns a
 * mesh to every recorded filter and, for water entries, moves the blue-marked vertices.
 * SpawnSurfaceClone has to run first, or the lists are empty and the lake height stays zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class IslandSurfaceClone : MonoBehaviour
{
    /// <summary>
    /// Parallel to SurfaceFilterGroup: entry i says whether filter i is a water plane, and both
    /// lists are appended together.
    /// </summary>
    private List<bool> IsWaterPlane = new List<bool>();
    private List<MeshFilter> SurfaceFilterGroup = new List<MeshFilter>();
    private GameObject SurfaceCloneObject;
    private MeshFilter SurfaceCloneFilter;
    private MeshFilter SurfaceMeshFilter;
    private MeshRenderer SurfaceCloneRenderer;
    private Canopy CanopyScript;
    private Color32 vertexColor;
    private float lakeHeight;

    void Awake()
    {

    }

    public void SpawnSurfaceClone(SurfaceCloneDataHouse canopyMother, Material waterMaterial)
    {
        SurfaceCloneObject = new GameObject();
        SurfaceCloneObject.transform.parent = gameObject.transform;
        SurfaceCloneFilter = SurfaceCloneObject.AddComponent<MeshFilter>();
        SurfaceCloneObject.AddComponent<MeshRenderer>();
        SurfaceCloneObject.name = "Watery Plane";
        SurfaceCloneObject.transform.localPosition = new Vector3(0, 0, 0);
        SurfaceCloneObject.transform.localScale = new Vector3(1, 1, 1);

        SurfaceCloneRenderer = SurfaceCloneObject.GetComponent<MeshRenderer>();
        SurfaceCloneRenderer.material = waterMaterial;
        SurfaceCloneRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        SurfaceCloneRenderer.receiveShadows = false;
        // Registering the renderer lets the data house's Update push island map, light and
        // time-of-day values onto it each frame.
        canopyMother.waters.Add(SurfaceCloneRenderer);
        IsWaterPlane.Add(true);

        SurfaceFilterGroup.Add(SurfaceCloneFilter);

        SurfaceMeshFilter = GetComponent<MeshFilter>();
        // The lake height is copied once here, so later changes on the data house are not seen by
        // this component.
        lakeHeight = canopyMother.lakeHeight;
    }

    public void SurfaceCloneShape(Mesh sourceMesh)
    {
        List<Vector3> pivot = new List<Vector3>();
        List<Color32> colorPivot = new List<Color32>();

        for (int i = 0; i < SurfaceFilterGroup.Count; i++)
        {
            if (Application.isPlaying)
            {
                SurfaceFilterGroup[i].mesh = sourceMesh;
            }
            else
            {
                // Outside play mode each filter gets its own copy, so the vertex edits below leave
                // sourceMesh untouched.
                SurfaceFilterGroup[i].sharedMesh = Instantiate(sourceMesh);
            }
        }

        for (int i = 0; i < IsWaterPlane.Count; i++)
        {
            if (!IsWaterPlane[i])
            {
                CanopyScript.quadMesh = sourceMesh;
            }
            else
            {
                pivot = new List<Vector3>();
                colorPivot = new List<Color32>();

                if (Application.isPlaying)
                {
                    SurfaceFilterGroup[i].mesh.GetVertices(pivot);
                    SurfaceFilterGroup[i].mesh.GetColors(colorPivot);
                }
                else
                {
                    SurfaceFilterGroup[i].sharedMesh.GetVertices(pivot);
                    SurfaceFilterGroup[i].sharedMesh.GetColors(colorPivot);
                }

                for (int c = 0; c < pivot.Count; c++)
                {
                    // colorPivot is indexed by the vertex index, so the mesh needs one color per
                    // vertex.
                    vertexColor = colorPivot[c];

                    // Only vertices with nonzero blue move. Those that also have nonzero alpha are
                    // flattened to twenty times the lake height (0.5 gives 10), and the rest are
                    // lifted 0.1 above the source surface.
                    if (vertexColor.b > 0)
                    {
                        if (vertexColor.a > 0)
                        {
                            pivot[c] = new Vector3(pivot[c].x, lakeHeight * 20f, pivot[c].z);
                        }
                        else
                        {
                            pivot[c] = new Vector3(pivot[c].x, pivot[c].y + 0.1f, pivot[c].z);
                        }

                    }

                }

                if (Application.isPlaying)
                {
                    SurfaceFilterGroup[i].mesh.SetVertices(pivot);
                }
                else
                {
                    SurfaceFilterGroup[i].sharedMesh.SetVertices(pivot);
                }
            }
        }
    }
}
