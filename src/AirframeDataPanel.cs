/*
 * Drives an editor panel for the airframe rows in the AirframesData table of AirframesManager.
 * GenerateFrameSlot builds one toggle per non-obsolete row, and turning a toggle on sets
 * selectingFrameSlot. LoadAirframeData then copies that row into private fields, and
 * SetAirframeDataText shows them in the inputs. Each OnChange handler writes one input back into
 * its field and sets IsChangeGrid on the shared ShipEditorStandAloneManager. SaveAirframeData
 * writes the fields to the row numbered selectingFrameSlot and then saves and reloads the table,
 * while the GeneratePrefabID list lets a blueprint sprite name replace the selected row's prefab
 * ID and frame.
 */
using Databox;
using ShipEditor;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AirframeDataPanel : MonoBehaviour
{
    /// <summary>
    /// Table named in the GetBool and Set* calls; rows are addressed by the slot index as text, so
    /// slot 3 is row "3".
    /// </summary>
    private readonly string tableName = "AirframesData";

    [Header("All Data")]
    [SerializeField] private TextMeshProUGUI prefabIDText;
    [SerializeField] private TextMeshProUGUI airframeSizeText;
    [SerializeField] private TMP_InputField frameNameTextInput;
    [SerializeField] private TMP_InputField materialIDTextInput;
    [SerializeField] private TMP_InputField dragTextInput;
    [SerializeField] private TMP_InputField supplyTextInput;
    [SerializeField] private TMP_InputField supplyConsumptionTextInput;
    [SerializeField] private TMP_InputField cargoTextInput;
    [SerializeField] private TMP_InputField crewTextInput;
    [SerializeField] private TMP_InputField massTextInput;
    [SerializeField] private TMP_InputField airframeClassTextInput;
    [SerializeField] private TMP_InputField boardingPowerTextInput;
    [SerializeField] private TMP_InputField boardingResistTextInput;
    [SerializeField] private TMP_InputField propulsionTypeTextInput;
    [SerializeField] private TMP_InputField thrustEfficiencyTextInput;
    [SerializeField] private TMP_InputField maneuveringEfficiencyTextInput;
    [SerializeField] private TMP_InputField turnEfficiencyTextInput;
    [SerializeField] private TMP_InputField powerGenerationEfficiencyTextInput;
    [SerializeField] private TMP_InputField ShieldGenerationEfficiencyTextInput;
    [SerializeField] private TMP_InputField DescriptionTextInput;
    [SerializeField] private TMP_InputField DriveReadyingTimeTextInput;
    [SerializeField] private TMP_InputField DrivePrimingTimeTextInput;
    [SerializeField] private TMP_InputField AccelerationFactorTextInput;
    [SerializeField] private TMP_InputField MaxCruisingDriveFactorTextInput;

    /// <summary>
    /// Working copy of the selected row: LoadAirframeData fills these, the OnChange handlers edit
    /// them, and SaveAirframeData writes them back.
    /// </summary>
    string prefabID;
    string frameName;
    /// <summary>
    /// Localization keys built by GenerateLocalizedKey just before saving; the table receives these
    /// keys, while the typed name and description go to LocalizationManager.
    /// </summary>
    string frameNameKey;
    int materialID;
    float drag;
    int supply;
    int supplyConsumption;
    int cargo;
    int crew;
    int mass;
    AirframeClass airframeClass;
    AirframeSize airframeSize;
    int boardingPower;
    int boardingResist;
    string propulsionType;
    int thrustEfficiency;
    int maneuveringEfficiency;
    int turnEfficiency;
    int powerGenerationEfficiency;
    int ShieldGenerationEfficiency;
    string Description;
    string frameDescriptionKey;
    float DriveReadyingTime;
    float DrivePrimingTime;
    float AccelerationFactor;
    float MaxCruisingDriveFactor;

    [Header("FrameSelection")]
    public RectTransform frameSlotTemplate;
    public RectTransform frameSlotParent;
    private string[] airframes;
    /// <summary>
    /// Row being edited. GenerateFrameSlot resets it to -1, a frame toggle turning on sets it, and
    /// NewAirframeData moves it to airframes.Length.
    /// </summary>
    public int selectingFrameSlot;

    [Header("PrefabIDSelection")]
    public RectTransform prefabIDSlotTemplate;
    public RectTransform prefabIDSlotParent;
    private Object[] blueprints;

    public void GenerateFrameSlot()
    {
        // The builder list is emptied so that afterwards it holds only the slots created below.
        if (shipEditorManager.FrameBuilderObject != null)
        {
            shipEditorManager.FrameBuilderObject.Clear();
        }

        // Destroys earlier clones but keeps any child whose name starts with '*'.
        ClearChildren(frameSlotParent);
        frameSlotTemplate.gameObject.SetActive(false);
        // No row is selected until a toggle turns on.
        selectingFrameSlot = -1;
        airframes = AirframesManager.Inst.GetAirframeidList().ToArray();

        for (int i = 0; i < airframes.Length; i++)
        {
            // Rows flagged IsObsolete by DeleteAirframeData are skipped, so the visible list can
            // have gaps, but slot i still stands for row i.
            if (AirframesManager.Inst.GetBool(i.ToString(),tableName,"IsObsolete"))
            {
                continue;
            }

            RectTransform rect = Instantiate(frameSlotTemplate);
            rect.SetParent(frameSlotParent, false);
            rect.gameObject.SetActive(true);
            // Stripping '*' from the clone's name lets a later ClearChildren destroy it.
            rect.name = rect.name.Replace("*", "");

            // A for-loop variable is shared across iterations, so a lambda capturing i directly
            // would see airframes.Length after the loop; this copy gives each toggle its own
            // index.
            int slot = i;
            rect.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool b)
            {
                // Only switching a toggle on changes the selection; switching it off leaves the
                // previous selection in place.
                if (b)
                {
                    selectingFrameSlot = slot;
                }
            });

            //SetValue in the slot
            rect.Find("FrameId").GetComponent<Text>().text = airframes[i];
            rect.Find("PrefabId").GetComponent<Text>().text = AirframesManager.Inst.GetPrefabsidByID(int.Parse(airframes[i]));
            rect.Find("Name").GetComponent<Text>().text = AirframesManager.Inst.GetFramenameByID(i);
            Text usingText = rect.Find("UsingShip").GetComponent<Text>();
            // Counts the default ships whose FrameId equals this row index, so two ships on frame
            // 4 show "2".
            int count = 0;
            foreach(var ship in ShipDefaultDataManager.Inst.Ships)
            {
                if (ship.FrameId == i)
                {
                    count++;
                }
            }
            usingText.text = count.ToString();
            shipEditorManager.FrameBuilderObject.Add(rect);
        }
    }

    public void GeneratePrefabID()
    {
        ClearChildren(prefabIDSlotParent);
        prefabIDSlotTemplate.gameObject.SetActive(false);

        // Cleared first so that repeated calls don't append duplicate names.
        blueprintsName.Clear();
        // Loads every Sprite under the Resources folder AirshipBlueprint.
        blueprints = Resources.LoadAll("AirshipBlueprint", typeof(Sprite));

        foreach (Object o in blueprints)
        {
            // Renames the loaded asset object in memory, so "T_Blueprint_A01" becomes "A01", and
            // that stripped name becomes the prefab ID.
            o.name = o.name.Replace("T_Blueprint_", "");
            blueprintsName.Add(o.name);
        }

        for (int i = 0; i < blueprintsName.Count; i++)
        {
            RectTransform rect = Instantiate(prefabIDSlotTemplate);
            rect.SetParent(prefabIDSlotParent, false);
            rect.gameObject.SetActive(true);
            rect.name = rect.name.Replace("*", "");

            // Per-iteration copy so that each toggle looks up its own entry in blueprintsName.
            int slot = i;
            rect.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool b)
            {
                if (b)
                {
                    OnChangePrefabID(blueprintsName[slot]);
                }
            });
            //SetValue in the slot
            rect.Find("Name").GetComponent<Text>().text = blueprintsName[i];
        }
    }

    /// <summary>
    /// Swaps the selected slot's frame for the chosen blueprint and records the name as prefabID
    /// for the next save. It then hides the list by deactivating the object three parents above the
    /// slot parent.
    /// </summary>
    private void OnChangePrefabID(string name)
    {
        shipEditorManager.ReloadFrame(selectingFrameSlot, name);
        prefabID = name;        
        prefabIDText.SetText(prefabID);   
        prefabIDSlotParent.parent.parent.parent.gameObject.SetActive(false);
        shipEditorManager.IsChangeGrid = true;
    }

    /// <summary>
    /// Maps the size code to AirframeSize; any other string keeps the previous size, which the
    /// label then shows again.
    /// </summary>
    public void OnChangeAirframeSize(string size)
    {
        switch (size)
        {
            case "M":
                airframeSize = AirframeSize.M;
                break;
            case "L":
                airframeSize = AirframeSize.L;
                break;
            case "S":
                airframeSize = AirframeSize.S;
                break;
            case "XL":
                airframeSize = AirframeSize.XL;
                break;
        }

        airframeSizeText.text = airframeSize.ToString();
    }

    /// <summary>
    /// Copies the working fields into the UI; run it after LoadAirframeData so that the inputs show
    /// the loaded row. Numbers go through ToString in the current culture, which matches the Parse
    /// calls in the handlers.
    /// </summary>
    public void SetAirframeDataText()
    {
        prefabIDText.SetText(prefabID);
        airframeSizeText.SetText(airframeSize.ToString());
        frameNameTextInput.text = frameName;
        materialIDTextInput.text = materialID.ToString();
        dragTextInput.text = drag.ToString();
        supplyTextInput.text = supply.ToString();
        supplyConsumptionTextInput.text = supplyConsumption.ToString();
        cargoTextInput.text = cargo.ToString();
        crewTextInput.text = crew.ToString();
        massTextInput.text = mass.ToString();
        airframeClassTextInput.text = airframeClass.ToString();
        boardingPowerTextInput.text = boardingPower.ToString();
        boardingResistTextInput.text = boardingResist.ToString();
        propulsionTypeTextInput.text = propulsionType;
        thrustEfficiencyTextInput.text = thrustEfficiency.ToString();
        maneuveringEfficiencyTextInput.text = maneuveringEfficiency.ToString();
        turnEfficiencyTextInput.text = turnEfficiency.ToString();
        powerGenerationEfficiencyTextInput.text = powerGenerationEfficiency.ToString();
        ShieldGenerationEfficiencyTextInput.text = ShieldGenerationEfficiency.ToString();
        DescriptionTextInput.text = Description;
        DriveReadyingTimeTextInput.text = DriveReadyingTime.ToString();
        DrivePrimingTimeTextInput.text = DrivePrimingTime.ToString();
        AccelerationFactorTextInput.text = AccelerationFactor.ToString();
        MaxCruisingDriveFactorTextInput.text = MaxCruisingDriveFactor.ToString();
    }

    /// <summary>
    /// GenerateLocalizedKey must run first, because the FrameName and Description columns receive
    /// its keys rather than the typed text.
    /// </summary>
    public void SaveAirframeData()
    {
        GenerateLocalizedKey();
        AirframesManager.Inst.SetString(selectingFrameSlot.ToString(), tableName, "PrefabsID", prefabID);
        AirframesManager.Inst.SetString(selectingFrameSlot.ToString(), tableName, "FrameName", frameNameKey);
        AirframesManager.Inst.SetInt(selectingFrameSlot.ToString(), tableName, "MaterialID", materialID);
        AirframesManager.Inst.SetFloat(selectingFrameSlot.ToString(), tableName, "Drag", drag);
        // supply and supplyConsumption are stored in the Fuel and FuelConsumption columns, and
        // LoadAirframeData reads them back through the fuel getters.
        AirframesManager.Inst.SetInt(selectingFrameSlot.ToString(), tableName, "Fuel", supply);
        AirframesManager.Inst.SetInt(selectingFrameSlot.ToString(), tableName, "FuelConsumption", supplyConsumption);
        AirframesManager.Inst.SetInt(selectingFrameSlot.ToString(), tableName, "Cargo", cargo);
        AirframesManager.Inst.SetInt(selectingFrameSlot.ToString(), tableName, "Crew", crew);
        AirframesManager.Inst.SetInt(selectingFrameSlot.ToString(), tableName, "Mass", mass);
        AirframesManager.Inst.SetAirframeClass(selectingFrameSlot.ToString(), tableName, "AirframeClass", airframeClass);
        AirframesManager.Inst.SetAirframeSize(selectingFrameSlot.ToString(), tableName, "AirframeSize", airframeSize);
        AirframesManager.Inst.SetInt(selectingFrameSlot.ToString(), tableName, "BoardingPower", boardingPower);
        AirframesManager.Inst.SetInt(selectingFrameSlot.ToString(), tableName, "BoardingResist", boardingResist);
        AirframesManager.Inst.SetString(selectingFrameSlot.ToString(), tableName, "PropulsionType", propulsionType);
        AirframesManager.Inst.SetInt(selectingFrameSlot.ToString(), tableName, "ThrustEfficiency", thrustEfficiency);
        AirframesManager.Inst.SetInt(selectingFrameSlot.ToString(), tableName, "ManeuveringEfficiency", maneuveringEfficiency);
        AirframesManager.Inst.SetInt(selectingFrameSlot.ToString(), tableName, "TurnEfficiency", turnEfficiency);
        AirframesManager.Inst.SetInt(selectingFrameSlot.ToString(), tableName, "PowerGenerationEfficiency", powerGenerationEfficiency);
        AirframesManager.Inst.SetInt(selectingFrameSlot.ToString(), tableName, "ShieldGenerationEfficiency", ShieldGenerationEfficiency);
        AirframesManager.Inst.SetString(selectingFrameSlot.ToString(), tableName, "Description", frameDescriptionKey);
        AirframesManager.Inst.SetFloat(selectingFrameSlot.ToString(), tableName, "DriveReadyingTime", DriveReadyingTime);
        AirframesManager.Inst.SetFloat(selectingFrameSlot.ToString(), tableName, "DrivePrimingTime", DrivePrimingTime);
        AirframesManager.Inst.SetFloat(selectingFrameSlot.ToString(), tableName, "AccelerationFactor", AccelerationFactor);
        AirframesManager.Inst.SetFloat(selectingFrameSlot.ToString(), tableName, "MaxCruisingDriveFactor", MaxCruisingDriveFactor);
        // The table is saved and then Load is called on it, the same pair DeleteAirframeData uses
        // after its write.
        AirframesManager.Inst.Save();
        AirframesManager.Inst.Load();
    }

    /// <summary>
    /// Starts a new row from row 0's values: the fields are loaded from slot 0, Description becomes
    /// "TBD", and the frame for slot 0 is reloaded with an empty prefab name. The selection then
    /// moves one past the last listed row before the grid is saved, so with 12 airframes the next
    /// SaveAirframeData writes row "12". airframes must already be filled by GenerateFrameSlot.
    /// </summary>
    public void NewAirframeData()
    {
        selectingFrameSlot = 0;
        LoadAirframeData();
        Description = "TBD";
        SetAirframeDataText();

        shipEditorManager.ReloadFrame(selectingFrameSlot, "");
        selectingFrameSlot = airframes.Length;
        shipEditorManager.SaveFrameGrid();
    }

    /// <summary>
    /// A soft delete: the row stays in the table with IsObsolete set, and the rebuilt list leaves
    /// it out and clears the selection.
    /// </summary>
    public void DeleteAirframeData()
    {
        AirframesManager.Inst.SetBool(selectingFrameSlot.ToString(), tableName, "IsObsolete", true);
        AirframesManager.Inst.Save();
        AirframesManager.Inst.Load();

        GenerateFrameSlot();
    }

    /// <summary>
    /// Reads each column of row selectingFrameSlot into the working fields without touching the UI;
    /// call SetAirframeDataText afterwards to show them.
    /// </summary>
    public void LoadAirframeData()
    {
        prefabID = AirframesManager.Inst.GetPrefabsidByID(selectingFrameSlot);
        frameName = AirframesManager.Inst.GetFramenameByID(selectingFrameSlot);
        materialID = AirframesManager.Inst.GetMaterialByID(selectingFrameSlot);
        drag = AirframesManager.Inst.GetDragByID(selectingFrameSlot);
        supply = AirframesManager.Inst.GetFuelStorageByID(selectingFrameSlot);
        supplyConsumption = AirframesManager.Inst.GetFuelConsumptionByID(selectingFrameSlot);
        cargo = AirframesManager.Inst.GetCargoByID(selectingFrameSlot);
        crew = AirframesManager.Inst.GetCrewByID(selectingFrameSlot);
        mass = AirframesManager.Inst.GetMassByID(selectingFrameSlot);
        airframeClass = AirframesManager.Inst.GetAirframeclassByID(selectingFrameSlot);
        airframeSize = AirframesManager.Inst.GetAirframeSizeByID(selectingFrameSlot);
        boardingPower = AirframesManager.Inst.GetBoardingPowerByID(selectingFrameSlot);
        boardingResist = AirframesManager.Inst.GetBoardingResistByID(selectingFrameSlot);
        propulsionType = AirframesManager.Inst.GetPropulsionTypeByID(selectingFrameSlot);
        thrustEfficiency = AirframesManager.Inst.GetThrustEfficiencyByID(selectingFrameSlot);
        maneuveringEfficiency = AirframesManager.Inst.GetManeuveringEfficiencyByID(selectingFrameSlot);
        turnEfficiency = AirframesManager.Inst.GetTurnEfficiencyByID(selectingFrameSlot);
        powerGenerationEfficiency = AirframesManager.Inst.GetPowerGenerationEfficiencyByID(selectingFrameSlot);
        ShieldGenerationEfficiency = AirframesManager.Inst.GetShieldGenerationEfficiencyByID(selectingFrameSlot);
        Description = AirframesManager.Inst.GetDescriptionByID(selectingFrameSlot);
        DriveReadyingTime = AirframesManager.Inst.GetDriveReadyingTime(selectingFrameSlot);
        DrivePrimingTime = AirframesManager.Inst.GetDrivePrimingTime(selectingFrameSlot);
        AccelerationFactor = AirframesManager.Inst.GetAccelerationFactor(selectingFrameSlot);
        MaxCruisingDriveFactor = AirframesManager.Inst.GetMaxCruisingDriveFactor(selectingFrameSlot);
    }

    /// <summary>
    /// Builds the keys from the slot index, so slot 5 gives "airframe_5_framename" and
    /// "airframe_5_description". The current name and description are stored under those keys in
    /// LocalizationManager.
    /// </summary>
    private void GenerateLocalizedKey()
    {
        frameNameKey = "airframe_" + selectingFrameSlot.ToString() + "_framename";
        frameDescriptionKey = "airframe_" + selectingFrameSlot.ToString() + "_description";

        LocalizationManager.Inst.SetLocalizedValue(frameNameKey, frameName);
        LocalizationManager.Inst.SetLocalizedValue(frameDescriptionKey, Description);
    }

    /// <summary>
    /// Text handlers store the input exactly as typed.
    /// </summary>
    public void OnChangeFrameName(string text)
    {
        frameName = text;
        frameNameTextInput.text = frameName;
        shipEditorManager.IsChangeGrid = true;
    }

    /// <summary>
    /// Numeric handlers parse the input and write the parsed value back, so "007" is shown as "7".
    /// int.Parse throws on empty or non-numeric text, and the field then keeps its earlier value.
    /// </summary>
    public void OnChangeMaterialID(string text)
    {
        materialID = int.Parse(text);
        materialIDTextInput.text = materialID.ToString();    
        shipEditorManager.IsChangeGrid = true;
    }

    public void OnChangeDrag(string text)
    {
        // float.Parse follows the current culture, and so does the ToString that writes the value
        // back.
        drag = float.Parse(text);
        dragTextInput.text = drag.ToString();
        shipEditorManager.IsChangeGrid = true;
    }

    public void OnChangeSupply(string text)
    {
        supply = int.Parse(text);
        supplyTextInput.text = supply.ToString();
        shipEditorManager.IsChangeGrid = true;
    }

    public void OnChangeSupplyConsumption(string text)
    {
        supplyConsumption = int.Parse(text);
        supplyConsumptionTextInput.text = supplyConsumption.ToString();
        shipEditorManager.IsChangeGrid = true;
    }

    public void OnChangeCargo(string text)
    {
        cargo = int.Parse(text);
        cargoTextInput.text = cargo.ToString();
        shipEditorManager.IsChangeGrid = true;
    }

    public void OnChangeCrew(string text)
    {
        crew = int.Parse(text);
        crewTextInput.text = crew.ToString();
        shipEditorManager.IsChangeGrid = true;
    }

    public void OnChangeMass(string text)
    {
        mass = int.Parse(text);
        massTextInput.text = mass.ToString();
        shipEditorManager.IsChangeGrid = true;
    }

    public void OnChangeAirframeClass(string text)
    {
        // Enum.Parse matches an AirframeClass member name case-sensitively and throws on unknown
        // names; numeric text such as "2" is also accepted.
        airframeClass = (AirframeClass)System.Enum.Parse(typeof(AirframeClass), text);
        airframeClassTextInput.text = airframeClass.ToString();
        shipEditorManager.IsChangeGrid = true;
    }

    public void OnChangeBoardingPower(string text)
    {
        boardingPower = int.Parse(text);
        boardingPowerTextInput.text = boardingPower.ToString();
        shipEditorManager.IsChangeGrid = true;
    }

    public void OnChangeBoardingResist(string text)
    {
        boardingResist = int.Parse(text);
        boardingResistTextInput.text = boardingResist.ToString();
        shipEditorManager.IsChangeGrid = true;
    }

    public void OnChangePropulsionType(string text)
    {
        propulsionType = text;
        propulsionTypeTextInput.text = propulsionType;
        shipEditorManager.IsChangeGrid = true;
    }

    public void OnChangeThrustEfficiency(string text)
    {
        thrustEfficiency = int.Parse(text);
        thrustEfficiencyTextInput.text = thrustEfficiency.ToString();
        shipEditorManager.IsChangeGrid = true;
    }

    public void OnChangeManeuveringEfficiency(string text)
    {
        maneuveringEfficiency = int.Parse(text);
        maneuveringEfficiencyTextInput.text = maneuveringEfficiency.ToString();
        shipEditorManager.IsChangeGrid = true;
    }

    public void OnChangeTurnEfficiency(string text)
    {
        turnEfficiency = int.Parse(text);
        turnEfficiencyTextInput.text = turnEfficiency.ToString();
        shipEditorManager.IsChangeGrid = true;
    }

    public void OnChangePowerGenerationEfficiency(string text)
    {
        powerGenerationEfficiency = int.Parse(text);
        powerGenerationEfficiencyTextInput.text = powerGenerationEfficiency.ToString();
        shipEditorManager.IsChangeGrid = true;
    }

    public void OnChangeShieldGenerationEfficiency(string text)
    {
        ShieldGenerationEfficiency = int.Parse(text);
        ShieldGenerationEfficiencyTextInput.text = ShieldGenerationEfficiency.ToString();
        shipEditorManager.IsChangeGrid = true;
    }

    public void OnChangeDescription(string text)
    {
        Description = text;
        DescriptionTextInput.text = Description;
        shipEditorManager.IsChangeGrid = true;
    }

    public void OnChangeDriveReadyingTime(string text)
    {
        DriveReadyingTime = float.Parse(text);
        DriveReadyingTimeTextInput.text = DriveReadyingTime.ToString();
        shipEditorManager.IsChangeGrid = true;
    }

    public void OnChangeDrivePrimingTime(string text)
    {
        DrivePrimingTime = float.Parse(text);
        DrivePrimingTimeTextInput.text = DrivePrimingTime.ToString();
        shipEditorManager.IsChangeGrid = true;
    }

    public void OnChangeAccelerationFactor(string text)
    {
        AccelerationFactor = float.Parse(text);
        AccelerationFactorTextInput.text = AccelerationFactor.ToString();
        shipEditorManager.IsChangeGrid = true;
    }

    public void OnChangeMaxCruisingDriveFactor(string text)
    {
        MaxCruisingDriveFactor = float.Parse(text);
        MaxCruisingDriveFactorTextInput.text = MaxCruisingDriveFactor.ToString();
        shipEditorManager.IsChangeGrid = true;
    }

    /// <summary>
    /// Stripped blueprint names in load order. The toggle closures index into this list, so it must
    /// stay in the same order while the list is shown.
    /// </summary>
    private List<string> blueprintsName = new List<string>();

    public ShipEditorStandAloneManager shipEditorManager;
    /// <summary>
    /// Destroy only takes effect at the end of the frame, so childCount and the child indices stay
    /// stable inside this loop.
    /// </summary>
    void ClearChildren(Transform _parent)
    {
        Transform temp = null;
        for (int i = 0; i < _parent.transform.childCount; i++)
        {
            temp = _parent.transform.GetChild(i);
            if (!temp.name.StartsWith("*"))
            {
                Destroy(temp.gameObject);
            }
        }
    }
}
