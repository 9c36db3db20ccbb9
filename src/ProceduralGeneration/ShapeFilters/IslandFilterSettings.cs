/*
 * Focus points, plus how IslandFilter combines, caps and optionally inverts their heights.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ProceduralGeneration.ShapeFilters
{
    public class IslandFilterSettings : ShapeFilterSettings
    {
        [Range(0f, 1f)]
        public float overallMaxHeight;
        public OperationType multipleFocusOperation;
        public bool oneMinus;
        public List<IslandFocusPoint> focusPoints;
    }
}
