/*
 * Drives the officer detail panel: for the selected officer it sets the portrait and full name,
 * prepares the officer's quest line, and switches between the profile, bio and career tabs. The
 * tab switches read the save and data that SetOfficerDetail stores. Tab switches are blocked while
 * the quest panel plays a delivery sequence. Each switch shows one group and mask, turns the other
 * two toggles off and recolors the labels. Officers without a quest line get the profile toggle
 * forced on and the quest panel hidden.
 */
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OfficerDetailPanel : MonoBehaviour
{
    /// <summary>
    /// Detail marks the bio tab and Quest marks the career tab, as set by SwitchBioTab and
    /// SwitchCareerTab.
    /// </summary>
    public enum OfficerTabs
    {
        Profile,
        Detail,
        Quest
    }
    [Header("Profile GUI")]
    [SerializeField] private RectTransform profileContiner;
    [SerializeField] private Image portraitImage;
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private Button levelUpButton;
    [SerializeField] private TextMeshProUGUI levelUpButtonText;

    [Header("Toggles")]
    [SerializeField] private Toggle careerToggle;
    [SerializeField] private Toggle profileToggle;
    [SerializeField] private Toggle bioToggle;
    [Header("ToggleMasks")]
    [SerializeField] private Image careerMask;
    [SerializeField] private Image profileMask;
    [SerializeField] private Image bioMask;
    [Header("Labels")]
    [SerializeField] private TextMeshProUGUI careerTxt;
    [SerializeField] private TextMeshProUGUI profileTxt;
    [SerializeField] private TextMeshProUGUI bioTxt;
    [SerializeField] private Color disableColor;
    [SerializeField] private Color unselectedColor;
    [SerializeField] private Color selectedColor;
    [SerializeField] private GameObject bioGrp;
    [SerializeField] private GameObject careerGrp;
    [SerializeField] private ParentNotifyableUI questNotify;
    [SerializeField] private QuestPanel questPanel;
    [SerializeField] private OfficerProfileTab profileTab;
    [SerializeField] private OfficerBioTab bioTab;
    [SerializeField] private OfficerCareerTab careerTab;

    private GameData.Officers.OfficerSaveData currentOfficerSave;
    private OfficersData currentOfficerData;
    private OfficerTabs currentTab;
    public OfficerLabelTemplate currentFocusLabel;

    public OfficerProfileTab ProfileTab => profileTab;
    public OfficerBioTab BioTab =>  bioTab;
    public OfficerCareerTab CareerTab => careerTab;
    public QuestPanel QuestPanel => questPanel;

    StringBuilder sb = new StringBuilder();
    /// <summary>
    /// The career tab receives this panel so its promotion label can reach it; the bio tab
    /// initializes on its own.
    /// </summary>
    private void Start()
    {
        careerTab.Initialize(this);
        bioTab.Initialize();
    }

    public void SetOfficerDetail(GameData.Officers.OfficerSaveData officerSave, OfficersData officerData)
    {
        currentOfficerSave = officerSave;
        currentOfficerData = officerData;
        portraitImage.sprite = OfficersManager.Inst.GetOfficerSplashArt(officerData);
        UpdateProfileDetail();
        UpdateQuestDetail();
        // When the career tab (Quest) is current, the quest panel replays its typed description
        // for the new officer; the other tabs need nothing here.
        switch (currentTab)
        {
            case OfficerTabs.Profile:
                break;

            case OfficerTabs.Detail: 
                break;

            case OfficerTabs.Quest:
                questPanel.PlayTypingDesText();
                break;
        }
        // The save is re-read from the player's officer store by UUID, so later reads use the
        // stored entry rather than the object passed in.
        currentOfficerSave = PlayerManager.Inst.Officers.GetOfficerSaveByUUID(currentOfficerSave.UUID);
        List<OfficerChapterData> chapterByCharacterIDs =  OfficerDataManager.Inst.GetChapterItemsByID(currentOfficerSave.BaseID);
        // The bio toggle is shown only when the officer's base ID has chapters, and its mask only
        // if the bio tab (Detail) is also current.
        bioToggle.gameObject.SetActive(chapterByCharacterIDs.Count > 0);
        bioMask.gameObject.SetActive(chapterByCharacterIDs.Count > 0 && currentTab == OfficerTabs.Detail);
    }

    //================ Tab functions ========================

    public void SwitchProfileTab(bool isOn)
    {
        // Each handler ignores calls while a delivery sequence plays and calls with isOn false, so
        // turning the other toggles off below does no further work in these handlers.
        if (questPanel.IsPlayingDeliverySequence)
            return;
        if (isOn)
        {

            currentTab = OfficerTabs.Profile;

            profileContiner.gameObject.SetActive(true);
            careerGrp.SetActive(false);
            bioGrp.SetActive(false);

            careerToggle.isOn = false;
            bioToggle.isOn = false;

            profileMask.gameObject.SetActive(true);
            careerMask.gameObject.SetActive(false);
            bioMask.gameObject.SetActive(false);
            // The profile tab's setup result decides whether the career toggle can be pressed.
            // This runs before the color reset, so the career label picks up the disabled color.
            if (profileTab.SetupProfileTab(currentOfficerSave,currentOfficerData))
            {
                EnableCareerToggle(true);
            }
            else
            {
                EnableCareerToggle(false);
            }
            ResetAllTabTogglesColor();
            profileTxt.color = selectedColor;
        }
    }
    public void SwitchBioTab(bool isOn)
    {
        if (questPanel.IsPlayingDeliverySequence)
            return;
        if (isOn)
        {
            // Leaving the profile tab clears its icons.
            if (currentTab == OfficerTabs.Profile)
            {
                profileTab.ResetAllIcons();
            }
            currentTab = OfficerTabs.Detail;

            profileContiner.gameObject.SetActive(false);
            careerGrp.SetActive(false);
            bioGrp.SetActive(true);

            careerToggle.isOn = false;
            profileToggle.isOn = false;

            bioMask.gameObject.SetActive(true);
            careerMask.gameObject.SetActive(false);
            profileMask.gameObject.SetActive(false);


            bioTab.SetupChapterContent(currentOfficerSave);
            ResetAllTabTogglesColor();
            bioTxt.color = selectedColor;
        }
    }

    /// <summary>
    /// Labels of non-interactable toggles get the disabled color and the rest the unselected color.
    /// Callers set the selected label's color after this call, so it must come first.
    /// </summary>
    public void ResetAllTabTogglesColor()
    {
        if (careerToggle.IsInteractable()) 
            careerTxt.color = unselectedColor;
        else
            careerTxt.color = disableColor;

        if (bioToggle.IsInteractable())
            bioTxt.color = unselectedColor;
        else
            bioTxt.color = disableColor;

        if (profileToggle.IsInteractable())
            profileTxt.color = unselectedColor;
        else
            profileTxt.color = disableColor;
    }

    public void SwitchCareerTab(bool isOn)
    {
        if (questPanel.IsPlayingDeliverySequence)
            return;
        if (isOn)
        {
            if (currentTab == OfficerTabs.Profile)
            {
                profileTab.ResetAllIcons();
            }
            currentTab = OfficerTabs.Quest;

            profileContiner.gameObject.SetActive(false);
            careerGrp.SetActive(true);
            bioGrp.SetActive(false);

            bioToggle.isOn = false;
            profileToggle.isOn = false;

            careerMask.gameObject.SetActive(true);
            bioMask.gameObject.SetActive(false);
            profileMask.gameObject.SetActive(false);

            // Career data, including the shared skill dictionaries, is rebuilt on every switch to
            // this tab.
            careerTab.SetupCareerPanel(currentOfficerSave, currentOfficerData);
            ResetAllTabTogglesColor();
            careerTxt.color = selectedColor;

        }
    }

    public void OpenQuestTab()
    {
    }

    public void EnableCareerToggle(bool enable)
    {
        careerToggle.interactable = enable;
    }


    public void OnClickLevelUp()
    {

    }

    public bool IsQuestPanelPlayingSequence()
    {
        return questPanel.IsPlayingDeliverySequence;
    }

    
    private void UpdateQuestDetail()
    {
        QuestSystem.QuestList questData;
        // An empty quest line ID means no quest, and a lookup that returns null is treated the
        // same way.
        if (!string.IsNullOrEmpty(currentOfficerData.QuestLineID))
        {
            questData =  QuestSystem.QuestManager.Inst.GetQuestListByID(currentOfficerData.QuestLineID);
        }
        else
        {
            questData = null;
        }

        if (questData != null)
        {
            QuestSystem.QuestSaveData saveData = PlayerManager.Inst.Quests.GetQuestSaveByID(questData.QuestLineID);
            // The first time an officer's quest line is seen it gets a new save, which also raises
            // a notification.
            if (saveData == null)
            {
                saveData = AddNewOfficerQuest(questData);
            }
            questPanel.SetNotifyUIDelegate(NotifyOfficerQuest);
            questPanel.SetupQuest(questData, saveData);
            questPanel.SetPanelActive(true);
        }
        else
        {
            profileToggle.isOn = true;
            questPanel.SetPanelActive(false);
        }
    }

    /// <summary>
    /// Joins title, name and any non-empty middle name, surname and alias with single spaces, then
    /// adds a trailing space. For example, title, name and surname alone give "Title Name Surname
    /// ". The same string goes to the quest panel and the name text.
    /// </summary>
    private void UpdateProfileDetail()
    {
        sb.Clear();
        sb.Append(LocalizationManager.Inst.GetLocalizedValue(currentOfficerData.Title));
        sb.Append(' ');
        sb.Append(LocalizationManager.Inst.GetLocalizedValue(currentOfficerData.Name));
        string middleName = LocalizationManager.Inst.GetLocalizedValue(currentOfficerData.Middlename);
        if(middleName.Length >0)
        {
            sb.Append(' ');
            sb.Append(middleName);
        }
        string surName = LocalizationManager.Inst.GetLocalizedValue(currentOfficerData.Surname);
        if (surName.Length > 0)
        {
            sb.Append(' ');
            sb.Append(surName);
        }
        string alias = LocalizationManager.Inst.GetLocalizedValue(currentOfficerData.Alias);
        if (alias != string.Empty)
        {
            sb.Append(' ');
            sb.Append(alias);
        }

       

        sb.Append(' ');
        questPanel.SetOfficerName(sb.ToString());
        nameText.text  = sb.ToString();
        sb.Clear();
    }

    private QuestSystem.QuestSaveData AddNewOfficerQuest(QuestSystem.QuestList questList)
    {
        
        // The new quest line starts at quest 0 and its notification key is this officer's UUID.
        // The quest data is then flagged as changed.
        var saveData = PlayerManager.Inst.Quests.AddNewQuestLineData(questList,0);
        PlayerManager.Inst.Quests.SetQuestNotificationKey(questList.QuestLineID, new List<string>() { currentOfficerSave.UUID });
        NotifyOfficerQuest(saveData);
        PlayerManager.Inst.Quests.SetDataChanged();
        return saveData;
    }

    private void NotifyOfficerQuest(QuestSystem.QuestSaveData questSave)
    {
        // The notification is keyed by the officer's UUID, the quest line and the given save's
        // current quest.
        GUINotificationManager.Inst.AddOfficerQuestNotify(currentOfficerSave.UUID, questSave.QuestLineID, questSave.CurrentQuest);
    }


}
