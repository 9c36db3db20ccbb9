/*
 * Checks audio settings and key rebinding through SoundManager, AudioSettingPanel and
 * RebindingButton. The sound side uses the shown AkSoundEngine RTPCValues store, keyed by
 * parameter id and camera object, and the audio and pause PlayerPrefs keys. Both are cleared
 * before and after every test. PauseButton builds a fresh action from the same JSON each time, so
 * only saved preferences or the starting configuration can carry a binding across.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization;
using UnityEngine.UI;
using Xunit;

// Jobs 43 and 45: the audio settings and key rebinding, through the setting panels' own classes. The
// menus' transitions and the confirmation popups need the scene.
[Collection("Game")]
public class SettingsTests : IDisposable
{
    static readonly string[] audioKeys = { "Audio-Master", "Audio-Music", "Audio-SFX", "Audio-VO" };
    const string pauseKey = "RebindsTravel/Pause";
    readonly Camera cam;

    public SettingsTests()
    {
        cam = Scene.Part<Camera>();
        // The camera is registered as the main camera, and Rtpc reads values keyed by its game
        // object.
        Stage.Add<CameraManager>().MainCamera = cam;
        Clear();
    }

    public void Dispose()
    {
        Clear();
        Scene.Clear();
    }

    static void Clear()
    {
        foreach (var k in audioKeys) PlayerPrefs.DeleteKey(k);
        PlayerPrefs.DeleteKey(pauseKey);
        AkSoundEngine.RTPCValues.Clear();
    }

    float Rtpc(string name) => AkSoundEngine.RTPCValues[(AkSoundEngine.GetIDFromString(name), cam.gameObject)];

    static OptionGroupBar Bar() => Bar(out _);

    static OptionGroupBar Bar(out Slider slider)
    {
        slider = Scene.Part<Slider>();
        // The slider runs from 0 to 100, like the volume values.
        slider.maxValue = 100;
        return Scene.Built<OptionGroupBar>(("slider", slider), ("textField", Scene.Part<TextMeshProUGUI>()));
    }

    [Fact]
    public void SavedVolumesAreAppliedAtStartAndMissingOnesTakeTheirDefaults()
    {
        PlayerPrefs.SetFloat("Audio-Music", 45);
        Stage.Add<SoundManager>();
        Engine.RunFrames(1);
        // The saved music value of 45 drives BGM_Volume; master and SFX have no saved value and
        // fall back to 100 and 60.
        Assert.Equal(45f, Rtpc("BGM_Volume"));
        Assert.Equal(100f, Rtpc("Main_Volume"));
        Assert.Equal(60f, Rtpc("SFX_Volume"));
    }

    [Fact]
    public void AVolumeChangedButNotAppliedIsUndoneAndAnAppliedOneIsSaved()
    {
        Stage.Add<SoundManager>();
        PlayerPrefs.SetFloat("Audio-SFX", 40);
        var panel = Scene.Built<AudioSettingPanel>(("masterBar", Bar()), ("musicBar", Bar()), ("sfxBar", Bar(out var sfx)), ("voBar", Bar()));
        // SetSFXVolume changes the live volume to 90 without saving it, so ResetSetting brings
        // back the saved 40.
        panel.SetSFXVolume(90);
        Assert.Equal(90f, Rtpc("SFX_Volume"));
        panel.ResetSetting();
        Assert.Equal(40f, Rtpc("SFX_Volume"));

        // ApplySetting stores the slider's value; ResetToDefault then stores the default of 60.
        sfx.value = 70;
        panel.ApplySetting();
        Assert.Equal(70f, PlayerPrefs.GetFloat("Audio-SFX"));
        panel.ResetToDefault();
        Assert.Equal(60f, PlayerPrefs.GetFloat("Audio-SFX"));
    }

    // A "Pause" action of the "Travel" map bound to space, with its rebinding button.
    static (InputAction action, RebindingButton button) PauseButton(StartingConfigurationData config)
    {
        // The JSON holds one Travel map with a Pause button action bound to space.
        var action = InputActionAsset.FromJson("{\"maps\":[{\"name\":\"Travel\",\"actions\":[{\"name\":\"Pause\",\"type\":\"Button\"}]," +
            "\"bindings\":[{\"path\":\"<Keyboard>/space\",\"action\":\"Pause\"}]}]}").FindActionMap("Travel").FindAction("Pause");
        var button = Scene.Built<RebindingButton>(("button", Scene.Part<Button>()),
            ("text", Scene.Part<TextMeshProUGUI>()), ("actionReference", InputActionReference.Create(action)));
        // Any binding from PlayerPrefs or the starting configuration is applied here, as the later
        // checks show.
        button.InitRebindingKey(null, config);
        return (action, button);
    }

    [Fact]
    public void ClickingABindingAndPressingAKeyRebindsItAndTheChoiceIsKeptAcrossSessions()
    {
        Scene.Built<LocalizationManager>(("_dynamicLocalizedStringTable", new LocalizedStringTable()));
        var (action, button) = PauseButton(new StartingConfigurationData());
        // The click starts a rebind, and the P press with the input updates after it completes the
        // rebind.
        button.Button.onClick.Invoke();
        Keyboard.current.pKey.Press();
        InputSystem.Update();
        InputSystem.Update();
        Assert.Equal("<Keyboard>/p", action.bindings[0].effectivePath);
        button.SaveBindingToPlayerPrefs();

        // An action built fresh from the same JSON picks up p, because the binding was saved to
        // PlayerPrefs.
        var (again, _) = PauseButton(new StartingConfigurationData());
        Assert.Equal("<Keyboard>/p", again.bindings[0].effectivePath);
    }

    [Fact]
    public void ASavedChoiceWinsOverTheStartingConfigurationAndResetGoesBackToIt()
    {
        var shipped = PauseButton(new StartingConfigurationData());
        shipped.action.ApplyBindingOverride(0, "<Keyboard>/escape");
        var config = new StartingConfigurationData();
        // The starting configuration holds the escape override under the same key used in
        // PlayerPrefs.
        config.Rebinds[pauseKey] = shipped.action.SaveBindingOverridesAsJson();
        Assert.Equal("<Keyboard>/escape", PauseButton(config).action.bindings[0].effectivePath);

        PlayerPrefs.SetString(pauseKey, "");
        var saved = PauseButton(new StartingConfigurationData());
        saved.action.ApplyBindingOverride(0, "<Keyboard>/q");
        saved.button.SaveBindingToPlayerPrefs();
        // A q saved in PlayerPrefs wins over the escape in the configuration.
        var (action, button) = PauseButton(config);
        Assert.Equal("<Keyboard>/q", action.bindings[0].effectivePath);

        // Reset returns to the configuration's binding and deletes the saved preference.
        button.ResetToDefault();
        Assert.Equal("<Keyboard>/escape", action.bindings[0].effectivePath);
        Assert.False(PlayerPrefs.HasKey(pauseKey));
    }
}
