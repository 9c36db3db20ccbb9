// Stand-in for Clipper 6 (ClipperLib): the polygon clipping calls handed on to Clipper2's Clipper64.
using System.Collections.Generic;
using Clipper2Lib;

namespace ClipperLib
{
    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(long x, long y)
        {
            X = x;
            Y = y;
        }
    }

    public enum PolyType { ptSubject, ptClip }

    public enum ClipType { ctIntersection }

    public enum PolyFillType { pftEvenOdd }

    // Holds the open paths of an Execute; closed results are not read through it.
    public class PolyTree
    {
        internal readonly List<List<IntPoint>> OpenPaths = new List<List<IntPoint>>();
    }

    public class Clipper
    {
        readonly Clipper64 _clipper = new Clipper64();

        public bool AddPaths(List<List<IntPoint>> paths, PolyType polyType, bool closed)
        {
            var converted = new Paths64(paths.Count);
            foreach (var path in paths)
            {
                var p = new Path64(path.Count);
                foreach (var pt in path) p.Add(new Point64(pt.X, pt.Y));
                converted.Add(p);
            }
            // An open clip path is added here as a closed clip, because closed is ignored for
            // ptClip; Clipper 6 throws a ClipperException for an open clip path.
            if (polyType == PolyType.ptClip)
                _clipper.AddClip(converted);
            else if (closed)
                _clipper.AddSubject(converted);
            else
                _clipper.AddOpenSubject(converted);
            // Returns true for any non-empty list, even if its paths are too short to use; Clipper
            // 6 returns true only when at least one path was actually added.
            return converted.Count > 0;
        }

        public bool AddPath(List<IntPoint> path, PolyType polyType, bool closed)
        {
            return AddPaths(new List<List<IntPoint>> { path }, polyType, closed);
        }

        public static List<List<IntPoint>> OpenPathsFromPolyTree(PolyTree polytree)
        {
            return new List<List<IntPoint>>(polytree.OpenPaths);
        }

        public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            var closed = new Paths64();
            var open = new Paths64();
            var ok = _clipper.Execute(Clipper2Lib.ClipType.Intersection, FillRule.EvenOdd, closed, open);
            polytree.OpenPaths.Clear();
            foreach (var path in open)
            {
                var p = new List<IntPoint>(path.Count);
                foreach (var pt in path) p.Add(new IntPoint(pt.X, pt.Y));
                polytree.OpenPaths.Add(p);
            }
            return ok;
        }

        // Only intersection with even-odd fill is called; Clipper2 takes one fill rule for both sides.
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            var result = new Paths64();
            var ok = _clipper.Execute(Clipper2Lib.ClipType.Intersection, FillRule.EvenOdd, result);
            solution.Clear();
            foreach (var path in result)
            {
                var p = new List<IntPoint>(path.Count);
                foreach (var pt in path) p.Add(new IntPoint(pt.X, pt.Y));
                solution.Add(p);
            }
            return ok;
        }
    }
}
