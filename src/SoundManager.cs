/*
 * Keeps one persistent sound component that drives the Wwise engine. On Start it loads four volume
 * levels from PlayerPrefs, or uses defaults, and sends each one as an RTPC on the main camera's
 * GameObject. It also posts GUI sound events by enum name, and keeps the engine rendering while
 * the application is out of focus.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    //Main Audio State
    public static string MAIN_AUDIO_STATE = "MainAudioState";
    public class MainAudioState
    {
        public static string None = "None";
        public static string Default = "Default";
        public static string Story_Narration = "Story_Narration";
        public static string Travel = "Travel", Combat = "Combat", Town = "Town";
    }

    public static SoundManager Inst = null;
    /// <summary>
    /// The first instance to wake becomes Inst, and any later instance destroys its own GameObject.
    /// </summary>
    private void Awake()
    {
        if (Inst == null) { Inst = this; }
        else if (Inst != this) { Destroy(gameObject); }

        DontDestroyOnLoad(gameObject);
    }
    /// <summary>
    /// Runs after Awake; the volume setters dereference CameraManager.Inst and its main camera, so
    /// both must already exist here or a NullReferenceException is thrown.
    /// </summary>
    private void Start()
    {
        if (PlayerPrefs.HasKey("Audio-Master"))
        {
            SetMasterVolume(PlayerPrefs.GetFloat("Audio-Master"));
        }
        else
        {
            // Default levels when no value is saved: master 100, music 30, SFX 60, voice 100.
            SetMasterVolume(100);
        }
        if (PlayerPrefs.HasKey("Audio-Music"))
        {
            SetMusicVolume(PlayerPrefs.GetFloat("Audio-Music"));
        }
        else
        {
            SetMusicVolume(30);
        }
        if (PlayerPrefs.HasKey("Audio-SFX"))
        {
            SetSFXVolume(PlayerPrefs.GetFloat("Audio-SFX"));
        }
        else
        {
            SetSFXVolume(60);
        }
        if (PlayerPrefs.HasKey("Audio-VO"))
        {
            SetVOVolume(PlayerPrefs.GetFloat("Audio-VO"));
        }
        else
        {
            SetVOVolume(100);
        }

    }
    #region New Audio Manager
    public void SetMasterVolume(float vol)
    {
        // Each volume setter writes one named Wwise RTPC, scoped to the main camera's GameObject.
        AkSoundEngine.SetRTPCValue("Main_Volume", vol, CameraManager.Inst.MainCamera.gameObject);
    }
    public void SetMusicVolume(float vol)
    {
        AkSoundEngine.SetRTPCValue("BGM_Volume", vol, CameraManager.Inst.MainCamera.gameObject);
    }
    public void SetSFXVolume(float vol)
    {
        AkSoundEngine.SetRTPCValue("SFX_Volume", vol, CameraManager.Inst.MainCamera.gameObject);

    }
    public void SetVOVolume(float vol)
    {
        AkSoundEngine.SetRTPCValue("VO_Volume", vol, CameraManager.Inst.MainCamera.gameObject);
    }

    public void PlayGUISfx(SfxEnum key)
    {
        // None posts nothing; any other value posts the Wwise event named exactly like the enum
        // member, on this manager's GameObject.
        if (key == SfxEnum.None)
        {
            return;
        }
        AkSoundEngine.PostEvent(key.ToString(), this.gameObject);
    }

    #endregion

    private void Update()
    {
        // While the window has no focus, the engine is woken from suspend and asked to render
        // audio on every frame.
        if (!Application.isFocused)
        {
            AkSoundEngine.WakeupFromSuspend();
            AkSoundEngine.RenderAudio();
        }
    }
}
