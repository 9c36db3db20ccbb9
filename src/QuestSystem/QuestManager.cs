/*
 * Serves quest-line metadata from the "quest" database and hands out one QuestList per quest-line
 * ID. Start creates the cache and loads the database, so lookups must happen after Start.
 * GetQuestListByID builds a QuestList on first request and reuses it afterwards. The remaining
 * getters read single fields from the QuestData table, with defaults of "" or 0 when absent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuestSystem
{
    public class QuestManager : MonoBehaviour
    {
        private readonly string refName = "quest";

        private const string QUEST_EMPTY_STRING = "QuestEmpty";
        private const string QUEST_DATA_STRING = "QuestData";
        private const string IS_MISSION_STRING = "IsMission";
        private const string QUEST_OWNER_STRING = "QuestOwner";
        private const string REPEATING_POINT_STRING = "RepeatingPoint";
        private const string COUNTDOWN_TIME_STRING = "CountDownTime";
        private const string IS_IMPORTANT_STRING = "ImportantQuest";
        
        public static QuestManager Inst;

        private Dictionary<string, QuestList> questListData;

        private void Awake() {
            // Only the first instance to wake registers; later ones leave Inst unchanged.
            if (Inst == null) Inst = this;
        }

        private void Start() {
            questListData = new Dictionary<string, QuestList>();
            GameDataCenter.Inst.Load(refName);
        }

        public QuestList GetQuestListByID(string questLineID) {
            if (!questListData.ContainsKey(questLineID)) {
                if (LoadQuestListData(questLineID)) {
                    return questListData[questLineID];
                }
            }
            else {
                return questListData[questLineID];
            }

            return null;
        }
        
        public string GetQuestEmpty(string questLineID) {
            return GameDataCenter.Inst.GetString(refName, questLineID, QUEST_DATA_STRING, QUEST_EMPTY_STRING, "");
        }

        public bool IsQuestMission(string questLineID) {
            return GameDataCenter.Inst.GetBool(refName, questLineID, QUEST_DATA_STRING, IS_MISSION_STRING);
        }

        public bool IsQuestImportant(string questLineID) {
            // A quest line counts as important when the ImportantQuest value is absent; otherwise
            // the stored bool decides.
            return !GameDataCenter.Inst.IsDatabaseContainValue(refName, questLineID, QUEST_DATA_STRING, IS_IMPORTANT_STRING) || GameDataCenter.Inst.GetBool(refName, questLineID, QUEST_DATA_STRING, IS_IMPORTANT_STRING);
        }

        public int GetQuestOwner(string questLineID) {
            return GameDataCenter.Inst.GetInt(refName, questLineID, QUEST_DATA_STRING, QUEST_OWNER_STRING, 0);
        }

        public int GetRepeatingPoint(string questLineID) {
            return GameDataCenter.Inst.GetInt(refName, questLineID, QUEST_DATA_STRING, REPEATING_POINT_STRING, 0);
        }

        public int GetCountdownTime(string questLineID) {
            return GameDataCenter.Inst.GetInt(refName, questLineID, QUEST_DATA_STRING, COUNTDOWN_TIME_STRING, 0);
        }

        /// <summary>
        /// Passes QuestListDataManager's database name as the QuestList's refName, the same
        /// database its constructor loads, and returns false only when the ID is already cached.
        /// </summary>
        private bool LoadQuestListData(string questLineID) {
            if (!questListData.ContainsKey(questLineID)) {
                QuestList questList =
                    new QuestList(QuestListDataManager.Inst.GetRefName(questLineID), questLineID);

                questListData.Add(questLineID, questList);
                return true;
            }

            return false;
        }

    }
}
