/// <summary>
/// Sound effect choices, mostly GUI; None is 0, so an unset field holds None.
/// </summary>
public enum SfxEnum
{
    None,
    Play_GUI_Apply,
    Play_GUI_Click,
    Play_GUI_Close,
    Play_GUI_ToggleOn,
    Play_GUI_ToggleOff,
    Play_GUI_ToggleSwitch,
    Play_GUI_Tray_In,
    Play_GUI_Tray_Out,
    Play_Transit_Start_Game,
    Play_GUI_Hover_In,
    Play_GUI_Hover_Out,
    Play_GUI_Popup_Dialogue
}
