/*
 * Reads one quest line's quests from a GameDataCenter table and caches each parsed Quest by its
 * index. The constructor loads the quest line's database and counts its quests through
 * QuestListDataManager. GetQuest then builds a Quest on first request from the row keyed by the
 * index's text. It parses alternating name/amount lists into dictionaries, converts officer IDs to
 * ints and fills guide-map fields with defaults when values are absent. Quest is a struct, so
 * callers receive copies, and changing one does not alter the cached entry.
 */
using System;
using System.Collections.Generic;

namespace QuestSystem
{
    public class QuestList
    {
        public struct Quest
        {
            public string QuestID { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public bool IsDeduct { get; set; }
            /// <summary>
            /// Left null when the Demands field is absent, whereas the reward collections always
            /// get an empty instance.
            /// </summary>
            public Dictionary<string,int> Demands { get; set; }
            public Dictionary<string, int> ItemRewards { get; set; }
            public List<string> AirshipRewards { get; set; }
            public List<int> OfficerRewards { get; set; }
            public AbstractLocationPoint.LocationType GuideLocation { get; set; }
            public int GuideLocationID { get; set; }
            public GuideMapIconType GuideMapIconID { get; set; }
            public WorldCoords GuideMapWorldCoord { get; set; }
            public int GuideMapRadius { get; set; }
            public int IconVisualID { get; set; }
            public string CompleteDialog { get; set; }
            public QuestProceedType ProceedType { get; set; }
        }

        private const string QUESTLIST_TABLE = "QuestList";

        private const string QUEST_ID_STRING = "QuestID";
        private const string NAME_STRING = "Name";
        private const string DESCRIPTION_STRING = "Description";
        private const string IS_DEDUCT_STRING = "IsDeduct";
        private const string DEMANDS_STRING = "Demands";
        private const string ITEM_REWARDS_STRING = "ItemRewards";
        private const string AIRSHIP_REWARDS_STRING = "AirshipRewards";
        private const string OFFICER_REWARDS_STRING = "OfficerRewards";
        private const string PROCEED_STRING = "ProceedType";
        private const string COMPLETE_DIALOG_STRING = "CompletedDialog";

        private Dictionary<int, Quest> questDicts;
        private string refName;
        private string questLineID;
        private int questCount;

        public string QuestLineID => questLineID;

        /// <summary>
        /// The refName argument is the database GetQuest reads from, while the constructor loads
        /// the one QuestListDataManager names for questLineID.
        /// </summary>
        public QuestList(string refName, string questLineID) {
            this.refName = refName;
            this.questLineID = questLineID;
            string questListByLocation = QuestListDataManager.Inst.GetRefName(questLineID);
            GameDataCenter.Inst.Load(questListByLocation);
            // Without a QuestList table the constructor returns here, leaving questDicts unset and
            // questCount at zero.
            if (!GameDataCenter.Inst.IsDatabaseContainTable(questListByLocation, QUESTLIST_TABLE)) { return; }
            questDicts = new Dictionary<int, Quest>();
            questCount = QuestListDataManager.Inst.GetAllQuest(questLineID).Count;
        }

