/*
 * Builds island height masks from focus points. Each point's normalised distance is measured as a
 * circle, square or diamond and turned into a falloff. The falloffs are summed or maxed, clamped
 * to 0..1 and optionally inverted. The GPU path uploads the focus points and options to the
 * compute shader.
 */
using UnityEngine;

namespace ProceduralGeneration.ShapeFilters
{
    public class IslandFilter : ShapeFilter
    {
        public override float Evaluate(int x, int y, int width, int height, float[,] inputMap, ShapeFilterSettings settings, int seed)
        {
            if (settings is not IslandFilterSettings islandFilterSettings)
                throw new System.Exception();

            // A null list returns 0 before the inversion step, so oneMinus does not apply in that
            // case.
            if (islandFilterSettings.focusPoints == null)
                return 0f;

            float height_ = 0f;
            float dist = 0f;
            foreach (var focusPoint in islandFilterSettings.focusPoints)
            {
                var focus = focusPoint;
                // Dividing by maxDistance on each axis makes distance 1 mark the focus edge, so
                // unequal axes stretch the shape.
                var pos = new Vector2(focus.position.x / focus.maxDistance.x, focus.position.y / focus.maxDistance.y);
                var curPos = new Vector2(x / focus.maxDistance.x, y / focus.maxDistance.y);
                // Circle uses Euclidean distance, Rectangle the larger axis gap, and Diamond the
                // sum of the axis gaps.
                switch (focus.islandShape)
                {
                    case IslandShape.Circle:
                        dist = Vector2.Distance(pos, curPos);
                        break;
                    case IslandShape.Rectangle:
                        dist = Mathf.Max(Mathf.Abs(pos.x - curPos.x), Mathf.Abs(pos.y - curPos.y));
                        break;
                    case IslandShape.Diamond:
                        dist = Mathf.Abs(pos.x - curPos.x) + Mathf.Abs(pos.y - curPos.y);
                        break;
                }
                if (!(dist > 1f))
                {
                    // The falloff t2/(t1+t2) is 1 at the centre, 0.5 at distance 0.5 for any
                    // power, and 0 at the edge. Power 2 at distance 0.25 gives 0.5625/0.625 = 0.9,
                    // which is then multiplied by distanceMultiplier.
                    var t1 = Mathf.Pow(dist, focus.distancePower);
                    var t2 = Mathf.Pow(1 - dist, focus.distancePower);
                    float val = focus.distanceMultiplier * t2 / (t1 + t2);
                    // Add caps the running total at overallMaxHeight after each point; Max keeps
                    // the tallest value and does not apply that cap.
                    switch (islandFilterSettings.multipleFocusOperation)
                    {
                        case OperationType.Add:
                            height_ = Mathf.Min(height_ + val, islandFilterSettings.overallMaxHeight);
                            break;
                        case OperationType.Max:
                            height_ = Mathf.Max(height_, val);
                            break;
                        default:
                            throw new System.NotImplementedException();
                    }
                }
            }
            height_ = Mathf.Clamp01(height_);
            if (islandFilterSettings.oneMinus)
                height_ = 1f - height_;

            return height_;
        }

        public override ComputeBuffer Compute(int resolution, ComputeBuffer input, ShapeFilterSettings settings, int seed)
        {
            if (settings is not IslandFilterSettings islandFilterSettings)
                throw new System.Exception();
            
            // The stride assumes each IslandFocusPoint packs into seven floats.
            ComputeBuffer focusesBuf = new ComputeBuffer(islandFilterSettings.focusPoints.Count, sizeof(float) * 7);
            focusesBuf.SetData(islandFilterSettings.focusPoints);
            ComputeBuffer outputBuffer = new ComputeBuffer(resolution * resolution, sizeof(float) * 4);
            int kernelID = islandFilterSettings.computeShader.FindKernel("CSMain");
            islandFilterSettings.computeShader.SetInt("resolution", resolution);
            islandFilterSettings.computeShader.SetFloat("overallMaxHeight", islandFilterSettings.overallMaxHeight);
            // The enum is passed as its integer value, so the shader must use the same numbering.
            islandFilterSettings.computeShader.SetInt("multipleFocusOperation", (int)islandFilterSettings.multipleFocusOperation);
            islandFilterSettings.computeShader.SetBool("oneMinus", islandFilterSettings.oneMinus);
            islandFilterSettings.computeShader.SetInt("focusPointCount", islandFilterSettings.focusPoints.Count);
            islandFilterSettings.computeShader.SetBuffer(kernelID, "focusPoints", focusesBuf);
            islandFilterSettings.computeShader.SetBuffer(kernelID, "output", outputBuffer);
            islandFilterSettings.computeShader.Dispatch(kernelID, resolution / 8, resolution / 8, 1);

            focusesBuf.Release();
            return outputBuffer;
        }
    }
}
