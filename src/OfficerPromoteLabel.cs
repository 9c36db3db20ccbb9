/*
 * Shows the items needed to promote an officer to the next level, enables promotion when those
 * items are owned, and runs the confirm-then-success popup flow. SetupLabel rebuilds the
 * requirement icons and the owned-item lookup each time an officer is loaded. The promote button
 * opens a two-button popup in PersistencePanel, and its Promote action calls ProcessPromotion. The
 * promotedOfficer flag carries the outcome to the popup's close callback, which waits for the end
 * of the frame, reuses the same popup for a success message, and then rebuilds the roster. Level
 * 10 is the highest level given a requirement.
 */
using GameData;
using GameData.Item;
using GameData.Officers;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UI;

public class OfficerPromoteLabel : MonoBehaviour
{
    /// <summary>
    /// Localization keys, passed through LocalizationManager before they are displayed.
    /// </summary>
    const string header = "officer_promoteofficer";
    const string headerPromoteSuccess = "officer_promotesuccess";
    const string headerPromoteCancel = "officer_promotioncanceled";
    const string officerLevelMsg = "officer_levelmessage";
    const string buttonCancel = "button_cancel";
    const string buttonPromote = "button_promote";
    const string buttonContinue = "button_continue";
    const string officerLevelUp = "officer_levelup";
    const string content = "officer_promotionrequiresitems";

    [SerializeField] private Color headerColor;
    [SerializeField] private Color contentColor;
    [SerializeField] private Color officerNameColor;
    [SerializeField] private InventoryItemToggle itemToggleTemplate = null;
    [SerializeField] private Button promoteBtn = null;
    [SerializeField] private Transform container = null;
    [SerializeField] private GameObject maxOutTxt = null;

    private OfficerSaveData officerSaveData = null;
    private OfficersData officersData = null;
    /// <summary>
    /// Level the loaded requirement leads to, shown in the level-up message; -1 until a requirement
    /// is loaded.
    /// </summary>
    private int targetPromotionLevel = -1;
    [SerializeField] private OfficerRosterPanel rosterPanel = null;
    private OfficerDetailPanel officerDetailPanel = null;

    private OfficerPromoteRequirement currentRequireData = null;
    /// <summary>
    /// Toggles created for visible requirements; AllRequirementMet reads them.
    /// </summary>
    private List<InventoryItemToggle> spawnedItem = new List<InventoryItemToggle>();
    /// <summary>
    /// Maps each owned item's UUID to its item id across the treasury, fleet cargo and warehouse;
    /// counting the values that equal an id gives the number of that item owned.
    /// </summary>
    private Dictionary<int, string> fleetItemDict = new Dictionary<int, string>();
    /// <summary>
    /// Set only after a successful promotion and cleared when the success popup is shown or the
    /// promotion is cancelled.
    /// </summary>
    private bool promotedOfficer = false;

    public void Initialize(OfficerDetailPanel detailPanel)
    {
        officerDetailPanel = detailPanel;

        promoteBtn.onClick.AddListener(() => OpenConfirmationPanel());
        maxOutTxt.SetActive(false);
    }

