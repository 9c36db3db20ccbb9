/*
 * Declares island shapes and a serializable focus point. Its Range attributes clamp inspector
 * edits only, not values assigned from code.
 */
using System;
using UnityEngine;

namespace ProceduralGeneration.ShapeFilters 
{
	public enum IslandShape
	{
		Circle,
		Rectangle,
		Diamond
	}

	[Serializable]
	public struct IslandFocusPoint
	{
		public Vector2 position;
		public IslandShape islandShape;
		[Range(0f, 1f)]
		public float distanceMultiplier;
		[Range(1f, 10f)]
		public float distancePower;
		public Vector2 maxDistance;
	}

}
