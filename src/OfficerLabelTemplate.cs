/*
 * Fills one officer row in a list: portrait, name, localized type, location with an optional
 * facility icon and color, and a level bar drawn by OfficerProgressElement. Awake binds the select
 * toggle so that each change shows or hides the mask and passes the new state to the callback
 * stored by SetupOfficerEntry. That callback is needed before the toggle first changes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
public class OfficerLabelTemplate : MonoBehaviour
{
    public enum LocationColorType
    {
        Resting,
        OnBoard,
        Assigned
    }

    [SerializeField]
    private Image portraitImage = null;
    [SerializeField]
    private ParentNotifyableUI rootNotifyableUI = null;
    [SerializeField]
    private TextMeshProUGUI locationTxt = null;
    [SerializeField]
    private TextMeshProUGUI officerTypeTxt = null;
    [SerializeField]
    private TextMeshProUGUI officerName = null;
    [SerializeField]
    private OfficerProgressElement officerLv = null;
    [SerializeField]
    private Toggle selectToggle = null;
    [SerializeField]
    private GameObject mask = null;
    [SerializeField]
    private Image facilityIcon = null;
    [SerializeField]
    private Color resting = default(Color);
    [SerializeField]
    private Color onboard = default(Color);
    [SerializeField]
    private Color assigned = default(Color);
    [SerializeField]
    private Sprite maxLvSprite = null;
    [SerializeField]
    private Sprite lvSprite = null;
    /// <summary>
    /// Set per entry by SetupOfficerEntry and invoked from the toggle listener with the new on/off
    /// state.
    /// </summary>
    private UnityAction<bool> officeSelectCallback;

    private void Awake()
    {
        selectToggle.onValueChanged.AddListener(delegate(bool isOn)
        {
            mask.SetActive(isOn);
            officeSelectCallback(isOn);
        });
    }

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

    /// <summary>
    /// The mask is set here as well because assigning isOn its current value raises no
    /// onValueChanged, so the listener alone would not update it.
    /// </summary>
    public void SetToggleOn(bool isOn)
    {
        selectToggle.isOn = isOn;
        mask.SetActive(isOn);
    }

    public void EnableToggleInteractable(bool enable)
    {
        selectToggle.interactable = enable;
    }

    public void SetupOfficerEntry(string name, string officerType, Sprite portrait, UnityAction<bool> callback)
    {
        portraitImage.sprite = portrait;
        // Stored before SetToggleOn(false) below, so if the toggle was on, the resulting change
        // event goes to this entry's callback with false.
        officeSelectCallback = callback;
        officerName.SetText(name);
        // The type string becomes part of a localization key, e.g. a type of "Pilot" looks up
        // "officer_type_Pilot".
        officerTypeTxt.SetText(LocalizationManager.Inst.GetLocalizedValue("officer_type_" + officerType));

        selectToggle.enabled = true;
        SetToggleOn(false);
    }


    public void SetLocation(string location, Sprite facilityIconSprite)
    {
        locationTxt.SetText(location);

        // A null sprite hides the icon object rather than showing an empty image.
        if(facilityIconSprite != null)
        {
            facilityIcon.gameObject.SetActive(true);
            facilityIcon.sprite = facilityIconSprite;
        }
        else
        {
            facilityIcon.gameObject.SetActive(false);
        }
    }

    public void SetLocationColor(LocationColorType colorType)
    {
        // Each enum value maps to a color set in the inspector; any other value leaves the current
        // color unchanged.
        switch (colorType)
        {
            case LocationColorType.Resting:
                locationTxt.color = resting;
                break;
            case LocationColorType.OnBoard:
                locationTxt.color = onboard;
                break;
            case LocationColorType.Assigned:
                locationTxt.color = assigned;
                break;                
        }
    }

    public void SetOfficerLv(int currentLv, int currentXP, int max)
    {
        officerLv.SetTitleText(string.Format("Lv. {0}", currentLv));
        // A full bar, e.g. 500 of 500 XP, gets maxLvSprite; anything else gets lvSprite.
        if (currentXP == max)
        {
            officerLv.ChangeSliderSprite(maxLvSprite);
        }
        else
        {
            officerLv.ChangeSliderSprite(lvSprite);
        }
        // Only level 10 passes showMax, which makes the bar show the localized max text and fill
        // completely whatever the XP.
        officerLv.SetValue(currentXP, max, currentLv == 10);
    }

}
