/*
 * Holds the game speed in static state. SetTimeScaleMode maps each TIME_MODE to Unity's
 * Time.timeScale: X0 pauses, and X10 runs ten times faster. It plays the matching Wwise GUI sound,
 * switches the ship's engine sound, and then raises onChangeTime. The input helpers
 * SwitchTimeSpeed, SpeedUpTime and ToggleTimePause do nothing until SetTimeEnable(true) has been
 * called. The previous mode is remembered so that a pause can be undone through ToLastTimeScale.
 */
using UnityEngine;
using UnityEngine.Events;

public static class LocalTimeManager
{
    public enum TIME_MODE
    {
        X0,
        X1,
        X2,
        X3,
        X5,
        X10
    }
    /// <summary>
    /// onChangeTime fires on every mode change; onPressTimeButton fires only from the speed-up and
    /// pause paths.
    /// </summary>
    public static UnityAction<TIME_MODE> onChangeTime;
    public static UnityAction<TIME_MODE> onPressTimeButton;
    public static UnityAction<bool> onTimeEnable;

    public static float ResumeTime = 1f;

    /// <summary>
    /// Because lastTimeScale defaults to X10, calling ToLastTimeScale before any change jumps to
    /// X10.
    /// </summary>
    private static TIME_MODE currentTimeScale = TIME_MODE.X1, lastTimeScale = TIME_MODE.X10;
    private static bool timeEnable = false;
    public static void SetTimeScaleMode(TIME_MODE mode, bool isPlaySfx = true)
    {
        // Overwritten on every call, even when the mode does not change: setting X1 twice leaves
        // last at X1.
        lastTimeScale = currentTimeScale;
        switch (mode)
        {
            case TIME_MODE.X0:
                Time.timeScale = 0;
                currentTimeScale = TIME_MODE.X0;
                break;
            case TIME_MODE.X1:
                Time.timeScale = 1;
                currentTimeScale = TIME_MODE.X1;
                break;
            case TIME_MODE.X2:
                Time.timeScale = 2;
                currentTimeScale = TIME_MODE.X2;
                break;
            case TIME_MODE.X3:
                Time.timeScale = 3;
                currentTimeScale = TIME_MODE.X3;
                break;
            case TIME_MODE.X5:
                Time.timeScale = 5;
                currentTimeScale = TIME_MODE.X5;
                break;
            case TIME_MODE.X10:
                Time.timeScale = 10;
                currentTimeScale = TIME_MODE.X10;
                break;
        }
        // play sfx
        if (isPlaySfx)
        {
            switch (currentTimeScale)
            {
                case TIME_MODE.X0:
                    AkSoundEngine.PostEvent("Play_GUI_Time_Stop", CameraManager.Inst.MainCamera.gameObject);
                    if (PlayerManager.Inst.Airship.GetPlayerShip() != null)
                        PlayerManager.Inst.Airship.GetPlayerShip().ShipAnimation.SetEngineSoundState(false);
                    break;
                case TIME_MODE.X1:
                    AkSoundEngine.PostEvent("Play_GUI_Time_Play", CameraManager.Inst.MainCamera.gameObject);
                    if (PlayerManager.Inst.Airship.GetPlayerShip() != null)
                        PlayerManager.Inst.Airship.GetPlayerShip().ShipAnimation.SetEngineSoundState(true);
                    break;
                case TIME_MODE.X2:
                case TIME_MODE.X3:
                case TIME_MODE.X5:
                case TIME_MODE.X10:
                    AkSoundEngine.PostEvent("Play_GUI_Time_Acceleration", CameraManager.Inst.MainCamera.gameObject);
                    if (PlayerManager.Inst.Airship.GetPlayerShip() != null)
                        PlayerManager.Inst.Airship.GetPlayerShip().ShipAnimation.SetEngineSoundState(false);
                    break;
            }
        }
        // UnityAction
        onChangeTime?.Invoke(mode);
    }
    public static void ToLastTimeScale(bool isPlaySfx = true)
    {
        SetTimeScaleMode(lastTimeScale, isPlaySfx);
    }
    public static void SetTimeEnable(bool enable)
    {
        timeEnable = enable;
        onTimeEnable?.Invoke(enable);
    }
    /// <summary>
    /// Flips between X1 and X10. Any mode other than X1, including X0 or X3, goes to X1.
    /// </summary>
    public static void SwitchTimeSpeed()
    {
        if (!timeEnable)
            return;

        if (currentTimeScale != TIME_MODE.X1)
            SetTimeScaleMode(TIME_MODE.X1);
        else
            SetTimeScaleMode(TIME_MODE.X10);
    }
    public static void SpeedUpTime(bool isSpeed)
    {
        if (!timeEnable)
            return;

        if (isSpeed)
        {
            SetTimeScaleMode(TIME_MODE.X3);
            onPressTimeButton?.Invoke(TIME_MODE.X3);
        }
        else
        {
            SetTimeScaleMode(TIME_MODE.X1);
            onPressTimeButton?.Invoke(TIME_MODE.X1);
        }
    }
    /// <summary>
    /// Pausing from X3 records X3 as last and sets X0. Toggling again calls ToLastTimeScale, which
    /// restores X3 and records X0 as last.
    /// </summary>
    public static void ToggleTimePause()
    {
        if (!timeEnable)
            return;

        if (currentTimeScale != TIME_MODE.X0)
        {
            SetTimeScaleMode(TIME_MODE.X0, true);
            onPressTimeButton?.Invoke(TIME_MODE.X0);
        }
        else
        {
            ToLastTimeScale(true);
        }
    }
    /// <summary>
    /// Ignores timeEnable and only lifts a pause; any other speed is left as it is.
    /// </summary>
    public static void SetTimeScaleForTravelAndPortTransitionOut()
    {
        if (currentTimeScale == TIME_MODE.X0)
            SetTimeScaleMode(TIME_MODE.X1);
    }
}
