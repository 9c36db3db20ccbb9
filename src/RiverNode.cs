/// <summary>
/// Pairs a Pixel with an int array holding its direction.
/// </summary>
public struct RiverNode
{
    public Pixel pixel;
    public int[] direction;
}
