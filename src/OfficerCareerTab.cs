/*
 * Shows an officer's career page: a level and experience bar, a promotion label and ten skill
 * rows, one per level. It owns the active and passive dictionaries the rows share, which keep each
 * skill icon in one column and record where lines start. Rows call back into it to check taken
 * columns and to reach other rows.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;

public class OfficerCareerTab : MonoBehaviour
{
    /// <summary>
    /// Keyed by skill icon name. Each value holds SkillID, SlotIndex, TrayIndex and LineObj.
    /// </summary>
    private Dictionary<string, Hashtable> activeSkillDict = new Dictionary<string, Hashtable>();
    private Dictionary<string, Hashtable> passiveSkillDict = new Dictionary<string, Hashtable>();
    [SerializeField] private TextMeshProUGUI lvTxt;
    [SerializeField] private OfficerPromoteLabel promoteLabel;
    [SerializeField] private OfficerProgressElement officerLv;
    [SerializeField] private OfficerCareerSkillTray[] skillTrays;
    [SerializeField] private GameObject skillLinePrefab;
    [SerializeField] private Sprite maxLvSprite;
    [SerializeField] private Sprite lvSprite;

    private GameData.Officers.OfficerSaveData officerSaveData;
    private OfficersData officersData;

    public void Initialize(OfficerDetailPanel panel)
    {
        promoteLabel.Initialize(panel);
        for(int i = 0; i < skillTrays.Length; i++)
        {
            skillTrays[i].gameObject.SetActive(false);
            // Each row gets the line prefab and this tab before any setup, since rows call back
            // here for column checks and to reach other rows.
            skillTrays[i].SetLineObjPrefab(skillLinePrefab, this);
        }
        
    }

    /// <summary>
    /// Scans every registered entry of the chosen group and returns true if any of them uses the
    /// column.
    /// </summary>
    public bool IsAlreadyRegisteredSlotInDict(int index, bool isActive)
    {
        if (isActive)
        {
            foreach (var kvp in activeSkillDict)
            {
                int foundIndex = (int)kvp.Value["SlotIndex"];
                if (foundIndex == index)
                {
                    return true;
                }
            }
        }
        else
        {
            foreach (var kvp in passiveSkillDict)
            {
                int foundIndex = (int)kvp.Value["SlotIndex"];
                if (foundIndex == index)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void SetupCareerPanel(GameData.Officers.OfficerSaveData saveData, OfficersData data)
    {
        // The setup body runs inside the callback, so it runs only after the chapter registration
        // check.
        PlayerManager.Inst.Officers.CheckAllOfficerChapterRegister(() =>
        {
             officerSaveData = saveData;
             officersData = data;
             // Experience above the current level's requirement is clamped to it, so the value
             // passed to the bar never exceeds the requirement.
             if (officerSaveData.CurrentEXP > OfficersManager.EXPRequire[officerSaveData.CurrentLevel])
             {
                 officerSaveData.CurrentEXP = OfficersManager.EXPRequire[officerSaveData.CurrentLevel];
             }
             // The dictionaries are cleared before rows are built, so entries from a previous
             // officer do not carry over into column choice.
             activeSkillDict.Clear();
             passiveSkillDict.Clear();

             lvTxt.SetText(officerSaveData.CurrentLevel.ToString());
             SetOfficerLV(officerSaveData.CurrentLevel, officerSaveData.CurrentEXP, OfficersManager.EXPRequire[officerSaveData.CurrentLevel]);
             // Rows are built in ascending level order because each reads the entries lower levels
             // wrote. Tray i-1 shows level i and is unlocked when i is at most the current level,
             // so skillTrays needs at least ten entries.
             for (int i = 1; i <= 10; i++)
             {
                skillTrays[i - 1].SetupSkillTray(i, officersData, (i <= officerSaveData.CurrentLevel), activeSkillDict, passiveSkillDict);
                skillTrays[i - 1].gameObject.SetActive(true);
             }

             promoteLabel.SetupLabel(officerSaveData, officersData);

        });
 
    }

    private void SetOfficerLV(int currentLV, int currentXP, int max)
    {
        officerLv.SetTitleText($"{LocalizationManager.Inst.GetLocalizedValue("officer_attribute_lv")} {currentLV}");

        // The max sprite shows when experience has reached the requirement or at the maximum
        // level. The promotion label is hidden only at level 10.
        if (currentXP == max || currentLV == OfficersManager.MaxLevel)
        {
            officerLv.ChangeSliderSprite(maxLvSprite);
            if (currentLV == 10) 
            {
                promoteLabel.gameObject.SetActive(false);
            }
        }
        else 
        {
            officerLv.ChangeSliderSprite(lvSprite);
        }
        officerLv.SetValue(currentXP, max, currentLV == OfficersManager.MaxLevel);
    }

    /// <summary>
    /// Zero-based: tray index L-1 holds level L.
    /// </summary>
    public OfficerCareerSkillTray GetTrayByIndex(int index)
    {
        return skillTrays[index];
    }
}
