/*
 * Runs a full-screen how-to-play popup whose pages sit in tab groups. Start collects the pages
 * once, and page numbers index that list. ShowPage is reached from the page arrows, from toggles
 * passed to OnHowToPlayToggle, and on open from a requested name or the active scene. Tab arrows
 * show a tab group and switch on its default toggle, leaving page choice to that toggle's
 * listeners. Game time is paused on open outside PVP and resumed on close only if this popup
 * paused it.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HowToPlayPanel : BaseFullScreenPopup
{
    [Header("Setup")]
    [SerializeField] TextMeshProUGUI titleText;

    [SerializeField] Transform contentGrp;

    [SerializeField] TextMeshProUGUI pageText;

    [SerializeField] List<GameObject> tabGrpList;

    [SerializeField] List<HowToPlayToggle> defaultToggleInTabList;

    [SerializeField] List<Toggle> tabToggleList;

    [SerializeField] List<ClearAbleNotifyUI> allTabNoti;

    List<HowToPlayPageDetail> pageList = new List<HowToPlayPageDetail>();

    int currentPage = 0;
    int currentTab = 0;
    /// <summary>
    /// True only while this popup is the one that set the time scale to zero.
    /// </summary>
    bool pausedTime;

    void Start()
    {
        // Children whose name contains "*" are hidden and skipped, so page numbers skip them:
        // children A, *B, C give pages [A, C], and C is page 1.
        for (int i = 0, isize = contentGrp.childCount; i < isize; i++)
        {
            Transform child = contentGrp.GetChild(i);
            if (!child.name.Contains("*"))
            {
                pageList.Add(contentGrp.GetChild(i).gameObject.GetComponent<HowToPlayPageDetail>());
            }
            else
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// page must be a valid index into pageList. With isForceSelectTab true, the tab group and
    /// toggles are also brought in line with the page.
    /// </summary>
    void ShowPage(int page, bool isForceSelectTab = false)
    {
        // The pending notification for this page is keyed by the page GameObject's name.
        GUINotificationManager.Inst.RemoveHowToplayNotify(pageList[page].name, gameObject);
        for(int i =0; i < allTabNoti.Count; i++)
        {
            allTabNoti[i].UpdateNotifyKey(null);
            allTabNoti[i].TriggerDisplayNotify(null);
        }
        for (int i = 0; i < pageList.Count; i++)
        {
            pageList[i].gameObject.SetActive(page == i);
        }
        // subIndex 2 and subCountMax 5 give "(2/5)", used both as the title suffix and as the page
        // text.
        var subPageString = "(" + pageList[page].subIndex.ToString() + "/" + pageList[page].subCountMax.ToString() + ")";
        titleText.SetText(LocalizationManager.Inst.GetLocalizedValue(pageList[page].howToPlayToggle.subHeaderName) + " " + LocalizationManager.Inst.GetLocalizedValue("menu_tutorial") + " " + subPageString);
        pageText.text = subPageString;
        currentPage = page;

        if (isForceSelectTab)
        {
            for (int i = 0; i < tabGrpList.Count; i++)
            {
                // SetIsOnWithoutNotify changes these toggles without invoking their onValueChanged
                // listeners.
                tabGrpList[i].SetActive(pageList[page].howToPlayToggle.tabGrpIndex == i);
                if (pageList[page].howToPlayToggle.tabGrpIndex == i)
                {
                    tabToggleList[i].SetIsOnWithoutNotify(true);
                    currentTab = i;
                }
            }
            pageList[page].howToPlayToggle.toggle.SetIsOnWithoutNotify(true);
        }
    }

    #region Tab

    public void OnPrevTab()
    {
        currentTab--;
        if (currentTab <= 0)
        {
            currentTab = 0;
        }
        UpdateCurrentTab();
    }

    public void OnNextTab()
    {
        currentTab++;
        if (currentTab >= tabGrpList.Count)
        {
            currentTab = tabGrpList.Count - 1;
        }
        UpdateCurrentTab();
    }

    void UpdateCurrentTab()
    {
        for (int i = 0; i < tabGrpList.Count; i++)
        {
            tabGrpList[i].SetActive(currentTab == i);
            if (currentTab == i)
            {
                // Setting isOn to the value it already has raises no onValueChanged event, so each
                // toggle is switched off first to make its listeners run.
                tabToggleList[i].isOn = false;
                tabToggleList[i].isOn = true;
            }
        }
        // defaultToggleInTabList needs an entry per tab group; UpdateCurrentTab never calls
        // ShowPage itself, so the page changes only if listeners on this toggle do so.
        defaultToggleInTabList[currentTab].toggle.isOn = false;
        defaultToggleInTabList[currentTab].toggle.isOn = true;
    }

    #endregion

    #region Page

    public void OnPrevPage()
    {
        // Clamped at page 0, then shown with isForceSelectTab so the tab follows the page, even
        // across a tab boundary.
        currentPage--;
        if (currentPage <= 0)
        {
            currentPage = 0;
        }
        ShowPage(currentPage, true);
    }

    public void OnNextPage()
    {
        currentPage++;
        if (currentPage >= pageList.Count)
        {
            currentPage = pageList.Count - 1;
        }
        ShowPage(currentPage, true);
    }
    #endregion
    public override void OpenPopup()
    {
        OpenPopupWithoutForceCloseOthers();
        PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_NOW_YOU_KNEW");
        mainUiTransition.PlayTransitionIn(null, false);

        OpenPredefinedPage();

        // Pausing happens only if time is running and the mode is not PVP, and pausedTime
        // remembers that this popup did it.
        if (Time.timeScale != 0 && SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.PVP)
        {
            LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X0, true);
            pausedTime = true;
        }
    }

    /// <summary>
    /// Adds the notification and saves progress only the first time a name is seen; later calls
    /// find it saved and do nothing.
    /// </summary>
    public void AddNotifyIfFirstTime(string pageName = "")
    {
        if (!GetUnlockPageProgress(pageName))
        {
            GUINotificationManager.Inst.AddHowToplayNotify(pageName);
            SaveUnlockPageProgress(pageName);
        }
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        mainUiTransition.PlayTransitionOut(null, false);

        // Closing resumes game time at normal speed only if this popup paused it.
        if (pausedTime && Time.timeScale == 0)
        {
            LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X1, true);
        }
        pausedTime = false;
    }

    void SaveUnlockPageProgress(string unlockPage)
    {
        PlayerManager.Inst.GameSession.SaveUnlockPageProgress(unlockPage);
    }

    bool GetUnlockPageProgress(string unlockPage)
    {
        return PlayerManager.Inst.GameSession.GetUnlockPageProgress(unlockPage) == 1;
    }

    public void OnHowToPlayToggle(HowToPlayToggle toggle)
    {
        // Turn-off events are ignored. Pages are matched to the toggle by reference, and ShowPage
        // runs without forcing tabs, since the toggle itself is already on.
        if (toggle.toggle.isOn)
        {
            for (int i = 0; i < pageList.Count; i++)
            {
                if (pageList[i].howToPlayToggle == toggle)
                {
                    ShowPage(i);
                }
            }
        }
    }

    /// <summary>
    /// A PersistencePanel name wins if some page has it; otherwise the scene picks a page name,
    /// unlisted scenes show page 0, and a scene page name with no matching page changes nothing.
    /// </summary>
    void OpenPredefinedPage()
    {
        var playerRequested = PersistencePanel.Inst.GetPredefinedHowToPlayString();
        if (!string.IsNullOrEmpty(playerRequested))
        {
            if (OpenPageWithName(playerRequested))
                return;
        }

        var sceneName = SceneManager.GetActiveScene().name;
        switch (sceneName)
        {
            case "PORT":
                OpenPageWithName("012");
                break;
            case "TRAVEL":
                OpenPageWithName("131");
                break;
            case "BATTLE":
            case "DriveSimulator":
            case "PVP":
                OpenPageWithName("221");
                break;
            case "Shipyard":
            case "ShipyardLoadout":
                OpenPageWithName("021");
                break;
            default:
                ShowPage(0, true);
                break;
        }
    }

    private bool OpenPageWithName(string nameStr)
    {
        for (int i = 0; i < pageList.Count; i++)
        {
            if (pageList[i].name == nameStr)
            {
                ShowPage(i, true);
                return true;
            }
        }
        return false;
    }
}
