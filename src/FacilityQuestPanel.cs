/*
 * Popup that shows one facility's quest line. It resolves the quest owner, fills the officer
 * portrait and full name, then hands the quest list and its save data to the inner QuestPanel.
 * SetPortRef and SetButtonParent must be called before SetupQuestLineID: creating a first save and
 * sending notifications read the port's location id and the button's type and id. Closing is
 * refused while the quest panel plays a delivery sequence.
 */
using QuestSystem;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FacilityQuestPanel : BaseFullScreenPopup
{
    [SerializeField] private Image portraitImage;
    [SerializeField] private QuestPanel questPanel;

    private PortLocationPoint currentPort;
    private FacilityButton currentFacilityButton;
    private StringBuilder sb = new StringBuilder();
    private bool isPanelActive = false;

    /// <summary>
    /// Opens without force-closing other popups and tracks its own active flag.
    /// </summary>
    public override void OpenPopup()
    {
        OpenPopupWithoutForceCloseOthers();
        isPanelActive = true;
        mainUiTransition.PlayTransitionIn(null, false);
    }

    public override void ClosePopup()
    {
        // Returning early leaves the panel open and its active flag set until the delivery
        // sequence ends.
        if (questPanel.IsPlayingDeliverySequence)
            return;

        base.ClosePopup();
        mainUiTransition.PlayTransitionOut(null, false);
        isPanelActive = false;
    }

    public bool IsPanelActive()
    {
        return isPanelActive;
    }


    /// <summary>
    /// The owner and officer are looked up before the id is checked for empty. Nothing is shown if
    /// no quest list is found.
    /// </summary>
    public void SetupQuestLineID(string questLineID)
    {

        var personID = QuestManager.Inst.GetQuestOwner(questLineID);
        var newOfficerProfile =  OfficersManager.Inst.GetOfficerData(personID);

        QuestList questList = null;
        if (!string.IsNullOrEmpty(questLineID))
        {
            questList = QuestManager.Inst.GetQuestListByID(questLineID);
        }



        if (questList != null)
        {
            portraitImage.sprite = OfficersManager.Inst.GetOfficerSplashArt(newOfficerProfile);
            sb.Clear();
            sb.Append(LocalizationManager.Inst.GetLocalizedValue(newOfficerProfile.Title));
            sb.Append(' ');
            sb.Append(LocalizationManager.Inst.GetLocalizedValue(newOfficerProfile.Name));

            // Middle name, surname and alias are each added only when their localized text is
            // non-empty, separated by single spaces. A trailing space is always appended.
            var middleName = LocalizationManager.Inst.GetLocalizedValue(newOfficerProfile.Middlename);
            if (middleName.Length > 0)
            {
                sb.Append(' ');
                sb.Append(middleName);
            }
            var lastName = LocalizationManager.Inst.GetLocalizedValue(newOfficerProfile.Surname);
            if (lastName.Length > 0)
            {
                sb.Append(' ');
                sb.Append(lastName);
            }

            var alias = LocalizationManager.Inst.GetLocalizedValue(newOfficerProfile.Alias);
            if (alias != string.Empty)
            {
                sb.Append(' ');
                sb.Append(alias);
            }

            sb.Append(' ');
            questPanel.SetOfficerName(sb.ToString());

            // When this line has no save yet, a new one is created at step 0 and a notification is
            // raised.
            var saveData = PlayerManager.Inst.Quests.GetQuestSaveByID(questList.QuestLineID);
            if (saveData == null)
            {
                saveData = AddNewFacilityQuest(questList);
            }

            // The delegate is set before SetupQuest, so later quest progress is reported under
            // this facility.
            questPanel.SetNotifyUIDelegate(NotifyFacilityQuest);
            questPanel.SetupQuest(questList, saveData);
            questPanel.PlayTypingDesText();
        }
    }

    public void SetPortRef(PortLocationPoint portLocation)
    {
        currentPort = portLocation;
    }
    public void SetButtonParent(FacilityButton facilityButton)
    {
        currentFacilityButton = facilityButton;
        questPanel.SetupRootNotification(facilityButton.NotifyableUI);
    }


    /// <summary>
    /// Stores the port location id, facility type and facility id as the quest line's notification
    /// key, raises the notification and marks quest data as changed.
    /// </summary>
    private QuestSaveData AddNewFacilityQuest(QuestList questList)
    {
        var questSave = PlayerManager.Inst.Quests.AddNewQuestLineData(questList, 0);
        PlayerManager.Inst.Quests.SetQuestNotificationKey(questList.QuestLineID, new List<string>() { currentPort.LocationId.ToString(), currentFacilityButton.FacilityType.ToString(), currentFacilityButton.FacilityId.ToString() });
        NotifyFacilityQuest(questSave);
        PlayerManager.Inst.Quests.SetDataChanged();
        return questSave;
    }

    private void NotifyFacilityQuest(QuestSaveData questSave)
    {
        GUINotificationManager.Inst.AddFacilityQuestNotify(currentPort.LocationId.ToString(), currentFacilityButton.FacilityType, currentFacilityButton.FacilityId.ToString(), questSave.QuestLineID, questSave.CurrentQuest);
    }
}
