/*
 * Drives one row of the quest log list. SetupQuestLogTab fills the icon, localized name and two
 * toggles from a QuestLogItemData and shows the row, and OnClosePopup empties and hides it. A
 * toggle change writes the player's choice to the profile, either the guide-location blacklist or
 * the world-map tracking list. It then updates the quest log manager's status for the item and
 * plays a UI sound. The guide toggle also adds or removes the item's world-map marker. Clicking
 * the row highlights its background and asks the quest log panel to show this quest's details.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PlayerData;
using UnityEngine.Events;

public class QuestLogTab : MonoBehaviour
{
    [SerializeField]
    private Sprite HighlightSprite;
    [SerializeField]
    private Sprite defaultSprite;
    [SerializeField]
    private Image bg;
    [SerializeField]
    private Image questIcon;
    [SerializeField]
    private Image questNameDimmer;
    [SerializeField]
    private TextMeshProUGUI questName;
    [SerializeField]
    private Toggle guideLoToggle;
    [SerializeField]
    private Toggle worldTrackToggle;
    [SerializeField]
    private Button tabButton;

    /// <summary>
    /// Set by SetupQuestLogTab and cleared by OnClosePopup; the toggle handlers and SelectTab read
    /// it, so they rely on setup having run first.
    /// </summary>
    private QuestLogItemData currentLogData;
    private string currentItemID;

    /// <summary>
    /// Listeners are added only here, so setting the row up again for another item reuses the same
    /// handlers instead of stacking new ones.
    /// </summary>
    public void Start() {
        questNameDimmer.gameObject.SetActive(false);
        guideLoToggle.onValueChanged.AddListener(OnGuidLocToggle);
        worldTrackToggle.onValueChanged.AddListener(OnWorlmapToggle);
        tabButton.onClick.AddListener(SelectTab);
        DefaultBG();
    }

    public void SetupQuestLogTab(string itemIDIn, QuestLogItemData logData) {
        currentItemID = itemIDIn;
        currentLogData = logData;
        // An OfficerVisualID of -1 means there is no officer icon, so the icon is looked up by the
        // name of the guide map icon type instead.
        if (logData.OfficerVisualID == -1) {
            questIcon.sprite = IconSpriteManager.Inst.GetQuestGuideIcon(currentLogData.GuideMapIconType.ToString());
        }
        else {
            questIcon.sprite = OfficersManager.LoadOfficerQuestIcon(currentLogData.OfficerVisualID);
        }
        questName.SetText(LocalizationManager.Inst.GetLocalizedValue(currentLogData.QuestName));


        // Items flagged this way hide the guide toggle entirely; all others show it with its saved
        // state.
        bool isNoGuideLoQuestLogItem = GameItemManager.Inst.GetItemData(currentItemID).IsNoGuideLoQuestLogItem;
        if (isNoGuideLoQuestLogItem) {
            guideLoToggle.gameObject.SetActive(false);
        }
        else {
            // SetIsOnWithoutNotify restores the saved state without firing OnGuidLocToggle, so
            // setup does not rewrite the profile, move markers or play sounds.
            guideLoToggle.SetIsOnWithoutNotify(currentLogData.IsShowingGuideLo);
            guideLoToggle.gameObject.SetActive(true);
        }

        worldTrackToggle.SetIsOnWithoutNotify(currentLogData.IsTrackedInWorldmap);

        gameObject.SetActive(true);
    }

    /// <summary>
    /// The marker and manager status change only when the item is found in the inventory by its
    /// UUID, but the sound plays either way.
    /// </summary>
    private void OnGuidLocToggle(bool isOn) {
        if (isOn) {
            //True
            PlayerData.Inventory.ItemSaveData itemSaveData = PlayerManager.Inst.Inventory.GetItemSaveDataByUUID(currentLogData.ItemUUID.ToString());
            if(itemSaveData != null) {
                PlayerManager.Inst.Profile.RemoveFromBlackListedGuidLocationIDList(currentItemID);
                // With a persistence panel present the world-map marker is updated directly;
                // otherwise the request is registered with the player's quest data.
                if (PersistencePanel.Inst) {
                    PersistencePanel.Inst.worldmap.ProcessItemMarker(itemSaveData);
                }
                else {
                    PlayerManager.Inst.Quests.RegisterToProcessItemMarker(itemSaveData);
                }

                QuestLogManager.Inst.SetQuestLogItemGuideLoStatus(currentItemID, true);
            }
            AkSoundEngine.PostEvent("Play_GUI_Weapon_Ready", CameraManager.Inst.MainCamera.gameObject);
        }
        else {
            //False
            PlayerData.Inventory.ItemSaveData itemSaveData = PlayerManager.Inst.Inventory.GetItemSaveDataByUUID(currentLogData.ItemUUID.ToString());
            if (itemSaveData != null) {
                PlayerManager.Inst.Profile.AddToBlackListedGuidLocationIDList(currentItemID);
                if (PersistencePanel.Inst != null) {
                    PersistencePanel.Inst.worldmap.RemoveItemMarker(itemSaveData);
                }
                else {
                    PlayerManager.Inst.Quests.RegisterToRemoveItemMarker(itemSaveData);
                }
                QuestLogManager.Inst.SetQuestLogItemGuideLoStatus(currentItemID, false);
            }
            AkSoundEngine.PostEvent("Play_GUI_Skill_Ready", CameraManager.Inst.MainCamera.gameObject);
        }
        
        
    }

    /// <summary>
    /// The profile's tracking list changed here is the list WorldmapQuestLogGroup reads to fill its
    /// world-map tabs.
    /// </summary>
    private void OnWorlmapToggle(bool isOn) {
        if (isOn) {
            //True
            PlayerManager.Inst.Profile.AddToWorldmapTrackingItemIDList(currentItemID);
            QuestLogManager.Inst.SetQuestLogItemWorldTrackStatus(currentItemID, true);
            AkSoundEngine.PostEvent("Play_GUI_Weapon_Ready", CameraManager.Inst.MainCamera.gameObject);

        }
        else {
            //False
            PlayerManager.Inst.Profile.RemoveFromWorldmapTrackingItemIDList(currentItemID);
            QuestLogManager.Inst.SetQuestLogItemWorldTrackStatus(currentItemID, false);
            AkSoundEngine.PostEvent("Play_GUI_Skill_Ready", CameraManager.Inst.MainCamera.gameObject);
        }
        
    }

    /// <summary>
    /// Highlights this row before passing itself to the quest log panel, which then shows this
    /// row's data in the detail view.
    /// </summary>
    private void SelectTab() {
        HighlightBG();
        PersistencePanel.Inst.QuestLogPanel.DisableAllTabBorder(this);
        PersistencePanel.Inst.QuestLogPanel.ShowQuestDetail(currentLogData);
    }

    /// <summary>
    /// Returns the row to its empty, hidden state so the same object can be set up again for
    /// another item.
    /// </summary>
    public void OnClosePopup() {
        DefaultBG();
        questName.SetText("");
        currentItemID = "";
        currentLogData = null;
        gameObject.SetActive(false);
    }

    public void HighlightBG() {
        bg.sprite = HighlightSprite;
    }

    public void DefaultBG() {
        bg.sprite = defaultSprite;
    }
}
