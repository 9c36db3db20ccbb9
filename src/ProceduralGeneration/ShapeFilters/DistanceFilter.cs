/*
 * Raises non-zero cells by how far they sit from the nearest zero cell or map edge along the four
 * axis directions. It runs per pixel on the CPU or through a compute shader that reads the input
 * buffer.
 */
using UnityEngine;

namespace ProceduralGeneration.ShapeFilters
{
    public class DistanceFilter : ShapeFilter
    {
        public override float Evaluate(int x, int y, int width, int height, float[,] inputMap, ShapeFilterSettings settings, int seed)
        {
            if (settings is not DistanceFilterSettings distanceSetting)
                throw new System.Exception();

            // Edge cells and cells whose input is zero stay at 0. This also keeps the neighbour
            // reads below in bounds at radius 1.
            if (x <= 0 || x >= width - 1 || y <= 0 || y >= height - 1 || Mathf.Approximately(inputMap[x, y], 0))
                return 0f;

            // The radius grows while all four axis neighbours at that distance are non-zero;
            // diagonals are not checked.
            int radius = 1;
            while (true)
            {
                if (x - radius < 0 || Mathf.Approximately(inputMap[x - radius, y], 0)) break;
                if (x + radius > width - 1 || Mathf.Approximately(inputMap[x + radius, y], 0)) break;
                if (y - radius < 0 || Mathf.Approximately(inputMap[x, y - radius], 0)) break;
                if (y + radius > height - 1 || Mathf.Approximately(inputMap[x, y + radius], 0)) break;
                radius++;
            }

            // Sum of ring heights that start at distanceHeight and lose heightDecay per further
            // ring. Radius 3, distanceHeight 1 and heightDecay 0.2 give 1 + 0.8 + 0.6 = 2.4,
            // floored at minimumHeight.
            return Mathf.Max(
                    radius * distanceSetting.distanceHeight - radius * (radius - 1) * distanceSetting.heightDecay / 2f,
                    distanceSetting.minimumHeight);
        }

        public override ComputeBuffer Compute(int resolution, ComputeBuffer inputBuffer, ShapeFilterSettings settings, int seed)
        {
            if (settings is not DistanceFilterSettings distanceSetting)
                throw new System.Exception();

            ComputeBuffer outputBuffer = new ComputeBuffer(resolution * resolution, sizeof(float) * 4);
            int kernelID = distanceSetting.computeShader.FindKernel("CSMain");
            distanceSetting.computeShader.SetInt("resolution", resolution);
            distanceSetting.computeShader.SetFloat("distanceHeight", distanceSetting.distanceHeight);
            distanceSetting.computeShader.SetFloat("heightDecay", distanceSetting.heightDecay);
            distanceSetting.computeShader.SetFloat("minimumHeight", distanceSetting.minimumHeight);
            distanceSetting.computeShader.SetBuffer(kernelID, "input", inputBuffer);
            distanceSetting.computeShader.SetBuffer(kernelID, "output", outputBuffer);
            distanceSetting.computeShader.Dispatch(kernelID, resolution / 8, resolution / 8, 1);

            return outputBuffer;
        }
    }
}
