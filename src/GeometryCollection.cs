/*
 * Holds map features as integer coordinate rings and groups them by layer. At construction each
 * Geometry keeps its source rings. It also builds a copy shifted so the map block's generation
 * coordinate becomes the origin, and records the bounding box of that shifted copy. The subclasses
 * then check how many points each ring has and throw ArgumentException when the count does not fit
 * the kind. GeometryCollection is a mutable holder for the three kinds plus a bounding box, and
 * its Add methods fill it.
 */
using System.Collections.Generic;

public struct Coord
{
    public int X { get; set; }   
    public int Y { get; set; }
    public Coord(int x, int y)
    {
        this.X = x;
        this.Y = y;
    }

    /// <summary>
    /// Coord is a struct, so calling this on a value read out of a list, array element copy or
    /// property changes only that copy, not the stored one.
    /// </summary>
    public void SetX(int value)
    {
        this.X = value;
    }

    public void SetY(int value)
    {
        this.Y = value;
    }
}

public abstract class Geometry 
{
    /// <summary>
    /// Rings exactly as passed to the constructor; the list reference is stored, not a copy of it.
    /// </summary>
    protected List<List<Coord>> coordinates;    
    /// <summary>
    /// Same ring structure as coordinates, with every point minus the block generation coordinate.
    /// </summary>
    protected List<List<Coord>> transformedCoordinates;
    /// <summary>
    /// Written by transformToOrigin as a side effect; both corners are (0,0) when there are no
    /// points at all.
    /// </summary>
    protected Coord transformedBboxMinXY;
    protected Coord transformedBboxMaxXY;
    protected Dictionary<string, string> properties;    
    
    public Geometry(List<List<Coord>> coordinates, Dictionary<string, string> properties, Coord mapBlockGenerationCoordinateXY)
    {        
        this.coordinates = coordinates;
        // transformToOrigin also writes transformedBboxMinXY and transformedBboxMaxXY, so
        // GetTransformedBbox only gives a real box once this has run.
        this.transformedCoordinates = transformToOrigin(coordinates, mapBlockGenerationCoordinateXY);
        this.properties = properties;
    }

    /// <summary>
    /// Builds one shifted ring per input ring and grows a single min/max box over every point of
    /// every ring. Example: origin (100,200) and point (130,180) give (30,-20); a second point
    /// (90,210) gives (-10,10), and the box becomes min (-10,-20), max (30,10).
    /// </summary>
    private List<List<Coord>> transformToOrigin(List<List<Coord>> coordinates, Coord mapBlockGenerationCoordinate)
    {
        List<List<Coord>> transformedCoordinate = new List<List<Coord>>();
        Coord? bboxMinXY = null;
        Coord? bboxMaxXY = null;
        foreach ( List<Coord> ringCoord in coordinates)
        {
            
            List<Coord> transformedRing = new List<Coord>();
            
            foreach (Coord coord in ringCoord)
            { 
                int transformedX = coord.X - mapBlockGenerationCoordinate.X;
                int transformedY = coord.Y - mapBlockGenerationCoordinate.Y;
                transformedRing.Add(new Coord(transformedX, transformedY));

                // The first point seeds both corners; each later point only widens them, one axis
                // at a time.
                if(!bboxMinXY.HasValue) {
                    bboxMinXY = new Coord(transformedX, transformedY);                    
                    bboxMaxXY = new Coord(transformedX, transformedY);                    
                } else {
                    if(transformedX < bboxMinXY.Value.X) {
                        bboxMinXY = new Coord(transformedX, bboxMinXY.Value.Y);
                    }
                    if (transformedY < bboxMinXY.Value.Y) {
                        bboxMinXY = new Coord(bboxMinXY.Value.X, transformedY);
                    }

                    if (transformedX > bboxMaxXY.Value.X) {
                        bboxMaxXY = new Coord(transformedX, bboxMaxXY.Value.Y);
                    }
                    if (transformedY > bboxMaxXY.Value.Y) {
                        bboxMaxXY = new Coord(bboxMaxXY.Value.X, transformedY);
                    }
                }
            }
            transformedCoordinate.Add(transformedRing);
        }
        // With no points in any ring, including an empty list of rings, both nullables stay empty
        // and the box falls back to the default Coord (0,0).
        if(bboxMaxXY.HasValue)
        {
            this.transformedBboxMaxXY = bboxMaxXY.Value;
        } else
        {
            this.transformedBboxMaxXY = new Coord();
        };

        if (bboxMinXY.HasValue)
        {
            this.transformedBboxMinXY = bboxMinXY.Value;
        }
        else
        {
            this.transformedBboxMinXY = new Coord();
        };
        return transformedCoordinate;
    }

