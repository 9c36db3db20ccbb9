/*
 * Pixel helpers for square colour maps: converting between flat row-major arrays and [y, x] grids,
 * thresholding to pure black and white, 3x3 box smoothing, one-pixel dilation, contour finding,
 * triangle filling and writing colours to numbered text files. A flat index i maps to row i /
 * resolution and column i % resolution, and every 2D grid is indexed [y, x]. The binary helpers
 * compare against exact Color.black and Color.white, so maps are expected to pass through a
 * thresholding step first.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Text.RegularExpressions;

public class Pixel
{
    public int x;
    public int y;
    public Pixel(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}

internal class ImageUtility
{
    /// <summary>
    /// Writes one "r g b a" line per colour into a new file in a fixed folder, and returns without
    /// writing if that folder does not exist.
    /// </summary>
    public static void ExportColorMapToTxt(Color[] result, string filterType)
    {
        string path = "D:\\coding\\height_map\\txt\\";
        if (!Directory.Exists(path))
        {
            Debug.Log("The following path is not found: " + path);
            return;
        }

        Regex regex = new Regex(@"D:\\coding\\height_map\\txt\\([0-9]+[0-9]*-[A-Za-z0-9]+)\.txt");
        string[] filePaths = Directory.GetFiles(path, @"*.txt");
        string fileExt = ".txt";
        int cnt = 0;
        StreamWriter writer;
        string str;
        // check all file names in this directoy
        foreach (var filePath in filePaths)
        {
            // fileName format: "elementNumber-filterType.txt"
            if (regex.Match(filePath).Success)
            {
                cnt += 1;
            }
        }
        Debug.Log(string.Format("cnt: {0}", cnt + 1));
        writer = new StreamWriter(path + (cnt + 1).ToString() + "-" + filterType + fileExt);
        for (int i = 0; i < result.Length; i++)
        {
            str = result[i].r.ToString() + " " + result[i].g.ToString() + " " + result[i].b.ToString() + " " + result[i].a.ToString();
            writer.WriteLine(str);
        }
        writer.Close();
    }

    /// <summary>
    /// Sets every alpha to 1 in place and returns the same array it was given.
    /// </summary>
    public static Color[] FillAlpha(Color[] colorMap)
    {
        for(int i = 0; i < colorMap.Length; i++)
        {
            colorMap[i] = new Color(colorMap[i].r, colorMap[i].g, colorMap[i].b, 1f);
        }
        return colorMap;
    }

    /// <summary>
    /// Collects white pixels that touch at least one black pixel among their eight neighbours, in
    /// row-major order; a white pixel inside an all-white 3x3 block is skipped.
    /// </summary>
    public static List<Pixel> FindContours(Color[,] binaryImage, int resolution)
    {
        List<Pixel> pixels = new List<Pixel>();
        for (int y = 0; y < resolution; y++)
        {
            for (int x = 0; x < resolution; x++)
            {
                if (binaryImage[y, x] == Color.white)
                {
                    Pixel p = new Pixel(x, y);
                    List<Pixel> adjacentBlackPixels = ImageUtility.GetAdjacentPixels(binaryImage, resolution, p, Color.black);
                    if (adjacentBlackPixels.Count > 0)
                    {
                        pixels.Add(p);
                    }
                }
            }
        }
        return pixels;
    }

    /// <summary>
    /// Averages the red channel over each pixel's 3x3 neighbourhood and returns a new grey array;
    /// colorMap must hold resolution * resolution entries.
    /// </summary>
    public static Color[] SmoothenColorMap(Color[] colorMap, int resolution)
    {
        Color[] result = new Color[colorMap.Length];
        // Padded by one cell on every side so the 3x3 window at an edge pixel stays inside the
        // array.
        Color[,] colorMap2D = new Color[resolution + 2, resolution + 2];
        int[,] convMatrix;
        int convFactor;
        for (int i = 0; i < colorMap.Length; i++)
        {
            colorMap2D[i / resolution + 1, i % resolution + 1] = colorMap[i];

        }
        // Border cells copy the row or column just inside them, so edge pixels are averaged with
        // copies of their own values rather than with zeros.
        for (int i = 0; i < resolution + 2; i++)
        {
            colorMap2D[0, i] = colorMap2D[1, i];
            colorMap2D[resolution + 1, i] = colorMap2D[resolution, i];
            colorMap2D[i, 0] = colorMap2D[i, 1];
            colorMap2D[i, resolution + 1] = colorMap2D[i, resolution];
        }
        // build conv matrix: all 1s
        convMatrix = new int[,] { { 1, 1, 1 }, { 1, 1, 1 }, { 1, 1, 1 } };
        convFactor = 9;
        //calculate weighted sum
        for (int y = 1; y < resolution + (1); y++)
        {
            for (int x = 1; x < resolution + (1); x++)
            {
                float sum = 0f;
                for(int oy = -1; oy < 2; oy++)
                {
                    for (int ox = -1; ox < 2; ox++)
                    {
                        if (CheckBoundary(x + ox, y + oy, resolution + 2))
                        {
                            sum += colorMap2D[y + oy, x + ox].r * convMatrix[oy + 1, ox + 1];
                        }
                    }
                }
                // One white pixel among eight black ones gives 1 / 9, about 0.111.
                sum /= convFactor;
                // Only red feeds the sum, so colour maps become grey; alpha of the new Color is 1.
                result[(y-1) * resolution + (x-1)] = new Color(sum, sum, sum);
            }
        }
        return result;
    }

    /// <summary>
    /// Example with resolution 4: i = 6 lands at row 1, column 2.
    /// </summary>
    public static Color[,] Convert1Dto2DColorArray(Color[] colorMap, int resolution)
    {
        Color[,] colorMap2D = new Color[resolution, resolution];
        for (int i = 0; i < colorMap.Length; i++)
        {
            colorMap2D[i / resolution, i % resolution] = colorMap[i];

        }
        return colorMap2D;
    }

    /// <summary>
    /// Inverse of Convert1Dto2DColorArray, reading resolution * resolution cells row by row.
    /// </summary>
    public static Color[] FlattenColorArray(Color[,] colorMap2D, int resolution)
    {
        Color[] colorMap = new Color[resolution * resolution];
        for(int i = 0; i < colorMap.Length; i++)
        {
            colorMap[i] = colorMap2D[i / resolution, i % resolution];
        }
        return colorMap;
    }

    /// <summary>
    /// The output grid is [height, width] with row taken from the texture's y; a pixel is black
    /// only when its red is exactly 0, and everything else, including dark greys, turns white.
    /// </summary>
    public static Color[,] GetBinaryColorMapFromTexture(Texture2D texture)
    {
        int width = texture.width;
        int height = texture.height;
        
        Color[,] colors = new Color[height, width];
        for (int row = 0; row < height; row++)
        {
            for (int col = 0; col < width; col++)
            {
                Color c = texture.GetPixel(col, row);
                colors[row, col] = (c.r == 0) ? Color.black : Color.white;
            }
        }
        return colors;
    }

    /// <summary>
    /// Any colour not exactly equal to Color.black becomes white, so a faint grey of 0.01 counts as
    /// white.
    /// </summary>
    public static Color[,] GetBinaryImage2D(Color[,] colorMap, int resolution)
    {
        Color[,] result = new Color[resolution, resolution];
        for (int y = 0; y < resolution; y++)
        {
            for (int x = 0; x < resolution; x++)
            {
                result[y, x] = (colorMap[y, x] != Color.black) ? Color.white : Color.black;
            }
        }
        return result;
    }

    /// <summary>
    /// True when both coordinates lie in [0, resolution); the area is treated as square.
    /// </summary>
    public static bool CheckBoundary(int x, int y, int resolution)
    {
        if(x < 0 || y < 0 || x >= resolution || y >= resolution)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Scans the 3x3 window around p, clipped to the grid, and includes p itself when it matches
    /// targetColor.
    /// </summary>
    public static List<Pixel> GetAdjacentPixels(Color[,] colorMap, int resolution, Pixel p, Color targetColor)
    {
        List<Pixel> result = new List<Pixel>();
        for (int j = -1; j <= 1; j++)
        {
            for (int i = -1; i <= 1; i++)
            {
                if (ImageUtility.CheckBoundary(p.x + i, p.y + j, resolution) && colorMap[p.y + j, p.x + i] == targetColor)
                {
                    result.Add(new Pixel(p.x + i, p.y + j));
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Grows white regions by one pixel in all eight directions into a fresh grid, leaving the
    /// input untouched; a single white pixel at (2, 2) becomes a 3x3 white block from (1, 1) to (3,
    /// 3).
    /// </summary>
    public static Color[,] DilateColorMap(Color[,] colorMap, int resolution, int dilatePixel = 1)
    {
        Color[,] result = new Color[resolution, resolution];
        for (int y = 0; y < resolution; y++)
        {
            for (int x = 0; x < resolution; x++)
            {
                result[y, x] = Color.black;
            }
        }
        for (int y = 0; y < resolution; y++)
        {
            for (int x = 0; x < resolution; x++)
            {
                if (colorMap[y, x] == Color.white)
                {
                    List<Pixel> adjacentPixels = ImageUtility.GetAdjacentPixels(colorMap, resolution, new Pixel(x, y), Color.black);
                    foreach (Pixel p in adjacentPixels)
                    {
                        result[p.y, p.x] = Color.white;
                    }
                    result[y, x] = Color.white;
                } 
            }
        }
        return result;
    }

    /// <summary>
    /// Fills the triangle in place, column by column, and returns the same image.
    /// </summary>
    public static Color[,] DrawTriangle(Color[,] image, Color triangleColor, Pixel pa, Pixel pb, Pixel pc)
    {
        Pixel p1 = new Pixel(0,0);
        Pixel p2 = new Pixel(0,0);
        Pixel p3 = new Pixel(0,0);
        // sort pixel
        if (pa.x <= pc.x && pb.x <= pc.x)
        {
            if(pa.x < pb.x)
            {
                p1 = pa;
                p2 = pb;
                p3 = pc;
            }
            else
            {
                p1 = pb;
                p2 = pa;
                p3 = pc;
            }
        }
        else if (pa.x <= pb.x && pc.x <= pb.x)
        {
            if (pa.x < pc.x)
            {
                p1 = pa;
                p2 = pc;
                p3 = pb;
            }
            else
            {
                p1 = pc;
                p2 = pa;
                p3 = pb;

            }
        }
        else if(pb.x < pa.x && pc.x < pa.x)
        {
            if (pb.x < pc.x)
            {
                p1 = pb;
                p2 = pc;
                p3 = pa;
            }
            else
            {
                p1 = pc;
                p2 = pb;
                p3 = pa;

            }
        }
        int sy1, sy2, sy3;
        // Columns from p1.x up to p2.x lie between edges p1-p2 and p1-p3; each column is filled
        // from the lower to the higher edge y, inclusive.
        for (int x = p1.x; x < p2.x; x++)
        {
            sy1 = L_ab(x, p1, p2);
            sy2 = L_ab(x, p1, p3);
            if (sy1 <= sy2)
            {
                for (int y = sy1; y <= sy2; y++)
                {
                    image[y, x] = triangleColor;
                }
            }
            else
            {
                for (int y = sy2; y <= sy1; y++)
                {
                    image[y, x] = triangleColor;
                }
            }
        }
        // Columns from p2.x up to p3.x lie between the long edge and edge p2-p3; the column at
        // p3.x itself is not filled.
        for (int x = p2.x; x < p3.x; x++)
        {
            sy2 = L_ab(x, p1, p3);
            sy3 = L_ab(x, p2, p3);
            if (sy2 <= sy3)
            {
                for (int y = sy2; y <= sy3; y++)
                {
                    image[y, x] = triangleColor;
                }
            }
            else
            {
                for (int y = sy3; y <= sy2; y++)
                {
                    image[y, x] = triangleColor;
                }
            }
        }
        return image;
    }

    // line equation of 2 pixel 
    private static int L_ab(int x, Pixel pa, Pixel pb)
    {
        if(pa.x != pb.x)
        {
            float slint = (float)(pb.y - pa.y) / (float)(pb.x - pa.x);
            float intercept = (float)pa.y - slint * (float)pa.x;
            return Mathf.RoundToInt(slint * x + intercept);
        }
        // Vertical segments yield 0; the fill loops only call this with x ranges that are empty
        // when the endpoints share an x.
        return 0;
    }

}
