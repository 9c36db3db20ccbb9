/*
 * Shows tracking by swapping between two sprites instead of hiding the object. The call does
 * nothing while the cached Image is null or either sprite is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

[RequireComponent(typeof(Image))]
public class PortTrackingSprite : PortTrackingImage
{
    [SerializeField] private Sprite unTrackSprite;
    [SerializeField] private Sprite trackSprite;

    public override void SetPortIsTracking(bool isTracking)
    {
        if (image != null && trackSprite != null && unTrackSprite != null)
        {
            image.sprite = isTracking ? trackSprite : unTrackSprite;
        }
    }
}
