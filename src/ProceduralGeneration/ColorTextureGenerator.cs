using UnityEngine;
using ProceduralGeneration.Noises;

namespace ProceduralGeneration {

    /// <summary>
    /// Generates textures for colors at varying heights and slopes.
    /// </summary>
    [ExecuteInEditMode]
    public class ColorTextureGenerator : MonoBehaviour {
        /// <summary>
        /// The texture resolution. Width and height will always be the same value, due to using uniform repetitious noises. This will evenly spread the noise.
        /// </summary>
        public int textureResolution = 50;
        /// <summary>
        /// The settings for texture generation.
        /// </summary>
        public ColorTextureSettings settings;
        /// <summary>
        /// Whether or not to update the texture whenever the settings change.
        /// </summary>
        public bool autoUpdate;
        /// <summary>
        /// Called when the texture is generated.
        /// </summary>
        public Texture2DEvent textureGenerated = new Texture2DEvent();
        /// <summary>
        /// Called when the texture size should be updated.
        /// </summary>
        public SizeEvent sizeUpdated = new SizeEvent();
        /// <summary>
        /// The generated texture from this. The width and height are always the same, due to using uniform repetitious noises. This will evenly spread the noise.
        /// </summary>
        public Texture2D texture;

        /// <summary>
        /// The seed that is being used for this texture.
        /// </summary>
        public int seed;

        /// <summary>
        /// Generates with the current seed.
        /// </summary>
        public void Generate() {
            Generate(seed);
        }

        /// <summary>
        /// Generates the color texture.
        /// </summary>
        /// <param name="seed">The seed to generate the texture with.</param>
        public void Generate(int seed) {
            // Stored so the parameterless Generate reproduces the same texture.
            this.seed = seed;
            // A new square texture is made on every call. Clamp keeps sampling at the edges from
            // wrapping to the opposite side.
            texture = new Texture2D(textureResolution, textureResolution, TextureFormat.RGBA32, false) { wrapMode = TextureWrapMode.Clamp };
            NoiseFilter noiseFilter = NoiseFilterFactory.CreateNoiseFilter(settings.noiseType);

            // Pixels are row-major, with x = i and y = j, so index = i + j * textureResolution. At
            // resolution 50, pixel (3, 2) is index 103.
            Color[] textureColors = new Color[textureResolution * textureResolution];

            int arrayLength = settings.colorLayers.Length;
            // Each column gets its own gradient. Every layer's gradient is sampled at the column's
            // horizontal position, and that color becomes a key at the layer's startHeight. Colors
            // therefore vary across x within a layer and blend between layers along y.
            for (int i = 0; i < textureResolution; i++) {
                int currentTextureIndex = i;
                Gradient treeGradient = new Gradient {
                    mode = settings.gradientMode,
                };

                GradientColorKey[] colorKeys = new GradientColorKey[arrayLength];
                GradientAlphaKey[] alphaKeys = new GradientAlphaKey[arrayLength];

                for (int j = 0; j < settings.colorLayers.Length; j++) {
                    ColorTextureSettings.ColorLayer layer = settings.colorLayers[j];
                    // Spans 0 to 1 inclusive across the columns. At resolution 50, column 49
                    // samples 1.0.
                    Color color = layer.gradient.Evaluate(i / (textureResolution - 1f));
                    colorKeys[j].color = color;
                    colorKeys[j].time = layer.startHeight;
                    alphaKeys[j].alpha = color.a;
                    alphaKeys[j].time = layer.startHeight;
                }
                treeGradient.SetKeys(colorKeys, alphaKeys);
                for (int j = 0; j < textureResolution; j++) {

                    // Without a noise filter the offset is zero, and the layers form straight
                    // horizontal bands.
                    float noiseValue = noiseFilter != null ? noiseFilter.Evaluate(i, j, textureResolution, textureResolution, null, settings.noiseSettings, seed) : 0;

                    // j / textureResolution stays below 1, reaching 0.98 at resolution 50. The
                    // noise value shifts the sample point up or down so band edges become
                    // irregular.
                    float verticalPosition = (float)j / textureResolution + noiseValue;
                    Color textureColor = treeGradient.Evaluate(verticalPosition);
                    textureColors[currentTextureIndex] = textureColor;
                    // Stepping by the resolution moves one row up within the same column.
                    currentTextureIndex += textureResolution;
                }

            }
            // Apply uploads the pixels before listeners receive the texture.
            texture.SetPixels(textureColors);
            texture.Apply();
            textureGenerated.Invoke(texture);
        }
    }
}
