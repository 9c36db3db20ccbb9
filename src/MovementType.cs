/// <summary>
/// Movement patterns RSR, LSL, RSL and LSR take values 0 to 3, and None is 4.
/// </summary>
public enum MovementType
{
    RSR,
    LSL,
    RSL,
    LSR,
    None
}
