/*
 * Shows one factory's production queue as a paged list of order rows, plus a strip of slot icons
 * that marks how many orders are running or finished against the facility's produceable slot
 * count. ReloadList first refreshes the parent ProductionFacilityPanel, then rebuilds the rows for
 * the current page and the page toggles, and marks the current page. The prev and next buttons
 * rebuild only the rows and move the toggle mark. Each row's reorder and cancel actions call the
 * production manager and then reload the whole section. factoryID is set through
 * ReloadList(string), and tmpProduceableSlot is read on every rebuild, so both should be set
 * before the first reload.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CurrentProductionSection : MonoBehaviour
{
    [SerializeField]private CurrentProductionRow currentProductionRowTemplate;
    [SerializeField]private RectTransform currentProductionGrp;
    [SerializeField]private Button prevButton;
    [SerializeField]private Button nextButton;
    
    [SerializeField]private Toggle pageToggleTemplate;
    [SerializeField]private RectTransform pageToggleGrp;

    [SerializeField]private GameObject processIconTemplate;
    [SerializeField]private GameObject unprocessIconTemplate;
    [SerializeField]private RectTransform produceableGrp;
    public ProductionFacilityPanel productionFacilityPanel;

    /// <summary>
    /// Rows per page. It is also the divisor in the page calculation, so it must stay above zero.
    /// </summary>
    [SerializeField] private int maxPageCurrentProduction = 4;
    
    /// <summary>
    /// Order list fetched on the last rebuild. Row buttons read its Count to decide whether the top
    /// order can move down.
    /// </summary>
    private List<IndustryProductOrder> tmpOrderList;
    private List<CurrentProductionRow> currentProductionRowList;
    
    private List<Toggle> pageToggleList;
    /// <summary>
    /// Zero-based page index. A rebuild resets it to 0 when the list has shrunk below this page.
    /// </summary>
    private int currentPage = 0;
    /// <summary>
    /// Index of the last page, not the number of pages.
    /// </summary>
    private int maxPage = 0;

    /// <summary>
    /// Set by ReloadList(string). The parameterless overload and the row callbacks reuse it.
    /// </summary>
    private string factoryID;

    /// <summary>
    /// Total slot icons to draw. The first icons, up to the running count, use the process
    /// template.
    /// </summary>
    private int tmpProduceableSlot;
    
    void Awake()
    {
        currentProductionRowList = new List<CurrentProductionRow>();
        
        prevButton.onClick.AddListener(ChangePrevPage);
        nextButton.onClick.AddListener(ChangeNextPage);
    }

    public void SetupProduceableSlot(int produceableSlot)
    {
        tmpProduceableSlot = produceableSlot;
    }

    public void SetupIsNeedUpgrade(bool isNeedUpgrade)
    {
        // When an upgrade is needed, the groups are emptied and stay empty until the next reload.
        // maxPage and currentPage keep their old values.
        prevButton.gameObject.SetActive(!isNeedUpgrade);
        nextButton.gameObject.SetActive(!isNeedUpgrade);
        if (isNeedUpgrade)
        {
            ClearChildren(currentProductionGrp);
            ClearChildren(produceableGrp);
            ClearChildren(pageToggleGrp);
        }
    }

    public void ReloadList(string factoryIDIn)
    {
        this.factoryID = factoryIDIn;
        ReloadList();
    }
    
    public void ReloadList()
    {
        productionFacilityPanel.UpdateSelectionRecipe();
        productionFacilityPanel.UpdateCurrencyText();
        productionFacilityPanel.UpdateOrderCount();
        GenerateCurrentProductionList();
        GeneratePageToggle();
        UpdatePageToggle();
        
        // Closes the confirmation panel, so a cancel prompt opened from a row does not outlive the
        // rows it belonged to.
        PersistencePanel.Inst.CloseConfirmationPanel();
    }
    
    private void GenerateCurrentProductionList()
    {
        ClearChildren(currentProductionGrp);
        
        currentProductionRowList = new List<CurrentProductionRow>();
        tmpOrderList = IndustryProductionManager.Inst.GetFactoryOrderList(factoryID);

        // Integer division gives the last page index. For example, 9 orders at 4 per page give 8/4
        // = 2, so pages 0 to 2. With no orders, -1/4 truncates to 0 in C#, so one empty page
        // remains.
        maxPage = (tmpOrderList.Count -1) / maxPageCurrentProduction;
        if (currentPage > maxPage)
        {
            currentPage = 0;
        }

        // Running count of InProgress or Finished orders. Each order stores the count up to and
        // including itself, so the statuses InProgress, another status, InProgress give 1, 1, 2.
        int process = 0;
        for (int i = 0; i < tmpOrderList.Count; i++)
        {
            if ((tmpOrderList[i].status == ProduceProcessStatus.InProgress) || (tmpOrderList[i].status == ProduceProcessStatus.Finished))
            {
                process++;
            }
            tmpOrderList[i].tmpProcessOrder = process;
        }

        GenerateProduceableIcon(process);

        // Slices out the current page, with j = i + currentPage * rows per page. Page 2 at 4 per
        // page covers indices 8 to 11, and the loop returns early at the end of the list.
        for (int i = 0; i < maxPageCurrentProduction; i++)
        {
            int j = i +(currentPage * maxPageCurrentProduction);
            if (j > tmpOrderList.Count-1)
            {
                return;
            }
            GenerateCurrentProductionRow(tmpOrderList[j],tmpOrderList[j].tmpProcessOrder);
        }
    }

    private void GenerateCurrentProductionRow(IndustryProductOrder order,int progressIndex)              
    {
        CurrentProductionRow row = Instantiate(currentProductionRowTemplate, currentProductionGrp);
        row.gameObject.SetActive(true);
        row.name = "CurrentProductionRow";
        
        row.Setup(order,progressIndex,this);
        
        // The order at position 0 gets a move-down arrow if another order exists, otherwise its
        // button is hidden. Every other order gets a move-up arrow. Each move reloads the section
        // so the rows pick up the new positions.
        if (order.order == 0)
        {
            if (tmpOrderList.Count > 1)
            {
                row.orderButtonImage.sprite = row.orderDownSprite;
                row.orderButton.onClick.AddListener(()=>{
                    IndustryProductionManager.Inst.MoveOrderDown(order.factoryID,order.order);
                    ReloadList(factoryID);
                });
            }
            else
            {
                row.orderButton.gameObject.SetActive(false);
            }
        }
        else
        {
            row.orderButtonImage.sprite = row.orderUpSprite;
            row.orderButton.onClick.AddListener(()=>{
                IndustryProductionManager.Inst.MoveOrderUP(order.factoryID,order.order);
                ReloadList(factoryID);
            });
        }
        
        row.productionButton.gameObject.SetActive(false);

        // Cancel opens a confirmation first. Only Proceed calls StopOrder with the order's factory
        // and position, then reloads. The null argument leaves the cancel path without a callback.
        row.cancelButton.onClick.AddListener(()=>
        {
            PersistencePanel.Inst.OpenConfirmationPanel(
                LocalizationManager.Inst.GetLocalizedValue("production_warning_stopandrefundproduction"),
                LocalizationManager.Inst.GetLocalizedValue("production_warning_wouldyouliketocontinue"),
                LocalizationManager.Inst.GetLocalizedValue("button_proceed"),
                LocalizationManager.Inst.GetLocalizedValue("button_cancel"),
                () =>
                {
                    IndustryProductionManager.Inst.StopOrder(order.factoryID,order.order,true);
                    ReloadList(factoryID);
                },
                null);
        });
        
        currentProductionRowList.Add(row);
    }

    /// <summary>
    /// Draws exactly tmpProduceableSlot icons. For example, 3 slots with 1 running order give one
    /// process icon and two unprocess icons. If more orders run than there are slots, the extra
    /// orders get no icon.
    /// </summary>
    private void GenerateProduceableIcon(int inProgressCount)
    {
        ClearChildren(produceableGrp);
        for (int i = 0; i < tmpProduceableSlot; i++)
        {
            GameObject tmp;
            if (i < inProgressCount)
            {
                tmp = Instantiate(processIconTemplate, produceableGrp);
            }
            else
            {
                tmp = Instantiate(unprocessIconTemplate, produceableGrp);
            }

            tmp.SetActive(true);
            tmp.name = "ProsessIcon" + i;

        }
    }

    /// <summary>
    /// Children whose names start with "*" are kept, so fixed objects in a group survive a rebuild.
    /// Unity's Destroy takes effect at the end of the frame, so childCount does not shrink during
    /// the loop and each index stays valid.
    /// </summary>
    private void ClearChildren(Transform _parent)
    {
        Transform childTransform = null;
        for (int j = 0; j < _parent.transform.childCount; j++)
        {
            childTransform = _parent.transform.GetChild(j);
            if (!childTransform.name.StartsWith("*"))
            {
                Destroy(childTransform.gameObject);
            }
        }
    }
    
    /// <summary>
    /// Builds one toggle for each page from 0 to maxPage.
    /// </summary>
    private void GeneratePageToggle()
    {
        ClearChildren(pageToggleGrp);
        pageToggleList = new List<Toggle>();

        for (int i = 0; i <= maxPage; i++)
        {
            Toggle _tmp = Instantiate(pageToggleTemplate, pageToggleGrp);
            _tmp.gameObject.SetActive(true);
            _tmp.name = "PageToggle" + i;
            
            pageToggleList.Add(_tmp);
        }
    }

    void UpdatePageToggle()
    {
        // currentPage is always at most maxPage after a rebuild, so the index is within the list
        // built by GeneratePageToggle.
        pageToggleList[currentPage].isOn = true;
    }

    /// <summary>
    /// Clamps at the last page. The page toggles are not rebuilt here, only the rows and the marked
    /// toggle.
    /// </summary>
    private void ChangeNextPage()
    {
        currentPage++;
        if (currentPage > maxPage)
        {
            currentPage = maxPage;
        }
        GenerateCurrentProductionList();
        UpdatePageToggle();
    }

    private void ChangePrevPage()
    {
        // Clamps at the first page, then rebuilds the rows for it.
        currentPage--;
        if (currentPage < 0)
        {
            currentPage = 0;
        }
        GenerateCurrentProductionList();
        UpdatePageToggle();
    }
}
