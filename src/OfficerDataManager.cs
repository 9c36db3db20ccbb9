/*
 * Serves officer definitions from the "officer_detail" database, keyed by officer ID in the
 * OfficersData table. Awake publishes Inst, loads the database and fills officersDataList with one
 * OfficersData per entry, holding only its ID. Simple getters read one column each, the skill
 * getters pick one of ten per-level columns by level, and two getters parse encoded string lists
 * into chapter and promotion-requirement records. Every getter turns the integer ID into the key
 * with ToString and needs Awake to have run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OfficerDataManager : MonoBehaviour
{
    #region Singleton
    public static OfficerDataManager Inst;

    /// <summary>
    /// GameDataCenter.Inst must already exist when Unity runs this Awake. The field initializers
    /// below have run by then, so refName is already set.
    /// </summary>
    private void Awake()
    {
        Inst = this;
        GameDataCenter.Inst.Load(refName);

        officersDataList = new List<OfficersData>();
        foreach (var id in GetOfficeridList())
        {
            OfficersData data = new OfficersData();
            // Entry IDs must be integer strings; a non-numeric one makes int.Parse throw
            // FormatException and ends Awake with the list partly built. IDs with leading zeros,
            // like "007", become 7 and are later looked up as "7".
            data.ID = int.Parse(id);
            officersDataList.Add(data);
        }
    }

    #endregion

    private readonly string refName = "officer_detail";
    private string tableName = "OfficersData";
    private string titleValueName = "Title";
    private string genderValueName = "Gender";
    private string nameValueName = "Name";
    private string middleNameValueName = "MiddleName";
    private string surnameValueName = "Surname";
    private string fullNameValueName = "Full Name";
    private string aliasValueName = "Alias";
    private string officerTypesValueName = "OfficerTypes";
    private string upgradeToIDValueName = "UpgradeToID";
    private string visualIDValueName = "VisualID";
    private string voiceActorValueName = "VoiceActor";
    private string shortDescriptionValueName = "ShortDescription";
    private string longDescriptionValueName = "LongDescription";
    private string a1ValueName = "A1";
    private string a2ValueName = "A2";
    private string a3ValueName = "A3";
    private string a4ValueName = "A4";
    private string a5ValueName = "A5";
    private string a6ValueName = "A6";
    private string a7ValueName = "A7";
    private string a8ValueName = "A8";
    private string a9ValueName = "A9";
    private string a10ValueName = "A10";
    private string p1ValueName = "P1";
    private string p2ValueName = "P2";
    private string p3ValueName = "P3";
    private string p4ValueName = "P4";
    private string p5ValueName = "P5";
    private string p6ValueName = "P6";
    private string p7ValueName = "P7";
    private string p8ValueName = "P8";
    private string p9ValueName = "P9";
    private string p10ValueName = "P10";
    private string questLineIDValueName = "QuestLineID";
    private string speakerIDValueName = "SpeakerID";
    /// <summary>
    /// Despite the field's name, this holds the ChapterDatas column, whose values
    /// GetChapterItemsByID parses.
    /// </summary>
    private string ChapItemIDsValueName = "ChapterDatas";
    private string PromoteRequirementsValueName = "PromoteRequirements";

    /// <summary>
    /// Holds one OfficersData per table entry, in entry-list order. This class sets only ID on each
    /// one.
    /// </summary>
    public List<OfficersData> officersDataList;

    public ICollection<string> GetOfficeridList()
    {
        return GameDataCenter.Inst.GetEntryList(refName, tableName);
    }

    /// <summary>
    /// Each simple getter reads one column of the entry keyed by officerid.ToString(), passing ""
    /// or 0 as the last argument according to the column's type.
    /// </summary>
    public string GetTitleByID(int officerid)
    {
        return GameDataCenter.Inst.GetString(refName, officerid.ToString(), tableName, titleValueName, "");
    }
    public string GetGenderByID(int officerid)
    {
        return GameDataCenter.Inst.GetString(refName, officerid.ToString(), tableName, genderValueName, "");
    }
    public string GetNameByID(int officerid)
    {
        return GameDataCenter.Inst.GetString(refName, officerid.ToString(), tableName, nameValueName, "");
    }
    public string GetMiddleNameByID(int officerid)
    {
        return GameDataCenter.Inst.GetString(refName, officerid.ToString(), tableName, middleNameValueName, "");
    }
    public string GetSurnameByID(int officerid)
    {
        return GameDataCenter.Inst.GetString(refName, officerid.ToString(), tableName, surnameValueName, "");
    }
    public string GetFullNameByID(int officerid)
    {
        return GameDataCenter.Inst.GetString(refName, officerid.ToString(), tableName, fullNameValueName, "");
    }
    public string GetAliasByID(int officerid)
    {
        return GameDataCenter.Inst.GetString(refName, officerid.ToString(), tableName, aliasValueName, "");
    }
    public OfficerTypes GetOfficerTypesByID(int officerid)
    {
        return GameDataCenter.Inst.GetOfficerTypes(refName, officerid.ToString(), tableName, officerTypesValueName);
    }
    public int GetUpgradeToIDByID(int officerid)
    {
        return GameDataCenter.Inst.GetInt(refName, officerid.ToString(), tableName, upgradeToIDValueName, 0);
    }
    public int GetVisualIDByID(int officerid)
    {
        return GameDataCenter.Inst.GetInt(refName, officerid.ToString(), tableName, visualIDValueName, 0);
    }
    public int GetVoiceActorByID(int officerid)
    {
        return GameDataCenter.Inst.GetInt(refName, officerid.ToString(), tableName, voiceActorValueName, 0);
    }
    public string GetShortDescriptionByID(int officerid)
    {
        return GameDataCenter.Inst.GetString(refName, officerid.ToString(), tableName, shortDescriptionValueName, "");
    }
    public string GetLongDescriptionByID(int officerid)
    {
        return GameDataCenter.Inst.GetString(refName, officerid.ToString(), tableName, longDescriptionValueName, "");
    }
    /// <summary>
    /// Maps levels 1 to 10 onto columns A1 to A10, so level 3 reads "A3". Any other level,
    /// including 0 and 11, returns a new empty list without touching the database.
    /// </summary>
    public List<int> GetActiveSkillIDByIDFromLevel(int officerid, int level)
    {
        switch (level)
        {
            case 1: return GameDataCenter.Inst.GetIntList(refName, officerid.ToString(), tableName, a1ValueName);
            case 2: return GameDataCenter.Inst.GetIntList(refName, officerid.ToString(), tableName, a2ValueName);
            case 3: return GameDataCenter.Inst.GetIntList(refName, officerid.ToString(), tableName, a3ValueName);
            case 4: return GameDataCenter.Inst.GetIntList(refName, officerid.ToString(), tableName, a4ValueName);
            case 5: return GameDataCenter.Inst.GetIntList(refName, officerid.ToString(), tableName, a5ValueName);
            case 6: return GameDataCenter.Inst.GetIntList(refName, officerid.ToString(), tableName, a6ValueName);
            case 7: return GameDataCenter.Inst.GetIntList(refName, officerid.ToString(), tableName, a7ValueName);
            case 8: return GameDataCenter.Inst.GetIntList(refName, officerid.ToString(), tableName, a8ValueName);
            case 9: return GameDataCenter.Inst.GetIntList(refName, officerid.ToString(), tableName, a9ValueName);
            case 10: return GameDataCenter.Inst.GetIntList(refName, officerid.ToString(), tableName, a10ValueName);
            default : return new List<int>();
        }
    }
    /// <summary>
    /// Uses the same mapping for passive skills over P1 to P10: level 10 reads "P10", and a level
    /// outside 1 to 10 gives a new empty list.
    /// </summary>
    public List<int> GetPassiveSkillIDByIDFromLevel(int officerid, int level)
    {
        switch (level)
        {
            case 1: return GameDataCenter.Inst.GetIntList(refName, officerid.ToString(), tableName, p1ValueName);
            case 2: return GameDataCenter.Inst.GetIntList(refName, officerid.ToString(), tableName, p2ValueName);
            case 3: return GameDataCenter.Inst.GetIntList(refName, officerid.ToString(), tableName, p3ValueName);
            case 4: return GameDataCenter.Inst.GetIntList(refName, officerid.ToString(), tableName, p4ValueName);
            case 5: return GameDataCenter.Inst.GetIntList(refName, officerid.ToString(), tableName, p5ValueName);
            case 6: return GameDataCenter.Inst.GetIntList(refName, officerid.ToString(), tableName, p6ValueName);
            case 7: return GameDataCenter.Inst.GetIntList(refName, officerid.ToString(), tableName, p7ValueName);
            case 8: return GameDataCenter.Inst.GetIntList(refName, officerid.ToString(), tableName, p8ValueName);
            case 9: return GameDataCenter.Inst.GetIntList(refName, officerid.ToString(), tableName, p9ValueName);
            case 10: return GameDataCenter.Inst.GetIntList(refName, officerid.ToString(), tableName, p10ValueName);
            default: return new List<int>();
        }
    }
    public string GetQuestLineIDByID(int officerid)
    {
        return GameDataCenter.Inst.GetString(refName, officerid.ToString(), tableName, questLineIDValueName, "");
    }
    public string GetSpeakerIDByID(int officerid)
    {
        return GameDataCenter.Inst.GetString(refName, officerid.ToString(), tableName, speakerIDValueName, "");
    }

    /// <summary>
    /// Reads ChapterDatas as a string list and hands it to ProcessedToChapterData, so a malformed
    /// element throws here instead of being skipped.
    /// </summary>
    public List<OfficerChapterData> GetChapterItemsByID(int officerid)
    {
        List<string> tmp = GameDataCenter.Inst.GetStringList(refName, officerid.ToString(), tableName, ChapItemIDsValueName);
        return ProcessedToChapterData(tmp);
    }

    public List<OfficerPromoteRequirement> GetPromoteRequirementDataByID(int officerid)
    {
        List<string> tmp = GameDataCenter.Inst.GetStringList(refName, officerid.ToString(), tableName, PromoteRequirementsValueName);
        return ProcessToPromoteRequirementData(tmp);
    }

    /// <summary>
    /// Each element has the form "itemId:header|chapter", so "501:H1|C1" gives ItemId "501",
    /// HeaderLocalID "H1" and ChapterLocalID "C1". Parts beyond the second ':' or '|' are ignored.
    /// An element lacking either separator throws IndexOutOfRangeException. Output order follows
    /// input order.
    /// </summary>
    List<OfficerChapterData> ProcessedToChapterData(List<string> data)
    {
        List<OfficerChapterData> tmp = new List<OfficerChapterData>();

        for(int i = 0; i < data.Count; i++)
        {
            OfficerChapterData cur = new OfficerChapterData();
            string[] curData = data[i].Split(':');

            cur.ItemId = curData[0];

            string[] ItemChapter = curData[1].Split('|');
            cur.HeaderLocalID = ItemChapter[0];
            cur.ChapterLocalID = ItemChapter[1];

            tmp.Add(cur);
        }

        return tmp;
    }

    /// <summary>
    /// Each element has the form "level-item:count|item:count", so "2-101:3|102:1" gives Level 2,
    /// ItemIDs ["101","102"] and ItemAmount [3,1]. Both lists are filled in the same loop, so they
    /// always have equal length and index i of one belongs to index i of the other.
    /// </summary>
    List<OfficerPromoteRequirement> ProcessToPromoteRequirementData(List<string> data)
    {
        List<OfficerPromoteRequirement> tmp = new List<OfficerPromoteRequirement>();

        for(int i = 0; i < data.Count; i++)
        {
            OfficerPromoteRequirement cur = new OfficerPromoteRequirement();
            // Only the first two '-' parts are used, so the item part must not contain '-'.
            string[] currData = data[i].Split('-');
            // A level or count that is not an integer makes int.Parse throw FormatException, which
            // aborts the whole list rather than just one element.
            cur.Level = int.Parse(currData[0]);
            string[] itemData = currData[1].Split('|');

            List<string> itemsId = new List<string>();
            List<int> numsOfItem = new List<int>();

            for (int j = 0; j < itemData.Length; j++)
            {
                string[] item = itemData[j].Split(':');
                itemsId.Add(item[0]);
                numsOfItem.Add(int.Parse(item[1]));
            }

            cur.ItemIDs = itemsId;
            cur.ItemAmount = numsOfItem;
            tmp.Add(cur);
        }

        return tmp;
    }
}
