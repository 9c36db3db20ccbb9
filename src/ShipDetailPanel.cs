/*
 * Builds rich-text summaries of one airship for two TextMeshPro fields: a top text chosen by
 * TopDetail and a bottom text chosen by BottomDetail. SetupAirshipData stores the ship and at once
 * counts its occupied grid cells and measures its model bounds. SetupShipDetailData stores launch
 * and battle statistics. Both setups must run before UpdateText, or before ToggleTop with
 * Information, because the information text reads both objects and the cached dimensions. Tab
 * indices from ToggleTop and ToggleBottom are cast straight to the enums without a range check.
 */
using System;
using System.Globalization;
using TMPro;
using UnityEngine;

public class ShipDetailPanel : MonoBehaviour
{
    public enum TopDetail
    {
        Information,
        Personal,
        ShipColor,
    }
    public enum BottomDetail
    {
        Voyage, Trade, Harvest
    }

    [SerializeField][Header("GUI")] TextMeshProUGUI topText;
    [SerializeField] TextMeshProUGUI bottomText;
    TopDetail currentTop;
    BottomDetail currentBottom;
    ShipDetailData currentShipDetailData;
    ShipData currentShipData;
    int currentGridCount;

    float shipBeam;
    float shipLength;
    float shipHeight;

    public void SetupAirshipData(ShipData shipData)
    {
        currentShipData = shipData;
        CalculateShipDimenstionAndGridCount();
    }

    public void SetupShipDetailData(ShipDetailData shipDetailData)
    {
        currentShipDetailData = shipDetailData;
    }

    public void UpdateText()
    {
        UpdateTopText();
        UpdateBottomText();
    }

    /// <summary>
    /// An index outside the enum, or ShipColor, matches no case in UpdateTopText, so the top text
    /// keeps its last content.
    /// </summary>
    public void ToggleTop(int tab)
    {
        currentTop = (TopDetail)tab;
        UpdateTopText();
    }
    public void ToggleBottom(int tab)
    {
        currentBottom = (BottomDetail)tab;
        UpdateBottomText();
    }

    public void HideInformation(bool hide)
    {
        topText.gameObject.SetActive(!hide);
    } 

    private void UpdateTopText()
    {
        switch (currentTop)
        {
            case TopDetail.Information:
                UpdateInformationText();
                break;
            case TopDetail.Personal:
                UpdatePersonalText();
                break;
        }
    }
    private void UpdateBottomText()
    {
        switch (currentBottom)
        {
            case BottomDetail.Voyage:
                UpdateVoyageText();
                break;
            case BottomDetail.Trade:
                UpdateTradeText();
                break;
            case BottomDetail.Harvest:
                UpdateHarvestText();
                break;
        }
    }


    private void UpdateInformationText()
    {
        string airframeInformationString = "AirFrame : <style=\"lawngreen\">" + AirframesManager.Inst.GetFramenameByID(currentShipData.FrameId) +
                                           "</style>\nDescription : <style=\"lawngreen\">" + AirframesManager.Inst.GetDescriptionByID(currentShipData.FrameId)  + "</style> \n\n\n";

        // The launch date uses en-US month names with a two-digit day and the year appended
        // separately. Weight uses N0 with the invariant culture, so 12345.6 kg shows as 12,346.
        string shipDetailString = "Launch : <style=\"lawngreen\">" + currentShipDetailData.LaunchedTime.ToString("dd MMMM", new CultureInfo("en-US"))
                                  + " " + currentShipDetailData.LaunchedTime.Year.ToString() + "</style>\nBattle/Win/Retreat : <style=\"lawngreen\">" + currentShipDetailData.Battle.ToString() + "/" + currentShipDetailData.Win.ToString() + "/" + currentShipDetailData.Retreat.ToString() 
                                  + "</style>\nKill/Capsize : <style=\"lawngreen\">" + currentShipDetailData.Kill.ToString() + "/" + currentShipDetailData.Capsize.ToString() + "</style>\nLength/Beam/Height : "+ GetShipDimensionString()
                                  + "\nTotal grid : <style=\"lawngreen\">"+ currentGridCount.ToString() + "</style>\nAirframe weight : <style=\"lawngreen\">" + AirframesManager.Inst.GetMassByID(currentShipData.FrameId).ToString("N0", CultureInfo.InvariantCulture) + " " + LocalizationManager.Inst.GetLocalizedValue("metric_kilogram") + "</style>"; 

        topText.text =  airframeInformationString + shipDetailString;
    }
    private void UpdatePersonalText()
    {
    }
    private void UpdateVoyageText()
    {
    }
    private void UpdateTradeText()
    {
    }
    private void UpdateHarvestText()
    {
    }

    /// <summary>
    /// Converts metres per second to kilometres per hour: 10 m/s gives 36.
    /// </summary>
    public static float ConvertMPStokmh(float magnitude)
    {
        return magnitude * 3.6f;
    }

    string GetShipDimensionString()
    {
        // Each dimension uses F2 in the current culture, so 12.5 shows as 12.50, or 12,50 where a
        // comma is the decimal separator.
        return "<style=\"lawngreen\">" + shipLength.ToString("F2")
            + LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter") + "</style> / <style=\"lawngreen\">" + shipBeam.ToString("F2") 
            + LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter") + "</style> / <style=\"lawngreen\">" + shipHeight.ToString("F2")
            + LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter") + "</style>";  
    }

    void CalculateShipDimenstionAndGridCount()
    {
        #region Calculate grid count
        // Each row of PartGrid adds its cells above zero, so a row {0, 2, 1, 0} adds 2; missing
        // grid data leaves the count at 0.
        currentGridCount = 0;
        var gridData = ShipGridData.LoadShipGridData(currentShipData.FrameId);
        if (gridData != null)
        {
            var partGrids = new int[] { };
            foreach (var data in gridData.PartGrid)
            {
                partGrids = Array.FindAll(data, typ => typ > 0);
                currentGridCount += partGrids.Length;
            }
        }
        #endregion
        #region Calculate ship dimension
        // Dimensions come from the mesh bounds of the airship prefab for this frame: size z is the
        // length, y the height and x the beam.
        var gm = AirshipManager.Inst.GetAirshipByPrefabsId(AirframesManager.Inst.GetPrefabsidByID(currentShipData.FrameId));
        var bounds = ModelHelper.RecursiveMeshBB(gm.gameObject);
        shipLength = bounds.size.z;
        shipHeight = bounds.size.y;
        shipBeam = bounds.size.x;
        #endregion
    }
}
