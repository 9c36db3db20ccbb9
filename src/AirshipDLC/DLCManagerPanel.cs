/*
 * Full-screen popup listing DLC as DLCDetailPanel copies, eight per page. The first OpenPopup
 * builds one panel per available DLC (every DLC in the editor) from DLCManager.Inst.DLCList. Each
 * panel's install state is queried from Steam at that moment. Paging only toggles which built
 * panels are active. RenderPages and UpdatePageText both derive from currentPage and the panel
 * count.
 */
using Steamworks;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using TMPro;
using UnityEngine.Events;

namespace AirshipDLC
{
    public class DLCManagerPanel : BaseFullScreenPopup
    {
        private const int DLC_PER_PAGE = 8;

        [SerializeField] private Transform container;
        [SerializeField] private DLCDetailPanel dlcTemplate;

        /// <summary>
        /// Guards InitDLCPanel so panels are built and their install state read only on the first
        /// open; later opens reuse them unchanged.
        /// </summary>
        private bool isInit = false;
        private int currentPage = 0;
        private List<DLCDetailPanel> dlcPanelList = new List<DLCDetailPanel>();

        [Header("Paging")]
        [SerializeField] Button nextButton;
        [SerializeField] Button prevButton;
        [SerializeField] private TextMeshProUGUI pageNumTxt;

        public UnityAction OnCloseTutorialPanel;

        private void Start()
        {
            if (dlcPanelList == null) dlcPanelList = new List<DLCDetailPanel>();
            nextButton.onClick.AddListener(GoToNextPage);
            prevButton.onClick.AddListener(GoToPrevPage);
        }

        public override void OpenPopup()
        {
            base.OpenPopup();
            mainUiTransition.PlayTransitionIn();
            // DLCManager.Inst.DLCList must already be filled, so this depends on DLCManager.Start
            // having run.
            InitDLCPanel();
        }

        public override void ClosePopup()
        {
            base.ClosePopup();
            mainUiTransition.PlayTransitionOut();
            
            // Invoked after the close transition starts, and only if a listener is attached.
            OnCloseTutorialPanel?.Invoke();
        }

        private void InitDLCPanel()
        {
            if (isInit)
            {
                return;
            }

            isInit = true;
            foreach (var dlcDetail in DLCManager.Inst.DLCList)
            {
                if (dlcDetail.Available || Application.isEditor)
                {
                    DLCDetailPanel dlcDetailPanel = Instantiate(dlcTemplate, container);
                    dlcDetailPanel.SetDLCNameByAppId(dlcDetail.AppId);
                    dlcDetailPanel.SetDLCSprite(IconSpriteManager.Inst.GetDLCSprite(dlcDetail.AppId.ToString()));
                    bool isInstalled = SteamApps.BIsDlcInstalled(new AppId_t(uint.Parse(dlcDetail.AppId)));
                    dlcDetailPanel.SetIsInstalled(isInstalled);

                    if (isInstalled)
                    {
                        Debug.Log(dlcDetail.DLCName + " Installed");
                    }

                    dlcPanelList.Add(dlcDetailPanel);
                }
            }

            // Reset to the first page so RenderPages hides every panel beyond index 7.
            currentPage = 0;
            RenderPages();
        }

        private void GoToNextPage()
        {
            if (dlcPanelList.Count > DLC_PER_PAGE)
            {
                // Integer division gives the last page index: 17 panels gives (16 / 8) = 2, so
                // pages 0 to 2 exist. With eight or fewer panels the outer check blocks any move.
                if (currentPage < Mathf.CeilToInt(((dlcPanelList.Count - 1) / DLC_PER_PAGE)))
                {
                    currentPage += 1;
                    RenderPages();
                }
            }
        }

        private void GoToPrevPage()
        {
            if (currentPage > 0)
            {
                currentPage -= 1;
                RenderPages();
            }
        }

        private void UpdatePageText()
        {
            // Total pages use the same integer division; 17 panels show "1 / 3". With no panels,
            // (0 - 1) / 8 truncates to 0, giving "1 / 1".
            pageNumTxt.SetText(string.Format("{0} / {1}", currentPage + 1, Mathf.CeilToInt((dlcPanelList.Count - 1) / DLC_PER_PAGE) + 1));
        }

        private void RenderPages()
        {
            for (int i = 0; i < dlcPanelList.Count; ++i)
            {
                // Page p shows indices p*8 through p*8+7; page 1 shows panels 8 to 15.
                var isShow = i >= (currentPage * DLC_PER_PAGE) && i < (currentPage * DLC_PER_PAGE + DLC_PER_PAGE);
                dlcPanelList[i].gameObject.SetActive(isShow);
            }

            UpdatePageText();
        }
    }
}
