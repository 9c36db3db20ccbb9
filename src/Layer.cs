/// <summary>
/// Physics layer indices. Location is the layer of the location points that the travel sweep
/// trigger finds; LandscapeManager puts its island loaders on it too.
/// </summary>
public enum Layer
{
    Location = 14,
}
