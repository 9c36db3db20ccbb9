/*
 * Maps a quest-line ID to a database named "questlist:<id>" and lists the entries in that
 * database's QuestList table. Its Awake only sets the static instance and loads no database.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestListDataManager : MonoBehaviour
{
    public static QuestListDataManager Inst;

    private readonly string refNamePrefix = "questlist";
    private const string QUESTLIST_TABLE = "QuestList";

    private void Awake()
    {
        Inst = this;
    }

    //Quest List
    //Quest Line List
    public string GetRefName(string questLineID)
    {
        // For example, quest line "main" maps to the name "questlist:main".
        return refNamePrefix + ":" + questLineID;
    }

    public ICollection<string> GetAllQuest(string questLineID)
    {
        return GameDataCenter.Inst.GetEntryList(GetRefName(questLineID), QUESTLIST_TABLE);
    }
}
