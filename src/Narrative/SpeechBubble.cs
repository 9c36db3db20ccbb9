/*
 * Keeps a UI speech bubble placed near a world-space Transform by converting that Transform's
 * position to canvas coordinates on every frame. It also sets the bubble's avatar sprite and tint.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Narrative
{
    public class SpeechBubble : MonoBehaviour
    {
        [SerializeField]
        UnityEngine.UI.Image AvatarHolder;
        [SerializeField]
        UnityEngine.UI.Image coloringObject;

        /// <summary>
        /// Added to the converted canvas position, which puts the bubble 100 units to the left of
        /// the target and 100 units above it.
        /// </summary>
        Vector2 bubbleOffset = new(-100f, 100f);
        RectTransform bubbleRect;
        Transform locationAvatar;
        RectTransform cacheCanvas;
        Camera cacheCamera;

        private void Awake()
        {
            bubbleRect = GetComponent<RectTransform>();
        }
        public void LoadImage(int speakerOfficerVisualid)
        {
            AvatarHolder.sprite = OfficersManager.Inst.GetOfficerBadgeSprite(speakerOfficerVisualid);

        }

        public void SetLocation(Transform location)
        {
            this.locationAvatar = location;
            SetupBubblePosition();
        }

        public void SetColor(Color color)
        {
            coloringObject.color = color;
        }


        private void Update()
        {
            if (bubbleRect != null)
            {
                SetupBubblePosition();
            }
        }

        /// <summary>
        /// The canvas and the camera are looked up once and then cached. locationAvatar must
        /// already be set, because Update calls this on every frame after Awake.
        /// </summary>
        private void SetupBubblePosition()
        {
            if (!cacheCanvas)
            {
                cacheCanvas = PersistencePanel.Inst.GetComponent<RectTransform>();
            }

            if (!cacheCamera)
            {
                cacheCamera = CameraManager.Inst.MainCamera;
            }

            Vector2 pos = BaseFloatingText.WorldToCanvasPosition(cacheCanvas, cacheCamera, locationAvatar.position);
            bubbleRect.anchoredPosition = pos + bubbleOffset;
        }
    }
}
