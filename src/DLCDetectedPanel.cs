/// <summary>
/// Full-screen popup that plays its main transition in on open and out on close.
/// </summary>
public class DLCDetectedPanel : BaseFullScreenPopup
{
    public override void OpenPopup()
    {
        base.OpenPopup();
        mainUiTransition.PlayTransitionIn();
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        mainUiTransition.PlayTransitionOut();
    }
}
