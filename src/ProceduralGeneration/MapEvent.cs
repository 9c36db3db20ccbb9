/*
 * Concrete serializable UnityEvent types, one for each payload (height grids, textures, sizes,
 * colour arrays, resolutions, lake depths), so listeners can be wired up in the Unity inspector.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ProceduralGeneration
{
    [System.Serializable]
    public class MapEvent : UnityEvent<float[,]> { }

    [System.Serializable]
    public class Texture2DEvent : UnityEvent<Texture2D> { }
        
    [System.Serializable]
    public class SizeEvent : UnityEvent<Vector2> { }

    [System.Serializable]
    public class ColorMapEvent : UnityEvent<Color[]> { }

    [System.Serializable]
    public class ResolutionEvent : UnityEvent<int> { }

    /// <summary>
    /// Has the same signature as Texture2DEvent but is a separate type, as is RiverTexture2DEvent.
    /// </summary>
    [System.Serializable]
    public class LakeTexture2DEvent : UnityEvent<Texture2D> { }
    
    [System.Serializable]
    public class RiverTexture2DEvent : UnityEvent<Texture2D> { }

    [System.Serializable]
    public class LakeDepthEvent : UnityEvent<float> { }

}
