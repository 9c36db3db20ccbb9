/// <summary>
/// Adds grid footprint size, grid position and facing to a targetable object.
/// </summary>
public abstract class GridItem : TargetAbleObject
{
    public int SizeX { get; set; }
    public int SizeY { get; set; }
    public int PosX { get; set; }
    public int PosY { get; set; }
    public OrientationTypes Orientation { get; set; }
}
