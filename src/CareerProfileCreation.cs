/*
 * Runs a full-screen, step-by-step commander creation popup: the player picks a home nation, then
 * a career background, then types a name, and finally sees a welcome letter. OpenPopup sets up
 * icons once, hooks the video player's prepare event and opens the nation step. Next and Back move
 * between steps through SwitchTab, which slides panels, fills progress dots and enables Next only
 * once the current step has a valid choice. The nation step loads a streaming-assets video, and
 * when it is ready VideoPrepareCompleted swaps the info panel, music and a delayed voice-over. The
 * letter step hands the chosen names, nation and career to the main menu controller to create the
 * profile.
 */
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Video;

/// <summary>
/// Shared state is currentTab plus currentNation and currentCareer, where -1 means nothing chosen;
/// the step flow is Nation, Career, Final, then Letter.
/// </summary>
public class CareerProfileCreation : BaseFullScreenPopup
{
    [Header("UITransition")]
    [SerializeField] private UiTransitionComponent letterUiTransition;
    [SerializeField] private UiTransitionComponent nationSelectorUiTransition;
    [SerializeField] private UiTransitionComponent careerBackgroundUiTransition;
    [SerializeField] private UiTransitionComponent commanderNameUiTransition;
    [SerializeField] private UiTransitionComponent careerNavigatorUiTransition;

    [Header("UITransitionData")]
    [SerializeField] private UiTransitionAnimationDataSO noSlideTransition;
    [SerializeField] private UiTransitionAnimationDataSO slideLeftTransition;
    [SerializeField] private UiTransitionAnimationDataSO slideRightUiTransition;
    [Header("UITransitionData Faction")]
    [SerializeField] private UiTransitionAnimationDataSO AnimationData_AK;
    [SerializeField] private UiTransitionAnimationDataSO AnimationData_NVR;
    [SerializeField] private UiTransitionAnimationDataSO AnimationData_TC;

    [Header("Nation")]
    [SerializeField] private VideoPlayer nationVideoPlayer;
    /// <summary>
    /// Indexed by nation 0 to 2 and appended straight after Application.streamingAssetsPath with no
    /// separator added, so each entry must supply its own leading separator.
    /// </summary>
    [SerializeField] private string[] nationVideoPath;
    [SerializeField] private UiTransitionComponent NationInfoUiTransition_Video;
    [SerializeField] private UiTransitionComponent NationInfoUiTransition_None;
    [SerializeField] private UiTransitionComponent NationInfoUiTransition_AK;
    [SerializeField] private UiTransitionComponent NationInfoUiTransition_NVR;
    [SerializeField] private UiTransitionComponent NationInfoUiTransition_TC;

    /// <summary>
    /// Both starter ship arrays are indexed by nation, in the same order that InitCareerIcondata
    /// fills starterShipData.
    /// </summary>
    [SerializeField] private ShipSlotToggle[] nationStarterShipSlots;
    [SerializeField] private TextMeshProUGUI[] nationStarterShipNames;
    [SerializeField] private ToggleGroup nationToggleGroup;
    [SerializeField] private Toggle[] nationToggles;
    /// <summary>
    /// ClearNationPageStateAndVideo switches this toggle on to take the visible choice off the
    /// three real nation toggles.
    /// </summary>
    [SerializeField] private Toggle nationDummyToggle;
    /// <summary>
    /// Ranges over -1 to 2, and 0 to 2 also indexes nationalityTextList, the emblem, flag and ship
    /// sprite lists, starterShipData and nationVideoPath.
    /// </summary>
    private int currentNation = -1;

    [Header("CareerBackground")]
    [SerializeField] private InventoryItemToggle[] careerItemToggles1;
    [SerializeField] private InventoryItemToggle[] careerItemToggles2;
    [SerializeField] private InventoryItemToggle[] careerItemToggles3;
    [SerializeField] private ToggleGroup careerBgToggleGroup;
    /// <summary>
    /// Localization keys indexed by currentCareer and shown on the final summary.
    /// </summary>
    [SerializeField] private string[] careerBgTextList;
    [SerializeField] private Toggle[] careerBgToggles;
    [SerializeField] private Toggle careerBgDummyToggle;
    /// <summary>
    /// 0, 1 and 2 pick the combatant, logistician and industrialist item lists in SwitchTab, and -1
    /// means no career is chosen.
    /// </summary>
    private int currentCareer = -1;
    /// <summary>
    /// Filled once by InitCareerIcondata in the order AK, NVR, TC, so the list index matches
    /// currentNation.
    /// </summary>
    private List<ShipData> starterShipData = new();
    /// <summary>
    /// Keeps InitCareerIcondata to one run per instance; without it, every reopen would append
    /// three more ships to starterShipData.
    /// </summary>
    private bool isInitCareerData;

