/*
 * Drives one facility entry in a list. It shows the title, descriptions and icon. For upgradable
 * facilities it also builds a level strip, one row per required resource, and an upgrade button
 * that is enabled only when the inventory meets the current level's cost and the optional
 * requirement check passes. SetUpgradableSection must run before the refresh methods, because it
 * sets upgradeLimit and the cost lists that they read. On each rebuild, children of the resource
 * and level groups whose names start with "*" are kept and all others are destroyed.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FacilityButton : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI shortDescText;
    [SerializeField] private TextMeshProUGUI descText;
    [SerializeField] private Image facilitytIcon;
    [SerializeField] private ParentNotifyableUI notifyableUI;
    [SerializeField] private Image imageBG;

    [Header("Upgradable Element")]
    [SerializeField] private GameObject upgradableGrpObj;
    [SerializeField] private GameObject upgradableBGObj;
    [SerializeField] private Transform resourceGrp;
    [SerializeField] private UpgradeResourceRow upgradeResourceRowTemplate;
    [SerializeField] private Transform levelIconGrp;
    [SerializeField] private Image levelIconTemplate;
    [SerializeField] private Sprite levelUpSprite;
    [SerializeField] private Sprite levelSlotSprite;
    [SerializeField] private TextMeshProUGUI levelText;
    [SerializeField] private Button upgradeButton;

    [SerializeField] private GameObject upgradeResourcesGrpObj;
    [SerializeField] private TextMeshProUGUI requirdText;

    [SerializeField] private GameObject starIcon;
    [SerializeField] private RectTransform rebuildRectTransform;

    private Facilities.FacilityTypes currentFacilityType;
    private int facilityId;
    public ParentNotifyableUI NotifyableUI { get { return notifyableUI; } }
    /// <summary>
    /// Setting the id also pushes it, as text, into the notification key, so badges on this button
    /// follow the facility id.
    /// </summary>
    public int FacilityId { 
        get 
        {
            return facilityId;
        }
        set 
        {
            facilityId = value;            
            notifyableUI.SetNotifyKey(facilityId.ToString());
        } 
    }
    public Facilities.FacilityTypes FacilityType { get { return currentFacilityType; }
        set
        {
            currentFacilityType = value;
        }
    }

    private int upgradeLimit;
    private List<UpgradeResourceRow> upgradeResourceRowList;
    private List<string> expansionItemList;
    private List<int> expansionAmountList;
    private string requiredDes;
    private FacilityRequiredChecker checker;
    public int orderValue;

    /// <summary>
    /// Only shortDescStr decides whether the short description is visible; additiveShortDes is
    /// appended but cannot make an empty short description show.
    /// </summary>
    public void SetButtonText(string titleStr, string shortDescStr, string descStr, string additiveShortDes)
    {
        titleText.SetText(titleStr);
        shortDescText.gameObject.SetActive(!string.IsNullOrEmpty(shortDescStr));
        shortDescText.SetText(shortDescStr + additiveShortDes);

        descText.gameObject.SetActive(!string.IsNullOrEmpty(descStr));
        descText.SetText(descStr);
    }

    /// <summary>
    /// Unlike SetButtonText, the short description here is a localization key that is looked up
    /// before the suffix is appended.
    /// </summary>
    public void SetButtonShortDescText(string shortDescStr, string additiveShortDes)
    {
        shortDescText.gameObject.SetActive(!string.IsNullOrEmpty(shortDescStr));
        shortDescText.SetText(LocalizationManager.Inst.GetLocalizedValue(shortDescStr) + additiveShortDes);
    }

    public void SetIconSprite(Sprite icon)
    {
        facilitytIcon.sprite = icon;
    }

    public void SetButtonBGSprite(Sprite bgSprite)
    {
        imageBG.sprite = bgSprite;
    }
    /// <summary>
    /// Each call adds another listener, so registering twice invokes the callback twice per click.
    /// The button passes itself to the callback.
    /// </summary>
    public void AddOnClickListener(UnityAction<FacilityButton> call)
    {
        button.onClick.AddListener(() =>
        {
            call.Invoke(this);
        });
    }
    /// <summary>
    /// upgradeLimit is the number of upgrade values; at or beyond it no cost remains and both lists
    /// are empty. For example, with 3 upgrade values and currentUpgrade 1, the costs come from
    /// ExpansionItemID[1] and ExpansionItemAmount[1], matched index by index.
    /// </summary>
    public void SetUpgradableSection(int currentUpgrade, UpgradableFacilityData upgradableFacilityData, UnityAction callback)
    {
        upgradeLimit = upgradableFacilityData.UpgradedValue.Count;

        if (upgradeLimit <= currentUpgrade)
        {
            expansionItemList = new List<string>();
            expansionAmountList = new List<int>();
        }
        else
        {
            expansionItemList = upgradableFacilityData.ExpansionItemID[currentUpgrade];
            expansionAmountList = upgradableFacilityData.ExpansionItemAmount[currentUpgrade];
        }

        // The plain description is hidden here, but ReloadUpgradeTime turns it back on with the
        // full-upgrade text when the facility is at its limit.
        descText.gameObject.SetActive(false);
        upgradableGrpObj.SetActive(true);
        ReloadUpgradeTime(currentUpgrade);

        // Listeners accumulate, so running this setup more than once on the same button stacks
        // callbacks.
        upgradeButton.onClick.AddListener(() =>
        {
            callback?.Invoke();
        });
        GenerateUpgradeResourceRow(expansionItemList, expansionAmountList);
        ReloadUpgradeButton();
    }

    public void SetupRequiredSection(string requiredDesIn, FacilityRequiredChecker checkerIn)
    {
        requiredDes = requiredDesIn;
        checker = checkerIn;
        UpdateRequiredSection();
    }

    /// <summary>
    /// When a checker exists and returns false, the requirement text replaces the cost rows and the
    /// button is disabled. Otherwise the cost rows reappear and the inventory check sets the button
    /// state, or the button is simply enabled if no upgrade section was set up.
    /// </summary>
    public void UpdateRequiredSection()
    {
        if (checker != null && !checker.Invoke())
        {
            requirdText.text = requiredDes;
            upgradeResourcesGrpObj.SetActive(false);
            upgradeButton.interactable = false;
        }
        else
        {
            requirdText.text = "";
            upgradeResourcesGrpObj.SetActive(true);
            if (expansionItemList != null)
                ReloadUpgradeButton();
            else
                upgradeButton.interactable = true;
        }
    }


    /// <summary>
    /// Builds a condition string of item&gt;=amount pairs joined by '|' and asks the inventory
    /// whether all of them hold. For example, items A and B with amounts 2 and 5 give
    /// "A&gt;=2|B&gt;=5". With no cost items, as at the limit, the button is disabled. The global
    /// tooltip is hidden on every call.
    /// </summary>
    private void ReloadUpgradeButton()
    {
        string strCheck = "";
        for (int i = 0; i < expansionItemList.Count; i++)
        {
            strCheck += $"{expansionItemList[i]}>={expansionAmountList[i]}|";
        }

        if (strCheck.Length > 0)
        {
            // Drops the trailing '|' left by the loop.
            strCheck = strCheck.Remove(strCheck.Length - 1, 1);
            upgradeButton.interactable = PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(strCheck);
        }
        else
        {
            upgradeButton.interactable = false;
        }
        GlobalTooltipPanel.inst.HideTooltip();
    }

    /// <summary>
    /// Redraws the level icons and the rank label "(current/limit)", colouring the label gold at
    /// the limit, and tints the background differently at level zero. At or past the limit it shows
    /// the full-upgrade text, hides the cost block and upgrade button, and shows the star. Below
    /// the limit it only hides the star, so those hidden objects are not shown again here. The
    /// layout is rebuilt immediately so the new sizes apply in the same frame.
    /// </summary>
    public void ReloadUpgradeTime(int currentUpgrade)
    {
        if (currentUpgrade <= 0)
        {
            imageBG.color = new Color(0, 1, 1);
        }
        else
        {
            imageBG.color = new Color(1, 1, 1);
        }

        GenerateLevelRow(currentUpgrade);
        if (currentUpgrade == upgradeLimit)
        {
            levelText.text = LocalizationManager.Inst.GetLocalizedValue("facility_rank") + " " + "(" + currentUpgrade + "/" + upgradeLimit + ")";
            levelText.color = new Color(0.82f, 0.64f, 0.30f);
        }
        else
        {
            levelText.text = LocalizationManager.Inst.GetLocalizedValue("facility_rank") + " " + "(" + currentUpgrade + "/" + upgradeLimit + ")";
            levelText.color = Color.white;
        }

        if (upgradeLimit <= currentUpgrade)
        {
            descText.gameObject.SetActive(true);
            descText.SetText(LocalizationManager.Inst.GetLocalizedValue("Gen_fac_upgrade_fulldes"));

            upgradableBGObj.SetActive(false);
            resourceGrp.gameObject.SetActive(false);
            upgradeButton.gameObject.SetActive(false);

            starIcon.gameObject.SetActive(true);
        }
        else
        {
            starIcon.gameObject.SetActive(false);
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(rebuildRectTransform);
    }

    /// <summary>
    /// Clears the old rows and resets the tracked list, then instantiates one row per item under
    /// resourceGrp. Both lists are read by the same index, so they are expected to have equal
    /// length.
    /// </summary>
    private void GenerateUpgradeResourceRow(List<string> expansionItemList, List<int> expansionAmountList)
    {
        ClearUpgradeResource();

        for (int i = 0; i < expansionItemList.Count; i++)
        {
            var rowTemplate = Instantiate(upgradeResourceRowTemplate, resourceGrp);
            rowTemplate.name = "resource" + i;
            rowTemplate.gameObject.SetActive(true);
            rowTemplate.SetupResorceRow(expansionItemList[i], expansionAmountList[i]);
            upgradeResourceRowList.Add(rowTemplate);
        }
    }
    /// <summary>
    /// Selects costs the same way as SetUpgradableSection but leaves the level strip and listeners
    /// untouched; callers refresh the level display separately through ReloadUpgradeTime.
    /// </summary>
    public void UpdateUpgradeResourceRowList(int currentUpgrade, UpgradableFacilityData upgradableFacilityData)
    {
        if (upgradeLimit <= currentUpgrade)
        {
            expansionItemList = new List<string>();
            expansionAmountList = new List<int>();
        }
        else
        {
            expansionItemList = upgradableFacilityData.ExpansionItemID[currentUpgrade];
            expansionAmountList = upgradableFacilityData.ExpansionItemAmount[currentUpgrade];
        }

        GenerateUpgradeResourceRow(expansionItemList, expansionAmountList);
        ReloadUpgradeButton();
    }

    /// <summary>
    /// Refreshes the existing rows in place, then recomputes the button state.
    /// </summary>
    public void ReloadUpgradeResourceRowList()
    {
        for (int i = 0; i < upgradeResourceRowList.Count; i++)
        {
            upgradeResourceRowList[i].ReloadRow();
        }
        ReloadUpgradeButton();
    }

    /// <summary>
    /// Unity's Destroy is deferred until later in the frame, so childCount stays the same while
    /// this loop runs and indexing by i reaches every child.
    /// </summary>
    private void ClearUpgradeResource()
    {
        Transform child = null;
        for (var i = 0; i < resourceGrp.childCount; i++)
        {
            child = resourceGrp.GetChild(i);
            if (!child.name.StartsWith("*"))
                Destroy(child.gameObject);
        }

        this.upgradeResourceRowList = new List<UpgradeResourceRow>();
    }


    /// <summary>
    /// Draws upgradeLimit icons. The first currentUpgrade icons get the filled sprite and the rest
    /// get the slot sprite; filled icons are tinted gold only when fully upgraded. For example,
    /// limit 4 and current 2 give two filled icons and two slots.
    /// </summary>
    private void GenerateLevelRow(int currentUpgrade)
    {
        ClearUpgradeTime();


        for (int i = 0; i < upgradeLimit; i++)
        {
            var rowTemplate = Instantiate(levelIconTemplate, levelIconGrp);
            rowTemplate.name = "levelIcon" + i;
            rowTemplate.gameObject.SetActive(true);
            
            if(i < currentUpgrade)
            {
                rowTemplate.sprite = levelUpSprite;
                if(currentUpgrade == upgradeLimit)
                {
                    rowTemplate.color = new Color(0.8f, 0.65f, 0.28f);
                }
            }
            else
            {
                rowTemplate.sprite = levelSlotSprite;
            }
        }
    }

    /// <summary>
    /// Uses the same rule as the resource group: children whose names start with "*", such as a
    /// template, stay.
    /// </summary>
    private void ClearUpgradeTime()
    {
        Transform child = null;
        for (var i = 0; i < levelIconGrp.childCount; i++)
        {
            child = levelIconGrp.GetChild(i);
            if (!child.name.StartsWith("*"))
                Destroy(child.gameObject);
        }
    }
}
