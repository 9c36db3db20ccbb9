/*
 * Places instances of the waterfalls prefab on marked vertices of terrain meshes. The public
 * Generate(MeshFilter[]) picks a seed, hands it to both texture adjusters, then starts a
 * coroutine. The coroutine destroys every object from the previous run and processes one mesh per
 * frame. For each mesh, Generate(MeshFilter) spawns a prefab at each vertex whose colour marks it
 * and records it in streams. Combine merges the objects in foliages into vineStorage's mesh and
 * registers its renderer with dataHouse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ProceduralGeneration {
    public class FoliageGenerator : MonoBehaviour {
        private readonly List<GameObject> foliages = new List<GameObject>();
        private readonly List<GameObject> streams = new List<GameObject>();

        public GameObject[] vines;
        public Material vinesMaterial;
        public GameObject vineStorage;
        public GameObject waterfalls;
        public SurfaceCloneDataHouse dataHouse;
        public TerrainGenerator backupTerrainData;
        public MapGenerator heightMapData;
        public TerrainTextureAdjustment terrainTextureScriptToPassDataTo;
        public TerrainTextureAdjustment lowerTerrainTextureScriptToPassDataTo;

        public int Seed;
        public bool isManuallySeeded;
        public float islandScale;
        public float percentageOfBorderRock;

        [MinMax(0, 360)]
        public Vector2 minMaxAngle;

        [MinMax(.01f, 10)]
        public Vector2 minMaxSize;

        [MinMax(.25f, 2)]
        public Vector2 minMaxLength;

        [NonEditableField] public float percentage;

        private Color32 vertexColor;
        private int indexCount;
        private int indexAdd;
        private bool generatedAll;
        private float objectBias;
        private bool taperDown;
        private int foliageGenerated;

        public void Generate(MeshFilter[] meshFilters) {
            // A manual seed takes priority; otherwise the map generator's seed is used. With
            // neither, Unity's Random state is left untouched, but Seed is still passed on below.
            if (isManuallySeeded) {
                Random.InitState(Seed);
            }
            else {
                if (heightMapData != null) {
                    Seed = heightMapData.seed;
                    Random.InitState(Seed);
                }
            }

            // Both terrain texture scripts receive the same seed chosen above.
            terrainTextureScriptToPassDataTo.displacemantSetup(Seed);
            lowerTerrainTextureScriptToPassDataTo.displacemantSetup(Seed);

            StartCoroutine(DoGenerate(meshFilters));
        }

        private IEnumerator DoGenerate(MeshFilter[] meshFilters) {
            // Destroy is deferred to the end of the frame and only works in play mode, so edit
            // mode needs DestroyImmediate. The lists are cleared afterwards, so the next run
            // starts empty.
            for (int i = foliages.Count - 1; i >= 0; i--) {
                if (Application.isPlaying)
                    Destroy(foliages[i]);
                else
                    DestroyImmediate(foliages[i]);
            }
            foliages.Clear();

            for (int i = streams.Count - 1; i >= 0; i--) {
                if (Application.isPlaying)
                    Destroy(streams[i]);
                else
                    DestroyImmediate(streams[i]);
            }
            streams.Clear();

            indexCount = meshFilters.Length;
            indexAdd = 0;
            generatedAll = false;
            // Yielding after each filter spreads instantiation over frames. A null filter, or one
            // without a mesh, is skipped but still costs a frame.
            foreach (MeshFilter mf in meshFilters) {
                if (mf != null && mf.sharedMesh != null) {
                    Generate(mf);
                }
                yield return null;
            }
            yield return null;
        }

        private void Start() {
        }

        public void ManualGenerate() {
           
        }

        public void Generate(MeshFilter meshFilter) {
            foliageGenerated = 1;

            List<Vector3> vertices = new List<Vector3>();
            List<Vector3> normals = new List<Vector3>();
            List<Color32> colors = new List<Color32>();

            // In play mode, reading .mesh gives this filter its own mesh instance; edit mode reads
            // sharedMesh instead.
            if (Application.isPlaying) {
                meshFilter.mesh.GetVertices(vertices);
                meshFilter.mesh.GetNormals(normals);
                meshFilter.mesh.GetColors(colors);
            }
            else {
                meshFilter.sharedMesh.GetVertices(vertices);
                meshFilter.sharedMesh.GetNormals(normals);
                meshFilter.sharedMesh.GetColors(colors);
            }

            objectBias = 0;

            taperDown = true;

            for (int i = 0; i < vertices.Count; i++) {
                Vector3 vertex = vertices[i];
                // The mesh must carry one colour per vertex: with no vertex colours the list is
                // empty, and indexing it throws ArgumentOutOfRangeException.
                vertexColor = colors[i];

                // A vertex is a marker only if it is not at the local origin and its red, green
                // and blue are all above zero, so (255,255,255) places a stream but (255,0,255)
                // does not; alpha is ignored.
                if (vertex != Vector3.zero && vertexColor.r > 0 && vertexColor.g > 0 && vertexColor.b > 0) {
                    GameObject meshObject = Instantiate(waterfalls, meshFilter.transform);
                    // Only the yaw of the normal is kept, so the stream stays upright and faces
                    // horizontally along the normal. For example, a normal of (1,0,0) gives a yaw
                    // of 90 degrees.
                    Quaternion normalRotation = Quaternion.LookRotation(normals[i]);
                    Vector3 rotateHelper = new Vector3(0, normalRotation.eulerAngles.y, 0);
                    meshObject.transform.localPosition = new Vector3(vertex.x, vertex.y, vertex.z);
                    meshObject.transform.localEulerAngles = rotateHelper;

                    streams.Add(meshObject);
                }
            }
        }

        /// <summary>
        /// vineStorage sits at the origin while children are parented and combined, then its
        /// position is restored. islandScale must be nonzero for the inverse scale.
        /// </summary>
        private void Combine() {
            if (foliages.Count > 0) {
                Vector3 position = vineStorage.transform.position;
                //move to 0 0, so it doesnt import onto the old mesh!
                vineStorage.transform.position = Vector3.zero;
                GameObject object_ = vineStorage;

                for (int i = 0; i < foliages.Count; i++) {
                    foliages[i].transform.parent = object_.transform;
                }

                var meshFilters = object_.GetComponentsInChildren<MeshFilter>();
                var combine = new CombineInstance[meshFilters.Length];

                for (int i = 1; i < meshFilters.Length - 1; i++) {

                    combine[i].mesh = meshFilters[i].sharedMesh;
                    combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
                    meshFilters[i].gameObject.SetActive(false);

                    foliages[i].SetActive(false);
                }

                // The matrices were taken while vineStorage was at the origin, so the combined
                // mesh lands in the storage object's own space; submeshes are merged into one.
                object_.GetComponent<MeshFilter>().mesh.CombineMeshes(combine, true);
                object_.GetComponent<MeshFilter>().gameObject.SetActive(true);

                object_.transform.position = position;
                object_.transform.localScale = new Vector3(1 / islandScale, 1 / islandScale, 1 / islandScale);
                dataHouse.vines.Add(object_.GetComponent<MeshRenderer>());
            }
        }
    }
}