    [Header("Navigator")]
    [SerializeField] private Button nextButton;
    [SerializeField] private Button backButton;
    [SerializeField] private Image nationDot;
    [SerializeField] private Image careerBackgroundDot;
    [SerializeField] private Image commanderNameDot;
    [SerializeField] private Sprite emptyDotSprite;
    [SerializeField] private Sprite fullDotSprite;

    [Header("FinalStep")]
    [SerializeField] private GameObject registrationGrp;
    [SerializeField] private TMP_InputField firstNameField;
    [SerializeField] private TMP_InputField middleNameField;
    [SerializeField] private TMP_InputField lastNameField;
    [SerializeField] private TMP_InputField aliasField;
    [SerializeField] private TMP_Text fullNameField;
    [SerializeField] private InventoryItemToggle[] startingItemToggles;
    [SerializeField] private TextMeshProUGUI finalBackgroundText;
    [SerializeField] private TextMeshProUGUI finalNationalityText;
    [SerializeField] private string[] nationalityTextList;
    [SerializeField] private Image finalNationalityEmblem;
    [SerializeField] private Sprite[] nationalityEmblemSpriteList;
    [SerializeField] private Image finalNationalityFlag;
    [SerializeField] private Sprite[] nationalityFlagSpriteList;
    [SerializeField] private Image finalShipImg;
    [SerializeField] private Sprite[] nationalityShipSpriteList;
    [SerializeField] private TextMeshProUGUI finalShipName;

    [Header("Letter")]
    [SerializeField] private TMP_Text fullNameLetter;
    [SerializeField] private TMP_Text beginingText;
    [SerializeField] private Button beginButton;
    /// <summary>
    /// Handle of the pending delayed voice-over, or null when none is waiting; the coroutine clears
    /// it itself after posting its event.
    /// </summary>
    private Coroutine voiceOverCr;

    /// <summary>
    /// Invoked only when ClosePopup really closes from the nation step, and not by
    /// ClosePopupAndBeginAGame.
    /// </summary>
    public UnityAction OnClosePopup { get; set; }

    /// <summary>
    /// Starts at Letter, the enum's zero value, until OpenPopup switches to Nation.
    /// </summary>
    private CreationTab currentTab;
    public enum CreationTab
    {
        Letter,
        Nation,
        Career,
        Final
    }

    #region Regular Methods
    /// <summary>
    /// Prefills the four name fields from the starting configuration data, so the final step opens
    /// with those values already in place.
    /// </summary>
    private void Start()
    {
        firstNameField.text = StartingConfigurationPanel.Inst.startingConfigurationData.FirstName;
        middleNameField.text = StartingConfigurationPanel.Inst.startingConfigurationData.MiddleName;
        lastNameField.text = StartingConfigurationPanel.Inst.startingConfigurationData.LastName;
        aliasField.text = StartingConfigurationPanel.Inst.startingConfigurationData.Alias;
    }

    /// <summary>
    /// Sets up icons before any tab is shown, then opens the nation step forwards so the navigator
    /// and the empty nation info panel play in.
    /// </summary>
    public override void OpenPopup()
    {
        base.OpenPopup();
        InitCareerIcondata();

        mainUiTransition.PlayTransitionIn();
        AkSoundEngine.PostEvent("Stop_Welcome", CameraManager.Inst.MainCamera.gameObject);
        AkSoundEngine.PostEvent("Play_Amb_Town_Military", CameraManager.Inst.MainCamera.gameObject);

        // Subscribed on every open, and ClosePopup removes it again so the handler is not attached
        // twice.
        nationVideoPlayer.prepareCompleted += VideoPrepareCompleted;
        SwitchTab(CreationTab.Nation, true);
        
    }

    /// <summary>
    /// On any step other than Nation, closing behaves as Back and moves one step back; on the
    /// Letter step Back has no case, so the call changes nothing.
    /// </summary>
    public override void ClosePopup()
    {
        if (currentTab != CreationTab.Nation)
        {
            Back();
            return;
        }

        // Listeners are notified first, then the voice-over is stopped and the nation page is
        // reset, which also resumes the title music, before the popup really closes.
        OnClosePopup?.Invoke();
        StopVoiceOver();
        ClearNationPageStateAndVideo();

        base.ClosePopup();

        mainUiTransition.PlayTransitionOut();
        nationVideoPlayer.prepareCompleted -= VideoPrepareCompleted;
        
    }

