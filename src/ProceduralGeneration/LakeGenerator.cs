/*
 * Finds enclosed lakes in a square heightmap and carves them into a colour map. ExtractLake
 * thresholds the heights, clears low ground connected to pixel (0,0) and all high ground, then
 * prunes thin or zero-height pixels, giving a white-on-black lake mask. InsertLake grows a ring of
 * slope pixels around that mask, lowers lake pixels to the bed depth, box-blurs the ring into the
 * nearby terrain and trims the mask's edge. Flat arrays are row-major (y * resolution + x) and
 * need resolution² entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ProceduralGeneration
{
    public static class LakeGenerator
    {
        /// <summary>
        /// Grey levels for non-lake and lake pixels in the masks; the ring and repaint steps
        /// compare red channels against them exactly.
        /// </summary>
        public static float blackColor = 0f;
        public static float whiteColor = 1f;

        public static Color[] ExtractLake(Color[] heightMap, LakeSettings lakeSettings, int resolution)
        {
            // Convert the heightmap to the binary
            var binaryMap = new float[resolution, resolution];
            for (var i = 0; i < resolution; i++)
            {
                for (var j = 0; j < resolution; j++)
                {
                    // 0 marks low ground at or below the threshold and 1 marks everything higher;
                    // i is the row and j is the column.
                    binaryMap[i, j] = heightMap[i * resolution + j].r <= lakeSettings.lakeHeightThreshold ? 0 : 1;
                }
            }

            // Identify the lake regions
            var pixelStatus = new bool[resolution, resolution];
            // true means the pixel is still a lake candidate; the passes below clear it.
            for (var i = 0; i < resolution; i++)
            {
                for (var j = 0; j < resolution; j++)
                {
                    pixelStatus[i, j] = true;
                }
            }

            var queue = new Queue<Pixel>();

            //8 Directional 
            var neighbors = new[]
            {
                new Pixel(-1, -1), new Pixel(-1, 0), new Pixel(-1, 1),
                new Pixel(0, -1),                    new Pixel(0, 1),
                new Pixel(1, -1),  new Pixel(1, 0),  new Pixel(1, 1)
            };

            // Identify the lake regions main-land
            for (var i = 0; i < resolution; i++)
            {
                for (var j = 0; j < resolution; j++)
                {
                    // Only pixel (0,0) can seed this fill, and only when it is low; low ground
                    // 8-connected to it is treated as outside water rather than lake. The queue is
                    // empty at every other pixel, so the while loop does its work once.
                    if (j == 0 && i == 0 && binaryMap[i, j] == 0)
                    {
                        pixelStatus[i, j] = false;
                        queue.Enqueue(new Pixel(j, i));
                    }

                    while (queue.Count > 0)
                    {
                        var currentPixel = queue.Dequeue();

                        foreach (var neighbor in neighbors)
                        {
                            var newX = currentPixel.x + neighbor.x;
                            var newY = currentPixel.y + neighbor.y;

                            if (CheckBoundary(newX, newY, resolution) && pixelStatus[newY, newX] &&
                                binaryMap[newY, newX] != 1)
                            {
                                pixelStatus[newY, newX] = false;
                                queue.Enqueue(new Pixel(newX, newY));
                            }
                        }
                    }
                }
            }

            // Identify the lake regions main-island
            for (var i = 0; i < resolution; i++)
            {
                for (var j = 0; j < resolution; j++)
                {
                    // Every high pixel is cleared here and floods its high neighbours, so after
                    // this pass only low pixels not connected to (0,0) remain true.
                    if (binaryMap[i, j] != 1)
                    {
                        continue;
                    }

                    pixelStatus[i, j] = false;
                    queue.Enqueue(new Pixel(j, i));

                    while (queue.Count > 0)
                    {
                        var currentPixel = queue.Dequeue();

                        foreach (var neighbor in neighbors)
                        {
                            var newX = currentPixel.x + neighbor.x;
                            var newY = currentPixel.y + neighbor.y;

                            if (CheckBoundary(newX, newY, resolution) && pixelStatus[newY, newX] &&
                                !(heightMap[newY * resolution + newX].r <= lakeSettings.lakeHeightThreshold))
                            {
                                pixelStatus[newY, newX] = false;
                                queue.Enqueue(new Pixel(newX, newY));
                            }
                        }
                    }
                }
            }

            // Geometry Correction
            for (var i = 0; i < resolution; i++)
            {
                for (var j = 0; j < resolution; j++)
                {
                    if (!pixelStatus[i, j]) continue;

                    // Neighbours are counted from the array while it is being edited, so pixels
                    // cleared earlier in the scan lower the counts of later pixels.
                    int count = 0;

                    for (int k = 0; k < neighbors.Length; k++)
                    {
                        var newX = j + neighbors[k].x;
                        var newY = i + neighbors[k].y;

                        if (CheckBoundary(newX, newY, resolution) && pixelStatus[newY, newX])
                        {
                            count++;
                        }
                    }
                    // Fewer than four surviving neighbours removes the pixel: a lone pixel counts
                    // 0, and a line one pixel wide counts at most 2.
                    if(count < 4) {
                        pixelStatus[i, j] = false;
                    }
                    // Pixels with a height of exactly 0 are never lake.
                    if(heightMap[i * resolution + j].r == 0)
                    {
                        pixelStatus[i, j] = false;
                    }
                }
            }

            // Convert binary lake map to color array
            var lakeColors = new Color[resolution * resolution];
            for (var i = 0; i < resolution * resolution; i++)
            {
                // i / resolution is the row and i % resolution is the column, matching the input
                // layout.
                lakeColors[i] = pixelStatus[i / resolution, i % resolution] ? Color.white : Color.black;
            }

            return lakeColors;
        }

        public static Color[][] InsertLake(Color[] colorMap, Color[] lakeMap, LakeSettings lakeSettings, int resolution)
        {
            // A 2D copy for the ring search; Color is a struct, so growing the lake in the copy
            // leaves lakeMap unchanged.
            var lakeMapToCol = Convert1Dto2DColorArray(lakeMap, resolution);
            var ringWidth = lakeSettings.lakeSlopeWidth;
            // Holds the lake's edge pixels plus one ring further out for each extra step of width,
            // and can list the same pixel more than once.
            var borderList = ComputeLakeBorderRing(lakeMapToCol, ringWidth, resolution, whiteColor, blackColor);

            for (int i = 0; i < resolution; i++)
            {
                for (int j = 0; j < resolution; j++)
                {
                    // Lake pixels drop to the bed depth before the blur, so the slope blends from
                    // the bed into the surrounding terrain.
                    if (lakeMap[i * resolution + j] == Color.white)
                    {
                        colorMap[i * resolution + j] = new Color(lakeSettings.lakeBedDepth, lakeSettings.lakeBedDepth,
                            lakeSettings.lakeBedDepth);
                    }
                }
            }

            var kernel = new int[,]
            {
                { 1, 1, 1 },
                { 1, 1, 1 },
                { 1, 1, 1 }
            };
            var divisor = 9;

            // A 3×3 box blur over the ring that reads values already blurred earlier in the list.
            // Out-of-bounds cells add nothing while the divisor stays 9, so edge pixels come out
            // darker: a corner with four in-bounds values of 0.5 gives 2/9 ≈ 0.22. A pixel listed
            // twice is blurred twice.
            foreach (var p in borderList)
            {
                float value = 0;
                for (int i = -1; i <= 1; i++)
                {
                    for (int j = -1; j <= 1; j++)
                    {
                        if (CheckBoundary(p.x + j, p.y + i, resolution))
                        {
                            value += colorMap[(p.y + i) * resolution + (p.x + j)].r * kernel[i + 1, j + 1];
                        }
                    }
                }

                value /= divisor;
                // Pixels that are exactly black keep their value.
                if (colorMap[p.y * resolution + p.x].r != blackColor)
                {
                    colorMap[p.y * resolution + p.x] = new Color(value, value, value);
                }
            }

            // Only ring pixels that were white in the mask (the lake's edge) turn black, so the
            // mask loses one ring; colorMap and lakeMap are both edited in place.
            lakeMap = RepaintLakeBorder(lakeMap, resolution, borderList);

            return new[] { colorMap, lakeMap };
        }

        private static bool CheckBoundary(int x, int y, int resolution)
        {
            return x >= 0 && x < resolution && y >= 0 && y < resolution;
        }

        private static Color[,] Convert1Dto2DColorArray(Color[] colorMap, int resolution)
        {
            var colorMap2d = new Color[resolution, resolution];

            for (var i = 0; i < colorMap.Length; i++)
            {
                colorMap2d[i / resolution, i % resolution] = colorMap[i];
            }

            return colorMap2d;
        }

        /// <summary>
        /// Scans the 3×3 window, including p itself, and returns the pixels whose red channel
        /// exactly equals adjacentGrayLevel.
        /// </summary>
        private static List<Pixel> GetAdjacentPixels(Color[,] colorMap, int resolution, Pixel p,
            float adjacentGrayLevel)
        {
            var adjacentPixels = new List<Pixel>();
            for (var i = -1; i <= 1; i++)
            {
                for (var j = -1; j <= 1; j++)
                {
                    if (CheckBoundary(p.x + j, p.y + i, resolution) &&
                        colorMap[p.y + i, p.x + j].r == adjacentGrayLevel)
                    {
                        adjacentPixels.Add(new Pixel(p.x + j, p.y + i));
                    }
                }
            }

            return adjacentPixels;
        }

        /// <summary>
        /// Each pixel's window includes the pixel itself, so every pixel whose red equals bgColor
        /// is marked fgColor and every other pixel stays bgColor; for a two-level mask the result
        /// is its inverse.
        /// </summary>
        private static Color[,] FindLakeBorder(Color[,] inImage, int resolution, float fgColor, float bgColor)
        {
            var outImage = new Color[resolution, resolution];
            for (var i = 0; i < resolution; i++)
            {
                for (var j = 0; j < resolution; j++)
                {
                    outImage[i, j] = new Color(bgColor, bgColor, bgColor);
                }
            }

            for (var i = 0; i < resolution; i++)
            {
                for (var j = 0; j < resolution; j++)
                {
                    var adjacent = GetAdjacentPixels(inImage, resolution, new Pixel(j, i), bgColor);
                    if (adjacent.Count > 0)
                    {
                        foreach (var adjacentPixel in adjacent)
                        {
                            outImage[adjacentPixel.y, adjacentPixel.x] = new Color(fgColor, fgColor, fgColor);
                        }
                    }
                }
            }

            return outImage;
        }

        /// <summary>
        /// Each round inverts the mask; then, for every non-lake pixel, it adds the lake pixels in
        /// its 3×3 window to the list and turns that pixel into lake. This grows the lake outward
        /// by one pixel, so the next round collects the next ring out. A width of 0 returns an
        /// empty list.
        /// </summary>
        private static List<Pixel> ComputeLakeBorderRing(Color[,] colorMap, int borderWidth, int resolution,
            float fgColor, float bgColor)
        {
            var borderList = new List<Pixel>();
            for (var k = 0; k < borderWidth; k++)
            {
                var lakeBorder = FindLakeBorder(colorMap, resolution, fgColor, bgColor);
                for (var i = 0; i < resolution; i++)
                {
                    for (var j = 0; j < resolution; j++)
                    {
                        if (lakeBorder[i, j].r == fgColor)
                        {
                            var adjacent = GetAdjacentPixels(lakeBorder, resolution, new Pixel(j, i), bgColor);
                            foreach (var adjacentPixel in adjacent)
                            {
                                borderList.Add(adjacentPixel);
                                colorMap[i, j] = new Color(fgColor, fgColor, fgColor);
                            }
                        }
                    }
                }
            }

            return borderList;
        }

        /// <summary>
        /// Changes only pixels that are exactly white, editing lakeMap in place and returning the
        /// same array.
        /// </summary>
        public static Color[] RepaintLakeBorder(Color[] lakeMap, int resolution, List<Pixel> borderPixels)
        {
            foreach (var pixel in borderPixels)
            {
                if (lakeMap[pixel.y * resolution + pixel.x].r == whiteColor)
                {
                    lakeMap[pixel.y * resolution + pixel.x] =
                        new Color(blackColor, blackColor, blackColor);
                }
            }

            return lakeMap;
        }
    }
}
