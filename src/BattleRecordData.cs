/*
 * Plain data record for one ship's battle outcome: damage, ammo and material use, crew counts,
 * capture percentage and end state.
 */
using UnityEngine;

public class BattleRecordData
{
    public int damageDealt;
    public int damageRecieved;

    public int ammoUsed;
    public int materialUsed;

    public int crewOnStart;
    public int crewOnEnd;
    public int crewCapacity;

    public int shipID;
    public bool isCapsized;

    public int capturedPercent;
    public BattleResultShipState shipState;
    public bool isOutOfReach;
}
