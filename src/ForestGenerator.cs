/*
 * Scatters tree prefab instances over a terrain mesh, using each vertex's color to decide whether
 * trees grow there and how they grow. Start seeds Unity's global random generator and walks the
 * vertices in order. For each marked vertex it instantiates a random-sized cluster of randomly
 * chosen prefabs under treeGroup, each with a random offset, height, yaw and scale. The per-tree
 * values live in fields that every iteration overwrites. The same Seed and mesh give the same
 * forest only while the number and order of Random calls stays the same.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class ForestGenerator : MonoBehaviour
{
    public GameObject[] trees;
    public MeshFilter terrain;
    public GameObject treeGroup;
    public float terrainScale;
    public int Seed;

    /// <summary>
    /// Each Vector2 below holds a lower bound in x and an upper bound in y, and both go straight to
    /// Random.Range.
    /// </summary>
    [MinMax(0f, 100f)]
    public Vector2 minMaxClusterPerVertex;
    [MinMax(-10f, 10f)]
    public Vector2 minMaxTreeDistanceFromVertex;
    [MinMax(-360f, 360f)]
    public Vector2 minMaxTreeRotation;
    [MinMax(0f, 10f)]
    public Vector2 minMaxTreeSize;
    [MinMax(-0.5f, 1.5f)]
    public Vector2 minMaxAdditionalTreeHeightMultiplier;
    [MinMax(-1f, 1f)]
    public Vector2 minMaxAdditionalYHeight;
    [MinMax(0f, 2f)]
    public Vector2 minMaxAdditionalColorMuultiplier;

    private Vector3 vertex;
    private Color32 vertexColor;
    private int clusterTreeNumber;
    private float distanceFromVertexX;
    private float distanceFromVertexZ;
    private float treeY;
    private float treeRotation;
    private float treeScaleXZ;
    private float treeScaleY;
    private float treeColorTint;
    private int index;
    private GameObject treeObject;

    void Start()
    {
        Random.InitState(Seed);
        List<Vector3> listVertex = new List<Vector3>();
        List<Vector3> listNormal = new List<Vector3>();
        List<Color32> listColor = new List<Color32>();

        if (Application.isPlaying)
        {
            terrain.mesh.GetVertices(listVertex);
            terrain.mesh.GetNormals(listNormal);
            terrain.mesh.GetColors(listColor);
        }
        else
        {
            terrain.sharedMesh.GetVertices(listVertex);
            terrain.sharedMesh.GetNormals(listNormal);
            terrain.sharedMesh.GetColors(listColor);
        }

        for (int v = 0; v < listVertex.Count; v++)
        {
            vertex = listVertex[v];
            // The color list is indexed by the vertex index, so the mesh needs one color per
            // vertex.
            vertexColor = listColor[v];
            // Channels are Color32 bytes from 0 to 255, so this check and the one below both pass
            // for any nonzero red, not only full red. Green and blue likewise switch on at any
            // nonzero value.
            if (vertexColor.r > 0f)
            {
                if (vertexColor.r >= 1) // Is a Tree
                {
                    // Example: with bounds 2 and 4, a draw of 2.3 rounds up to 3 trees, and a
                    // nonzero green then doubles that to 6.
                    clusterTreeNumber = Mathf.CeilToInt(Random.Range(minMaxClusterPerVertex.x, minMaxClusterPerVertex.y));
                    if (vertexColor.g >= 1) // Is Lush / Palm group
                    {
                        clusterTreeNumber *= 2;
                    }
                    for (int c = 0; c < clusterTreeNumber; c++)
                    {
                        distanceFromVertexX = Random.Range(minMaxTreeDistanceFromVertex.x, minMaxTreeDistanceFromVertex.y);
                        distanceFromVertexZ = Random.Range(minMaxTreeDistanceFromVertex.x, minMaxTreeDistanceFromVertex.y);

                        // The first pair of draws is always taken and then replaced for dry or
                        // lush vertices. A vertex that is both ends up with the lush, doubled
                        // range, and the discarded draws still advance the random sequence.
                        if (vertexColor.b >= 1) // Is dry
                        {
                            distanceFromVertexX = Random.Range(minMaxTreeDistanceFromVertex.x * 0.5f, minMaxTreeDistanceFromVertex.y * 0.5f);
                            distanceFromVertexZ = Random.Range(minMaxTreeDistanceFromVertex.x * 0.5f, minMaxTreeDistanceFromVertex.y * 0.5f);
                        }
                        if (vertexColor.g >= 1) // Is Lush / Palm group
                        {
                            distanceFromVertexX = Random.Range(minMaxTreeDistanceFromVertex.x * 2f, minMaxTreeDistanceFromVertex.y * 2f);
                            distanceFromVertexZ = Random.Range(minMaxTreeDistanceFromVertex.x * 2f, minMaxTreeDistanceFromVertex.y * 2f);
                        }

                        treeY = Random.Range(minMaxAdditionalYHeight.x, minMaxAdditionalYHeight.y);
                        treeRotation = Random.Range(minMaxTreeRotation.x, minMaxTreeRotation.y);
                        treeScaleXZ = Random.Range(minMaxTreeSize.x, minMaxTreeSize.y);
                        if (vertexColor.b >= 1) // Is dry
                        {
                            treeScaleXZ = Random.Range(minMaxTreeSize.x * 0.66f, minMaxTreeSize.y * 0.66f);
                        }
                        // Height is the footprint scale times a multiplier, so an XZ scale of 2
                        // with a draw of 1.5 gives 3.
                        treeScaleY = treeScaleXZ * Random.Range(minMaxAdditionalTreeHeightMultiplier.x, minMaxAdditionalTreeHeightMultiplier.y);
                        treeColorTint = Random.Range(minMaxAdditionalColorMuultiplier.x, minMaxAdditionalColorMuultiplier.y);

                        index = Random.Range(0, trees.Length);
                        // Position, yaw and scale are set in treeGroup's local space, and scale
                        // multiplies the prefab's own scale, so vertex coordinates are used in
                        // mesh units.
                        treeObject = Instantiate(trees[index], treeGroup.transform);
                        treeObject.transform.localPosition = new Vector3(vertex.x + distanceFromVertexX, vertex.y + treeY, vertex.z + distanceFromVertexZ);
                        treeObject.transform.localEulerAngles = new Vector3(0, treeRotation, 0);
                        treeObject.transform.localScale = new Vector3(treeObject.transform.localScale.x * treeScaleXZ, treeObject.transform.localScale.y * treeScaleY, treeObject.transform.localScale.z * treeScaleXZ);
                    }
                }
            }
        }
        // Scaling the parent last stretches all those mesh-unit positions and sizes uniformly to
        // the terrain's scale.
        treeGroup.transform.localScale = new Vector3(terrainScale, terrainScale, terrainScale);
    }

    void Update()
    {

    }
}
