/*
 * Configures a clickable facility button for a port: title, icon, a lowercase roman-numeral level,
 * and a click action that opens the merchant or factory panel through PersistencePanel. Setup
 * replaces any earlier click listeners. The close callback it receives is stored and handed to
 * whichever panel the button opens. Unbuilt factories are shown dimmed on the inactive sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GameAnalyticsSDK;
using Facilities;

public class PortFacilityButton : MonoBehaviour
{
    [SerializeField]
    private Image facilityIcon;

    [SerializeField]
    private TextMeshProUGUI titleText;

    [SerializeField]
    private Button button;

    [SerializeField]
    private Image buttonImg;

    [SerializeField]
    private GameObject magnifyIconObj;

    [SerializeField]
    private TextMeshProUGUI levelText;


    [SerializeField]
    private Sprite activeButtonSprite;

    [SerializeField]
    private Sprite inactiveButtonSprite;

    /// <summary>
    /// Given in Setup and passed on to the merchant or factory panel when one is opened.
    /// </summary>
    private OnCloseFacilityPopup onCloseFacilityPopup;

    public void Setup(string titleName, Sprite icon, FacilityConnectionTypes type, string connectionids, int currentLevel, int portID, string portName, int facilityId, OnCloseFacilityPopup onCloseFacilityPopupIn)
    {
        titleText.text = titleName;
        facilityIcon.sprite = icon;
        onCloseFacilityPopup = onCloseFacilityPopupIn;

        // An unbuilt factory is dimmed with no level shown, but it still opens the factory panel.
        // Old click listeners are cleared in both branches.
        if (type == FacilityConnectionTypes.Factory && currentLevel <= 0)
        {
            levelText.text = "";
            button.interactable = true;
            magnifyIconObj.SetActive(true);
            buttonImg.sprite = inactiveButtonSprite;
            button.onClick.RemoveAllListeners();
            // Alpha 0.6 dims the icon while keeping its colors.
            facilityIcon.color = new Color(1, 1, 1, 0.6f);
            button.onClick.AddListener(() => OpenFactoryPanel(connectionids, portID, portName, facilityId));
        }
        else
        {
            // Any other connection type gets no click listener, but the button stays interactable.
            button.interactable = true;
            magnifyIconObj.SetActive(true);
            buttonImg.sprite = activeButtonSprite;
            button.onClick.RemoveAllListeners();
            if (type == FacilityConnectionTypes.Merchant)
            {
                // Old listeners were cleared above, so calling Setup again does not
                // stack callbacks.
                button.onClick.AddListener(() => OpenMerchantPanel(connectionids, portID));
            }
            else if (type == FacilityConnectionTypes.Factory)
            {
                button.onClick.AddListener(() => OpenFactoryPanel(connectionids, portID, portName, facilityId));
            }

            string roman = "";
            // Levels 1 to 10 map to lowercase roman numerals; any other value, such as 0 for a
            // merchant or 11, leaves the level text empty.
            switch (currentLevel)
            {
                case 1:
                    roman = "i";
                    break;
                case 2:
                    roman = "ii";
                    break;
                case 3:
                    roman = "iii";
                    break;
                case 4:
                    roman = "iv";
                    break;
                case 5:
                    roman = "v";
                    break;
                case 6:
                    roman = "vi";
                    break;
                case 7:
                    roman = "vii";
                    break;
                case 8:
                    roman = "viii";
                    break;
                case 9:
                    roman = "ix";
                    break;
                case 10:
                    roman = "x";
                    break;
            }

            levelText.text = roman;
            facilityIcon.color = new Color(1, 1, 1, 1f);
        }
    }

    private void OpenMerchantPanel(string merchantID, int portID)
    {
        PersistencePanel.Inst.OpenMerchantPanel(merchantID, true, portID, onCloseFacilityPopup, false);
    }

    private void OpenFactoryPanel(string factoryID, int portID, string portName, int facilityId)
    {
        // The warehouse close callback is cleared before the factory panel opens; the facility's
        // own close callback is passed in instead.
        PersistencePanel.Inst.SetWarehouseOnCloseCallback(null);
        PersistencePanel.Inst.OpenFactoryPanel(factoryID, portID, portName, facilityId, onCloseFacilityPopup);
    }
}
