using UnityEngine;

namespace ProceduralGeneration.ShapeFilters
{
    public static class ShapeFilterUtility
    {
        /// <summary>
        /// Values are taken as 0..1 grey. Lerp clamps its t, so values outside that range saturate
        /// to black or white.
        /// </summary>
        public static Texture2D MapToTexture2D(this float[,] noiseMap)
        {
            int width = noiseMap.GetLength(0);
            int height = noiseMap.GetLength(1);

            // Create a new Texture2D to store the noise map
            Texture2D texture2d = new Texture2D(width, height);

            // Loop through each pixel in the map
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Get the noise value for the current pixel
                    float pixelValue = noiseMap[x, y];

                    // Create a color based on the noise value
                    Color pixelColor = Color.Lerp(Color.black, Color.white, pixelValue);

                    // Set the pixel color in the Texture2D
                    texture2d.SetPixel(x, y, pixelColor);
                }
            }

            // Apply the changes to the Texture2D
            texture2d.Apply();

            return texture2d;
        }
        /// <summary>
        /// Reads only the red channel, so this only round-trips greyscale textures. GetPixel needs
        /// the texture to be readable.
        /// </summary>
        public static float[,] Texture2DToMap(Texture2D texture)
        {
            float[,] map = new float[ texture.width, texture.height];
            
            for (int y = 0; y < texture.height; y++)
            {
                for (int x = 0; x < texture.width; x++)
                {
                    float pixelValue= texture.GetPixel(x, y).r;
                    map[x, y] = pixelValue;
                }
            }
            return map;
        }
        /// <summary>
        /// SetPixels expects exactly resolution*resolution colours, in row order starting at the
        /// bottom-left.
        /// </summary>
        public static Texture2D BufferToTexture2D(this Color[] colors, int resolution)
        {
            Texture2D texture2d = new Texture2D(resolution, resolution);
            texture2d.SetPixels(colors);
            texture2d.Apply();
            return texture2d;
        }
    }
}
