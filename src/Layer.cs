/// <summary>
/// Physics layer indices. Location is the layer of the location points that the travel sweep
/// trigger finds; LandscapeManager gives its island loaders the same index as a bare 14.
/// </summary>
public enum Layer
{
    Location = 14,
}
