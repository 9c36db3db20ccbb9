/*
 * Tests the procedural terrain code without a scene. Generate puts a MapGenerator on the stage at
 * resolution 16, gives it a ShapeSettings holding the stacked layers, and catches the height map
 * through its mapGenerated event. The filter tests call Evaluate on a single point directly. The
 * vector tests parse feature JSON and then clip or filter it. The mesh tests build MeshData from a
 * 3 x 3 tile and read the vertices of the resulting mesh.
 */
using System;
using System.Collections.Generic;
using ProceduralGeneration;
using ProceduralGeneration.Noises;
using ProceduralGeneration.ShapeFilters;
using UnityEngine;
using Xunit;

// Job 56: procedural terrain. The height maps (noise and shape filters stacked by MapGenerator), the
// clipping of map vectors and the mesh data run headless; the GPU path and the terrain objects need the scene.
[Collection("Game")]
public class ProceduralTests : IDisposable
{
    /// <summary>
    /// xUnit calls Dispose after each test, so resetting the stage keeps objects added by Stage.Add
    /// from carrying over into the next test.
    /// </summary>
    public void Dispose() => Stage.Reset();

    /// <summary>
    /// When no operation is given, the layer uses Override.
    /// </summary>
    static ShapeFilterLayer Layer(ShapeFilterType type, ShapeFilterSettings settings, OperationType op = OperationType.Override)
    {
        return new ShapeFilterLayer { shapeFilterType = type, shapeFilterSettings = settings, operationType = op };
    }

    /// <summary>
    /// Builds a one-point circular island whose maxDistance is the radius on both axes, with
    /// distance power 2 and an overall max height of 1.
    /// </summary>
    static IslandFilterSettings Island(float x, float y, float radius)
    {
        var s = ScriptableObject.CreateInstance<IslandFilterSettings>();
        s.overallMaxHeight = 1f;
        s.multipleFocusOperation = OperationType.Max;
        s.focusPoints = new List<IslandFocusPoint>
        {
            new IslandFocusPoint { position = new Vector2(x, y), islandShape = IslandShape.Circle, distanceMultiplier = 1f, distancePower = 2f, maxDistance = new Vector2(radius, radius) }
        };
        return s;
    }

    float[,] Generate(int seed, params ShapeFilterLayer[] layers)
    {
        var gen = Stage.Add<MapGenerator>();
        gen.resolution = 16;
        gen.shapeSettings = ScriptableObject.CreateInstance<ShapeSettings>();
        gen.shapeSettings.shapeFilterLayers = layers;
        float[,] map = null;
        // The listener stores the map in a local, and the map is read only after one frame has
        // run. Without that frame the method could return null.
        gen.mapGenerated.AddListener(m => map = m);
        gen.Generate(seed);
        Engine.RunFrames(1);
        return map;
    }

    [Fact]
    public void AnIslandMaskCutByRidgedNoiseGivesAHeightMap()
    {
        var noise = ScriptableObject.CreateInstance<RidgeNoiseSettings>();
        noise.octaves = 3;
        noise.weightMultiplier = 1f;
        var layers = new[] { Layer(ShapeFilterType.Island, Island(8, 8, 6)), Layer(ShapeFilterType.RidgeNoise, noise, OperationType.Multiply) };
        float[,] map = Generate(42, layers);

        Assert.Equal(16, map.GetLength(0));
        // The corner is about 11.3 cells from the focus at (8, 8), which is outside the radius of
        // 6. The island mask is therefore 0 there, and multiplying it by the noise keeps it 0.
        Assert.Equal(0f, map[0, 0]);
        Assert.True(map[8, 8] > 0f);
        // Assert.Equal compares the two arrays element by element. The same seed must give the
        // same map, and seed 7 must give a different one.
        Assert.Equal(map, Generate(42, layers));
        Assert.NotEqual(map, Generate(7, layers));
    }

    [Fact]
    public void TheIslandFalloffIsFullAtTheFocusHalfwayAtHalfTheRadiusAndZeroOutside()
    {
        var s = Island(8, 8, 4);
        var f = new IslandFilter();
        Assert.Equal(1f, f.Evaluate(8, 8, 16, 16, null, s, 0), 4);
        // The point (10, 8) is 2 cells from the focus, which is half the radius of 4.
        Assert.Equal(0.5f, f.Evaluate(10, 8, 16, 16, null, s, 0), 4);
        // The point (13, 8) is 5 cells from the focus, past the radius of 4. With oneMinus set,
        // that same point evaluates to 1 instead.
        Assert.Equal(0f, f.Evaluate(13, 8, 16, 16, null, s, 0));
        s.oneMinus = true;
        Assert.Equal(1f, f.Evaluate(13, 8, 16, 16, null, s, 0));
    }