    /// <summary>
    /// Closes straight from the letter step without the tab check or OnClosePopup, and passes false
    /// so the title music is not restarted when the game begins.
    /// </summary>
    public void ClosePopupAndBeginAGame()
    {
        base.ClosePopup();
        ClearNationPageStateAndVideo(false);
        StopVoiceOver();

        mainUiTransition.PlayTransitionOut();
    }
    #endregion

    #region Tabs
    /// <summary>
    /// isForward decides which neighbouring panel slides out; slide data is set before each
    /// PlayTransition call so the panels move in the matching direction.
    /// </summary>
    public void SwitchTab(CreationTab tab, bool isForward)
    {


        switch (tab)
        {
            case CreationTab.Nation:
                // Only OpenPopup enters Nation forwards; Next stays off until
                // OnNationToggleValueChanged records a nation.
                if (isForward)
                {
                    careerNavigatorUiTransition.PlayTransitionIn();
                    nationSelectorUiTransition.PlayTransitionIn();
                    NationInfoUiTransition_None.PlayTransitionIn();
                    nextButton.interactable = false;
                }
                else
                {

                    // Coming back from Career, the selector slides in from the right while the
                    // career panel leaves to the left, and the career choice is cleared; the
                    // nation is kept, so Next is enabled.
                    nationSelectorUiTransition.SetUiTransitionAnimationData(slideRightUiTransition);
                    careerBackgroundUiTransition.SetUiTransitionAnimationData(slideLeftTransition);

                    nationSelectorUiTransition.PlayTransitionIn();
                    careerBackgroundUiTransition.PlayTransitionOut();
                    ClearCareerPageState();
                    careerBackgroundDot.sprite = fullDotSprite;
                    careerBackgroundDot.SetNativeSize();
                    nextButton.interactable = true;
                }
                // Dots show progress: on the nation step only the first one is full.
                nationDot.sprite = fullDotSprite;
                careerBackgroundDot.sprite = emptyDotSprite;
                commanderNameDot.sprite = emptyDotSprite;
                break;

            case CreationTab.Career:
                if (isForward)
                {
                    // Entering Career forwards clears nothing, but Next is off until
                    // OnCareerBgChanged records a career.
                    careerBackgroundUiTransition.SetUiTransitionAnimationData(slideLeftTransition);
                    nationSelectorUiTransition.SetUiTransitionAnimationData(slideRightUiTransition);

                    careerBackgroundUiTransition.PlayTransitionIn();
                    nationSelectorUiTransition.PlayTransitionOut();
                    nextButton.interactable = false;
                }
                else
                {
                    // Returning from Final keeps the chosen career, so Next is enabled straight
                    // away.
                    careerBackgroundUiTransition.SetUiTransitionAnimationData(slideRightUiTransition);
                    commanderNameUiTransition.SetUiTransitionAnimationData(slideLeftTransition);

                    careerBackgroundUiTransition.PlayTransitionIn();
                    commanderNameUiTransition.PlayTransitionOut();
                    nextButton.interactable = true;
                }
                nationDot.sprite = fullDotSprite;
                careerBackgroundDot.sprite = fullDotSprite;
                commanderNameDot.sprite = emptyDotSprite;
                break;

            case CreationTab.Final:
                if (isForward)
                {
                    // Picks the starting item list for the chosen career; a career outside 0 to 2
                    // leaves the list empty.
                    List<StartingItemData> items = new();
                    switch (currentCareer)
                    {
                        case 0: items = BackgroundCareerPanel.Inst.backgroundCareerData.item_Combatant; break;
                        case 1: items = BackgroundCareerPanel.Inst.backgroundCareerData.item_Logistician; break;
                        case 2: items = BackgroundCareerPanel.Inst.backgroundCareerData.item_Industrialist; break;
                    }

                    // Fills the toggles index by index, so the chosen career's list needs at least
                    // as many entries as there are toggles.
                    for (int i = 0; i < startingItemToggles.Length; i++)
                    {
                        startingItemToggles[i].ItemId = items[i].itemId;
                        startingItemToggles[i].SetSprite();
                    }

                    commanderNameUiTransition.SetUiTransitionAnimationData(slideLeftTransition);
                    careerBackgroundUiTransition.SetUiTransitionAnimationData(slideRightUiTransition);

                    commanderNameUiTransition.PlayTransitionIn();
                    careerBackgroundUiTransition.PlayTransitionOut();
                }

                // The summary uses currentCareer and currentNation as array indexes, so both must
                // already be 0 to 2; the disabled Next button on the earlier steps is what keeps
                // -1 from reaching here.
                registrationGrp.SetActive(true);
                finalBackgroundText.SetText(LocalizationManager.Inst.GetLocalizedValue(careerBgTextList[currentCareer]));

                finalNationalityText.SetText(LocalizationManager.Inst.GetLocalizedValue(nationalityTextList[currentNation]));
                finalNationalityEmblem.sprite = nationalityEmblemSpriteList[currentNation];
                finalNationalityFlag.sprite = nationalityFlagSpriteList[currentNation];
                finalShipImg.sprite = nationalityShipSpriteList[currentNation];
                finalShipName.SetText(LocalizationManager.Inst.GetLocalizedValue(starterShipData[currentNation].GetShipName()));


                nationDot.sprite = fullDotSprite;
                careerBackgroundDot.sprite = fullDotSprite;
                commanderNameDot.sprite = fullDotSprite;
                // Middle name is optional: Next needs only first name, last name and alias.
                nextButton.interactable = IsAllFieldsFilled();
                break;

            case CreationTab.Letter:
                // Each nation index triggers its own achievement key; -1 triggers none.
                switch (currentNation)
                {
                    case 0:
                        PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_IN_HIS_MAJESTY_SERVICE");
                        break;
                    case 1:
                        PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_FOR_THE_REPUBLIC");
                        break;
                    case 2:
                        PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_UNITED_WE_STAND");
                        break;
                }

                // fullNameField holds the text OnEditName built, so the greeting reuses the
                // commander name exactly as shown on the final step.
                fullNameLetter.text = LocalizationManager.Inst.GetLocalizedValue("career_dear") + " " + fullNameField.text;

                // No-slide data lets the name panel leave in place while the letter appears.
                commanderNameUiTransition.SetUiTransitionAnimationData(noSlideTransition);
                commanderNameUiTransition.PlayTransitionOut();
                careerNavigatorUiTransition.PlayTransitionOut();

                letterUiTransition.PlayTransitionIn();
                registrationGrp.SetActive(false);

                // With no MainMenuController in the scene, no profile is created and no voice-over
                // plays; the letter is still shown.
                MainMenuController controller = SceneController.Inst.GetGameController<MainMenuController>();
                if (controller != null)
                {
                    DelayThenPlayVoiceOver("Play_agathas_Mainmenu_Welcome_Letter");
                    controller.CreatingNewPlayerProfile(firstNameField.text, middleNameField.text, lastNameField.text, aliasField.text, currentNation, currentCareer);
                    TimelineManager.Inst.isInCinematicSequence = true;
                }
                break;
        }

        currentTab = tab;

        // The Tab-forward handler is attached only while the final step is open; removing an
        // unattached delegate leaves it unchanged, so the else branch can run on every switch and
        // at most one subscription exists.
        if (currentTab == CreationTab.Final)
        {
            InputSystemManager.Inst.onNavigateInputFieldForward += OnTabPressed;
        }
        else
        {
            InputSystemManager.Inst.onNavigateInputFieldForward -= OnTabPressed;
        }
    }
    
