/*
 * Slot modes Flagship 0, FirstEscort 1, SecondEscort 2, None 3; the default is Flagship.
 */
using System;

[Serializable]
public enum ShipSelectedMode
{
    Flagship,
    FirstEscort,
    SecondEscort,
    None
}
