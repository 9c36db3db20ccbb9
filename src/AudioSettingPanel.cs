/*
 * Keeps the four audio volumes in step between the option bars, the live SoundManager and
 * PlayerPrefs. Each slider callback sends its volume to SoundManager at once and unlocks Apply, so
 * a change is heard before it is saved, while the current* fields hold the last applied values.
 * ApplySetting copies the bar values into those fields and saves them. ResetSetting rolls the bars
 * and SoundManager back to those fields, and ResetToDefault first overwrites them with the
 * defaults and then does both.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AudioSettingPanel : AbstractSettingPanel
{

    [SerializeField] private OptionGroupBar masterBar;
    [SerializeField] private OptionGroupBar musicBar;
    [SerializeField] private OptionGroupBar sfxBar;
    [SerializeField] private OptionGroupBar voBar;
    
    /// <summary>
    /// Last applied volumes: ResetSetting rolls back to them, and they are the only values
    /// SaveToPlayerPref writes.
    /// </summary>
    private float currentMaster, currentMusic, currentSFX, currentVO;
    
    private void Awake()
    {
        SetupDataFromPlayerRef();
    }

    protected override void OnOpenPopUp()
    {
        SetupDataFromPlayerRef();
    }

    /// <summary>
    /// Runs on Awake and again each time the panel opens, so the bars start from saved values. A
    /// missing key falls back to 100 master, 30 music, 60 SFX and 100 voice, the same numbers
    /// ResetToDefault uses.
    /// </summary>
    public void SetupDataFromPlayerRef()
    {
        // Get current value
        if (PlayerPrefs.HasKey("Audio-Master"))
            currentMaster = PlayerPrefs.GetFloat("Audio-Master");
        else
            currentMaster = 100f;
            
        if (PlayerPrefs.HasKey("Audio-Music"))
            currentMusic = PlayerPrefs.GetFloat("Audio-Music");
        else
            currentMusic = 30f;

        if (PlayerPrefs.HasKey("Audio-SFX"))
            currentSFX = PlayerPrefs.GetFloat("Audio-SFX");
        else
            currentSFX = 60f;
        
        if (PlayerPrefs.HasKey("Audio-VO"))
            currentVO = PlayerPrefs.GetFloat("Audio-VO");
        else
            currentVO = 100f;

        masterBar.InitDefaultValue(currentMaster);
        musicBar.InitDefaultValue(currentMusic);
        sfxBar.InitDefaultValue(currentSFX);
        voBar.InitDefaultValue(currentVO);
    }
    
    public void SetMasterVolume(float vol)
    {
        SoundManager.Inst.SetMasterVolume(vol);
        EnableApplyButton();
        
    }
    
    public void SetMusicVolume(float vol)
    {
        SoundManager.Inst.SetMusicVolume(vol);
        EnableApplyButton();
    }
    
    public void SetSFXVolume(float vol)
    {
        SoundManager.Inst.SetSFXVolume(vol);
        EnableApplyButton();
    }
    
    public void SetVOVolume(float vol)
    {
        SoundManager.Inst.SetVOVolume(vol);
        EnableApplyButton();
    }

    /// <summary>
    /// Reads the bars rather than SoundManager, so the saved numbers are whatever the sliders show.
    /// Apply is then locked until the next slider change.
    /// </summary>
    public override void ApplySetting()
    {
        // Get current value
        currentMaster = masterBar.CurrentValue;
        currentMusic = musicBar.CurrentValue;
        currentSFX = sfxBar.CurrentValue;
        currentVO = voBar.CurrentValue;
        
        SaveToPlayerPref();
        
        if (applyButton != null)
            applyButton.interactable = false;
    }

    public override void ResetSetting()
    {
        masterBar.InitDefaultValue(currentMaster);
        musicBar.InitDefaultValue(currentMusic);
        sfxBar.InitDefaultValue(currentSFX);
        voBar.InitDefaultValue(currentVO);
        // SoundManager is reset as well, because the setters already played the unapplied volumes
        // live.
        SoundManager.Inst.SetMasterVolume(currentMaster);
        SoundManager.Inst.SetMusicVolume(currentMusic);
        SoundManager.Inst.SetSFXVolume(currentSFX);
        SoundManager.Inst.SetVOVolume(currentVO);
    }

    public override void ResetToDefault()
    {
        currentMaster = 100f;
        currentMusic = 30f;
        currentSFX = 60f;
        currentVO = 100f;
        
        ResetSetting();
        SaveToPlayerPref();
    }
    
    protected override void SaveToPlayerPref()
    {
        PlayerPrefs.SetFloat("Audio-Master", currentMaster);
        PlayerPrefs.SetFloat("Audio-Music", currentMusic);
        PlayerPrefs.SetFloat("Audio-SFX", currentSFX);
        PlayerPrefs.SetFloat("Audio-VO", currentVO);
        
        base.SaveToPlayerPref();
    }
}