    /// <summary>
    /// Stops any voice-over before moving on; on the Letter step there is no case, so Next does
    /// nothing.
    /// </summary>
    public void Next()
    {
        StopVoiceOver();

        switch (currentTab)
        {
            case CreationTab.Nation:
                SwitchTab(CreationTab.Career, true);
                break;
            case CreationTab.Career:
                SwitchTab(CreationTab.Final, true);
                break;
            case CreationTab.Final:
                SwitchTab(CreationTab.Letter, true);
                break;
        }
        
    }

    /// <summary>
    /// From Nation this calls ClosePopup, which sees the Nation tab and really closes instead of
    /// calling Back again.
    /// </summary>
    public void Back()
    {
        StopVoiceOver();

        switch (currentTab)
        {
            case CreationTab.Nation: ClosePopup(); break;

            case CreationTab.Career: SwitchTab(CreationTab.Nation, false); break;

            case CreationTab.Final: SwitchTab(CreationTab.Career, false); break;
        }
    }
    #endregion

    #region Interaction
    /// <summary>
    /// Ignores off events and reads which nation toggle is on instead of trusting newValue; the
    /// chosen toggle's graphic is hidden and the other two are shown.
    /// </summary>
    public void OnNationToggleValueChanged(bool newValue)
    {
        if (!newValue) return;

        int tempNation = -1;
        if (nationToggles[0].isOn)
        {
            tempNation = 0;
            nationToggles[0].targetGraphic.gameObject.SetActive(false);
            nationToggles[1].targetGraphic.gameObject.SetActive(true);
            nationToggles[2].targetGraphic.gameObject.SetActive(true);
        }
        else if (nationToggles[1].isOn)
        {
            tempNation = 1;
            nationToggles[0].targetGraphic.gameObject.SetActive(true);
            nationToggles[1].targetGraphic.gameObject.SetActive(false);
            nationToggles[2].targetGraphic.gameObject.SetActive(true);
        }
        else if (nationToggles[2].isOn)
        {
            tempNation = 2;
            nationToggles[0].targetGraphic.gameObject.SetActive(true);
            nationToggles[1].targetGraphic.gameObject.SetActive(true);
            nationToggles[2].targetGraphic.gameObject.SetActive(false);
        }
        else
        {
            // When none of the three is on, for instance after the dummy toggle takes over, all
            // graphics are shown and currentNation is left as it was.
            tempNation = -1;

            nationToggles[0].targetGraphic.gameObject.SetActive(true);
            nationToggles[1].targetGraphic.gameObject.SetActive(true);
            nationToggles[2].targetGraphic.gameObject.SetActive(true);
            return;
        }

        // Picking the nation already in use returns here, so its video and music are not
        // restarted.
        if (tempNation == currentNation) return;
        currentNation = tempNation;


        // Prepare only starts loading; playback, panels, music and voice-over follow in
        // VideoPrepareCompleted once the prepared event fires.
        if (tempNation == 0 && nationToggles[0].isOn)
        {
            nationVideoPlayer.url = $"{Application.streamingAssetsPath}{nationVideoPath[0]}";
            nationVideoPlayer.Prepare();
        }
        else if(tempNation == 1 && nationToggles[1].isOn)
        {
            nationVideoPlayer.url = $"{Application.streamingAssetsPath}{nationVideoPath[1]}";
            nationVideoPlayer.Prepare();
        }
        else if (tempNation == 2 && nationToggles[2].isOn)
        {
            nationVideoPlayer.url = $"{Application.streamingAssetsPath}{nationVideoPath[2]}";
            nationVideoPlayer.Prepare();
        }

        // Next is enabled as soon as a nation is recorded, before its video has finished
        // preparing.
        nextButton.interactable = currentNation >= 0;
    }

