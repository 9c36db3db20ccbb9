/*
 * A full-screen quest log popup that shows the quest log manager's sorted items a page at a time
 * in a fixed set of tab slots, along with the details of the first entry. Header toggles filter by
 * guide map icon type. Each toggle change runs FilterQuestlogByType, which copies the matching
 * items into currentShowingList and resets paging, and then refills the tabs from that list. The
 * track-new-items toggle passes its value straight to QuestLogManager.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class QuestLogPanel : BaseFullScreenPopup
{
    /// <summary>
    /// These slots make up one page, so their count is the page size.
    /// </summary>
    [SerializeField]
    private List<QuestLogTab> QuestLogTabs = new List<QuestLogTab>();

    [SerializeField]
    [Header("Sprites")]
    private Sprite SQ;
    [SerializeField]
    private Sprite SQ_BW;
    [SerializeField]
    private Sprite HTQ;
    [SerializeField]
    private Sprite HTQ_BW;
    [SerializeField]
    private Sprite LOQ;
    [SerializeField]
    private Sprite LOQ_BW;
    [SerializeField]
    private Sprite GQ;
    [SerializeField]
    private Sprite GQ_BW;

    [Header("Header quest toggles")]
    [SerializeField]
    private Toggle TrackNewItemToggle;
    [SerializeField]
    private Toggle MSQToggle;
    [SerializeField]
    private Toggle OQToggle;
    [SerializeField]
    private Toggle SAQToggle;
    [SerializeField]
    private Toggle HTQPToggle;
    [SerializeField]
    private Toggle LOQToggle;
    [SerializeField]
    private Toggle GQToggle;

    [SerializeField]
    private PagingRow pagingRow;

    [SerializeField]
    private QuestLogTab currentSelectedTab;
    /// <summary>
    /// A filtered copy of the manager's sorted list, rebuilt by FilterQuestlogByType and read by
    /// PopulateQuestLogTab.
    /// </summary>
    private List<KeyValuePair<string, QuestLogItemData>> currentShowingList = new List<KeyValuePair<string, QuestLogItemData>>();

    [SerializeField]
    [Header("Quest detail elements")]
    private TextMeshProUGUI questName;
    [SerializeField]
    private TextMeshProUGUI questDetail;
    [SerializeField]
    private Image questIcon;


    private void Start()
    {
        // The paging row calls back into PopulateQuestLogTab when its page is updated.
        pagingRow.SetupOnUpdatePage(PopulateQuestLogTab);

        // Each type toggle goes through the bool overload, which refilters before refilling the
        // tabs.
        MSQToggle.onValueChanged.AddListener(PopulateQuestLogTab);
        OQToggle.onValueChanged.AddListener(PopulateQuestLogTab);
        SAQToggle.onValueChanged.AddListener(PopulateQuestLogTab);
        HTQPToggle.onValueChanged.AddListener(PopulateQuestLogTab);
        LOQToggle.onValueChanged.AddListener(PopulateQuestLogTab);
        GQToggle.onValueChanged.AddListener(PopulateQuestLogTab);
        TrackNewItemToggle.onValueChanged.AddListener(TrackNewItem);
    }

    public override void OpenPopup()
    {
        // Set without notification so that opening the popup does not call TrackNewItem and
        // rewrite the stored setting.
        TrackNewItemToggle.SetIsOnWithoutNotify(QuestLogManager.Inst.isTrackingNewItemAdded);

        PopulateQuestLogTab();
        FilterQuestlogByType();
        mainUiTransition.PlayTransitionIn();

        base.OpenPopup();
    }

    public override void ClosePopup()
    {
        foreach (var log in QuestLogTabs)
        {
            log.OnClosePopup();
        }

        mainUiTransition.PlayTransitionOut();

        // When the world map is showing, its quest log group is rebuilt from the current data.
        if (WorldMap.IsShowingWorldmap)
        {
            PersistencePanel.Inst.worldmap.QuestLogGroup.PopulateWorldmapQuestLog();
        }
        base.ClosePopup();
    }

    private void TrackNewItem(bool isOn)
    {
        QuestLogManager.Inst.SetTrackingNewItem(isOn);
    }

    /// <summary>
    /// Refilters first, so the tabs are filled from the new filter result with paging reset.
    /// </summary>
    private void PopulateQuestLogTab(bool isOn)
    {
        FilterQuestlogByType();
        PopulateQuestLogTab();
    }

    /// <summary>
    /// Fills the tabs starting at CurrentPage times the tab count. For example, with 5 tabs, page 2
    /// and 12 items, tabs 0 and 1 show items 10 and 11, and tabs 2 to 4 are closed.
    /// </summary>
    private void PopulateQuestLogTab()
    {
        if (currentShowingList.Count == 0)
        {
            HideQuestDetail();
        }

        int index = 0;

        index += pagingRow.CurrentPage * QuestLogTabs.Count;
        for (int i = 0; i < QuestLogTabs.Count; i++)
        {
            if (index > currentShowingList.Count - 1)
            {
                QuestLogTabs[i].OnClosePopup();
            }
            else
            {
                QuestLogTabs[i].SetupQuestLogTab(currentShowingList[index].Key ,currentShowingList[index].Value);

                // Only the first slot of page 0 is highlighted and shown in the detail area.
                if(index == 0 && i == 0)
                {
                    QuestLogTabs[i].HighlightBG();
                    ShowQuestDetail(currentShowingList[index].Value);
                }

                index++;
            }
        }
    }

    private void FilterQuestlogByType()
    {
        currentShowingList.Clear();

        for (int i = 0; i < QuestLogManager.Inst.GetSortedQuestLogItemList().Count; i++)
        {
            KeyValuePair<string, QuestLogItemData> pair = QuestLogManager.Inst.GetSortedQuestLogItemList()[i];

            if(CheckShowCase(pair.Value.GuideMapIconType))
            {
                currentShowingList.Add(new KeyValuePair<string, QuestLogItemData>(pair.Key, pair.Value));
            }
        }

        pagingRow.ResetCurrentPage();
        // Last page index = (count - 1) / tabs. With 12 items and 5 tabs that is 11 / 5 = 2, so
        // pages 0 to 2. With 0 items, -1 / 5 truncates to 0.
        pagingRow.ReloadMaxpage((currentShowingList.Count - 1) / QuestLogTabs.Count);
    }

    /// <summary>
    /// Several types share one toggle: MSQ and AQ use MSQToggle, SQ and SAQ use SAQToggle, HTQ and
    /// HTQP use HTQPToggle, GQ and GAQ use GQToggle. Any other type is never shown.
    /// </summary>
    private bool CheckShowCase(GuideMapIconType type)
    {
        switch (type)
        {
            case GuideMapIconType.MSQ:
                return MSQToggle.isOn;
            case GuideMapIconType.AQ:
                return MSQToggle.isOn;
            case GuideMapIconType.OQ:
                return OQToggle.isOn;
            case GuideMapIconType.SQ:
                return SAQToggle.isOn;
            case GuideMapIconType.SAQ:
                return SAQToggle.isOn;
            case GuideMapIconType.HTQ:
                return HTQPToggle.isOn;
            case GuideMapIconType.HTQP:
                return HTQPToggle.isOn;
            case GuideMapIconType.LOQ:
                return LOQToggle.isOn;
            case GuideMapIconType.GQ:
                return GQToggle.isOn;
            case GuideMapIconType.GAQ:
                return GQToggle.isOn;
            default:
                return false;
        }
    }

    public void ShowQuestDetail(QuestLogItemData logData)
    {
        // An OfficerVisualID of -1 selects the generic guide icon named after the icon type; any
        // other value loads that officer's quest icon.
        if(logData.OfficerVisualID == -1)
        {
            questIcon.sprite = IconSpriteManager.Inst.GetQuestGuideIcon(logData.GuideMapIconType.ToString());
        }
        else
        {
            questIcon.sprite = OfficersManager.LoadOfficerQuestIcon(logData.OfficerVisualID);
        }

        questIcon.gameObject.SetActive(true);
        // QuestName and QuestDetail are localization keys, resolved here for display.
        questName.SetText(LocalizationManager.Inst.GetLocalizedValue(logData.QuestName));
        questDetail.SetText(LocalizationManager.Inst.GetLocalizedValue(logData.QuestDetail));
    }

    public void HideQuestDetail()
    {
        questIcon.gameObject.SetActive(false);
        questName.SetText("");
        questDetail.SetText("");
    }

    /// <summary>
    /// Resets the background of every tab except the given one; passing null resets them all.
    /// </summary>
    public void DisableAllTabBorder(QuestLogTab exception = null)
    {
        foreach (QuestLogTab log in QuestLogTabs)
        {
            if (exception != null && log == exception)
            {
                continue;
            }

            log.DefaultBG();
        }
    }
}
