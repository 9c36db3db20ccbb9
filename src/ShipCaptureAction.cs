/// <summary>
/// Captured ship choices: AddToFleet 0, SendToHangar 1, LetGo 2.
/// </summary>
public enum ShipCaptureAction
{
    AddToFleet, SendToHangar, LetGo
}
