/// <summary>
/// Modifier value kinds: Amount is 0 and the default, Percent is 1.
/// </summary>
public enum ModTypes
{
    Amount, 
    Percent
}
