/*
 * Loads a location sprite by name from a fixed Resources folder and prefix into the image; an
 * empty name keeps the current sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocationImageBubble : SpeechBubbleComponent
{
    private const string LOCATION_IMAGE_DIRECTORY = "LocationImage/T_";
    [SerializeField] private Image locationImage;

    public void LoadLocationSprite(string spriteName)
    {
        if (spriteName != string.Empty)
        {
            Sprite sprite = Resources.Load<Sprite>(LOCATION_IMAGE_DIRECTORY + spriteName);
            locationImage.sprite= sprite;
        }
    }
}
