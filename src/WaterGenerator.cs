/*
 * Lowers a terrain heightmap to zero on the water side of coastline geometry.
 * MakeHeightmapForWaterAreas gathers coastline line strings and polygons. CreateCoastlines
 * rasterizes them into a boolean barrier mask, picks random coastline segments as seeds, and,
 * starting from a cell beside each seed segment, zeroes heights along straight scan lines until
 * the mask or the grid edge stops them. With no coastline at all, the whole heightmap is replaced
 * by zeros. ApplyPolygonEdgeSmoothingWindow separately slopes raised cells down around a set of
 * edge indices.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaterGenerator
{
    Rasterizer rasterizer;

    int waterPolygonSmoothingWindowSize;
    float waterPolygonSmoothingSlope;
    float waterPolygonEdgeRnd;
    float terrainBaseHeight;
    float waterHeight;
    float terrainMaxHeight;
    Coord mapBlockGenerationCoordinateWorld;
    int offset;
    int resolution;
    int worldLengthX;
    int worldLengthZ;
    RasterGeometries rasterGeometries;
    /// <summary>
    /// The terrain base, water and maximum heights and the offset are read once from the map
    /// generator. The rasterizer is built for the same world size, resolution and bounding box used
    /// later for index conversion.
    /// </summary>
    public WaterGenerator(MapGeneratorManager mapGenerator, int worldLengthX, int worldLengthZ, int resolution, Dictionary<string, Coord> worldTransformedBbox, Coord mapBlockGenerationCoordinateWorld, int waterPolygonSmoothingWindowSize, float waterPolygonSmoothingSlope, float waterPolygonEdgeRnd)
    {
        rasterGeometries = mapGenerator.GetComponent<RasterGeometries>();

        offset = mapGenerator.GetOffset();
        this.worldLengthX = worldLengthX;
        this.worldLengthZ = worldLengthZ;
        this.resolution = resolution;
        this.rasterizer = new Rasterizer(worldLengthX, worldLengthZ, resolution, worldTransformedBbox);
        this.mapBlockGenerationCoordinateWorld = mapBlockGenerationCoordinateWorld;
        this.waterPolygonSmoothingSlope = waterPolygonSmoothingSlope;
        this.waterPolygonEdgeRnd = waterPolygonEdgeRnd;
        terrainBaseHeight = mapGenerator.GetTerrainBaseHeight();
        waterHeight = mapGenerator.GetWaterHeight();
        terrainMaxHeight = mapGenerator.GetTerrainMaxHeight();
    }

    public float[,] MakeHeightmapForWaterAreas(float[,] heightmap, VectorGeometries geometries)
    {
        List<Geometry> waterLineGeometries = geometries.GetGeometriesWithTagAndProperty("natural", "coastline", "Linestring");

        List<Geometry> waterPolygons = geometries.GetGeometriesWithTagAndProperty("natural", "coastline", "Polygon");
        foreach (Geometry polygon in waterPolygons)
        {
            // Reverses each polygon's first ring in place, which flips the side its edge
            // perpendiculars point to in CreateCoastlines; this also changes the coordinates held
            // by the passed geometries.
            polygon.getTransformedCoordinates()[0].Reverse();
        }

        List<Geometry> waterGeometries = new List<Geometry>();
        waterGeometries.AddRange(waterLineGeometries);
        waterGeometries.AddRange(waterPolygons);

        if (waterGeometries.Count > 0)
        {
            // The array is edited in place and the same reference is returned.
            CreateCoastlines(ref heightmap, waterGeometries, geometries);
        }
        else
        {
            // With no coastline, a new array of the same size, all zeros, replaces the input.
            heightmap = new float[heightmap.GetLength(0), heightmap.GetLength(1)];
            
        }

        return heightmap;
    }

    void CreateCoastlines(ref float[,] heightmap, List<Geometry> coastlines, VectorGeometries geometries)
    {

        Dictionary<string, Coord> worldTransformedBbox = geometries.GetTransformedBbox();

        // Every rasterized coastline cell becomes a barrier that stops the scans below.
        List<AlphamapIndices> alphamapIndices = rasterizer.Rasterize(coastlines, false);
        bool[,] coastlineMask = new bool[heightmap.GetLength(0), heightmap.GetLength(1)];

        foreach (AlphamapIndices indices in alphamapIndices)
        {
            foreach (Idx idx in indices.GetIndices())
            {
                coastlineMask[idx.Y, idx.X] = true;
            }

        }
        // The total coordinate count across all coastlines is used to spread roughly 30 seeds over
        // the whole coastline, however long it is.
        int totalCoastlineSize = 0;
        foreach (Geometry coastline in coastlines)
        {
            List<Coord> coordinates = coastline.getTransformedCoordinates()[0];
            totalCoastlineSize += coordinates.Count;
        }

        foreach (Geometry coastline in coastlines)
        {

            List<Coord> coordinates = coastline.getTransformedCoordinates()[0];

            for (int c = 1; c < coordinates.Count; c++)
            {
                // Each segment is chosen with probability 30 / total; e.g. 600 coordinates give
                // 0.05 per segment, about 30 seeds expected, while fewer than 30 coordinates
                // select every segment.
                float percentageToDraw = 30f / totalCoastlineSize;
            float randomUnit = UnityEngine.Random.Range(0f, 1f);

            if (randomUnit < percentageToDraw)
            {
                Coord p1 = coordinates[c-1];
                Coord p2 = coordinates[c];

                // alphamap indices of the coordinates
                Idx p2Idx =  AlphamapIndices.WorldCoordinateToAlphamapIndex(p2, worldTransformedBbox, worldLengthX, worldLengthZ, resolution);
                Idx p1Idx = AlphamapIndices.WorldCoordinateToAlphamapIndex(p1, worldTransformedBbox, worldLengthX, worldLengthZ, resolution);

                //calculate direction of vector
                float dx = p2.X - p1.X;
                float dy = p2.Y - p1.Y;
                // The perpendicular is the segment direction turned a quarter turn, (dy, -dx);
                // e.g. p1 (0,0) to p2 (10,0) gives (0,-1).
                float dyMax =  dy;
                float dxMax = -dx;
                Vector2 perp = new Vector2(dyMax, dxMax).normalized;


                // The seed is the integer midpoint of the two cells, shifted one cell along each
                // nonzero perpendicular component; in the example above, Y drops by 1.
                Idx iSrcWater = new Idx((p1Idx.X + p2Idx.X) / 2, (p1Idx.Y + p2Idx.Y) / 2);
                iSrcWater.X += perp.x != 0 ? (int)Mathf.Sign(perp.x) : 0;
                iSrcWater.Y += perp.y != 0 ? (int)Mathf.Sign(perp.y) : 0;

                // flood fill from iSrcWater to fill heightmap in both directions
                for (int n = 0; n < 4 ; n++)
                {
                    // Pass n walks outward from the seed: n 0 toward +X and n 1 toward -X with
                    // vertical scans, n 2 toward +Y and n 3 toward -Y with horizontal scans. A
                    // walk ends at the grid edge or at a coastline cell.
                    Idx iFill = new Idx(iSrcWater.X, iSrcWater.Y);

                    while (true)
                    {
                        // check bounds
                        if (iFill.X < 0 || iFill.Y < 0 || iFill.X > resolution - 1 || iFill.Y > resolution - 1 || coastlineMask[iFill.Y, iFill.X])
                        {
                            // A seed that lands on the coastline or off the grid makes this pass
                            // do nothing.
                            break;
                        }

                        Idx iFillNorth = new Idx(iFill.X, iFill.Y);
                        Idx iFillSouth = new Idx(iFill.X, iFill.Y);
                        Idx iFillWest = new Idx(iFill.X, iFill.Y);
                        Idx iFillEast = new Idx(iFill.X, iFill.Y);

                        bool bNorth = false;
                        bool bSouth= false;
                        bool bEast = false;
                        bool bWest = false;

                        // determine direction of flood fill
                        if (n == 0 || n == 1)
                        {
                            bNorth = true;
                            bSouth = true;
                        }
                        else
                        {
                            bWest = true;
                            bEast = true;
                        }

                        // Each scan advances one cell per loop and zeroes it until its own
                        // boundary test fails, so a cell reachable only by going around an
                        // obstacle is not reached from this walk position.
                        while (bNorth || bSouth || bEast || bWest)
                        {
                            if (bNorth)
                            {
                                iFillNorth.Y += 1;
                                //if north pixel is coastline, stop for north direction
                                if (iFillNorth.Y > resolution - 1 || coastlineMask[iFillNorth.Y, iFillNorth.X])
                                {
                                    bNorth = false;
                                }
                                else
                                {
                                    heightmap[iFillNorth.X, iFillNorth.Y] = 0;
                                }
                            }
                            if (bSouth)
                            {
                                iFillSouth.Y -= 1;
                                //if south pixel is coastline, stop for south direction
                                if (iFillSouth.Y < 0 || coastlineMask[iFillSouth.Y, iFillSouth.X])
                                {
                                    bSouth = false;
                                }
                                else
                                {
                                    heightmap[iFillSouth.X, iFillSouth.Y] = 0;
                                }

                            }
                            if (bEast)
                            {
                                iFillEast.X += 1;
                                //if east pixel is coastline, stop for east direction
                                if (iFillEast.X > resolution - 1 || coastlineMask[iFillEast.Y, iFillEast.X])
                                {
                                    bEast = false;
                                }
                                else
                                {
                                    heightmap[iFillEast.X, iFillEast.Y] = 0;
                                }
                            }
                            if (bWest)
                            {
                                iFillWest.X -= 1;
                                //if west pixel is coastline, stop for west direction
                                if (iFillWest.X < 0 || coastlineMask[iFillWest.Y, iFillWest.X])
                                {
                                    bWest = false;
                                }
                                else
                                {
                                    heightmap[iFillWest.X, iFillWest.Y] = 0;
                                }
                            }
                        }

                        // Steps the walk one cell in this pass's direction; the next iteration
                        // re-tests bounds and the mask.
                        if (n == 0)
                        {
                            iFill.X += 1;
                        }
                        if (n == 1)
                        {
                            iFill.X -= 1;
                        }
                        if (n == 2)
                        {
                            iFill.Y += 1;
                        }
                        if (n == 3)
                        {
                            iFill.Y -= 1;
                        }
                    }

                }

            }
            }
        }
    }

    void ApplyPolygonEdgeSmoothingWindow(ref float[,] heightmap, List<AlphamapIndices> indices)
    {
        // The window size is treated as odd; e.g. 5 gives a half-width of 2, so offsets run from
        // -2 to 2.
        int halfWindowSize = (waterPolygonSmoothingWindowSize - 1) / 2;

        foreach (AlphamapIndices tuple in indices)
        {
            foreach (Idx index in tuple.GetIndices())
            {
                // Edge indices on the outermost row or column are skipped entirely.
                if (index.Y == heightmap.GetLength(0) - 1 || index.X == heightmap.GetLength(1) - 1 || index.Y == 0 || index.X == 0)
                {
                    continue;
                }
                for (int x = -halfWindowSize; x <= halfWindowSize; x++)
                {
                    for (int y = -halfWindowSize; y <= halfWindowSize; y++)
                    {
                        // Offsets that reach the last row or column, or fall below zero, are
                        // skipped, so the window never writes to the final row or column.
                        if (index.Y + y >= heightmap.GetLength(0) - 1 || index.X + x >= heightmap.GetLength(1) - 1 || index.Y + y < 0 || index.X + x < 0)
                        {
                            continue;
                        }
                        else
                        {
                            float currentHeightmapValue = heightmap[index.Y + y, index.X + x];
                            // Only cells above 0.01 are lowered, so cells already zeroed as water
                            // stay untouched.
                            if (currentHeightmapValue > 0.01)
                            {
                                if (x == 0 && y == 0)
                                {
                                    heightmap[index.Y + y, index.X + x] = terrainBaseHeight / terrainMaxHeight;
                                }
                                
                                // The plain Euclidean distance from the
                                // window centre.
                                float distance = Mathf.Sqrt(x * x + y * y);
                                // Drawn per cell, so the edge profile varies from cell to cell
                                // within ±waterPolygonEdgeRnd.
                                float rnd = UnityEngine.Random.Range(-waterPolygonEdgeRnd, waterPolygonEdgeRnd);

                                // Lowers the cell by slope times clamp(half - distance - rnd, 0,
                                // half), divided by terrainMaxHeight. For example, with half 2 and
                                // rnd 0, a cell at distance 1 loses slope × 1 / max, the centre
                                // loses slope × 2 / max, and cells at distance 2 or more lose
                                // nothing. The random term jitters this cutoff.
                                heightmap[index.Y + y, index.X + x] = currentHeightmapValue - waterPolygonSmoothingSlope * Mathf.Clamp(halfWindowSize - distance - rnd, 0, halfWindowSize) / terrainMaxHeight;

                            }

                        }


                    }
                }

            }
        }
    }
}