    public void SetupLabel(OfficerSaveData saveData, OfficersData data)
    {
        // Forgets toggles from the previous officer and destroys their objects before new ones are
        // built.
        spawnedItem.Clear();
        ClearContainer();
        officerSaveData = saveData;
        officersData = data;

        // Kept off until every check below has passed.
        promoteBtn.interactable = false;
        // The max-out text shows only at exactly level 10.
        maxOutTxt.SetActive(officerSaveData.CurrentLevel == 10);

        //Setup promote requirement
        if (officerSaveData.CurrentLevel + 1 <= 10)
        {
            // Only reached when the next level is at most 10; a missing requirement for that level
            // hides the label and button, and so does level 10.
            currentRequireData = officersData.GetPromotionRequirementAtLevel(officerSaveData.CurrentLevel + 1);
            if (currentRequireData != null)
            {
                targetPromotionLevel = currentRequireData.Level;
                fleetItemDict.Clear();

                // Treasury entries are added one by one with Add, which throws on a UUID already
                // present; cargo and warehouse items are merged in afterwards.
                List<PlayerData.Inventory.ItemSaveData> fleetItem = PlayerManager.Inst.Inventory.GetAllTreasuryItems();
                foreach (PlayerData.Inventory.ItemSaveData itemSaveData in fleetItem)
                    fleetItemDict.Add(itemSaveData.UUID, itemSaveData.Id);
                fleetItemDict.AddRange(PlayerManager.Inst.Inventory.GetFleetCargoAndWarehouseItems());

                for (int i = 0; i < currentRequireData.ItemIDs.Count; i++)
                {
                    InventoryItemToggle itemToggle = null;

                    var itemData = GameItemManager.Inst.GetItemData(currentRequireData.ItemIDs[i]);
                    // Unknown or hidden items get no toggle, so AllRequirementMet never counts
                    // them.
                    if (itemData != null && itemData.Visibility != ItemVisibility.Hidden)
                    {
                        itemToggle = CloneItemButton(itemToggleTemplate);
                        spawnedItem.Add(itemToggle);
                        itemToggle.name = "itemIDRe_" + currentRequireData.ItemIDs[i];
                        itemToggle.ItemId = currentRequireData.ItemIDs[i];
                        itemToggle.SetSprite();
                        itemToggle.SetRequirementCompleted(false);

                        // The stack count is shown only when an amount exists at the same position
                        // as the id.
                        if (currentRequireData.ItemAmount.Count > i)
                        {
                            itemToggle.SetItemStackCount(currentRequireData.ItemAmount[i]);
                        }
                        if (itemToggle.NormalButton)
                        {
                            itemToggle.NormalButton.interactable = false;
                        }
                        // Counts owned entries with this id, one per UUID; for example, a
                        // requirement of 3 with two matching UUIDs leaves the toggle incomplete
                        // and its image inactive.
                        if (fleetItemDict.ContainsValue(currentRequireData.ItemIDs[i]))
                        {
                            if (fleetItemDict.ToList().FindAll(x => x.Value == currentRequireData.ItemIDs[i]).Count >= currentRequireData.ItemAmount[i])
                            {
                                itemToggle.SetInactiveImage(false);
                                itemToggle.SetRequirementCompleted(true);
                            }
                        }
                        itemToggle.transform.SetParent(container, false);
                        itemToggle.SetAllowItemTrackerOpenPopupLink(true);
                    }
                }

                // Both the item toggles and the officer manager's own checks must pass.
                promoteBtn.interactable = AllRequirementMet() && PlayerManager.Inst.Officers.CheckAllPromoteRequirementMet(officerSaveData);
                EnableOfficerLabel(true);
            }
            else
            {
                EnableOfficerLabel(false);
            }
        }
        else
        {
            EnableOfficerLabel(false);
        }
    }

    /// <summary>
    /// True when no toggle reports a blocking inactive state, and also when no toggles were
    /// spawned.
    /// </summary>
    private bool AllRequirementMet()
    {
        for (int i = 0; i < spawnedItem.Count; i++)
        {
            if (spawnedItem[i].InActiveIsBlocking())
                return false;
        }
        return true;
    }

    /// <summary>
    /// Clones start with the inactive image, and callers turn it off once the requirement is met.
    /// </summary>
    private InventoryItemToggle CloneItemButton(InventoryItemToggle template)
    {
        var btn = Instantiate(template);
        btn.SetInactiveImage(true);
        btn.gameObject.SetActive(true);
        return btn;
    }

    private void EnableOfficerLabel(bool enable)
    {
        gameObject.SetActive(enable);
        promoteBtn.gameObject.SetActive(enable);
    }

    private void OpenConfirmationPanel()
    {
		// Colors and requirement icons are applied, and the close callback registered, before the
		// popup is built.
		PersistencePanel.Inst.OfficerConfirmationPopup.SetHeaderColor(headerColor);
		PersistencePanel.Inst.OfficerConfirmationPopup.SetBeginTxtColor(contentColor);

		SpawnRequirementIconForConfirmation();

		// The close callback starts the coroutine, which shows nothing unless ProcessPromotion set
		// promotedOfficer.
		PersistencePanel.Inst.OfficerConfirmationPopup.RegisterOnClosePopup(() =>
        {
            StartCoroutine(DelayCallContinuePanel());
        });

        PersistencePanel.Inst.OfficerConfirmationPopup.SetupTwoButtonConfirmationPopup(
            LocalizationManager.Inst.GetLocalizedValue(header),
            LocalizationManager.Inst.GetLocalizedValue(content),
            null, null,
            LocalizationManager.Inst.GetLocalizedValue(buttonCancel),
            LocalizationManager.Inst.GetLocalizedValue(buttonPromote),
            CancelPromote,
            () => ProcessPromotion(),
            SfxEnum.Play_GUI_Close, SfxEnum.None);
    }

