/*
 * Lets the player pick the game language from the locales that the localization settings list. The
 * list entries use the same indexes as those locales, and _toggles maps each index back to its
 * Locale, so the list value and the locale index are the same number. Picking an entry only
 * unlocks Apply, while ApplySetting switches the selected locale at once. The language goes to the
 * starting configuration data through SaveToJson and not to PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

public class ContentSettingPanel : AbstractSettingPanel
{
    [SerializeField] private OptionGroupList languageOption;
    
    /// <summary>
    /// Maps a list index to its Locale; it is refilled on every setup, with existing keys
    /// overwritten in place.
    /// </summary>
    private Dictionary<int, Locale> _toggles = new Dictionary<int, Locale>();
    private int currentLanguage;
    public bool isEditor = false;
    
    private void Start()
    {
        SetupDataFromPlayerRefs();
    }

    public void SetupDataFromPlayerRefs()
    {
        var locales = LocalizationSettings.AvailableLocales.Locales;
        string[] languageOptions = new string[locales.Count];
            
        for (int i = 0; i < locales.Count; i++)
        {
            var locale = locales[i];
            
            languageOptions[i] = GlobalData.GetLanguageNativeNameFromLocaleIndex(i);

            _toggles[i] = locale;
            // If the selected locale is not in the list, currentLanguage keeps its earlier value.
            if (LocalizationSettings.SelectedLocale == locale)
                currentLanguage = i;
        }

        languageOption.SetupList(languageOptions);
        languageOption.SetupCallback(SetLanguage);
        
        languageOption.InitDefaultValue(currentLanguage);
    }

    protected override void OnOpenPopUp()
    {
        SetupDataFromPlayerRefs();
    }

    public override void ApplySetting()
    {
        currentLanguage = languageOption.CurrentValue;

        LocalizationSettings.SelectedLocale = _toggles[currentLanguage];
    }

    public override void ResetSetting()
    {
        languageOption.InitDefaultValue(currentLanguage);
    }

    /// <summary>
    /// ResetSetting runs before ApplySetting so that the list shows the default index before
    /// ApplySetting reads it back as the new language.
    /// </summary>
    public override void ResetToDefault()
    {
        currentLanguage = StartingConfigurationPanel.Inst.startingConfigurationData.Language;
        
        ResetSetting();
        ApplySetting();        

        if (!isEditor)
        {
            SaveToPlayerPref();
        }
    }

    /// <summary>
    /// To no save in player ref
    /// </summary>
    protected override void SaveToPlayerPref()
    {
    }

    public void SaveToJson()
    {
        ApplySetting();
        StartingConfigurationPanel.Inst.startingConfigurationData.Language = currentLanguage;
    }

    /// <summary>
    /// Call on language option value changed
    /// </summary>
    /// <param name="option"></param>
    public void SetLanguage(int option)
    {
        EnableApplyButton();
    }

    
}
