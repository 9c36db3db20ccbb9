/*
 * Shows a global tooltip whose localized message is filled with a speed number. The number is
 * chosen by this area's speed type and the current game mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MaxSpeedTooltipTriggerArea : GlobalTooltipTriggerArea
{
    private enum SpeedType
    {
        MinSpeed,
        MaxSpeed
    }

    [SerializeField] private SpeedType speedType;

    public override void OnPointerEnter(PointerEventData eventData)
    {
        // Does nothing without a tooltip panel. Otherwise, it records the hovered object on the
        // panel before showing the text.
        if (GlobalTooltipPanel.inst == null) return;
        GlobalTooltipPanel.inst.onEnterObject = eventData.pointerEnter;
        var gameMode = SceneController.Inst.GetCurrentGameMode();
        int speed = 0;
        // Battle and combat tutorial modes give 2 for MinSpeed and 3 for MaxSpeed; every other
        // mode gives 5 and 10. The number fills {0} in the message.
        switch (speedType)
        {
            case SpeedType.MinSpeed:
                if (gameMode == AbstractGameModeController.GameMode.BATTLE
                    || gameMode == AbstractGameModeController.GameMode.TUTORIAL_COMBAT)
                {
                    speed = 2;
                }
                else
                {
                    speed = 5;
                }
                break;
            case SpeedType.MaxSpeed:
                if (gameMode == AbstractGameModeController.GameMode.BATTLE
                    || gameMode == AbstractGameModeController.GameMode.TUTORIAL_COMBAT)
                {
                    speed = 3;
                }
                else
                {
                    speed = 10;
                }
                break;
        }
        GlobalTooltipPanel.inst.ShowToolTip(string.Format(LocalizationManager.Inst.GetLocalizedValue(tooltipMessage), speed));
    }
}
