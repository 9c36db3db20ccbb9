/// <summary>
/// unknow sits last, after X, so it compares above every numbered quality.
/// </summary>
public enum ItemQuality
{
    I,
    II,
    III,
    IV,
    V,
    VI,
    VII,
    VIII,
    IX,
    X,
    unknow
}
