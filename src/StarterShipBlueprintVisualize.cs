/*
 * Shows the blueprint of one nation's default starter ship, using the ship id held in
 * HomeNationPanel.Inst.homeNationData. Start has no body, and no call to SetupStarterShipDetail
 * appears in these files.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StarterShipBlueprintVisualize : MonoBehaviour
{
    public Nation nation;

    [SerializeField] private Image shipBlueprint;
    [SerializeField] private TMP_Text shipNameText;

    public enum Nation
    {
        AK,
        NVR,
        TC
    }

    void Start()
    {
    }

    /// <summary>
    /// The id indexes ShipDefaultDataManager.Inst.Ships, and the path is
    /// "AirshipBlueprint/T_Blueprint_" plus the airframe's prefab id. HomeNationPanel.Inst must
    /// already be set, which happens only after that panel has been active once.
    /// </summary>
    private void SetupStarterShipDetail()
    {
        switch (nation)
        {
            case Nation.AK:
                shipBlueprint.sprite = Resources.Load<Sprite>("AirshipBlueprint/T_Blueprint_" + AirframesManager.Inst.GetPrefabsidByID(ShipDefaultDataManager.Inst.Ships[HomeNationPanel.Inst.homeNationData.defaultShipId_AK].FrameId));
                break;
            case Nation.NVR:
                shipBlueprint.sprite = Resources.Load<Sprite>("AirshipBlueprint/T_Blueprint_" + AirframesManager.Inst.GetPrefabsidByID(ShipDefaultDataManager.Inst.Ships[HomeNationPanel.Inst.homeNationData.defaultShipId_NVR].FrameId));
                break;
            case Nation.TC:
                shipBlueprint.sprite = Resources.Load<Sprite>("AirshipBlueprint/T_Blueprint_" + AirframesManager.Inst.GetPrefabsidByID(ShipDefaultDataManager.Inst.Ships[HomeNationPanel.Inst.homeNationData.defaultShipId_TC].FrameId));
                break;
        }
    }
}
