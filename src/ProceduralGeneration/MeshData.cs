/*
 * Builds one terrain tile as a Unity mesh from a height grid. The grid is either float arrays with
 * optional water and lake layers, or a flat colour array read from its red channel. An index map
 * sorts every grid cell into one of three cases: it has no vertex, it is a vertex of this mesh, or
 * it is an extra border vertex. Border vertices only shape normals and edge tests. GenerateData
 * then reshapes the shared nullable vertex arrays in a fixed order of passes: build, remove
 * ground, smooth, UVs, triangles, optional mirroring, normals. GenerateMesh packs the result.
 * Where edge smoothing looks past the tile, it reads the neighbouring tiles' vertex grids given
 * through SetNeabyVertices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Vector2 = UnityEngine.Vector2;
using Mesh = UnityEngine.Mesh;
using Unity.Mathematics;

namespace ProceduralGeneration
{
    public partial class MeshData
    {
        /// <summary>
        /// Heights indexed [x, y], normally in 0..1; scaled by MeshSettings.terrainHeight in
        /// GenerateVertices. Null when the colour constructor is used.
        /// </summary>
        private float[,] heights;
        private float[,] waters;
        private float[,] lakes;
        /// <summary>
        /// Row-major heights (index y * width + x) used only when heights is null; only the red
        /// channel is read.
        /// </summary>
        private Color[] colorHeights;
        public int width;
        public int height;
        public MeshSettings meshSettings;
        /// <summary>
        /// Per-cell index map: int.MinValue means the cell has no vertex, a value of 0 or more
        /// indexes vertices, and a negative value k indexes borderVertices at -k - 1 (so -1 is slot
        /// 0).
        /// </summary>
        private int[,] indices;
        /// <summary>
        /// Set by RemoveGroundVertices for raised vertices that survive it. SmoothenEdges leaves
        /// these cells where they are, and the second removal pass skips them.
        /// </summary>
        private bool[,] notEdged;
        /// <summary>
        /// UV target rectangle; each grid cell maps to uvRect.size / (width, height) of it in
        /// GenerateUV.
        /// </summary>
        private Rect uvRect;
        public Vector2[] uv;
        private int vertexCount;
        private int borderVertexCount;
        public List<int> triangles;
        private List<int> borderTriangles;
        /// <summary>
        /// Length of vertices, uv, normals and vertColors: vertexCount, doubled when mirroring so
        /// the mirrored copy lives at vertexCount + i.
        /// </summary>
        private int arrayLength;
        private int meshSimplificationIncrement;
        /// <summary>
        /// Per-vertex flags packed into channels: red 255 marks a vertex moved by SmoothenEdges,
        /// green 255 a height change of at least 0.75 in SmoothenY, blue the water amount and alpha
        /// the lake amount.
        /// </summary>
        private Color32[] vertColors;
        /// <summary>
        /// Nullable so a removed vertex keeps its slot: null means removed, and every pass skips
        /// null entries or treats them as missing.
        /// </summary>
        private Vector3?[] vertices;
        private Vector3[] normals;
        /// <summary>
        /// Vertices just outside the mesh proper. They feed normals and CheckTriangle but are never
        /// put into the Mesh. Mirrored copies start at borderVertexCount.
        /// </summary>
        private Vector3?[] borderVertices;
        /// <summary>
        /// This tile's main vertex positions by grid cell, written in GenerateVertices and cleared
        /// in RemoveGroundVertices; the smoothing passes do not update it.
        /// </summary>
        public Vector3?[,] verticesBorderData;
        /// <summary>
        /// Scratch list reused by every FindNearbyVertex call and cleared at its start.
        /// </summary>
        private List<NeabyCheckData> cacheCheckNeaby;
        /// <summary>
        /// Grids of the eight neighbouring tiles, read by AddNearbyToCheck; a null grid there
        /// simply skips that neighbour.
        /// </summary>
        private VerticesBorderData neabyVertices;

        /// <summary>
        /// Only the values "TopTerrain" and "GeoTerrain" switch on water colouring and water
        /// lowering; the colour-array constructor leaves it null, so neither happens there.
        /// </summary>
        private string terrainName;
        /// <summary>
        /// Sizes every buffer from the index map's counts rather than from width * height, so
        /// indices must never hold values past vertexCount or borderVertexCount. The water and lake
        /// arrays, when given, are indexed with the same [x, y] as heights.
        /// </summary>
        public MeshData(float[,] heights, float[,] waters, float[,] lakes, string terrainPart, MeshSettings meshSettings, Rect uvRect, int[,] indices, int vertexCount, int borderVertexCount, int meshSimplificationIncrement = 1)
        {
            this.heights = heights;
            if (waters != null)
                this.waters = waters;
            if (lakes != null)
                this.lakes = lakes;
            // Dimension 0 of the arrays is x, so width is the x size and height the y (world z)
            // size.
            width = heights.GetLength(0);
            height = heights.GetLength(1);
            this.meshSettings = meshSettings;
            this.uvRect = uvRect;
            this.indices = indices;
            this.vertexCount = vertexCount;
            this.borderVertexCount = borderVertexCount;
            this.meshSimplificationIncrement = meshSimplificationIncrement;
            arrayLength = this.vertexCount * (meshSettings.mirroring ? 2 : 1);
            vertices = new Vector3?[arrayLength];
            uv = new Vector2[arrayLength];
            normals = new Vector3[arrayLength];
            triangles = new List<int>();
            notEdged = new bool[width, height];
            // Border buffer doubles with mirroring just like the main arrays, so mirrored border
            // vertex i sits at borderVertexCount + i.
            borderVertices = new Vector3?[this.borderVertexCount * (meshSettings.mirroring ? 2 : 1)];
            borderTriangles = new List<int>();
            verticesBorderData = new Vector3?[width, height];
            cacheCheckNeaby = new List<NeabyCheckData>();
            vertColors = new Color32[vertices.Length];
            terrainName = terrainPart;
        }
        /// <summary>
        /// Colour-array variant: the caller gives width and height, heights stays null so
        /// GenerateVertices reads colorHeights, and no water, lake or terrain name is set.
        /// </summary>
        public MeshData(int width, int height, Color[] heights, MeshSettings meshSettings, Rect uvRect, int[,] indices, int vertexCount, int borderVertexCount, int meshSimplificationIncrement = 1)
        {
            colorHeights = heights;
            this.width = width;
            this.height = height;
            this.meshSettings = meshSettings;
            this.uvRect = uvRect;
            this.indices = indices;
            this.vertexCount = vertexCount;
            this.borderVertexCount = borderVertexCount;
            this.meshSimplificationIncrement = meshSimplificationIncrement;
            arrayLength = this.vertexCount * (meshSettings.mirroring ? 2 : 1);
            vertices = new Vector3?[arrayLength];
            uv = new Vector2[arrayLength];
            normals = new Vector3[arrayLength];
            triangles = new List<int>();
            notEdged = new bool[width, height];
            borderVertices = new Vector3?[this.borderVertexCount * (meshSettings.mirroring ? 2 : 1)];
            borderTriangles = new List<int>();
            verticesBorderData = new Vector3?[width, height];
            cacheCheckNeaby = new List<NeabyCheckData>();
            vertColors = new Color32[vertices.Length];
        }

        # region neaby info
        /// <summary>
        /// Which of the eight surrounding tiles a lookup falls into; Up is the side of larger y
        /// (world +z), as the z offsets in AddNearbyToCheck show.
        /// </summary>
        private enum NearbyType
        {
            Up,
            Down,
            Right,
            Left,
            UpLeft,
            UpRight,
            DownLeft,
            DownRight
        }

        /// <summary>
        /// Must be set before GenerateData whenever smoothing can reach past the tile edge, since
        /// FindNearbyVertex reads these grids through AddNearbyToCheck.
        /// </summary>
        public void SetNeabyVertices(VerticesBorderData borderVertices)
        {
            neabyVertices = borderVertices;
        }
        # endregion

        /// <summary>
        /// Shifts every main vertex by a fraction of the grid size, e.g. x = y = 0.5 on a 101 x 101
        /// grid moves all vertices by (-50.5, 0, -50.5). Only vertices is shifted; border vertices
        /// and verticesBorderData keep their positions.
        /// </summary>
        public void SetAnchor(float x, float y)
        {
            for (int i = 0; i < vertices.Length; i++)
            {
                // Lifted nullable subtraction keeps removed (null) vertices null.
                vertices[i] -= new Vector3(width * x, 0, height * y);
            }
        }

        /// <summary>
        /// Runs the passes in a required order and invokes onComplete synchronously at the end.
        /// Water colours come first because the later passes rewrite only red or green and copy the
        /// other channels. Smoothing reads notEdged from ground removal. Triangles are built after
        /// all removals, so they skip null vertices. Mirroring copies the finished vertex and
        /// triangle lists. Normals come last so mirrored triangles get normals too.
        /// </summary>
        public void GenerateData(Action onComplete = null)
        {
            // Only these two terrain names get water and lake colours; any other name, or null,
            // leaves vertColors all zero.
            if (terrainName == "TopTerrain" || terrainName == "GeoTerrain")
                GenerateWater();

            GenerateVertices(meshSettings.terrainHeight);
            
            if (meshSettings.removeGround)
            {
                RemoveGroundVertices();
                // Second pass: removed neighbours count as ground, so a vertex whose only raised
                // neighbour was removed in the first pass can now be removed as well.
                RemoveGroundVertices();
            }

            if (meshSettings.smoothenEdges)
            {
                SmoothenEdges();
            }

            // SmoothenY is skipped for the None mode and for any range of 0 or less.
            if (meshSettings.smoothenYMode != SmoothenYMode.None && meshSettings.smoothenYRange > 0)
            {
                SmoothenY(meshSettings.smoothenYRange);
            }

            GenerateUV(false);
            GenerateTriangles();
            
            // Mirroring must follow GenerateTriangles, because GenerateMirroredTriangles copies
            // the triangle lists built so far.
            if (meshSettings.mirroring)
            {
                GenerateMirroredVertices();
                GenerateUV(true);
                GenerateMirroredTriangles();
            }

            // With fastNormal the precomputed normals stay zero and GenerateMesh has Unity
            // recalculate them from the mesh triangles alone, without border triangles.
            if (!meshSettings.fastNormal)
                GenerateNormals();

            onComplete?.Invoke();
        }

        /// <summary>
        /// Converts the nullable vertices to a plain array. A removed vertex becomes (0,0,0) but
        /// keeps its slot, so triangle indices stay valid; CheckTriangle never lets those slots
        /// into a triangle. Border triangles are not part of the mesh, only of the normals.
        /// </summary>
        public Mesh GenerateMesh()
        {
            var verticesArray = new Vector3[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                // A null entry stays at the default (0,0,0) of the new array.
                if (vertices[i] != null)
                    verticesArray[i] = vertices[i].Value;
            }
            var mesh = new Mesh
            {
                vertices = verticesArray,
                triangles = triangles.ToArray(),
                uv = uv,
                normals = normals
            };
            
            // Normals must exist before RecalculateTangents, which also uses the uv set above.
            if (meshSettings.fastNormal)
                mesh.RecalculateNormals();
            mesh.RecalculateTangents();
            mesh.colors32 = vertColors;
            return mesh;
        }

        /// <summary>
        /// Writes one position per sampled cell, stepping by meshSimplificationIncrement. Position
        /// = (x, height * terrainHeight, y) / resolution; e.g. height 0.5, terrainHeight 20,
        /// resolution 1 at cell (3, 7) gives (3, 10, 7).
        /// </summary>
        private void GenerateVertices(float terrainHeight)
        {
            for (int y = 0; y < height; y += meshSimplificationIncrement)
            {
                for (int x = 0; x < width; x += meshSimplificationIncrement)
                {
                    float water;
                    if (waters == null)
                        water = 0f;
                    else
                        water = waters[x, y];
                    float heightMulty;
                    // Colour input is row-major, so cell (x, y) is element y * width + x.
                    if (heights == null)
                        heightMulty = colorHeights[(y * width) + x].r;
                    else
                        heightMulty = heights[x, y];
                    Vector3 vertex = new Vector3(x, heightMulty * terrainHeight, y) / meshSettings.resolution;
                    if (terrainName == "TopTerrain" || terrainName == "GeoTerrain")
                    {
                        // Water lowers a vertex only when it sits more than 3 units up; e.g. y 10
                        // with water 0.4 becomes 10 - 0.6 = 9.4, while y 2 is left alone.
                        if (water > 0 && vertex.y - 3 > 0)
                        {
                            vertex.y -= (water * 1.5f);
                        }
                    }
                    int index = indices[x, y];
                    // Cells marked int.MinValue get no vertex at all.
                    if (index != int.MinValue)
                    {
                        if (index >= 0)
                        {
                            vertices[index] = vertex;
                            SetBorderVertex(x, y, vertex);
                        }
                        else
                        {
                            // Negative index k maps to border slot -k - 1, so -1 is slot 0 and -5
                            // is slot 4.
                            borderVertices[-index - 1] = vertex;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets each main vertex's colour to (0, 0, water * 255, lake * 255), with the byte cast
        /// truncating; e.g. water 0.5 gives 127. Border cells and cells without a vertex get no
        /// colour.
        /// </summary>
        private void GenerateWater()
        {
            for (int y = 0; y < height; y += meshSimplificationIncrement)
            {
                for (int x = 0; x < width; x += meshSimplificationIncrement)
                {
                    var waterVal = waters != null ? (byte)(waters[x, y] * 255) : (byte)0;
                    var lakeVal = lakes != null ? (byte)(lakes[x, y] * 255) : (byte)0;
                    var index = indices[x, y];
                    if (index != int.MinValue)
                    {
                        if (index >= 0)
                        {
                            vertColors[index] = new Color32(0, 0, 0, 0);
                            vertColors[index] = new Color32(0, 0, waterVal, lakeVal);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the second half of both vertex buffers with copies of the first half whose y is
        /// negated and scaled: y 4 with mirroringheightScale 0.5 becomes -2. Removed (null)
        /// vertices stay null in the copy as well.
        /// </summary>
        private void GenerateMirroredVertices()
        {
            var index = vertexCount;
            var verticesIndex = 0;
            Vector3 vec;
            while (index < arrayLength)
            {
                if (vertices[verticesIndex] != null)
                {
                    vec = vertices[verticesIndex].Value;
                    vec.y *= -meshSettings.mirroringheightScale;
                    vertices[index] = vec;
                }
                index++;
                verticesIndex++;
            }

            // Same copy for border vertices, from slot i to slot borderVertexCount + i.
            var borderIndex = borderVertexCount;
            var borderVerticesIndex = 0;
            while (borderIndex < borderVertices.Length)
            {
                if (borderVertices[borderVerticesIndex] != null)
                {
                    var borderVec = borderVertices[borderVerticesIndex].Value;
                    borderVec.y *= -meshSettings.mirroringheightScale;
                    borderVertices[borderIndex] = borderVec;
                }
                borderIndex++;
                borderVerticesIndex++;
            }
        }

        /// <summary>
        /// Main UVs are uvRect.min + (x, y) * cell size. For example, uvRect (0,0,1,1) on a
        /// 100-wide grid gives a cell size of 0.01, so cell (50, 20) maps to (0.5, 0.2). Every
        /// mirrored vertex gets the same UV, uvRect.min plus one cell size.
        /// </summary>
        private void GenerateUV(bool isMirroring)
        {
            Vector2 size = new Vector2(uvRect.width / width, uvRect.height / height);
            for (int y = 0; y < height; y += meshSimplificationIncrement)
            {
                for (int x = 0; x < width; x += meshSimplificationIncrement)
                {
                    int index = indices[x, y];
                    if (index != int.MinValue && index >= 0)
                    {
                        // Mirrored UVs go to the second half of the buffer, at the same offset as
                        // GenerateMirroredVertices uses.
                        index += isMirroring ? vertexCount : 0;
                        uv[index] = uvRect.min + Vector2.Scale(isMirroring ? Vector2.one : new Vector2(x, y), size);
                    }
                }
            }
        }

        /// <summary>
        /// Adds each triangle's unit face normal to its corners, so each vertex ends up with the
        /// unweighted average of its faces. Border triangles add to their real corners only, so
        /// normals along the edge also bend with the geometry just outside the tile.
        /// </summary>
        private void GenerateNormals()
        {
            for (int i = 0; i < triangles.Count; i += 3)
            {
                int vertexIndexA = triangles[i];
                int vertexIndexB = triangles[i + 1];
                int vertexIndexC = triangles[i + 2];
                var triangleNormal = CalculateNormalFromVertices(vertexIndexA, vertexIndexB, vertexIndexC);
                normals[vertexIndexA] += triangleNormal;
                normals[vertexIndexB] += triangleNormal;
                normals[vertexIndexC] += triangleNormal;
            }
            // Negative corners are border vertices that have no slot in normals, so they are
            // skipped.
            for (int i = 0; i < borderTriangles.Count; i += 3)
            {
                int vertexIndexA = borderTriangles[i];
                int vertexIndexB = borderTriangles[i + 1];
                int vertexIndexC = borderTriangles[i + 2];
                var triangleNormal = CalculateNormalFromVertices(vertexIndexA, vertexIndexB, vertexIndexC);
                if (vertexIndexA >= 0)
                    normals[vertexIndexA] += triangleNormal;
                if (vertexIndexB >= 0)
                    normals[vertexIndexB] += triangleNormal;
                if (vertexIndexC >= 0)
                    normals[vertexIndexC] += triangleNormal;
            }
            // Unity's Normalize leaves a zero vector as zero, so vertices in no triangle keep a
            // zero normal.
            for (int n = 0; n < normals.Length; n++)
            {
                normals[n].Normalize();
            }
        }

        /// <summary>
        /// Resolves each index to a main or border vertex. The face normal is the normalised cross
        /// of (B - A) and (A to C), so its direction follows the corner order.
        /// </summary>
        private Vector3 CalculateNormalFromVertices(int indexA, int indexB, int indexC)
        {
            var pointA = indexA < 0 ? borderVertices[-indexA - 1] : vertices[indexA];
            var pointB = indexB < 0 ? borderVertices[-indexB - 1] : vertices[indexB];
            var pointC = indexC < 0 ? borderVertices[-indexC - 1] : vertices[indexC];
            // Nullable arithmetic makes a side null if any corner was removed, and the face then
            // contributes a zero normal.
            Vector3? sideAB = pointB - pointA;
            Vector3? sideAC = pointC - pointA;
            return sideAB != null && sideAC != null ? Vector3.Cross((Vector3)sideAB, (Vector3)sideAC).normalized : Vector3.zero;
        }
        
        /// <summary>
        /// Removes a vertex (main or border) when every edge neighbour is at height approximately 0
        /// or already removed. Raised vertices that survive are marked in notEdged, which protects
        /// them from later passes.
        /// </summary>
        private void RemoveGroundVertices()
        {
            for (int y = 0; y < height; y += meshSimplificationIncrement)
            {
                for (int x = 0; x < width; x += meshSimplificationIncrement)
                {
                    // Cells already marked raised are not tested again.
                    if (notEdged[x, y])
                        continue;
                    var index = indices[x, y];
                    if (index != int.MinValue)
                    {
                        // Only the neighbours are checked, not the vertex itself, so a lone raised
                        // vertex surrounded by flat ground is removed too.
                        if (AreAllNeighborsGround(x, y))
                        {
                            if (index >= 0)
                            {
                                vertices[index] = null; // If it is, we want to remove it entirely
                                SetBorderVertex(x, y, null);
                            }
                            else
                            {
                                borderVertices[-index - 1] = null; // If it is, we want to remove it entirely
                            }
                        }
                        else
                        {
                            // Also reached for flat vertices that have a raised neighbour; they
                            // stay and stay unmarked, so SmoothenEdges may still move them.
                            if (index >= 0 && !Mathf.Approximately(vertices[index].Value.y, 0) || index < 0 && !Mathf.Approximately(borderVertices[-index - 1].Value.y, 0))
                            {
                                notEdged[x, y] = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tests the six neighbours that share a triangle edge with (x, y) under the split used in
        /// GenerateTriangles. Neighbours with no vertex, or already removed, count as ground.
        /// Border neighbours are checked the same way as main ones.
        /// </summary>
        private bool AreAllNeighborsGround(int x, int y)
        {
            int index;
            for (int offsetY = -1; offsetY <= 1; offsetY++)
            {
                for (int offsetX = -1; offsetX <= 1; offsetX++)
                {
                    // Skips (0,0) and the (-1,-1) and (1,1) diagonals, which no triangle edge
                    // joins to this vertex.
                    if (offsetX == offsetY)
                        continue;
                    index = FindNearbyIndex(x, y, offsetX, offsetY);
                    // When the diagonal walk finds nothing, it retries from the side cell one step
                    // along y, then from the one one step along x, so coarse grids still find a
                    // neighbour.
                    if (index == int.MinValue && offsetX != 0 && offsetY != 0)
                    {
                        index = FindNearbyIndex(x, y + offsetY * meshSimplificationIncrement, offsetX, 0);
                        if (index == int.MinValue)
                        {
                            index = FindNearbyIndex(x + offsetX * meshSimplificationIncrement, y, 0, offsetY);
                        }
                    }
                    if (index != int.MinValue)
                    {
                        if (index >= 0 && vertices[index] != null && !Mathf.Approximately(vertices[index].Value.y, 0))
                        {
                            return false;
                        }
                        else if (index < 0 && borderVertices[-index - 1] != null && !Mathf.Approximately(borderVertices[-index - 1].Value.y, 0))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Moves vertices next to a gap in the mesh: if any of the eight neighbours is missing,
        /// both in this tile and in the neighbour tile, the vertex slides in x/z to the mean of the
        /// neighbours that exist. Its height stays and red is set to 255. Results go to a fresh
        /// array, so every average reads the unmoved positions.
        /// </summary>
        private void SmoothenEdges()
        {
            // Entries never written here stay null, so removed vertices remain removed once this
            // array replaces vertices.
            var verticesArr = new Vector3?[arrayLength];

            int index;
            for (int y = 0; y < height; y += meshSimplificationIncrement)
            {
                for (int x = 0; x < width; x += meshSimplificationIncrement)
                {
                    if (waters != null)
                    {
                        var water = waters[x, y];
                    }
                    index = indices[x, y];
                    if (index >= 0 && vertices[index] != null)
                    {
                        var avgX = 0f;
                        var avgZ = 0f;
                        var avgPoints = 0;
                        var hasBorder = false;
                        // Raised vertices kept by RemoveGroundVertices are copied unchanged.
                        if (notEdged[x, y])
                        {
                            verticesArr[index] = vertices[index];
                            continue;
                        }
                        Vector3? vertex;
                        int localPointIndex;
                        for (int offsetY = -1; offsetY <= 1; offsetY++)
                        {
                            for (int offsetX = -1; offsetX <= 1; offsetX++)
                            {
                                vertex = default;
                                if (offsetX == 0 && offsetY == 0)
                                    continue;
                                // Past the tile edge the neighbour comes from the adjacent tile's
                                // grid, already shifted into this tile's coordinates by
                                // FindNearbyVertex.
                                if (x + offsetX < 0 || x + offsetX > width - 1 || y + offsetY < 0 || y + offsetY > height - 1)
                                {
                                    vertex = FindNearbyVertex(x, y, offsetX, offsetY);
                                    if (vertex == null)
                                    {
                                        hasBorder = true;
                                        continue;
                                    }
                                    else
                                    {
                                        avgX += vertex.Value.x;
                                        avgZ += vertex.Value.z;
                                        avgPoints++;
                                        continue;
                                    }
                                }
                                localPointIndex = FindNearbyIndex(x, y, offsetX, offsetY);
                                if (localPointIndex != int.MinValue)
                                {
                                    vertex = localPointIndex >= 0 ? vertices[localPointIndex] : borderVertices[-localPointIndex - 1];
                                }
                                if (vertex == null)
                                {
                                    // A missing neighbour on the tile's outer row or column gets
                                    // one more try in the adjacent tile before it counts as a gap.
                                    if (y == 0 || y == height - 1 || x == 0 || x == width - 1)
                                    {
                                        vertex = FindNearbyVertex(x, y, offsetX, offsetY);
                                    }
                                    if (vertex == null)
                                    {
                                        hasBorder = true;
                                        continue;
                                    }
                                }
                                avgX += vertex.Value.x;
                                avgZ += vertex.Value.z;
                                avgPoints++;
                            }
                        }
                        // Example: with neighbours at (4,4), (5,4), (6,4), (4,5), (6,5) and the
                        // upper three missing, vertex (5,5) moves to x = 25/5 = 5, z = 22/5 = 4.4.
                        if (hasBorder)
                        {
                            var newPos = new Vector3(avgX / avgPoints, 0, avgZ / avgPoints);
                            newPos.y = vertices[index].Value.y;
                            verticesArr[index] = newPos;
                            // Sets only the red channel and copies green, blue and alpha.
                            vertColors[index] = new Color32(255, vertColors[index].g, vertColors[index].b, vertColors[index].a);
                        }
                        else
                        {
                            verticesArr[index] = vertices[index];
                        }
                    }
                }
            }
            vertices = verticesArr.Cast<Vector3?>().ToArray();
        }

        /// <summary>
        /// Sets a vertex's height to the mean height of every grid neighbour within Manhattan
        /// distance range, not counting itself: 4 neighbours for range 1, 12 for range 2. If any
        /// neighbour is removed, the vertex is left unchanged. Results go to a fresh array, so each
        /// mean uses the heights from before this pass.
        /// </summary>
        private void SmoothenY(int range)
        {
            var verticesArr = new Vector3?[arrayLength];
            for (int y = 0; y < height; y += meshSimplificationIncrement)
            {
                for (int x = 0; x < width; x += meshSimplificationIncrement)
                {
                    var index = indices[x, y];
                    if (index < 0)
                        continue;
                    // In Edge mode only vertices at height approximately 0 are changed; raised
                    // ones and removed ones are copied as they are.
                    if (vertices[index] == null || (meshSettings.smoothenYMode == SmoothenYMode.Edge && !Mathf.Approximately(vertices[index].Value.y, 0)))
                    {
                        verticesArr[index] = vertices[index];
                        continue;
                    }
                    var sumHeight = 0f;
                    var count = 0;
                    var borderCount = 0;
                    var hasBorder = false;
                    // offsetX is |offsetY|, and the inner loop runs from offsetX - range to range
                    // - offsetX. This traces a diamond: for range 2 and offsetY = 1, the other
                    // offset runs from -1 to 1.
                    for (var offsetY = -range; offsetY <= range; offsetY++)
                    {
                        var offsetX = Math.Abs(offsetY);
                        for (var offsetZ = offsetX - range; offsetZ <= range - offsetX; offsetZ++)
                        {
                            if (offsetY == 0 && offsetZ == 0)
                                continue;
                            // The first offset is passed as the x step and the second as the y
                            // step. The walk repeats that step until it finds a cell with a
                            // vertex, so on coarse grids it can go past range.
                            var nearIndex = FindNearbyIndex(x, y, offsetY, offsetZ);
                            if (nearIndex == int.MinValue)
                                continue;
                            var vertex = nearIndex >= 0 ? vertices[nearIndex] : borderVertices[-nearIndex - 1];
                            // A removed neighbour marks the vertex as next to a hole and stops the
                            // scan.
                            if (vertex == null)
                            {
                                hasBorder = true;
                                break;
                            }
                            else
                            {
                                sumHeight += vertex.Value.y;
                                count++;
                                if (meshSettings.smoothenYMode == SmoothenYMode.Edge && Mathf.Approximately(vertex.Value.y, 0))
                                    borderCount++;
                            }
                        }
                        if (hasBorder)
                            break;
                    }
                    // Edge mode needs at least two flat neighbours. For example, flat neighbours
                    // with heights 0, 0, 2, 2 pass and give a mean of 1.
                    if (hasBorder || (meshSettings.smoothenYMode == SmoothenYMode.Edge && borderCount < 2))
                        verticesArr[index] = vertices[index];
                    else
                    {
                        var vertex = (Vector3)vertices[index];
                        var oldY = vertex.y;
                        var avg = sumHeight / count;
                        vertex.y = avg;
                        // A change of at least 0.75 sets green to 255 and keeps the other
                        // channels; e.g. old height 0 and mean 1 is flagged.
                        if (Mathf.Abs(oldY - vertex.y) >= 0.75)
                        {
                            vertColors[index] = new Color32(vertColors[index].r, 255, vertColors[index].b, vertColors[index].a);
                        }
                        verticesArr[index] = vertex;
                    }
                }
            }
            vertices = verticesArr.Cast<Vector3?>().ToArray();
        }
        
        /// <summary>
        /// Appends mirrored triangles with the corner order reversed, so the faces keep facing
        /// outward after y is flipped. The result is added to the lists in place, so calling this
        /// twice would add a second copy.
        /// </summary>
        private void GenerateMirroredTriangles()
        {
            var mirTri = new List<int>();
            var mirBorTri = new List<int>();
            for (int i = 0; i < triangles.Count; i += 3)
            {
                for (int n = 2; n >= 0; n--)
                {
                    mirTri.Add(triangles[i + n] + vertexCount);
                }
            }
            for (int i = 0; i < borderTriangles.Count; i += 3)
            {
                for (int n = 2; n >= 0; n--)
                {
                    // Non-negative corners are shifted by vertexCount. Negative border indices are
                    // shifted by borderVertexCount into the mirrored border half.
                    var corner = borderTriangles[i + n];
                    mirBorTri.Add(corner >= 0 ? corner + vertexCount : corner - borderVertexCount);
                }
            }
            triangles.AddRange(mirTri);
            borderTriangles.AddRange(mirBorTri);
        }

        /// <summary>
        /// Triangulates each quad whose corners are a = (x, y), b = (x+1, y), c = (x, y+1) and d =
        /// (x+1, y+1), in steps of meshSimplificationIncrement. A triangle goes into triangles only
        /// if all its corners are main vertices; otherwise it goes into borderTriangles, which
        /// feeds normals only. The returned tuple is simply the two field lists.
        /// </summary>
        private (List<int> trainglesList, List<int> borderTrianglesList) GenerateTriangles()
        {
            int a, b, c, d;
            // Stops one step short, so x + increment and y + increment stay inside the grid; e.g.
            // width 5 with increment 2 visits x = 0 and 2.
            for (int y = 0; y < height - (meshSimplificationIncrement * 1); y += meshSimplificationIncrement)
            {
                for (int x = 0; x < width - (meshSimplificationIncrement * 1); x += meshSimplificationIncrement)
                {
                    GetTriangleVertices(x, y, out a, out b, out c, out d);
                    // Bit mask of the present corners: c = 8, d = 4, b = 2, a = 1.
                    var triangleIdentifer = CheckTriangle(a, b, c, d);
                    switch (triangleIdentifer)
                    {
                        // 7, 11, 13 and 14 each have three corners, so one triangle is built over
                        // those three.
                        case 7:
                            if (a >= 0 && d >= 0 && b >= 0)
                            {
                                triangles.Add(a);
                                triangles.Add(d);
                                triangles.Add(b);
                            }
                            else
                            {
                                borderTriangles.Add(a);
                                borderTriangles.Add(d);
                                borderTriangles.Add(b);
                            }
                            break;
                        case 11:
                            if (a >= 0 && c >= 0 && b >= 0)
                            {
                                triangles.Add(a);
                                triangles.Add(c);
                                triangles.Add(b);
                            }
                            else
                            {
                                borderTriangles.Add(a);
                                borderTriangles.Add(c);
                                borderTriangles.Add(b);
                            }
                            break;
                        case 13:
                            if (a >= 0 && c >= 0 && d >= 0)
                            {
                                triangles.Add(a);
                                triangles.Add(c);
                                triangles.Add(d);
                            }
                            else
                            {
                                borderTriangles.Add(a);
                                borderTriangles.Add(c);
                                borderTriangles.Add(d);
                            }
                            break;
                        case 14:
                            if (c >= 0 && d >= 0 && b >= 0)
                            {
                                triangles.Add(c);
                                triangles.Add(d);
                                triangles.Add(b);
                            }
                            else
                            {
                                borderTriangles.Add(c);
                                borderTriangles.Add(d);
                                borderTriangles.Add(b);
                            }
                            break;
                        // All four corners: the quad is split along the c-b diagonal into a-c-b
                        // and c-d-b, the split AreAllNeighborsGround assumes.
                        case 15:
                            if (a >= 0 && c >= 0 && b >= 0)
                            {
                                triangles.Add(a);
                                triangles.Add(c);
                                triangles.Add(b);
                            }
                            else
                            {
                                borderTriangles.Add(a);
                                borderTriangles.Add(c);
                                borderTriangles.Add(b);
                            }
                            if (c >= 0 && d >= 0 && b >= 0)
                            {
                                triangles.Add(c);
                                triangles.Add(d);
                                triangles.Add(b);
                            }
                            else
                            {
                                borderTriangles.Add(c);
                                borderTriangles.Add(d);
                                borderTriangles.Add(b);
                            }
                            break;
                        // Masks with fewer than three corners produce no triangle.
                        default:
                            continue;
                    }
                }
            }
            return (triangles, borderTriangles);
        }

        /// <summary>
        /// Reads the four quad corners from the index map, filling some empty corners with the
        /// nearest index found by FindNearbyIndex. A missing a on the last quad row is looked for
        /// toward smaller x. A missing b on the last quad column is looked for toward smaller y. d
        /// is never filled.
        /// </summary>
        private void GetTriangleVertices(int x, int y, out int a, out int b, out int c, out int d)
        {
            a = indices[x, y];
            if (a == int.MinValue && y == height - 1 - meshSimplificationIncrement)
                a = FindNearbyIndex(x, y, -1, 0);

            b = indices[x + meshSimplificationIncrement, y];
            if (b == int.MinValue && x == width - 1 - meshSimplificationIncrement)
                b = FindNearbyIndex(x + meshSimplificationIncrement, y, 0, -1);
            c = indices[x, y + meshSimplificationIncrement];
            // The replacement for c steps toward smaller x on the last quad row, and toward larger
            // y in the first column.
            if (c == int.MinValue)
                c = FindNearbyIndex(x, y + meshSimplificationIncrement, y == height - 1 - meshSimplificationIncrement ? -1 : 0, x == 0 ? 1 : 0);
            d = indices[x + meshSimplificationIncrement, y + meshSimplificationIncrement];
        }

        /// <summary>
        /// A corner counts when it has an index and a vertex that has not been removed. Border
        /// corners must also lie above height 0, so flat border vertices never form triangles.
        /// </summary>
        private int CheckTriangle(int a, int b, int c, int d)
        {
            int triangleIdentifer = 0;
            if (c != int.MinValue && (c >= 0 && vertices[c] != null || (c < 0 && borderVertices[-c - 1] != null && borderVertices[-c - 1].Value.y > 0)))
                triangleIdentifer += 8;
            if (d != int.MinValue && (d >= 0 && vertices[d] != null || (d < 0 && borderVertices[-d - 1] != null && borderVertices[-d - 1].Value.y > 0)))
                triangleIdentifer += 4;
            if (b != int.MinValue && (b >= 0 && vertices[b] != null || (b < 0 && borderVertices[-b - 1] != null && borderVertices[-b - 1].Value.y > 0)))
                triangleIdentifer += 2;
            if (a != int.MinValue && (a >= 0 && vertices[a] != null || (a < 0 && borderVertices[-a - 1] != null && borderVertices[-a - 1].Value.y > 0)))
                triangleIdentifer += 1;
            return triangleIdentifer;
        }

        /// <summary>
        /// Steps repeatedly by (dirX, dirY) from the origin, which itself is not read, and returns
        /// the first index that is not int.MinValue. That may be a border index. Example: from
        /// (3,2) with step (1,0), an empty (4,2) and 17 at (5,2), it returns 17. It returns
        /// int.MinValue once the walk leaves the grid.
        /// </summary>
        private int FindNearbyIndex(int originX, int originY, int dirX, int dirY)
        {
            int currentX = originX;
            int currentY = originY;
            var index = 0;
            do
            {
                currentX += dirX;
                currentY += dirY;
                if (currentX < 0 || currentX > width - 1 || currentY < 0 || currentY > height - 1)
                    return int.MinValue;
                index = indices[currentX, currentY];
            } while (index == int.MinValue);
            return index;
        }

        /// <summary>
        /// Steps one cell by (dirX, dirY), then works out which adjacent tiles that point lies in.
        /// Up to two tiles are queued, a corner tile and a side tile, when the point lies on the
        /// shared row or column. Each queued tile is searched along the same direction, and the
        /// first vertex found is returned in this tile's coordinates.
        /// </summary>
        private Vector3? FindNearbyVertex(int originX, int originY, int dirX, int dirY)
        {
            int currentX = originX;
            int currentY = originY;
            cacheCheckNeaby.Clear();

            //from local to border index
            currentX += dirX;
            currentY += dirY;
            // Being on row 0 still counts, because neighbouring tiles share their edge row, as the
            // height - 1 shifts in AddNearbyToCheck show.
            if (currentY <= 0)
            {
                if (currentX < 0)
                {
                    //left down
                    cacheCheckNeaby.Add(AddNearbyToCheck(NearbyType.DownLeft, currentX, currentY));
                    if (currentY == 0)
                        cacheCheckNeaby.Add(AddNearbyToCheck(NearbyType.Left, currentX, currentY));
                }
                else if (currentX > width - 1)
                {
                    //right down
                    cacheCheckNeaby.Add(AddNearbyToCheck(NearbyType.DownRight, currentX, currentY));
                    if (currentY == 0)
                        cacheCheckNeaby.Add(AddNearbyToCheck(NearbyType.Right, currentX, currentY));
                }
                else
                {
                    //down
                    cacheCheckNeaby.Add(AddNearbyToCheck(NearbyType.Down, currentX, currentY));
                }
            }
            else if (currentY >= height - 1)
            {
                if (currentX < 0)
                {
                    //left up
                    cacheCheckNeaby.Add(AddNearbyToCheck(NearbyType.UpLeft, currentX, currentY));
                    if (currentY == height - 1)
                        cacheCheckNeaby.Add(AddNearbyToCheck(NearbyType.Left, currentX, currentY));
                }
                else if (currentX > width - 1)
                {
                    //right up
                    cacheCheckNeaby.Add(AddNearbyToCheck(NearbyType.UpRight, currentX, currentY));
                    if (currentY == height - 1)
                        cacheCheckNeaby.Add(AddNearbyToCheck(NearbyType.Right, currentX, currentY));
                }
                else
                {
                    //up
                    cacheCheckNeaby.Add(AddNearbyToCheck(NearbyType.Up, currentX, currentY));
                }
            }
            // Second classification by x; it can queue a tile already queued above, which only
            // repeats a search.
            if (currentX <= 0)
            {
                if (currentY < 0)
                {
                    //left down
                    cacheCheckNeaby.Add(AddNearbyToCheck(NearbyType.DownLeft, currentX, currentY));
                    if (currentX == 0)
                        cacheCheckNeaby.Add(AddNearbyToCheck(NearbyType.Down, currentX, currentY));
                }
                else if (currentY > height - 1)
                {
                    //left up
                    cacheCheckNeaby.Add(AddNearbyToCheck(NearbyType.UpLeft, currentX, currentY));
                    if (currentX == 0)
                        cacheCheckNeaby.Add(AddNearbyToCheck(NearbyType.Up, currentX, currentY));
                }
                else
                {
                    //left
                    cacheCheckNeaby.Add(AddNearbyToCheck(NearbyType.Left, currentX, currentY));
                }
            }
            else if (currentX >= width - 1)
            {
                if (currentY < 0)
                {
                    //right down
                    cacheCheckNeaby.Add(AddNearbyToCheck(NearbyType.DownRight, currentX, currentY));
                    if (currentY == width - 1)
                        cacheCheckNeaby.Add(AddNearbyToCheck(NearbyType.Down, currentX, currentY));
                }
                else if (currentY > height - 1)
                {
                    //right up
                    cacheCheckNeaby.Add(AddNearbyToCheck(NearbyType.UpRight, currentX, currentY));
                    if (currentY == width - 1)
                        cacheCheckNeaby.Add(AddNearbyToCheck(NearbyType.Up, currentX, currentY));
                }
                else
                {
                    //right
                    cacheCheckNeaby.Add(AddNearbyToCheck(NearbyType.Right, currentX, currentY));
                }
            }
            // Grids of tiles that are not set are skipped.
            foreach (var checks in cacheCheckNeaby)
            {
                if (checks.vertices == null)
                    continue;
                var counter = 0;
                Vector2Int checkingPos = checks.startIndex;
                // Checks up to 10 cells: the start cell and nine more steps, or fewer if the walk
                // leaves the grid.
                do
                {
                    if (checks.vertices[checkingPos.x, checkingPos.y] != null)
                    {
                        var pos = checks.vertices[checkingPos.x, checkingPos.y];
                        var posOffsets = checks.posOffsets;
                        pos = pos + posOffsets;
                        return pos;
                    }
                    checkingPos.x += dirX;
                    checkingPos.y += dirY;
                    if (counter > 8)
                        break;
                    counter++;
                }
                while (checkingPos.x >= 0 && checkingPos.x < width && checkingPos.y >= 0 && checkingPos.y < height);
            }
            return null;
        }

        /// <summary>
        /// Turns a point outside this tile into cell coordinates of the given neighbour tile and
        /// returns them with that tile's grid and the offset that moves its positions back into
        /// this tile's space.
        /// </summary>
        private NeabyCheckData AddNearbyToCheck(NearbyType type, int curX, int curY)
        {
            var tempData = new NeabyCheckData();
            switch (type)
            {
                case NearbyType.Up:
                    tempData.startIndex = new Vector2Int(curX, curY - (height - 1));
                    tempData.vertices = neabyVertices.up;
                    tempData.posOffsets = new Vector3(0, 0, height - 1);
                    break;
                // Tiles share their edge row. With height 101, point y = -1 becomes row 99 of the
                // lower tile, and its positions are shifted by z - 100.
                case NearbyType.Down:
                    tempData.startIndex = new Vector2Int(curX, curY + height - 1);
                    tempData.vertices = neabyVertices.down;
                    tempData.posOffsets = new Vector3(0, 0, -(height - 1));
                    break;
                case NearbyType.Right:
                    tempData.startIndex = new Vector2Int(curX - (width - 1), curY);
                    tempData.vertices = neabyVertices.right;
                    tempData.posOffsets = new Vector3(width - 1, 0);
                    break;
                case NearbyType.Left:
                    tempData.startIndex = new Vector2Int(curX + width - 1, curY);
                    tempData.vertices = neabyVertices.left;
                    tempData.posOffsets = new Vector3(-(width - 1), 0);
                    break;
                case NearbyType.UpLeft:
                    tempData.startIndex = new Vector2Int(curX + (width - 1), curY - (height - 1));
                    tempData.vertices = neabyVertices.upLeft;
                    tempData.posOffsets = new Vector3(-(width - 1), 0, height - 1);
                    break;
                case NearbyType.UpRight:
                    tempData.startIndex = new Vector2Int(curX - (width - 1), curY - (height - 1));
                    tempData.vertices = neabyVertices.upRight;
                    tempData.posOffsets = new Vector3(width - 1, 0, height - 1);
                    break;
                case NearbyType.DownLeft:
                    tempData.startIndex = new Vector2Int(curX + (width - 1), curY + (height - 1));
                    tempData.vertices = neabyVertices.downLeft;
                    tempData.posOffsets = new Vector3(-(width - 1), 0, -(height - 1));
                    break;
                case NearbyType.DownRight:
                    tempData.startIndex = new Vector2Int(curX - (width - 1), curY + (height - 1));
                    tempData.vertices = neabyVertices.downRight;
                    tempData.posOffsets = new Vector3(width - 1, 0, -(height - 1));
                    break;
            }
            return tempData;
        }

        /// <summary>
        /// Keeps verticesBorderData in step with vertex creation and removal; the smoothing passes
        /// do not update it.
        /// </summary>
        private void SetBorderVertex(int x, int y, Vector3? vertex)
        {
            verticesBorderData[x, y] = vertex;
        }
    }
}