    [Fact]
    public void TheDistanceFilterRisesWithTheDistanceToTheShore()
    {
        var map = new float[7, 7];
        // The map is a 5 x 5 block of land at height 1, surrounded by a one-cell border of 0.
        for (int x = 1; x < 6; x++) for (int y = 1; y < 6; y++) map[x, y] = 1f;
        var s = ScriptableObject.CreateInstance<DistanceFilterSettings>();
        s.distanceHeight = 1f;
        s.heightDecay = 0.2f;
        var f = new DistanceFilter();
        // The point (1, 3) lies on the edge of the land, and (3, 3) is its centre, three cells in.
        // The expected heights are 1 and 2.4. A border cell such as (0, 3) gives 0.
        Assert.Equal(1f, f.Evaluate(1, 3, 7, 7, map, s, 0), 4);
        Assert.Equal(2.4f, f.Evaluate(3, 3, 7, 7, map, s, 0), 4);
        Assert.Equal(0f, f.Evaluate(0, 3, 7, 7, map, s, 0));
    }

    [Fact]
    public void MinValueFlattensLowNoiseAndRidgeNoiseRefusesPlainSettings()
    {
        var s = ScriptableObject.CreateInstance<NoiseSettings>();
        // A minValue of 10 is above every Perlin value the test expects, so the evaluated point is
        // flattened to 0.
        s.minValue = 10f;
        Assert.Equal(0f, new PerlinNoiseFilter().Evaluate(3f, 5f, 16, 16, s, 1));
        // The ridge filter is handed plain NoiseSettings rather than RidgeNoiseSettings, and it
        // must throw.
        Assert.ThrowsAny<Exception>(() => new RidgeNoiseFilter().Evaluate(3f, 5f, 16, 16, s, 1));
        Assert.Null(NoiseFilterFactory.CreateNoiseFilter(NoiseFilterType.None));
    }

    [Fact]
    public void RemapStretchesALayerToZeroOneAndNegativeHeightsAreClamped()
    {
        var low = Island(8, 8, 6);
        var layer = Layer(ShapeFilterType.Island, low);
        layer.remap01 = true;
        // Subtracting the radius-8 island from the radius-3 island leaves values below zero. The
        // last layer overrides them with a radius-6 island remapped to 0..1, giving 1 at the focus
        // and 0 at the corner.
        var map = Generate(1, Layer(ShapeFilterType.Island, Island(8, 8, 3)), Layer(ShapeFilterType.Island, Island(8, 8, 8), OperationType.Minus), layer);
        Assert.Equal(1f, map[8, 8], 4);
        Assert.Equal(0f, map[0, 0]);

        var cut = Generate(1, Layer(ShapeFilterType.Island, Island(8, 8, 3)), Layer(ShapeFilterType.Island, Island(8, 8, 8), OperationType.Minus));
        // The same subtraction without the remap layer must still produce no negative heights.
        Assert.All(System.Linq.Enumerable.Cast<float>(cut), v => Assert.True(v >= 0f));
    }

    [Fact]
    public void ClippingKeepsThePartOfARingInsideTheBox()
    {
        // The ring is the square from (-10, -10) to (10, 10). Clipped to the box (0, 0)–(20, 20),
        // it keeps the quadrant from 0 to 10. That is four corners plus the point that closes the
        // ring, 5 in all, with the first point equal to the last.
        var ring = new List<Coord> { new Coord(-10, -10), new Coord(-10, 10), new Coord(10, 10), new Coord(10, -10) };
        var clipped = VectorGeometries.ClippingGrometry(ring, new Coord(0, 0), new Coord(20, 20));
        Assert.Equal(5, clipped.Count);
        Assert.Equal(clipped[0], clipped[4]);
        Assert.All(clipped, c => Assert.InRange(c.X, 0, 10));
        // A box that lies wholly outside the ring yields no points.
        Assert.Empty(VectorGeometries.ClippingGrometry(ring, new Coord(50, 50), new Coord(60, 60)));
    }

    // A block is clipped from its features' world coordinates, also where they were read for a block rather than for the
    // world's origin: a square around the block at (1000, 1000) comes out around the block's own origin.
    [Fact]
    public void ABlockKeepsTheFeaturesAroundItInItsOwnCoordinates()
    {
        const string Json = "{'natural':{'features':[{'properties':{},'geometry':{'type':'Polygon','coordinates':[[[990,990],[990,1010],[1010,1010],[1010,990],[990,990]]]}}]}}";
        // The single quotes become double quotes so that the JSON can be written inside a C#
        // string literal.
        var read = new VectorGeometries(Json.Replace('\'', '"'), 100, new Coord(1000, 1000));
        var block = new VectorGeometries(read.GetGeometryCollections(), 50, new Coord(1000, 1000), 1);
        var ring = Assert.Single(block.GetGeometriesWithTag("natural").GetPolygons()).getTransformedCoordinates()[0];
        Assert.All(ring, c => Assert.InRange(c.X, -10, 10));
        Assert.All(ring, c => Assert.InRange(c.Y, -10, 10));
    }

