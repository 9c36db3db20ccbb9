/*
 * A full-screen how-to popup that pages through child objects of a content group. Start collects
 * the pages once. OpenPopup pauses game time unless time is already stopped or the mode is PVP,
 * and ClosePopup resumes it only if this popup did the pausing. ShowPage activates one page and
 * sets the sub-page label and arrow buttons from that page's sub-index fields.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class TutorialHowtoPanel : BaseFullScreenPopup
{
    [Header("Setup")]
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private Transform contentGrp;
    [SerializeField] private TextMeshProUGUI pageText;
    [SerializeField] private Button prevButton;
    [SerializeField] private Button nextButton;

    private List<HowToPlayPageDetail> pageList = new List<HowToPlayPageDetail>();
    private int currentPage;
    /// <summary>
    /// Records that OpenPopup set the time scale to X0, so ClosePopup does not resume time that
    /// something else stopped.
    /// </summary>
    private bool pausedTime;

    void Start()
    {
        // Children whose names contain "*" are hidden and left out, so page indices count only the
        // remaining children in sibling order. Each kept child is expected to carry a
        // HowToPlayPageDetail.
        int count = contentGrp.childCount;
        for (int i = 0; i < count; i++)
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
    
    public override void OpenPopup()
    {
        base.OpenPopup();
        mainUiTransition.PlayTransitionIn();
        // If time is already stopped or the mode is PVP, the time scale and pausedTime stay as
        // they were.
        if (Time.timeScale != 0 && SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.PVP)
        {
            LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X0);
            pausedTime = true;
        }
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        mainUiTransition.PlayTransitionOut();
        // Resumes at normal speed only if time is stopped and the pause was set by this popup.
        if (pausedTime && Time.timeScale == 0)
        {
            LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X1);
        }
        // Cleared on every close, so the next open decides again whether it paused time.
        pausedTime = false;
    }

    public void SetHeaderText(string headerText)
    {
        titleText.SetText(LocalizationManager.Inst.GetLocalizedValue(headerText));
    }

    /// <summary>
    /// page must be between 0 and pageList.Count - 1, because pageList[page] is read directly and
    /// the index is stored as currentPage.
    /// </summary>
    public void ShowPage(int page)
    {
        for (int i = 0; i < pageList.Count; i++)
        {
            // Only pages whose active state differs are switched, which leaves just the requested
            // page active.
            if (pageList[i].gameObject.activeInHierarchy != (page == i))
            {
                pageList[i].gameObject.SetActive(page == i);
            }
        }

        // For a page with more than one sub-page, the label reads "(subIndex/subCountMax)". For
        // example, sub-page 2 of 3 gives "(2/3)" with both buttons shown; prev hides at sub-page 1
        // and next at the last one. A page with a single sub-page clears the label and hides both
        // buttons.
        if (pageList[page].subCountMax > 1)
        {
            string text = "(" + pageList[page].subIndex.ToString() + "/" + pageList[page].subCountMax.ToString() + ")";
            pageText.text = text;
                
            if (pageList[page].subIndex == 1)
            {
                if (prevButton.gameObject.activeInHierarchy)
                {
                    prevButton.gameObject.SetActive(false);
                }
            }
            else
            {
                if (!prevButton.gameObject.activeInHierarchy)
                {
                    prevButton.gameObject.SetActive(true);
                }
            }
            
            if (pageList[page].subIndex == pageList[page].subCountMax)
            {
                if (nextButton.gameObject.activeInHierarchy)
                {
                    nextButton.gameObject.SetActive(false);
                }
            }
            else
            {
                if (!nextButton.gameObject.activeInHierarchy)
                {
                    nextButton.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            pageText.text = string.Empty;
            if (prevButton.gameObject.activeInHierarchy)
            {
                prevButton.gameObject.SetActive(false);
            }

            if (nextButton.gameObject.activeInHierarchy)
            {
                nextButton.gameObject.SetActive(false);
            }
        }
        
        currentPage = page;
    }

    public void OnPrevPage()
    {
        // OnPrevPage and OnNextPage move the page index by one, clamped to the first and last
        // page, and redraw through ShowPage.
        currentPage--;
        if(currentPage <= 0) currentPage = 0;
        
        ShowPage(currentPage);
    }

    public void OnNextPage()
    {
        currentPage++;
        if(currentPage >= pageList.Count) currentPage = pageList.Count - 1;
        
        ShowPage(currentPage);
    }
}
