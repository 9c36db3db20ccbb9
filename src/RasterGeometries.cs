/*
 * Turns each tagged vector geometry collection into raster form, files the results by tag, and
 * answers lookups by tag, geometry type and property value. RasterizeGeometries must run first,
 * because it builds the dictionary every lookup reads and replaces any earlier one. Lookups return
 * either a collection's own list or a new filtered list. They log rather than throw when a tag is
 * missing. GetAlphamapIndices then picks one raster out of each result.
 */
using System.Collections.Generic;
using UnityEngine;

public class RasterGeometries : MonoBehaviour
{
   
    /// <summary>
    /// Tag to rasterized collection; null until RasterizeGeometries runs, and replaced by each
    /// call.
    /// </summary>
    private Dictionary<string, RasterCollection> rasterCollections;
    // 해당 그리드에 tagkey 에 해당 하는 좌표 
    private Dictionary<string, List<string>>[,] gridRasterizedGeoms;

    public void RasterizeGeometries(VectorGeometries vectorGeometries, int worldLengthX,
        int worldLengthZ, int resolution)
    {
        // transformed -> rasterized 
        Rasterizer rasterizer = new Rasterizer(worldLengthX, worldLengthZ, resolution, vectorGeometries.GetTransformedBbox()); //위치 기반 평면 그리기
        Dictionary<string, GeometryCollection> collections =
            vectorGeometries.GetGeometryCollections();
        rasterCollections = new Dictionary<string,RasterCollection>();
        foreach (KeyValuePair<string, GeometryCollection> p in collections)
        {
            // 기존에 Json 데이터
            // 기존 지리적 데이터 mesh , linestring 의 로우 데이터
            GeometryCollection GeometryCollection = p.Value;
            // 위치 기반 평일 ( 위경도 정보가 있고 로우 데이터 기본적인 판단을 데이터 판단을 위함)
            RasterCollection rasterCollection = new RasterCollection(p.Key);

            List<Polygon> polygons = GeometryCollection.GetPolygons();
            // Each polygon is rasterized twice, with the flag true and false, and both results are
            // paired with the polygon by index, so Rasterize must return one entry per input in
            // input order.
            List<AlphamapIndices> rasterPolys = rasterizer.Rasterize(polygons, true);
            List<AlphamapIndices> rasterWoaterPolys = rasterizer.Rasterize(polygons, false);
            RasterGeometry rg = null;
            for (int i = 0; i < rasterPolys.Count; i++)
            {
                rg = new RasterGeometry(rasterPolys[i], rasterWoaterPolys[i], polygons[i].GetProperties());
                rasterCollection.AddPolygon(rg);
            }

            List<LineString> lineStrings = GeometryCollection.GetLineStrings();
            // Line strings are rasterized once, with the flag false.
            List<AlphamapIndices> rasterLineStrings = rasterizer.Rasterize(lineStrings, false);
            for (int i = 0; i < rasterLineStrings.Count; i++)
            {
                rg = new RasterGeometry(rasterLineStrings[i], lineStrings[i].GetProperties());
                rasterCollection.AddLineString(rg);
            }

            // Keys come from the source dictionary, so they are unique and Add cannot collide
            // within one call.
            rasterCollections.Add(p.Key, rasterCollection);
        }
    }

    /// <summary>
    /// return RasterCollection object with containing tag
    /// </summary>
    /// <param name="tag"></param>
    /// <returns></returns>
    public RasterCollection GetGeometriesWithTag(string tag)
    {
        RasterCollection collection = null;

        try
        {
            // A missing tag is logged and gives null; if RasterizeGeometries has not run,
            // rasterCollections is null and the indexer throws NullReferenceException, which this
            // catch does not handle.
            collection = rasterCollections[tag];
        }
        catch (KeyNotFoundException ex)
        {
            Debug.Log("No Key in Dic : " + tag);
            Debug.Log(ex);
        }

        return collection;
    }

    /// <summary>
    /// Returns RasterGeometries with a certain tags and of certain geometry type.
    /// </summary>
    /// <param name="tag"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public List<RasterGeometry> GetGeometriesWithTag(string tag, string type)
    {
        RasterCollection collection = null;
        List<RasterGeometry> rasterizedGeometries = new List<RasterGeometry>();

        try
        {
            collection = GetGeometriesWithTag(tag);

            // Returns the collection's own list for "Polygon" or "Linestring"; a missing tag or
            // any other type leaves the new empty list.
            if (collection != null && type.Equals("Polygon"))
            {
                rasterizedGeometries = collection.GetPolygons();
            }
            else if (collection != null && type.Equals("Linestring"))
            {
                rasterizedGeometries = collection.GetLineStrings();
            }
            else if (collection != null)
            {
                Debug.LogError("Error!  " + type + " is not supported geometry type!");
            }
            
        }
        catch (KeyNotFoundException ex)
        {
            Debug.Log(ex);
        }

        return rasterizedGeometries;
    }

    /// <summary>
    /// Returns RasterGeometries with a certain tag, certain geometry type and certain property.
    /// </summary>
    /// <param name="tag"></param>
    /// <param name="property"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public List<RasterGeometry> GetGeometriesWithTagAndProperty(string tag, string property, string type)
    {
        RasterCollection collection = null;
        List<RasterGeometry> chosenRasterGeometries = new List<RasterGeometry>();
        try
        {
            collection = GetGeometriesWithTag(tag);
        }
        catch (KeyNotFoundException ex)
        {
            Debug.Log(ex);
        }

        // Unlike GetGeometriesWithTag(tag, type), this returns a new list holding only the
        // matches, so changing it does not touch the collection.
        if (collection != null && type.Equals("Polygon"))
        {
            foreach (var rgeom in collection.GetPolygons())
            {
                // Looks up the property under the tag name itself; a geometry that lacks that key is
                // skipped.
                if (rgeom.GetProperties().ContainsKey(tag) && rgeom.GetProperties()[tag].Equals(property))
                {
                    chosenRasterGeometries.Add(rgeom);
                }
            }
        }
        else if (collection != null && type.Equals("Linestring"))
        {
            foreach (var rgeom in collection.GetLineStrings())
            {
                if (rgeom.GetProperties().ContainsKey(tag) && rgeom.GetProperties()[tag].Equals(property))
                {
                    chosenRasterGeometries.Add(rgeom);
                }
            }
        }
        else if (collection != null)
        {
            Debug.LogError("Error!  " + type + " is not supported geometry type!");
        }

        return chosenRasterGeometries;
    }


    public static List<AlphamapIndices> GetAlphamapIndices(List<RasterGeometry> rasterizedGeometries,
        bool getPolygonArea)
    {
        List<AlphamapIndices> convertedRasterizedGeometries = new List<AlphamapIndices>();

        foreach (var rgeoms in rasterizedGeometries)
        {
            // Polygons take raster 1 when getPolygonArea is false and raster 0 when it is true;
            // line strings and any other type always take raster 0, giving one entry per input in
            // input order.
            if (rgeoms.GetGeometryType().Equals("Polygon") && !getPolygonArea)
            {
                convertedRasterizedGeometries.Add(rgeoms.GetRaster()[1]);
            }
            else
            {
                convertedRasterizedGeometries.Add(rgeoms.GetRaster()[0]);
            }
        }

        return convertedRasterizedGeometries;
    }
}
