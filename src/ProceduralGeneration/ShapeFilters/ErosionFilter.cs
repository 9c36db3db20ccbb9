/*
 * Runs droplet erosion on the GPU over a square height buffer. It precomputes a circular brush of
 * flattened index offsets with normalised weights, plus a list of droplet start cells. The Copy
 * kernel then copies the input into a new output buffer, and CSMain erodes that copy. Helper
 * buffers are released before returning, and the output buffer is left for the caller. There is no
 * CPU path.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ProceduralGeneration.ShapeFilters
{
    public class ErosionFilter : ShapeFilter
    {
        public override ComputeBuffer Compute(int resolution, ComputeBuffer input, ShapeFilterSettings settings, int seed)
        {
            if (settings is not ErosionSettings erosionSettings)
                throw new System.Exception();

            // Interior width once a brush radius is trimmed from each side. The brush offsets
            // below are flattened with the full map width.
            int borderedSize = resolution - erosionSettings.erosionBrushRadius * 2;
            int mapSizeWithBorder = resolution;

            // Calculate brush indices and weights
            List<int> brushIndicesOffsetList = new List<int>();
            List<float> brushWeightList = new List<float>();

            float weightSum = 0;
            // Only offsets strictly inside the radius join the brush, weighted 1 −
            // distance/radius. With radius 3 the centre gets 1 and offset (2, 0) gets 1/3. Offsets
            // are flattened as brushY × resolution + brushX to match row-major indexing.
            for (int brushY = -erosionSettings.erosionBrushRadius; brushY <= erosionSettings.erosionBrushRadius; brushY++)
            {
                for (int brushX = -erosionSettings.erosionBrushRadius; brushX <= erosionSettings.erosionBrushRadius; brushX++)
                {
                    float sqrDst = brushX * brushX + brushY * brushY;
                    if (sqrDst < erosionSettings.erosionBrushRadius * erosionSettings.erosionBrushRadius)
                    {
                        brushIndicesOffsetList.Add(brushY * mapSizeWithBorder + brushX);
                        float brushWeight = 1 - Mathf.Sqrt(sqrDst) / erosionSettings.erosionBrushRadius;
                        weightSum += brushWeight;
                        brushWeightList.Add(brushWeight);
                    }
                }
            }
            // Normalising makes the weights sum to 1. The centre cell always qualifies for radius
            // 1 or more, so weightSum is then positive.
            for (int i = 0; i < brushWeightList.Count; i++)
            {
                brushWeightList[i] /= weightSum;
            }

            int kernelID = erosionSettings.computeShader.FindKernel("CSMain");

            ComputeBuffer brushIndexBuffer = new ComputeBuffer(brushIndicesOffsetList.Count, sizeof(int));
            ComputeBuffer brushWeightBuffer = new ComputeBuffer(brushWeightList.Count, sizeof(float));
            brushIndexBuffer.SetData(brushIndicesOffsetList);
            brushWeightBuffer.SetData(brushWeightList);

            erosionSettings.computeShader.SetBuffer(kernelID, "brushIndices", brushIndexBuffer);
            erosionSettings.computeShader.SetBuffer(kernelID, "brushWeights", brushWeightBuffer);

            // Generate indices for droplet placement
            int[] randomIndices = new int[erosionSettings.numErosionIterations];
            // Start cells are chosen without randomness: x steps through i mod borderedSize and y
            // through the reversed index, both shifted by the radius to stay off the border. With
            // resolution 256, radius 3 and 50000 iterations, borderedSize is 250 and i = 0 starts
            // at x 3, y 3 + 49999 mod 250 = 252. A borderedSize of 0 makes the modulo throw.
            for (int i = 0; i < erosionSettings.numErosionIterations; i++)
            {
                int randomX = erosionSettings.erosionBrushRadius + i % borderedSize;
                int randomY = erosionSettings.erosionBrushRadius + (erosionSettings.numErosionIterations - i - 1) % borderedSize;
                randomIndices[i] = randomY * mapSizeWithBorder + randomX;
            }
            ComputeBuffer randomIndexBuffer = new ComputeBuffer(randomIndices.Length, sizeof(int));
            randomIndexBuffer.SetData(randomIndices);
            erosionSettings.computeShader.SetBuffer(kernelID, "randomIndices", randomIndexBuffer);

            // The Copy kernel is dispatched before CSMain, so erosion writes to the copy and not
            // to the bound input buffer. It uses resolution² / 64 groups, which is 1024 for
            // resolution 256.
            int kernelIDCopy = erosionSettings.computeShader.FindKernel("Copy");
            erosionSettings.computeShader.SetBuffer(kernelIDCopy, "input", input);
            ComputeBuffer outputBuffer = new ComputeBuffer(resolution * resolution, sizeof(float) * 4);
            erosionSettings.computeShader.SetBuffer(kernelIDCopy, "output", outputBuffer);
            erosionSettings.computeShader.Dispatch(kernelIDCopy, resolution * resolution / 64, 1, 1);

            erosionSettings.computeShader.SetBuffer(kernelID, "output", outputBuffer);

            // Set compute parameters
            erosionSettings.computeShader.SetInt("borderSize", erosionSettings.erosionBrushRadius);
            erosionSettings.computeShader.SetInt("mapSize", mapSizeWithBorder);
            erosionSettings.computeShader.SetInt("brushLength", brushIndicesOffsetList.Count);
            erosionSettings.computeShader.SetInt("maxLifetime", erosionSettings.maxLifetime);
            erosionSettings.computeShader.SetFloat("inertia", erosionSettings.inertia);
            erosionSettings.computeShader.SetFloat("sedimentCapacityFactor", erosionSettings.sedimentCapacityFactor);
            erosionSettings.computeShader.SetFloat("minSedimentCapacity", erosionSettings.minSedimentCapacity);
            erosionSettings.computeShader.SetFloat("depositSpeed", erosionSettings.depositSpeed);
            erosionSettings.computeShader.SetFloat("erodeSpeed", erosionSettings.erodeSpeed);
            erosionSettings.computeShader.SetFloat("evaporateSpeed", erosionSettings.evaporateSpeed);
            erosionSettings.computeShader.SetFloat("gravity", erosionSettings.gravity);
            erosionSettings.computeShader.SetFloat("startSpeed", erosionSettings.startSpeed);
            erosionSettings.computeShader.SetFloat("startWater", erosionSettings.startWater);

            // Run erosion
            erosionSettings.computeShader.Dispatch(kernelID, erosionSettings.numErosionIterations / 1024, 1, 1);

            randomIndexBuffer.Release();
            brushIndexBuffer.Release();
            brushWeightBuffer.Release();
            return outputBuffer;
        }

        /// <summary>
        /// Erosion has no per-pixel form, so GenerateMap on this filter throws.
        /// </summary>
        public override float Evaluate(int x, int y, int width, int height, float[,] inputMap, ShapeFilterSettings settings, int seed)
        {
            throw new System.NotImplementedException();
        }
    }
}
