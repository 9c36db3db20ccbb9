/*
 * One captured ship's row: icon, localized name and class, a button face showing the chosen
 * action, and an action dropdown. Choosing an entry hides the dropdown and, if the choice changed,
 * asks the panel to move the ship's reservation. The panel then calls back ReloadSelection to
 * redraw this row. tmpRowIndex links the row to the panel's per-ship lists.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShipCaptureRow : MonoBehaviour
{
    [SerializeField] private ShipSlot shipSlot;
    [SerializeField] private TextMeshProUGUI shipNameText;
    [SerializeField] private TextMeshProUGUI shipClassText;
    [SerializeField] private Button actionButton;
    [SerializeField] private TextMeshProUGUI actionButtonActionText;
    [SerializeField] private TextMeshProUGUI actionButtonLocationText;
    [SerializeField] private SuppliesRequisitionDetail actionSuppliesRequisitionDetail;
    [SerializeField] private ShipCaptureActionDropdown actionDropdown;

    public ShipCaptureActionDropdown ActionDropdown { get { return actionDropdown; } }

    public int tmpRowIndex = 0;
    public ShipCaptureActionDetail tmpActionDetail = null;
    public ShipCapturePanel shipCapturePanel = null;

    public void Setup(Airship airship, int rowIndex)
    {
        tmpRowIndex = rowIndex;
        shipSlot.SetAirshipIcon(airship.FrameId);
        // The class label's localization key is "ship_class_" followed by the airframe class's
        // string form, plus the localized class word, all in gray.
        shipClassText.text = "<style=gray2>" + LocalizationManager.Inst.GetLocalizedValue("ship_class_" + AirframesManager.Inst.GetAirframeclassByID(airship.FrameId).ToString()) + " " + LocalizationManager.Inst.GetLocalizedValue("shipattribute_class") + "</style>";
        shipNameText.text = "<style=palegold2>" + LocalizationManager.Inst.GetLocalizedValue(airship.ShipName) + "</style>";
    }

    public void SetActionDropDownActive(bool isOn)
    {
        actionDropdown.gameObject.SetActive(isOn);
    }

    /// <summary>
    /// Draws the button face the same way the dropdown entries are drawn. For let go,
    /// shipCapturePanel must already be set because the supplies come from its list at tmpRowIndex.
    /// </summary>
    public void ReloadSelection(ShipCaptureActionDetail actionDetail)
    {
        tmpActionDetail = actionDetail;
        if (actionDetail.action == ShipCaptureAction.LetGo)
        {
            actionButtonActionText.text = "<style=tomato>" + LocalizationManager.Inst.GetLocalizedValue("battle_summary_letgo") + "</style>";
            actionButtonLocationText.text = "";
            actionSuppliesRequisitionDetail.gameObject.SetActive(true);
            actionSuppliesRequisitionDetail.SetDetail(shipCapturePanel.suppliesRequisitionList[tmpRowIndex]);
        }
        else if (actionDetail.action == ShipCaptureAction.AddToFleet)
        {
            actionButtonActionText.text = "<style=palegold2>" + LocalizationManager.Inst.GetLocalizedValue("battle_summary_addtofleet") + "</style>";
            actionButtonLocationText.text = "";
            actionSuppliesRequisitionDetail.gameObject.SetActive(false);
        }
        else if (actionDetail.action == ShipCaptureAction.SendToHangar)
        {
            actionButtonActionText.text = LocalizationManager.Inst.GetLocalizedValue("battle_summary_sendto");
            // Shows used over total, for example "(3/4)" for max 4 with 1 available. The count
            // includes ships this panel has already assigned to the port.
            actionButtonLocationText.text = "<style=palegold2>" + LocalizationManager.Inst.GetLocalizedValue(actionDetail.portName) + "</style>" +
                " (" + (actionDetail.maxSpace - actionDetail.availableSpace).ToString() + "/" + actionDetail.maxSpace.ToString() + ")";
            actionSuppliesRequisitionDetail.gameObject.SetActive(false);
        }
    }

    public void OnSelectNewAction(ShipCaptureActionDetail newActionDetail)
    {
        SetActionDropDownActive(false);
        // Choosing the current action again only closes the dropdown. Counters stay unchanged and
        // nothing is redrawn.
        if (newActionDetail == tmpActionDetail)
        {
            return;
        }

        // The panel calls ReloadSelection on this row, which replaces tmpActionDetail with the new
        // choice.
        shipCapturePanel.ReloadAction(tmpActionDetail, newActionDetail, tmpRowIndex);
    }
}
