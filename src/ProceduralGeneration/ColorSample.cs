using UnityEngine;
using UnityEngine.Rendering;

namespace ProceduralGeneration {
    /// <summary>
    /// Used to generate a splatmap.
    /// </summary>
    [ExecuteInEditMode]
    public class ColorSample : MonoBehaviour {

        /// <summary>
        /// The compute shader to use.
        /// </summary>
        public ComputeShader computeShader;
        /// <summary>
        /// The texture to output to. Make sure it has random access writes on.
        /// </summary>
        public RenderTexture output;
        /// <summary>
        /// The heightmap to use.
        /// </summary>
        public Texture2D heightmap;
        /// <summary>
        /// The moisture map to use.
        /// </summary>
        public Texture2D moistureMap;
        /// <summary>
        /// The color sample to use(what to paint per pixel).
        /// </summary>
        public Texture2D colorSample;
        /// <summary>
        /// Fired when the texture finishes generating 
        /// </summary>
        public Texture2DEvent textureGenerated = new Texture2DEvent();

        /// <summary>
        /// Generates the actual splatmap
        /// </summary>
        public void GenerateSplatmap() {

            // Each call builds a fresh render texture sized to the heightmap and replaces whatever
            // was assigned to output. Half-float ARGB with random write lets the compute kernel
            // write to it.
            output = new RenderTexture(heightmap.width, heightmap.height, 0) {
                format = RenderTextureFormat.ARGBHalf,
                enableRandomWrite = true,
            };

            output.Create();

            int kernelHandle = computeShader.FindKernel("CSMain");

            computeShader.SetTexture(kernelHandle, "Heightmap", heightmap);
            computeShader.SetTexture(kernelHandle, "MoistureMap", moistureMap);
            computeShader.SetTexture(kernelHandle, "ColorSample", colorSample);
            computeShader.SetTexture(kernelHandle, "Result", output);

            // Group counts are the heightmap size divided by 8 with integer division. For example,
            // a 512×512 heightmap dispatches 64×64×1 groups.
            computeShader.Dispatch(kernelHandle, heightmap.width / 8, heightmap.height / 8, 1);

            // Read the result back into a Texture2D before Release, which frees the GPU memory
            // behind output. Listeners then receive the copy.
            Texture2D t = output.ToTexture2D(TextureFormat.RGBAHalf);
            output.Release();
            textureGenerated.Invoke(t);
        }

        /// <summary>
        /// Sets the heightmap to generate with
        /// </summary>
        /// <param name="heightmap">The heightmap</param>
        public void SetHeightmap(Texture2D heightmap) {
            this.heightmap = heightmap;
        }

        /// <summary>
        /// Sets the moisture map to generate with
        /// </summary>
        /// <param name="moistureMap">The moisture map</param>
        public void SetMoistureMap(Texture2D moistureMap) {
            this.moistureMap = moistureMap;
        }
    }
}
