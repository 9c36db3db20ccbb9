// Stand-in for Photon Fusion's FusionStats overlay: a stats object with its canvas; no graphs are drawn.
using UnityEngine;

namespace Fusion
{
    public class FusionStats : MonoBehaviour
    {
        public enum DefaultLayouts { Right }

        public enum StatCanvasTypes { Overlay }

        public StatCanvasTypes CanvasType { get; set; }

        public static FusionStats Create(Transform parent = null, NetworkRunner runner = null, DefaultLayouts? screenLayout = null)
        {
            var stats = new GameObject("FusionStats").AddComponent<FusionStats>();
            if (parent != null)
                stats.transform.SetParent(parent);
            new GameObject("Canvas").AddComponent<Canvas>().transform.SetParent(stats.transform);
            return stats;
        }
    }
}
