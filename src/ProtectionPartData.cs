/*
 * Stores a protection part's stats as a serializable record, loaded from GameDataCenter in the
 * constructor after the base data. Flags mark shield activation, explosion dampening and
 * penetration denial. Integers hold shield capacity, recharge rate, shield power modifier,
 * integrity regeneration, self-hardening and cargo space.
 */
using System;
using Databox;

[Serializable]
public class ProtectionPartData : BasePartData
{
    /// <summary>
    /// The three flags are read through GetBool, and every other field through GetInt.
    /// </summary>
    private bool isShieldActivate;
    private int shieldCapacity;
    private int rechargeRate;
    private int shieldPowerModifier;
    private int integrityRegenerationPerSecond;
    private bool explosionDampening;
    private bool denyPenetration;
    private int selfHardening;
    private int cargoSpace;

    /// <summary>
    /// All properties are read-write, so values loaded by the constructor can be replaced later by
    /// any caller.
    /// </summary>
    public bool IsShieldActivate { get { return isShieldActivate; } set { isShieldActivate = value; } }
    public int ShieldCapacity { get { return shieldCapacity; } set { shieldCapacity = value; } }
    public int RechargeRate { get { return rechargeRate; } set { rechargeRate = value; } }
    public int ShieldPowerModifier { get { return shieldPowerModifier; } set { shieldPowerModifier = value; } }
    public int IntegrityRegenerationPerSecond { get { return integrityRegenerationPerSecond; } set { integrityRegenerationPerSecond = value; } }
    public bool ExplosionDampening { get { return explosionDampening; } set { explosionDampening = value; } }
    public bool DenyPenetration { get { return denyPenetration; } set { denyPenetration = value; } }
    public int SelfHardening { get { return selfHardening; } set { selfHardening = value; } }
    public int CargoSpace { get { return cargoSpace; } set { cargoSpace = value; } }

    /// <summary>
    /// All nine fields come from the row that refName, entry and tableName select.
    /// IntegrityRegenerationPerSecond and CargoSpace use the same column keys as in the power plant
    /// and storage records.
    /// </summary>
    public ProtectionPartData(string refName, string entry, string tableName) : base(refName, entry, tableName)
    {
        isShieldActivate = GameDataCenter.Inst.GetBool(refName, entry, tableName, "IsShieldActivate");
        shieldCapacity = GameDataCenter.Inst.GetInt(refName, entry, tableName, "ShieldCapacity");
        rechargeRate = GameDataCenter.Inst.GetInt(refName, entry, tableName, "RechargeRate");
        shieldPowerModifier = GameDataCenter.Inst.GetInt(refName, entry, tableName, "ShieldPowerModifier");
        integrityRegenerationPerSecond = GameDataCenter.Inst.GetInt(refName, entry, tableName, "IntegrityRegenerationPerSecond");
        explosionDampening = GameDataCenter.Inst.GetBool(refName, entry, tableName, "ExplosionDampening");
        denyPenetration = GameDataCenter.Inst.GetBool(refName, entry, tableName, "DenyPenetration");
        selfHardening = GameDataCenter.Inst.GetInt(refName, entry, tableName, "SelfHardening");
        cargoSpace = GameDataCenter.Inst.GetInt(refName, entry, tableName, "CargoSpace");
    }
}
