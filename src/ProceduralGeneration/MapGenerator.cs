/*
 * Builds a square height map from a stack of shape filter layers and publishes the result through
 * UnityEvents. The work runs as a coroutine and takes one of two paths: a CPU path that folds
 * float grids together, or a GPU path that chains Color compute buffers through the merge, mask
 * and remap shaders. For colour submaps, the GPU result is post-processed further. River and lake
 * masks are extracted and packed into the green and blue channels, river depths are averaged
 * across short runs, and lake depth is flattened to one value. Callers may set inputMap or
 * inputColors before generating to feed the first layer, and arrayLength must match resolution
 * squared for every buffer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ProceduralGeneration.ShapeFilters;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Random = System.Random;

namespace ProceduralGeneration
{
    /// <summary>
    /// Because of this attribute OnEnable also runs in the editor, which is how a map gets
    /// generated without entering play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class MapGenerator : MonoBehaviour
    {
        /// <summary>
        /// DoGenerate fires these events: resolutionUpdated first, then either mapGenerated (CPU)
        /// or colorMapGenerated (GPU), then textureGenerated. The lake, river and lake-depth events
        /// fire only on the colour submap path.
        /// </summary>
        public MapEvent mapGenerated = new MapEvent();
        public Texture2DEvent textureGenerated = new Texture2DEvent();
        public ColorMapEvent colorMapGenerated = new ColorMapEvent();
        public ResolutionEvent resolutionUpdated = new ResolutionEvent();
        public LakeTexture2DEvent lakeTextureGenerated = new LakeTexture2DEvent();
        public RiverTexture2DEvent riverTextureGenerated = new RiverTexture2DEvent();
        public LakeDepthEvent lakeAverageDepthGenerated = new LakeDepthEvent();
        List<float> perSectionRiverWidth = new List<float>();

        public bool autoUpdate;
        /// <summary>
        /// Side length of the square map in pixels. FormerlySerializedAs keeps values saved under
        /// the old field name. A value of zero makes DoGenerate return without firing any event.
        /// </summary>
        [FormerlySerializedAs("width")] public int resolution;
        /// <summary>
        /// DoGenerate overwrites this, so a later parameterless Generate() repeats the last seed
        /// used.
        /// </summary>
        public int seed;
        public MapType mapType;
        public TerrainPart terrainPart;
        /// <summary>
        /// When set, a supplied inputMap or inputColors becomes the starting content and the first
        /// mask entry for the layer stack.
        /// </summary>
        public bool includeInputToMap;
        public ShapeSettings shapeSettings;
        public ComputeShader filterLayerComputeShader;
        public ComputeShader colorComputeShader;
        public ComputeShader remapComputeShader;
        


        /// <summary>
        /// CPU input indexed as [x, y]; it must be at least resolution by resolution because
        /// GenerateMapInternal reads every cell up to that size.
        /// </summary>
        private float[,] inputMap;
        private Color[] inputColors;
        /// <summary>
        /// White mask used by layers that have no mask of their own. Its length follows
        /// arrayLength, so it is dropped when resolution changes.
        /// </summary>
        private ComputeBuffer defaultMaskBuffer;
        /// <summary>
        /// Pixel count (resolution squared), used as the element count of every Color buffer and as
        /// the basis of each dispatch size.
        /// </summary>
        private int arrayLength;
        /// <summary>
        /// Stride of one Color element in a ComputeBuffer.
        /// </summary>
        private int bufferSize;
        public bool useComputeShader = false;

        public LakeSettings lakeSettings;
        public RiverSettings riverSettings;

        /// <summary>
        /// Per-pixel river and lake masks produced on the colour submap path. Their red channel
        /// marks membership and is later copied into the green and blue channels.
        /// </summary>
        Color[] lakeMap;
        Texture2D lakeTexture;
        Color[] riverMap;
        Texture2D riverTexture;
        Texture2D tempTexture;
        public int riverPixelWidth;

        /// <summary>
        /// Scratch state for the depth-averaging passes. These are fields, so their values carry
        /// between the scan loops in DoGenerate.
        /// </summary>
        private int riverWidthInPixel;
        private float averageRiverDepth;
        private float storedRiverDepth;
        private float lakePixelCount;
        private float storedLakeDepth;
        private float averageLakeDepth;
        private bool IsOnRiver;

        private void OnEnable()
        {
            // arrayLength is set here and refreshed before each GPU generation when resolution
            // has changed.
            arrayLength = resolution * resolution;
            bufferSize = sizeof(float) * 4; // struct Color consists of 4 floats, each of size 4 bytes

            // Generation is automatic on enable only in edit mode. In play mode, something else
            // must call Generate.
            if (!Application.isPlaying)
            {
                Generate();
            }
        }

        /// <summary>
        /// Only the cached white mask outlives a generation call. All other buffers are created and
        /// released inside GenerateColorMapInternal.
        /// </summary>
        private void OnDestroy()
        {
            if (defaultMaskBuffer != null)
            {
                defaultMaskBuffer.Release();
            }
        }

        public void Generate()
        {
            Generate(seed);
        }

        /// <summary>
        /// Runs as a coroutine, so it needs this component to be active. Results arrive through the
        /// events rather than as a return value.
        /// </summary>
        public void Generate(int seed)
        {
            StartCoroutine(DoGenerate(seed));
        }

        IEnumerator DoGenerate(int seed)
        {
            // A zero resolution would produce empty buffers and zero-sized dispatches, so
            // generation stops before any event fires.
            if (resolution == 0)
            {
                yield break;
            }

            this.seed = seed;

            resolutionUpdated.Invoke(resolution);

            // CPU path: the float grid and its texture are published, and none of the river or
            // lake processing runs.
            if (!useComputeShader)
            {
                float[,] map = GenerateMapInternal(seed);
                mapGenerated.Invoke(map);

                Texture2D mapTexture = map.MapToTexture2D();
                textureGenerated.Invoke(mapTexture);

                yield break;
            }

            // GPU Generation
            Color[] colorMap = GenerateColorMapInternal(seed);

            // Output comes back from the GPU and is passed through FillAlpha before anything else
            // reads it.
            colorMap = ImageUtility.FillAlpha(colorMap);
            // Yields once, so the expensive post-processing below resumes on a later coroutine
            // step.
            yield return null;

            // Only colour submaps get river and lake processing. Any other GPU map is published
            // straight after FillAlpha.
            if (mapType == MapType.Color && terrainPart == TerrainPart.Submap)
            {
                // The smoothed heights feed both extractors, so rivers and lakes are detected on
                // the blurred terrain.
                colorMap = ImageUtility.SmoothenColorMap(colorMap, resolution);

                //extract river map from the smoothened color map
                riverMap = RiverGenerator.CreateRiver(colorMap, riverSettings, resolution);

                //extract lake map from the smoothened color map, then smoothen it
                lakeMap = LakeGenerator.ExtractLake(colorMap, lakeSettings, resolution);
                lakeMap = ImageUtility.SmoothenColorMap(lakeMap, resolution);

                //convert color buffer map to texture 2d for editing
                lakeTexture = lakeMap.BufferToTexture2D(resolution);
                lakeTextureGenerated.Invoke(lakeTexture);

                riverTexture = riverMap.BufferToTexture2D(resolution);
                riverTextureGenerated.Invoke(riverTexture);

                // Packs everything into one map: red keeps height, green is river plus lake, and
                // blue is lake only. For example, a river pixel (river 1, lake 0) gets g = 1, b =
                // 0, while a lake pixel (river 0, lake 1) gets g = 1, b = 1. As a result, "g > 0
                // and b == 0" identifies pixels that are river but not lake.
                for (int i = 0; i < colorMap.Length; i++)
                {
                    colorMap[i].r = colorMap[i].r * 1;
                    colorMap[i].g = colorMap[i].g * 0f;
                    colorMap[i].b = colorMap[i].b * 0f;

                    colorMap[i].g = riverMap[i].r + lakeMap[i].r;
                    colorMap[i].b = lakeMap[i].r;
                }

                // Copied into a texture so the passes below can read and write with
                // GetPixel/SetPixel using (x, y) coordinates.
                tempTexture = colorMap.BufferToTexture2D(resolution);

                //River Width Alteration in Vertical Direction
                for (int j = 0; j < resolution; j++)
                {
                    riverWidthInPixel = 0;
                    storedRiverDepth = 0;
                    averageRiverDepth = 0;
                    for (int i = 0; i < resolution; i++)  {
                        //when riverwidth is not exceed the limit
                        if (riverWidthInPixel < 10){
                            //if tempTexture on the selected pixel has river map value and not has lake map value
                            if (tempTexture.GetPixel(j, i).g > 0 && tempTexture.GetPixel(j, i).b == 0){  
                                if (!IsOnRiver){IsOnRiver = true;}
                                storedRiverDepth += tempTexture.GetPixel(j, i).r;
                                riverWidthInPixel += 1;
                            }
                            else if (riverWidthInPixel > 0 && tempTexture.GetPixel(j, i).g == 0 && IsOnRiver)  {
                                IsOnRiver = false;
                                averageRiverDepth = storedRiverDepth / Mathf.Ceil(riverWidthInPixel );
                                for (int k = -1; k < riverWidthInPixel+1 ; k++)  {
                                    // Only red is replaced. Green, blue and alpha are read back
                                    // and kept, so the river and lake flags stay intact for later
                                    // passes.
                                    tempTexture.SetPixel(j, i - k, new Color( averageRiverDepth,
                                    tempTexture.GetPixel(j, i - k).g,
                                    tempTexture.GetPixel(j, i - k).b,
                                    tempTexture.GetPixel(j, i - k).a));
                                }
                                riverWidthInPixel = 0;
                                storedRiverDepth = 0;
                                averageRiverDepth = 0;
                            }
                        }
                    }
                }

                //River Width Alteration in Horizontal direction
                for (int i = 0; i < resolution; i++)   {
                    riverWidthInPixel = 0;
                    riverWidthInPixel = 0;
                    storedRiverDepth = 0;
                    averageRiverDepth = 0;
                    for (int j = 0; j < resolution; j++)  {
                        //when riverwidth is not exceed the limit
                        if (riverWidthInPixel < 10){
                            //if tempTexture on the selected pixel has river map value and not has lake map value
                            if (tempTexture.GetPixel(j, i).g > 0 && tempTexture.GetPixel(j, i).b == 0){  
                                if (!IsOnRiver) { IsOnRiver = true; }
                                storedRiverDepth += tempTexture.GetPixel(j,i).r;
                                riverWidthInPixel += 1;
                            }
                            else if (riverWidthInPixel > 0 && tempTexture.GetPixel(j,i).g == 0 && IsOnRiver)  {
                                IsOnRiver = false;
                                averageRiverDepth = storedRiverDepth / Mathf.Ceil(riverWidthInPixel);
                                for (int k = -1; k < riverWidthInPixel+1 ; k++) {
                                    // Writes columns j + 1 down to j - riverWidthInPixel: the run,
                                    // the pixel that ended it, and the one after it.
                                    tempTexture.SetPixel(j -k , i, new Color( averageRiverDepth,  tempTexture.GetPixel(j - k, i).g,
                                    tempTexture.GetPixel(j - k, i).b,
                                    tempTexture.GetPixel(j - k, i).a)); }
                                riverWidthInPixel = 0;
                                storedRiverDepth = 0;
                                averageRiverDepth = 0;
                            }
                        }
                    }
                }

                //set lake average depth
                //first count number of pixel on lake
                lakePixelCount = 0;
                storedLakeDepth = 0;
                averageLakeDepth = 0;

                for (int i = 0; i < resolution; i++){
                    for (int j = 0; j < resolution; j++){
                        if (tempTexture.GetPixel( i, j).b > 0){
                            lakePixelCount++;
                            storedLakeDepth += tempTexture.GetPixel(i, j).r;
                        }
                    }
                }

                //then calculate average of lake tile depth
                averageLakeDepth = storedLakeDepth / lakePixelCount;

                // Every lake pixel is set to the same depth, 85% of the mean. A mean of 0.4 gives
                // 0.34, which flattens the lake bed slightly below its average height.
                for (int i = 0; i < resolution; i++){
                    for (int j = 0; j < resolution; j++){
                        if (tempTexture.GetPixel(i, j).b > 0){
                            tempTexture.SetPixel(i, j, new Color( averageLakeDepth * 0.85f, //alter the depth of lake
                                tempTexture.GetPixel(i,j).g,
                                tempTexture.GetPixel(i, j).b,
                                tempTexture.GetPixel(i, j).a));}
                    }
                }

                // Listeners receive the unscaled mean, not the 0.85 value written into the
                // texture.
                lakeAverageDepthGenerated.Invoke(averageLakeDepth);

                //step 6 : apply texture 2d before convert back to buffer map
                tempTexture.Apply();

                //step 7 : convert texture 2d back to color buffer map
                for (int j = 0; j < resolution; j++){
                    for (int i = 0; i < resolution; i++){
                        int index = i + j * resolution;
                        colorMap[index] = tempTexture.GetPixel(i, j);
                    }
                }

                //step 8 : smooth generated color map then apply it back to lake and river map
                colorMap = ImageUtility.SmoothenColorMap(colorMap, resolution);

                for (int i = 0; i < colorMap.Length; i++)
                {    
                    colorMap[i].g = 0;
                    colorMap[i].b = 0;

                    colorMap[i].g = riverMap[i].r + lakeMap[i].r;
                    colorMap[i].b = lakeMap[i].r;

                    //if all of the layer is below sealevel, this was the edit for reverted color map gear box color bug
                    if (colorMap[i].r < (0.003f))
                    {

                        colorMap[i].r = 0;
                    }


                }
            }

            // Reached only by the GPU path. The CPU path has already published its result and
            // stopped.
            colorMapGenerated.Invoke(colorMap);


            Texture2D texture = colorMap.BufferToTexture2D(resolution);
            textureGenerated.Invoke(texture);

            yield break;
        }

        /// <summary>
        /// Synchronous CPU generation with the stored seed. It fires no events and does not change
        /// seed.
        /// </summary>
        public float[,] GetGenerateMap()
        {
            // in editor, this function will be called before game start, so size will be 0
            // In this case just return empty array
            if (resolution == 0 || resolution == 0) return new float[0, 0];
            return GenerateMapInternal(seed);
        }

        /// <summary>
        /// Folds the enabled layers into one grid, in order. Each layer is combined into the
        /// accumulated map by its operation, weighted by an optional mask, and optionally remapped
        /// to 0..1. Negative values are clamped to zero at the end.
        /// </summary>
        protected float[,] GenerateMapInternal(int seed)
        {
            float[,] map = new float[resolution, resolution];

            // The input is copied, not referenced, so the layer operations never modify inputMap
            // itself.
            if (includeInputToMap && inputMap != null)
            {
                for (int y = 0; y < resolution; y++)
                {
                    for (int x = 0; x < resolution; x++)
                    {
                        map[x, y] = inputMap[x, y];
                    }
                }
            }

            // With no layers, the result is the copied input or, without input, all zeros.
            if (shapeSettings == null || shapeSettings.shapeFilterLayers == null)
            {
                return map;
            }

            // Holds the input (when included) followed by each enabled layer's raw generated grid.
            // A layer's maskLayer index refers to positions in this list, so index 0 is the input
            // when one is included.
            var maskMaps = new List<float[,]>();

            if (includeInputToMap && inputMap != null) maskMaps.Add(map);

            // Each enabled layer draws one seed in [-9999, 9998], so the same seed and the same
            // enabled layers reproduce the map. Disabled layers draw nothing.
            Random rand = new Random(seed);

            for (int i = 0; i < shapeSettings.shapeFilterLayers.Length; i++)
            {
                ShapeFilterLayer l = shapeSettings.shapeFilterLayers[i];
                if (!l.enabled) continue;

                ShapeFilter shapeFilter = ShapeFilterFactory.CreateShapeFilter(l.shapeFilterType);

                float[,] input;

                // A layer's input is the previous layer's raw generated grid, not the accumulated
                // map. The first layer receives inputMap, or zeros when there is none.
                if (maskMaps.Count > 0) input = maskMaps[maskMaps.Count - 1];
                else input = inputMap ?? new float[resolution, resolution];

                float[,] generatedMap = shapeFilter.GenerateMap(input, l.shapeFilterSettings, rand.Next(-9999, 9999));

                // Input mode masks with this layer's input. Index mode uses an earlier entry if
                // the index is in range. Any other case gives no mask, meaning full weight.
                float[,] maskMap =
                    l.maskMode == LayerMaskMode.Input ? input :
                    (l.maskMode == LayerMaskMode.Index && l.maskLayer > -1 && l.maskLayer < maskMaps.Count) ? maskMaps[l.maskLayer] :
                    null;

                // The first layer, with nothing before it and no mask, replaces the map outright.
                // The clone keeps later in-place edits of map from changing the grid stored in
                // maskMaps.
                if (maskMaps.Count == 0 && maskMap == null)
                {
                    map = (float[,])generatedMap.Clone();
                }
                else
                {
                    for (int y = 0; y < resolution; y++)
                    {
                        for (int x = 0; x < resolution; x++)
                        {
                            // The mask value is rounded up to an integer. For example, 0.3 becomes
                            // 1, 0 stays 0, -0.5 becomes 0 and 1.2 becomes 2, so any positive mask
                            // enables a cell and values above 1 amplify it.
                            float currentMask = maskMap != null ? Mathf.CeilToInt(maskMap[x, y]) : 1f;

                            switch (l.operationType)
                            {
                                case OperationType.Override:
                                    {
                                        map[x, y] = generatedMap[x, y] * currentMask;
                                        break;
                                    }

                                case OperationType.Add:
                                    {
                                        map[x, y] += generatedMap[x, y] * currentMask;
                                        break;
                                    }

                                case OperationType.Minus:
                                    {
                                        map[x, y] -= generatedMap[x, y] * currentMask;
                                        break;
                                    }

                                case OperationType.Multiply:
                                    {
                                        map[x, y] *= generatedMap[x, y] * currentMask;
                                        break;
                                    }

                                case OperationType.Max:
                                    {
                                        map[x, y] = Mathf.Max(map[x, y], generatedMap[x, y] * currentMask);
                                        break;
                                    }

                                case OperationType.Average:
                                    {
                                        map[x, y] = (map[x, y] + (generatedMap[x, y] * currentMask)) / 2;
                                        break;
                                    }

                                default:
                                    // Any operation type without a case here aborts generation
                                    // with an exception.
                                    throw new NotImplementedException();
                            }
                        }
                    }
                }

                // The remap uses the accumulated map's own range. With min -0.2 and max 0.8, a
                // value of 0.3 becomes 0.5 / 1.0 = 0.5.
                if (l.remap01)
                {
                    float min = float.MaxValue;
                    float max = float.MinValue;

                    for (int y = 0; y < resolution; y++)
                    {
                        for (int x = 0; x < resolution; x++)
                        {
                            min = Mathf.Min(min, map[x, y]);
                            max = Mathf.Max(max, map[x, y]);
                        }
                    }

                    // A flat map (min equals max) is left as is, which avoids a division by zero.
                    if (min < max)
                    {
                        for (int y = 0; y < resolution; y++)
                        {
                            for (int x = 0; x < resolution; x++)
                            {
                                map[x, y] = (map[x, y] - min) / (max - min);
                            }
                        }
                    }
                }

                // The raw generated grid, not the combined map, becomes the next layer's input and
                // a possible mask.
                maskMaps.Add(generatedMap);
            }

            // Final clamp: any negative height left by Minus or the other operations becomes 0.
            for (int y = 0; y < resolution; y++)
            {
                for (int x = 0; x < resolution; x++)
                {
                    map[x, y] = Mathf.Max(map[x, y], 0);
                }
            }
            return map;
        }

        /// <summary>
        /// GPU counterpart of GenerateMapInternal. Each enabled layer's filter shader produces a
        /// buffer, MergeLayer combines it with the previous output under a mask, and an optional
        /// remap follows. The last output is read back to a Color array, and the per-call buffers
        /// are released.
        /// </summary>
        protected Color[] GenerateColorMapInternal(int seed)
        {
            // A resolution change invalidates the cached white mask, because its element count no
            // longer matches.
            if (arrayLength != resolution * resolution)
            {
                arrayLength = resolution * resolution;
                if (defaultMaskBuffer != null)
                {
                    defaultMaskBuffer.Release();
                    defaultMaskBuffer = null;
                }
            }

            if (shapeSettings == null || shapeSettings.shapeFilterLayers == null)
            {
                Color[] soloColors = new Color[arrayLength];

                // With no layers, inputColors is returned as the same array, not a copy. Otherwise
                // an all-zero array is returned.
                return includeInputToMap && inputColors != null ? inputColors : soloColors;
            }

            // These lists track every buffer created during the call so they can be released after
            // the final read-back. shapeMapBuffers also serves as the index space for Index-mode
            // masks.
            List<ComputeBuffer> heightMapBuffers = new List<ComputeBuffer>();
            List<ComputeBuffer> shapeMapBuffers = new List<ComputeBuffer>();
            List<ComputeBuffer> colorMapBuffers = new List<ComputeBuffer>();

            if (includeInputToMap && inputColors != null && inputColors.Length != 0)
            {
                ComputeBuffer input = new ComputeBuffer(arrayLength, bufferSize);
                input.SetData(inputColors);

                shapeMapBuffers.Add(input);
                colorMapBuffers.Add(input);
            }

            for (int i = 0; i < shapeSettings.shapeFilterLayers.Length; i++)
            {
                ShapeFilterLayer l = shapeSettings.shapeFilterLayers[i];
                if (l.enabled == false) continue;

                ShapeFilter shapeFilter = ShapeFilterFactory.CreateShapeFilter(l.shapeFilterType);

                ComputeBuffer input;
                // Unlike the CPU path, each layer's input here is the previous merged output, not
                // the previous raw filter result.
                if (colorMapBuffers.Count > 0) input = colorMapBuffers[colorMapBuffers.Count - 1];
                else
                {
                    input = new ComputeBuffer(arrayLength, bufferSize);
                    if (inputColors != null && inputColors.Length != 0)
                        input.SetData(inputColors);
                }

                // Every layer receives the same seed. The CPU path draws a different seed per
                // layer, so the two paths need not match for the same settings.
                ComputeBuffer currentHeightBuffer = shapeFilter.Compute(resolution, input,
                    l.shapeFilterSettings, seed);

                ComputeBuffer maskMapBuffer = null;
                switch (l.maskMode)    {

                    case LayerMaskMode.Index:
                        // When an input buffer is included, index 0 refers to it, and later
                        // indices refer to earlier layers' raw filter outputs.
                        if (l.maskLayer > -1 && l.maskLayer < shapeMapBuffers.Count)
                            maskMapBuffer = shapeMapBuffers[l.maskLayer];
                        break;

                    case LayerMaskMode.Input:
                        maskMapBuffer = input;
                        break;
                }

                if (maskMapBuffer == null)
                {
                    if (defaultMaskBuffer == null)
                    {
                        // The white mask lets a layer without a mask apply everywhere. It is
                        // created once per resolution, reused by later calls, and released in OnDestroy.
                        defaultMaskBuffer = CreateColorBuffer(Color.white);
                    }
                    maskMapBuffer = defaultMaskBuffer;
                }

                // When nothing precedes this layer, a fresh buffer stands in as the previous
                // output. It is added to colorMapBuffers so that it gets released later.
                ComputeBuffer previousLayerOutputBuffer = null;
                if (colorMapBuffers.Count > 0)  previousLayerOutputBuffer = colorMapBuffers[colorMapBuffers.Count - 1];
                else
                {
                    previousLayerOutputBuffer = new ComputeBuffer(arrayLength, bufferSize);
                    colorMapBuffers.Add(previousLayerOutputBuffer);
                }

                var (outputBuffer, minMaxBuffer) = MergeLayer(l, currentHeightBuffer, maskMapBuffer, previousLayerOutputBuffer);

                if (l.remap01)
                {
                    int[] minMaxBufferTemp = new int[2];
                    minMaxBuffer.GetData(minMaxBufferTemp);

                    // Min and max come back as integers scaled by 10000, so a stored 2500 means
                    // 0.25.
                    float min = minMaxBufferTemp[0] / 10000f;
                    float max = minMaxBufferTemp[1] / 10000f;

                    if (min < max)
                    {
                        Remap(outputBuffer, min, max);
                    }
                }

                // The min/max buffer is per layer and is not needed after the remap decision, so
                // it is released right away.
                minMaxBuffer.Release();

                heightMapBuffers.Add(input);
                shapeMapBuffers.Add(currentHeightBuffer);
                colorMapBuffers.Add(outputBuffer);
            }

            // When no layer ran, the result is all zeros.
            if (colorMapBuffers.Count == 0) return new Color[arrayLength];
            ComputeBuffer finalBuffer = colorMapBuffers[colorMapBuffers.Count - 1];

            Color[] finalColors = new Color[arrayLength];
            // The final output must be read back before the release loops below free its buffer.
            finalBuffer.GetData(finalColors);
            foreach (ComputeBuffer b in heightMapBuffers)
            {
                b.Release();
            }

            foreach (ComputeBuffer b in shapeMapBuffers)
            {
                b.Release();
            }

            foreach (ComputeBuffer b in colorMapBuffers)
            {
                b.Release();
            }

            return finalColors;
        }

        (ComputeBuffer, ComputeBuffer) MergeLayer(
            ShapeFilterLayer shapeFilterLayer,
            ComputeBuffer inputBuffer,
            ComputeBuffer maskMapBuffer,
            ComputeBuffer previousLayerOutputBuffer)
        {
            // Runs the kernel named after the layer's operation type, for example "Add", so the
            // shader needs one kernel per operation name. The caller owns the returned output and
            // min/max buffers and must release them.
            ComputeBuffer outputBuffer = new ComputeBuffer(arrayLength, bufferSize);
            ComputeBuffer minMaxBuffer = CreateMinMaxBuffer();

            int k = filterLayerComputeShader.FindKernel(shapeFilterLayer.operationType.ToString());


            // Output mask mode is applied inside the shader through this flag rather than by
            // binding a separate mask buffer.
            filterLayerComputeShader.SetBool("usePreviousOutputAsMask", shapeFilterLayer.maskMode == LayerMaskMode.Output);
            filterLayerComputeShader.SetBuffer(k, "input", inputBuffer);
            filterLayerComputeShader.SetBuffer(k, "mask", maskMapBuffer);
            filterLayerComputeShader.SetBuffer(k, "previousOutput", previousLayerOutputBuffer);
            filterLayerComputeShader.SetBuffer(k, "output", outputBuffer);
            filterLayerComputeShader.SetBuffer(k, "minMax", minMaxBuffer);
            // Dispatches arrayLength / 64 thread groups, one per 64 elements.
            filterLayerComputeShader.Dispatch(k, arrayLength / 64, 1, 1);

            return (outputBuffer, minMaxBuffer);
        }

        ComputeBuffer CreateMinMaxBuffer()
        {
            // The min slot starts at int.MaxValue and the max slot at 0, so the shader's reduction
            // can only lower the first and raise the second.
            int[] minMaxBufferTemp = new int[] {int.MaxValue, 0};

            ComputeBuffer minMaxBuffer = new ComputeBuffer(2, sizeof(int));
            minMaxBuffer.SetData(minMaxBufferTemp);
            return minMaxBuffer;
        }

        /// <summary>
        /// Returns a new buffer with every element set to color. The caller owns it.
        /// </summary>
        ComputeBuffer CreateColorBuffer(Color color)
        {
            int k = colorComputeShader.FindKernel("CSMain");

            ComputeBuffer colorBuffer = new ComputeBuffer(arrayLength, bufferSize);
            colorComputeShader.SetVector("color", color);
            colorComputeShader.SetBuffer(k, "output", colorBuffer);
            colorComputeShader.Dispatch(k, arrayLength / 64, 1, 1);
            return colorBuffer;
        }

        /// <summary>
        /// Rescales the buffer in place on the GPU using the given range. The caller has already
        /// checked that min is less than max.
        /// </summary>
        void Remap(ComputeBuffer buffer, float min, float max)
        {
            int k = remapComputeShader.FindKernel("CSMain");

            remapComputeShader.SetFloat("min", min);
            remapComputeShader.SetFloat("max", max);
            remapComputeShader.SetBuffer(k, "output", buffer);
            remapComputeShader.Dispatch(k, arrayLength / 64, 1, 1);
        }

        /// <summary>
        /// Stores the reference without copying. The grid takes effect on the next generation when
        /// includeInputToMap is set, and also as the first layer's input.
        /// </summary>
        public void SetInputMap(float[,] map)
        {
            inputMap = map;
        }

        /// <summary>
        /// Stored by reference and uploaded with SetData into buffers of arrayLength elements, so
        /// its length should be resolution squared.
        /// </summary>
        public void SetInputColors(Color[] colors)
        {
            inputColors = colors;
        }
    }
}
