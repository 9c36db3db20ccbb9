/*
 * Sets up a small facility icon with a tooltip carrying the facility's name and a lowercase
 * roman-numeral level. Unbuilt factories get no numeral and are faded, with scaleValue used as the
 * alpha.
 */
using Facilities;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PortFacilityIcon : MonoBehaviour
{
    [SerializeField]
    private Image facilityIcon;

    [SerializeField]
    private GlobalTooltipTriggerArea tooltip;
    
    [SerializeField]
    private TextMeshProUGUI levelText;

    public void Setup(string titleName, Sprite icon, FacilityConnectionTypes type, int currentFacilityLevel, float scaleValue=0.6f, bool isTooltipActive = true)
    {

        // The tooltip can be switched off, but its message is still set.
        tooltip.enabled = isTooltipActive;
        tooltip.SetTooltipMessage(titleName);
        facilityIcon.sprite = icon;

        // Only unbuilt factories use scaleValue. Merchants at level 0 stay opaque with no
        // numeral.
        if (type == FacilityConnectionTypes.Factory && currentFacilityLevel <= 0)
        {
            levelText.text = "";
            facilityIcon.color = new Color(1, 1, 1, scaleValue);
        }
        else
        {
            string roman = "";
            // Same mapping as the facility button: levels 1 to 10 become i to x, and any other
            // level shows blank.
            switch (currentFacilityLevel)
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

}
