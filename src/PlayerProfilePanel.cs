/*
 * Lets the player pick a company emblem and its colour, paging the emblem list MAX_PAGE_INVENTORY
 * toggles at a time. Opening copies the saved emblem and colour into working fields, jumps to the
 * page that holds the selection and marks it. Toggle and colour picker callbacks change only those
 * fields and the preview. Closing writes them back to the profile, marks it changed and asks the
 * persistence panel to refresh the emblem.
 */
using Fusion;
using System;
using System.Collections.Generic;
using TMPro;
using Tayx.Graphy.CustomizationScene;
using UnityEngine;
using UnityEngine.UI;
using QuestSystem;
using Databox;

public class PlayerProfilePanel : BaseFullScreenPopup
{
    [SerializeField] private Image selectedEmblemSprite;

    [SerializeField] private Button prevButton;
    [SerializeField] private Button nextButton;
    [SerializeField] private TextMeshProUGUI pagingText;

    [SerializeField] private Transform emblemContentGrp;
    [SerializeField] private EmblemSlotToggle emblemSlotToggleTemplate;
    [SerializeField] private Button pickColorButton;
    [SerializeField] private G_CUIColorPicker colorPicker;

    [SerializeField] private int MAX_PAGE_INVENTORY = 12;

    private int currentPage = 0;
    private int maxPage = 0;

    private string currentSelectedEmblemID;
    private Color currentSelectedColor;

    private List<string> emblemIDs = new List<string>();

    /// <summary>
    /// Listeners are added once here, so reopening the popup does not stack them.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        prevButton.onClick.AddListener(ChangePrevPage);
        nextButton.onClick.AddListener(ChangeNextPage);
        pickColorButton.onClick.AddListener(OpenColorPicker);

        colorPicker.SetOnValueChangeCallback((color) =>
        {
            currentSelectedColor = color;
            selectedEmblemSprite.color = currentSelectedColor;
        });
    }

    public override void OpenPopup()
    {
        base.OpenPopup();

        currentSelectedEmblemID = PlayerManager.Inst.Profile.EmblemID;

        if (string.IsNullOrEmpty(currentSelectedEmblemID))
        {
            currentSelectedEmblemID = "CompanyEmblem_1";
        }

        currentSelectedColor = PlayerManager.Inst.Profile.EmblemColor;

        // The id list is fetched once and reused on later opens.
        if (emblemIDs.Count <= 0)
        {
            emblemIDs = IconSpriteManager.Inst.GetEmblemIDList();
        }

        mainUiTransition.PlayTransitionIn(null, false);


        selectedEmblemSprite.sprite = IconSpriteManager.Inst.GetEmblemIcon(currentSelectedEmblemID);
        selectedEmblemSprite.color = currentSelectedColor;


        var currentEmblemIndex = emblemIDs.IndexOf(currentSelectedEmblemID);

        // Integer division gives zero-based page bounds: 25 emblems at 12 per page give maxPage 2,
        // and index 13 lands on page 1. An id missing from the list gives IndexOf -1, and -1/12 is
        // 0 in C#, so the first page shows with nothing marked.
        maxPage = (emblemIDs.Count - 1) / MAX_PAGE_INVENTORY;
        currentPage = currentEmblemIndex / MAX_PAGE_INVENTORY;

        GenerateEmblemsToggle(currentEmblemIndex);
        UpdatePageText();
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        mainUiTransition.PlayTransitionOut(null, false);

        PlayerManager.Inst.Profile.EmblemID = currentSelectedEmblemID;
        PlayerManager.Inst.Profile.EmblemColor = currentSelectedColor;
        PlayerManager.Inst.Profile.SetDataChanged();

        // call fetch data on panel
        PersistencePanel.Inst.FetchPlayerEmblem();
    }

    /// <summary>
    /// Rebuilds only the current page. itemIndex is the global index, so page 1 at 12 per page
    /// covers 12 to 23, and the loop stops at the list's end. A selected index of -1, as the paging
    /// buttons pass, marks no toggle.
    /// </summary>
    private void GenerateEmblemsToggle(int selectedEmblemIndex = -1)
    {
        ClearToggles();

        for (int i = 0; i < MAX_PAGE_INVENTORY; i++)
        {
            var itemIndex = i + (currentPage * MAX_PAGE_INVENTORY);
            if (itemIndex > emblemIDs.Count - 1)
                break;


            var newToggle = CloneToggle();
            newToggle.Setup(emblemIDs[itemIndex]);

            if (selectedEmblemIndex > -1 && itemIndex == selectedEmblemIndex)
            {
                newToggle.toggle.isOn = true;
            }
        
            // Any value change on a toggle sets the working emblem from the index captured for
            // that toggle; the bool is not checked.
            newToggle.toggle.onValueChanged.AddListener((bool b) =>
            {
                currentSelectedEmblemID = emblemIDs[itemIndex];
                selectedEmblemSprite.sprite = IconSpriteManager.Inst.GetEmblemIcon(currentSelectedEmblemID);
            });
        }
    }

    private EmblemSlotToggle CloneToggle()
    {
        // Stripping "*" from the clone's name lets ClearToggles, which keeps only "*"-named
        // children, destroy the clone on the next rebuild.
        var newToggle = Instantiate(emblemSlotToggleTemplate);
        newToggle.transform.SetParent(emblemContentGrp, false);
        newToggle.gameObject.SetActive(true);
        newToggle.name = newToggle.name.Replace("*", "");
        return newToggle;
    }

    private void ClearToggles()
    {
        Transform child = null;
        for (int i = 0; i < emblemContentGrp.childCount; i++)
        {
            child = emblemContentGrp.GetChild(i);
            if (!child.name.StartsWith("*"))
                Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// The picker starts from the working colour; the callback set in Awake then updates the
    /// preview.
    /// </summary>
    public void OpenColorPicker()
    {
        colorPicker.gameObject.SetActive(true);
        colorPicker.Color = currentSelectedColor;
    }
    public void CloseColorPicker()
    {
        colorPicker.gameObject.SetActive(false);
    }

    private void ChangeNextPage()
    {
        currentPage++;
        GenerateEmblemsToggle();
        UpdatePageText();
    }
    private void ChangePrevPage()
    {
        currentPage--;
        GenerateEmblemsToggle();
        UpdatePageText();
    }

    /// <summary>
    /// Page text is one-based. Next is disabled on the last page and previous on the first, which
    /// keeps currentPage within 0..maxPage.
    /// </summary>
    private void UpdatePageText()
    {
        pagingText.SetText((currentPage + 1) + "/" + (maxPage + 1));
        nextButton.interactable = (currentPage != maxPage);
        prevButton.interactable = (currentPage != 0);
    }
}
