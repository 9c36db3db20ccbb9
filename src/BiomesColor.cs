/*
 * Turns an elevation and moisture pair into a terrain color using bands set up in the asset.
 * GetBiomesColor rescales and clamps both inputs, then walks biomesColorData for the first
 * elevation band that fits and, inside it, the first moisture entry that fits. Because both scans
 * stop at the first match, the order of both arrays decides which color wins.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Terrains/BiomesColor")]
public class BiomesColor : ScriptableObject
{
    /// <summary>
    /// Elevation bands, scanned in array order. A band is taken when elevation is at or below its
    /// maxElevation, so listing bands from lowest maxElevation upward makes each one cover the
    /// range above the previous one.
    /// </summary>
    public FeatureColorData[] biomesColorData;

    [Header("Features Colors")]
    private Color OCEAN = new Color32(68, 68, 122, 255);
    private Color COAST = new Color32(51, 51, 90, 255);
    private Color LAKESHORE = new Color32(34, 85, 136, 255);
    private Color LAKE = new Color32(51, 102, 153, 255);
    private Color RIVER = new Color32(34, 85, 136, 255);
    private Color MARSH = new Color32(47, 102, 102, 255);
    private Color ICE = new Color32(153, 255, 255, 255);
    private Color BEACH = new Color32(160, 144, 119, 255);
    private Color ROAD1 = new Color32(68, 34, 17, 255);
    private Color ROAD2 = new Color32(85, 51, 34, 255);
    private Color ROAD3 = new Color32(102, 68, 51, 255);
    private Color BRIDGE = new Color32(104, 104, 96, 255);
    private Color LAVA = new Color32(204, 51, 51, 255);

    [Header("Terrain Colors")]
    private Color SNOW = new Color32(221, 221, 228, 255);
    private Color TUNDRA = new Color32(187, 187, 170, 255);
    private Color BARE = new Color32(136, 136, 136, 255);
    private Color SCORCHED = new Color32(85, 85, 85, 255);
    private Color TAIGA = new Color32(153, 170, 119, 255);
    private Color SHRUBLAND = new Color32(136, 153, 119, 255);
    private Color TEMPERATE_DESERT = new Color32(201, 210, 155, 255);// 温和的沙漠
                                                                      
    private Color TEMPERATE_RAIN_FOREST = new Color32(68, 136, 85, 255);// 温和的雨林
    private Color TEMPERATE_DECIDUOUS_FOREST = new Color32(103, 148, 89, 255);
    private Color GRASSLAND = new Color32(136, 170, 85, 255);
    private Color SUBTROPICAL_DESERT = new Color32(210, 185, 139, 255);// 亚热带沙漠
                                                                        
    private Color TROPICAL_RAIN_FOREST = new Color32(51, 119, 85, 255);// 热带雨林
    private Color TROPICAL_SEASONAL_FOREST = new Color32(85, 153, 68, 255);// 热带季节性森林

    public Color GetBiomesColor(float elevation, float moisture) 
    {
        // Moisture is stretched before clamping. An input of 0.4 becomes 0.5. Anything at or below
        // about 0.233 ends at 0, and anything at or above about 0.567 ends at 1, so only a narrow
        // input range changes the result.
        moisture = moisture * 3.0f - 0.7f;

        if (elevation < 0)
            elevation = 0;

        if (elevation > 1)
            elevation = 1;

        if (moisture < 0)
            moisture = 0;

        if (moisture > 1)
            moisture = 1;

        // If a band's elevation fits but none of its moisture entries reaches the moisture value,
        // the scan moves on to the next band instead of stopping.
        for(int i = 0; i < biomesColorData.Length; i++)
        {
            if(elevation <= biomesColorData[i].maxElevation)
            {
                for(int j = 0; j < biomesColorData[i].moisturesColors.Length; j++)
                {
                    // Moisture entries use the same first-match rule as the bands: with entries at
                    // 0.3 and 0.7, a moisture of 0.5 gets the 0.7 color.
                    if(moisture <= biomesColorData[i].moisturesColors[j].startMoistures)
                    {
                        return biomesColorData[i].moisturesColors[j].color;
                    }
                }
            }
        }

        // Reached when no band and entry both match, for example when every maxElevation is below
        // the clamped elevation or the array is empty.
        return Color.black;
    }
}

[System.Serializable]
public class FeatureColorData
{
    public float maxElevation;
    public MoisturesColorData[] moisturesColors;
}

[System.Serializable]
public class MoisturesColorData
{
    /// <summary>
    /// Acts as the upper moisture bound of this entry: the lookup picks it when the clamped
    /// moisture is at or below this value.
    /// </summary>
    public float startMoistures;
    public Color color;
}
