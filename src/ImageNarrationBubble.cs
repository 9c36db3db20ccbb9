/*
 * Shows a narration image loaded by name from Resources and resizes the image rect to the sprite's
 * proportions.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageNarrationBubble : SpeechBubbleComponent
{
    private const string NARRATIVE_IMAGE_DIRECTORY = "NarrativeImage/T_";
    [SerializeField] private Image displayImage;

    public void LoadDisplaySprite(string spriteName)
    {
        if (spriteName != string.Empty)
        {
            Sprite sprite = Resources.Load<Sprite>(NARRATIVE_IMAGE_DIRECTORY + spriteName);
            float aspectRatio = (float)sprite.texture.width / sprite.texture.height;
            displayImage.sprite = sprite;

            // Keeps the current width and derives the height from the texture's aspect: width 400
            // and a 1600x900 texture give height 225.
            Vector2 imgSize = new Vector2(displayImage.rectTransform.sizeDelta.x, displayImage.rectTransform.sizeDelta.x / aspectRatio);
            displayImage.rectTransform.sizeDelta = imgSize;
        }
    }
}
