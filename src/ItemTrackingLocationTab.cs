/*
 * Drives one row of the tracking popup. SetupLocationDisplay fills in the port name, icon,
 * storage, distance and percent text, applies the colours and shows the row. OnClosePopup hides
 * the row and detaches its port tracking widgets. ItemTrackingLocationSorting calls both for each
 * page it draws.
 */
using GameData.Item;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ItemTrackingLocationTab : MonoBehaviour
{
    [SerializeField] private Button clickToLocationBtn;
    [SerializeField] private Image border;
    [SerializeField] private Image portIcon;
    [SerializeField] private TextMeshProUGUI portNameTxt;
    [SerializeField] private TextMeshProUGUI warehouseStorageTxt;
    [SerializeField] private TextMeshProUGUI hangarStorageTxt;
    [SerializeField] private TextMeshProUGUI distanceTxt;
    [SerializeField] private TextMeshProUGUI distanceUnitTxt;
    [SerializeField] private TextMeshProUGUI percentTxt;
    [SerializeField] private PortTrackingButton trackToggle;
    [SerializeField] private PortTrackingSprite bg;

    private bool isInitialized = false;
    private int currentPortID;


    public void SetupLocationDisplay(int portID, string portName, Sprite portSprite, string warehouse, string hangar, string distance, string distanceUnit, string percent, Color borderColor)
    {
        if (isInitialized)
        {
            isInitialized = false;
        }

        currentPortID = portID;
        trackToggle.PortId = currentPortID;
        bg.PortId = currentPortID;
        portNameTxt.SetText(portName);
        border.color = borderColor;
        portIcon.sprite = portSprite;
        distanceTxt.SetText("<style=palegold2>" + distance + "</style>");
        distanceUnitTxt.SetText(distanceUnit);
        warehouseStorageTxt.SetText(warehouse);
        hangarStorageTxt.SetText(hangar);
        percentTxt.SetText(percent);
        percentTxt.color = borderColor;
        // Yellow marks a zero offset, so the port name falls back to white there, while other
        // colours tint the name as well as the border and percent text.
        if (borderColor == Color.yellow)
        {
            portNameTxt.color = Color.white;
        }
        else
        {
            portNameTxt.color = borderColor;
        }
        gameObject.SetActive(true);
        isInitialized = true;
    }

    public void OnClosePopup()
    {
        if (isInitialized)
        {
            isInitialized = false;
        }
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }

        // -1 marks the row as holding no port; the Unity object checks below skip widgets that are
        // unassigned or destroyed.
        currentPortID = -1;
        if (trackToggle)
        {
            // RemoveSelfFromDictList runs before PortId is reset, while the widget still holds the
            // old port ID.
            trackToggle.RemoveSelfFromDictList();
            trackToggle.PortId = currentPortID;
        }
        if (bg)
        {
            bg.RemoveSelfFromDictList();
            bg.PortId = currentPortID;
        }

    }

    /// <summary>
    /// Removing earlier listeners first leaves only the newly given callback on the button.
    /// </summary>
    public void OnClickLocationButton(UnityAction callback)
    {
        clickToLocationBtn.onClick.RemoveAllListeners();
        clickToLocationBtn.onClick.AddListener(callback);
    }
}
