/*
 * Builds an island one frame per step: the height map, then the moisture map, both from the same
 * seed, then trees unless the tree generator auto-updates.
 */
using System.Collections;
using UnityEngine;

namespace ProceduralGeneration
{
	public class ProceduralIsland : MonoBehaviour
	{
		public MapGenerator heightMapGenerator;
		public MapGenerator moistureMapGenerator;
		public TreeGeneratorFromMoistureMap treeGenerator;

		public int seed;

		IEnumerator Start()
		{
			yield return null;
			heightMapGenerator.Generate(seed);

			yield return null;
			moistureMapGenerator.Generate(seed);

			yield return null;
			if (!treeGenerator.autoUpdate)
				treeGenerator.Generate();
		}
	}
}
