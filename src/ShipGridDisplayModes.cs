using ShipEditor;

/// <summary>
/// Grid modes the shipyard hands to BaseShipEditorManager.SetGridModeCycle.
/// </summary>
public static class ShipGridDisplayModes
{
    public const int ShipParts = (int)BaseShipEditorManager.EditGridMode.ShipParts;
}
