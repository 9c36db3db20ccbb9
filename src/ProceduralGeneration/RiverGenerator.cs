/*
 * Carves rivers into a square height map: the map becomes a binary image, the edge of its white
 * (island) region is traced, and mouths are picked at even steps along that coast list. From each
 * mouth a river grows breadth-first through a queue of RiverNodes, each a randomly turned hop onto
 * level or higher ground joined to its parent by a quadratic Bezier curve, sometimes with a
 * branch. A gray expansion mask shared by all rivers, plus the red pixels already drawn into the
 * island image, keep later rivers off earlier ones. The river pixels are then softened into a 0 to
 * 1 mask that AdjustIslandHeight subtracts from the heights. Randomness is reseeded from pixel
 * coordinates, so the same map and settings reproduce the same rivers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ProceduralGeneration
{
    public static class RiverGenerator 
    {
        public static Color[] CreateRiver(Color[] colorMap, RiverSettings riverSettings, int resolution)
        {
            // transform the 1d color map to 2d color map
            Color[,] map2D = ImageUtility.Convert1Dto2DColorArray(colorMap, resolution);

            // Get the binary outmap
            Color[,] binaryMap = ImageUtility.GetBinaryImage2D(map2D, resolution);

            // out image of the process
            Color[,] outImage = new Color[resolution, resolution];
            // new Color[,] starts as (0,0,0,0), which is not equal to Color.black because the
            // alpha differs, and later steps all compare against Color.black, so this fill is
            // required.
            for(int i=0; i<resolution; i++)
            {
                for(int j=0; j<resolution; j++)
                {
                    outImage[i, j] = Color.black;
                }
            }
            // identify the contours of the island
            List<Pixel> contourPixels = new List<Pixel>();
            List<int> riverMouthIndex = new List<int>();
            // The helpers below mutate this same instance and return it, so the reassignments only
            // pass the reference along.
            IslandData islandData = new IslandData(outImage, contourPixels, riverMouthIndex);

            // The contour is traced on the mask grown by one pixel, and the same grown mask is
            // what node placement later tests against.
            binaryMap = ImageUtility.DilateColorMap(binaryMap, resolution, 1);
            islandData = FindContours(islandData, binaryMap, resolution);
            
            // find all the possible initial river mouth
            islandData = GetInitRiverMouth(islandData, riverSettings.riverMouthCount);

            // set the expansion on the boundary of the island for better draw of rivers and sea waves.
            int expandWidth = 3;
            // The white contour spreads into rings colored 0.01, 0.013921 and 0.017842; none is
            // black, so CheckAvailability rejects nodes in a band about three pixels wide on both
            // sides of the coast.
            Color currentContourColor = Color.white;
            Color replaceColor = new Color(0.01f, 0.01f, 0.01f);
            islandData = GetExpandedIslandBoundary(islandData, expandWidth, currentContourColor, replaceColor, resolution);


            // init the river image
            Color[,] riverExpansion = new Color[resolution, resolution];
            // Stays black except for the gray triangles AddRiverExpansion adds, and is not reset
            // between rivers, so each river avoids all earlier ones; riverImage stays unset until
            // InitRiverNodes fills it.
            for(int i=0; i<resolution; i++)
            {
                for(int j=0; j<resolution; j++)
                {
                    riverExpansion[i, j] = Color.black;
                }
            }
            RiverData riverData = new RiverData(riverExpansion);
            
            // create the river nodes
            riverData = InitRiverNodes(riverData, islandData, riverSettings, binaryMap, map2D, resolution);

            // make the river binary map  (color 0 means no river, any other colors mean river.)
            var outRiverMap = SmoothPixelatedCurve(riverData.riverImage, resolution);

            return ImageUtility.FlattenColorArray(outRiverMap, resolution); 

        }

        /// <summary>
        /// Lowers heights in place under the river mask, scaled by its red value: with
        /// riverBedDepth 0.08 a full river pixel drops 0.08 and a 0.7 edge pixel drops 0.056.
        /// riverMap must be at least as long as colorMap.
        /// </summary>
        public static Color[] AdjustIslandHeight(Color[] colorMap, Color[] riverMap, RiverSettings riverSettings, int resolution)
        {
            Color threshold = new Color(0.001f, 0.001f, 0.001f);
            for (int i = 0; i < colorMap.Length; i++)
            {
                if (riverMap[i] != Color.black)
                {
                    // Pixels that are exactly black in the height map are left untouched even
                    // under a river.
                    if(colorMap[i] == Color.black)
                    {
                        continue;
                    }
                    
                    float factor = riverMap[i].r;
                    float heightDecrease = riverSettings.riverBedDepth * factor;
                    Color newColor = colorMap[i] - new Color(heightDecrease, heightDecrease, heightDecrease);
                    // Clamping to 0.001 instead of zero keeps a deep cut from turning pure black:
                    // 0.03 minus 0.08 gives -0.05, stored as 0.001.
                    if (newColor.r < threshold.r)
                    {
                        newColor = threshold;
                    }
                    colorMap[i] = newColor;
                }

            }
            return colorMap;
        }

        #region private

        /// <summary>
        /// get contour pixels
        /// </summary>
        /// <param name="binaryMap"></param>
        /// <returns></returns>
        public static IslandData FindContours(IslandData islandData, Color[,] binaryMap, int resolution)
        {
            for(int x = 0; x < resolution; x++)
            {
                for(int y = 0; y < resolution; y++)
                {
                    if (binaryMap[x, y] == Color.white)
                    {
                        // x walks the first array index (row) and y the second, so Pixel(y, x)
                        // keeps the [pixel.y, pixel.x] indexing used everywhere else.
                        Pixel nextPixel = new Pixel(y, x);
                        int numBlack = ImageUtility.GetAdjacentPixels(binaryMap, resolution, nextPixel, Color.black).Count;
                        // A white pixel with any black neighbor is an edge pixel; pixels are
                        // collected in row-by-row scan order, not in order along the outline.
                        if (numBlack > 0)
                        {
                            islandData.outImage[nextPixel.y, nextPixel.x] = Color.white;
                            islandData.contourPixels.Add(nextPixel);
                        }
                    }
                }
            }
  
            return islandData;
        }

        /// <summary>
        /// find all the init river mouth
        /// </summary>
        /// <param name="islandData"></param>
        /// <param name="riverMouthCount"></param>
        /// <returns></returns>
        public static IslandData GetInitRiverMouth(IslandData islandData, int riverMouthCount)
        {
            if (riverMouthCount == 0)
            {
                return islandData;
            }

            // Spacing between mouths in contour order; 200 contour pixels and 5 rivers gives 40.
            // Kept at least one, so more rivers than contour pixels marks every contour pixel.
            int interval = Mathf.Max(1, islandData.contourPixels.Count/ riverMouthCount);
            // This sort reorders contourPixels for every later user: mouth indices and the
            // neighbor lookup in GetRiverMouthNormalVector refer to this x-sorted order, not to
            // the path along the outline.
            islandData.contourPixels.Sort(delegate (Pixel p1, Pixel p2) { return p1.x.CompareTo(p2.x); });
            // With counter starting at 1 the picked indices are interval-1, 2*interval-1 and so
            // on, e.g. 39, 79, 119, 159, 199. Integer division can yield more mouths than asked:
            // 14 pixels and 5 rivers give interval 2 and 7 mouths.
            int counter = 1;
            for (int i = 0; i < islandData.contourPixels.Count; i++)
            {
                if (counter % interval == 0)
                {
                    islandData.riverMouthIndex.Add(i);
                }
                counter++;
            }

            return islandData;
        }


        /// <summary>
        /// Each pass recolors the black neighbors of the previous ring's color, then makes the next
        /// ring one step brighter.
        /// </summary>
        public static IslandData GetExpandedIslandBoundary(IslandData islandData, 
            int boundaryWidth, Color currentContourColor, Color replaceColor, int resolution)
        {
            for(int i=0; i<boundaryWidth; i++)
            {
                for(int row=0; row<resolution; row++)
                {
                    for(int column=0; column<resolution; column++)
                    {
                        // Only the previous ring's color spreads, and pixels recolored in this
                        // pass carry the new color, so each pass adds exactly one ring.
                        if (islandData.outImage[row, column] == currentContourColor)
                        {
                            Pixel currentPixel = new Pixel(column, row);
                            List<Pixel> adjBlackPixels = ImageUtility.GetAdjacentPixels(islandData.outImage, resolution, currentPixel, Color.black);
                            if (adjBlackPixels.Count > 0)
                            {
                                foreach (Pixel p in adjBlackPixels)
                                {
                                    islandData.outImage[p.y, p.x] = replaceColor;
                                }
                            }

                        }
                    }
                }

                // set for next loop
                currentContourColor = replaceColor;
                // Each ring is 0.003921 brighter than the last, so rings stay distinct under Color
                // equality and none returns to black.
                float colorValue = replaceColor.r + 0.003921f;
                replaceColor = new Color(colorValue, colorValue, colorValue);
            }
            return islandData;
        }

        /// <summary>
        /// To create the river
        /// </summary>
        /// <param name="riverData"></param>
        /// <param name="islandData"></param>
        /// <param name="riverSettings"></param>
        /// <param name="binaryMap"></param>
        /// <param name="colorMap2D"></param>
        /// <param name="resolution"></param>
        /// <returns></returns>
        private static RiverData InitRiverNodes(RiverData riverData, IslandData islandData, RiverSettings riverSettings, Color[,] binaryMap, Color[,] colorMap2D, int resolution)
        {

            // Cap on placement attempts per node, used separately for the main step and for a
            // branch.
            int maxIterations = 100;

            // First in, first out: nodes are expanded in the order they were added, so a river
            // alternates between its main line and its branches.
            Queue<RiverNode> riverNodes = new Queue<RiverNode>();

            List<BezierCurve> bezierCurves = new List<BezierCurve>();

            // Each mouth index selects a pixel from the x-sorted contour list.
            foreach (int index in islandData.riverMouthIndex)
            {
                // new river --> set a river source
                riverNodes.Clear();
                // Curves are collected per river so DrawBezierCurve can judge each river's length
                // on its own.
                bezierCurves.Clear();
                Pixel riverMouth = islandData.contourPixels[index];
                int[] riverMouthDirection = GetRiverMouthNormalVector(index, islandData, binaryMap);
                RiverNode startNode = new RiverNode(riverMouth, riverMouthDirection, 0);
                riverNodes.Enqueue(startNode);
                // Seeding from x+y makes each river reproducible, and mouths with equal x+y share
                // their starting seed; Random.InitState resets UnityEngine.Random's global state
                // for every caller.
                int seed = riverMouth.x+riverMouth.y;
                Random.InitState(seed);
                // The int overload excludes the upper bound, so (4,9) gives 4 to 8 steps. Each
                // step expands one node and can add up to two curves.
                int maxNodesInRiver = Random.Range(riverSettings.rangeRiverNode.x, riverSettings.rangeRiverNode.y);
                for (int i = 0; i < maxNodesInRiver; i++)
                {
                    if (riverNodes.Count == 0)
                    {
                        // The queue empties when every queued node failed to place a child.
                        break;
                    }

                    RiverNode currentNode = riverNodes.Dequeue();
                    // if there is a availble node
                    int counter = 0;
                    for (int iterationCount = 0; iterationCount < maxIterations; iterationCount++)
                    {
                        // The seed moves on for every attempt so each retry draws a new angle.
                        seed = seed + 321;
                        // A {0,0} direction, which GetRiverMouthNormalVector returns when neither
                        // side of the mouth is white, ends the attempts for this node at once.
                        if (currentNode.direction[0] == 0 && currentNode.direction[1] == 0)
                        {
                            break;
                        }

                        // get a new node and new direction
                        RiverNode newNode = GetNodeFromRiverDirection(currentNode.pixel, currentNode.direction,
                            riverSettings.riverEdgeDistance, currentNode.concaveCoeff+1, seed);
                        // check if it is availabe

                        if (CheckAvailability(newNode.pixel, currentNode.pixel, islandData.outImage, binaryMap, riverData.riverExpansion, colorMap2D, resolution))
                        {
                            // Reseeding with the attempt's seed ties the curvature to that
                            // attempt's angle.
                            Random.InitState(seed);
                            // Int overload, so the curvature is a whole number in [x, y), e.g. 2
                            // to 4 for (2,5).
                            Pixel controlPixel = GetControlPointOfBezierCurve(Random.Range(riverSettings.rangeRiverCurvature.x, riverSettings.rangeRiverCurvature.y), currentNode, newNode);
                            List<Pixel> bezierPixels = GetBezierCurve(currentNode.pixel, newNode.pixel, controlPixel, colorMap2D, riverSettings, resolution);
                            // A curve rejected for height is dropped and another angle is tried;
                            // counter is still 0, so the attempts continue.
                            if (bezierPixels == null)
                            {
                                continue;
                            }
                            bezierCurves.Add(new BezierCurve(bezierPixels));

                            // register the new node into the exploring queue.
                            riverNodes.Enqueue(newNode);

                            // register the expansion area of this new node in case it overlaps other rivers.
                            riverData.riverExpansion = AddRiverExpansion(riverData.riverExpansion, newNode.pixel, currentNode.pixel, controlPixel, resolution);
                            // counter counts segments placed from this node: one main step and at
                            // most one branch.
                            counter++;


                            // add some branch.
                            seed =seed+ 42;
                            Random.InitState(seed);
                            // With riverBranchPossibility 0.8 the draws 0 to 79 pass, i.e. 80 of
                            // 100.
                            int branchPossibility = Random.Range(0, 100);
                            // i != 0 keeps the first node expanded, the mouth, from branching.
                            if (i != 0 && branchPossibility < riverSettings.riverBranchPossibility * 100)
                            {
                                for (int iterationBanchCount = 0; iterationBanchCount < maxIterations; iterationBanchCount++)
                                {
                                    // get a new node and new direction
                                    seed = seed + 321;
                                    // Branches aim along the mouth's inward direction, not the
                                    // parent's, and keep the parent's concaveCoeff, so they bulge
                                    // to the opposite side from the main step placed from the same
                                    // node.
                                    RiverNode newBranchNode = GetNodeFromRiverDirection(currentNode.pixel, riverMouthDirection,
                                        riverSettings.riverEdgeDistance, currentNode.concaveCoeff, seed);
                                    // check if it is availabe
                                    if (CheckAvailability(newBranchNode.pixel, currentNode.pixel, islandData.outImage, binaryMap, riverData.riverExpansion, colorMap2D, resolution))
                                    {
                                        Vector2 v1 = new Vector2(newNode.pixel.x - currentNode.pixel.x, newNode.pixel.y - currentNode.pixel.y);
                                        Vector2 v2 = new Vector2(newBranchNode.pixel.x - currentNode.pixel.x, newBranchNode.pixel.y - currentNode.pixel.y);
                                        // A branch must leave the main step at an angle of at
                                        // least 30 degrees; a closer candidate just uses up an
                                        // attempt.
                                        if (Vector2.Angle(v1, v2) >= 30f)
                                        {
                                            Random.InitState(seed);
                                            controlPixel = GetControlPointOfBezierCurve(Random.Range(riverSettings.rangeRiverCurvature.x, riverSettings.rangeRiverCurvature.y), currentNode, newBranchNode);
                                            bezierPixels = GetBezierCurve(currentNode.pixel, newBranchNode.pixel, controlPixel, colorMap2D, riverSettings, resolution);
                                            if (bezierPixels == null)
                                            {
                                                // continue skips the counter check below, so the
                                                // next branch attempt runs.
                                                continue;
                                            }
                                            bezierCurves.Add(new BezierCurve(bezierPixels));

                                            // register the new node into the exploring queue.
                                            riverNodes.Enqueue(newBranchNode);

                                            // register the expansion area of this new node in case it overlaps other rivers.
                                            riverData.riverExpansion = AddRiverExpansion(riverData.riverExpansion, newBranchNode.pixel, currentNode.pixel, controlPixel, resolution);
                                            counter++;
                                        }

                                    }

                                    // counter reaches 2 once both the main step and a branch
                                    // exist.
                                    if (counter >= 2)
                                    {
                                        break;
                                    }
                                }

                            }

                        }


                        // One successful main step ends the attempts for this node, whether or not
                        // a branch was found; if all 100 attempts fail the node yields no child.
                        if (counter >= 1)
                        {
                            break;
                        }

                    }
                }
                // draw the curve
                islandData.outImage = DrawBezierCurve(bezierCurves, islandData.outImage, riverSettings);
            }

            // Only pixels painted exactly riverNodeColor become white; contour, rings and
            // everything else become black.
            Color[,] outRiverMap = new Color[resolution, resolution];
            for (int row = 0; row < resolution; row++)
            {
                for (int column = 0; column < resolution; column++)
                {
                    outRiverMap[row, column] = islandData.outImage[row, column] == riverSettings.riverNodeColor ? Color.white : Color.black;
                }
            }
            riverData.riverImage = outRiverMap;
            return riverData;

        }
        #region smooth line

        /// <summary>
        /// River pixels stay 1, their edge neighbors get 0.7 and their diagonal neighbors 0.3,
        /// summed where they overlap and capped at white.
        /// </summary>
        private static Color[,] SmoothPixelatedCurve(Color[,] riverImage, int resolution)
        {
            Color[,] smoothImage = new Color[resolution, resolution];
            // Filled with Color.black for the same alpha reason as in CreateRiver.
            for (int i = 0; i < resolution; i++)
            {
                for (int j = 0; j < resolution; j++)
                {
                    smoothImage[i, j] = Color.black;
                }
            }
            // Each added color also carries alpha 1, so summed alphas go above 1 and are capped in
            // the second pass.
            float alpha = 1.0f;
            for (int row=0; row<resolution; row++)
            {
                for(int column=0; column<resolution; column++)
                {
                    if(riverImage[row, column] == Color.black)
                    {
                        continue;
                    }

                    if (riverImage[row, column] == Color.white)
                    {
                        // A river pixel that already took glow from an earlier neighbor is
                        // skipped: in a horizontal run the second pixel holds 0.7 from the first,
                        // so only alternate pixels spread. Skipped pixels are set back to white
                        // below.
                        if (smoothImage[row, column] != Color.black)
                        {
                            continue;
                        }

                        smoothImage[row, column] = Color.white;
                        // set the surrounding pixels
                        float val = 0.7f;
                        Color adj1 = new Color(val, val, val, alpha);
                        // Neighbor writes have no bounds check, so every white pixel must lie at
                        // least one pixel inside the image border.
                        smoothImage[row, column+1] += adj1;
                        smoothImage[row, column-1] += adj1;
                        smoothImage[row+1, column] += adj1;
                        smoothImage[row-1, column] += adj1;

                        // set the diagonal pixels
                        val = 0.3f;
                        Color adj2 = new Color(val, val, val, alpha);
                        smoothImage[row + 1, column+1] += adj2;
                        smoothImage[row - 1, column-1] += adj2;
                        smoothImage[row + 1, column-1] += adj2;
                        smoothImage[row - 1, column+1] += adj2;
                    }
                }
            }

            for(int i=0; i<resolution; i++)
            {
                for(int j=0; j<resolution; j++)
                {
                    // Overlaps: 0.7 + 0.7 = 1.4 is capped to white, while 0.7 + 0.3 = 1.0 is kept
                    // as it is.
                    if (smoothImage[i, j].r > 1.0f)
                    {
                        smoothImage[i, j] = Color.white;
                    }

                    if (smoothImage[i, j].a > 1.0f)
                    {
                        smoothImage[i, j].a = alpha;
                    }

                    // Restores the river pixels skipped in the first pass to full white.
                    if (riverImage[i, j] == Color.white && smoothImage[i,j] != Color.black)
                    {
                        smoothImage[i, j] = Color.white;
                    }
                }
            }
            return smoothImage;
        }

        #endregion

        /// <summary>
        /// get the first vector: normal angle of the tangent line of the the contour at the current pixel
        /// </summary>
        /// <param name="r"></param>
        /// <param name="islandData"></param>
        /// <param name="binaryMap"></param>
        /// <returns></returns>
        private static int[] GetRiverMouthNormalVector(int r, IslandData islandData, Color[,] binaryMap)
        {
            int resolution = binaryMap.GetLength(0);
            Pixel p0 = islandData.contourPixels[r];

            // get normal angle of the tangent line of the the contour at the current pixel
            int q = r >= 2 ? r - 2 : Mathf.Min(r + 2, islandData.contourPixels.Count - 1);
            Pixel p1 = islandData.contourPixels[q];
            Pixel p2 = islandData.contourPixels[r];
            // Ordering the pair left to right makes dx non-negative; both perpendiculars are tried
            // anyway, so this only decides which side is tried first.
            if (p2.x < p1.x)
            {
                p2 = islandData.contourPixels[q];
                p1 = islandData.contourPixels[r];
            }
            int dx = p2.x - p1.x;
            int dy = p2.y - p1.y;
            double distance = Mathf.Sqrt(dx * dx + dy * dy);
            // Scales the tangent to about 3 pixels: dx=4, dy=3 gives distance 5, and 2.4 and 1.8
            // round to (2, 2).
            dx = Mathf.RoundToInt((float)(dx*3/distance));
            dy = Mathf.RoundToInt((float)(dy*3/distance));
            // The two perpendiculars (-dy, dx) and (dy, -dx), e.g. (-2, 2) and (2, -2).
            int[,] relativePixelSpots = { { -dy, dx }, { dy, -dx } };
            Pixel[] roughSpots = new Pixel[2];
            for (int i = 0; i < 2; i++)
            {
                roughSpots[i] = new Pixel(p0.x + relativePixelSpots[i, 0], p0.y + relativePixelSpots[i, 1]);
            }

            int[] startNormalDirection = new int[2];
            // The first perpendicular that lands inside the map on white in the dilated mask
            // becomes the inward direction; if neither does, {0,0} is returned.
            for (int i = 0; i < 2; i++)
            {
                if (ImageUtility.CheckBoundary(roughSpots[i].x, roughSpots[i].y, resolution) && binaryMap[roughSpots[i].y, roughSpots[i].x] == Color.white)
                {
                    startNormalDirection[0] = relativePixelSpots[i, 0];
                    startNormalDirection[1] = relativePixelSpots[i, 1];
                    break;
                }
            }

            return startNormalDirection;
        }

        /// <summary>
        /// Rotates direction by a seeded random angle and rescales it to length distance; the new
        /// pixel keeps that offset as its own direction.
        /// </summary>
        public static RiverNode GetNodeFromRiverDirection(Pixel p, int[] direction, int distance, int concaveCoeff, int seed)
        {
            Random.InitState(seed);
            // throw the dice to get a new node.
            int angleLimit = 80;
            // Int overload, so the angle runs from -80 to 79 degrees.
            int angle = Random.Range(-angleLimit, angleLimit);
            // Example: direction (2,2), distance 6, angle 0 gives coeff 6/2.83, about 2.12, and
            // the offset (4,4).
            float coeff = distance / Mathf.Sqrt(direction[0] * direction[0] + direction[1] * direction[1]);
            int[] newDirection =
                {Mathf.RoundToInt(
                        (direction[0]*Mathf.Cos(angle*Mathf.Deg2Rad)
                        -direction[1]*Mathf.Sin(angle*Mathf.Deg2Rad))
                        *coeff),
                Mathf.RoundToInt(
                        (direction[0]*Mathf.Sin(angle*Mathf.Deg2Rad)
                        +direction[1]*Mathf.Cos(angle*Mathf.Deg2Rad))
                        *coeff)
                };
            return new RiverNode(new Pixel(p.x + newDirection[0], p.y + newDirection[1]), newDirection, concaveCoeff);
        }

        /// <summary>
        /// if this point is available at current bezier curve expansion radius.
        /// </summary>
        /// <param name="newPixel"></param>
        /// <param name="outImage"></param>
        /// <param name="binaryMap"></param>
        /// <returns></returns>
        public static bool CheckAvailability(Pixel newPixel, Pixel currentPixel, Color[,] outImage, 
            Color[,] binaryMap, Color[,] riverExpansion, Color[,] colorMap2D, int resolution)
        {
            // 1. in the image boundary
            // 2. in the binary map
            // 3. not overlap other rivers
            // 3. incline to the lower land
            return ImageUtility.CheckBoundary(newPixel.x, newPixel.y, resolution) 
                && binaryMap[newPixel.y, newPixel.x] == Color.white 
                && outImage[newPixel.y, newPixel.x] == Color.black 
                && CheckRiverExpansion(newPixel, currentPixel, riverExpansion) 
                && (colorMap2D[newPixel.y, newPixel.x].r >= colorMap2D[currentPixel.y, currentPixel.x].r);
        }

        /// <summary>
        /// check if this area has been occupied by other rivers
        /// </summary>
        /// <param name="newPixel"></param>
        /// <param name="currentPixel"></param>
        /// <param name="riverExpansion"></param>
        /// <returns>false : overlap other river expansion area;  true: safe </returns>
        private static bool CheckRiverExpansion(Pixel newPixel, Pixel currentPixel, Color[,] riverExpansion)
        {
            // Reached only after CheckAvailability's boundary test; the 3x3 block around the new
            // pixel must hold no expansion gray.
            for(int dx=-1; dx<=1; dx++)
            {
                for(int dy=-1; dy <= 1; dy++)
                {
                    if (riverExpansion[newPixel.y+dy, newPixel.x+dx] != Color.black)
                    {
                        return false;
                    }
                }
            }

            // Then a box between the two pixels, moved one pixel off the current side and one past
            // the new side: current (10,10) to new (14,13) scans x 11..15 and y 11..14. When x is
            // equal, only column x-1 is scanned.
            int expansion = 1;
            for(int i = currentPixel.x< newPixel.x? currentPixel.x + expansion: newPixel.x - expansion, 
                maxX = currentPixel.x < newPixel.x ? newPixel.x + expansion : currentPixel.x - expansion; i <= maxX; i++)
            {
                for(int j = currentPixel.y < newPixel.y ? currentPixel.y + expansion : newPixel.y - expansion, 
                    maxY = currentPixel.y < newPixel.y ? newPixel.y + expansion : currentPixel.y - expansion; j <= maxY; j++)
                {
                    if (riverExpansion[j, i] != Color.black)
                    {
                        return false;
                    }
                }   
            }

            return true;
        }

        /// <summary>
        /// the control point for bezier curve
        /// </summary>
        /// <param name="na"></param>
        /// <param name="nb"></param>
        /// <returns></returns>
        public static Pixel GetControlPointOfBezierCurve(float distance, RiverNode na, RiverNode nb)
        {
            // Integer division truncates before the float assignment, so (10,10) and (14,13) give
            // the midpoint (12, 11).
            float cx = (na.pixel.x + nb.pixel.x) / 2;
            float cy = (na.pixel.y + nb.pixel.y) / 2;
            float cpx, cpy;


            // Even concaveCoeff bulges one way and odd the other; main steps add 1 each time, so
            // successive segments alternate sides.
            int sign = nb.concaveCoeff % 2 == 0 ? 1 : -1;
            if (na.pixel.y == nb.pixel.y)
            {
                cpx = cx;
                cpy = cy+ sign *distance;
            }else if(na.pixel.x == nb.pixel.x)
            {
                cpy = cy;
                cpx = cx+ sign * distance;
            }
            else
            {
                // Negated inverse of the segment's slope. Both branches below give the same
                // offset: sign times (1, |slope|), scaled to length distance.
                float slope = -(nb.pixel.x - na.pixel.x) / (float)(nb.pixel.y - na.pixel.y);
                if (slope > 0)
                {
                    cpx = cx  + sign*(distance * 1.0f / Mathf.Sqrt(1.0f + slope*slope));
                    cpy = cy  + sign*(distance * slope / Mathf.Sqrt(1.0f + slope * slope));
                }
                else
                {
                    cpx = cx + sign * (distance * 1.0f / Mathf.Sqrt(1.0f + slope * slope));
                    cpy = cy - sign * (distance * slope / Mathf.Sqrt(1.0f + slope * slope));
                }
            }

            // Example: (10,10) to (14,13), distance 3, odd concaveCoeff: slope -4/3, offset (-1.8,
            // -2.4), point (10.2, 8.6), truncated to (10, 8).
            return new Pixel((int)cpx, (int)cpy);

        }

        /// <summary>
        /// Samples 2 times riverEdgeDistance steps; returns null if any sample is more than
        /// compromiseHeight above the end point. Samples outside the map are skipped.
        /// </summary>
        public static List<Pixel> GetBezierCurve(Pixel pa, Pixel pb, Pixel pc, Color[,] colorMap2D, RiverSettings riverSettings, int resolution)
        {
            List<Pixel> p_4 = new List<Pixel>();
            // riverEdgeDistance 6 gives steps of 1/12; t accumulates in float, so float rounding
            // decides whether a sample at exactly t = 1 is taken.
            int num_ts = 2*riverSettings.riverEdgeDistance;
            float t = 0.0f;
            int p_x = 0;
            int p_y = 0;
            for (t = 0.0f; t <= 1.0f; t += 1.0f / num_ts)
            {
                // Quadratic Bezier (1-t)²·pa + 2t(1-t)·pc + t²·pb, truncated to int, so
                // neighboring samples can land on the same pixel.
                p_x = (int)((1 - t) * (1 - t) * pa.x + 2 * t * (1 - t) * pc.x + t * t * pb.x);
                p_y = (int)((1 - t) * (1 - t) * pa.y + 2 * t * (1 - t) * pc.y + t * t * pb.y);
                // Measured against pb, the new node, which CheckAvailability already requires to
                // be no lower than pa; the boundary test comes first so the array is indexed only
                // inside the map.
                if(ImageUtility.CheckBoundary(p_x, p_y, resolution) && colorMap2D[p_y, p_x].r- colorMap2D[pb.y, pb.x].r >= riverSettings.compromiseHeight)
                {
                    return null;
                }

                if (ImageUtility.CheckBoundary(p_x, p_y, resolution))
                {
                    p_4.Add(new Pixel(p_x, p_y));
                }
            }

            return p_4;
        }

        private static Color[,] AddRiverExpansion(Color[,] riverExpansion, Pixel newPixel, Pixel currentPixel, Pixel controlPixel, int resolution)
        {
            // A quadratic Bezier curve lies inside the triangle of its three points, so this gray
            // triangle covers the whole segment for CheckRiverExpansion.
            return ImageUtility.DrawTriangle(riverExpansion, Color.gray, newPixel, currentPixel, controlPixel);
        }

        private static Color[,] DrawBezierCurve(List<BezierCurve> bezierCurves, Color[,] outImage, RiverSettings riverSettings)
        {
            // Strictly greater: with minRiverNodeThreshold 4 a river needs 5 curves, branches
            // included; shorter rivers are not drawn, but their expansion triangles remain.
            if (bezierCurves.Count > riverSettings.minRiverNodeThreshold)
            {
                foreach(BezierCurve bezierCurve in bezierCurves)
                {
                    foreach(Pixel pixel in bezierCurve.curvePixels)
                    {
                        // Red pixels also stop later nodes landing here, because CheckAvailability
                        // requires a black outImage pixel.
                        outImage[pixel.y, pixel.x] = riverSettings.riverNodeColor;
                    }
                }
            }

            return outImage;
        }
        #endregion
    }
}
