/*
 * Shows a full-screen popup with the game version and a set of pages, one per child of
 * patchTxtGrp, which the player steps through with next and previous buttons. currentPage is
 * 1-based, and only the child at currentPage minus 1 stays active. Closing plays the out
 * transitions and notifies any OnClosePopup subscriber.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class MainMenuDisclaimerUI : BaseFullScreenPopup
{
    [SerializeField] UiTransitionComponent pageTransition;

    [SerializeField] TextMeshProUGUI pageNumTxt;
    [SerializeField] Transform patchTxtGrp;
    int currentPage;

    public UnityAction OnClosePopup;

    [Header("Buttons")]
	[SerializeField] Button nextButton;
    [SerializeField] Button prevButton;
    [SerializeField] Button exitButton;

    [SerializeField] TextMeshProUGUI versionTxt;

    /// <summary>
    /// Listeners are added rather than replaced, so calling this twice would run each handler twice
    /// per click.
    /// </summary>
    public void Initialize()
    {
        nextButton.onClick.AddListener(GoToNextPage);
        prevButton.onClick.AddListener(GoToPrevPage);
        exitButton.onClick.AddListener(ClosePopup);
    }

    void GoToNextPage()
    {
        // Stops at the last page: with 3 children, page 3 does not advance.
        if (patchTxtGrp.childCount > 0 && currentPage < patchTxtGrp.childCount)
        {
            currentPage = currentPage + 1;
            TogglePatchPages();
            pageNumTxt.SetText($"{currentPage} / {patchTxtGrp.childCount}");
        }
    }

    void GoToPrevPage()
    {
        // Stops at page 1, so the index passed to TogglePatchPages never goes below 0.
        if (patchTxtGrp.transform.childCount > 0 && currentPage > 1)
        {
            currentPage = currentPage - 1;
            TogglePatchPages();
            pageNumTxt.SetText($"{currentPage} / {patchTxtGrp.childCount}");
        }
    }

    void TogglePatchPages()
    {
        for (int i = 0; i < patchTxtGrp.childCount; i++)
        {
            if (i == currentPage-1)
            {
                patchTxtGrp.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                patchTxtGrp.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    public override void OpenPopup()
    {
        base.OpenPopup();

        // The version shown is Unity's Application.version for the running build.
        versionTxt.SetText($"Welcome to version " + Application.version);

        mainUiTransition.PlayTransitionIn();
        pageTransition.PlayTransitionIn();

        // With one page or none, the buttons are hidden and the pages' visibility is left as
        // authored.
        if (patchTxtGrp.childCount > 1)
        {
            nextButton.gameObject.SetActive(true);
            prevButton.gameObject.SetActive(true);
            // Reopening always starts back at page 1.
            currentPage = 1;
            TogglePatchPages();
            pageNumTxt.SetText($"{currentPage} / {patchTxtGrp.childCount}");
        }
        else
        {
            pageNumTxt.SetText($"1");
            nextButton.gameObject.SetActive(false);
            prevButton.gameObject.SetActive(false);
        }
    }

    public override void ClosePopup()
    {
        base.ClosePopup();

        mainUiTransition.PlayTransitionOut();
        pageTransition.PlayTransitionOut();

        // The null-conditional call lets closing work with no subscriber.
        OnClosePopup?.Invoke();
    }
}
