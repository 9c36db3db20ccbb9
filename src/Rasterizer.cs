/*
 * Turns shifted geometries into lists of cells on a grid of resolution by resolution cells that
 * covers a world centred on zero. Rasterizer maps each coordinate to a cell with
 * AlphamapIndices.WorldCoordinateToAlphamapIndex. Lines and polygon outlines become runs of cells
 * through RasterizeLine. Filled polygons are found by testing sample points from
 * AlphamapIndexToWorldCoordinate against the polygon's edges with an even-odd crossing rule.
 * AlphamapIndices is the growable list of Idx cells these steps append to, with helpers to pack it
 * into a dense 2D array and back, and RasterGeometry pairs one or two such lists with a feature's
 * properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RasterGeometry {
    /// <summary>
    /// Index 0 is the line or the polygon area; index 1 exists only for polygons and is the
    /// boundary.
    /// </summary>
    private AlphamapIndices[] indices;
    private Dictionary<string, string> properties;
    private string geometryType;

    public RasterGeometry(AlphamapIndices lineStringIdx, Dictionary<string, string> properties) {
        this.indices = new AlphamapIndices[1];
        this.indices[0] = lineStringIdx;
        this.properties = properties;
        // This string and "Polygon" are the only values GetGeometryType can return.
        this.geometryType = "Linestring";
    } 

    public RasterGeometry(AlphamapIndices polygonAreaIdx, AlphamapIndices polygonBoundaryIdx,
        Dictionary<string, string> properties) {
        this.indices = new AlphamapIndices[2];
        this.indices[0] = polygonAreaIdx;
        this.indices[1] = polygonBoundaryIdx;
        this.properties = properties;
        this.geometryType = "Polygon";
    }

    public AlphamapIndices[] GetRaster() {
        return indices;
    }

    public Dictionary<string, string> GetProperties() {
        return properties;
    }

    public string GetGeometryType() {
        return geometryType;
    }
}

public class Rasterizer {
    private int worldLengthX;
    private int worldLengthZ;
    private int resolution;
    private Coord worldTransformedBboxMin;
    private Dictionary<string, Coord> worldTransformedBbox;

    public Rasterizer(int worldLengthX, int worldLengthZ, int resolution, Dictionary<string, Coord> worldTransformedBbox) {
        this.worldTransformedBbox = worldTransformedBbox;
        this.worldLengthX = worldLengthX;
        this.worldLengthZ = worldLengthZ;
        this.resolution = resolution;
    }

    /// <summary>
    /// Returns one AlphamapIndices per input geometry, in input order. Only an object whose runtime
    /// type is exactly Polygon is filled, and only when fillPolygons is true. Everything else,
    /// including polygons when fillPolygons is false, is traced as connected segments between
    /// consecutive points, with all its rings merged into one list.
    /// </summary>
    public List<AlphamapIndices> Rasterize<T>(List<T> geoms, bool fillPolygons) where T: Geometry {
        List<AlphamapIndices> indices = new List<AlphamapIndices>();
        foreach (T geom in geoms) {
            Geometry g = geom;
            List<AlphamapIndices> raster = new List<AlphamapIndices>();
            List<List<Coord>> coords = g.getTransformedCoordinates();

            AlphamapIndices polygonIndices = new AlphamapIndices();
            // The exact GetType comparison means a subclass of Polygon would be traced, not
            // filled.
            if (g.GetType() == typeof(Polygon) && fillPolygons) {
                polygonIndices = FillPolygon(g);
            } else {
                foreach (List<Coord> coord in coords) {
                    //rasterize the boundary
                    Coord? from = null;             

                    AlphamapIndices boundaryIndices = new AlphamapIndices();
                    foreach (Coord coordP in coord) {
                        // The first point only opens the run; a ring with a single point, as a
                        // Point has, yields no segment and so adds no cells.
                        if (from == null) {
                            from = coordP;
                        } else {
                            // fromIdx holds the current point and toIdx the previous one, so
                            // RasterizeLine(toIdx, fromIdx) runs from the previous point to the
                            // current one and leaves the current cell for the next segment to add.
                            Idx fromIdx = AlphamapIndices.WorldCoordinateToAlphamapIndex(coordP,
                                this.worldTransformedBbox, this.worldLengthX, this.worldLengthZ, this.resolution);
                            Idx toIdx = AlphamapIndices.WorldCoordinateToAlphamapIndex(from.Value,
                                this.worldTransformedBbox, this.worldLengthX, this.worldLengthZ, this.resolution);
                            // All segments append to the same boundaryIndices, which RasterizeLine
                            // mutates and returns.
                            boundaryIndices = RasterizeLine(toIdx, fromIdx, boundaryIndices);
                            from = coordP;
                        }
                    }
                    raster.Add(boundaryIndices);
                }
                // Copies every ring's cells into one list; a cell reached by more than one ring or
                // segment appears more than once.
                foreach (AlphamapIndices tmp in raster) {
                    foreach (Idx idx in tmp.GetIndices()) {
                        polygonIndices.AddIndex(idx);    
                    }
                }
            }
            indices.Add(polygonIndices);
        }
        return indices;
    }

    /// <summary>
    /// Scans the cells of the polygon's bounding box row by row. For each row it keeps only the
    /// ring edges that cross that row's sample Y. It then tests each cell's sample point against
    /// just those edges with IsPointInPolygon and adds the cell when the test says inside. Example:
    /// box cells min (10,20) and max (12,21) give a 3 by 2 grid, so six tests.
    /// </summary>
    public AlphamapIndices FillPolygon(Geometry geom) {
        AlphamapIndices polygonIndices = new AlphamapIndices();
        Dictionary<string, Coord> polyBbox = geom.GetTransformedBbox();
        Idx polyBboxMinIdx = AlphamapIndices.WorldCoordinateToAlphamapIndex(polyBbox["min"],
            this.worldTransformedBbox, this.worldLengthX, this.worldLengthZ, this.resolution);
        Idx polyBboxMaxIdx = AlphamapIndices.WorldCoordinateToAlphamapIndex(polyBbox["max"],
            this.worldTransformedBbox, this.worldLengthX, this.worldLengthZ, this.resolution);
        
        // The first dimension is the X cell offset and the second the Y cell offset, both
        // including the max cell.
        Coord[,] coords = new Coord[polyBboxMaxIdx.X - polyBboxMinIdx.X + 1, polyBboxMaxIdx.Y - polyBboxMinIdx.Y + 1];
        List<List<Coord[]>> polyEdges = new List<List<Coord[]>>();
        // The outer loop walks rows (Y offset i) and the inner loop columns (X offset j), hence
        // coords[j, i].
        for (int i = 0; i < coords.GetLength(1); i++) {
            for (int j = 0; j < coords.GetLength(0); j++) {
                Vector3Int worldCoord = AlphamapIndices.AlphamapIndexToWorldCoordinate(
                    new Idx(polyBboxMinIdx.X + j + 1, polyBboxMinIdx.Y + i + 1), this.worldLengthX, this.worldLengthZ, this.resolution);
                Coord c = new Coord(worldCoord.x, worldCoord.z);
                coords[j, i] = c;
            }
            // AlphamapIndexToWorldCoordinate derives z from the Y index alone, so every sample in
            // a row shares this Y and the first column stands for the whole row.
            float horizontalLine = coords[0,i].Y;
            polyEdges.Add(new List<Coord[]>());
            //Check which polygon edges cross the horizontal line 
            foreach (List<Coord> ring in geom.getTransformedCoordinates()) {                
                for (int k = 1; k < ring.Count; k++) {
                    // An edge counts when exactly one endpoint lies strictly above the line; an
                    // endpoint exactly on the line is treated as below it, and horizontal edges
                    // never count.
                    if ((ring[k-1].Y > horizontalLine) != (ring[k].Y > horizontalLine)) {
                        //There is an intersection
                        Coord upper = new Coord(ring[k-1].X, ring[k-1].Y);
                        Coord lower = new Coord(ring[k].X, ring[k].Y);
                        Coord[] edge = { upper, lower };
                        polyEdges[i].Add(edge);
                    }
                }
            }
        }
        // Second pass over the grid: i is now the X offset and j the Y offset, so polyEdges[j] is
        // the edge list built for this cell's row.
        for (int i = 0; i < coords.GetLength(0); i++) {
            for (int j = 0; j < coords.GetLength(1); j++) {

                Coord c = coords[i, j];
                List<bool> inPoly = new List<bool>();

                List<Coord[]> edges = polyEdges[j];
                // inPoly only ever holds this one result, so the loop below leaves doAdd equal to
                // it.
                inPoly.Add(IsPointInPolygon(c, edges));

                int pos = 0;
                bool doAdd = false;
                foreach (bool inside in inPoly) {
                    if (pos == 0 & inside) {
                        doAdd = true;
                    }
                    if (pos == 0 && inside == false) {
                        doAdd = false;
                        break;
                    }
                    if (pos > 0 & inside) {
                        doAdd = false;
                    }
                    pos++;
                }
                if (doAdd) {
                    // The grid was sampled one index up to cancel the half-cell shift in
                    // AlphamapIndexToWorldCoordinate, which places index n at the centre of cell n minus one.
                    polygonIndices.AddIndex(new Idx(i + polyBboxMinIdx.X, j + polyBboxMinIdx.Y));
                }
            }
        }
        return polygonIndices;
    }

    /// <summary>
    /// Even-odd crossing test: casts a ray towards +X from p and flips isInside for each edge that
    /// straddles p.Y and meets the ray strictly right of p. The straddle check ensures the two edge
    /// Y values differ, so the division never divides by zero. The arithmetic is on ints, so the
    /// crossing X is truncated toward zero. Example: edge (0,0)-(10,10) and p (3,5) give a crossing
    /// X of 50 / -10 + 10 = 5, and 3 &lt; 5 flips to inside.
    /// </summary>
    public bool IsPointInPolygon(Coord p, List<Coord[]> edges) {
        bool isInside = false;
        foreach (Coord[] edge in edges) {
            if (((edge[1].Y > p.Y) != (edge[0].Y > p.Y)) &&
                (p.X < (edge[0].X - edge[1].X) * (p.Y - edge[1].Y) / (edge[0].Y - edge[1].Y) + edge[1].X)) {
                    isInside = !isInside;
                }
        }
        return isInside;
    }
            

    /// <summary>
    /// Integer line stepping in the Bresenham style. It walks the axis with the larger change one
    /// cell at a time and moves the other axis whenever the accumulated error reaches the major
    /// step count. It adds exactly max(|dx|, |dy|) cells, starting with from and stopping before
    /// to, and adds nothing when from equals to. Example: (0,0) to (4,2) adds (0,0), (1,1), (2,1),
    /// (3,2).
    /// </summary>
    private AlphamapIndices RasterizeLine(Idx from, Idx to, AlphamapIndices alphamapIndices) {
        int x1 = from.X;
        int y1 = from.Y;
        int x2 = to.X - from.X;
        int y2 = to.Y - from.Y;

        bool switched = false;
        int signX = Math.Sign(x2);
        int signY = Math.Sign(y2);
        int stepX = Mathf.Abs(x2);
        int stepY = Mathf.Abs(y2);

        // For steep lines the two axes swap roles, and switched then sends the major step to y1
        // and the minor step to x1.
        if (stepX < stepY) {
            switched = true;
            stepX = Mathf.Abs(y2);
            stepY = Mathf.Abs(x2);
            signX = Math.Sign(y2);
            signY = Math.Sign(x2);
        }
        
        // Starting the error at half the major step centres the minor-axis moves along the
        // segment.
        int roll = stepX / 2;
        for (int i = 0; i < stepX; i++) {
            alphamapIndices.AddIndex(new Idx(x1, y1));

            if (switched) {
                y1 += signX;
            } else {
                x1 += signX;
            }
            roll += stepY;
            if (roll >= stepX) {
                if (switched) {
                    x1 += signY;
                } else {
                    y1 += signY;
                }
                roll -= stepX;
            }
        }
        return alphamapIndices;
    }
}

public class AlphamapIndices {
    private List<Idx> indices;  

    public AlphamapIndices() {
        this.indices = new List<Idx>();
    } 

    /// <summary>
    /// Maps a cell index back to a world point: index times cell size, minus half a cell, minus
    /// half the world length, truncated toward zero by the int casts. Example: length 100 and
    /// resolution 50 give dx = 2 and offset 50, so index 10 maps to 20 - 1 - 50 = -31. The Y index
    /// feeds z, and y of the result is always 0.
    /// </summary>
    public static Vector3Int AlphamapIndexToWorldCoordinate(Idx idx, float worldLengthX, float worldLengthZ,
        int resolution) {
        // Half lengths are floats here, unlike the integer halves in
        // WorldCoordinateToAlphamapIndex, so an odd length keeps its .5.
        float offsetX = worldLengthX / 2;
        float offsetZ = worldLengthZ / 2;
        // worldLengthX and worldLengthZ are float here, so dx keeps its fraction. The reverse
        // conversion keeps the fraction as well.
        float dx = worldLengthX / resolution;
        float dz = worldLengthZ / resolution;
        float x = idx.X * dx - dx / 2 - offsetX;        
        float z = idx.Y * dz - dz / 2 - offsetZ;


        return new Vector3Int((int) (x), 0, (int) (z));
    }

    /// <summary>
    /// Shifts a world point by half the world length so the world's minus edge lands on 0, then
    /// divides by the cell size and floors. Results at or past the plus edge are clamped to
    /// resolution - 1. The low side has no clamp, so a point left of or below the world gives a
    /// negative index. Example with length 100 and resolution 50: X 0 gives 50 / 2 = 25, X 50 gives
    /// 50 and is clamped to 49, and X -31 gives 9.
    /// </summary>
    public static Idx WorldCoordinateToAlphamapIndex(Coord worldCoordinatePoint, Dictionary<string, Coord> transformedBbox,
        int worldLengthX, int worldLengthZ, int resolution) {
        // Integer halves: for an odd length the .5 is dropped.
        int offsetX =  worldLengthX / 2;
        int offsetZ = worldLengthZ / 2;
        // This is float division, so a length that resolution does not divide keeps its
        // fraction. Example: 100 / 30 gives 3.33.
        float dx = (float) worldLengthX / resolution;
        float dz = (float) worldLengthZ / resolution;

        float scaledX = worldCoordinatePoint.X + offsetX;        
        float scaledY = worldCoordinatePoint.Y + offsetZ;
        int x = Mathf.FloorToInt(scaledX / dx);
        int y = Mathf.FloorToInt(scaledY / dz);

        if(x >= resolution) {
            x = resolution - 1;
        }
        if(y >= resolution) {
            y = resolution - 1;
        }
        
        return new Idx(x, y);
    }

    /// <summary>
    /// Packs the cells into a dense array that spans their min-to-max box, with each Idx stored at
    /// its offset from the min. Slots with no cell stay null, and duplicate cells share a slot, so
    /// only the last one remains. An empty list gives min and max of (-1,-1) and therefore a single
    /// null slot.
    /// </summary>
    public Idx[,] IndicesToArray() {
        Idx min = FindMin();
        Idx max = FindMax();
        int xLen = (max.X - min.X) + 1;
        int yLen = (max.Y - min.Y) + 1;
        Idx[,] idxArray = new Idx[xLen, yLen];
        foreach(Idx idx in indices) {
            idxArray[idx.X - min.X, idx.Y - min.Y] = idx;
        }
        return idxArray;
    }

    public Idx FindMin() {
        // These -1 values survive only when the list is empty.
        int minX = -1;
        int minY = -1;
        bool found = false;
        foreach(Idx idx in this.indices) {
            if(!found) {
                found = true;
                minX = idx.X;
                minY = idx.Y;
            } else {
                if(idx.X < minX) {
                    minX = idx.X;
                }
                if(idx.Y < minY) {
                    minY = idx.Y;
                }
            }
        }
        return new Idx(minX, minY);
    }

    public Idx FindMax() {
        // As in FindMin, -1 is returned only for an empty list.
        int maxX = -1;
        int maxY = -1;
        bool found = false;
        foreach(Idx idx in this.indices) {
            if(!found) {
                found = true;
                maxX = idx.X;
                maxY = idx.Y;
            } else {
                if(idx.X > maxX) {
                    maxX = idx.X;
                }
                if(idx.Y > maxY) {
                    maxY = idx.Y;
                }
            }
        }
        return new Idx(maxX, maxY);
    }

    public List<Idx> GetIndices() {
        return this.indices;
    }

    /// <summary>
    /// Stores the given list by reference, so later changes to it show here.
    /// </summary>
    public void SetIndices(List<Idx> indices) {
        this.indices = indices;
    }

    /// <summary>
    /// Rebuilds the list from the array in X-major order and skips null slots; after IndicesToArray
    /// this leaves one Idx per distinct cell, ordered by X and then Y.
    /// </summary>
    public void SetIndices(Idx[,] idxArray) {
        this.indices.Clear();
        for(int i = 0; i < idxArray.GetLength(0); i++) {
            for(int j = 0; j < idxArray.GetLength(1); j++) {
                if(idxArray[i, j] != null) {
                    this.indices.Add(idxArray[i, j]);
                }
            }
        }
    }

    public void AddIndex(Idx index) {
        this.indices.Add(index);
    }
}


/// <summary>
/// A reference type, so a new Idx array starts as nulls, which SetIndices(Idx[,]) relies on to
/// recognise empty slots.
/// </summary>
public class Idx {
    public int X { get; set; }   
    public int Y { get; set; }
    public Idx(int x, int y) {
        this.X = x;
        this.Y = y;
    }
}
