/*
 * Draws editor gizmos for each LOD entry that the sibling MapGeneratorManager returns. It draws
 * that entry's "natural" polygons and line strings in red through the generic draw helper, then
 * outlines the entry's bounding box in white. Every point passes through
 * WorldOriginManager.GetScenePosFromWorldCoords, and a geometry's Y coordinate becomes the scene Z
 * axis.
 */
using System.Collections.Generic;
using UnityEngine;

public class GizmoGenerator : MonoBehaviour
{
    private void OnDrawGizmos()
    {
        // This is fetched again on every gizmo pass, so the drawing follows the manager's current
        // data.
        var geometries = this.gameObject.GetComponent<MapGeneratorManager>().GetGeometries();

        if (geometries != null)
        {
            foreach (KeyValuePair<int, VectorGeometries> geometriesAtLod in geometries)
            {
                var geoCollections = geometriesAtLod.Value.GetGeometryCollections();
                // Any exception, such as a missing "natural" collection, is swallowed, so only
                // that geometry kind is skipped for this LOD.
                try
                {
                    List<Polygon> polygons = geoCollections["natural"]
                        .GetPolygons();
                    draw<Polygon>(polygons, Color.red);
                }
                catch (System.Exception)
                {
                }

                try
                {
                    List<LineString> lineStrings = geoCollections["natural"]
                        .GetLineStrings();
                    draw<LineString>(lineStrings, Color.red);
                }
                catch (System.Exception)
                {
                }

                Gizmos.color = Color.white;
                // The outline is drawn flat at a fixed height of -1000, so it lies well below the
                // geometry, which is drawn at height 2.
                int height = -1000;
                Coord min = geometriesAtLod.Value.GetBBbox()["min"];
                Coord max = geometriesAtLod.Value.GetBBbox()["max"];

                // The four lines join the corners (min.X,min.Y), (min.X,max.Y), (max.X,max.Y) and
                // (max.X,min.Y) in turn, then close back to the first corner.
                Gizmos.DrawLine(
                    WorldOriginManager.GetScenePosFromWorldCoords(
                        new WorldCoords(new Vector3((float)min.X, (float)height, (float)min.Y))),
                    WorldOriginManager.GetScenePosFromWorldCoords(new WorldCoords(new Vector3((float)min.X,
                        (float)height, (float)max.Y))));
                Gizmos.DrawLine(
                    WorldOriginManager.GetScenePosFromWorldCoords(new WorldCoords(new Vector3(
                        (float)min.X, (float)height, (float)max.Y))),
                    WorldOriginManager.GetScenePosFromWorldCoords(new WorldCoords(new Vector3((float)max.X,
                        (float)height, (float)max.Y))));
                Gizmos.DrawLine(
                    WorldOriginManager.GetScenePosFromWorldCoords(
                        new WorldCoords(new Vector3((float)max.X, (float)height, (float)max.Y))),
                    WorldOriginManager.GetScenePosFromWorldCoords(new WorldCoords(new Vector3((float)max.X,
                        (float)height, (float)min.Y))));
                Gizmos.DrawLine(
                    WorldOriginManager.GetScenePosFromWorldCoords(
                        new WorldCoords(new Vector3((float)max.X, (float)height, (float)min.Y))),
                    WorldOriginManager.GetScenePosFromWorldCoords(
                        new WorldCoords(new Vector3((float)min.X, (float)height, (float)min.Y))));
            }
        }
    }

    /// <summary>
    /// Treats each coordinate list of a geometry as one path. It marks every vertex with a 3-unit
    /// cube and joins consecutive vertices with lines in the given color.
    /// </summary>
    void draw<T>(List<T> geometries, Color color) where T : Geometry
    {
        foreach (T polygon in geometries)
        {
            foreach (List<Coord> coords in polygon.getCoordinates())
            {
                float lastY = 0;
                float lastX = 0;
                float lastZ = 0;
                bool firstVert = true;
                float offset = 2;

                float alpha = 0;
                foreach (Coord coord in coords)
                {
                    float y = 0;
                    // Alpha rises by 0.1 per vertex and is capped at 1, so the first cube has an
                    // alpha of 0.1 and the tenth and later cubes are opaque.
                    alpha = Mathf.Min(alpha + .1f, 1);
                    Gizmos.color = new Color(1, 0, 0, alpha);
                    Gizmos.DrawCube(
                        WorldOriginManager.GetScenePosFromWorldCoords(new WorldCoords(new Vector3((float)coord.X,
                            y + offset, (float)coord.Y))), new Vector3(3, 3, 3));
                    // The first vertex has no predecessor, so it only records the start point for
                    // the next segment.
                    if (firstVert)
                    {
                        lastX = (float)coord.X;
                        lastZ = (float)coord.Y;
                        firstVert = false;
                    }
                    else
                    {
                        float x = (float)coord.X;
                        float z = (float)coord.Y;

                        // Both ends of each segment therefore sit at the same height, 0 plus the
                        // offset.
                        float lastHeight = 0;
                        Gizmos.color = color;
                        Gizmos.DrawLine(
                            WorldOriginManager.GetScenePosFromWorldCoords(
                                new WorldCoords(new Vector3(x, y + offset, z))),
                            WorldOriginManager.GetScenePosFromWorldCoords(new WorldCoords(new Vector3(lastX,
                                lastHeight + offset, lastZ))));

                        lastX = x;
                        lastZ = z;
                    }
                }
            }
        }
    }
}
