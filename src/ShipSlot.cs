/*
 * Draws a ship slot icon, with the airframe badge over a background sprite chosen by airframe
 * class, and lets subclasses show an over-capacity marker whose icon differs for ships in a fleet.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShipSlot : MonoBehaviour
{
    [SerializeField]
    protected Image airframeSprite;
    [SerializeField]
    protected Image colorBG;
    [SerializeField]
    protected List<Sprite> colorBGSprite;

    [SerializeField]
    private Image overCapacityImage;

    public void SetAirshipIcon(int airframeId)
    {
        // An id of -1 means an empty slot, so the badge and the background are both hidden.
        if (airframeId == -1)
        {
            colorBG.gameObject.SetActive(false);
            airframeSprite.gameObject.SetActive(false);
            return;
        }

        airframeSprite.gameObject.SetActive(true);
        airframeSprite.sprite = AirframesManager.Inst.GetFrameBadgeSprite(airframeId);
        // The class enum's number is used as the index into colorBGSprite, so the list needs one
        // sprite for each class, in enum order.
        int colorIndex = (int)AirframesManager.Inst.GetAirframeclassByID(airframeId);
        colorBG.gameObject.SetActive(true);
        colorBG.sprite = colorBGSprite[colorIndex];
    }

    protected void ShowOverCapacityImage(bool toShow, bool isFleet = false)
    {
        overCapacityImage?.gameObject.SetActive(toShow);
        if (toShow)
        {
            overCapacityImage.sprite = isFleet? IconSpriteManager.Inst.GetFloatingTextGenericIcon("OverCapacityFleet") : IconSpriteManager.Inst.GetFloatingTextGenericIcon("OverCapacity");
        }
    }

    /// <summary>
    /// Uses the ship index to choose the icon: fleet ships get the fleet icon.
    /// </summary>
    protected void ShowOverCapacityImage(bool toShow, int shipIndex)
    {
        ShowOverCapacityImage(toShow, shipIndex.IsShipInFleet());
    }
}
