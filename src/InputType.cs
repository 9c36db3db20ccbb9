/// <summary>
/// Three entries per key for single, double and hold, so D_hold is 17 and None is 18.
/// </summary>
public enum InputType
{
    Q_single, 
    Q_double, 
    Q_hold,
    W_single, 
    W_double, 
    W_hold,
    E_single, 
    E_double, 
    E_hold,
    A_single, 
    A_double, 
    A_hold,
    S_single, 
    S_double, 
    S_hold,
    D_single, 
    D_double, 
    D_hold,
    None
}
