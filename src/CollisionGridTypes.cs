/// <summary>
/// Two grid cell kinds, with NoneCollidable as the default 0.
/// </summary>
public enum CollisionGridTypes
    {
        NoneCollidable,
        Collidable
    }
