/// <summary>
/// Six grid cell types, with None as the default 0.
/// </summary>
public enum GridTypes
    {
        None,
        Engine,
        Interior,
        Exterior,
        Plating,
        Storage,
    }
