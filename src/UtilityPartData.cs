/*
 * Stores a utility part's morale bonus number and two strings, travel bonus and visual, as a
 * serializable record loaded from GameDataCenter after the base constructor.
 */
using System;
using Databox;

[Serializable]
public class UtilityPartData : BasePartData
{
    private int moralebonus;
    private string travelbonus;
    private string visual;

    public int Moralebonus { get { return moralebonus; } set { moralebonus = value; } } 
    public string Travelbonus { get { return travelbonus; } set { travelbonus = value; } }
    public string Visual { get { return visual; } set { visual = value; } }

    public UtilityPartData(string refName, string entry, string tableName) : base(refName, entry, tableName)
    {   
        // The field and property names spell bonus in lower case, while the column keys are
        // MoraleBonus and TravelBonus.
        moralebonus = GameDataCenter.Inst.GetInt(refName, entry, tableName, "MoraleBonus");
        travelbonus = GameDataCenter.Inst.GetString(refName, entry, tableName, "TravelBonus");
        visual = GameDataCenter.Inst.GetString(refName, entry, tableName, "Visual");
    }
}
