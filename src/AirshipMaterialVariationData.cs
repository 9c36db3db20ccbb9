/*
 * Asset listing keyed material arrays; AirshipMaterialVariation picks one material per key by
 * index.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Airship/MaterialVariationData")]
public class AirshipMaterialVariationData : ScriptableObject
{
	[Serializable]
	public struct MaterialVariant
	{
		public string key;

		public Material[] material;
	}

	public MaterialVariant[] materialVariants;
}
