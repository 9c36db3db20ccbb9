/*
 * Sums octaves of Unity Perlin noise into a height value. It works per pixel on the CPU, or for a
 * whole square map on the GPU by copying the same settings into the compute shader.
 */
using ProceduralGeneration.ShapeFilters;
using UnityEngine;

namespace ProceduralGeneration.Noises
{
    public class PerlinNoiseFilter : NoiseFilter
    {
        public override float Evaluate(float x, float y, int width, int height, NoiseSettings settings, int seed)
        {
            float noise = 0f;
            float frequency = settings.baseRoughness;
            float amplitude = 1f;

            // Each octave multiplies frequency by roughness and amplitude by persistence. Example:
            // baseRoughness 1, roughness 2, persistence 0.5 and 2 octaves sample at frequencies 1
            // and 2 with weights 1 and 0.5, so the sum tops out near 1.5.
            for (int i = 0; i < settings.octaves; i++)
            {
                // The seed is added to both coordinates, which shifts the sample window rather
                // than reseeding the noise.
                float sampleX = (x - settings.offset.x + seed) / width * frequency;
                float sampleY = (y - settings.offset.y + seed) / height * frequency;
                float perlinValue = Mathf.PerlinNoise(sampleX, sampleY);
                perlinValue *= amplitude;
                noise += perlinValue;

                frequency *= settings.roughness;
                amplitude *= settings.persistence;
            }

            // Values below minValue become 0 before scaling; a sum of 0.7 with minValue 0.3 and
            // strength 2 gives 0.8.
            noise = Mathf.Max(0, noise - settings.minValue);
            noise *= settings.strength;
            return noise;
        }
        
        public override ComputeBuffer Compute(int resolution, ComputeBuffer input, ShapeFilterSettings settings, int seed)
        {
            if (settings is not NoiseSettings noiseSetting)
                throw new System.Exception();
            
            // One four-float element per pixel of a resolution×resolution map. The caller owns the
            // returned buffer and must release it.
            ComputeBuffer outputBuffer = new ComputeBuffer(resolution * resolution, sizeof(float) * 4);
            int kernelID = noiseSetting.computeShader.FindKernel("CSMain");
            noiseSetting.computeShader.SetInt("resolution", resolution);
            noiseSetting.computeShader.SetInt("seed", seed);
            noiseSetting.computeShader.SetInt("octaves", noiseSetting.octaves);
            noiseSetting.computeShader.SetFloat("strength", noiseSetting.strength);
            noiseSetting.computeShader.SetFloat("baseRoughness", noiseSetting.baseRoughness);
            noiseSetting.computeShader.SetFloat("roughness", noiseSetting.roughness);
            noiseSetting.computeShader.SetFloat("persistence", noiseSetting.persistence);
            noiseSetting.computeShader.SetVector("offset", noiseSetting.offset);
            noiseSetting.computeShader.SetFloat("minValue", noiseSetting.minValue);
            noiseSetting.computeShader.SetBuffer(kernelID, "output", outputBuffer);
            noiseSetting.computeShader.Dispatch(kernelID, resolution / 8, resolution / 8, 1);

            return outputBuffer;
        }
    }
}
