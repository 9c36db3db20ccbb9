/*
 * Fills the profile view for one officer: names, level, XP against the level's requirement, type,
 * description and art, followed by skill icons for the current and next level. SetupProfileTab
 * resets all four icon arrays before storing the officer, and SetupSkillIcons reads the stored
 * officer. The returned bool tells the caller whether the officer has any current skill; when it
 * is false, the skill group is hidden.
 */
using GameData.Officers;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class OfficerProfileTab : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI lvTxt = null;
    [SerializeField] private TextMeshProUGUI currentXPTxt = null;
    [SerializeField] private TextMeshProUGUI officerTypeTxt = null;
    [SerializeField] private TextMeshProUGUI detailTxt = null;
    [SerializeField] private TextMeshProUGUI officerNameTxt = null;
    [SerializeField][FormerlySerializedAs("officerPosTxt")] private TextMeshProUGUI officerAliasTxt = null;
    [SerializeField] private Image officerImage = null;
    [SerializeField] private GameObject skillGrp = null;
    [SerializeField] private GameObject[] nextLvGrp = null;
    /// <summary>
    /// Set by SetupProfileTab and read by SetupSkillIcons, so SetupProfileTab must run first.
    /// </summary>
    private OfficerSaveData currentOfficerSaveData = null;
    private OfficersData currentOfficerData = null;

    [Header("Passive Icon Skill")]
    [SerializeField] private SkillLevelIcon[] passiveSkillIcons = null;

    [Header("Active Icon Skill")]
    [SerializeField] private SkillLevelIcon[] activeSkillIcons = null;

    [Header("Next Icon Skill")]
    [SerializeField] private SkillLevelIcon[] nextPassiveSkillIcons = null;
    [SerializeField] private SkillLevelIcon[] nextActiveSkillIcons = null;

    public bool SetupProfileTab(OfficerSaveData officer, OfficersData officerData)
    {
        // Clears the previous officer's icons before any are filled again.
        ResetAllIcons();
        currentOfficerSaveData = officer;
        currentOfficerData = officerData;
        // Turned on here so that SetupSkillIcons can hide it again when the officer has no skills.
        skillGrp.SetActive(true);

        officerAliasTxt.SetText(LocalizationManager.Inst.GetLocalizedValue(currentOfficerData.Alias));
        officerNameTxt.SetText(LocalizationManager.Inst.GetLocalizedValue(currentOfficerData.Fullname));
        lvTxt.SetText(currentOfficerSaveData.CurrentLevel.ToString());
        currentXPTxt.SetText(string.Format("{0}/{1}", currentOfficerSaveData.CurrentEXP, OfficersManager.EXPRequire[currentOfficerSaveData.CurrentLevel]));
        // The type text comes from the key "officer_type_" followed by the enum name.
        officerTypeTxt.SetText(LocalizationManager.Inst.GetLocalizedValue("officer_type_" + currentOfficerData.OFFICERTYPES.ToString()));
        detailTxt.SetText(LocalizationManager.Inst.GetLocalizedValue(currentOfficerData.Longdescription));

        Sprite banner = OfficersManager.Inst.GetOfficerBannerArt(currentOfficerData);
        // Banner art is used when it exists; otherwise splash art is used.
        if (banner != null)
        {
            officerImage.sprite = banner;
        }
        else
        {
            officerImage.sprite = OfficersManager.Inst.GetOfficerSplashArt(currentOfficerData);
        }

        return SetupSkillIcons();
    }

    /// <summary>
    /// Resets every icon in the current-level and next-level arrays; an empty array simply has no
    /// iterations.
    /// </summary>
    public void ResetAllIcons()
    {
        foreach (SkillLevelIcon icon in passiveSkillIcons)
        {
            icon.ResetIcon();
        }

        foreach (SkillLevelIcon icon in activeSkillIcons)
        {
            icon.ResetIcon();
        }

        foreach (SkillLevelIcon icon in nextPassiveSkillIcons)
        {
            icon.ResetIcon();
        }

        foreach (SkillLevelIcon icon in nextActiveSkillIcons)
        {
            icon.ResetIcon();
        }
    }

    private bool SetupSkillIcons()
    {
        List<int> passiveSkillID = new List<int>();
        List<int> activeSkillID = new List<int>();

        // Each pass replaces both lists, so after the loop they hold what the calls return for
        // CurrentLevel; at level 0 the loop does not run, both lists stay empty, and the skill
        // group is hidden.
        for (int i = 1; i <= currentOfficerSaveData.CurrentLevel; i++)
        {
            activeSkillID = OfficerSkillManager.Inst.AllActiveSkillFromLevel(currentOfficerData, i);
            passiveSkillID = OfficerSkillManager.Inst.AllPassiveSkillFromLevel(currentOfficerData, i);
        }
        if (passiveSkillID.Count <= 0 && activeSkillID.Count <= 0)
        {
            skillGrp.SetActive(false);
            return false;
        }

        // Fills at most five icons of each kind and stops early for whichever kind has fewer ids;
        // an empty icon array is skipped.
        for (int i = 0; i < 5; i++)
        {
            if (activeSkillIcons.Length != 0 && activeSkillID.Count > i)
            {
                OfficerSkillManager.Inst.SetupActiveSkillIcons(activeSkillIcons[i], activeSkillID[i]);
            }
            if (passiveSkillIcons.Length != 0 && passiveSkillID.Count > i)
            {
                OfficerSkillManager.Inst.SetupPassiveSkillIcons(passiveSkillIcons[i], passiveSkillID[i]);
            }
        }

        // Skills that unlock at the next level, read directly from the officer's base data.
        List<int> nextPassiveSkillID = currentOfficerData.GetPassiveSkillIDFromLevel(currentOfficerSaveData.CurrentLevel + 1);
        List<int> nextActiveSkillID = currentOfficerData.GetActiveSkillIDFromLevel(currentOfficerSaveData.CurrentLevel + 1);
        // The next-level groups are shown only when at least one next-level skill exists.
        if (nextActiveSkillID.Count <= 0 && nextPassiveSkillID.Count <= 0)
        {
            foreach (GameObject obj in nextLvGrp)
            {
                obj.SetActive(false);
            }
        }
        else
        {
            foreach (GameObject obj in nextLvGrp)
            {
                obj.SetActive(true);
            }
        }
        for (int i = 0; i < 5; i++)
        {
            if (nextActiveSkillIcons.Length != 0 && nextActiveSkillID.Count > i)
            {
                OfficerSkillManager.Inst.SetupActiveSkillIcons(nextActiveSkillIcons[i], nextActiveSkillID[i]);
            }
            if (nextPassiveSkillIcons.Length != 0 && nextPassiveSkillID.Count > i)
            {
                OfficerSkillManager.Inst.SetupPassiveSkillIcons(nextPassiveSkillIcons[i], nextPassiveSkillID[i]);
            }
        }

        // True means current-level skills were found, whatever the next level holds.
        return true;
    }
}
