/*
 * Builds a paged officer biography view with one page per chapter stored in the officer's save
 * data. Initialize wires the next and previous buttons, and SetupChapterContent does the rebuild.
 * The rebuild runs inside the callback of the player's chapter check: it destroys the old pages,
 * reads the save again by UUID, clones the page template once per chapter and opens on the newest
 * one. NextPage and PrevPage then toggle which clone is active and update the "current/total" page
 * label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameData.Officers;
using TMPro;

#pragma warning disable 649

/// <summary>
/// A single page with a header and a body; the first method takes localization keys, the second
/// takes text that is already final.
/// </summary>
public class OfficerBioContentPage : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI chapHeaderTxt;
    [SerializeField] private TextMeshProUGUI chapTxt;

    public void SetChapterHeaderAndContentByLocalID(string headerKey, string chapKey)
    {
        SetChapterAndContent(LocalizationManager.Inst.GetLocalizedValue(headerKey),
            LocalizationManager.Inst.GetLocalizedValue(chapKey));
    }

    public void SetChapterAndContent(string header, string content)
    {
        chapHeaderTxt.SetText(header);
        chapTxt.SetText(content);
    }
}

public class OfficerBioTab : MonoBehaviour
{
    [SerializeField] private OfficerBioContentPage contentPageTemplate;
    [SerializeField] private Transform contentContainer;
    [SerializeField] private TextMeshProUGUI pageTxt;
    [SerializeField] private Button nextBtn;
    [SerializeField] private Button prevBtn;
    /// <summary>
    /// Holds one entry per chapter, in chapter order, so an index here is also a chapter index; it
    /// is cleared and refilled on every setup.
    /// </summary>
    [SerializeField] private List<OfficerBioContentPage> contentPages = new List<OfficerBioContentPage>();

    /// <summary>
    /// currentPageNum is a zero-based index into contentPages; maxPage is the chapter count and
    /// stays 0 when there are no chapters.
    /// </summary>
    private int currentPageNum;
    private int maxPage;
    private OfficerSaveData currentOfficerSave;

    /// <summary>
    /// Call this once only, because each call adds another listener and a click would then move
    /// several pages.
    /// </summary>
    public void Initialize()
    {
        nextBtn.onClick.AddListener(NextPage);
        prevBtn.onClick.AddListener(PrevPage);
    }

    public void SetupChapterContent(OfficerSaveData saveData)
    {
        // Stored before the check because the callback reads the UUID from it to fetch the record
        // again.
        currentOfficerSave = saveData;
        PlayerManager.Inst.Officers.CheckAllOfficerChapterRegister(() =>
        {
            ClearContainer();
            currentOfficerSave = PlayerManager.Inst.Officers.GetOfficerSaveByUUID(currentOfficerSave.UUID);
            maxPage = 0;
            currentPageNum = 0;
            contentPages.Clear();
            if (currentOfficerSave.Chapters.Count > 0)
            {
                for (int i = 0; i < currentOfficerSave.Chapters.Count; i++)
                {
                    OfficerBioContentPage newChap = Instantiate(contentPageTemplate, contentContainer);
                    // If there are fewer headers than chapters, a placeholder is used instead;
                    // with 3 chapters and 2 headers, the third page gets "Missing chapter header >
                    // chapter 3 [chapter index 2]".
                    string header = currentOfficerSave.ChapterHeader.Count > i ? currentOfficerSave.ChapterHeader[i] : $"Missing chapter header > chapter {i + 1} [chapter index {i}]";
                    string content = currentOfficerSave.Chapters.Count > i ? currentOfficerSave.Chapters[i] : $"Missing chapter content > chapter {i + 1} [chapter index {i}]";
                    newChap.SetChapterHeaderAndContentByLocalID(header, content);
                    contentPages.Add(newChap);
                }

                maxPage = currentOfficerSave.Chapters.Count;
                EnableNextPrevBtns(maxPage > 1);
                // Clones keep the template's active state, so only the last chapter is explicitly
                // shown; with 3 chapters the view opens on index 2 and the label reads "3/3".
                contentPages[currentOfficerSave.Chapters.Count - 1].gameObject.SetActive(true);
                currentPageNum = currentOfficerSave.Chapters.Count - 1;
            }
            else
            {
                // With no chapters a single placeholder page is shown, the buttons are hidden and
                // maxPage stays 0.
                OfficerBioContentPage newChap = Instantiate(contentPageTemplate, contentContainer);
                newChap.SetChapterHeaderAndContentByLocalID("Missing chapter data", "Missing chapter data");
                EnableNextPrevBtns(false);
                contentPages.Add(newChap);
                newChap.gameObject.SetActive(true);
            }

            pageTxt.SetText($"{currentPageNum + 1}/{maxPage}");
            pageTxt.SetAllDirty();
        });
    }

    private void NextPage()
    {
        // Stops at the last index: with maxPage 3, index 2 returns because 2 > 1, while index 1
        // advances to 2.
        if (currentPageNum > maxPage - 2) return;
        contentPages[currentPageNum].gameObject.SetActive(false);
        currentPageNum++;
        contentPages[currentPageNum].gameObject.SetActive(true);
        pageTxt.SetText($"{currentPageNum + 1}/{maxPage}");
        pageTxt.SetAllDirty();
    }

    private void PrevPage()
    {
        if (currentPageNum == 0) return;
        contentPages[currentPageNum].gameObject.SetActive(false);
        currentPageNum--;
        contentPages[currentPageNum].gameObject.SetActive(true);
        pageTxt.SetText($"{currentPageNum + 1}/{maxPage}");
        pageTxt.SetAllDirty();
    }

    private void EnableNextPrevBtns(bool enable)
    {
        nextBtn.gameObject.SetActive(enable);
        prevBtn.gameObject.SetActive(enable);
    }

    private void ClearContainer()
    {
        // Destroy takes effect at the end of the frame, so childCount and the indices stay stable
        // during the loop; the template is skipped because it can sit in the container and is
        // still needed for cloning.
        for (int i = 0; i < contentContainer.childCount; i++)
        {
            if (contentContainer.GetChild(i).gameObject != contentPageTemplate.gameObject)
                Destroy(contentContainer.GetChild(i).gameObject);
        }
    }
}