    /// <summary>
    /// index is the career slot 0 to 2 matching careerBgToggles; an off event clears the choice,
    /// disables Next and plays that toggle's Deselect animation.
    /// </summary>
    public void OnCareerBgChanged(int index)
    {
        if (!careerBgToggles[index].isOn)
        {
            currentCareer = -1;
            nextButton.interactable = false;

            careerBgToggles[index].GetComponent<Animator>().SetTrigger("Deselect");

            return;
        }

        currentCareer = index;
        
        if (careerBgToggles[index].isOn)
        {
            careerBgToggles[index].GetComponent<Animator>().SetTrigger("Select");
        }

        // Each career has its own voice-over line, posted one second later; a newer choice within
        // that second replaces the waiting one.
        switch (index)
        {
            case 0:
                DelayThenPlayVoiceOver("Play_minervam_choosecareer_combatant");
                break;
            case 1:
                DelayThenPlayVoiceOver("Play_minervam_choosecareer_logistician");
                break;
            case 2:
                DelayThenPlayVoiceOver("Play_minervam_choosecareer_industrialist");
                break;
        }

        nextButton.interactable = currentCareer >= 0;
    }
    #endregion

    #region Final Steps

    /// <summary>
    /// Builds "&lt;career_commander&gt; First [Middle] Last[, &lt;career_the&gt; Alias]"; for
    /// example first "Ada", empty middle, last "Lee" and alias "Ace" give "&lt;career_commander&gt;
    /// Ada Lee, &lt;career_the&gt; Ace".
    /// </summary>
    public void OnEditName()
    {
        fullNameField.text = LocalizationManager.Inst.GetLocalizedValue("career_commander") + " " + firstNameField.text +
                             (!string.IsNullOrEmpty(middleNameField.text) ? " " + middleNameField.text : "") +
                             " " + lastNameField.text + (aliasField.text != string.Empty ? ", " + LocalizationManager.Inst.GetLocalizedValue("career_the") + " " + aliasField.text : "");

        nextButton.interactable = IsAllFieldsFilled();
    }

