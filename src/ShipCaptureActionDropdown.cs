/*
 * Rebuilds the list of choices in one capture row's action dropdown. It removes the rows cloned
 * last time, then clones the template for each offered action. Fleet and hangar actions with no
 * space left are skipped. Each clone's click is routed back to the owning row. shipCaptureRow must
 * be assigned before ReloadActionRow runs, because the click handlers read it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShipCaptureActionDropdown : MonoBehaviour
{
    [SerializeField] private Transform actionRowGrp;
    [SerializeField] private ShipCaptureActionRow actionRowTemplate;

    public ShipCaptureRow shipCaptureRow;

    public void ReloadActionRow(List<ShipCaptureActionDetail> availableActionList)
    {
        ClearRows();

        for(int i = 0; i < availableActionList.Count; i++)
        {
            // availableSpace is the shared counter that drops as other rows claim the destination.
            // A full fleet or hangar therefore disappears from every dropdown, while let go is
            // always offered.
            if((availableActionList[i].action == ShipCaptureAction.AddToFleet ||
                availableActionList[i].action == ShipCaptureAction.SendToHangar)
                && availableActionList[i].availableSpace <= 0)
            {
                // Skip if space is not available
                continue;
            }
            ShipCaptureActionRow newRow = CloneRow();
            newRow.SetAction(availableActionList[i], shipCaptureRow);
            // The handler reads newRow.tmpActionDetail, which SetAction filled just above, so each
            // button reports its own action.
            newRow.AddButtonListener(delegate
            {
                shipCaptureRow.OnSelectNewAction(newRow.tmpActionDetail);
            });
        }
    }

    private ShipCaptureActionRow CloneRow()
    {
        ShipCaptureActionRow newRow = GameObject.Instantiate(actionRowTemplate);
        newRow.transform.SetParent(actionRowGrp, false);
        newRow.gameObject.SetActive(true);
        // Children whose names start with "*", such as the template, survive ClearRows. Stripping
        // the "*" marks this clone for removal on the next reload.
        newRow.name = newRow.name.Replace("*", ""); // For clear
        return newRow;
    }

    private void ClearRows()
    {
        Transform tmpChild = null;
        for (int i = 0; i < actionRowGrp.childCount; i++)
        {
            tmpChild = actionRowGrp.GetChild(i);
            // Destroy is deferred to the end of the frame, so childCount does not shrink while
            // this loop runs and no child is skipped.
            if (!tmpChild.name.StartsWith("*")) // For not destroy if not being created
            {
                Destroy(tmpChild.gameObject);
            }
        }
    }
}
