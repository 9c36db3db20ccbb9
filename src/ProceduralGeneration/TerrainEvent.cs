/*
 * UnityEvent whose Inspector-wired listeners receive an array of MeshFilter components.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace ProceduralGeneration
{
	[Serializable]
	public class TerrainEvent : UnityEvent<MeshFilter[]>
	{
	}
}
