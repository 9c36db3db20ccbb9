/// <summary>
/// Label modes: Simple 0, Large 1, MultiPosition 2; Simple is the default.
/// </summary>
public enum MultiPositionTypeLabel
{
    Simple_Mode,
    Large_Mode,
    MultiPosition_Mode
}
