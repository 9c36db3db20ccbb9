/*
 * Holds one part's static stats, read once from a row of a named data table through
 * GameDataCenter.Inst when the object is built. The entry key becomes the id, and each other field
 * comes from one column of that row, with integer columns and the class string given explicit
 * defaults of 0 and "". Subclasses pass the same three arguments to this constructor and then read
 * their own columns from the same row. After construction the values are only read or overwritten
 * through the properties.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BasePartData
{
    //From google refinery
    string id;
    PartTypes partTypes;
    string partClass;
    int integrity;
    int powergeneration;
    int powerconsumption;
    int sizex;
    int sizey;
    int explodeVFX;
    List<int> limitedSide;
    List<PartAndProjectileTag> tags;
    int damageNegation;
    int damageResistance;
    bool isPVPWhitelist;

    /// <summary>
    /// Id, PartClass and Tags expose no setter, so they change only when the object is rebuilt from
    /// the table.
    /// </summary>
    public string Id {  get {return id; } }
    public PartTypes PartType { get { return partTypes; } set { partTypes = value; } }
    public string PartClass { get { return partClass; } }
    public int Integrity { get { return integrity; } set { integrity = value; } }
    public int PowerGeneration { get { return powergeneration; } set { powergeneration = value; } }
    public int PowerConsumption { get { return powerconsumption; } set { powerconsumption = value; } }
    public int SizeX { get { return sizex; } set { sizex = value; } }
    public int SizeY { get { return sizey; } set { sizey = value; } }
    public int ExplodeVFX { get { return explodeVFX; } set { explodeVFX = value; } }
    public List<int> LimitedSide { get { return limitedSide; } set { limitedSide = value; } }
    /// <summary>
    /// Unlike the other stats this one has no backing field here and can only be set inside the
    /// class, which the constructor does.
    /// </summary>
    public float CrewRecoveryRate { get; private set; }

    public List<PartAndProjectileTag> Tags { get { return tags; } }
    public int DamageNegation { get { return damageNegation; } set { damageNegation = value; } }
    public int DamageResistance { get { return damageResistance; } set { damageResistance = value; } }
    public bool IsPVPWhitelist { get { return isPVPWhitelist; } set { isPVPWhitelist = value; } }

    public BasePartData(string refName, string entry, string tableName)
    {
        // The id is the entry key passed in, not a column value, so every lookup below uses the
        // same key.
        id = entry;
        // PartTypes has its own typed lookup instead of a string or int read.
        partTypes = GameDataCenter.Inst.GetPartTypes(refName, entry, tableName, "PartTypes");
        partClass = GameDataCenter.Inst.GetString(refName, entry, tableName, "Class", "");
        integrity = GameDataCenter.Inst.GetInt(refName, entry, tableName, "Integrity", 0);
        powergeneration = GameDataCenter.Inst.GetInt(refName, entry, tableName, "PowerGeneration", 0);
        powerconsumption = GameDataCenter.Inst.GetInt(refName, entry, tableName, "PowerConsumption", 0);
        sizex = GameDataCenter.Inst.GetInt(refName, entry, tableName, "SizeX", 0);
        sizey = GameDataCenter.Inst.GetInt(refName, entry, tableName, "SizeY", 0);
        explodeVFX = GameDataCenter.Inst.GetInt(refName, entry, tableName, "ExplodeVFX", 0);
        limitedSide = GameDataCenter.Inst.GetIntList(refName, entry, tableName, "LimitedSide");
		CrewRecoveryRate = GameDataCenter.Inst.GetFloat(refName, entry, tableName, "CrewRecoveryRate");
		tags = GameDataCenter.Inst.GetPartAndProjectileTagTypeList(refName, entry, tableName, "Tags");
		// The column read here is named "DamageResistant", not "DamageResistance", so the property
		// and column names differ.
		damageResistance = GameDataCenter.Inst.GetInt(refName, entry, tableName, "DamageResistant", 0);
		damageNegation = GameDataCenter.Inst.GetInt(refName, entry, tableName, "DamageNegation", 0);
        // The PVP flag is read from the "PVPWhitelist" column with no default argument passed.
        isPVPWhitelist = GameDataCenter.Inst.GetBool(refName, entry, tableName, "PVPWhitelist");
    }
}
