/*
 * Writes townCoordinateInTexture into townRenderer's _TownCoord shader property once at start,
 * through a property block that keeps the renderer's other overrides.
 */
using UnityEngine;

public class PortAtlas : MonoBehaviour
{
    public Vector2 townCoordinateInTexture;
    public Renderer townRenderer;
    public MaterialPropertyBlock townPropBlock;

    void Start()
    {
        townPropBlock = new MaterialPropertyBlock();
        townRenderer.GetPropertyBlock(townPropBlock);
        townPropBlock.SetVector("_TownCoord", townCoordinateInTexture);
        townRenderer.SetPropertyBlock(townPropBlock);
    }

    void Update()
    {

    }
}
