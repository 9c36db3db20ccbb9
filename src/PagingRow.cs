/*
 * Tracks a current page for each tab and drives first, previous, next and last buttons plus an
 * "n/m" label for the selected tab. Pages are zero-based and maxPage is the last valid index, so
 * the label adds one to both. SetuptabCount must be followed by ResetCurrentPage, because Awake
 * builds the list with the default count of 1. Page changes call the onUpdatePage callback unless
 * told not to.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PagingRow : MonoBehaviour
{
    [SerializeField] private Button prevButton;
    [SerializeField] private Button nextButton;
    [SerializeField] private Button firstButton;
    [SerializeField] private Button lastButton;
    [SerializeField] private TextMeshProUGUI pagingText;

    /// <summary>
    /// The size of currentPages. selectedIndex must stay below it.
    /// </summary>
    private int tabCount = 1;
    private List<int> currentPages;
    /// <summary>
    /// The last valid zero-based page, not a page count. At 0 or below, the paging controls are
    /// hidden.
    /// </summary>
    private int maxPage;
    private OnUpdatePage onUpdatePage;
    private int selectedIndex;

    public int CurrentPage => currentPages[selectedIndex];

    protected void Awake()
    {
        prevButton.onClick.AddListener(ChangePrevPage);
        nextButton.onClick.AddListener(ChangeNextPage);
        firstButton.onClick.AddListener(ChangeToFirstPage);
        lastButton.onClick.AddListener(ChangeToLastPage);
        ResetCurrentPage();
    }

    public void SetupOnUpdatePage(OnUpdatePage onUpdatePageIn)
    {
        onUpdatePage = onUpdatePageIn;
    }

    public void SetuptabCount(int tabCountIn)
    {
        tabCount = tabCountIn;
    }

    public void ResetCurrentPage()
    {
        currentPages = new List<int>();
        for (int i = 0; i < tabCount; i++)
        {
            currentPages.Add(0);
        }
    }

    public void SetSelectedIndex(int selectedIndexIn)
    {
        selectedIndex = selectedIndexIn;
    }

    /// <summary>
    /// Clamps the selected tab's page down to the new maximum. The activeSelf check on the label
    /// only toggles the controls when their visibility actually changes.
    /// </summary>
    public void ReloadMaxpage(int maxPageIn, bool isInvokeOnUpdate = true)
    {
        maxPage = maxPageIn;
        if (currentPages[selectedIndex] > maxPage)
        {
            currentPages[selectedIndex] = maxPage;
        }

        if (maxPage <= 0)
        {
            if (pagingText.gameObject.activeSelf)
            {
                pagingText.gameObject.SetActive(false);
                nextButton.gameObject.SetActive(false);
                prevButton.gameObject.SetActive(false);
                lastButton.gameObject.SetActive(false);
                firstButton.gameObject.SetActive(false);
            }
        }
        else
        {
            if (!pagingText.gameObject.activeSelf)
            {
                pagingText.gameObject.SetActive(true);
                nextButton.gameObject.SetActive(true);
                prevButton.gameObject.SetActive(true);
                lastButton.gameObject.SetActive(true);
                firstButton.gameObject.SetActive(true);
            }
        }

        UpdatePageText(isInvokeOnUpdate);
    }

    /// <summary>
    /// Increments then clamps, so at the last page the value stays put and the label is still
    /// refreshed.
    /// </summary>
    private void ChangeNextPage()
    {
        currentPages[selectedIndex]++;
        if (currentPages[selectedIndex] > maxPage)
        {
            currentPages[selectedIndex] = maxPage;
        }

        UpdatePageText();
    }

    private void ChangePrevPage()
    {
        currentPages[selectedIndex]--;
        if (currentPages[selectedIndex] < 0)
        {
            currentPages[selectedIndex] = 0;
        }

        UpdatePageText();
    }

    private void ChangeToFirstPage()
    {
        currentPages[selectedIndex] = 0;
        UpdatePageText();
    }

    private void ChangeToLastPage()
    {
        currentPages[selectedIndex] = maxPage;
        UpdatePageText();
    }

    /// <summary>
    /// Stores targetPage as given without clamping it to 0..maxPage.
    /// </summary>
    public void ChangeToTargetPage(int targetPage, bool isInvokeOnUpdate = true)
    {
        currentPages[selectedIndex] = targetPage;
        UpdatePageText(isInvokeOnUpdate);
    }

    /// <summary>
    /// For example, page 0 with maxPage 4 shows "1/5" and disables first and previous. At page 4,
    /// next and last are disabled.
    /// </summary>
    private void UpdatePageText(bool isInvokeOnUpdate = true)
    {
        pagingText.SetText("{0}/{1}", currentPages[selectedIndex] + 1, maxPage + 1);
        nextButton.interactable = currentPages[selectedIndex] < maxPage;
        prevButton.interactable = currentPages[selectedIndex] > 0;
        lastButton.interactable = currentPages[selectedIndex] < maxPage;
        firstButton.interactable = currentPages[selectedIndex] > 0;
        if (isInvokeOnUpdate)
        {
            onUpdatePage?.Invoke();
        }
    }
}
