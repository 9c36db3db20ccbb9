/*
 * Builds one skill tray per officer of the ship behind an AirshipPointer and drives those trays
 * during battle. SetupAirshipPointer must come before Init, which creates the trays.
 * InitSkillButtons then adds skill buttons and controller navigation, and EndBattle removes them.
 * While in battle, Update passes each tray its cooldown every frame, the input callbacks open
 * trays and move the selection, and ship part events disable or re-enable the trays whose command
 * part is destroyed or repaired. A debug mode replaces the officer trays with one tray per officer
 * type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameData.Officers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public partial class OfficerTabsPanel : MonoBehaviour
{
    [SerializeField, Header("Officers")] private RectTransform officerTabsGroup;
    [SerializeField] private OfficerSkillTray officerTrayTemplate;
    /// <summary>
    /// Trays in display order; their index positions are what controller selection and button
    /// navigation work with.
    /// </summary>
    private List<OfficerSkillTray> officerTrays;

    private UiTransitionComponent officerTabsTransition;
    /// <summary>
    /// Maps each player tray's hover area to its tray. Only InitSkillButtons fills it, for the
    /// player side, and it is emptied whenever the trays are rebuilt.
    /// </summary>
    private Dictionary<GameObject, OfficerSkillTray> cacheTrayHoverAreaObjects = new Dictionary<GameObject, OfficerSkillTray>();
    private AirshipPointer currentPointer;
    private bool isDebug = false;
    /// <summary>
    /// Gates Update and skill selection; InitSkillButtons sets it and EndBattle clears it.
    /// </summary>
    private bool isInBattle = false;

    /// <summary>
    /// The player side lists officers in ship order and places the pipe, while any other side lists
    /// them in reverse. The side is also the key for the speech bubbles.
    /// </summary>
    [Header("Parameter")]
    [SerializeField] private MessageSystem.EMessageSpeakerSide speakerSide;

    [SerializeField, Header("UI")] private Image pipeBG;
    [SerializeField] private Vector3 pipeOffset;
    
    private void Awake()
    {
        officerTabsTransition = GetComponent<UiTransitionComponent>();
        officerTrays = new List<OfficerSkillTray>();
    }

    private void Start()
    {
        InputSystemManager.Inst.onNavigate += OnNavigate;
        InputSystemManager.Inst.onOfficerSkillSelection += OnOfficerSkillSelection;
        InputSystemManager.Inst.onActivateSkill += OnActivateSkill;
    }

    private void OnDestroy()
    {
        InputSystemManager.Inst.onNavigate -= OnNavigate;
        InputSystemManager.Inst.onOfficerSkillSelection -= OnOfficerSkillSelection;
        InputSystemManager.Inst.onActivateSkill -= OnActivateSkill;
    }

    private void Update()
    {
        if (!isInBattle) return;
        if (currentPointer == null) return;
        Airship playerShip = currentPointer.GetShip();
        if (playerShip == null) return;

        // Read once per frame and shared by every tray.
        var officerSkillCDRatio = playerShip.ResourceSystem.OfficerSkillReactivationRatio();
        foreach (var tray in officerTrays)
        {
            BaseOfficer officer = tray.GetOfficer();
            float time;
            // NPC officers have their cooldown looked up by BaseID as VIPs, and all others by
            // officer type.
            if (officer.OfficerType != OfficerTypes.NPC)
                time = playerShip.OfficerSkillSystem.GetOfficerCooldown(officer.OfficerType);
            else
                time = playerShip.OfficerSkillSystem.GetVIPCooldown(officer.BaseID);

            tray.UpdateSkillCooldown(time, officerSkillCDRatio);
            //If not under cool down, check if can activation
            if (time <= 0)
                tray.UpdateSkillCanActivate();
        }
    }

    /// <summary>
    /// Assign ship to generate states. Must call before battle starts
    /// </summary>
    /// <param name="airship"></param>
    public void SetupAirshipPointer(AirshipPointer airship)
    {
        currentPointer = airship;
    }

    /// <summary>
    /// Rebuilds the trays from scratch on each call. Both paths return without changes when there
    /// is no pointer or no ship.
    /// </summary>
    public void Init()
    {
        if (isDebug)
            GenerateDebuggerTray();
        else
            GenerateOfficerTray();
    }

    /// <summary>
    /// Generates skill buttons under each officers
    /// </summary>
    /// <param name="isPlayer"></param>
    public void InitSkillButtons(bool isPlayer, bool isSurrenderAllow)
    {
        // With isPlayer false, each tray is toggled instead, and no hover area or navigation is
        // set up.
        isInBattle = true;
        cacheTrayHoverAreaObjects.Clear();
        foreach (var tray in officerTrays)
        {
            tray.GenerateSkillsButton(isPlayer, isSurrenderAllow);
            tray.SetEnableBattle(true);
            if (isPlayer == false)
            {
                tray.ToggleTray();
            }
            else
            {
                cacheTrayHoverAreaObjects.Add(tray.trayHoverArea, tray);
            }
        }
        if (isPlayer) SetupButtonNavigation();
    }

    /// <summary>
    /// Called when battle is end or leave
    /// </summary>
    public void EndBattle()
    {
        // The trays stay in place and only their buttons go, so InitSkillButtons can run again for
        // the next battle.
        isInBattle = false;
        foreach (var tray in officerTrays)
        {
            tray.ClearSkillsButton();
            tray.SetEnableBattle(false);
        }
    }
    
    public void SetDebugSkill(bool enable)
    {
        // Only a real change rebuilds the trays. In battle mode the new trays then get player
        // skill buttons with surrender allowed.
        if (isDebug != enable)
        {
            isDebug = enable;
            Init();
            if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.BATTLE)
            {
                InitSkillButtons(true, true);
            }
        }
    }

    public void ToggleEnemyActivateSkill(ActiveSkillsData skillsData)
    {
        foreach (var tray in officerTrays)
        {
            // Stops at the first tray that accepts the skill, so each call toggles at most one
            // button.
            if (tray.TryToggleSkillButton(skillsData)) break;
        }
    }

    public void PlayTransitionIn()
    {
        officerTabsTransition.PlayTransitionIn();
    }

    public void PlayTransitionOut()
    {
        officerTabsTransition.PlayTransitionOut();
    }

    private void GenerateDebuggerTray()
    {
        if (currentPointer == null) return;
        if (currentPointer.GetShip() == null) return;
        
        ClearOfficerTrays();

        // One save data object with BaseID -1 is shared by all the debug officers.
        OfficerSaveData saveData = new OfficerSaveData();
        saveData.BaseID = -1;
        saveData.UUID = "";
        foreach (OfficerTypes type in Enum.GetValues(typeof(OfficerTypes)))
        {
            // One tray per OfficerTypes value except NPC. These trays get debug skills, but no
            // airship and no speech bubble binding.
            if (type == OfficerTypes.NPC) continue;
            var tray = Instantiate(officerTrayTemplate);
            tray.transform.SetParent(officerTabsGroup.transform, false);
            tray.name = "Officer " + type.ToString();
            tray.gameObject.SetActive(true);
            var officer = OfficersManager.CreateShipOfficer(type, saveData);
            officer.InitDebugSkills();
            tray.InitOfficer(officer, false);
            officerTrays.Add(tray);
        }
    }

    //Generate tray instances with activation butttons for the current ship
    private void GenerateOfficerTray()
    {
        if (currentPointer == null)
            return;
        Airship playerShip = currentPointer.GetShip();
        if (playerShip == null) return;
        // Removing the handlers before adding them keeps each one registered once, even when Init
        // runs again for the same ship.
        playerShip.ShipEventSystem.onPartDestroyed -= OnOfficerKnockOut;
        playerShip.ShipEventSystem.onPartRepaired -= OnOfficerRevival;
        playerShip.ShipEventSystem.onPartDestroyed += OnOfficerKnockOut;
        playerShip.ShipEventSystem.onPartRepaired += OnOfficerRevival;

        ClearOfficerTrays();
        
        //Set officers here
        officerTrayTemplate.gameObject.SetActive(false);
        if (speakerSide == MessageSystem.EMessageSpeakerSide.Player)
        {
            for (int i = 0; i < playerShip.OfficerSkillSystem.Officers.Count; i++)
            {
                OfficerSkillTray skilltray = InstantiateOfficerTemplate(playerShip.OfficerSkillSystem.Officers[i], true);
                foreach (var command in playerShip.PartSystem.GetCommandParts())
                {
                    // A tray starts disabled when any command part holding its officer is
                    // destroyed, rebooting or unpowered. Later, OnOfficerKnockOut and
                    // OnOfficerRevival keep it in step.
                    if (command.IsDestroyedOrReboot() || !command.IsPowered)
                    {
                        if (command.Officers.Contains(playerShip.OfficerSkillSystem.Officers[i]))
                        {
                            skilltray.SetDisable();
                        }
                    }
                }
            }

            // The pipe is placed one second later, next to the last tray created.
            Invoke(nameof(SetPipePosition), 1f);
        }
        else
        {
            // Walks the officers backwards, so these trays appear in reverse ship order.
            for (int i = playerShip.OfficerSkillSystem.Officers.Count - 1; i >= 0; i--)
            {
                InstantiateOfficerTemplate(playerShip.OfficerSkillSystem.Officers[i], false);
            }
        }


        // Bind speech bubble.
        MessageSystem messageSystem = MessageSystem.GetInstance();
        
        // Remove PreviousPrePhaseLineSpeechBubbleDictionary.
        messageSystem.ClearSpeechBubbleDictionary(speakerSide);
        
        // Insert the Bubble to the Dictionary
        foreach (var tray in officerTrays)
        {
            // Bubbles are keyed by speaker side and officer key after the side's old entries are
            // cleared, so only the current trays receive speech.
            messageSystem.BindSpeechBubbleComponent(speakerSide, tray.GetOfficerUniqueKey(), tray.speechBubble);
        }
    }

    public void SetPipePosition()
    {
        if (officerTrays.Count > 0)
        {
            // Example: with the last tray at (300, 0, 0) and pipeOffset (40, -10, 0), the pipe
            // goes to (340, -10, 0). With no trays the pipe stays where it is.
            pipeBG.transform.localPosition = officerTrays[officerTrays.Count - 1].transform.localPosition + pipeOffset;
        }
    }
    
    /// <summary>
    /// Set VIP to not interactive
    /// </summary>
    public void SetNoneVIPInteractive(bool interact)
    {
        foreach (var officerTray in officerTrays)
        {
            // Only trays whose officer type is not NPC change; NPC trays keep their interactivity.
            if(officerTray.GetOfficerType() != OfficerTypes.NPC)
                officerTray.SetButtonInteractive(interact);
        }
    }
    
    #region INPUT SYSTEM

    /// <summary>
    /// Select which officer, set default skill selection
    /// </summary>
    /// <param name="position"></param>
    private void OnOfficerSkillSelection(int position)
    {
        if (!isInBattle)
            return;

        //Find which popup is open and select skill
        int popOpen = -1;
        for (int i = 0; i < officerTrays.Count; i++)
        {

            if (officerTrays[i].IsTrayOpen())
            {
                popOpen = i;
                break;
            }
        }

        // With no tray open, position picks a tray to open and selects its active skill. With a
        // tray open, position picks a skill button within it. Example: position 2 opens tray 2
        // when all trays are closed, but if tray 1 is open it selects tray 1's third button.
        // Positions out of range do nothing.
        if (popOpen == -1)
        {
            if (position < officerTrays.Count)
            {
                officerTrays[position].OpenPopup();
                EventSystem.current.SetSelectedGameObject(officerTrays[position].ActiveSkillObj.gameObject);
            }
            return;
        }
        
        var skills = officerTrays[popOpen].GetSkillButton();
        if (position < skills.Count)
        {
            EventSystem.current.SetSelectedGameObject(skills[position].gameObject);
        }
    }

    public void OnNavigate(InputValue value)
    {
        var movement = value.Get<Vector2>();
        // A zero vector carries no direction and is ignored.
        if (movement == Vector2.zero)
            return;

        // Only when nothing is selected does navigation fall back to the first skill of the first
        // tray, and only if that tray has at least one button.
        if (isInBattle && EventSystem.current.currentSelectedGameObject == null
            && officerTrays.Count > 0 && officerTrays[0].GetSkillButton().Count > 0)
        {
            StartCoroutine(SetDefaultSelectSkill(officerTrays[0].GetSkillButton()[0].gameObject));
        }
    }

    /// <summary>
    /// Activate skills through button press
    /// </summary>
    /// <param name="value"></param>
    public void OnActivateSkill(InputValue value)
    {
        // Only the press acts, and the selected object must carry an OfficerSkillButton, so other
        // selected UI is left alone.
        if (!value.isPressed) return;
        if (EventSystem.current.currentSelectedGameObject != null)
        {
            var skill = EventSystem.current.currentSelectedGameObject.GetComponent<OfficerSkillButton>();
            if (skill != null)
            {
                skill.ActivateSkill();
            }
        }
    }
    #endregion

    #region TUTORIAL METHODS

    public void EnableAllOfficerTray()
    {
        foreach (var tray in officerTrays) tray.SetEnable();
    }
    
    #endregion

    IEnumerator SetDefaultSelectSkill(GameObject gameObject) //Have to wait 1 frame after the pop up is open
    {
        yield return new WaitForEndOfFrame();
        // Opens tray 0 because the only caller passes that tray's first button.
        officerTrays[0].OpenPopup();
        EventSystem.current.SetSelectedGameObject(gameObject);
    }
    
    /// <summary>
    /// Instantiate a skill tray from template with passed in officer stats
    /// </summary>
    /// <param name="officer"></param>
    /// <returns></returns>
    private OfficerSkillTray InstantiateOfficerTemplate(BaseOfficer officer, bool isPlayer)
    {
        // The template can be inactive, so each copy is activated after it is parented under the
        // tabs group with its local transform kept.
        OfficerSkillTray newTray = Instantiate(officerTrayTemplate);

        newTray.transform.SetParent(officerTabsGroup.transform, false);
        newTray.name = "Officer " + officer.UUID;
        newTray.gameObject.SetActive(true);

        newTray.InitOfficer(officer, isPlayer);
        newTray.SetAirship(currentPointer.GetShip());

        officerTrays.Add(newTray);

        return newTray;
    }

    /// <summary>
    /// Destroy all current trays if clear
    /// </summary>
    public void ClearOfficerTrays()
    {
        // The list and the hover cache are emptied at once, so they no longer refer to trays that
        // are being destroyed.
        foreach (var tray in officerTrays)
        {
            Destroy(tray.gameObject);
        }
        officerTrays.Clear();
        cacheTrayHoverAreaObjects.Clear();
    }

    /// <summary>
    /// Setup Navigations inside the skill button in the panel
    /// </summary>
    private void SetupButtonNavigation()
    {
        // Trays without skill buttons are skipped here and passed over as neighbours, so
        // navigation jumps across them.
        for (int i = 0; i < officerTrays.Count; i++)
        {
            var skillButtons = officerTrays[i].GetSkillButton();
            if (skillButtons.Count <= 0)
                continue;

            OfficerSkillTray leftTray = GetOfficerTray(i, -1);
            OfficerSkillTray rightTray = GetOfficerTray(i, 1);
            Navigation navigation = new Navigation();
            navigation.mode = Navigation.Mode.Explicit;
            navigation.selectOnRight = skillButtons[0].Selectable;

            for (int j = 0; j < skillButtons.Count; j++)
            {
                var button = skillButtons[j];
                navigation = new Navigation();
                navigation.mode = Navigation.Mode.Explicit;
                navigation.selectOnUp = button.Selectable;

                Navigation navi = navigation;

                List<OfficerSkillButton> leftSkillButton = leftTray.GetSkillButton();
                List<OfficerSkillButton> rightSkillButton = rightTray.GetSkillButton();


                // Left and right move along the tray's own buttons and stop at its ends.
                if (j > 0)
                    navi.selectOnLeft = skillButtons[j - 1].Selectable;

                if (j < skillButtons.Count - 1)
                    navi.selectOnRight = skillButtons[j + 1].Selectable;

                // Up goes to the matching button of the previous tray and down to the matching
                // button of the next. If that tray is shorter, its last button is used. Example:
                // from index 3 with a two-button previous tray, up lands on that tray's index 1.
                if (j < leftSkillButton.Count)
                    navi.selectOnUp = leftSkillButton[j].Selectable;
                else
                    navi.selectOnUp = leftSkillButton[leftSkillButton.Count - 1].Selectable;

                if (j < rightSkillButton.Count)
                    navi.selectOnDown = rightSkillButton[j].Selectable;
                else
                    navi.selectOnDown = rightSkillButton[rightSkillButton.Count - 1].Selectable;


                button.Selectable.navigation = navi;
            }
        }

    }

    //Walk around the list to find a officer that has a skill button:basically the real neighbour
    private OfficerSkillTray GetOfficerTray(int startIndex, int increment)
    {
        // Steps around the list in the given direction, wrapping at both ends, until it finds a
        // tray with skill buttons. Example: with trays 0 to 2 where only tray 1 has none, starting
        // at 0 and stepping +1 skips to tray 2, and stepping -1 wraps to tray 2 as well. If only
        // the start tray has buttons, it returns that tray. It returns null only when no tray, the
        // start tray included, has any.
        int index = startIndex;
        do
        {
            index += increment;
            if (index >= officerTrays.Count)
                index = 0;
            if (index < 0)
                index = officerTrays.Count - 1;
            if (officerTrays[index].GetSkillButton().Count > 0)
                return officerTrays[index];
        } while (index != startIndex);
        return null;
    }

    private void OnOfficerKnockOut(GenericPart part)
    {
        // Events for any part other than a CommandPart are ignored.
        if (!(part is CommandPart))
            return;
        CommandPart command = (CommandPart)part;

        foreach (var tray in officerTrays)
        {
            if (command.Officers.Contains(tray.GetOfficer()))
            {
                tray.SetDisable();
            }
        }
    }

    /// <summary>
    /// Mirrors OnOfficerKnockOut: the trays of the repaired command part's officers are enabled
    /// again.
    /// </summary>
    private void OnOfficerRevival(GenericPart part)
    {
        if (!(part is CommandPart))
            return;
        CommandPart command = (CommandPart)part;

        foreach (var tray in officerTrays)
        {
            if (command.Officers.Contains(tray.GetOfficer()))
            {
                tray.SetEnable();
            }
        }
    }
}
