/*
 * Fills a shipyard detail panel with text about one airframe and, when one is supplied, a ship's
 * service record. SetupAirshipData must run before UpdateText. It stores the ShipData and at once
 * computes the grid cell count and the bounding-box dimensions, which UpdateText later reads from
 * fields. SetupShipDetailData is optional; a null detail record makes UpdateText show dash
 * placeholders. Most figures are looked up by FrameId through AirframesManager, formatted with
 * "N0", and given units through LocalizationManager keys.
 */
using System;
using System.Globalization;
using TMPro;
using UnityEngine;

public class ShipInfoInShipyardPanel : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI airframeText;
    [SerializeField] private TextMeshProUGUI descriptionText;
    [SerializeField] private TextMeshProUGUI sizeAndMassText;
    [SerializeField] private TextMeshProUGUI lengthBeamHeightText;
    [SerializeField] private TextMeshProUGUI totalGridText;
    [SerializeField] private TextMeshProUGUI thrustNTurnNManeuveringEfficiencyText;
    [SerializeField] private TextMeshProUGUI powerAndShieldGenerationEfficiencyText;
    [SerializeField] private TextMeshProUGUI crewAndProtectedCrewText;
    [SerializeField] private TextMeshProUGUI repairTeamText;
    [SerializeField] private TextMeshProUGUI cargoSlotText;
    [SerializeField] private TextMeshProUGUI materialStorageText;
    [SerializeField] private TextMeshProUGUI poweStorageText;
    [SerializeField] private TextMeshProUGUI ammoStorageText;
    [SerializeField] private TextMeshProUGUI boardingPowerAndResistText;
    [SerializeField] private TextMeshProUGUI fuelStorageAndConsumptionPerSecText;
    [SerializeField] private TextMeshProUGUI driveReadyingAndPrimingTimeText;
    [SerializeField] private TextMeshProUGUI accelerationFactorText;
    [SerializeField] private TextMeshProUGUI maxCruisingDriveFactorText;

    [SerializeField] private TextMeshProUGUI launchText;
    [SerializeField] private TextMeshProUGUI battleWinRetreatText;
    [SerializeField] private TextMeshProUGUI killCapsizeText;

    /// <summary>
    /// May stay null. UpdateText then fills the record fields with dashes instead of reading from
    /// it.
    /// </summary>
    private ShipDetailData currentShipDetailData;
    private ShipData currentShipData;

    /// <summary>
    /// These four values are filled only by CalculateShipDimenstionAndGridCount and stay valid
    /// until the next SetupAirshipData call.
    /// </summary>
    private int currentGridCount;
    private float shipBeam;
    private float shipLength;
    private float shipHeight;

    /// <summary>
    /// Recomputes the grid count and dimensions immediately, so the cached fields always belong to
    /// the last ship passed in.
    /// </summary>
    public void SetupAirshipData(ShipData shipData)
    {
        currentShipData = shipData;

        CalculateShipDimenstionAndGridCount();
    }

    /// <summary>
    /// Only stores the record and does not refresh any text, so UpdateText has to be called
    /// afterwards.
    /// </summary>
    public void SetupShipDetailData(ShipDetailData shipDetailData)
    {
        currentShipDetailData = shipDetailData;
    }

    /// <summary>
    /// Requires SetupAirshipData to have run first. Otherwise currentShipData is null and every
    /// FrameId read throws a NullReferenceException.
    /// </summary>
    public void UpdateText()
    {
        airframeText.text = AirframesManager.Inst.GetFramenameByID(currentShipData.FrameId);
        // The description value is used as a localization key. The leading spaces indent the first
        // line of the translated text.
        descriptionText.text = "        " + LocalizationManager.Inst.GetLocalizedValue(AirframesManager.Inst.GetDescriptionByID(currentShipData.FrameId));

        // Example: size 3 and mass 12500 give "3/12,500" followed by a space and the localized
        // kilogram unit. The group separator follows the current culture.
        sizeAndMassText.text = AirframesManager.Inst.GetAirframeSizeByID(currentShipData.FrameId).ToString() + "/" + AirframesManager.Inst.GetMassByID(currentShipData.FrameId).ToString("N0") + " " + LocalizationManager.Inst.GetLocalizedValue("metric_kilogram");
        // "F2" keeps two decimals, so 12.5 becomes "12.50". The order shown is length/beam/height,
        // each with its own unit suffix.
        lengthBeamHeightText.text = shipLength.ToString("F2") + LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter") + "/" + shipBeam.ToString("F2") + LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter") + "/" + shipHeight.ToString("F2") + LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter");
        totalGridText.text = currentGridCount.ToString();
        // Values are printed as they are with a literal "%" suffix, not scaled by 100. For
        // example, 87.6 with "N0" gives "88%".
        thrustNTurnNManeuveringEfficiencyText.text = AirframesManager.Inst.GetThrustEfficiencyByID(currentShipData.FrameId).ToString("N0") + "%/" + AirframesManager.Inst.GetTurnEfficiencyByID(currentShipData.FrameId).ToString("N0") + "%/" + AirframesManager.Inst.GetManeuveringEfficiencyByID(currentShipData.FrameId).ToString("N0") + "%";
        powerAndShieldGenerationEfficiencyText.text = AirframesManager.Inst.GetPowerGenerationEfficiencyByID(currentShipData.FrameId).ToString("N0") + "%/" + AirframesManager.Inst.GetShieldGenerationEfficiencyByID(currentShipData.FrameId).ToString("N0") + "%";
        crewAndProtectedCrewText.text = AirframesManager.Inst.GetCrewByID(currentShipData.FrameId).ToString("N0") + "/" + AirframesManager.Inst.GetProtectedCrew(currentShipData.FrameId).ToString("N0");
        repairTeamText.text = AirframesManager.Inst.GetRepairTeamByID(currentShipData.FrameId).ToString("N0");
        cargoSlotText.text = AirframesManager.Inst.GetCargoByID(currentShipData.FrameId).ToString("N0");
        materialStorageText.text = AirframesManager.Inst.GetMaterialStorageByID(currentShipData.FrameId).ToString("N0");
        poweStorageText.text = AirframesManager.Inst.GetPowerStorage(currentShipData.FrameId).ToString("N0");
        ammoStorageText.text = AirframesManager.Inst.GetAmmoStorage(currentShipData.FrameId).ToString("N0");
        boardingPowerAndResistText.text = AirframesManager.Inst.GetBoardingPowerByID(currentShipData.FrameId).ToString("N0") + "%/" + AirframesManager.Inst.GetBoardingResistByID(currentShipData.FrameId).ToString("N0") + "%";
        fuelStorageAndConsumptionPerSecText.text = AirframesManager.Inst.GetFuelStorageByID(currentShipData.FrameId).ToString("N0") + "/" + AirframesManager.Inst.GetFuelConsumptionByID(currentShipData.FrameId).ToString("N0");
        driveReadyingAndPrimingTimeText.text = AirframesManager.Inst.GetDriveReadyingTime(currentShipData.FrameId).ToString("N0") + "/" + AirframesManager.Inst.GetDrivePrimingTime(currentShipData.FrameId).ToString("N0") + " " + LocalizationManager.Inst.GetLocalizedValue("metric_sec");
        accelerationFactorText.text = AirframesManager.Inst.GetAccelerationFactor(currentShipData.FrameId).ToString("N0");
        maxCruisingDriveFactorText.text = AirframesManager.Inst.GetMaxCruisingDriveFactor(currentShipData.FrameId).ToString("N0");

        if(currentShipDetailData != null)
        {
            // The fixed en-US culture keeps the month name in English whatever the system culture
            // is. "dd" pads the day to two digits, and the year is appended separately.
            launchText.text = currentShipDetailData.LaunchedTime.ToString("dd MMMM", new CultureInfo("en-US")) + " " + currentShipDetailData.LaunchedTime.Year.ToString();
            battleWinRetreatText.text = currentShipDetailData.Battle.ToString() + "/" + currentShipDetailData.Win.ToString() + "/" + currentShipDetailData.Retreat.ToString();
            killCapsizeText.text = currentShipDetailData.Kill.ToString() + "/" + currentShipDetailData.Capsize.ToString();
        }
        else
        {
            // The placeholders keep the same slash layout as the filled-in text.
            launchText.text = "-";
            battleWinRetreatText.text = "-/-/-";
            killCapsizeText.text = "-/-";
        }
    }

    /// <summary>
    /// Counts the occupied cells of the frame's part grid and measures the airship model that
    /// matches the frame's prefab id. If no grid data loads, the count stays 0 but the dimensions
    /// are still measured.
    /// </summary>
    private void CalculateShipDimenstionAndGridCount()
    {
        //Calculate grid count
        currentGridCount = 0;
        ShipGridData shipGridData = ShipGridData.LoadShipGridData(currentShipData.FrameId);
        if (shipGridData != null)
        {
            // This initial empty array is replaced on every row, so it only serves as a holder.
            int[] tempResult = new int[0];
            for (int i = 0; i < shipGridData.PartGrid.Length; i++)
            {
                // Only values above zero count. Example: the row {0,2,0,1} adds 2.
                tempResult = Array.FindAll(shipGridData.PartGrid[i], typ => typ > 0);
                currentGridCount += tempResult.Length;
            }
        }

        // The dimensions come from the bounding box that ModelHelper returns for the airship
        // object looked up through the frame's prefab id.
        Bounds meshBound = ModelHelper.RecursiveMeshBB(AirshipManager.Inst.GetAirshipByPrefabsId(AirframesManager.Inst.GetPrefabsidByID(currentShipData.FrameId)).gameObject);

        // The axis mapping is z to length, y to height and x to beam. Changing it would swap the
        // figures shown in lengthBeamHeightText.
        shipLength = meshBound.size.z;
        shipHeight = meshBound.size.y;
        shipBeam = meshBound.size.x;
    }
}
