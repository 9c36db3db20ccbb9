/*
 * Loads layered map features and gives them out by layer, kind and property. One constructor
 * parses a GeoJSON document whose top-level keys other than "crs" are layers, each holding a
 * "features" array. It builds Polygon, LineString and Point objects shifted to a map block's
 * generation coordinate. The other constructor takes layers already built, clips each polygon ring
 * and line to a square window around that coordinate with the Clipper library, and rebuilds them
 * with that origin. Both keep a raw and a shifted bounding box, and a geometry whose point counts
 * its constructor rejects is dropped without notice.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using ClipperLib;

public class VectorGeometries
{    
    /// <summary>
    /// The raw window is (0,0)-(0,0) after JSON parsing, or coord ± offset, widened by offsetUnit
    /// on the max side, when clipping.
    /// </summary>
    private Coord bboxMinXY { get; set; }
    private Coord bboxMaxXY { get; set; }
    private Coord transformedBboxMinXY;
    private Coord transformedBboxMaxXY;

    private Dictionary<string, GeometryCollection> geometryCollections;
    
    /// <summary>
    /// This constructor is called to parse from Jsondata (actually we need geometryCollectionList, Bbox)
    /// </summary>
    public VectorGeometries(String jsonData, int offset, Coord coord)
    {
        // The raw box must be set before ParseJson, which hands it to every GeometryCollection it
        // creates; here that box is (0,0)-(0,0), and only the shifted box reflects offset.
        this.bboxMinXY = new Coord(0, 0);
        this.bboxMaxXY = new Coord(0, 0);
        this.transformedBboxMinXY = new Coord(-offset, -offset);
        this.transformedBboxMaxXY = new Coord(offset, offset);
        this.geometryCollections = ParseJson(jsonData, coord);
    }

    /// <summary>
    /// Example: coord (1000,2000), offset 50 and offsetUnit 10 give a raw box
    /// (950,1950)-(1060,2060) and, after clipping, a shifted box (-50,-50)-(60,60), so the max side
    /// is wider by offsetUnit.
    /// </summary>
    public VectorGeometries(Dictionary<string, GeometryCollection> vectorCollection, int offset, Coord coord, int offsetUnit)
    {
        // The raw box has to be set first because ClippingGrometryCollection reads bboxMinXY and
        // bboxMaxXY as its clip window.
        this.bboxMinXY = new Coord(coord.X - offset, coord.Y - offset);
        this.bboxMaxXY = new Coord(coord.X + offset + offsetUnit, coord.Y + offset + offsetUnit);
        this.transformedBboxMinXY = new Coord(-offset, -offset);
        this.transformedBboxMaxXY = new Coord(offset, offset);
        // The input geometries are clipped by their untransformed coordinates, and
        // ClippingGrometryCollection builds new ones from those, subtracting the block origin.
        this.geometryCollections= ClippingGrometryCollection(vectorCollection, coord);
        // Overwrites the symmetric shifted box set above with one derived from the raw box, so it
        // includes offsetUnit.
        this.transformedBboxMinXY = new Coord(bboxMinXY.X - coord.X, bboxMinXY.Y - coord.Y);
        this.transformedBboxMaxXY= new Coord(bboxMaxXY.X - coord.X, bboxMaxXY.Y - coord.Y);
    }

    public Dictionary<string, GeometryCollection> GetGeometryCollections()
    {
        return geometryCollections;
    }

    /// <summary>
    /// A missing tag is logged and gives null instead of an exception.
    /// </summary>
    public GeometryCollection GetGeometriesWithTag(string tag)
    {
        //Return corresponding geometryCollection for a given tag
        GeometryCollection geometryCollections = null;
        try
        {
            geometryCollections = this.geometryCollections[tag];
        }
        catch (KeyNotFoundException e)
        {
            Debug.Log("No Key in Dic : " + tag);
            Debug.Log(e);
        }
        
            return geometryCollections;
    }

    /// <summary>
    /// type must be exactly "Polygon", "Linestring" or "Point", including case. A missing layer
    /// gives an empty list with no log, and an unknown type is logged as an error and also gives an
    /// empty list. A geometry matches when its property named after the layer tag equals property
    /// under ordinal string comparison.
    /// </summary>
    public List<Geometry> GetGeometriesWithTagAndProperty(string tag, string property, string type)
    {
        //Return the geometries of a given tag and type whose tag property has the given value
        GeometryCollection geometryCollections = null;
        List<Geometry> filteredGeometryList = new List<Geometry>();
        try
        {
            geometryCollections = GetGeometriesWithTag(tag);
        }
        catch (KeyNotFoundException e)
        {
            Debug.Log(e);
        }

        if (geometryCollections != null && type.Equals("Polygon"))
        {
            foreach (Polygon polyg in geometryCollections.GetPolygons())
            {
                // A feature that lacks the tag as a property is skipped.
                if (polyg.GetProperties().ContainsKey(tag) && polyg.GetProperties()[tag].Equals(property))
                {
                    filteredGeometryList.Add(polyg);
                }
            }
        } else if(geometryCollections != null && type.Equals("Linestring"))
        {
            foreach (LineString lines in geometryCollections.GetLineStrings())
            {
                if (lines.GetProperties().ContainsKey(tag) && lines.GetProperties()[tag].Equals(property))
                {
                    filteredGeometryList.Add(lines);
                }
            }
        }
        else if (geometryCollections != null && type.Equals("Point"))
        {
            foreach (Point points in geometryCollections.GetPoints())
            {
                if (points.GetProperties().ContainsKey(tag) && points.GetProperties()[tag].Equals(property))
                {
                    filteredGeometryList.Add(points);
                }
            }
        }
        else if (geometryCollections != null)
        {
            Debug.LogError("Error!  " + type + " is not supported geometry type!");
        }

        return filteredGeometryList;
            
    }

    /// <summary>
    /// Creates new dictionaries on each call, keyed "min" and "max" like
    /// Geometry.GetTransformedBbox.
    /// </summary>
    public Dictionary<string, Coord> GetBBbox()
    {
        Dictionary<string, Coord> boundingBox = new Dictionary<string, Coord>();
        boundingBox.Add("min", this.bboxMinXY);
        boundingBox.Add("max", this.bboxMaxXY);
        return boundingBox;
    }

    /// <summary>
    /// Same key shape, holding the box shifted to the block origin.
    /// </summary>
    public Dictionary<string, Coord> GetTransformedBbox()
    {
        Dictionary<string, Coord> boundingBox = new Dictionary<string, Coord>();
        boundingBox.Add("min", this.transformedBboxMinXY);
        boundingBox.Add("max", this.transformedBboxMaxXY);
        return boundingBox;
    }

    /// <summary>
    /// Builds one GeometryCollection per layer key, in the document's key order, and tags each with
    /// its key. Every feature becomes rings of integer Coord read from geometry.coordinates plus a
    /// string-to-string property map. These then become a typed geometry whose constructor shifts
    /// it by mapBlockGenerationCoordinate.
    /// </summary>
    private Dictionary<string, GeometryCollection> ParseJson(String jsonData, Coord mapBlockGenerationCoordinate)
    {
        Dictionary<string, GeometryCollection> geometryCollections = new Dictionary<string, GeometryCollection>();
        
        JSONNode parsedJsonData = JSON.Parse(jsonData);

        List<string> layerKeys = new List<string>();

        foreach (string key in parsedJsonData.Keys) //iteration over layers in globalFeatureCollection
        {
            // In GeoJSON "crs" names the coordinate reference system and holds no features, so it
            // is not treated as a layer.
            if (!key.ToString().Equals("crs"))
            {
                layerKeys.Add(key.ToString());
            }
            
        }

        foreach (string key in layerKeys)   //Iteration over layers, aka buildings, street, water etc.
        {
            // Each layer is expected to hold a "features" array, and its elements are read by
            // position.
            JSONNode root = parsedJsonData[key]["features"];
            GeometryCollection geometryCollection = new GeometryCollection(key, this.bboxMinXY, this.bboxMaxXY);

            for(int i = 0; i < root.Count; i++)     //Iteration over geometries
            {
                
                JSONNode feature = root[i];
                JSONNode geometryNode = feature["geometry"];
                // Only "Point", "LineString" and "Polygon" are handled; any other type leaves
                // coordComplete empty and matches no branch in the try below, so that feature is
                // skipped.
                String type = geometryNode["type"].Value;                     
                JSONNode coordinateNode = null;
                List<List<Coord>> coordComplete = new List<List<Coord>>();
                
                coordinateNode = geometryNode["coordinates"];

                if (type.Equals("Point"))
                {

                    // A point's coordinates are a single [x, y] array; any further values, such as
                    // a height, are not read.
                    int x = coordinateNode[0].AsInt;
                    int y = coordinateNode[1].AsInt;
                    Coord coord = new Coord(x,y);
                    List<Coord> singleCoord = new List<Coord>();
                    singleCoord.Add(coord);
                    coordComplete.Add(singleCoord);
                } else if (type.Equals("LineString"))
                {
                    
                    List<Coord> list = new List<Coord>();
                    
                    for (int j = 0; j < coordinateNode.Count; j++)
                    {
                        JSONNode xytuple = coordinateNode[j];
                        int x = xytuple[0].AsInt;
                        int y = xytuple[1].AsInt;
                        Coord coord = new Coord(x, y);
                        list.Add(coord);
                       
                    }
                    coordComplete.Add(list);
                } else if (type.Equals("Polygon"))
                {
                    
                    // Each inner array is one ring; GeoJSON lists the outer ring first and then
                    // any holes.
                    for (int j = 0; j < coordinateNode.Count; j++)
                    {
                        List<Coord> list = new List<Coord>();
                        JSONNode xytuple = coordinateNode[j];
                        for(int k = 0; k < xytuple.Count; k++)
                        {                            
                            JSONNode xyMultiTuple = xytuple[k];                            
                            int x = xyMultiTuple[0].AsInt;  
                            int y = xyMultiTuple[1].AsInt;  
                            Coord coord = new Coord(x, y);
                            list.Add(coord);  
                        }
                        coordComplete.Add(list);
                    }                                        
                }

                JSONNode properties = feature["properties"];
                Dictionary<string, string> propertiesDict = new Dictionary<string, string>();
                // Every property value is stored through Value as a string, whatever its JSON
                // type.
                foreach (string property in properties.Keys) {
                    string val = properties[property.ToString()].Value;
                    string name = property.ToString();
                    
                    propertiesDict.Add(name, val);
                    
                }


                // A ring whose point count the type's constructor rejects throws
                // ArgumentException, and the empty catch drops just that feature.
                try
                {
                    if (type.Equals("Polygon"))
                    {
                        Polygon geom = new Polygon(coordComplete, propertiesDict, this.bboxMinXY, this.bboxMaxXY, mapBlockGenerationCoordinate);
                        geometryCollection.AddPolygon(geom);
                    }
                    else if (type.Equals("Point"))
                    {
                        Point geom = new Point(coordComplete, propertiesDict, this.bboxMinXY, this.bboxMaxXY, mapBlockGenerationCoordinate);
                        geometryCollection.AddPoint(geom);
                    }
                    else if (type.Equals("LineString"))
                    {
                        LineString geom = new LineString(coordComplete, propertiesDict, this.bboxMinXY, this.bboxMaxXY, mapBlockGenerationCoordinate);
                        geometryCollection.AddLineString(geom);
                    }
                }
                catch (ArgumentException)
                {
                }
            }

            // A layer is added even when all its features were dropped, so lookups by its tag
            // still find it.
            geometryCollections.Add(key, geometryCollection);

        }


        return geometryCollections;

    }

    /// <summary>
    /// For each layer, rebuilds polygons and line strings from their clipped raw rings. Points are
    /// not copied, so the result holds only those two kinds. The properties dictionaries are shared
    /// with the input geometries, not copied.
    /// </summary>
    private Dictionary<string, GeometryCollection> ClippingGrometryCollection(Dictionary<string, GeometryCollection> vectorCollection, Coord mapBlockGenerationCoordinate)
    {
        Dictionary<string, GeometryCollection> geometryCollections = new Dictionary<string, GeometryCollection>();

        foreach(KeyValuePair<string, GeometryCollection> keyValPair in vectorCollection)
        {
            GeometryCollection geometryCollection = new GeometryCollection(keyValPair.Key, this.bboxMaxXY, this.bboxMinXY);
            foreach(Polygon p in keyValPair.Value.GetPolygons())
            {
                List<List<Coord>> transformedCoords = new List<List<Coord>>();
                foreach(List<Coord> coord in p.getCoordinates())
                {
                    // A ring entirely outside the window clips to an empty list, which makes the
                    // Polygon constructor throw and drops the whole polygon, including its other
                    // rings.
                    List<Coord> clippedCoord = ClippingGrometry(coord, this.bboxMinXY, this.bboxMaxXY);
                    transformedCoords.Add(clippedCoord);
                }
                try
                {
                    Polygon polyg = new Polygon(transformedCoords, p.GetProperties(), this.bboxMinXY, this.bboxMaxXY, mapBlockGenerationCoordinate);
                    geometryCollection.AddPolygon(polyg);
                }catch(ArgumentException)
                {
                    //When clipper removed lines, its not able to build the geom anymore.It leads to missing surface  
                }
            }
            foreach (LineString l in keyValPair.Value.GetLineStrings())
            {
                List<List<Coord>> transformedCoords = new List<List<Coord>>();
                foreach (List<Coord> coord in l.getCoordinates())
                {
                    // The line is clipped as an open path, so the result is an open polyline.
                    List<Coord> clippedCoord = ClippingLineGeometry(coord, this.bboxMinXY, this.bboxMaxXY);
                    transformedCoords.Add(clippedCoord);
                }
                try
                {
                    LineString lineString = new LineString(transformedCoords, l.GetProperties(), this.bboxMinXY, this.bboxMaxXY, mapBlockGenerationCoordinate);
                    geometryCollection.AddLineString(lineString);
                }
                catch (ArgumentException)
                {
                    //When clipper removed lines, its not able to build the geom anymore.It leads to missing surface 
                }
            }
            // The layer key is kept even when all its geometries were dropped.
            geometryCollections.Add(keyValPair.Key, geometryCollection);
        }        
        return geometryCollections;
    }

    /// <summary>
    /// Intersects one closed ring with the axis-aligned window using Clipper's even-odd rule and
    /// returns only the first resulting polygon. That polygon is closed by repeating its first
    /// point, since Clipper's output paths do not repeat it. A ring that the window splits into
    /// several pieces keeps just one of them, and no overlap gives an empty list.
    /// </summary>
    public static List<Coord> ClippingGrometry(List<Coord> coords, Coord bboxMin, Coord bboxMax)
    {

        List<Coord> transformedCoords = new List<Coord>();
        List<List<IntPoint>> paths = new List<List<IntPoint>>(1)
        {
            new List<IntPoint>(4)
        };
        foreach (Coord c in coords)
        {
            paths[0].Add(new IntPoint(c.X, c.Y));
        }
        List<List<IntPoint>> clipBbox = new List<List<IntPoint>>(1);
        clipBbox.Add(new List<IntPoint>(4));
        // Window corners run min, then (min X, max Y), max, then (max X, min Y); the path is added
        // as closed, so no corner is repeated.
        clipBbox[0].Add(new IntPoint(bboxMin.X, bboxMin.Y));
        clipBbox[0].Add(new IntPoint(bboxMin.X, bboxMax.Y));
        clipBbox[0].Add(new IntPoint(bboxMax.X, bboxMax.Y));
        clipBbox[0].Add(new IntPoint(bboxMax.X, bboxMin.Y));

        List<List<IntPoint>> solution = new List<List<IntPoint>>();
        ClipperLib.Clipper c_ = new Clipper();
        c_.AddPaths(paths, ClipperLib.PolyType.ptSubject, true);
        c_.AddPaths(clipBbox, ClipperLib.PolyType.ptClip, true);
        c_.Execute(ClipperLib.ClipType.ctIntersection, solution, ClipperLib.PolyFillType.pftEvenOdd,
                ClipperLib.PolyFillType.pftEvenOdd);

        if (solution.Count > 0) {
            foreach (IntPoint pt in solution[0]) {
                transformedCoords.Add(new Coord((int) pt.X, (int) pt.Y));
            }
            transformedCoords.Add(new Coord((int) solution[0][0].X, (int) solution[0][0].Y));
        }

        return transformedCoords;
    }

    /// <summary>
    /// Intersects an open polyline with the same window. Clipper returns open-path results only
    /// through a PolyTree, and OpenPathsFromPolyTree extracts them. Only the first piece is kept,
    /// so a line that leaves and re-enters the window loses its later part; no overlap gives an
    /// empty list, which the LineString constructor rejects.
    /// </summary>
    private static List<Coord> ClippingLineGeometry(List<Coord> coords, Coord bboxMin, Coord bboxMax)
    {
        List<Coord> clippedCoords = new List<Coord>();
        List<IntPoint> path = new List<IntPoint>();
        foreach (Coord c in coords)
        {
            path.Add(new IntPoint(c.X, c.Y));
        }
        List<IntPoint> box = new List<IntPoint>(4);
        box.Add(new IntPoint(bboxMin.X, bboxMin.Y));
        box.Add(new IntPoint(bboxMin.X, bboxMax.Y));
        box.Add(new IntPoint(bboxMax.X, bboxMax.Y));
        box.Add(new IntPoint(bboxMax.X, bboxMin.Y));

        Clipper clipper = new Clipper();
        // false marks the subject as open, so it is clipped as a line instead of being treated as
        // a closed area.
        clipper.AddPath(path, PolyType.ptSubject, false);
        clipper.AddPath(box, PolyType.ptClip, true);
        PolyTree tree = new PolyTree();
        clipper.Execute(ClipType.ctIntersection, tree, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);
        List<List<IntPoint>> lines = Clipper.OpenPathsFromPolyTree(tree);

        if (lines.Count > 0)
        {
            foreach (IntPoint pt in lines[0])
            {
                clippedCoords.Add(new Coord((int) pt.X, (int) pt.Y));
            }
        }

        return clippedCoords;
    }
}   
