/*
 * A UiBar with a second slider whose value and maximum are set separately; the battle HUD uses it
 * to show the current morale capacity against the maximum.
 */
using UnityEngine;
using UnityEngine.UI;

public class FakeMaxDynamicUiBar : UiBar
{
    [SerializeField] private Slider fakeMaxSlider;

    public void SetFakeSliderMaxValue(int max)
    {
        fakeMaxSlider.maxValue = max;
    }

    /// <summary>
    /// Example: a value of 40 sets the slider to 55.
    /// </summary>
    public void SetFakeSliderValue(int value)
    {
        //debug for morale bar tip*15
        fakeMaxSlider.value = value + 15;
    }
}
