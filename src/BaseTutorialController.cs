/*
 * Adds a tutorial loop to the mode controller. A lesson is assigned with SetTutorialLesson, and
 * while the shared mode is one of the two tutorial modes, each UpdateController call lets the
 * lesson update itself with this controller until the lesson reports it is done. On completion the
 * code records the lesson, triggers an achievement by tutorial type, saves, clears the lesson and
 * shows the summary panel. The lesson drives the on-screen checklist through the public Setup
 * methods, which index parallel arrays of action texts and check-mark animators.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public abstract class BaseTutorialController : AbstractGameModeController
{
    #region Constants
    /// <summary>
    /// Style names that SetupTutorialStyle looks up in TMP's default style sheet.
    /// </summary>
    protected const string NORMAL = "normal";
    protected const string GREY2 = "gray2";
    #endregion

    [Header("GUI")]
    [SerializeField]
    protected TutorialHowtoPanel howToPlayPanel;

    [SerializeField]
    protected WarningExtraPanel tutorialStartPanel;

    [SerializeField]
    protected Button quitToMainMenuButton;

    [SerializeField]
    protected RectTransform tutorialTextGrp;

    [SerializeField]
    protected TextMeshProUGUI tutorialHeaderText;

    [SerializeField]
    protected TextMeshProUGUI[] tutorialActionText;

    [SerializeField]
    protected Animator[] tutorialCheckMarkAnim;
    /// <summary>
    /// Hash of the "IsPassed" animator parameter, computed once in Awake.
    /// </summary>
    private int tutorialCheckMarkHash;
    /// <summary>
    /// Holds the last value sent to each check-mark animator, so SetBool and the sound fire only on
    /// a change; it is sized to match tutorialCheckMarkAnim.
    /// </summary>
    private bool[] cacheTutorialCheckMarkState;

    #region Properties
    protected Tutorials.TutorialLesson currentLesson;
    #endregion

    #region Abstract
    protected abstract IEnumerator TransitionToMainMenuSequence();
    #endregion


    protected override void Awake()
    {
        base.Awake();

        tutorialCheckMarkHash = Animator.StringToHash("IsPassed");
        cacheTutorialCheckMarkState = new bool[tutorialCheckMarkAnim.Length];
        // Every entry starts true, so a first SetupTutorialActionPassed(i, false) sets the
        // animator to unpassed, while a first call with true changes nothing and plays no sound.
        for(int i = 0; i < cacheTutorialCheckMarkState.Length; ++i)
        {
            cacheTutorialCheckMarkState[i] = true;
        }
    }

    #region Controller
    public override void UpdateController()
    {
        base.UpdateController();

        // Tutorial logic runs only in the two tutorial modes.
        if (currentGameMode != GameMode.TUTORIAL_COMBAT && currentGameMode != GameMode.TUTORIAL_SHIPYARD)
        {
            return;
        }

        if (currentLesson == null)
        {
            return;
        }

        if (!currentLesson.IsTutorialIsDone())
        {
            currentLesson.TutorialSessionUpdate(this);
        }
        else
        {
            // DisplayEndTutorialPanel sets currentLesson to null, so the next update returns at
            // the null check and completion runs once.
            DisplayEndTutorialPanel();
        }
    }
    
    public void SetTutorialLesson(Tutorials.TutorialLesson lesson)
    {
        currentLesson = lesson;
    }
    #endregion

    #region GUI

    public void OpenHowToPlayPanel(string header, int page)
    {
        howToPlayPanel.OpenPopup();
        howToPlayPanel.SetHeaderText(header);
        howToPlayPanel.ShowPage(page);
    }
    
    public void OnQuitToMainMenu()
    {
        StartCoroutine(TransitionToMainMenuSequence());
    }

    protected void SetupWhitelistKeyFromCurrentTutorialStep()
    {
        if (currentLesson != null)
        {
            currentLesson.ProcessKeyWhitelist();
        }
    }

    public void DisplayStartTutorialPanel()
    {
        tutorialStartPanel.ShowText(
            LocalizationManager.Inst.GetLocalizedValue(currentLesson.lessonName), 
            string.Empty, 
            3f);
    }
    private void DisplayEndTutorialPanel()
    {
        quitToMainMenuButton.gameObject.SetActive(true);

        // Completion is recorded by the lesson's name before the lesson reference is cleared
        // below.
        PlayerManager.Inst.Tutorials.SetTutorialCompleted(currentLesson.name);
        CheckTutorialTypeToTriggerAchievement(currentLesson.TutorialType);
        PlayerManager.Inst.Tutorials.AutoSave(false);

        currentLesson = null;

        AkSoundEngine.PostEvent("Play_Transit_Victory_Minor", gameObject);

        PersistencePanel.Inst.CloseAllPopups();
        PersistencePanel.Inst.DisplayBattleSummaryPanel(
            true, 
            null, 
            Mathf.Infinity, 
            LocalizationManager.Inst.GetLocalizedValue("tutorial_complete"));
    }

    private void CheckTutorialTypeToTriggerAchievement(Tutorials.TutorialTypes type)
    {
        switch (type)
        {
            case Tutorials.TutorialTypes.Combat:
                PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_WISE_DECISION");
                break;
            case Tutorials.TutorialTypes.Shipyard:
                PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_FLIGHT_CHECK");
                break;
            default:
                break;
        }
    }

    public void OpenCurrentHowToPlay()
    {
        // A page of -1 means the current step has no how-to-play page.
        if (currentLesson != null && currentLesson.GetTutorialStep().howToPlayPage != -1)
        {
            OpenHowToPlayPanel(currentLesson.GetTutorialStep().headerText, currentLesson.GetTutorialStep().howToPlayPage);
        }
    }

    public void SetupTutorialHeaderText(string text)
    {
        tutorialHeaderText.text = LocalizationManager.Inst.GetLocalizedValue(text);
    }

    public void SetupTutorialActionText(int index, string text)
    {
        // Indices at or past the check-mark array length are ignored; the text array is indexed
        // with the same index, so it must be at least as long.
        if (index >= tutorialCheckMarkAnim.Length)
        {
            return;
        }
        
        // Empty text hides the row and other text shows it; SetActive is called only when the
        // state differs.
        bool isActive = text != string.Empty;
        if (tutorialActionText[index].gameObject.activeInHierarchy != isActive)
        {
            tutorialActionText[index].gameObject.SetActive(isActive);
        }

        if (isActive)
        {
            tutorialActionText[index].text = text;
        }
    }

    public void SetupTutorialActionPassed(int index, bool isPassed)
    {
        if (index >= tutorialCheckMarkAnim.Length)
        {
            return;
        }

        // For example, with the cache true, calling (2, false) sets the animator to false with no
        // sound, and a later (2, true) sets it to true and plays the sound.
        if (cacheTutorialCheckMarkState[index] != isPassed)
        {
            tutorialCheckMarkAnim[index].SetBool(tutorialCheckMarkHash, isPassed);
            cacheTutorialCheckMarkState[index] = isPassed;

            if (isPassed)
            {
                AkSoundEngine.PostEvent("Play_GUI_Promote_Officer", gameObject);
            }
        }
    }

    /// <summary>
    /// Enabled rows use the normal style and disabled rows the grey one.
    /// </summary>
    public void SetupTutorialStyle(int index, bool isEnable)
    {
        if (isEnable)
        {
            tutorialActionText[index].textStyle = TMP_Settings.defaultStyleSheet.GetStyle(NORMAL);
        }
        else
        {
            tutorialActionText[index].textStyle = TMP_Settings.defaultStyleSheet.GetStyle(GREY2);
        }
    }
    #endregion
}
