/*
 * Holds the UI references of one officer portrait entry and exposes its parent notifyable UI and
 * the select toggle state. Unlike OfficerLabelTemplate, SetToggleOn here changes only the toggle
 * and has no mask to update.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OfficerPortraitTemplate : MonoBehaviour
{
    [SerializeField]
    private Image portrait = null;
    [SerializeField]
    private Image classSymbol = null;
    [SerializeField]
    private Toggle selectToggle = null;
    [SerializeField]
    private ParentNotifyableUI rootNotifyableUI = null;
    [SerializeField]
    private TextMeshProUGUI classTxt = null;
    [SerializeField]
    private TextMeshProUGUI officerName = null;
    [SerializeField]
    private TextMeshProUGUI lvTxt = null;
    [SerializeField]
    private Slider lvSlider = null;

    public ParentNotifyableUI NotifyableUI
    {
        get
        {
            return rootNotifyableUI;
        }
        set
        {
            rootNotifyableUI = value;
        }
    }

    public void SetToggleOn(bool isOn)
    {
        selectToggle.isOn = isOn;
    }
}
