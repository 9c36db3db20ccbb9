/*
 * Every frame, writes the inspector-set cloud textures, tiling, scroll speed, layer transparency
 * and colour gradient to this object's Renderer through a MaterialPropertyBlock, so each object
 * gets its own values while sharing one material.
 */
using UnityEngine;

public class CloudParameterChange : MonoBehaviour
{
    public Texture2D texture01;

    public Texture2D texture02;

    public Vector2 tiling;

    public Vector2 speed;
    public float layerTransparency;

    public Texture2D gradientMap;
    private Renderer meshRenderer;
    private MaterialPropertyBlock propBlock;

    private void Start()
    {
        propBlock = new MaterialPropertyBlock();
        meshRenderer = GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // The block is read back first so that properties already set on this renderer are kept
        // and only these six slots are overwritten.
        meshRenderer.GetPropertyBlock(propBlock);
        propBlock.SetTexture("_Texture01", texture01);
        propBlock.SetTexture("_Texture02", texture02);
        propBlock.SetVector("_Tiling", tiling);
        propBlock.SetVector("_Speed", speed);
        propBlock.SetFloat("_LayerTransparency", layerTransparency);
        propBlock.SetTexture("_CloudColour", gradientMap);
        meshRenderer.SetPropertyBlock(propBlock);
    }
}
