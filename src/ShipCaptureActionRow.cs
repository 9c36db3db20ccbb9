/*
 * One selectable entry in a capture row's dropdown. It keeps the action it stands for, which the
 * dropdown reads on click, and renders a label by action type. Let go shows the supplies gained,
 * add to fleet shows only a label, and send to hangar shows the port name and its occupancy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShipCaptureActionRow : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private TextMeshProUGUI actionText;
    [SerializeField] private TextMeshProUGUI locationText;
    [SerializeField] private SuppliesRequisitionDetail suppliesRequisitionDetail;

    public ShipCaptureActionDetail tmpActionDetail = null;

    public void AddButtonListener(UnityAction callback)
    {
        button.onClick.AddListener(callback);
    }

    public void SetAction(ShipCaptureActionDetail actionDetail, ShipCaptureRow shipCaptureRow)
    {
        tmpActionDetail = actionDetail;
        if(tmpActionDetail.action == ShipCaptureAction.LetGo)
        {
            actionText.text = "<style=tomato>" + LocalizationManager.Inst.GetLocalizedValue("battle_summary_letgo") + "</style>";
            locationText.text = "";
            suppliesRequisitionDetail.gameObject.SetActive(true);
            // Supplies are looked up in the panel's list by the owning row's index, so row indexes
            // must match the panel's per-ship lists.
            suppliesRequisitionDetail.SetDetail(shipCaptureRow.shipCapturePanel.suppliesRequisitionList[shipCaptureRow.tmpRowIndex]);
        }
        else if(tmpActionDetail.action == ShipCaptureAction.AddToFleet)
        {
            actionText.text = "<style=palegold2>" + LocalizationManager.Inst.GetLocalizedValue("battle_summary_addtofleet") + "</style>";
            locationText.text = "";
            suppliesRequisitionDetail.gameObject.SetActive(false);
        }
        else if (tmpActionDetail.action == ShipCaptureAction.SendToHangar)
        {
            actionText.text = LocalizationManager.Inst.GetLocalizedValue("battle_summary_sendto");
            // Occupancy is maxSpace minus availableSpace. For example, max 4 with 1 available
            // shows "(3/4)". Ships already assigned to this port in the panel count as occupied,
            // because selections lower availableSpace.
            locationText.text = "<style=palegold2>" + LocalizationManager.Inst.GetLocalizedValue(tmpActionDetail.portName) + "</style>" +
                " (" + (tmpActionDetail.maxSpace - tmpActionDetail.availableSpace).ToString() + "/" + tmpActionDetail.maxSpace.ToString() + ")";
            suppliesRequisitionDetail.gameObject.SetActive(false);
        }
    }
}
