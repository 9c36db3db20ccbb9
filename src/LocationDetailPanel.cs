/*
 * Drives the map's location popup. SetupPanel hides every type-specific sub-panel, then enables
 * and fills the one that matches the location type and encounter flags, and sets the description,
 * loot and facilities groups to match. For ports it also shows the tracking and warehouse
 * controls. Finally it rebuilds the layout and pushes the panel back inside the display area, and
 * SetPanelPosition applies the same clamping after a move.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocationDetailPanel : MonoBehaviour
{
    [SerializeField, Header("UIElements")] private RectTransform displayArea;
    [SerializeField] private RectTransform contentArea;
    [SerializeField] private PortTrackingButton trackToggle;
    [SerializeField] private UiTransitionComponent uiTransition;
    [SerializeField] private PortEncounterDetailPanel portDetailPanel;
    [SerializeField] private FleetEncounterDetailPanel fleetDetailPanel;
    [SerializeField] private HarvestEncounterDetailPanel harvestDetailPanel;
    [SerializeField] private CustomLocationDetailPanel customLocationDetailPanel;
    [SerializeField] private GameObject openWarehouseButtonBg;
    [SerializeField] private OpenWarehouseButton openWarehouseButton;
    [SerializeField, Header("Description")] private GameObject descriptionPanel;
    [SerializeField] private GameObject lootGroup;
    [SerializeField] private GameObject facilitiesGroup;
    private RectTransform thisRect;

    public RectTransform Rect
    {
        get { return thisRect; }
    }

    private void Awake()
    {
        thisRect = GetComponent<RectTransform>();
    }

    private void Start()
    {
        //隨便一個值，用來讓畫面刷新
        this.GetComponent<Canvas>().sortingOrder += 1;
        // The two changes cancel out, leaving the original sorting order.
        this.GetComponent<Canvas>().sortingOrder -= 1;
    }

    public void SetupPanel(BaseMap.MapLocationData data)
    {
        // The tracking button is shown only for ports, and it is switched only when its state
        // differs.
        bool isDispayTracking = data.type == AbstractLocationPoint.LocationType.PORT;

        if (trackToggle.gameObject.activeSelf != isDispayTracking)
        {
            trackToggle.gameObject.SetActive(isDispayTracking);
        }

        // Resetting every sub-panel and the warehouse button first means at most one sub-panel
        // stays visible, and a type with no matching case leaves none visible.
        portDetailPanel.SetCanvasEnable(false);
        fleetDetailPanel.SetCanvasEnable(false);
        harvestDetailPanel.SetCanvasEnable(false);
        customLocationDetailPanel.SetCanvasEnable(false);
        openWarehouseButtonBg.SetActive(false);
        openWarehouseButton.Reset();

        switch (data.type)
        {
            case AbstractLocationPoint.LocationType.PORT:
                portDetailPanel.SetCanvasEnable(true);
                descriptionPanel.SetActive(true);
                facilitiesGroup.SetActive(true);
                lootGroup.SetActive(false);
                portDetailPanel.SetupDetailData(data);
                trackToggle.PortId = data.refLocationPoint.BaseId;

                // The warehouse button appears only for ports that
                // OpenWarehouseButton.IsPortVisited reports as visited.
                if (OpenWarehouseButton.IsPortVisited(data.refLocationPoint.BaseId))
                {
                    openWarehouseButtonBg.SetActive(true);
                    openWarehouseButton.SetupClickButtonFromMap(data.refLocationPoint.BaseId);
                }

                break;
            case AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER:
            case AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER:
                facilitiesGroup.SetActive(false);
                descriptionPanel.SetActive(true);
                lootGroup.SetActive(true);
                var encounterLocationPoint = data.refLocationPoint as EncounterLocationPoint;

                // Flags are checked in order, so BATTLE or TRADE wins over HARVEST and HARVEST
                // wins over SPECTACLES. A point with none of these flags shows no sub-panel, while
                // the description and loot groups stay on.
                if (encounterLocationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.BATTLE) ||
                    encounterLocationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.TRADE))
                {
                    fleetDetailPanel.SetCanvasEnable(true);
                    fleetDetailPanel.SetupDetailData(data);
                }
                else if (encounterLocationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.HARVEST))
                {
                    harvestDetailPanel.SetCanvasEnable(true);
                    harvestDetailPanel.SetupDetailData(data);
                }
                else if (encounterLocationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.SPECTACLES))
                {
                    harvestDetailPanel.SetCanvasEnable(true);
                    // Spectacles reuse the harvest panel but hide the description panel.
                    descriptionPanel.SetActive(false);
                    harvestDetailPanel.SetupDetailData(data);
                }

                break;
            case AbstractLocationPoint.LocationType.UNKNOWN:
                descriptionPanel.SetActive(false);
                customLocationDetailPanel.SetCanvasEnable(true);
                customLocationDetailPanel.SetupDetailData(data);
                break;
            default:
                break;
        }

        // Rebuilding now makes contentArea's rect match the newly filled sub-panel before its
        // bounds are measured for clamping.
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentArea);
        MakePanelInsideDisplayArea();
    }

    public void HideTracking()
    {
        if (trackToggle.gameObject.activeSelf)
        {
            trackToggle.gameObject.SetActive(false);
        }
    }

    public void PlayTransitionIn()
    {
        uiTransition.PlayTransitionIn(null, true);
    }

    public void PlayTransitionOut()
    {
        uiTransition.PlayTransitionOut(null, false);
    }

    public void SetPanelPosition(Vector3 pos)
    {
        thisRect.position = pos;
        MakePanelInsideDisplayArea();
    }

    void MakePanelInsideDisplayArea()
    {
        // Bounds are world-space edges: the pivot position plus the rect's local min or max,
        // scaled by lossyScale.
        float displayAreaLeftBound = displayArea.position.x + displayArea.rect.xMin * displayArea.lossyScale.x;
        float displayAreaRightBound = displayArea.position.x + displayArea.rect.xMax * displayArea.lossyScale.x;
        float displayAreaBottomBound = displayArea.position.y + displayArea.rect.yMin * displayArea.lossyScale.y;
        float displayAreaTopBound = displayArea.position.y + displayArea.rect.yMax * displayArea.lossyScale.y;

        float contentAreaLeftBound = contentArea.position.x + contentArea.rect.xMin * contentArea.lossyScale.x;
        float contentAreaRightBound = contentArea.position.x + contentArea.rect.xMax * contentArea.lossyScale.x;
        float contentAreaBottomBound = contentArea.position.y + contentArea.rect.yMin * contentArea.lossyScale.y;
        float contentAreaTopBound = contentArea.position.y + contentArea.rect.yMax * contentArea.lossyScale.y;

        Vector3 adjustVector = Vector3.zero;
        // Each axis adds the overflow past the low edge (zero or negative) to the overflow past
        // the high edge (zero or positive), and the negated total moves the panel back. With
        // display x from 0 to 100 and content x from -10 to 40, x is -10 and the panel shifts
        // right by 10; content spanning -10 to 110 overflows both sides, the two terms cancel and
        // the panel does not move.
        adjustVector.x = Mathf.Min(0, contentAreaLeftBound - displayAreaLeftBound) +
                         Mathf.Max(0, contentAreaRightBound - displayAreaRightBound);
        adjustVector.y = Mathf.Min(0, contentAreaBottomBound - displayAreaBottomBound) +
                         Mathf.Max(0, contentAreaTopBound - displayAreaTopBound);

        adjustVector *= -1;
        thisRect.position += adjustVector;
    }
}
