/*
 * Shows a supplies requisition as four texts (crew, fuel, ammo and material), each a plus sign
 * followed by the amount with digit grouping, e.g. 1500 shows as +1,500.
 */
using TMPro;
using UnityEngine;


public class SuppliesRequisitionDetail : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI crewText;
    [SerializeField] private TextMeshProUGUI fuelText;
    [SerializeField] private TextMeshProUGUI ammoText;
    [SerializeField] private TextMeshProUGUI materialText;

    public void SetDetail(SuppliesRequisition detail)
    {
        this.crewText.text ="+"+ detail.crew.ToString("N0");
        this.fuelText.text ="+"+ detail.fuel.ToString("N0");
        this.ammoText.text ="+"+ detail.ammo.ToString("N0");
        this.materialText.text ="+"+ detail.material.ToString("N0");
    }


}
