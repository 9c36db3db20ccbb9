/*
 * Shows a slider's value in a text field, either as a whole-number percentage of the slider range
 * or as the raw value with one decimal, and steps the slider by a fixed amount.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class OptionGroupBar : MonoBehaviour
{
    // 指定setting bar 调整一次的步长
    [SerializeField] private int valueStep = 5;
    [SerializeField] TextMeshProUGUI textField;
    [SerializeField] Slider slider;

    public float CurrentValue => slider.value;

    public void InitDefaultValue(float value)
    {
        // Sets the value without firing the slider's change event; the label is truncated to an
        // int, e.g. a range of 0 to 2 and a value of 0.5 give 25.
        slider.SetValueWithoutNotify(value);
        var textValue = (int)((value - slider.minValue) * 100 / (slider.maxValue - slider.minValue));
        textField.text = textValue.ToString();
    }
    public void InitDefaultValue_ShowTrueValue(float value)
    {
        slider.SetValueWithoutNotify(value);
        textField.text = value.ToString("n1");
    }

    private void Awake()
    {
        UpdateSliderValue(slider.value);
    }

    // 将 textField.text 修改为 0 ~ 100
    public void UpdateSliderValue(float value)
    {
        var textValue = (int)((value - slider.minValue) * 100 / (slider.maxValue - slider.minValue));
        textField.text = textValue.ToString();
    }

    public void UpdateSliderValue_ShowTrueValue(float value)
    {
        textField.text = value.ToString("n1");
    }

    public void IncreaseValue()
    {
        // The step is in slider units, not percent, and assigning value notifies the slider's
        // listeners.
        slider.value += valueStep;
    }

    public void DecreaseValue()
    {
        slider.value -= valueStep;
    }

    public void SetMinMaxValue(float minValue = 0, float maxValue = 100)
    {
        slider.minValue = minValue;
        slider.maxValue = maxValue;
    }
}
