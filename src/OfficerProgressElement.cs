/*
 * Level bar showing a title, a slider, and either "current / max" text or a localized max label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OfficerProgressElement : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI titleText = null;
    [SerializeField]
    private TextMeshProUGUI currentText = null;
    [SerializeField]
    private Slider slideController = null;
    [SerializeField]
    private Image fillImage = null;
    
    public void SetTitleText(string title)
    {
        titleText.text = title;
    }

    public void SetValue(int current, int max, bool showMax = false)
    {
        // maxValue is set before value because the slider clamps value to its range; the other
        // order could cut the new value to the old maximum.
        slideController.maxValue = max;
        slideController.value = current;
        if (showMax)
        {
            // Max mode replaces the numbers with the "metric_max" text and forces the slider full.
            currentText.SetText(LocalizationManager.Inst.GetLocalizedValue("metric_max"));
            slideController.value = slideController.maxValue;
        }
        else
        {
            currentText.SetText(string.Format("{0} / {1}", current, max));
        }
    }

    public void ChangeSliderSprite(Sprite target)
    {
        // Without an inspector reference, the fill image is looked up on the slider's fill rect
        // and cached for later calls.
        if (fillImage == null)
        {
            fillImage = slideController.fillRect.GetComponent<Image>();
        }
        fillImage.sprite = target;
    }
}
