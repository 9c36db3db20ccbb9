/*
 * Shows a ship's part damage as a coloured grid overlaid on a picture of the ship. SetupAirship
 * stores the ship and its sprite and then builds a transparent texture sized so one grid cell is a
 * whole number of pixels. It paints every part with the colour for its state, applies the texture
 * once, and then scales and shifts the picture to line up with the grid. After setup, the two
 * public SetPixelOfHeatMap overloads repaint a single cell or a whole rotated part. Both overloads
 * skip the write when the part's first pixel already has the requested colour.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HeatmapComponent : MonoBehaviour
{
    [SerializeField] private RawImage heatmapImage;
    [SerializeField] private Image playerRadarImage;
    private Airship airship;
    private Texture2D heatmapTexture;
    private int pixelSizePerGrid;
    private int paddingLeft;
    private int paddingBottom;

    /// <summary>
    /// The colour used for the Damaged state.
    /// </summary>
    private static readonly Color damageColor = new Color(168f / 255, 1, 0);

    /// <summary>
    /// Must be called before either SetPixelOfHeatMap overload, because they depend on the texture
    /// and the per-cell pixel size set up here.
    /// </summary>
    public void SetupAirship(Airship ship, Sprite sprite)
    {
        this.airship = ship;
        this.playerRadarImage.sprite = sprite;
        InitHeatmapTexture();
    }

    private void InitHeatmapTexture()
    {
        int shipWidth = airship.GetShipWidth();
        int shipLength = airship.GetShipLength();

        Vector2 imageSize = GetImageRenderingSize();

        // The cell size is the largest whole pixel count that lets the whole ship fit the sprite's
        // rendered size. For example, a 400 x 300 area with a ship 10 cells wide and 20 long gives
        // 40 and 15 pixels per cell. The smaller value, 15, wins, so the texture is 150 x 300.
        int xMaxSize = Mathf.FloorToInt(imageSize.x / shipWidth);
        int yMaxSize = Mathf.FloorToInt(imageSize.y / shipLength);

        pixelSizePerGrid = yMaxSize < xMaxSize ? yMaxSize : xMaxSize;

        int textureWidth = pixelSizePerGrid * shipWidth;
        int textureHeight = pixelSizePerGrid * shipLength;

        Color32[] colors = new Color32[textureWidth * textureHeight];
        
        /* Set transparent Grid */ 
        Array.Fill(colors, new Color32(0, 0, 0, 0));
        heatmapTexture = new Texture2D(textureWidth, textureHeight);
        heatmapTexture.SetPixels32(0, 0, textureWidth, textureHeight, colors);
        heatmapImage.texture = heatmapTexture;

        // The image is sized to the texture in pixels, so each grid cell maps to pixelSizePerGrid
        // screen units.
        heatmapImage.rectTransform.sizeDelta = new Vector2(textureWidth, textureHeight);

        /* Calculate Ship Size */
        int xLength = pixelSizePerGrid * shipWidth;
        int yLength = pixelSizePerGrid * shipLength;

        paddingLeft = (textureWidth - xLength) / 2;
        paddingBottom = (textureHeight - yLength) / 2;

        float ratio = Mathf.Min((float)textureHeight / yLength, (float)textureWidth / xLength);
        heatmapImage.rectTransform.localScale = Vector3.one * ratio;

        // initialize the color of each part from its current state
        foreach (var part in airship.PartSystem.PartList)
        {
            // Passes false for the apply flag so the texture is uploaded once after all parts are
            // painted, not once per part.
            SetPixelOfHeatMap(part.PosX, part.PosY, part.SizeX, part.SizeY, part.Orientation, GetPartColor(part.State), false);
        }

        heatmapTexture.Apply();
        // The picture is aligned after the cell size is known, because the alignment scales by
        // pixels per cell.
        AlignBlueprintImage();
    }

    /// <summary>
    /// Fills one grid cell and uploads the texture immediately. The padding offsets are added, so x
    /// and y are grid coordinates counted from the bottom left.
    /// </summary>
    public void SetPixelOfHeatMap(int x, int y, Color color)
    {
        int width = pixelSizePerGrid;
        int height = pixelSizePerGrid;

        int usedX = x * pixelSizePerGrid + paddingLeft;
        int usedY = y * pixelSizePerGrid + paddingBottom;

        Vector2Int gridPos = new Vector2Int(usedX, usedY);

        // Only the cell's bottom-left pixel is checked; a matching colour skips both the fill and
        // the upload.
        if (heatmapTexture.GetPixel(gridPos.x, gridPos.y) == color)
        {
            return;
        }

        var colors = new Color32[width * height];
        Array.Fill<Color32>(colors, color);
        heatmapTexture.SetPixels32(gridPos.x, gridPos.y, width, height, colors);
        heatmapTexture.Apply();

        // update heatmap texture 
        heatmapImage.texture = heatmapTexture;
    }

    /// <summary>
    /// A part's x and y are its anchor cell. For each facing the footprint is grown from that cell,
    /// and for some facings the origin is moved back so the rectangle starts at its lowest corner.
    /// </summary>
    public void SetPixelOfHeatMap(int x, int y, int sizeX, int sizeY, OrientationTypes orientation, Color32 color, bool isApply = true)
    {
        int width = 0;
        int height = 0;

        switch (orientation)
        {
            case OrientationTypes.Bow:
                width = sizeX * pixelSizePerGrid;
                height = sizeY * pixelSizePerGrid;
                break;
            case OrientationTypes.Starboard:
                // Starboard swaps the sides and extends downward. A 3 x 1 part anchored at (5, 5)
                // covers column 5, rows 3 to 5.
                width = sizeY * pixelSizePerGrid;
                height = sizeX * pixelSizePerGrid;
                y -= (sizeX - 1);
                break;
            case OrientationTypes.Stern:
                // Stern keeps the sides but extends left and down. A 2 x 3 part at (5, 5) covers
                // columns 4 to 5 and rows 3 to 5.
                width = sizeX * pixelSizePerGrid;
                height = sizeY * pixelSizePerGrid;
                x -= (sizeX - 1);
                y -= (sizeY - 1);
                break;
            case OrientationTypes.Port:
                // Port swaps the sides and extends left by sizeY - 1 cells, keeping its y anchor.
                width = sizeY * pixelSizePerGrid;
                height = sizeX * pixelSizePerGrid;
                x -= (sizeY - 1);
                break;

        }

        int usedX = x * pixelSizePerGrid + paddingLeft;
        int usedY = y * pixelSizePerGrid + paddingBottom;

        if (heatmapTexture.GetPixel(usedX, usedY) == color)
        {
            return;
        }

        Color32[] colors = new Color32[width * height];
        Array.Fill(colors, color);
        // A rectangle that would fall outside the texture is dropped whole rather than clipped.
        if (usedX < 0 || usedY < 0 || usedX + width > heatmapTexture.width || usedY + height > heatmapTexture.height)
        {
            return;
        }
        heatmapTexture.SetPixels32(usedX, usedY, width, height, colors);

        // Callers that paint many parts can pass false and then call Apply once themselves, as
        // InitHeatmapTexture does.
        if (isApply)
        {
            heatmapTexture.Apply();
        }
    }

    /// <summary>
    /// Scales the ship picture so its deck fills 80% of the picture's rect height, then moves it
    /// vertically by half the difference between the empty rows at the top and at the bottom.
    /// </summary>
    private void AlignBlueprintImage()
    {
        int upperNoneGridNum = airship.GetNoneGridFromTop();
        int lowerNoneGridNum = airship.GetNoneGridFromBottom();
        // For example, with 4 empty rows at the top, 2 at the bottom and 10 pixels per cell, the
        // shift is 10 pixels before scaling.
        float distance = (upperNoneGridNum - lowerNoneGridNum)*pixelSizePerGrid*0.5f;
        int deckLength = airship.GetShipDeckLength();
        int deckPixelLength = pixelSizePerGrid * deckLength;

        // For example, a rect height of 400 and a 20-cell deck at 10 pixels per cell give 400 ×
        // 0.8 / 200 = 1.6. The shift of 10 then becomes an anchored y of 16.
        float scale = playerRadarImage.rectTransform.sizeDelta.y * 0.8f / deckPixelLength; 

        playerRadarImage.rectTransform.anchoredPosition = new Vector3(0, distance * scale, 0);
        playerRadarImage.rectTransform.localScale = new Vector3(scale, scale, scale);
    }

    //get the size that the airship sprite will be rendered in the image component
    private Vector2 GetImageRenderingSize()
    {
        // Fits the sprite into a square whose side is the rect's width, keeping the sprite's
        // aspect ratio.
        Vector2 renderingSize = new Vector2();
        float pictureRatio = playerRadarImage.sprite.texture.width; 
        float pictureHeight = playerRadarImage.sprite.texture.height;
        float imageWidth = playerRadarImage.rectTransform.rect.width;
        float resizeRatio, width, height;

        if(pictureRatio >= pictureHeight)
        {
            // A 200 x 100 sprite in a 300-wide rect renders 300 x 150. A 100 x 200 sprite takes
            // the other branch and renders 150 x 300.
            resizeRatio = pictureRatio / pictureHeight;
            width = imageWidth;
            height = imageWidth / resizeRatio;
        }
        else
        {
            resizeRatio = pictureHeight / pictureRatio;
            height = imageWidth;
            width = imageWidth / resizeRatio;
        }

        renderingSize.x = width;
        renderingSize.y = height;
        return renderingSize;
    }

    public static Color32 GetPartColor(PartStates state)
    {
        // Destroyed and Rebooting share red. Any state not listed here, including Perfect, falls
        // through to green.
        switch (state)
        {
            case PartStates.Critical:
                return Color.yellow;

            case PartStates.Destroyed:
            case PartStates.Rebooting:
                return Color.red;

            case PartStates.Damaged:
                return damageColor;
        }
        return Color.green; // Perfect
    }
}
