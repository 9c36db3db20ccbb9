/*
 * Copies a render texture into a new readable Texture2D without mipmaps; ReadPixels copies from
 * the active render target, so that is set first.
 */
using UnityEngine;

public static class RenderTextureExtensions
{
    public static Texture2D ToTexture2D(this RenderTexture renderTexture, TextureFormat textureFormat)
    {
        Texture2D tex2d = new Texture2D(renderTexture.width, renderTexture.height, textureFormat, false);
        RenderTexture.active = renderTexture;
        tex2d.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        tex2d.Apply();

        return tex2d;
    }
}