    /// <summary>
    /// Runs all four name fields through MatchingExpress and writes the filtered text back to each
    /// field.
    /// </summary>
    public void OnEditNameEngFilter()
    { 

        string filteredString;

        var anynonestring = firstNameField.text;

        MatchingExpress(in anynonestring, out filteredString);

        firstNameField.text = filteredString;


        anynonestring = middleNameField.text;

        MatchingExpress(in anynonestring, out filteredString);

        middleNameField.text = filteredString;

        anynonestring = lastNameField.text;

        MatchingExpress(in anynonestring, out filteredString);

        lastNameField.text = filteredString;

        anynonestring = aliasField.text;

        MatchingExpress(in anynonestring, out filteredString);

        aliasField.text = filteredString;
    }
    /// <summary>
    /// Matches any character outside printable ASCII (0x20 to 0x7E) and the CJK Unified Ideographs
    /// block; for example "Zoë" becomes "Zo", and tabs and line breaks are removed too.
    /// </summary>
    static readonly Regex searchString = new Regex(@"[^\x20-\x7E\p{IsCJKUnifiedIdeographs}]");

    /// <summary>
    /// Replaces every match of searchString with nothing and returns the rest through output.
    /// </summary>
    public void MatchingExpress(in string anynoneEnglishtext, out string output)
    {
        output = searchString.Replace(anynoneEnglishtext, string.Empty);
    }

    /// <summary>
    /// Swaps the letter's waiting text for the begin button.
    /// </summary>
    public void SetCreateProfileFinished()
    {
        beginingText.gameObject.SetActive(false);
        beginButton.gameObject.SetActive(true);
    }
    #endregion

    #region Utility
    /// <summary>
    /// IsNullOrEmpty lets a field that holds only spaces count as filled.
    /// </summary>
    private bool IsAllFieldsFilled()
    {
        return !string.IsNullOrEmpty(firstNameField.text)
            && !string.IsNullOrEmpty(lastNameField.text)
            && !string.IsNullOrEmpty(aliasField.text);
    }

    /// <summary>
    /// Sets the three career icon rows from the background career data, then looks up each nation's
    /// default ship; each career list needs at least as many items as its toggle row.
    /// </summary>
    private void InitCareerIcondata()
    {
        if (isInitCareerData)
            return;

        for (int i = 0; i < careerItemToggles1.Length; i++)
        {
            careerItemToggles1[i].ItemId = BackgroundCareerPanel.Inst.backgroundCareerData.item_Combatant[i].itemId;
            careerItemToggles1[i].SetSprite();
        }
        for (int i = 0; i < careerItemToggles2.Length; i++)
        {
            careerItemToggles2[i].ItemId = BackgroundCareerPanel.Inst.backgroundCareerData.item_Logistician[i].itemId;
            careerItemToggles2[i].SetSprite();
        }
        for (int i = 0; i < careerItemToggles3.Length; i++)
        {
            careerItemToggles3[i].ItemId = BackgroundCareerPanel.Inst.backgroundCareerData.item_Industrialist[i].itemId;
            careerItemToggles3[i].SetSprite();
        }

        // This add order fixes the nation index used everywhere else: 0 AK, 1 NVR, 2 TC.
        starterShipData.Add(AirshipManager.Inst.GetShipDataByShipId(HomeNationPanel.Inst.homeNationData.defaultShipId_AK));
        starterShipData.Add(AirshipManager.Inst.GetShipDataByShipId(HomeNationPanel.Inst.homeNationData.defaultShipId_NVR));
        starterShipData.Add(AirshipManager.Inst.GetShipDataByShipId(HomeNationPanel.Inst.homeNationData.defaultShipId_TC));

        nationStarterShipSlots[0].Setup(starterShipData[0], HomeNationPanel.Inst.homeNationData.defaultShipId_AK, -1);
        nationStarterShipNames[0].SetText(LocalizationManager.Inst.GetLocalizedValue(starterShipData[0].GetShipName()));
        nationStarterShipSlots[1].Setup(starterShipData[1], HomeNationPanel.Inst.homeNationData.defaultShipId_NVR, -1);
        nationStarterShipNames[1].SetText(LocalizationManager.Inst.GetLocalizedValue(starterShipData[1].GetShipName()));
        nationStarterShipSlots[2].Setup(starterShipData[2], HomeNationPanel.Inst.homeNationData.defaultShipId_TC, -1);
        nationStarterShipNames[2].SetText(LocalizationManager.Inst.GetLocalizedValue(starterShipData[2].GetShipName()));
        isInitCareerData = true;

    }