    // A feature of the layer without the tag's property is left out when filtering by that property, and the others are kept.
    [Fact]
    public void FilteringByATagsPropertySkipsFeaturesWithoutIt()
    {
        static string Feature(string properties, string geometry) => "{'properties':" + properties + ",'geometry':" + geometry + "}";
        const string Ring = "{'type':'Polygon','coordinates':[[[0,0],[0,9],[9,9],[0,0]]]}";
        // There are three features: a polygon carrying natural=coastline, a polygon with no
        // properties, and a line with no properties. Only the first one matches the property
        // filter.
        var json = "{'natural':{'features':[" + Feature("{'natural':'coastline'}", Ring) + "," + Feature("{}", Ring) + ","
            + Feature("{}", "{'type':'LineString','coordinates':[[0,0],[9,9]]}") + "]}}";
        var geometries = new VectorGeometries(json.Replace('\'', '"'), 100, new Coord(0, 0));
        Assert.Single(geometries.GetGeometriesWithTagAndProperty("natural", "coastline", "Polygon"));
        Assert.Empty(geometries.GetGeometriesWithTagAndProperty("natural", "coastline", "Linestring"));
    }

    // The river test bed's colour map, an island (land where red is above 0), gets rivers drawn from its shore inland.
    [Fact]
    public void TheRiverTestBedDrawsRiversOnItsIsland()
    {
        var bed = Stage.Add<TestRiverGenerator>();
        bed.colorMapTexture = Resources.Load<Texture2D>("ProceduralGeneration/IslandColorMap");
        bed.riverSettings = new RiverSettings();
        bed.riverSR = new GameObject("riverSR") { transform = { parent = bed.transform } }.AddComponent<SpriteRenderer>();
        bed.originalSR = new GameObject("originalSR") { transform = { parent = bed.transform } }.AddComponent<SpriteRenderer>();
        // One frame is run so that the test bed draws its rivers before the sprite is read.
        Engine.RunFrames(1);

        int inland = 0;
        for (int y = 0; y < 256; y++)
            for (int x = 0; x < 256; x++)
                if (bed.riverSR.sprite.texture.GetPixel(x, y) == Color.white && bed.colorMapTexture.GetPixel(x, y).r > 0) inland++;
        Assert.True(inland > 100, inland.ToString());
    }

    // A 3 x 3 tile, flat but for a half-height peak in its centre, built into a mesh with the given settings.
    static Mesh MeshOfACentrePeak(MeshSettings settings)
    {
        var heights = new float[3, 3];
        heights[1, 1] = 0.5f;
        var indices = new int[3, 3];
        // Indices are numbered row by row, so the vertex at (x, y) gets index x + 3y, and the
        // centre is 4.
        for (int y = 0, i = 0; y < 3; y++) for (int x = 0; x < 3; x++) indices[x, y] = i++;
        var data = new MeshData(heights, null, null, "Test", settings, new Rect(0, 0, 1, 1), indices, 9, 0);
        data.GenerateData();
        return data.GenerateMesh();
    }

    [Fact]
    public void MeshDataBuildsTwoTrianglesPerCellWithScaledHeights()
    {
        var mesh = MeshOfACentrePeak(new MeshSettings { terrainHeight = 10f });
        Assert.Equal(9, mesh.vertices.Length);
        // The tile has four cells, each cut into two triangles of three indices, which gives 24.
        Assert.Equal(24, mesh.triangles.Length);
        // Vertex 4 is the centre, and its height is 0.5 × terrainHeight 10 = 5.
        Assert.Equal(new Vector3(1, 5, 1), mesh.vertices[4]);
    }

    // Height smoothing averages each vertex over its side neighbours, on the tile's last row and column too.
    [Fact]
    public void HeightSmoothingAveragesTheNeighboursAndKeepsTheLastRowAndColumn()
    {
        var mesh = MeshOfACentrePeak(new MeshSettings { terrainHeight = 10f, smoothenYMode = SmoothenYMode.All, smoothenYRange = 1 });
        Assert.Equal(24, mesh.triangles.Length);
        // All four side neighbours of the centre are 0, so their average flattens the peak to 0.
        Assert.Equal(0f, mesh.vertices[4].y);
        // Vertex 5 is (2, 1), on the last column. Its side neighbours are the centre at 5 and (2,
        // 0) and (2, 2) at 0, so it averages to 5/3.
        Assert.Equal(new Vector3(2, 5f / 3, 1), mesh.vertices[5]);
    }
}
