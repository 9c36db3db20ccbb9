/*
 * Reduces a color-map texture to a binary map, flattens it to a square of the given resolution and
 * runs river generation on it. The result is shown on one sprite renderer and the source texture
 * on the other. IslandData bundles an image, a contour pixel list and a list of river mouth
 * indices.
 */
using System.Collections.Generic;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using ProceduralGeneration;

public struct IslandData
{
    public Color[,] outImage;
    public List<Pixel> contourPixels;
    public List<int> riverMouthIndex;
    public IslandData(Color[,] outImage, List<Pixel> contourPixels, List<int> riverMouthIndex)
    {
        this.outImage = outImage;
        this.contourPixels = contourPixels;
        this.riverMouthIndex = riverMouthIndex;
    }
}

public class TestRiverGenerator : MonoBehaviour
{
    public int resolution = 256;
    public bool drawCurve = true;
    public Texture2D colorMapTexture;
    public SpriteRenderer riverSR;
    public SpriteRenderer originalSR;

    public RiverSettings riverSettings;

    void Start()
    {
        Color[] pixelMap = RiverGenerator.CreateRiver(ImageUtility.FlattenColorArray(ImageUtility.GetBinaryColorMapFromTexture(colorMapTexture), resolution),riverSettings,resolution);
        DrawTexture(pixelMap, resolution);
    }

    void DrawTexture(Color[] colorMap, int resolution)
    {
        Texture2D texture = new Texture2D(resolution, resolution);
        for (int y = 0; y < resolution; y++)
            for (int x = 0; x < resolution; x++)
                texture.SetPixel(x, y, colorMap[y * resolution + x]);
        texture.Apply();

        riverSR.sprite = Sprite.Create(texture, new Rect(0,0,resolution,resolution), new Vector2(0.5f,0.5f), 100f);
        // The rect spans resolution pixels each way, so the source texture must be at least that
        // large.
        originalSR.sprite = Sprite.Create(colorMapTexture, new Rect(0, 0, resolution, resolution), new Vector2(0.5f, 0.5f), 100f);
    }
}
