/*
 * Assigns a sprite to one serialized Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageTemplate : MonoBehaviour
{
    [SerializeField] private Image image;

    public void SetSprite(Sprite sprite)
    {
        image.sprite = sprite;
    }

}