    /// <summary>
    /// Waits for the end of the frame before reusing the confirmation popup.
    /// </summary>
    IEnumerator DelayCallContinuePanel()
    {
        yield return new WaitForEndOfFrame();

        if (promotedOfficer)
        {
			// Reuses the confirmation popup for the success message and replaces a null level-up
			// string with an empty one.
			PersistencePanel.Inst.OfficerConfirmationPopup.SetupOneButtonConfirmationPopup(LocalizationManager.Inst.GetLocalizedValue(headerPromoteSuccess),  
				$" {LocalizationManager.Inst.GetLocalizedValue(officersData.Name)}, {LocalizationManager.Inst.GetLocalizedValue(officersData.Alias)} ",
				LocalizationManager.Inst.GetLocalizedValue(officerLevelUp) ??"",
 
                  null, 
                  LocalizationManager.Inst.GetLocalizedValue(buttonContinue), 
                ResetRosterPanel,
                SfxEnum.Play_GUI_Close);

            PersistencePanel.Inst.OfficerConfirmationPopup.SetBeginTxtColor(officerNameColor);
            // Cleared so that a later close of the popup does not show the success message again.
            promotedOfficer = false;

            AkSoundEngine.PostEvent("Play_GUI_Promote_Officer", CameraManager.Inst.MainCamera.gameObject);
        }
    }

    /// <summary>
    /// Copies the requirement toggles into the popup, all marked complete, since the promote button
    /// is only interactable when the requirements pass; the copies are parented to the popup's
    /// image group rather than the container and are also added to spawnedItem.
    /// </summary>
    private void SpawnRequirementIconForConfirmation()
    {
        if (currentRequireData != null)
        {
            for (int i = 0; i < currentRequireData.ItemIDs.Count; i++)
            {
                InventoryItemToggle itemToggle = null;

                ItemData itemData = GameItemManager.Inst.GetItemData(currentRequireData.ItemIDs[i]);
                if (itemData != null)
                {
                    if (itemData.Visibility != ItemVisibility.Hidden)
                    {
                        itemToggle = CloneItemButton(itemToggleTemplate);
                        spawnedItem.Add(itemToggle);
                        itemToggle.name = "itemIDRe_" + currentRequireData.ItemIDs[i];
                        itemToggle.ItemId = currentRequireData.ItemIDs[i];
                        itemToggle.SetSprite();
                        itemToggle.SetRequirementCompleted(false);

                        if (currentRequireData.ItemAmount.Count > i)
                        {
                            itemToggle.SetItemStackCount(currentRequireData.ItemAmount[i]);
                        }
                        if (itemToggle.NormalButton)
                        {
                            itemToggle.NormalButton.interactable = false;
                        }
                        itemToggle.SetInactiveImage(false);
                        itemToggle.SetRequirementCompleted(true);
                    }
                    // Still null for hidden items, so those items get no icon in the popup.
                    if (itemToggle != null)
                        PersistencePanel.Inst.OfficerConfirmationPopup.AddTransformToImageGrp(itemToggle.transform);
                }
            }
        }
    }

    private void ProcessPromotion()
    {
        // Nothing changes unless the required items are removed, but the selected UUID is stored
        // below either way.
        if (PlayerManager.Inst.Officers.RemoveRequirementItemOnPromoteOfficer(officerSaveData))
        {
            // Reassigns from the returned save data, so the calls and message that follow use the
            // updated officer.
            officerSaveData = PlayerManager.Inst.Officers.CalculateOfficerPoint(officerSaveData, false, true, false);
            OfficerWorldManager.Inst.Set(officerSaveData);
            // The officer aboard the flagship takes the new level's skills at once, as a level won in battle does.
            PlayerManager.Inst.Airship.GetPlayerShip().OfficerSkillSystem.Officers.Find(o => o.UUID == officerSaveData.UUID)?.InitOfficerSkill(officerSaveData.CurrentLevel);

            promotedOfficer = true;
            // The localized message takes the officer's name as {0} and the target level as {1}.
            string formattedString = string.Format(LocalizationManager.Inst.GetLocalizedValue(officerLevelMsg), 
                  LocalizationManager.Inst.GetLocalizedValue(officersData.Name),
                  targetPromotionLevel);
            MessageSystem.GetInstance().AddMessage(MessageSystem.MessageType.System, formattedString );
        }
        // Makes the roster select this officer when ResetRosterPanel rebuilds the lists.
        rosterPanel.SetCurrentSelectOfficer(officerSaveData.UUID);
    }

    private void ResetRosterPanel()
    {
        // Rebuilds the roster and returns the detail panel to the career tab.
        rosterPanel.CreateOfficerLists();
        officerDetailPanel.SwitchCareerTab(true);
    }

    private void CancelPromote()
    {
        promotedOfficer = false;
    }

    /// <summary>
    /// Unity's Destroy takes effect later in the frame, so childCount does not shrink during the
    /// loop and every index stays valid; the template is skipped so it can be cloned again.
    /// </summary>
    private void ClearContainer()
    {
        for (int i = 0; i < container.childCount; i++)
        {
            if (container.GetChild(i) != itemToggleTemplate.transform)
            {
                Destroy(container.GetChild(i).gameObject);
            }
        }
    }
}
