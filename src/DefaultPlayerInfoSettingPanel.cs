/*
 * Edits the player's starting identity: a starting Eagle amount plus first, middle and last name
 * and alias. An applied copy is kept in public fields next to the TMP input fields the user types
 * into. ApplySetting copies inputs into the fields, and ResetSetting copies the fields back into
 * the inputs. ResetToDefault pulls values from the StartingConfigurationData held by
 * StartingConfigurationPanel.Inst, and SaveToJson pushes the applied values back into that same
 * data object.
 */
using TMPro;
using UnityEngine;

public class DefaultPlayerInfoSettingPanel : AbstractSettingPanel
{
    public int StartingEagle;
    public string FirstName;
    public string MiddleName;
    public string LastName;
    public string Alias;
    public TMP_InputField StartingEagleText;
    public TMP_InputField FirstNameText;
    public TMP_InputField MiddleNameText;
    public TMP_InputField LastNameText;
    public TMP_InputField AliasText;



    private void Start()
    {

    }
    public override void ApplySetting()
    {
        // Empty or non-numeric text leaves the applied amount as it was.
        if (int.TryParse(StartingEagleText.text, out int startingEagle))
        {
            StartingEagle = startingEagle;
        }
        FirstName = FirstNameText.text;
        MiddleName = MiddleNameText.text;
        LastName = LastNameText.text;
        Alias = AliasText.text;
    }

    public override void ResetSetting()
    {
        StartingEagleText.text = StartingEagle.ToString();
        FirstNameText.text = FirstName;
        MiddleNameText.text = MiddleName;
        LastNameText.text = LastName;
        AliasText.text = Alias;

    }

    /// <summary>
    /// Calls ResetSetting before ApplySetting, so the inputs first show the defaults and the
    /// re-apply leaves fields and inputs agreeing. StartingConfigurationPanel.Inst must already
    /// exist.
    /// </summary>
    public override void ResetToDefault()
    {
        StartingEagle = StartingConfigurationPanel.Inst.startingConfigurationData.StartingEagle;
        FirstName = StartingConfigurationPanel.Inst.startingConfigurationData.FirstName;
        MiddleName = StartingConfigurationPanel.Inst.startingConfigurationData.MiddleName;
        LastName = StartingConfigurationPanel.Inst.startingConfigurationData.LastName;
        Alias = StartingConfigurationPanel.Inst.startingConfigurationData.Alias;

        ResetSetting();
        ApplySetting();
    }
    /// <summary>
    /// Applies pending input first so unsaved typing is included. It only updates the in-memory
    /// configuration and writes no file itself.
    /// </summary>
    public void SaveToJson()
    {
        ApplySetting();
        StartingConfigurationPanel.Inst.startingConfigurationData.StartingEagle = StartingEagle;
        StartingConfigurationPanel.Inst.startingConfigurationData.FirstName = FirstName;
        StartingConfigurationPanel.Inst.startingConfigurationData.MiddleName = MiddleName;
        StartingConfigurationPanel.Inst.startingConfigurationData.LastName = LastName;
        StartingConfigurationPanel.Inst.startingConfigurationData.Alias = Alias;
    }
}
