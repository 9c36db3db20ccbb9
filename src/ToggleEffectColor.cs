/*
 * Colors an image and a text by toggle and pointer state. They are normal when the toggle is off,
 * highlighted when it is on, and use the hover colors while the pointer is over the object. On
 * pointer exit they return to the color for the toggle's current value. Either target may be left
 * unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ToggleEffectColor : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private Image targetImg;

    [SerializeField]
    private TMPro.TextMeshProUGUI targetText;

    [SerializeField]
    private Toggle toggle;

    [SerializeField]
    private Color imgNormalColor;
    [SerializeField]
    private Color imgHighlightedColor;
    [SerializeField]
    private Color imgHoverColor;

    [SerializeField]
    private Color textNormalColor;
    [SerializeField]
    private Color textHighlightedColor;
    [SerializeField]
    private Color texHoverColor;

    private void Awake()
    {
        toggle.onValueChanged.AddListener(OnToggle);

        // This starts in the normal colors whatever the toggle's initial isOn; the highlight
        // appears only after a value change or a pointer exit.
        SetColor(imgNormalColor, textNormalColor);
    }

    void OnToggle(bool isOn)
    {
        if (!isOn)
        {
            SetColor(imgNormalColor, textNormalColor);    
        }
        else
        {
            SetColor(imgHighlightedColor, textHighlightedColor);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (toggle.isOn)
        {
            SetColor(imgHighlightedColor, textHighlightedColor);
        }
        else
        {
            SetColor(imgNormalColor, textNormalColor);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hover overrides the toggle color; a value change while hovering replaces the hover
        // colors with the toggle's color.
        SetColor(imgHoverColor, texHoverColor);
    }

    void SetColor(Color imgColor, Color textColor)
    {
        if (targetImg != null)
        {
            targetImg.color = imgColor;
        }

        if (targetText != null)
        {
            targetText.color = textColor;
        }
    }
}