    /// <summary>
    /// Undoes whatever the chosen nation started: its theme, its info panel, and the video with its
    /// render texture released; with no nation chosen it stops the town ambience instead. It then
    /// switches the dummy toggle on and sets currentNation back to -1.
    /// </summary>
    private void ClearNationPageStateAndVideo(bool resumeTitleMusic = true)
    {
        if (currentNation == 0)
        {
            AkSoundEngine.PostEvent("Stop_Theme_AK", CameraManager.Inst.MainCamera.gameObject);
            //needs to play the main title music so the player does not miss the intro music from agatha
            if (resumeTitleMusic)
            {
                AkSoundEngine.PostEvent("Play_Welcome", CameraManager.Inst.MainCamera.gameObject);
            }
            NationInfoUiTransition_AK.PlayTransitionOut();
            nationVideoPlayer.Stop();
            // Releasing the target texture frees the last video frame, so the old nation's video
            // does not show when the page opens again.
            nationVideoPlayer.targetTexture.Release();
            NationInfoUiTransition_Video.PlayTransitionOut();
        }
        else if (currentNation == 1)
        {
            AkSoundEngine.PostEvent("Stop_Theme_NVR", CameraManager.Inst.MainCamera.gameObject);
            if (resumeTitleMusic)
            {
                AkSoundEngine.PostEvent("Play_Welcome", CameraManager.Inst.MainCamera.gameObject);
            }
            NationInfoUiTransition_NVR.PlayTransitionOut();
            nationVideoPlayer.Stop();
            nationVideoPlayer.targetTexture.Release();
            NationInfoUiTransition_Video.PlayTransitionOut();
        }
        else if (currentNation == 2)
        {
            AkSoundEngine.PostEvent("Stop_Theme_TC", CameraManager.Inst.MainCamera.gameObject);
            if (resumeTitleMusic)
            {
                AkSoundEngine.PostEvent("Play_Welcome", CameraManager.Inst.MainCamera.gameObject);
            }
            NationInfoUiTransition_TC.PlayTransitionOut();
            nationVideoPlayer.Stop();
            nationVideoPlayer.targetTexture.Release();
            NationInfoUiTransition_Video.PlayTransitionOut();
        }
        else
        {
            AkSoundEngine.PostEvent("Stop_Amb_Town_Military", CameraManager.Inst.MainCamera.gameObject);
            if (resumeTitleMusic)
            {
                AkSoundEngine.PostEvent("Play_Welcome", CameraManager.Inst.MainCamera.gameObject);
            }
            NationInfoUiTransition_None.PlayTransitionOut();
        }
        nationDummyToggle.isOn = true;
        currentNation = -1;
    }

    /// <summary>
    /// Resets the career choice by switching the dummy toggle on and setting currentCareer to -1.
    /// </summary>
    private void ClearCareerPageState()
    {
        if (currentCareer == 0) careerBgToggles[0].GetComponent<Animator>().SetTrigger("Deselect");

        careerBgDummyToggle.isOn = true;
        currentCareer = -1;
    }

    /// <summary>
    /// Cancels a waiting voice-over and stops all sound posted on the video player's object, where
    /// voice-over lines are posted; themes and ambience posted on the camera keep playing.
    /// </summary>
    private void StopVoiceOver()
    {
        if (voiceOverCr is not null)
        {
            StopCoroutine(voiceOverCr);
            voiceOverCr = null;
        }
        AkSoundEngine.StopAll(nationVideoPlayer.gameObject);
    }

    /// <summary>
    /// Only the latest request survives: a waiting coroutine is stopped before a new one-second
    /// delay starts, though a line already playing is not stopped here.
    /// </summary>
    private void DelayThenPlayVoiceOver(string eventStr)
    {
        if (voiceOverCr is not null)
        {
            StopCoroutine(voiceOverCr);
            voiceOverCr = null;
        }
        voiceOverCr = StartCoroutine(PlayVoiceOverCoroutine(1f, eventStr));
    }

    /// <summary>
    /// After the wait the event is posted on the video player's object, so StopVoiceOver can
    /// silence it, and then the handle is cleared.
    /// </summary>
    IEnumerator PlayVoiceOverCoroutine(float waitSec, string eventStr)
    {
        yield return new WaitForSeconds(waitSec);
        AkSoundEngine.PostEvent(eventStr, nationVideoPlayer.gameObject);
        voiceOverCr = null;
    }
    #endregion

