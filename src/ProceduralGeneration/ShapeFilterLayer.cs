/*
 * Serializable settings for one shape filter layer: enabling, masking against another layer, how
 * it combines, optional 0 to 1 remap, and filter type and settings.
 */
using System;
using ProceduralGeneration.ShapeFilters;
using UnityEngine;

namespace ProceduralGeneration
{
    [Serializable]
    public class ShapeFilterLayer : System.Object
    {
        public bool enabled = true;
        public LayerMaskMode maskMode;
        public int maskLayer = -1;
        public OperationType operationType;
        public bool remap01;

        public ShapeFilterType shapeFilterType;
        public ShapeFilterSettings shapeFilterSettings;
    }
}
