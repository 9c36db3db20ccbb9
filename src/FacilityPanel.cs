/*
 * Full-screen popup that lists the facility buttons for one facility type. Buttons are cloned from
 * a template, each copying the panel's current type at creation, so the type should be set before
 * AddFacility. A main list serves lookup by id, counting and ordering. A second list holds
 * upgradable buttons, so UpdateUpgradableButtons can refresh their costs and requirement state
 * together. Sorting reorders both the list and the on-screen siblings.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FacilityPanel : BaseFullScreenPopup
{
    [SerializeField] private Image headerIcon;
    [SerializeField] private TextMeshProUGUI headerText;
    [SerializeField] private RectTransform headerRect;
    [SerializeField] private TextMeshProUGUI optionalText;
    [SerializeField] private FacilityButton facilityButtonTemplate;
    [SerializeField] private Transform facilityButtonContainer;

    private Facilities.FacilityTypes currentFacilityType;
    private List<FacilityButton> facilityButtonList = new List<FacilityButton>();
    private List<FacilityButton> upgradableFacilitiesButton = new List<FacilityButton>();

    public List<int> currentFacilitiesList;


    public Facilities.FacilityTypes CurrentFacilityType { get => currentFacilityType; set => currentFacilityType = value; }

    /// <summary>
    /// Ship information popups are closed before the base open and the transition run.
    /// </summary>
    public override void OpenPopup()
    {
        PersistencePanel.Inst.CloseAllShipInformationPopups();
        base.OpenPopup();
        mainUiTransition.PlayTransitionIn(null, false);
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        mainUiTransition.PlayTransitionOut(null, false);
    }

    /// <summary>
    /// Both strings are localization keys wrapped in the same rich-text style. The optional line is
    /// skipped when no text field is assigned.
    /// </summary>
    public void SetHeaderText(string text, string optionalTxt)
    {
        headerText.SetText("<style=\"medalliongold\">" + LocalizationManager.Inst.GetLocalizedValue(text) + "</style>");
        if (optionalText != null)
        {
            optionalText.SetText("<style=\"medalliongold\">" + LocalizationManager.Inst.GetLocalizedValue(optionalTxt) + "</style>");
        }
    }

    public void SetHeaderIcon(Sprite iconSprite)
    {
        headerIcon.sprite = iconSprite;
        LayoutRebuilder.ForceRebuildLayoutImmediate(headerRect);
    }

    /// <summary>
    /// The data's raw Name becomes the object name while its localized form becomes the title. This
    /// overload also enables the button's notification component.
    /// </summary>
    public FacilityButton AddFacility(FacilityData data, Sprite icon, UnityAction<FacilityButton> callback, int facilityID)
    {
        var newFacilityButton =  AddFacility(data.Name, LocalizationManager.Inst.GetLocalizedValue(data.Name), LocalizationManager.Inst.GetLocalizedValue(data.ShortDescription)
            , LocalizationManager.Inst.GetLocalizedValue(data.Description), icon, callback, facilityID);
        newFacilityButton.NotifyableUI.enabled = true;
        return newFacilityButton;
    }

    /// <summary>
    /// The id is assigned before texts and listeners. additiveShortDes is appended to the short
    /// description.
    /// </summary>
    public FacilityButton AddFacility(string buttonName, string titleStr, string shortDescStr, string descStr, Sprite icon, UnityAction<FacilityButton> callback, int facilityID, string additiveShortDes = "")
    {
        var newFacilityButton = Instantiate(facilityButtonTemplate, facilityButtonContainer);
        newFacilityButton.gameObject.SetActive(true);

        newFacilityButton.name = buttonName + "Button";

        newFacilityButton.FacilityType = currentFacilityType;
        newFacilityButton.FacilityId = facilityID;

        newFacilityButton.SetButtonText(titleStr, shortDescStr, descStr, additiveShortDes);

        newFacilityButton.SetIconSprite(icon);

        newFacilityButton.AddOnClickListener(callback);

        facilityButtonList.Add(newFacilityButton);
        return newFacilityButton;
    }

    /// <summary>
    /// Removes the button from both lists and destroys its object. The popup is not closed here
    /// even if this was the last button.
    /// </summary>
    public void RemoveFacility(FacilityButton button)
    {
        facilityButtonList.Remove(button);
        if (upgradableFacilitiesButton.Contains(button))
        {
            upgradableFacilitiesButton.Remove(button);
        }
        Destroy(button.gameObject);
    }

    internal void SetFacilityType(Facilities.FacilityTypes type)
    {
        currentFacilityType = type;
    }

    /// <summary>
    /// Linear search that returns the first button with that id, or null.
    /// </summary>
    public FacilityButton GetFacilityByID(int facilityId)
    {
        foreach(var facility in facilityButtonList)
        {
            if (facility.FacilityId == facilityId)
                return facility;
        }

        return null;
    }

    public int FacilityCount()
    {
        return facilityButtonList.Count;
    }

    public void AddUpgradableButton(FacilityButton upgradableButton)
    {
        upgradableFacilitiesButton.Add(upgradableButton);
    }

    public void UpdateUpgradableButtons()
    {
        if (upgradableFacilitiesButton.Count > 0)
        {
            foreach (var upgradableButton in upgradableFacilitiesButton)
            {
                upgradableButton.ReloadUpgradeResourceRowList();
                upgradableButton.UpdateRequiredSection();
            }
        }
    }



    /// <summary>
    /// Without currentFacilitiesList, buttons are ordered by id. With it, each button's rank is its
    /// id's index in that list, so ids not in it get -1 and come first. For example, list [7,3]
    /// with buttons 3, 7 and 9 sorts to 9, 7, 3. Sibling indices are then set to match the new
    /// order.
    /// </summary>
    public void SortingFacilitiesButton()
    {
        if (currentFacilitiesList == null)
        {
            facilityButtonList = facilityButtonList.OrderBy(i => i.FacilityId).ToList();
        }
        else
        {
            for (int i = facilityButtonList.Count - 1; i >= 0; i--)
                facilityButtonList[i].orderValue = currentFacilitiesList.IndexOf(facilityButtonList[i].FacilityId);
            facilityButtonList = facilityButtonList.OrderBy(i => i.orderValue).ToList();
        }
        
        for (int i = facilityButtonList.Count - 1; i >= 0; i--)
        {
            facilityButtonList[i].transform.SetSiblingIndex(i);
        }

        // An open popup closes itself once no buttons remain.
        if (isPopupOpened && facilityButtonList.Count <= 0) ClosePopup();
    }
}
