/*
 * Fills one level's row of the officer career skill tree with active and passive skill icons, and
 * draws connector lines back to the row where the same skill icon last appeared. Rows share two
 * dictionaries owned by the career tab, keyed by icon name. Each entry holds the skill ID, its
 * column (SlotIndex), the level that last placed it (TrayIndex) and a line object. Each row reads
 * the entries left by lower levels and rewrites them, so rows must be set up in ascending level
 * order. SetLineObjPrefab must run before SetupSkillTray, because setup needs the prefab and the
 * tab it stores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization.Settings;
using TMPro;
public class OfficerCareerSkillTray : MonoBehaviour
{
    [Header("IDs")]
    [SerializeField] private List<int> allActiveSkillIds = new List<int>();
    [SerializeField] private List<int> allPassiveSkillIds = new List<int>();
    [SerializeField] private List<ActiveSkillsData> debugActiveSkills = new List<ActiveSkillsData>();
    [SerializeField] private List<PassiveSkillsData> debugPassiveSkills = new List<PassiveSkillsData>();
    [SerializeField] private TextMeshProUGUI lvTxt;
    [SerializeField] private SkillLevelIcon[] activeSkillIcons;
    [SerializeField] private SkillLevelIcon[] passiveSkillIcons;
    /// <summary>
    /// Per-row flags for which icon columns this row has filled. SetupSkillTray reallocates both
    /// arrays to the icon array lengths, so every flag starts false on each setup.
    /// </summary>
    [SerializeField] private bool[] activeOccupiedSlot;
    [SerializeField] private bool[] passiveOccupiedSlot;
    [SerializeField] private Transform[] activeLinePoses;
    [SerializeField] private Transform[] passiveLinePoses;
    /// <summary>
    /// Lines this row instantiated, including ones parented under another row's anchor.
    /// ClearAllLines destroys them on the next setup.
    /// </summary>
    [SerializeField] private List<GameObject> spawnedLines = new List<GameObject>();
    private OfficersData officersData;
    private int level;
    private bool isUnlocked;
    private GameObject linePrefab;
    private OfficerCareerTab careerTab;

    /// <summary>
    /// Stores the line prefab and the owning tab. Slot lookup and line creation both depend on
    /// them, so this must run before any SetupSkillTray call.
    /// </summary>
    public void SetLineObjPrefab(GameObject linePref, OfficerCareerTab tab)
    {
        linePrefab = linePref;
        careerTab = tab;
    }

    public void SetupSkillTray(int level, OfficersData data, bool unlocked,Dictionary<string,Hashtable> activeDict,Dictionary<string,Hashtable> passiveDict)
    {

        // Old icons and lines are removed first, so a setup for another officer starts from an
        // empty row.
        ResetAllIcons();
        ClearAllLines();
        officersData = data;
        this.level = level;
        isUnlocked = unlocked;
        lvTxt.SetText($"{LocalizationManager.Inst.GetLocalizedValue("officer_attribute_lv")} {level}");
        // Fresh arrays sized to the icon arrays clear the occupied flags before the slot search
        // below reads them.
        passiveOccupiedSlot = new bool[passiveSkillIcons.Length];
        activeOccupiedSlot = new bool[activeSkillIcons.Length];
        allActiveSkillIds = officersData.GetActiveSkillIDFromLevel(level);
        allPassiveSkillIds = officersData.GetPassiveSkillIDFromLevel(level);
        SetupActiveSkillIcons(activeDict);
        SetupPassiveSkillIcons(passiveDict);
        // Runs after icon setup, so the alpha change applies to the colors the icons hold at that
        // point.
        SetIconsColor();    
    }

    /// <summary>
    /// For each active skill at this level, either assigns a new column when its icon name is not
    /// yet registered, or reuses the column stored in the shared entry, so the same skill stays in
    /// one column across rows. On unlocked rows it also draws a line from the row that last held
    /// the skill down to this one.
    /// </summary>
    private void SetupActiveSkillIcons(Dictionary<string, Hashtable> slotDict)
    {
        for (int index = 0; index < allActiveSkillIds.Count; index++)
        {
            ActiveSkillsData newSkill = OfficerSkillManager.Inst.GetActiveSkill(allActiveSkillIds[index]);
            debugActiveSkills.Add(newSkill);
            string iconName = newSkill.Icon;
            // The icon name, not the skill ID, is the key, so different skill IDs that share an
            // icon count as one skill and share a column.
            if (!slotDict.ContainsKey(iconName))
            {
                // Picks the first column that is free in this row and not taken by any registered
                // skill, or 0 if none is free.
                int slotIndex = GetTheLowestActiveAvailableSlotIndex();
                if (activeSkillIcons.Length > 0 && allActiveSkillIds.Count > index)
                {
                    OfficerSkillManager.Inst.SetupActiveSkillIcons(activeSkillIcons[slotIndex], allActiveSkillIds[index], true);
                    activeOccupiedSlot[slotIndex] = true;
                }

                // The new entry records this level as TrayIndex, so a later row knows where its
                // line must start.
                Hashtable newSkillDict = new Hashtable {
                    { "SkillID", allActiveSkillIds[index] },
                    { "SlotIndex", slotIndex },
                    { "TrayIndex", level },
                    { "LineObj", null }
                };
                slotDict.Add(iconName, newSkillDict);
            }
            else
            {
                // The icon is already registered by a lower row, so the stored column is reused.
                Hashtable foundDict = slotDict[iconName];

                int slotIndex = (int)foundDict["SlotIndex"];
                if (activeSkillIcons.Length > 0 && allActiveSkillIds.Count > index)
                {
                    OfficerSkillManager.Inst.SetupActiveSkillIcons(activeSkillIcons[slotIndex], allActiveSkillIds[index], true);
                    activeOccupiedSlot[slotIndex] = true;
                    // Locked rows draw no line and leave TrayIndex unchanged.
                    if (isUnlocked)
                    {
                        GameObject foundLineObj = (GameObject)foundDict["LineObj"];
                        if (foundLineObj != null)
                        {
                            // TrayIndex holds a 1-based level, while the tab's tray array is
                            // 0-based. For example, a skill last placed at level 2 lives in tray
                            // index 1.
                            int oldTrayIndex = (int)foundDict["TrayIndex"] - 1;
                            Transform parentTransform = careerTab.GetTrayByIndex(oldTrayIndex).GetActiveLineTransformByIndex(slotIndex);
                            // The stored line is sized to span from its row to this one and then
                            // shown. A new hidden line is created at the same anchor and stored
                            // for the next row to resize.
                            CloseLine(foundLineObj, iconName, oldTrayIndex + 1);
                            foundLineObj = OpenLine(true,parentTransform, iconName);
                            foundDict["LineObj"] = foundLineObj;
                        }
                        else
                        {
                            int oldTrayIndex = (int)foundDict["TrayIndex"] - 1;
                            if(oldTrayIndex != level)
                            {
                                Transform parentTransform = careerTab.GetTrayByIndex(oldTrayIndex).GetActiveLineTransformByIndex(slotIndex);
                                // A line is created under the earlier row's anchor for this column
                                // and is immediately sized and shown; the entry keeps no reference
                                // to it.
                                foundLineObj = OpenLine(false, parentTransform, iconName);
                                CloseLine(foundLineObj, iconName, oldTrayIndex + 1);
                                foundDict["LineObj"] = null;
                            }    
                        }
                        // This row becomes the start point for the next row that shows the same
                        // skill.
                        foundDict["TrayIndex"] = level;
                        slotDict[iconName] = foundDict;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same placement and line logic as the active version, applied to passive skills, the passive
    /// dictionary and the passive line anchors.
    /// </summary>
    private void SetupPassiveSkillIcons(Dictionary<string,Hashtable> slotDict)
    {
        for (int index = 0; index < allPassiveSkillIds.Count; index++)
        {
            PassiveSkillsData newSkill = OfficerSkillManager.Inst.GetPassiveSkill(allPassiveSkillIds[index]);
            debugPassiveSkills.Add(newSkill);
            string iconName = newSkill.Icon;
            if (!slotDict.ContainsKey(iconName))
            {
                int slotIndex = GetTheLowestPassiveAvailableSlotIndex();
                if (passiveSkillIcons.Length > 0 && allPassiveSkillIds.Count > index)
                {
                    OfficerSkillManager.Inst.SetupPassiveSkillIcons(passiveSkillIcons[slotIndex], allPassiveSkillIds[index], true);
                    passiveOccupiedSlot[slotIndex] = true;
                }
                Hashtable newSkillDict = new Hashtable {
                    { "SkillID", allPassiveSkillIds[index] },
                    { "SlotIndex", slotIndex },
                    { "TrayIndex",level },
                    { "LineObj", null }
                };
                slotDict.Add(iconName, newSkillDict);

            }
            else 
            {
                Hashtable foundDict = slotDict[iconName];

                int slotIndex = (int)foundDict["SlotIndex"];
                if (passiveSkillIcons.Length > 0 && allPassiveSkillIds.Count > index)
                {
                    OfficerSkillManager.Inst.SetupPassiveSkillIcons(passiveSkillIcons[slotIndex], allPassiveSkillIds[index], true);
                    passiveOccupiedSlot[slotIndex] = true;
                    if (isUnlocked)
                    {
                        GameObject foundLineObj = (GameObject)foundDict["LineObj"];
                        if (foundLineObj != null)
                        {
                            int oldTrayIndex =(int)foundDict["TrayIndex"] - 1;
                            // Passive lines start from the earlier row's passive anchor in the
                            // same column.
                            Transform parentTransform = careerTab.GetTrayByIndex(oldTrayIndex).GetPassiveLineTransformByIndex(slotIndex);
                            CloseLine(foundLineObj, iconName, oldTrayIndex + 1);
                            foundLineObj = OpenLine(true, parentTransform, iconName);
                            foundDict["LineObj"] = foundLineObj;
                        }
                        else
                        {
                            int oldTrayIndex = (int)foundDict["TrayIndex"] - 1;
                            if (oldTrayIndex != level)
                            {
                                Transform parentTransform = careerTab.GetTrayByIndex(oldTrayIndex).GetPassiveLineTransformByIndex(slotIndex);
                                foundLineObj = OpenLine(false, parentTransform, iconName);
                                CloseLine(foundLineObj, iconName, oldTrayIndex + 1);
                                foundDict["LineObj"] = null;
                            }
                        }
                        foundDict["TrayIndex"] = level;
                        slotDict[iconName] = foundDict;
                    }
                }
            }
            
        }
    }

    /// <summary>
    /// Instantiates the line prefab at the given anchor with zero local offset and keeps it hidden;
    /// CloseLine shows it once its height is set. The line is tracked in this row's list even when
    /// the anchor belongs to another row, so this row destroys it on its next setup.
    /// </summary>
    private GameObject OpenLine(bool foundLineObj,Transform parent, string name)
    {
        GameObject newLineObj = Instantiate(linePrefab, parent);
        newLineObj.transform.localPosition = Vector3.zero;
        newLineObj.SetActive(false);
        spawnedLines.Add(newLineObj);
        return newLineObj;
    }

    /// <summary>
    /// Sets the line's height from the level gap between the given earlier level and this row's
    /// level, then shows the line.
    /// </summary>
    private void CloseLine(GameObject openedLine, string name,int level)
    {
        if(openedLine != null)
        {
            RectTransform lineObjTransform = openedLine.GetComponent<RectTransform>();
            int i = this.level - level;
            float linePassiveSlotHeightOffset = 28;
            // Each level step adds 103 + 28 = 131 units. A skill last shown at level 2 and again
            // at level 5 gives i = 3 and a height of 393, and the width is kept.
            lineObjTransform.sizeDelta = new Vector2(lineObjTransform.sizeDelta.x, (103 + linePassiveSlotHeightOffset) * i);
   
            openedLine.SetActive(true);
        }
        
    }
    
    /// <summary>
    /// Scans columns in order. A column qualifies only if this row has not filled it and no entry
    /// in the tab's active dictionary uses it, so each distinct icon keeps its own column across
    /// all rows. When every column is taken it returns 0, and the skill is drawn in column 0.
    /// </summary>
    private int GetTheLowestActiveAvailableSlotIndex()
    {
        for (int index = 0; index < activeOccupiedSlot.Length; index++)
        {
            if (!activeOccupiedSlot[index] && !careerTab.IsAlreadyRegisteredSlotInDict(index, true))
            {
                return index;
            }
        }

        return 0;
    }

    /// <summary>
    /// Passive counterpart, checked against the passive dictionary.
    /// </summary>
    private int GetTheLowestPassiveAvailableSlotIndex()
    {
        for (int index = 0; index < passiveOccupiedSlot.Length; index++)
        {
            if (!passiveOccupiedSlot[index] && !careerTab.IsAlreadyRegisteredSlotInDict(index,false))
            {
                return index;
            }
        }
        return 0;
    }

    /// <summary>
    /// On locked rows, passive icons are dimmed to alpha 0.5 and active icons to 0.3; unlocked rows
    /// get full alpha. The loop count is fixed at 5, so both icon arrays need at least five
    /// entries.
    /// </summary>
    private void SetIconsColor()
    {
        for(int i = 0; i < 5; i++)
        {
            if (!isUnlocked)
            {
                Color iconColor = passiveSkillIcons[i].GetIconImageColor();
                iconColor.a = 0.5f;
                Color lineColor = activeSkillIcons[i].GetIconImageColor();
                lineColor.a = 0.3f;
                activeSkillIcons[i].SetIconImageColor(lineColor);
                passiveSkillIcons[i].SetIconImageColor(iconColor);
            }
            else
            {
                Color iconColor = passiveSkillIcons[i].GetIconImageColor();
                iconColor.a = 1;
                Color lineColor = activeSkillIcons[i].GetIconImageColor();
                lineColor.a = 1;
                activeSkillIcons[i].SetIconImageColor(lineColor);
                passiveSkillIcons[i].SetIconImageColor(iconColor);
            }
        }
    }

    /// <summary>
    /// Private, but other trays can call it because C# private access is per class, not per
    /// instance. Other rows use it to parent lines under this row's anchors.
    /// </summary>
    private Transform GetActiveLineTransformByIndex(int index)
    {
        return activeLinePoses[index];
    }

    private Transform GetPassiveLineTransformByIndex(int index)
    {
        return passiveLinePoses[index];
    }


    private void ResetAllIcons()
    {
        foreach (SkillLevelIcon icon in activeSkillIcons)
        {
            icon.ResetIcon(true);
        }
        foreach (SkillLevelIcon icon in passiveSkillIcons)
        {
            icon.ResetIcon(true);
        }
    }

    /// <summary>
    /// Destroys every line this row spawned, including ones parented under other rows, then empties
    /// the list.
    /// </summary>
    private void ClearAllLines()
    {
        for(int i = 0; i < spawnedLines.Count; i++)
        {
            Destroy(spawnedLines[i]);
        }
        spawnedLines.Clear();
    }

    
}
