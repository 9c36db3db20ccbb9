/*
 * Refills the world map's quest tabs from the profile's world-map tracking list, after the quest
 * log manager has sorted that list.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldmapQuestLogGroup : MonoBehaviour
{
    [SerializeField]
    private WolrdmapQuestlogTab[] tabs;

    private List<QuestLogItemData> showingItems = new List<QuestLogItemData>();

    public void PopulateWorldmapQuestLog() {
        for (int i = 0; i < tabs.Length; i++) {
            tabs[i].ClearQuestData();
        }
        QuestLogManager.Inst.SortWorldmapTrackingItemList();
        // Shows up to six entries, one per tab by list position. Tabs past the end of the list, or
        // for IDs the quest log manager doesn't contain, stay hidden. Each shown entry is marked
        // as world-tracked.
        for (int i = 0; i < 6; i++) {
            if(i > PlayerManager.Inst.Profile.WorldmapTrackingItemIDList.Count - 1) {
                tabs[i].ClearQuestData();
            }
            else {
                
                if(QuestLogManager.Inst.ContainedItemID(PlayerManager.Inst.Profile.WorldmapTrackingItemIDList[i])) {
                    QuestLogManager.Inst.SetQuestLogItemWorldTrackStatus(PlayerManager.Inst.Profile.WorldmapTrackingItemIDList[i], true);
                    tabs[i].SetupQuestData(QuestLogManager.Inst.GetQuestlogItemData(PlayerManager.Inst.Profile.WorldmapTrackingItemIDList[i]));
                }
            }
        }
    }
}
