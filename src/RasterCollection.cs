/*
 * Holds one tag's rasterized geometries in two lists, polygons and line strings, and accepts each
 * geometry only if its type string matches that list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RasterCollection 
{
    //not used
    private string tag;
    private List<RasterGeometry> polygons;
    private List<RasterGeometry> lineStrings;


    public RasterCollection(string tag)
    {
        this.tag = tag;
        polygons = new List<RasterGeometry>();
        lineStrings = new List<RasterGeometry>();
    }
    /// <summary>
    /// return list of rasterized lineStrings and their properties
    /// </summary>
    public List<RasterGeometry> GetLineStrings()
    {
        // Returns the live list, so callers that change it change this collection.
        return lineStrings;
    }
    /// <summary>
    /// return list of rasterized polygons and their properties
    /// </summary>
    public List<RasterGeometry> GetPolygons()
    {
        return polygons;
    }

    public void AddPolygon(RasterGeometry polyg)
    {
        // Exact, case-sensitive match on "Polygon"; any other type throws ArgumentException and
        // leaves the list unchanged.
        if (polyg.GetGeometryType().Equals("Polygon"))
        {
            polygons.Add(polyg);
        }
        else
        {
            throw new ArgumentException(polyg.GetGeometryType() + "" +
                                        " is not allowed type. Type should be 'Polygon'.");
        }

    }

    public void AddLineString(RasterGeometry lineStr)
    {
        // The type must be spelled "Linestring" exactly.
        if (lineStr.GetGeometryType().Equals("Linestring"))
        {
            lineStrings.Add(lineStr);
        }
        else
        {
            throw new ArgumentException(lineStr.GetGeometryType() + "" +
                                        " is not allowed type. Type should be 'Linestring'.");
        }
    }
}
