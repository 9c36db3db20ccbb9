using UnityEngine;
using ProceduralGeneration.Noises;

namespace ProceduralGeneration {
    /// <summary>
    /// Settings for color texture generation.
    /// </summary>
    [CreateAssetMenu]
    public class ColorTextureSettings : ScriptableObject {
        /// <summary>
        /// The gradient mode to use when processing the colors
        /// </summary>
        public GradientMode gradientMode;
        /// <summary>
        /// The color layers of the texture. The colors of the layers are blended by startheight to the next color layers
        /// </summary>
        public ColorLayer[] colorLayers;
        /// <summary>
        /// The type of noisefilter to use during texture generation.
        /// </summary>
        public NoiseFilterType noiseType;
        /// <summary>
        /// The settings for the noise that offsets the colors.
        /// </summary>
        public NoiseSettings noiseSettings;

        /// <summary>
        /// What a color should be at a certain height on the texture.
        /// </summary>
        [System.Serializable]
        public class ColorLayer {
            /// <summary>
            /// The gradient of the colors to blend into the next color
            /// </summary>
            public Gradient gradient;
            /// <summary>
            /// Where to start the gradient color.
            /// </summary>
            [Range(0, 1)]
            public float startHeight;
        }
    }
}
