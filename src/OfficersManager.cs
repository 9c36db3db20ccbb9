/*
 * Scene singleton for officers: it looks up table rows by ID, finds a skill action by asset name,
 * builds the right BaseOfficer subclass from save data, and loads officer sprites from Resources.
 * Awake must run before any instance member or the ID-based officer constructors are used, since
 * they go through Inst. The static factories pick the subclass by type, then grant skills for the
 * saved level. The sprite loaders turn a visual ID into a file name through
 * OfficerVisualDataManager.
 */
using GameData.Officers;
using System.Collections.Generic;
using UnityEngine;
using PluggableAI;
using Databox;

public class OfficersManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in the Inspector; GetActiveSkillAction searches it by asset name.
    /// </summary>
    [SerializeField] private List<BaseTalentAction> activeSkillActions;
    public static OfficersManager Inst;

    /// <summary>
    /// Both tables have 11 entries, indexed by level from 0 to MaxLevel.
    /// </summary>
    static readonly int[] expLevel = { 0,5,10,20,40,60,60,65,65,70,70};
    static readonly int[] victoryLevel = { 0,0,0,0,0,50,0,0,0,0,100};
    public static int[] EXPRequire => expLevel;
    public static int[] VictoryRequire => victoryLevel;
    public static int MaxLevel = 10;

    /// <summary>
    /// Sets the shared instance; if several exist, the last to wake replaces the others.
    /// </summary>
    private void Awake()
    {
        Inst = this;
    }

    public OfficersData GetOfficerData(int id)
    {
        // Indexes the list directly, so id must be a valid position in it; an out-of-range id
        // throws.
        return OfficerDataManager.Inst.officersDataList[id];
    }

    public BaseTalentAction GetActiveSkillAction(string name)
    {
        // Null entries are skipped and the first asset whose name matches exactly wins; no match
        // returns null.
        int idx = activeSkillActions.FindIndex(a => a != null && a.name == name);
        if (idx != -1)
            return activeSkillActions[idx];
        return null;
    }

    /// <summary>
    /// Picks the subclass from the given type and builds it from the saved ID, which looks up table
    /// data unless the ID is -1; a type with no case leaves officer null.
    /// </summary>
    public static BaseOfficer CreateShipOfficer(OfficerTypes type, OfficerSaveData saveData)
    {
        BaseOfficer officer = null;
        switch (type)
        {
            case OfficerTypes.VIP:
                officer = new VIP(saveData.BaseID, saveData.UUID);
                break;
            case OfficerTypes.Captain:
                officer = new Captain(saveData.BaseID, saveData.UUID);
                break;
            case OfficerTypes.Gunner:
                officer = new Gunner(saveData.BaseID, saveData.UUID);
                break;
            case OfficerTypes.Navigator:
                officer = new Navigator(saveData.BaseID, saveData.UUID);
                break;
            case OfficerTypes.Engineer:
                officer = new Engineer(saveData.BaseID, saveData.UUID);
                break;
            case OfficerTypes.Quartermaster:
                officer = new Quartermaster(saveData.BaseID, saveData.UUID);
                break;
        }

        // Skills are granted only for a real ID; with BaseID -1 the constructor loaded no data, so
        // the officer comes back with null skill lists.
        if (saveData.BaseID != -1)
            officer.InitOfficerSkill(saveData.CurrentLevel);

        return officer;

    }
    /// <summary>
    /// Takes the type from the data row instead of an argument; the -1 check still reads
    /// saveData.BaseID, while the officer's own BaseID comes from data.ID.
    /// </summary>
    public static BaseOfficer CreateShipOfficer(OfficersData data, OfficerSaveData saveData)
    {
        BaseOfficer officer = null;
        switch (data.OFFICERTYPES)
        {
            case OfficerTypes.VIP:
                officer = new VIP(data, saveData.UUID);
                break;
            case OfficerTypes.Captain:
                officer = new Captain(data, saveData.UUID);
                break;
            case OfficerTypes.Gunner:
                officer = new Gunner(data, saveData.UUID);
                break;
            case OfficerTypes.Navigator:
                officer = new Navigator(data, saveData.UUID);
                break;
            case OfficerTypes.Engineer:
                officer = new Engineer(data, saveData.UUID);
                break;
            case OfficerTypes.Quartermaster:
                officer = new Quartermaster(data, saveData.UUID);
                break;
        }

        if (saveData.BaseID != -1)
            officer.InitOfficerSkill(saveData.CurrentLevel);

        return officer;
    }
    /// <summary>
    /// The instance getters only forward to the static loaders, passing the row's Visualid.
    /// </summary>
    public Sprite GetOfficerBadgeSprite(OfficersData officerData) => LoadOfficerBadgeSprite(officerData.Visualid);
    public Sprite GetOfficerBadgeSprite(int visualid) => LoadOfficerBadgeSprite(visualid);
    public Sprite GetOfficerPortraitSprite(OfficersData officerData) => LoadOfficerPortraitSprite(officerData.Visualid);
    public Sprite GetOfficerPortraitSprite(int visualid) => LoadOfficerPortraitSprite(visualid);
    public Sprite GetOfficerInsigniaSprite(OfficersData officerData) => LoadOfficerInsigniaSprite(officerData.Visualid);
    public Sprite GetOfficerSplashArt(OfficersData officerData) => LoadOfficerSplashArt(officerData.Visualid);
    public Sprite GetOfficerSplashArtByImageName(string imageName) => LoadOfficerSplashArtByImageName(imageName);
    public Sprite GetOfficerBannerArt(OfficersData officerData) => LoadOfficerBannerArt(officerData.Visualid);
    /// <summary>
    /// Each loader builds a Resources path from a folder, a T_ prefix and the name the visual table
    /// gives, so a name X loads Officers/Portrait/T_X; Resources.Load returns null when nothing is
    /// found.
    /// </summary>
    public static Sprite LoadOfficerPortraitSprite(int visualid) => Resources.Load<Sprite>("Officers/Portrait/T_" + OfficerVisualDataManager.Inst.GetPortraitByID(visualid));
    public static Sprite LoadOfficerSplashArt(int visualid) => Resources.Load<Sprite>("Officers/SplashArt/T_" + OfficerVisualDataManager.Inst.GetLandscapeByID(visualid));
    /// <summary>
    /// Uses the given name as it is, with no T_ prefix and no table lookup.
    /// </summary>
    public static Sprite LoadOfficerSplashArtByImageName(string ImageName) => Resources.Load<Sprite>("Officers/SplashArt/" + ImageName);
    public static Sprite LoadOfficerBadgeSprite(int visualid) => Resources.Load<Sprite>("Officers/Badge/T_" + OfficerVisualDataManager.Inst.GetBadgeByID(visualid));
    public static Sprite LoadOfficerInsigniaSprite(int visualid) => Resources.Load<Sprite>("Officers/Classes/T_" + OfficerVisualDataManager.Inst.GetInsigniaByID(visualid));
    /// <summary>
    /// The ! test uses Unity's object null check, and a missing icon falls back to the Empty icon,
    /// so Fire tries T_SkillIcon_Fire first and then T_SkillIcon_Empty.
    /// </summary>
    public static Sprite GetOfficerSkillSprite(string iconName)
    {
        var sprite = Resources.Load<Sprite>($"Officers/SkillIcons/T_SkillIcon_{iconName}");
        if (!sprite)
            sprite = Resources.Load<Sprite>($"Officers/SkillIcons/T_SkillIcon_Empty");
        return sprite;
    }

    public static Sprite LoadOfficerBannerArt(int visualid) => Resources.Load<Sprite>("Officers/Banner/T_" + OfficerVisualDataManager.Inst.GetBannerByID(visualid));

    public static Sprite LoadOfficerQuestIcon(int visualid) => Resources.Load<Sprite>("Officers/QuestIcons/T_IconSprite_Port_" + OfficerVisualDataManager.Inst.GetQuestIconByID(visualid));
}
