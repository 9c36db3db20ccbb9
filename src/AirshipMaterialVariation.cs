/*
 * Applies per-renderer look variations to an airship model. Init fills materialVariants with every
 * active Renderer under this transform, keyed by GameObject name. InitMaterialVariantInstance then
 * swaps in materials from an AirshipMaterialVariationData asset by matching key and index, and by
 * default destroys this component afterwards. The tint and emblem setters write shader properties
 * through MaterialPropertyBlocks, changing only entries flagged isTint or isShowEmblem.
 */
using System;
using UnityEngine;

public class AirshipMaterialVariation : MonoBehaviour
{
	/// <summary>
	/// One renderer entry; its key is matched against MaterialVariant.key.
	/// </summary>
	[Serializable]
	public struct VariationObject
	{
		public string key;

		public Renderer mesh;

		public bool isTint;

		public bool isShowEmblem;
	}

	[SerializeField]
	private VariationObject[] materialVariants;

	public VariationObject[] MaterialVariants
	{
		get
		{
			return materialVariants;
		}
		set
		{
			materialVariants = value;
		}
	}

	public void Init()
	{
		// This overload skips inactive children. isTint and isShowEmblem start false for every
		// entry.
		Renderer[] componentsInChildren = base.transform.GetComponentsInChildren<Renderer>();
		materialVariants = new VariationObject[componentsInChildren.Length];
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			materialVariants[i].key = componentsInChildren[i].name;
			materialVariants[i].mesh = componentsInChildren[i];
		}
	}

	/// <summary>
	/// materialIndex must be in range for every matching material array. When several variants
	/// share a key, the last match wins.
	/// </summary>
	public void InitMaterialVariantInstance(AirshipMaterialVariationData materialVariationData, int materialIndex, bool doDestroyComponentAfter = true, bool isIgnoreDayNight = false)
	{
		MaterialPropertyBlock properties = new MaterialPropertyBlock();
		VariationObject[] variationObjects = materialVariants;
		for (int i = 0; i < variationObjects.Length; i++)
		{
			VariationObject variationObject = variationObjects[i];
			if (!(variationObject.mesh == null))
			{
				if (materialVariationData != null)
				{
					foreach (AirshipMaterialVariationData.MaterialVariant materialVariant in materialVariationData.materialVariants)
					{
						if (variationObject.key == materialVariant.key)
						{
							variationObject.mesh.material = materialVariant.material[materialIndex];
						}
					}
				}
				// Reading the block first keeps properties already set on that renderer.
				variationObject.mesh.GetPropertyBlock(properties);
				properties.SetFloat("_IgnoreDayNight", (isIgnoreDayNight ? 1 : 0));
				variationObject.mesh.SetPropertyBlock(properties);
			}
		}
		if (doDestroyComponentAfter)
		{
			// Destroys only this component, after which its tint and emblem setters can no longer
			// be reached on it.
			UnityEngine.Object.Destroy(this);
		}
	}

	public void SetTint1Color(Color color)
	{
		MaterialPropertyBlock properties = new MaterialPropertyBlock();
		VariationObject[] variationObjects = materialVariants;
		for (int i = 0; i < variationObjects.Length; i++)
		{
			VariationObject variationObject = variationObjects[i];
			// Entries that are not flagged get their own block written back unchanged.
			variationObject.mesh.GetPropertyBlock(properties);
			if (variationObject.isTint)
			{
				properties.SetColor("_Tint", color);
			}
			variationObject.mesh.SetPropertyBlock(properties);
		}
	}

	public void SetTint2Color(Color color)
	{
		MaterialPropertyBlock properties = new MaterialPropertyBlock();
		VariationObject[] variationObjects = materialVariants;
		for (int i = 0; i < variationObjects.Length; i++)
		{
			VariationObject variationObject = variationObjects[i];
			variationObject.mesh.GetPropertyBlock(properties);
			if (variationObject.isTint)
			{
				properties.SetColor("_Tint2", color);
			}
			variationObject.mesh.SetPropertyBlock(properties);
		}
	}

	public void SetEmblemTex(Texture tex, Color tint)
	{
		MaterialPropertyBlock properties = new MaterialPropertyBlock();
		VariationObject[] variationObjects = materialVariants;
		for (int i = 0; i < variationObjects.Length; i++)
		{
			VariationObject variationObject = variationObjects[i];
			variationObject.mesh.GetPropertyBlock(properties);
			// A null texture turns the emblem off on every renderer.
			if (variationObject.isShowEmblem && tex != null)
			{
				properties.SetInt("_UseEmblem", 1);
				properties.SetTexture("_EmblemTex", tex);
				properties.SetColor("_EmblemTint", tint);
			}
			else
			{
				properties.SetInt("_UseEmblem", 0);
			}
			variationObject.mesh.SetPropertyBlock(properties);
		}
	}
}
