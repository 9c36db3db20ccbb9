/*
 * Ridged variant of the Perlin filter: each octave's noise is folded around 0.5, squared, and
 * weighted by the previous octave. It runs per pixel on the CPU or through the compute shader.
 */
using ProceduralGeneration.ShapeFilters;
using UnityEngine;

namespace ProceduralGeneration.Noises
{
    public class RidgeNoiseFilter : PerlinNoiseFilter
    {
        public override float Evaluate(float x, float y, int width, int height, NoiseSettings settings, int seed)
        {
            // Only RidgeNoiseSettings is accepted; plain NoiseSettings throws because
            // weightMultiplier is needed.
            if (settings is not RidgeNoiseSettings ridgeNoiseSetting)
                throw new System.Exception();
            
            float noise = 0f;
            float frequency = ridgeNoiseSetting.baseRoughness;
            float amplitude = 1f;
            float weight = 1f;
            for (int i = 0; i < ridgeNoiseSetting.octaves; i++)
            {
                float sampleX = (x - ridgeNoiseSetting.offset.x + seed) / width * frequency;
                float sampleY = (y - ridgeNoiseSetting.offset.y + seed) / height * frequency;
                float perlinValue = Mathf.PerlinNoise(sampleX, sampleY);
                // Folding maps 0.5 to 1 and both 0 and 1 to 0, which turns mid-level noise into
                // crests. Squaring then sharpens them: 0.75 folds to 0.5 and squares to 0.25.
                perlinValue = 1 - Mathf.Abs(perlinValue * 2 - 1);
                perlinValue *= perlinValue;
                perlinValue *= amplitude;
                // Each octave is scaled by the previous octave's result times weightMultiplier, so
                // finer detail appears mainly where lower octaves formed ridges. Example: a
                // first-octave peak of 1 with multiplier 0.8 gives 0.8, which becomes the next
                // octave's weight.
                perlinValue *= weight * ridgeNoiseSetting.weightMultiplier;
                weight = perlinValue;
                noise += perlinValue;
                
                frequency *= ridgeNoiseSetting.roughness;
                amplitude *= ridgeNoiseSetting.persistence;
            }

            noise = Mathf.Max(0, noise - ridgeNoiseSetting.minValue);
            noise *= ridgeNoiseSetting.strength;
            return noise;
        }
        
        /// <summary>
        /// Same setup as the Perlin GPU path, plus weightMultiplier. The returned buffer is left
        /// for the caller to release.
        /// </summary>
        public override ComputeBuffer Compute(int resolution, ComputeBuffer input, ShapeFilterSettings settings, int seed)
        {
            if (settings is not RidgeNoiseSettings ridgeNoiseSetting)
                throw new System.Exception();
            
            ComputeBuffer outputBuffer = new ComputeBuffer(resolution * resolution, sizeof(float) * 4);
            int kernelID = ridgeNoiseSetting.computeShader.FindKernel("CSMain");
            ridgeNoiseSetting.computeShader.SetInt("resolution", resolution);
            ridgeNoiseSetting.computeShader.SetInt("seed", seed);
            ridgeNoiseSetting.computeShader.SetInt("octaves", ridgeNoiseSetting.octaves);
            ridgeNoiseSetting.computeShader.SetFloat("strength", ridgeNoiseSetting.strength);
            ridgeNoiseSetting.computeShader.SetFloat("baseRoughness", ridgeNoiseSetting.baseRoughness);
            ridgeNoiseSetting.computeShader.SetFloat("roughness", ridgeNoiseSetting.roughness);
            ridgeNoiseSetting.computeShader.SetFloat("persistence", ridgeNoiseSetting.persistence);
            ridgeNoiseSetting.computeShader.SetVector("offset", ridgeNoiseSetting.offset);
            ridgeNoiseSetting.computeShader.SetFloat("minValue", ridgeNoiseSetting.minValue);
            ridgeNoiseSetting.computeShader.SetFloat("weightMultiplier", ridgeNoiseSetting.weightMultiplier);
            ridgeNoiseSetting.computeShader.SetBuffer(kernelID, "output", outputBuffer);
            ridgeNoiseSetting.computeShader.Dispatch(kernelID, resolution / 8, resolution / 8, 1);

            return outputBuffer;
        }
    }
}