    #region Video
    /// <summary>
    /// Chooses by currentNation as it is when preparation finishes; each case shows that nation's
    /// video animation and info panel, hides the others, and swaps the town ambience for the nation
    /// theme.
    /// </summary>
    void VideoPrepareCompleted(VideoPlayer vPlayer)
    {
        vPlayer.Play();

        switch (currentNation)
        {
            case 0:
                NationInfoUiTransition_Video.SetUiTransitionAnimationData(AnimationData_AK);
                NationInfoUiTransition_Video.PlayTransitionIn(null, true);
                NationInfoUiTransition_None.PlayTransitionOut();
                NationInfoUiTransition_AK.PlayTransitionIn();
                NationInfoUiTransition_NVR.PlayTransitionOut();
                NationInfoUiTransition_TC.PlayTransitionOut();
                AkSoundEngine.PostEvent("Stop_Amb_Town_Military", CameraManager.Inst.MainCamera.gameObject);
                AkSoundEngine.PostEvent("Play_Theme_AK", CameraManager.Inst.MainCamera.gameObject);
                AkSoundEngine.PostEvent("Stop_Theme_NVR", CameraManager.Inst.MainCamera.gameObject);
                AkSoundEngine.PostEvent("Stop_Theme_TC", CameraManager.Inst.MainCamera.gameObject);

                // StopVoiceOver also silences a line that is still playing, which
                // DelayThenPlayVoiceOver alone would leave running.
                StopVoiceOver();
                DelayThenPlayVoiceOver("Play_minervam_choosehomenation_aecerlian");
                break;
            case 1:
                NationInfoUiTransition_Video.SetUiTransitionAnimationData(AnimationData_NVR);
                NationInfoUiTransition_Video.PlayTransitionIn(null, true);
                NationInfoUiTransition_None.PlayTransitionOut();
                NationInfoUiTransition_AK.PlayTransitionOut();
                NationInfoUiTransition_NVR.PlayTransitionIn();
                NationInfoUiTransition_TC.PlayTransitionOut();
                AkSoundEngine.PostEvent("Stop_Amb_Town_Military", CameraManager.Inst.MainCamera.gameObject);
                AkSoundEngine.PostEvent("Stop_Theme_AK", CameraManager.Inst.MainCamera.gameObject);
                AkSoundEngine.PostEvent("Play_Theme_NVR", CameraManager.Inst.MainCamera.gameObject);
                AkSoundEngine.PostEvent("Stop_Theme_TC", CameraManager.Inst.MainCamera.gameObject);

                StopVoiceOver();
                DelayThenPlayVoiceOver("Play_minervam_choosehomenation_newviridian");
                break;
            case 2:
                NationInfoUiTransition_Video.SetUiTransitionAnimationData(AnimationData_TC);
                NationInfoUiTransition_Video.PlayTransitionIn(null, true);
                NationInfoUiTransition_None.PlayTransitionOut();
                NationInfoUiTransition_AK.PlayTransitionOut();
                NationInfoUiTransition_NVR.PlayTransitionOut();
                NationInfoUiTransition_TC.PlayTransitionIn();
                AkSoundEngine.PostEvent("Stop_Amb_Town_Military", CameraManager.Inst.MainCamera.gameObject);
                AkSoundEngine.PostEvent("Stop_Theme_AK", CameraManager.Inst.MainCamera.gameObject);
                AkSoundEngine.PostEvent("Stop_Theme_NVR", CameraManager.Inst.MainCamera.gameObject);
                AkSoundEngine.PostEvent("Play_Theme_TC", CameraManager.Inst.MainCamera.gameObject);

                StopVoiceOver();
                DelayThenPlayVoiceOver("Play_minervam_choosehomenation_teutonicconfederation");
                break;
        }
    }
    #endregion

    /// <summary>
    /// Finds the focused name field (0 first, 1 middle, 2 last, 3 alias, -1 none) and selects the
    /// next one; with none focused, -1 + 1 selects the first name field.
    /// </summary>
    private void OnTabPressed()
    {
        int currentField = -1;
        if (firstNameField.isFocused) currentField = 0;
        else if (middleNameField.isFocused) currentField = 1;
        else if (lastNameField.isFocused) currentField = 2;
        else if (aliasField.isFocused) currentField = 3;
        
        SelectInputField(currentField + 1);
    }

    private void SelectInputField(int field)
    {
        // Wraps past the last field: alias is 3, 3 + 1 = 4 and 4 % 4 = 0 goes back to the first
        // name; the value passed in is never negative.
        field %= 4;
        switch (field)
        {
            case 0: firstNameField.Select(); break;
            case 1: middleNameField.Select(); break;
            case 2: lastNameField.Select(); break;
            case 3: aliasField.Select(); break;
        }
    }
}
