/*
 * Swaps an Image's sprite to one from a serialized list chosen by index.
 */
using UnityEngine;

public class UiStatusIcon : MonoBehaviour
{
    [Header("Setup")] [SerializeField] private UnityEngine.UI.Image target;
    [SerializeField] private Sprite[] statusIcon;

    public void SwitchToIndex(int idx)
    {
        // Out-of-range indices are ignored silently, while a missing target or sprite is logged as
        // an error.
        if (idx < 0 || idx > statusIcon.Length - 1)
        {
            return;
        }

        if (target == null)
        {
            Debug.LogError($"{this.GetType()} target null");
            return;
        }

        if (statusIcon[idx] == null)
        {
            Debug.LogError($"{this.GetType()} statusIcon[idx] null");
            return;
        }

        target.sprite = statusIcon[idx];
        // Resizes the Image to the new sprite's native pixel size.
        target.SetNativeSize();
    }
}