        /// <summary>
        /// Cached quests are returned directly; otherwise the row is parsed once and stored under
        /// the same index.
        /// </summary>
        public Quest GetQuest(int index) {
            if (questDicts.ContainsKey(index)) {
                return questDicts[index];
            }

            Quest quest = new Quest();
            string indexString = index.ToString();
            quest.QuestID = GameDataCenter.Inst.GetString(refName, indexString, QUESTLIST_TABLE, QUEST_ID_STRING, "");
            quest.Name = GameDataCenter.Inst.GetString(refName, indexString, QUESTLIST_TABLE, NAME_STRING, "");
            quest.Description = GameDataCenter.Inst.GetString(refName, indexString, QUESTLIST_TABLE, DESCRIPTION_STRING, "");
            quest.IsDeduct = GameDataCenter.Inst.GetBool(refName, indexString, QUESTLIST_TABLE, IS_DEDUCT_STRING);
            
            Dictionary<string, int> demands = new Dictionary<string, int>();
            // The list alternates name and amount, so ["wood","3","iron","5"] becomes {wood:3,
            // iron:5}; a repeated name makes Dictionary.Add throw, and non-numeric amounts make
            // Convert.ToInt32 throw.
            List<string> rawDemands = GameDataCenter.Inst.GetStringList(refName, indexString, QUESTLIST_TABLE, DEMANDS_STRING);
            if (rawDemands != null) {
                for (int i = 0; i < rawDemands.Count; i += 2) {
                    string item = rawDemands[i];
                    int val = Convert.ToInt32(rawDemands[i + 1]);
                    demands.Add(item, val);
                }
                
                quest.Demands = demands;
            }

            // Parsed the same way as Demands, but assigned even when the field is missing, giving
            // an empty dictionary.
            Dictionary<string, int> rewards = new Dictionary<string, int>();
            List<string> rawRewards = GameDataCenter.Inst.GetStringList(refName, indexString, QUESTLIST_TABLE, ITEM_REWARDS_STRING);
            if (rawRewards != null) {
                for (int i = 0; i < rawRewards.Count; i += 2) {
                    string item = rawRewards[i];
                    int val = Convert.ToInt32(rawRewards[i + 1]);
                    rewards.Add(item, val);
                }
            }
            quest.ItemRewards = rewards;
            
            List<string> airshipRewards = new List<string>();
            List<string> rawAirshipRewards =
                GameDataCenter.Inst.GetStringList(refName, indexString, QUESTLIST_TABLE, AIRSHIP_REWARDS_STRING);
            if (rawAirshipRewards != null) {
                for (int i = 0; i < rawAirshipRewards.Count; i++) {
                    airshipRewards.Add(rawAirshipRewards[i]);
                }
            }

            quest.AirshipRewards = airshipRewards;
            
            List<int> officerRewards = new List<int>();
            List<string> rawOfficerRewards =
                GameDataCenter.Inst.GetStringList(refName, indexString, QUESTLIST_TABLE, OFFICER_REWARDS_STRING);
            if (rawOfficerRewards != null) {
                for (int i = 0; i < rawOfficerRewards.Count; i++) {
                    // Each entry must be numeric text, since Convert.ToInt32 throws on anything
                    // else.
                    int officerId = Convert.ToInt32(rawOfficerRewards[i]);
                    officerRewards.Add(officerId);
                }
            }

            quest.OfficerRewards = officerRewards;
            
            quest.GuideLocation=GameDataCenter.Inst.GetLocationType(refName,indexString,QUESTLIST_TABLE,"GuideLocation");
            // -1 marks a missing GuideLocationID, and GuideMapRadius below uses the same
            // convention.
            quest.GuideLocationID=GameDataCenter.Inst.GetInt(refName,indexString,QUESTLIST_TABLE,"GuideLocationID",-1);
            // Unknown or empty icon names map to MSQ; see GetMapIconEnumFromMapIconStringName.
            quest.GuideMapIconID = GetMapIconEnumFromMapIconStringName(GameDataCenter.Inst.GetString(refName, indexString, QUESTLIST_TABLE,"GuideMapIconID",""));
            
            // A missing coordinate falls back to a default WorldCoords value, so the field is
            // always set.
            WorldCoords? worldCoord = GameDataCenter.Inst.GetWorldCoords(refName,indexString,QUESTLIST_TABLE,"GuideMapWorldCoord");
            if (worldCoord!=null) {
                quest.GuideMapWorldCoord = (WorldCoords) worldCoord;
            }
            else {
                quest.GuideMapWorldCoord = new WorldCoords();
            }
            
            quest.GuideMapRadius = GameDataCenter.Inst.GetInt(refName,indexString,QUESTLIST_TABLE,"GuideMapRadius",-1);

            // A non-negative OfficerVisualID overrides the icon read above with OQ; for example, 4
            // gives OQ, while -1 (missing) keeps the parsed icon.
            quest.IconVisualID = GameDataCenter.Inst.GetInt(refName, indexString, QUESTLIST_TABLE, "OfficerVisualID", -1);
            if (quest.IconVisualID > -1) {
                quest.GuideMapIconID = GuideMapIconType.OQ;
            }
            

            quest.ProceedType =GameDataCenter.Inst.GetQuestProceedType(refName,indexString,QUESTLIST_TABLE, PROCEED_STRING);

            quest.CompleteDialog = GameDataCenter.Inst.GetString(refName, indexString, QUESTLIST_TABLE, COMPLETE_DIALOG_STRING, "");
            
            // Caching happens only after every field is read, so a parse exception leaves nothing
            // stored for this index.
            questDicts.Add(index, quest);
            
            return quest;
        }

        /// <summary>
        /// The count from QuestListDataManager taken at construction, independent of how many
        /// quests have been parsed.
        /// </summary>
        public int QuestCount() => questCount;

        /// <summary>
        /// Matching is exact and case-sensitive; null, empty or unrecognized names all yield MSQ.
        /// </summary>
        public static GuideMapIconType  GetMapIconEnumFromMapIconStringName(string iconID) {
            if (string.IsNullOrEmpty(iconID)) { return GuideMapIconType.MSQ; }
            switch (iconID) {
                case "MSQ" : return GuideMapIconType.MSQ;
                case "AQ" : return GuideMapIconType.AQ;
                case "OQ" : return GuideMapIconType.OQ;
                case "SQ" : return GuideMapIconType.SQ;
                case "SAQ" : return GuideMapIconType.SAQ;
                case "HTQP" : return GuideMapIconType.HTQP;
                case "HTQ" : return GuideMapIconType.HTQ;
                case "LOQ" : return GuideMapIconType.LOQ;
                case "GQ" : return GuideMapIconType.GQ;
                case "GAQ" : return GuideMapIconType.GAQ;
            }
            return GuideMapIconType.MSQ;
        }

        public enum TurnInLocationTypes {
            None,
            Port,
            Officer
        }
    }
}