    public List<List<Coord>> getTransformedCoordinates()
    {
        return this.transformedCoordinates;
    }
    /// <summary>
    /// Creates a new dictionary on each call with the keys "min" and "max"; Rasterizer.FillPolygon
    /// reads exactly these two keys.
    /// </summary>
    public Dictionary<string, Coord> GetTransformedBbox()
    {
        Dictionary<string, Coord> boundingBox = new Dictionary<string, Coord>();
        boundingBox.Add("min", this.transformedBboxMinXY);
        boundingBox.Add("max", this.transformedBboxMaxXY);

        return boundingBox;
    }

    /// <summary>
    /// The unshifted rings; VectorGeometries clips these before it rebuilds geometries with a block
    /// origin.
    /// </summary>
    public List<List<Coord>> getCoordinates()
    {
        return this.coordinates;
    }

    public Dictionary<string, string> GetProperties()
    {
        return this.properties;     
    }
    
}

/// <summary>
/// Groups the geometries of one layer by kind; the bounding box is stored as passed and is not
/// compared with the geometries.
/// </summary>
public class GeometryCollection
{
    private string tag;
    private List<Polygon> polygons;
    private List<LineString> lineStrings;
    private List<Point> points;
    private Coord bboxMinXY;
    private Coord bboxMaxXY;
    

    /// <summary>
    /// Takes min before max.
    /// </summary>
    public GeometryCollection(string tag, Coord bboxMinXY, Coord bboxMaxXY)
    {
        this.tag = tag;
        this.bboxMaxXY = bboxMaxXY;
        this.bboxMinXY = bboxMinXY;
        this.polygons = new List<Polygon>();
        this.lineStrings = new List<LineString>();
        this.points = new List<Point>();
    }

    /// <summary>
    /// Returns the live list, so callers that add or remove items change this collection.
    /// </summary>
    public List<LineString> GetLineStrings()
    {
        return this.lineStrings;
    }
    public List<Polygon> GetPolygons()
    {
        return this.polygons;
    }
    public List<Point> GetPoints()
    {
        return this.points;
    }
    public Coord GetBboxMinXY()
    {
        return this.bboxMinXY;
    }
    public Coord GetBboxMaxXY()
    {
        return this.bboxMaxXY;
    }
    
    public void AddPolygon(Polygon polyg)
    {
        this.polygons.Add(polyg);
    }

    public void AddPoint(Point point)
    {
        this.points.Add(point);
    }

    public void AddLineString(LineString lineStr)
    {
        this.lineStrings.Add(lineStr);
    }
}

/// <summary>
/// The checks run after the base constructor has already shifted the rings, so a rejected line
/// throws out of the constructor and no object is returned. Every ring needs at least two points;
/// an empty list of rings passes.
/// </summary>
public class LineString: Geometry
{    
     public LineString(List<List<Coord>> coordinates, Dictionary<string, string> properties, Coord bboxMinXy, 
        Coord bboxMaxXY, Coord mapBlockGenerationCoordinate) : base(coordinates, properties, mapBlockGenerationCoordinate)
    {
        foreach (List<Coord> coord in coordinates)
        {
            if(coord.Count < 2)
            {
                throw new System.ArgumentException("At least 2 coordinates values are required for a line string geometry type.","coordinates");
            }
        }
    }    
}

public class Point: Geometry
{
    
    /// <summary>
    /// Each ring may hold at most one point; an empty ring or an empty list of rings passes.
    /// </summary>
    public Point(List<List<Coord>> coordinates, Dictionary<string, string> properties, Coord bboxMinXy,
        Coord bboxMaxXY, Coord mapBlockGenerationCoordinate) : base(coordinates, properties, mapBlockGenerationCoordinate)
    {
        foreach (List<Coord> coord in coordinates)
        {
            if (coord.Count > 1)            
            {
                throw new System.ArgumentException("Cannot add more than one coordinate value for a point geometry type.", "coordinates");
            }
        }
    }
}

/// <summary>
/// Each ring needs at least four points, which for a closed ring that repeats its first point is a
/// triangle: A, B, C, A.
/// </summary>
public class Polygon: Geometry
{   
    public Polygon(List<List<Coord>> coordinates, Dictionary<string, string> properties, Coord bboxMinXy,
        Coord bboxMaxXY, Coord mapBlockGenerationCoordinate) : base(coordinates, properties, mapBlockGenerationCoordinate)
    {
        foreach (List<Coord> coord in coordinates)
        {
            if (coord.Count < 4)
            {
                throw new System.ArgumentException("At least 4 coordinate values are required for a polygon geometry type.", "coordinates");
            }
        }
    }
}
