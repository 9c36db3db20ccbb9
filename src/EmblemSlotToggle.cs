/*
 * Shows the icon for the given emblem ID on this slot's image; the toggle is exposed for outside
 * wiring.
 */
using GameAnalyticsSDK.Setup;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EmblemSlotToggle : MonoBehaviour
{
    [SerializeField] private Image emblemSprite;

    public Toggle toggle;

    public void Setup(string emblemID)
    {
        emblemSprite.sprite = IconSpriteManager.Inst.GetEmblemIcon(emblemID);
    }
}
