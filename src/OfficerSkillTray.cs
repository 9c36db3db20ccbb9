/*
 * Drives one officer's portrait and skill tray in the HUD. InitOfficer sets up the portrait and
 * notifications, and SetAirship gives the tray the ship whose skill system it uses.
 * GenerateSkillsButton builds one button per usable active skill, and SetEnableBattle switches the
 * tray into or out of battle mode. During battle, UpdateSkillCooldown and UpdateSkillCanActivate
 * are called repeatedly to refresh the cooldown display and charge sustained costs.
 * currentActiveSkill holds the chosen skill and is shared by the click, cooldown, knock-out and
 * revive paths, so any of them can replace the skill the others act on.
 */
using System.Collections.Generic;
using GameData.Officers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class OfficerSkillTray : BaseStackAbleUI, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Receives FitOfficerButton calls with the open state and button count whenever the tray opens
    /// or closes in battle.
    /// </summary>
    [SerializeField] private OfficerPortraitHover portraitHover;
    /// <summary>
    /// Its "IsBattle" and "IsOpen" bools act as the tray's state, and several methods read them
    /// back instead of keeping their own fields.
    /// </summary>
    [SerializeField] private Animator trayAnimator;

    [SerializeField] public GameObject trayHoverArea;
    /// <summary>
    /// Hover target on the portrait. It is tinted with knockOutColor while disabled, and for player
    /// trays it stops taking raycasts during battle.
    /// </summary>
    [SerializeField] private Image officerHoverArea;

    [SerializeField] public SpeechBubbleComponent speechBubble;
    [SerializeField] public AbstractNotifyableUI notifyUI;

    [SerializeField] private Color knockOutColor = Color.red;
    [SerializeField] private Image knockOutImage;


    [Header("Skills Tray")] [SerializeField]
    private ToggleGroup skillTrayGroup;

    [SerializeField] private OfficerSkillButton skillButtonTemplate;
    [SerializeField] private OfficerActivatedSkillComponent activatedSkillObject;

    private Airship currentAirship;
    private BaseOfficer currentOfficer;


    /// <summary>
    /// Buttons in creation order. For a player tray without an override default skill, index 0 is
    /// the default skill, which SetActionDefaultSkills relies on.
    /// </summary>
    private List<OfficerSkillButton> skillButtons = new List<OfficerSkillButton>();
    /// <summary>
    /// The cooldown value from the previous UpdateSkillCooldown call. Comparing against it detects
    /// a cooldown that is falling and the tick on which it reaches zero.
    /// </summary>
    private float currentTrayCooldown = 0;
    /// <summary>
    /// Null until a skill is toggled or clicked. While it is null, the cooldown and can-activate
    /// updates do nothing.
    /// </summary>
    private ActiveSkillsData currentActiveSkill;

    private EMouseHoverState mouseHoverState = EMouseHoverState.None;
    /// <summary>
    /// Cleared by SetDisable and set again by SetEnable. It blocks hover opening and the intimidate
    /// refresh while the officer is knocked out.
    /// </summary>
    private bool isEnable = true;
    private bool isPlayerTray = false;

    public OfficerActivatedSkillComponent ActiveSkillObj => activatedSkillObject;

    #region Monobehaviour

    private void Start()
    {
        activatedSkillObject.SetEmpty();
        officerHoverArea.raycastTarget = true;
    }

    #endregion

    #region Skill and Cooldown

    /// <summary>
    /// cooldownPercent is the remaining share of the scaled cooldown, clamped to 0..1. For example,
    /// Cooldown 10, ratio 0.5 and current 2.5 give 2.5 / 5 = 0.5 on the buttons and 1 - 0.5 = 0.5
    /// on the activated skill object.
    /// </summary>
    public void UpdateSkillCooldown(float currentCooldown, float cooldownRatio)
    {
        if (currentActiveSkill == null)
            return;

        // The previous value must be positive, so "CdReady" and the ready sound fire only on the
        // tick the cooldown reaches zero. They do not repeat while it stays at zero.
        if (currentTrayCooldown > 0)
        {
            var cooldownPercent = Mathf.Clamp01(currentCooldown / (currentActiveSkill.Cooldown * cooldownRatio));
            foreach (var skill in skillButtons)
                skill.SetCurrentCoolDown(cooldownPercent);
            if (Mathf.Approximately(cooldownPercent, 0))
            {
                trayAnimator.SetTrigger("CdReady");
                AkSoundEngine.PostEvent("Play_GUI_Skill_Ready",
                    CameraManager.Inst.MainCamera.gameObject);
            }

            activatedSkillObject.SetCurrentCoolDown(1 - cooldownPercent);
        }

        // Sustained costs are charged only while the cooldown is falling, and the stored value is
        // updated afterwards so the next tick compares against this one.
        if (currentTrayCooldown > currentCooldown)
            UpdateSkillCostSustained(currentCooldown);
        currentTrayCooldown = currentCooldown;
    }

    /// <summary>
    /// Charges once per whole unit of cooldown crossed by comparing integer parts. A fall from 3.2
    /// to 2.9 charges (3 vs 2), while a fall from 3.8 to 3.2 does not (3 vs 3).
    /// SustainedCostTypeList and SustainedCostList are read as parallel lists.
    /// </summary>
    private void UpdateSkillCostSustained(float currentCooldown)
    {
        if ((int)currentCooldown == (int)currentTrayCooldown)
            return;
        var isCanConsume = true;
        for (int i = 0; i < currentActiveSkill.SustainedCostTypeList.Count; i++)
        {
            if (!currentAirship.OfficerSkillSystem.IsCanConsumeCost(currentActiveSkill.SustainedCostTypeList[i],
                    currentActiveSkill.SustainedCostList[i]))
            {
                isCanConsume = false;
                break;
            }
        }

        // If any one sustained cost cannot be paid, nothing is consumed and the tray falls back to
        // its first button's skill.
        if (!isCanConsume)
        {
            SetActionDefaultSkills();
            return;
        }

        currentAirship.OfficerSkillSystem.ConsumeCost(currentActiveSkill.SustainedCostTypeList,
            currentActiveSkill.SustainedCostList);
    }

    /// <summary>
    /// Only VIP officers are affected, and only their buttons whose skill has IntimidateChance.
    /// Interactability is synced to the game-wide intimidate check, and the sound and animation
    /// fire only on a change to available.
    /// </summary>
    public void UpdateSkillCanActivate()
    {
        if (!isEnable) return;
        if (currentActiveSkill == null)
            return;

        foreach (var skill in skillButtons)
        {
            if (currentOfficer.OfficerType == OfficerTypes.VIP)
            {
                if (!skill.ActiveSkill.PerformanceTypeList.Contains(PerformanceTypes.IntimidateChance))
                    continue;
                var isCanActivate = GameManager.inst.IsCanActivateIntimidate();
                if (skill.Selectable.interactable != isCanActivate)
                {
                    skill.SetInteractable(isCanActivate);
                    if (isCanActivate)
                    {
                        AkSoundEngine.PostEvent("Play_GUI_Skill_Ready",
                            CameraManager.Inst.MainCamera.gameObject);
                        // The "SkillActivated" trigger is skipped while the tray is hovered open.
                        if (mouseHoverState == EMouseHoverState.None)
                            trayAnimator.SetTrigger("SkillActivated");
                        
                    }
                }
            }
        }
    }
    #endregion

    #region Pointer Event Impliment

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (isEnable)
            OpenPopup();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ClosePopup();
    }

    /// <summary>
    /// A non-player tray returns early unless the hover state is already Hover. Outside battle,
    /// only the base popup opens and the skill buttons stay hidden.
    /// </summary>
    public void OpenTray()
    {
        if(!isPlayerTray && mouseHoverState == EMouseHoverState.None)
            return;
        
        if (trayAnimator.GetBool("IsBattle"))
        {
            mouseHoverState = EMouseHoverState.Hover;
            trayAnimator.SetBool("IsOpen", true);
            portraitHover.FitOfficerButton(true, skillButtons.Count);
            foreach (var skill in skillButtons)
                skill.gameObject.SetActive(true);
        }

        base.OpenPopup();
    }

    /// <summary>
    /// Mirrors OpenTray. A non-player tray whose hover state is Hover returns without closing.
    /// </summary>
    public void CloseTray()
    {
        if(!isPlayerTray && mouseHoverState == EMouseHoverState.Hover)
            return;
        
        if (trayAnimator.GetBool("IsBattle"))
        {
            mouseHoverState = EMouseHoverState.None;
            trayAnimator.SetBool("IsOpen", false);
            portraitHover.FitOfficerButton(false, skillButtons.Count);
            foreach (var skill in skillButtons)
                skill.gameObject.SetActive(false);
        }

        base.ClosePopup();
    }

    #endregion

    #region BaseStackUI Impl

    public override void OpenPopup()
    {
        OpenTray();
    }

    /// <summary>
    /// Clears the UI selection in battle before closing so that no hidden skill button stays
    /// selected.
    /// </summary>
    public override void ClosePopup()
    {
        if (trayAnimator.GetBool("IsBattle"))
        {
            EventSystem.current.SetSelectedGameObject(null);
        }

        CloseTray();
    }

    #endregion

    #region Impliment Function

    /// <summary>
    /// Init officer of this tray. (Set portrait and notification).
    /// </summary>
    /// <param name="officer">officer that need to init.</param>
    public void InitOfficer(BaseOfficer officer, bool isPlayer = false)
    {
        isPlayerTray = isPlayer;
        currentOfficer = officer;
        NarrativeDataManager.Inst.LoadAndCheckSpeechData(currentOfficer.OfficerData.Speakerid);
        if (currentOfficer.BaseID != -1)
        {
            var officerGameData = GetOfficerData();
            OfficerSaveData officerSaveData;
            if(isPlayerTray)
            {
                var currentMode = SceneController.Inst.GetCurrentGameMode();
                // PVP and tutorial combat build a temporary save from the officer's own UUID and
                // level instead of reading the player's saved officers.
                if (currentMode == AbstractGameModeController.GameMode.PVP || currentMode == AbstractGameModeController.GameMode.TUTORIAL_COMBAT)
                {
                    officerSaveData = new OfficerSaveData()
                    {
                        UUID = currentOfficer.UUID,
                        CurrentLevel = currentOfficer.CurrentLevel
                    };
                }
                else
                {
                    officerSaveData = PlayerManager.Inst.Officers.GetOfficerSaveByUUID(currentOfficer.UUID);
                }
                notifyUI.gameObject.name = "Officer" + currentOfficer.UUID + "_NotifyableUI";
                notifyUI.SetNotifyKey(currentOfficer.UUID);
                // The XP notification check runs once the stored EXP reaches the requirement for
                // the current level. Its callback flags this officer's profile by UUID.
                if(officerSaveData.CurrentEXP >= OfficersManager.EXPRequire[officerSaveData.CurrentLevel])
                {
                    PlayerManager.Inst.Notification.CheckAndSetOfficerXPNotification(officerSaveData, () =>
                    {
                        List<string> uuidNotify = new List<string>();
                        uuidNotify.Add(currentOfficer.UUID);
                        GUINotificationManager.Inst.AddOfficerProfileNotify(uuidNotify);
                    });
                }
                notifyUI.TriggerDisplayNotify(null);
            }
            else
            {
                officerSaveData = new OfficerSaveData()
                {
                    UUID = currentOfficer.UUID,
                    CurrentLevel = currentOfficer.CurrentLevel
                };
                // Every non-player tray gets the same fixed key, "-1", which is not tied to any
                // officer.
                notifyUI.SetNotifyKey("-1");
            }
            portraitHover.SetOfficer(officerSaveData, officerGameData);
            portraitHover.SetPlayerTray(isPlayerTray);
        }
    }

    public void SetAirship(Airship airship)
    {
        currentAirship = airship;
    }

    /// <summary>
    /// Always clears the activated skill display. Player trays hide notifications and disable
    /// portrait hover during battle. Only trays with skills or buttons switch animator mode.
    /// Leaving battle forces the tray closed, and entering battle selects and applies the first
    /// button's skill.
    /// </summary>
    public void SetEnableBattle(bool enable)
    {
        if(activatedSkillObject != null )
        {
            activatedSkillObject.SetEmpty();
        }
        if (isPlayerTray)
        {
            notifyUI.HideNotify(enable);
            officerHoverArea.raycastTarget = !enable;
        }

        if (currentOfficer.ActiveSkillsList.Count > 0 || skillButtons.Count > 0)
        {
            trayAnimator.SetBool("IsBattle", enable);
            if (!enable) trayAnimator.SetBool("IsOpen", enable);
            // Reads "IsOpen" back after the bools are set, so the portrait fits to the tray's
            // actual state.
            portraitHover.FitOfficerButton(trayAnimator.GetBool("IsOpen"), skillButtons.Count);

            if (enable)
                SetActionDefaultSkills();
        }
    }

    public void ToggleTray()
    {
        if (trayAnimator.GetBool("IsBattle"))
        {
            var isOpen = trayAnimator.GetBool("IsOpen");
            trayAnimator.SetBool("IsOpen", !isOpen);
            portraitHover.FitOfficerButton(!isOpen, skillButtons.Count);
        }
    }

    /// <summary>
    /// Rebuilds all buttons from scratch. Surrender-tagged skills are left out unless surrender is
    /// allowed. Every button starts hidden, and OpenTray shows them.
    /// </summary>
    public void GenerateSkillsButton(bool isPlayer, bool isSurrenderAllow)
    {
        isPlayerTray = isPlayer;
        ClearSkillsButton();

        if (isPlayer && !currentOfficer.IsHasOverrideDefaultSkill())
        {
            // The default skill is added first so it ends up at index 0.
            OfficerSkillButton skillButton = CloneActiveSkillButton(currentOfficer.DefaultActiveSkill(), isPlayer);
            skillButtons.Add(skillButton);
        }

        for (int i = 0; i < currentOfficer.ActiveSkillsList.Count; i++)
        {
            var activeSkill = currentOfficer.ActiveSkillsList[i];
            if (isSurrenderAllow || activeSkill.SKILLTAGS != SkillTags.Surrender)
            {
                OfficerSkillButton skillButton = CloneActiveSkillButton(activeSkill, isPlayer);
                skillButtons.Add(skillButton);
            }
        }

        foreach (var skill in skillButtons)
            skill.gameObject.SetActive(false);
    }

    /// <summary>
    /// Create skill button from prefab and set some detail.
    /// </summary>
    /// <param name="activeSkill">active skill that want to show on button</param>
    private OfficerSkillButton CloneActiveSkillButton(ActiveSkillsData activeSkill, bool isPlayer)
    {
        OfficerSkillButton clone = Instantiate(skillButtonTemplate);
        // Passing false keeps the template's local layout under the tray group instead of its
        // world position.
        clone.transform.SetParent(skillTrayGroup.transform, false);
        clone.TrayParent = this;
        clone.name = "Officer Skill " + activeSkill.Name;
        clone.gameObject.SetActive(true);

        clone.SetupSkillDetail(activeSkill);

        if (isPlayer)
        {
            // The lambda captures clone, so each button activates its own skill. Buttons on
            // non-player trays are never clickable.
            clone.AddOnClickListener(() => OnClickToActiveSkill(clone.ActiveSkill));
            clone.Selectable.interactable = isEnable;
        }
        else
            clone.Selectable.interactable = false;

        return clone;
    }

    /// <summary>
    /// Toggles the Selectable component itself. This is separate from the interactable flag that
    /// SetDisable, SetEnable and the intimidate check change.
    /// </summary>
    public void SetButtonInteractive(bool interact)
    {
        foreach (var skillButton in skillButtons)
        {
            skillButton.Selectable.enabled = interact;
        }
    }

    /// <summary>
    /// Simulate click action to toggle that means the skill already use.
    /// </summary>
    /// <param name="skillsData">skill that need to simulate.</param>
    /// <returns>Is it found skill from current tray.</returns>
    public bool TryToggleSkillButton(ActiveSkillsData skillsData)
    {
        foreach (var skillButton in skillButtons)
        {
            if (skillButton.ActiveSkill == skillsData)
            {
                currentActiveSkill = skillsData;
                trayAnimator.SetTrigger("SkillActivated");
                activatedSkillObject.SetupSkillDetail(skillsData);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Unity's Destroy is deferred to the end of the frame, but each entry is removed from the list
    /// at once, so the loop ends after Count passes.
    /// </summary>
    public void ClearSkillsButton()
    {
        while (skillButtons.Count > 0)
        {
            Destroy(skillButtons[0].gameObject);
            skillButtons.RemoveAt(0);
        }
    }

    public OfficerTypes GetOfficerType()
    {
        return currentOfficer.OfficerType;
    }

    public OfficersData GetOfficerData()
    {
        return currentOfficer.OfficerData;
    }

    /// <summary>
    /// Name and surname joined without a separator. It is used as the speaker key for speech
    /// bubbles.
    /// </summary>
    public string GetOfficerUniqueKey()
    {
        var officerData = GetOfficerData();
        return officerData.Name + officerData.Surname;
    }

    public BaseOfficer GetOfficer()
    {
        return currentOfficer;
    }

    public List<OfficerSkillButton> GetSkillButton()
    {
        return skillButtons;
    }

    public bool IsTrayOpen()
    {
        return trayAnimator.GetBool("IsOpen");
    }

    /// <summary>
    /// Knocks the officer out: closes the tray, locks the buttons and removes passive skills. In
    /// battle it applies the default skill but then restores the previous choice (unless it was
    /// null), so SetEnable can reapply that choice.
    /// </summary>
    public void SetDisable()
    {
        if (!isEnable) return;
        isEnable = false;
        CloseTray();
        officerHoverArea.color = knockOutColor;
        knockOutImage.enabled = true;

        for (int i = 0; i < skillButtons.Count; i++)
        {
            skillButtons[i].Selectable.interactable = false;
        }
        currentAirship.OfficerSkillSystem.RemovePassiveSkill(currentOfficer.PassiveSkillsList);
        if (trayAnimator.GetBool("IsBattle"))
        {
            var chosenSkill = currentActiveSkill;
            ActiveDefaultSkill();
            currentActiveSkill = chosenSkill ?? currentActiveSkill;
        }
    }

    /// <summary>
    /// Only runs after SetDisable. It restores the visuals, buttons and passives, then reapplies
    /// currentActiveSkill in battle.
    /// </summary>
    public void SetEnable()
    {
        if (isEnable) return;
        isEnable = true;
        officerHoverArea.color = Color.white;
        knockOutImage.enabled = false;

        for (int i = 0; i < skillButtons.Count; i++)
        {
            skillButtons[i].Selectable.interactable = true;
        }
        currentAirship.OfficerSkillSystem.AddPassiveSkill(currentOfficer.PassiveSkillsList);
        
        if (trayAnimator.GetBool("IsBattle"))
        {
            ActiveCurrentSkill();
        }
    }
    #endregion

    #region Private functions
    /// <summary>
    /// Active all effect of passive skills and active skill that got,
    /// Also trigger any skill effect to airship
    /// </summary>
    /// <param name="activeSkill">Activate skill</param>
    private void OnClickToActiveSkill(ActiveSkillsData activeSkill)
    {
        // currentActiveSkill and the animation trigger change before costs are checked, so when a
        // cost fails the skill stays selected without ActivateSkill being called. Activation costs
        // are checked as parallel lists, and the first unaffordable one triggers an officer
        // speech.
        if (activeSkill == null || currentAirship == null)
            return;
        
        currentActiveSkill = activeSkill;
        trayAnimator.SetTrigger("SkillActivated");
        
        for (int i = 0; i < currentActiveSkill.ActivationCostTypeList.Count; i++)
        {
            if (!currentAirship.OfficerSkillSystem.IsCanConsumeCost(
                    currentActiveSkill.ActivationCostTypeList[i],
                    currentActiveSkill.ActivationCostList[i]))
            {
                DoOfficerSpeechCantConsume(currentActiveSkill.ActivationCostTypeList[i]);
                return;
            }
        }

        currentAirship.OfficerSkillSystem.ActivateSkill(currentActiveSkill, true);
        // Passing true here marks a player click. Default and current reapplication pass false.
        currentAirship.ShipEventSystem.onOfficerSkill?.Invoke(GetOfficerData(), currentActiveSkill);
        activatedSkillObject.SetupSkillDetail(activeSkill);
    }

    private void ActiveDefaultSkill()
    {
        var defaultSkill = currentOfficer.DefaultActiveSkill();
        if (defaultSkill == null)
            return;
        currentActiveSkill = defaultSkill;
        currentAirship.OfficerSkillSystem.ActivateSkill(defaultSkill, false);
        activatedSkillObject.SetupSkillDetail(defaultSkill);
    }

    private void ActiveCurrentSkill()
    {
        currentAirship.OfficerSkillSystem.ActivateSkill(currentActiveSkill, false);
        activatedSkillObject.SetupSkillDetail(currentActiveSkill);
    }

    /// <summary>
    /// Selects the skill on the first button. Logistic and Engineer skills are only selected and
    /// shown, while other types are also applied to the airship.
    /// </summary>
    private void SetActionDefaultSkills()
    {
        if (skillButtons.Count == 0)
            return;
        TryToggleSkillButton(skillButtons[0].ActiveSkill);
        if (currentActiveSkill.SKILLTYPE == SkillType.Logistic || currentActiveSkill.SKILLTYPE == SkillType.Engineer)
            return;
        ActiveCurrentSkill();
    }

    private void DoOfficerSpeechCantConsume(CostType type)
    {
        // The localized "consume_denied" text is used as a format string, with the cost's name
        // inserted. Percent cost types produce no speech.
        string message = LocalizationManager.Inst.GetLocalizedValue("consume_denied"), itemStr;
        switch (type)
        {
            case CostType.FuelCrate:
                itemStr = LocalizationManager.Inst.GetLocalizedValue(
                    GameItemManager.Inst.GetShortnameByID("consume0"));
                MessageSystem.GetInstance().AddSpeechBubbleMessage(
                    MessageSystem.EMessageSpeakerSide.Player, GetOfficerUniqueKey(), string.Format(message, itemStr));
                break;
            case CostType.Morale:
            case CostType.Energy:
            case CostType.Fuel:
                var detailText = string.Empty;
                if (type == CostType.Energy)
                    detailText = LocalizationManager.Inst.GetLocalizedValue("travel_floating_power");
                else if (type == CostType.Morale)
                    detailText = LocalizationManager.Inst.GetLocalizedValue("travel_floating_morale");
                else if (type == CostType.Fuel)
                    detailText = LocalizationManager.Inst.GetLocalizedValue("travel_floating_fuel");
                MessageSystem.GetInstance().AddSpeechBubbleMessage(
                    MessageSystem.EMessageSpeakerSide.Player, GetOfficerUniqueKey(), string.Format(message, detailText));
                break;
            case CostType.EnergyPercent:
            case CostType.FuelPercent:
                break;
            default:
                break;
        }
    }

    #endregion

    /// <summary>
    /// Hover records whether the tray was opened through OpenTray. The non-player guards in
    /// OpenTray and CloseTray and the intimidate animation check read it.
    /// </summary>
    private enum EMouseHoverState
    {
        None,
        Hover
    }
}
