/*
 * Drives one slider and two fill bars that show a signed value, such as acceleration or sideways
 * speed, which the mapping expects in the range -1 to 1. UpdateSliderValue maps that value
 * piecewise onto the slider's 0 to 1 range, so that zero lands at a chosen pin. SetFillAreaValue
 * grows the lv1 bar for negative values and the lv2 bar otherwise. Both public update methods
 * write the same slider, so the last one called sets it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipAccelerationDisplay : MonoBehaviour
{
    [SerializeField]
    Canvas canvas;

    //Slider on left top corner
    [SerializeField]
    Slider slideController;
        
    [SerializeField]
    RectTransform lv1FullBar;

    [SerializeField]
    RectTransform lv2FullBar;

    [SerializeField]
    RectTransform lv1FillBar;

    [SerializeField]
    RectTransform lv2FillBar;

    public void UpdateAccelerationSliderValue(float acceleration)
    {
        // Zero pin at 1 / 5 = 0.2: acceleration 0.5 maps to 0.2 + 0.8 * 0.5 = 0.6, and -0.5 maps
        // to 0.2 * 0.5 = 0.1.
        float sliderPortion = 5f;//5 part, from -1 to 4
        float zeroPinPosition = 1f;

        var value = UpdateSliderValue(acceleration, sliderPortion, zeroPinPosition);
        slideController.value = value;

        SetFillAreaValue(acceleration);
    }

    public void UpdatePortStarboardSliderValue(float portStarboardSpeed)
    {
        // Zero pin centred at 2 / 4 = 0.5: 0.5 maps to 0.75, and -0.5 maps to 0.25.
        float sliderPortion = 4f;
        float zeroPinPosition = 2f;

        var value = UpdateSliderValue(portStarboardSpeed, sliderPortion, zeroPinPosition);
        slideController.value = value;

        SetFillAreaValue(portStarboardSpeed);
    }

    /// <summary>
    /// Hides GUIElement if false
    /// </summary>
    public void SetRender(bool enable)
    {
        canvas.enabled = enable;
    }

    /// <summary>
    /// Inputs outside -1 to 1 are not clamped here, so the result can fall outside 0 to 1.
    /// </summary>
    float UpdateSliderValue(float oldValue, float sliderPortion, float zeroPinPosition)
    {
        float zeroValue = zeroPinPosition / sliderPortion;
        float lowestValue = -1;
        float highestValue = 1;

        float newValue;

        if (oldValue >= 0)
        {
            //Mapping to between oldValue(0, highestValue) to newValue(zeroValue, 1);
            newValue = zeroValue + (highestValue - zeroValue) * (oldValue);
        }
        else
        {
            //Mapping to between oldValue(lowestValue, 0) to newValue(0, zeroValue);
            newValue = zeroValue * (oldValue - lowestValue) / (0 - lowestValue);
        }
        return newValue;
    }

    void SetFillAreaValue(float value)
    {
        // Fill width is the full bar's width times the absolute value, with no clamping; at
        // exactly 0 the else branch leaves both bars empty.
        if (value < 0)
        {
            lv1FillBar.sizeDelta = new Vector2(lv1FullBar.rect.width * Mathf.Abs(value), lv1FullBar.rect.height);
            lv2FillBar.sizeDelta = new Vector2(0, lv2FullBar.rect.height);
        }
        else
        {
            lv1FillBar.sizeDelta = new Vector2(0, lv1FullBar.rect.height);
            lv2FillBar.sizeDelta = new Vector2(lv2FullBar.rect.width * Mathf.Abs(value), lv2FullBar.rect.height);
        }
    }
    
}
