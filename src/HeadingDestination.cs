/// <summary>
/// Five heading targets, with None as the default 0 value.
/// </summary>
public enum HeadingDestination
    {
        None,
        DeparturePoint,
        ReentryPoint,
        DestinationPoint,
        StopMoving
    }
