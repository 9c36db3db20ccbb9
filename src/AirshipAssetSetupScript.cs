/*
 * Copies the two inspector sliders, ship integrity and fade, into every child renderer's material
 * property block each frame, so the values can be tweaked live without creating material
 * instances.
 */
using UnityEngine;

public class AirshipAssetSetupScript : MonoBehaviour
{
    [SerializeField]
    private Renderer[] shipRenderers;

    [SerializeField]
    [Range(0, 1)]
    private float shipIntegrityValue;

    [Range(0, 1)]
    [SerializeField]
    private float shipFadeValue;

    MaterialPropertyBlock mblock;

    void Start()
    {
        mblock = new MaterialPropertyBlock();
        InitRenderers();
    }

    void InitRenderers()
    {
        shipRenderers = GetComponentsInChildren<Renderer>();
    }

    void Update()
    {
        if (shipRenderers.Length != 0 && mblock != null)
        {
            foreach (var rend in shipRenderers)
            {
                // Reading the current block first keeps other properties already set on each
                // renderer.
                rend.GetPropertyBlock(mblock);
                mblock.SetFloat("_ShipIntegrity", shipIntegrityValue);
                mblock.SetFloat("_ShipFade", shipFadeValue);
                rend.SetPropertyBlock(mblock);
            }
        }
    }
}
