/*
 * Sets a quest guide marker's sprite and effect from its icon type. Each LateUpdate keeps the
 * radius image at a fixed on-screen size by dividing the stored size by the object's X scale
 * whenever that scale changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestGuideLocation : MonoBehaviour
{
    [SerializeField] private Image locationIcon;
    [SerializeField] private Image radiusImg;
    [SerializeField] private Image vfxImage;

    private float cacheLastScale;
    private Vector2 cacheNormalizeImageSize;
    private string currentIcon;

    public void InitIcon(GuideMapIconType iconID, float imgSize)
    {
        Sprite sprite = IconSpriteManager.Inst.GetQuestGuideIcon(iconID.ToString());
        EnableVfxForQuestGuideIcon(iconID);
        locationIcon.sprite = sprite;
        // A missing sprite leaves the icon fully transparent instead of drawing an empty image.
        locationIcon.color = sprite != null ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0);
        radiusImg.enabled = true;
        cacheNormalizeImageSize = Vector2.one * imgSize;
    }

    private void EnableVfxForQuestGuideIcon(GuideMapIconType newIconType)
    {
        switch (newIconType)
        {
            // Only MSQ and AQ markers show the effect image; every other type hides it.
            case GuideMapIconType.MSQ:
                EnableVFXImage(true);
                break;
            case GuideMapIconType.AQ:
                EnableVFXImage(true);
                break;
            default:
                EnableVFXImage(false);
                break;
        }
    }
    
    private void EnableVFXImage(bool enable)
    {
        if (vfxImage)
        {
            vfxImage.gameObject.SetActive(enable);
        }
    }
    
    public void HideRadiusImg()
    {
        radiusImg.enabled = false;
    }

    private void LateUpdate()
    {
        // Recomputes only when the scale changes, so a new imgSize from InitIcon takes effect on
        // the next scale change. Example: size 100 at scale 2 gives sizeDelta 50.
        if (!Mathf.Approximately(cacheLastScale, transform.localScale.x))
        {
            cacheLastScale = transform.localScale.x;
            radiusImg.rectTransform.sizeDelta = cacheNormalizeImageSize / cacheLastScale;
        }
    }
}
