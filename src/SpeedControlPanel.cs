/*
 * Drives the time-speed toggles. Toggle callbacks set the time scale through LocalTimeManager and
 * raise onPressTimeButton, while LocalTimeManager's onChangeTime and onTimeEnable events feed back
 * to select the matching toggle and enable or disable the buttons. The mid and max toggles mean 2x
 * and 3x in BATTLE and TUTORIAL_COMBAT and 5x and 10x in other modes, and SwitchGameMode relabels
 * them to match. The events are accessed through the type and are subscribed in Start and removed
 * in OnDestroy, so a destroyed panel is not left attached to them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SpeedControlPanel : MonoBehaviour
{
    [SerializeField] private Toggle pauseSpeed;
    [SerializeField] private Toggle normalSpeed;
    [SerializeField] private Toggle midSpeed;
    [SerializeField] private Toggle maxSpeed;

    [SerializeField] TextMeshProUGUI midSpeedText;
    [SerializeField] TextMeshProUGUI maxSpeedText;


    void Start()
    {
        LocalTimeManager.onChangeTime += SetSpeedButton;
        LocalTimeManager.onTimeEnable += SetButtonEnable;
    }

    private void OnDestroy()
    {
        LocalTimeManager.onChangeTime -= SetSpeedButton;
        LocalTimeManager.onTimeEnable -= SetButtonEnable;
    }

    /// <summary>
    /// Changes only the labels; SetMidSpeed and SetMaxSpeed pick the applied speed again from
    /// SceneController's current mode.
    /// </summary>
    public void SwitchGameMode(AbstractGameModeController.GameMode gameMode)
    {
        if (gameMode == AbstractGameModeController.GameMode.BATTLE ||
            gameMode == AbstractGameModeController.GameMode.TUTORIAL_COMBAT)
        {
            midSpeedText.text = "2x";
            maxSpeedText.text = "3x";
        }
        else
        {
            midSpeedText.text = "5x";
            maxSpeedText.text = "10x";
        }
    }

    /// <summary>
    /// Each handler acts only when its toggle turns on, so turning a toggle off does nothing.
    /// </summary>
    public void SetX0Speed(bool isON)
    {
        if (isON)
        {
            SetSpeed((LocalTimeManager.TIME_MODE.X0));

            if (PlayerManager.Inst.Airship.GetPlayerShip())
            {
                bool driveActivated = PlayerManager.Inst.Airship.CruisingProcesser.DriveIsActivated;
            }

            LocalTimeManager.onPressTimeButton?.Invoke(LocalTimeManager.TIME_MODE.X0);
        }
    }

    public void SetX1Speed(bool isON)
    {
        if (isON)
        {
            SetSpeed((LocalTimeManager.TIME_MODE.X1));

            LocalTimeManager.onPressTimeButton?.Invoke(LocalTimeManager.TIME_MODE.X1);
        }
    }

    public void SetX2Speed(bool isON)
    {
        if (isON)
        {
            SetSpeed((LocalTimeManager.TIME_MODE.X2));

            LocalTimeManager.onPressTimeButton?.Invoke(LocalTimeManager.TIME_MODE.X2);
        }
    }

    public void SetX5Speed(bool isON)
    {
        if (isON)
        {
            SetSpeed((LocalTimeManager.TIME_MODE.X5));
            LocalTimeManager.onPressTimeButton?.Invoke(LocalTimeManager.TIME_MODE.X5);
        }
    }

    public void SetX3Speed(bool isON)
    {
        if (isON)
        {
            SetSpeed((LocalTimeManager.TIME_MODE.X3));
            LocalTimeManager.onPressTimeButton?.Invoke(LocalTimeManager.TIME_MODE.X3);
        }
    }

    public void SetX10Speed(bool isON)
    {
        if (isON)
        {
            SetSpeed((LocalTimeManager.TIME_MODE.X10));

            LocalTimeManager.onPressTimeButton?.Invoke(LocalTimeManager.TIME_MODE.X10);
        }
    }

    /// <summary>
    /// Mid speed resolves to X2 in BATTLE or TUTORIAL_COMBAT and to X5 in any other mode; turning
    /// it off only restores the label's light style.
    /// </summary>
    public void SetMidSpeed(bool isON)
    {
        if (isON)
        {
            var gameMode = SceneController.Inst.GetCurrentGameMode();
            if (gameMode == AbstractGameModeController.GameMode.BATTLE ||
                gameMode == AbstractGameModeController.GameMode.TUTORIAL_COMBAT)
            {
                SetSpeed((LocalTimeManager.TIME_MODE.X2));
            }
            else
            {
                SetSpeed((LocalTimeManager.TIME_MODE.X5));
            }


            LocalTimeManager.onPressTimeButton?.Invoke(LocalTimeManager.TIME_MODE.X10);
            
            // The dark style marks the selected label and the light style the unselected one;
            // SetSpeedButton applies the same styles when the time mode changes elsewhere.
            midSpeedText.textStyle=TMP_Settings.defaultStyleSheet.GetStyle("darkgray2");
        }
        else
        {
            midSpeedText.textStyle=TMP_Settings.defaultStyleSheet.GetStyle("lightgray2");
        }
    }

    /// <summary>
    /// Max speed resolves to X3 in the battle modes and X10 otherwise, in the same way as
    /// SetMidSpeed.
    /// </summary>
    public void SetMaxSpeed(bool isON)
    {
        if (isON)
        {
            var gameMode = SceneController.Inst.GetCurrentGameMode();
            if (gameMode == AbstractGameModeController.GameMode.BATTLE ||
                gameMode == AbstractGameModeController.GameMode.TUTORIAL_COMBAT)
            {
                SetSpeed((LocalTimeManager.TIME_MODE.X3));
            }
            else
            {
                SetSpeed((LocalTimeManager.TIME_MODE.X10));
            }


            LocalTimeManager.onPressTimeButton?.Invoke(LocalTimeManager.TIME_MODE.X10);
            
            maxSpeedText.textStyle=TMP_Settings.defaultStyleSheet.GetStyle("darkgray2");
        }
        else
        {
            maxSpeedText.textStyle=TMP_Settings.defaultStyleSheet.GetStyle("lightgray2");
        }
    }

    /// <summary>
    /// Set time scale
    /// </summary>
    /// <param name="timeMode">time mode to apply, X0 for pause, X1 for normal speed</param>
    private void SetSpeed(LocalTimeManager.TIME_MODE timeMode)
    {
        // Every button handler routes through here, so each one passes the same true flag to
        // SetTimeScaleMode.
        LocalTimeManager.SetTimeScaleMode(timeMode, true);
    }

    /// <summary>
    /// Handles onChangeTime. SetIsOnWithoutNotify selects the toggle without firing its callback,
    /// so the speed is not set a second time. X2 and X5 both map to the mid toggle, X3 and X10 to
    /// the max toggle, and pause and normal reset both labels to the light style.
    /// </summary>
    private void SetSpeedButton(LocalTimeManager.TIME_MODE timeMode)
    {
        switch (timeMode)
        {
            case LocalTimeManager.TIME_MODE.X0:
                if (pauseSpeed != null)
                {
                    pauseSpeed.SetIsOnWithoutNotify(true);
                }

                
                midSpeedText.textStyle=TMP_Settings.defaultStyleSheet.GetStyle("lightgray2");
                maxSpeedText.textStyle=TMP_Settings.defaultStyleSheet.GetStyle("lightgray2");

                break;
            case LocalTimeManager.TIME_MODE.X1:
                if (normalSpeed != null)
                {
                    normalSpeed.SetIsOnWithoutNotify(true);
                }

                
                midSpeedText.textStyle=TMP_Settings.defaultStyleSheet.GetStyle("lightgray2");
                maxSpeedText.textStyle=TMP_Settings.defaultStyleSheet.GetStyle("lightgray2");

                break;
            case LocalTimeManager.TIME_MODE.X2:
            case LocalTimeManager.TIME_MODE.X5:
                if (midSpeed != null)
                {
                    midSpeed.SetIsOnWithoutNotify(true);
                }
                
                midSpeedText.textStyle=TMP_Settings.defaultStyleSheet.GetStyle("darkgray2");

                break;
            case LocalTimeManager.TIME_MODE.X3:
            case LocalTimeManager.TIME_MODE.X10:
                if (maxSpeed != null)
                {
                    maxSpeed.SetIsOnWithoutNotify(true);
                }
                
                maxSpeedText.textStyle=TMP_Settings.defaultStyleSheet.GetStyle("darkgray2");

                break;
        }
    }

    /// <summary>
    /// Locks or unlocks the pause, mid and max toggles; the normal-speed toggle is left as it is.
    /// </summary>
    private void SetButtonEnable(bool enable)
    {
        if (pauseSpeed != null)
        {
            pauseSpeed.interactable = enable;
        }

        if (maxSpeed != null)
        {
            maxSpeed.interactable = enable;
        }

        if (midSpeed != null)
        {
            midSpeed.interactable = enable;
        }
    }
}
