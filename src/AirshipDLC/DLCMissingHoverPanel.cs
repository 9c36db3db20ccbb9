/*
 * Tooltip listing the DLC that own any of a given set of item keys. SetupMissingDLC matches each
 * DLC in DLCManager.Inst.DLCList against DLCDataManager's item lists. It then hides every child of
 * the container. Existing children from the second one onward are reused, and new copies are
 * instantiated when the container runs out. SetRenderPanel only toggles the tooltip's visibility.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AirshipDLC
{
    public class DLCMissingHoverPanel : MonoBehaviour
    {
        [SerializeField] private DelayedTooltip tooltip;
        [SerializeField] private DLCDetailPanel dlcMissingTemplate;
        [SerializeField] private Transform dlcMissingContainer;

        private List<DLCManager.DLCDetail> missingDLCList;


        public void SetRenderPanel(bool active)
        {
            tooltip.SetRender(active);
        }

        public void SetupMissingDLC(List<string> missingItems)
        {
            missingDLCList = new List<DLCManager.DLCDetail>();

            var dlcList = DLCManager.Inst.DLCList;
            foreach ( var item in dlcList)
            {
                // A DLC already recorded is not checked again.
                if (missingDLCList.Contains(item))
                {
                    continue;
                }

                List<string> allItems = DLCDataManager.Inst.GetDLCItemListByID(item.AppId.ToString());
                foreach (var missingItem in missingItems)
                {
                    // One matching item is enough to list the DLC; the break stops further checks
                    // for it.
                    if (allItems.Contains(missingItem))
                    {
                        missingDLCList.Add(item);
                        break;
                    }
                }
            }

            HideAllDLC();

            Transform container = dlcMissingContainer.transform;
            // Counting starts at 1, so child 0 of the container is never reused here. Entry k goes
            // to child k, or to a new instance once k reaches childCount; a new instance is
            // appended as the last child.
            for (int i = 1; i <= missingDLCList.Count; ++i)
            {
                var dlc = (i < container.childCount) ? container.GetChild(i).GetComponent<DLCDetailPanel>() : Instantiate(dlcMissingTemplate, container);
                var dlcDetail = missingDLCList[i - 1];
                dlc.gameObject.SetActive(true);

                dlc.SetDLCNameByAppId(dlcDetail.AppId);
                dlc.SetDLCSprite(IconSpriteManager.Inst.GetDLCSprite(dlcDetail.AppId.ToString()));
            }
        }

        public void HideAllDLC()
        {
            Transform container = dlcMissingContainer.transform;
            var childCount = container.childCount;
            for (int i = 0; i < childCount; ++i)
            {
                var child = container.GetChild(i);
                // Every active child is deactivated, including child 0, which SetupMissingDLC then
                // does not reactivate.
                if (child.gameObject.activeInHierarchy)
                {
                    child.gameObject.SetActive(false);
                }
            }
        }
    }
}
