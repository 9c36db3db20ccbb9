/*
 * Wraps the pixel samples of one river segment, as returned by RiverGenerator.GetBezierCurve.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ProceduralGeneration
{
    public class BezierCurve
    {
        public List<Pixel> curvePixels;

        public BezierCurve(List<Pixel> curvePixels)
        {
            this.curvePixels = curvePixels;
        }
    }
}
