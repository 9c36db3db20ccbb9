/*
 * Runs in-game conversations. Callers queue dialogues, and a single coroutine runner plays them
 * one at a time in either a dramatic style (full-screen portraits and stacked speech panels) or an
 * immersive style (message-system bubbles, anchored over a ship during battle conversations).
 * Clicks, input-system events and skip requests all lead into NextConversation. That method either
 * finishes typing, steps the current dialogue and redraws it, or closes it. Dramatic lines may
 * carry script steps that animate portraits or change game state (items, currency, officers,
 * ships) and show a matching panel. currentQueueDialogues is the shared state: the close methods
 * set it to null, and that is how waiting coroutines learn a dialogue has ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Databox;
using GameData;
using Item = GameData.Item;
using PlayerData;
using QuestSystem;
using Debug = UnityEngine.Debug;
using System.Text;

namespace Narrative
{
    /// <summary>
    /// The master class for Narritive Manager.
    /// </summary>
    public class NarrativeManager : MonoBehaviour
    {
        /// <summary>
        /// Singleton handle, assigned only when empty. A second instance still builds its own
        /// fields and subscribes its own handlers, but Inst keeps pointing at the first one.
        /// </summary>
        public static NarrativeManager Inst;

        /// <summary>
        /// Parent for the single battle speech bubble that SetupBattlePortrait creates.
        /// </summary>
        [SerializeField] [Header("GUI")] private Transform narrativeBubbleParent;
        /// <summary>
        /// Prefab for the battle speech bubble; it must carry a SpeechBubble component, which
        /// SetupBattlePortrait fetches after instantiating it.
        /// </summary>
        [SerializeField] private Transform SpeechBubble;
        /// <summary>
        /// Parents for the two portrait instances that GetPortraitSide creates on demand.
        /// </summary>
        [SerializeField] private Transform LeftPortraitContrainer;
        [SerializeField] private Transform RightPortraitContrainer;
        /// <summary>
        /// Parent for every dramatic panel: speech lines, item, officer, airframe, location and
        /// image bubbles.
        /// </summary>
        [SerializeField] private Transform SpeechContrainer;

        /// <summary>
        /// Click surface for dialogues. Awake wires its hit event to OnDialogueHit and its skip
        /// listener to OnSkipConversation. It is active only while a dialogue is on screen.
        /// </summary>
        [SerializeField] private DialogueHitArea dialogueHitArea;

        [Header("Bubbles")]

        [SerializeField] private SpeakerPortrait LeftPortraitTemplate;
        [SerializeField] private SpeakerPortrait RightPortraitTemplate;

        [SerializeField] private DramaticSpeechBubble SpeechLeftTemplate;
        [SerializeField] private DramaticSpeechBubble SpeechRightTemplate;
        [SerializeField] private ItemBubble ItemBubbleTemplate;
        [SerializeField] private OfficerBubble OfficerBubbleTemplate;
        [SerializeField] private AirframeBubble AirframeBubbleTemplate;
        [SerializeField] private LocationImageBubble LocationImageBubbleTemplate;
        [SerializeField] private ImageNarrationBubble ImageNarrationBubbleTemplate;

        /// <summary>
        /// True for the whole run of DisplayDramaticDialogueInQueue, from its first step until its
        /// closing UI restore.
        /// </summary>
        private bool isDramatic = false;


        /// <summary>
        /// One battle bubble, created lazily and reused for every line of an immersive
        /// conversation, then destroyed by CloseImmersiveDialogue.
        /// </summary>
        private SpeechBubble currentSpeechBubble;

        /// <summary>
        /// Null until GetPortraitSide creates them. A SlideOut step sets its side back to null, and
        /// CloseDramaticDialogue destroys both.
        /// </summary>
        private SpeakerPortrait currentLeftPortrait;
        private SpeakerPortrait currentRightPortrait;
        /// <summary>
        /// Dramatic panels in display order, oldest first. A new list is made at the start of each
        /// dramatic dialogue, and SetupDramaticDialog trims the oldest entries.
        /// </summary>
        private List<SpeechBubbleComponent> currentSpeechPanels;
        /// <summary>
        /// The panel for the line now shown. IsSkipDialog and the immersive loop read its typing
        /// state; null means there is nothing to finish or wait on.
        /// </summary>
        private SpeechBubbleComponent displayingSpeechPanel;

        /// <summary>
        /// Gates OnDialogueHit and OnSkipConversation. Portrait steps clear it while they animate
        /// or chain, and any step that puts a panel on screen sets it again.
        /// </summary>
        private bool enableInput = false;

        /// <summary>
        /// Handle of the pending DelayNextConversation auto-advance; a non-null value means the
        /// timer is running.
        /// </summary>
        Coroutine delayConversationisCoroutine;
        /// <summary>
        /// Set when a runner coroutine starts and cleared only when the queue loop exits, so at
        /// most one runner drains the queue.
        /// </summary>
        private bool isQueueRunning = false;

        /// <summary>
        /// Dialogues waiting to play, first in first out; currentQueueDialogues holds the one taken
        /// off the queue.
        /// </summary>
        private Queue<Dialogues> dialoguesQueue;
        private Dialogues currentQueueDialogues;

        /// <summary>
        /// VIPs are kept in lists because a ship can have several. Role officers are keyed by
        /// speaker type, so each side holds one officer per role.
        /// </summary>
        private List<OfficersData> playerShipVIP;
        private List<OfficersData> enemyShipVIP;

        /// <summary>
        /// SetupPlayerShip and SetupEnemyShip fill these maps, and GetSpeakerOfficer reads them.
        /// allieShipOfficer starts empty and is not filled by the shown methods.
        /// </summary>
        private Dictionary<WhoSpeakTypes,OfficersData> playerShipOfficer;
        private Dictionary<WhoSpeakTypes,OfficersData> allieShipOfficer;
        private Dictionary<WhoSpeakTypes,OfficersData> enemyShipOfficer;
        private Dictionary<WhoSpeakTypes,OfficersData> npcOfficer;

        private Dictionary<string, DataboxObject> speechsData;

        /// <summary>
        /// Shared buffer for the voice-event name builders; each of them clears it before
        /// appending.
        /// </summary>
        StringBuilder stringBuilder;

        public DialogueHitArea DialogueHitArea { get { return dialogueHitArea; } }

        /// <summary>
        /// The setter lets outside code change the flag, but the dramatic coroutine overwrites it
        /// when it starts and when it ends.
        /// </summary>
        public bool IsPlayDramatic
        {
            get { return isDramatic; }
            set { isDramatic=value; }
        }

        /// <summary>
        /// Must run before any Display call, because every method below relies on the queue, the
        /// officer maps and the hit-area wiring created here. InputSystemManager.Inst must already
        /// exist at this point.
        /// </summary>
        private void Awake()
        {
            if (Inst == null)
            {
                Inst = this;
            }

            playerShipOfficer = new Dictionary<WhoSpeakTypes, OfficersData>();
            enemyShipOfficer = new Dictionary<WhoSpeakTypes, OfficersData>();
            allieShipOfficer = new Dictionary<WhoSpeakTypes, OfficersData>();

            playerShipVIP = new List<OfficersData>();
            enemyShipVIP = new List<OfficersData>();

            speechsData = new Dictionary<string, DataboxObject>();

            dialoguesQueue = new Queue<Dialogues>();

            // This subscription stays for the object's lifetime. SetupImmersiveDialogue adds a
            // second, self-removing handler to the same event.
            dialogueHitArea.OnDialogueHit += OnDialogueHit;
            dialogueHitArea.AddSkipListener(OnSkipConversation);

            stringBuilder = new StringBuilder(100);

            // Keyboard or controller advance events arrive here separately for each style; the
            // handlers filter by the current dialogue's type.
            InputSystemManager.Inst.onAdvanceDramatic += OnNextDramaticConversation;
            InputSystemManager.Inst.onAdvanceImmersive += OnNextImmersiveConversation;



        }

        /// <summary>
        /// Drops only dialogues still waiting. A dialogue already playing, and its coroutine, carry
        /// on to their normal close.
        /// </summary>
        public void ClearDialogueQueueOnDeathLoadMainMenu()
        {
            dialoguesQueue.Clear();
        }

        /// <summary>
        /// Rebuilds the player tables from scratch. Dictionary.Add throws when two officers share a
        /// role, so at most one captain, gunner, navigator, engineer and quartermaster may be
        /// passed. Other officer types are ignored.
        /// </summary>
        public void SetupPlayerShip(List<BaseOfficer> officers)
        {
            playerShipOfficer.Clear();
            playerShipVIP.Clear();
            foreach (BaseOfficer officer in officers)
            {
                switch (officer.OfficerType)
                {
                    case OfficerTypes.VIP:
                        playerShipVIP.Add(officer.OfficerData);
                        break;
                    case OfficerTypes.Captain:
                        playerShipOfficer.Add(WhoSpeakTypes.PlayerCaptain, officer.OfficerData);

                        break;
                    case OfficerTypes.Gunner:
                        playerShipOfficer.Add(WhoSpeakTypes.PlayerGunner, officer.OfficerData);

                        break;
                    case OfficerTypes.Navigator:
                        playerShipOfficer.Add(WhoSpeakTypes.PlayerNavigator, officer.OfficerData);

                        break;
                    case OfficerTypes.Engineer:
                        playerShipOfficer.Add(WhoSpeakTypes.PlayerEngineer, officer.OfficerData);

                        break;
                    case OfficerTypes.Quartermaster:
                        playerShipOfficer.Add(WhoSpeakTypes.PlayerQuartermaster, officer.OfficerData);

                        break;
                }
            }

        }

        /// <summary>
        /// Enemy version of SetupPlayerShip with the same one-per-role rule. It is mapped to the
        /// Enemy speaker types that GetSpeakerOfficer resolves in its above-15 range.
        /// </summary>
        public void SetupEnemyShip(List<BaseOfficer> officers)
        {
            enemyShipOfficer.Clear();
            enemyShipVIP.Clear();
            foreach (BaseOfficer officer in officers)
            {
                switch (officer.OfficerType)
                {
                    case OfficerTypes.VIP:
                        enemyShipVIP.Add(officer.OfficerData);
                        break;
                    case OfficerTypes.Captain:
                        enemyShipOfficer.Add(WhoSpeakTypes.EnemyCaptain, officer.OfficerData);

                        break;
                    case OfficerTypes.Gunner:
                        enemyShipOfficer.Add(WhoSpeakTypes.EnemyGunner, officer.OfficerData);

                        break;
                    case OfficerTypes.Navigator:
                        enemyShipOfficer.Add(WhoSpeakTypes.EnemyNavigator, officer.OfficerData);

                        break;
                    case OfficerTypes.Engineer:
                        enemyShipOfficer.Add(WhoSpeakTypes.EnemyEngineer, officer.OfficerData);

                        break;
                    case OfficerTypes.Quartermaster:
                        enemyShipOfficer.Add(WhoSpeakTypes.EnemyQuartermaster, officer.OfficerData);

                        break;
                }
            }
        }

        /// <summary>
        /// Passes straight through to NarrativeDataManager. GetSpeechLocID and GetRandomSpeechLocID
        /// use the result to decide whether a speaker's data can be read.
        /// </summary>
        public bool LoadAndCheckSpeechData(string speakerId)
        {
            return NarrativeDataManager.Inst.LoadAndCheckSpeechData(speakerId);
        }

        /// <summary>
        /// The display style comes from the dialogue's data entry, and the folder comes from
        /// GetDialogueDirectory. The dialogue then waits in the queue behind anything already
        /// there.
        /// </summary>
        public void DisplayConversation(DialogSituationTypes situation, string dialogueName)
        {
            DialogueTypes type = NarrativeDataManager.Inst.GetDisplayTypesByID(dialogueName);
            AddAndDisplayDialogues(new Dialogues(type, GetDialogueDirectory(situation), dialogueName));
        }

        /// <summary>
        /// Same as the situation overload, except the caller supplies the path directly.
        /// </summary>
        public void DisplayConversation(string filePath, string dialogueName)
        {
            DialogueTypes type = NarrativeDataManager.Inst.GetDisplayTypesByID(dialogueName) ;
            AddAndDisplayDialogues(new Dialogues(type, filePath, dialogueName));
        }

        /// <summary>
        /// Plays a dialogue outside the queue. It never sets currentQueueDialogues, so it can
        /// overlap queued dialogues and IsConversationDone ignores it.
        /// </summary>
        public void DisplayBattleImmersiveDialogues(Dialogues dialog)
        {
            StartCoroutine(DisplayStandaloneDialog(dialog));
        }

        public bool IsPointerOverHitArea()
        {
            return dialogueHitArea.IsPointerOver();
        }

        /// <summary>
        /// Queue runner. It takes one dialogue at a time and yields until that dialogue's own
        /// coroutine finishes. Null entries, and types other than Dramatic and Immersive, are
        /// dequeued without being shown.
        /// </summary>
        IEnumerator DisplayDialogInQueue()
        {
            while (dialoguesQueue.Count>0)
            {
                currentQueueDialogues = dialoguesQueue.Dequeue();
                if (currentQueueDialogues !=null)
                {
                    if (currentQueueDialogues.DialogueType() == DialogueTypes.Dramatic)
                    {
                        yield return StartCoroutine(DisplayDramaticDialogueInQueue());
                    }
                    else if (currentQueueDialogues.DialogueType() == DialogueTypes.Immersive)
                    {
                        yield return StartCoroutine(DisplayImmersiveDialogueInQueue());
                    }
                }

                // Leaves one frame between dialogues before the next dequeue.
                yield return null;
            }
            // Cleared only after the queue is seen empty, so AddAndDisplayDialogues starts a new
            // runner only when this one has really ended.
            isQueueRunning = false;
        }

        /// <summary>
        /// Full-screen presentation of one dialogue. It hides the game UI and may pause time, then
        /// shows the first line and waits until a close sets currentQueueDialogues to null. After
        /// that it restores UI, audio, input and time. Clicks drive the lines in between.
        /// </summary>
        IEnumerator DisplayDramaticDialogueInQueue()
        {
            isDramatic = true;
            TravelController travelController = SceneController.Inst.GetGameController<TravelController>();
            travelController.ExteriorTravelInfoPanel.PlayTransitionOut();

            AbstractGameModeController activeController = SceneController.Inst.GetCurrentActiveController();
            if (!(activeController is PortController))
            {
                // Pausing happens only outside ports, and only when the dialogue's data asks for
                // it. Time mode X0 stops local time until the X1 restore at the end.
                if (NarrativeDataManager.Inst.GetIsPauseGameByID(currentQueueDialogues.DialogueID()))
                {
                    LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X0, true);
                    LocalTimeManager.SetTimeEnable(false);
                }
            }

            // Blocks load/save, settings and global input, so only the dialogue hit area and the
            // advance events can act during the scene.
            PersistencePanel.Inst.InGameSideSettingsPanel.SetEnableLoadSaveBtn(false);
            PersistencePanel.Inst.SetInteractableSettingButton(false);
            InputSystemManager.Inst.SetGlobalInputControl(false);
            PersistencePanel.Inst.MessagePanel.PlayTransitionOut();

            PersistencePanel.Inst.HidePersistanceUI();

            activeController.SceneCanvasPlayTransitionOut();
            currentSpeechPanels = new List<SpeechBubbleComponent>();

            dialogueHitArea.gameObject.SetActive(true);
            // The hit area is switched on before the one-frame wait, so it is already live when
            // the first line appears.
            dialogueHitArea.SetDisplayDramaticUI();

            yield return null;

            uint inStageGroup = AkSoundEngine.GetIDFromString(SoundManager.MAIN_AUDIO_STATE);
            AkSoundEngine.GetState(inStageGroup, out uint oldState);
            AkSoundEngine.SetState(SoundManager.MAIN_AUDIO_STATE, SoundManager.MainAudioState.Story_Narration);

            SetupDramaticDialog();

            // Released only when CloseDramaticDialogue clears the current dialogue. Until then
            // every step happens through input callbacks and portrait animation callbacks.
            yield return new WaitUntil(()=>currentQueueDialogues==null);

            if (!WorldMap.IsShowingWorldmap && travelController)
            {
                travelController.ExteriorTravelInfoPanel.EnableExteriorTravelInfo(true);
            }

            AkSoundEngine.SetState(inStageGroup, oldState);

            isDramatic = false;

            activeController.SceneCanvasPlayTransitionIn();
            PersistencePanel.Inst.PlayTransitionIn();
            PersistencePanel.Inst.MessagePanel.PlayTransitionIn();
            PersistencePanel.Inst.OfficerTabsPanel.PlayTransitionIn();
            PersistencePanel.Inst.InGameSideSettingsPanel.SetEnableLoadSaveBtn(true);
            PersistencePanel.Inst.SetInteractableSettingButton(true);
            InputSystemManager.Inst.SetGlobalInputControl(true);
            // Real-time wait, because game time may still be at X0 here. The hit area stays up for
            // this short moment after the UI transitions start.
            yield return new WaitForSecondsRealtime(0.1f);
            dialogueHitArea.gameObject.SetActive(false);
            dialogueHitArea.HideDialogueUI();
            LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X1, true);
            LocalTimeManager.SetTimeEnable(true);
        }

        /// <summary>
        /// Immersive loop. Each pass waits for the shown bubble to stop being busy, then steps.
        /// When displayingSpeechPanel is null there is no wait, so lines without a bubble advance
        /// in the same frame. The loop ends once NextConversation closes the dialogue.
        /// </summary>
        IEnumerator DisplayImmersiveDialogueInQueue()
        {
            enableInput = true;
            dialogueHitArea.gameObject.SetActive(true);
            DisplayCurrentQueueDialogues();

            do
            {
                
                if (displayingSpeechPanel != null)
                {
                    yield return StartCoroutine(MessageSystem.GetInstance().WaitUntilSpeechBubbleIsNotBusy(displayingSpeechPanel));
                }
                NextConversation();

            } while (currentQueueDialogues != null);

            // End of conversation
            CloseImmersiveDialogue();
        }

        /// <summary>
        /// Plays every line of a dialogue on its own: bubble, log entry and voice, waiting for each
        /// bubble in turn. In a do-while, continue jumps to the Next() check, so a line that
        /// localizes to empty is skipped while the dialogue still advances.
        /// </summary>
        IEnumerator DisplayStandaloneDialog(Dialogues dialog)
        {
            do
            {
                string speechMsg = LocalizationManager.Inst.GetLocalizedValue(dialog.SpeechMessage());
                if (speechMsg == string.Empty) continue;
                var tmpDisplayingSpeechPanel = MessageSystem.GetInstance().AddSpeechBubbleMessage(
                        MessageSystem.EMessageSpeakerSide.Player,
                        dialog.BubbleKey(),
                        speechMsg, -1, -1, -1);

                // Log text takes the form <color=C>Speaker : text</color>, where C is the
                // dialogue's HTML colour.
                string message = "<color=" + dialog.HtmlColor() + ">" + LocalizationManager.Inst.GetLocalizedValue(dialog.SpeakerName()) + " : " + speechMsg + "</color>";
                MessageSystem.GetInstance().AddMessage(MessageSystem.MessageType.General, message);

                if (tmpDisplayingSpeechPanel != null)
                {
                    // The voice event is posted on the bubble object, so StopAll on that same
                    // object after the wait silences only this line's audio.
                    AkSoundEngine.PostEvent(GetPlayVoiceEvent(dialog.SpeechLocID()), tmpDisplayingSpeechPanel.gameObject);
                    yield return StartCoroutine(MessageSystem.GetInstance().WaitUntilSpeechBubbleIsNotBusy(tmpDisplayingSpeechPanel));
                    AkSoundEngine.StopAll(tmpDisplayingSpeechPanel.gameObject);
                }


            } while (dialog.Next());
        }

        /// <summary>
        /// For callers that must hold until every queued dialogue, including the one on screen, is
        /// finished.
        /// </summary>
        public IEnumerator WaitUntilConversationDone()
        {
            yield return new WaitUntil(() => IsConversationDone());
        }

        /// <summary>
        /// Auto-advance timer started by IsSkipDialog after text typing is cut short. It waits 5
        /// real seconds. The handle is still set when NextConversation runs here, so IsSkipDialog
        /// takes its first branch, clears the handle and returns false. The step therefore always
        /// goes ahead instead of counting as a skip.
        /// </summary>
        public IEnumerator DelayNextConversation()
        {
            yield return new WaitForSecondsRealtime(5f);
            if (currentQueueDialogues != null)
            {
                NextConversation();
            }
            delayConversationisCoroutine = null;
        }

        private void AddAndDisplayDialogues(Dialogues conversationDialogues)
        {
            // Dialogues play in the order these calls arrive.
            dialoguesQueue.Enqueue(conversationDialogues);
            // There is a short gap between the Dequeue inside DisplayDialogInQueue and that loop
            // ending. In that gap, currentQueueDialogues is null while the loop is still alive, so
            // the running flag decides whether a new runner starts.
            if (!isQueueRunning)
            {
                isQueueRunning = true;
                StartCoroutine(DisplayDialogInQueue());
            }
        }

        /// <summary>
        /// True only when nothing is waiting and nothing is showing. The short gap described in
        /// AddAndDisplayDialogues also counts as done.
        /// </summary>
        public bool IsConversationDone()
        {
            return dialoguesQueue.Count == 0 && currentQueueDialogues == null;
        }

        /// <summary>
        /// The single step used by clicks, input events, portrait callbacks and timers. First
        /// IsSkipDialog may consume the input by finishing the text. Otherwise a finished dialogue
        /// is closed, or the dialogue moves to its next line, which is redrawn with a popup sound.
        /// If Next() returns false on an unfinished dialogue, nothing happens.
        /// </summary>
        private void NextConversation()
        {
            if (currentQueueDialogues == null) return;
            if(IsSkipDialog()) return;
            if (currentQueueDialogues==null) return;
            if (currentQueueDialogues.IsFinished())
            {
                CloseCurrentQueueDialogues();
            }
            else if (currentQueueDialogues.Next())
            {
                // The popup sound is posted on the main camera rather than on a panel, so
                // skip-time StopAll calls on panels do not cut it.
                AkSoundEngine.PostEvent("Play_GUI_Popup_Dialogue", CameraManager.Inst.MainCamera.gameObject);
                DisplayCurrentQueueDialogues();
            }
        }

        /// <summary>
        /// Routes the current line to the builder for its style; other types draw nothing.
        /// </summary>
        private void DisplayCurrentQueueDialogues()
        {
            if (currentQueueDialogues.DialogueType() == DialogueTypes.Dramatic)
            {
                SetupDramaticDialog();
            }
            else if(currentQueueDialogues.DialogueType() == DialogueTypes.Immersive)
            {
                SetupImmersiveDialogue();
            }
        }

        /// <summary>
        /// Routes to the matching close. Both closes null currentQueueDialogues, which ends the
        /// waiting coroutine for that style.
        /// </summary>
        private void CloseCurrentQueueDialogues()
        {
            if (currentQueueDialogues.DialogueType() == DialogueTypes.Dramatic)
            {
                CloseDramaticDialogue();
            }
            else if (currentQueueDialogues.DialogueType() == DialogueTypes.Immersive)
            {
                CloseImmersiveDialogue();
            }

            // Hides the part hover detail panel whichever style was closed.
            PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(false, false);

        }

        /// <summary>
        /// Speaker types below 10 belong to the player, so the bubble anchors on the player ship;
        /// every other value anchors on enemy ship 0. The bubble is created once, with
        /// worldPositionStays false so it keeps its prefab layout under the parent, and is then
        /// recoloured and re-imaged for each line.
        /// </summary>
        private void SetupBattlePortrait(WhoSpeakTypes whoSpeakType)
        {
            Transform speakerUnit;
            if ((int)whoSpeakType < 10)
            {
                speakerUnit = PlayerManager.Inst.Airship.GetPlayerShip().transform;
            }
            else
            {
                speakerUnit = GameManager.inst.GetEnemyShip(0).transform;
            }

            if (currentSpeechBubble == null)
            {
                currentSpeechBubble = Instantiate(SpeechBubble).GetComponent<SpeechBubble>();

                currentSpeechBubble.transform.SetParent(narrativeBubbleParent.transform, false);
            }

            currentSpeechBubble.SetColor(currentQueueDialogues.DisplayColor());
            currentSpeechBubble.SetLocation(speakerUnit);
            currentSpeechBubble.LoadImage(currentQueueDialogues.SpeakerVisualId());
        }

        /// <summary>
        /// Setup next message of immersive dialogue.
        /// </summary>
        private void SetupImmersiveDialogue()
        {
            //if the dlg does not have any message, then do not setup
            if (currentQueueDialogues.IsDialogListEmpty()) return;

            // During the Conversation game state the bubble sits over the speaking ship and gets
            // an infinite duration, so it stays until replaced or closed. In any other state,
            // including when GameManager.inst is null, -1 is passed as the duration.
            if (GameManager.inst != null && GameManager.inst.GetCurrentGameState() == GAME_STATE.Conversation)
            {
                SetupBattlePortrait(currentQueueDialogues.WhoSpeakType());
                DisplayCurrentSpeechBubble( float.PositiveInfinity);
            }
            else
            {
                DisplayCurrentSpeechBubble(-1);
            }
            
            // Added once per line shown. The handler unsubscribes itself on the next hit, so each
            // copy is removed when a hit fires.
            dialogueHitArea.OnDialogueHit += CancelTriggerEventClickToAdvance;
            // Shows the click-to-advance hint and registers the callback that mirrors it onto the
            // current bubble.
            PersistencePanel.Inst.ContextSensitivePanel.TriggerContextSensitiveEvent(ContextSensitivePanel.ContextTypes.ClickToAdvance);
            PersistencePanel.Inst.ContextSensitivePanel.SetContextSensitiveCallback(SetDisplayContextClickToContinue);
        }

        /// <summary>
        /// Setup next message of dramatic dialogue.
        /// </summary>
        private void SetupDramaticDialog()
        {
            // Trims before adding, so at most three old panels remain and at most four are on
            // screen afterwards. For example, with four panels present, one is destroyed, leaving
            // three, and this line adds a fourth. Panels added by script steps are trimmed only on
            // the next call.
            while (currentSpeechPanels.Count > 3)
            {
                Destroy(currentSpeechPanels[0].gameObject);
                currentSpeechPanels.RemoveAt(0);
            }

            // A recognised action script handles the line by itself and returns, without showing
            // speech. DialogStyle and unknown script types fall through to the normal speech path
            // below.
            var dialogueScriptObject = currentQueueDialogues.DialogueScriptType();

            if (dialogueScriptObject !=null)
            {
                switch (dialogueScriptObject.ScriptType)
                {
                    // Portrait steps call NextConversation themselves, right away or after their
                    // animation. A run of them therefore chains into the next speaking line
                    // without any input.
                    case DialogueScriptTypes.PortraitControl:
                        ControlPortrait(dialogueScriptObject.Attr1, dialogueScriptObject.Attr2);
                        return;
                    case DialogueScriptTypes.PortraitJump:
                        JumpPortrait(dialogueScriptObject.Attr1, dialogueScriptObject.Attr2);
                        return;
                    case DialogueScriptTypes.PortraitShake:
                        ShakePortrait(dialogueScriptObject.Attr1, dialogueScriptObject.Attr2);
                        return;
                    case DialogueScriptTypes.PortraitAnimation:
                        PlayPortraitEmoticon(dialogueScriptObject.Attr1, dialogueScriptObject.Attr2);
                        return;
                    case DialogueScriptTypes.PortraitStyle:
                        SetPortraitStyle(dialogueScriptObject.Attr1, dialogueScriptObject.Attr2);
                        return;
                    // State-changing steps show a result panel and wait for a click. AddItem and
                    // RemoveItem advance on their own when every item is hidden.
                    case DialogueScriptTypes.ItemAdd:
                        AddItem(dialogueScriptObject.Attr1);
                        return;
                    case DialogueScriptTypes.ItemRemove:
                        RemoveItem(dialogueScriptObject.Attr1);
                        return;
                    case DialogueScriptTypes.CurrencyAdd:
                        AddCurrency(dialogueScriptObject.Attr1, dialogueScriptObject.Attr2);
                        return;
                    case DialogueScriptTypes.CurrencyRemove:
                        RemoveCurrency(dialogueScriptObject.Attr1, dialogueScriptObject.Attr2);
                        return;
                    case DialogueScriptTypes.OfficerAdd:
                        // Convert.ToInt32 throws FormatException when Attr1 is not a whole number.
                        AddOfficer(Convert.ToInt32(dialogueScriptObject.Attr1));
                        return;
                    case DialogueScriptTypes.OfficerRemove:
                        RemoveOfficer(Convert.ToInt32(dialogueScriptObject.Attr1));
                        return;
                    case DialogueScriptTypes.ShipAdd:
                        AddShip(Convert.ToInt32(dialogueScriptObject.Attr1), dialogueScriptObject.Attr2);
                        return;
                    case DialogueScriptTypes.ShipRemove:
                        RemoveShip(dialogueScriptObject.Attr1);
                        return;
                    case DialogueScriptTypes.ShowLocation:
                        ShowLocation(dialogueScriptObject.Attr1, dialogueScriptObject.Attr2);
                        return;
                    case DialogueScriptTypes.ImageDisplay:
                        ImageDisplay(dialogueScriptObject.Attr1);
                        return;
                    default:
                        break;
                }
            }

            // A line with no message draws nothing and clears displayingSpeechPanel, so
            // IsSkipDialog finds no typing to finish and the next input steps on.
            if (currentQueueDialogues.IsHasMessage())
            {
                enableInput = true;
                
                // The speaker's side is chosen by matching BubbleKey inside a portrait's object
                // name. GetPortraitSide sets that name to "<BubbleKey>_Portrait" when the portrait
                // is first activated, so the speaker's portrait must have slid in earlier; a speaker
                // matching neither portrait gets a new left panel and no highlight change.
                if (currentRightPortrait != null && currentRightPortrait.name.Contains(currentQueueDialogues.BubbleKey()))
                {
                    if (currentLeftPortrait != null)
                        currentLeftPortrait.SetHighlight(false);

                    if (currentRightPortrait != null)
                        currentRightPortrait.SetHighlight(true);

                    displayingSpeechPanel = Instantiate(SpeechRightTemplate, SpeechContrainer.transform);
                }
                else if (currentLeftPortrait != null && currentLeftPortrait.name.Contains(currentQueueDialogues.BubbleKey()))
                {
                    if (currentLeftPortrait != null)
                        currentLeftPortrait.SetHighlight(true);

                    if (currentRightPortrait != null)
                        currentRightPortrait.SetHighlight(false);

                    displayingSpeechPanel = Instantiate(SpeechLeftTemplate, SpeechContrainer.transform);
                }
                else
                {
                    displayingSpeechPanel = Instantiate(SpeechLeftTemplate, SpeechContrainer.transform);
                }

                // Named by conversation index so each panel can be told apart in the hierarchy.
                displayingSpeechPanel.name = "Speech_" + currentQueueDialogues.ConversationIndex();
                displayingSpeechPanel.gameObject.SetActive(true);
                currentSpeechPanels.Add(displayingSpeechPanel);

                DramaticSpeechBubble component = displayingSpeechPanel as DramaticSpeechBubble;
                if (component != null)
                {
                    component.SetSpeakerName(LocalizationManager.Inst.GetLocalizedValue(currentQueueDialogues.SpeakerFullName()));

                    // A DialogStyle script reaches this point because the switch above does not
                    // return for it. An empty Attr1 keeps the bubble's default style.
                    if (dialogueScriptObject != null && dialogueScriptObject.ScriptType == DialogueScriptTypes.DialogStyle && dialogueScriptObject.Attr1 != string.Empty)
                    {
                        component.SetDialogStyle(dialogueScriptObject.Attr1);
                    }
                }

                // Only the newest panel is fully opaque; the older ones fade to a third. With four
                // panels, indices 0 to 2 get 0.33 and index 3 gets 1.
                for (int i = currentSpeechPanels.Count - 1; i >= 0; i--)
                {
                    float alpha = (i == currentSpeechPanels.Count - 1) ? 1 : 0.33f;
                    currentSpeechPanels[i].SetAlpha(alpha);
                }

                string speech = LocalizationManager.Inst.GetLocalizedValue(currentQueueDialogues.SpeechMessage());
                displayingSpeechPanel.SetPermanenceSpeech(speech, -1, -1, 0.5f);

                // The same line also goes to the general message log, coloured with the dialogue's
                // HTML colour.
                string message = "<color=" + currentQueueDialogues.HtmlColor() + ">" + LocalizationManager.Inst.GetLocalizedValue(currentQueueDialogues.SpeakerName()) + " : " + speech + "</color>";
                MessageSystem.GetInstance().AddMessage(MessageSystem.MessageType.General, message);

                if (displayingSpeechPanel != null)
                {
                    // Voice is posted on the panel object, so the StopAll calls in IsSkipDialog
                    // and OnSkipConversation can silence it by that object.
                    AkSoundEngine.PostEvent(GetPlayVoiceEvent(currentQueueDialogues.SpeechLocID()), displayingSpeechPanel.gameObject);
                }
            }
            else
            {
                displayingSpeechPanel = null;
            }
        }

        /// <summary>
        /// Immersive bubble for the current line. It returns early on an empty dialogue list or an
        /// empty localized text. In both cases displayingSpeechPanel keeps its previous value.
        /// </summary>
        private void DisplayCurrentSpeechBubble(float showDuration = -1)
        {
            if (currentQueueDialogues == null || currentQueueDialogues.IsDialogListEmpty())
            {
                return;
            }

            string speech = LocalizationManager.Inst.GetLocalizedValue(currentQueueDialogues.SpeechMessage());

            // Prevent queued conversations from activating when they are only playing out misc audio.
            if (speech == string.Empty)
            {
                return;
            }

            // The bubble is always placed on the Player side here, whoever the speaker is;
            // BubbleKey picks which bubble is used.
            displayingSpeechPanel = MessageSystem.GetInstance().AddSpeechBubbleMessage(
                    MessageSystem.EMessageSpeakerSide.Player,
                    currentQueueDialogues.BubbleKey(),
                    speech, showDuration, -1, -1);

            string message = "<color=" + currentQueueDialogues.HtmlColor() + ">" + LocalizationManager.Inst.GetLocalizedValue(currentQueueDialogues.SpeakerName()) + " : " + speech + "</color>";
            MessageSystem.GetInstance().AddMessage(MessageSystem.MessageType.General, message);

            if (displayingSpeechPanel != null)
            {
                AkSoundEngine.PostEvent(GetPlayVoiceEvent(currentQueueDialogues.SpeechLocID()), displayingSpeechPanel.gameObject);
            }
        }

        /// <summary>
        /// Builds the voice event name by prefixing the speech ID, so an ID of abc gives Play_abc.
        /// </summary>
        private string GetPlayVoiceEvent(string speechID)
        {
            stringBuilder.Clear();
            stringBuilder.Append("Play_");
            stringBuilder.Append(speechID);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Counterpart of GetPlayVoiceEvent: an ID of abc gives Stop_abc.
        /// </summary>
        private string GetStopVoiceEvent(string speechID)
        {
            stringBuilder.Clear();
            stringBuilder.Append("Stop_");
            stringBuilder.Append(speechID);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Filtering by type stops the dramatic advance input from stepping an immersive dialogue,
        /// and the reverse. After that it is handled like a click.
        /// </summary>
        public void OnNextDramaticConversation()
        {
            if (currentQueueDialogues == null || currentQueueDialogues.DialogueType() != DialogueTypes.Dramatic)
                return;

            OnDialogueHit();
        }

        /// <summary>
        /// Immersive counterpart of OnNextDramaticConversation.
        /// </summary>
        public void OnNextImmersiveConversation()
        {
            if (currentQueueDialogues == null || currentQueueDialogues.DialogueType() != DialogueTypes.Immersive)
                return;

            OnDialogueHit();
        }

        /// <summary>
        /// Ignored when nothing is showing or when a portrait step has input disabled.
        /// </summary>
        public void OnDialogueHit()
        {
            if (currentQueueDialogues == null)
                return;

            if (!enableInput)
                return;

            NextConversation();
        }

        /// <summary>
        /// Runs through all remaining lines at once without drawing speech. Along the way it
        /// applies only the state-changing script steps, so rewards and losses still happen.
        /// Portrait, location and image steps are passed over. The loop stops when a close nulls
        /// currentQueueDialogues.
        /// </summary>
        public void OnSkipConversation()
        {
            if (currentQueueDialogues == null)
                return;

            if (!enableInput)
                return;

            // Silences the voice of the line on screen before the fast-forward starts.
            if (displayingSpeechPanel!=null)
            {
                AkSoundEngine.StopAll(displayingSpeechPanel.gameObject);
            }

            do
            {
                if (currentQueueDialogues.IsFinished())
                {
                    CloseCurrentQueueDialogues();
                }
                else
                {
                    if (currentQueueDialogues.Next())
                    {
                        // Only lines reached by Next() are checked here. The line already on
                        // screen had its script run when it was shown.
                        DialogScriptObject dialogScriptObject = currentQueueDialogues.DialogueScriptType();
                        if (dialogScriptObject != null)
                        {
                            switch (dialogScriptObject.ScriptType)
                            {
                                case DialogueScriptTypes.ItemAdd:
                                    AddItem(dialogScriptObject.Attr1);
                                    break;
                                case DialogueScriptTypes.ItemRemove:
                                    RemoveItem(dialogScriptObject.Attr1);
                                    break;

                                case DialogueScriptTypes.CurrencyAdd:
                                    AddCurrency(dialogScriptObject.Attr1, dialogScriptObject.Attr2);
                                    break;
                                case DialogueScriptTypes.CurrencyRemove:
                                    RemoveCurrency(dialogScriptObject.Attr1, dialogScriptObject.Attr2);
                                    break;

                                case DialogueScriptTypes.OfficerAdd:
                                    AddOfficer(Convert.ToInt32(dialogScriptObject.Attr1));
                                    break;
                                case DialogueScriptTypes.OfficerRemove:
                                    RemoveOfficer(Convert.ToInt32(dialogScriptObject.Attr1));
                                    break;

                                case DialogueScriptTypes.ShipAdd:
                                    AddShip(Convert.ToInt32(dialogScriptObject.Attr1), dialogScriptObject.Attr2);
                                    break;
                                case DialogueScriptTypes.ShipRemove:
                                    RemoveShip(dialogScriptObject.Attr1);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }

            } while (currentQueueDialogues != null);
        }

        /// <summary>
        /// Returns true when the input was spent finishing text instead of advancing. A pending
        /// auto-advance timer is cancelled and returns false, so the click advances at once. A
        /// typing dramatic line is completed and starts the 5-second timer. An immersive line that
        /// is typing or completed is skipped. For example, a first click on a typing dramatic line
        /// completes it; a second click within 5 seconds cancels the timer and steps on.
        /// </summary>
        private bool IsSkipDialog()
        {
            bool result = false;
            if (delayConversationisCoroutine != null)
            {
                // stop auto next conversation coroutine
                StopCoroutine(delayConversationisCoroutine);
                delayConversationisCoroutine = null;
                result = false;
            }
            else
            {
                // With no dialogue there is nothing to skip, so the click is not consumed.
                if (currentQueueDialogues == null)
                    return result;
           
                DialogueTypes type = currentQueueDialogues.DialogueType();
                // is skip dialogs
                if (type == DialogueTypes.Dramatic)
                {
                    if (displayingSpeechPanel != null &&
                        displayingSpeechPanel.GetState() == SpeechBubbleComponent.ESpeechBubbleState.Typing)
                    {
                        displayingSpeechPanel.SkipSpeech();
                        AkSoundEngine.StopAll(displayingSpeechPanel.gameObject);
                        delayConversationisCoroutine = StartCoroutine(DelayNextConversation());
                        result = true;
                    }
                }
                else if (type == DialogueTypes.Immersive)
                {
                    if (displayingSpeechPanel != null &&
                    (displayingSpeechPanel.GetState() == SpeechBubbleComponent.ESpeechBubbleState.Typing ||
                     displayingSpeechPanel.GetState() == SpeechBubbleComponent.ESpeechBubbleState.Completed))
                    {
                        displayingSpeechPanel.SkipSpeech();
                        AkSoundEngine.StopAll(displayingSpeechPanel.gameObject);
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Destroys the battle bubble and clears the current dialogue, which ends the loop in
        /// DisplayImmersiveDialogueInQueue. It also turns input and the hit area off.
        /// </summary>
        private void CloseImmersiveDialogue()
        {
            if (currentSpeechBubble != null)
                Destroy(currentSpeechBubble.gameObject);

            displayingSpeechPanel = null;
            currentQueueDialogues = null;

            enableInput = false;
            dialogueHitArea.gameObject.SetActive(false);
        }

        /// <summary>
        /// Destroys every panel and both portraits and cancels any pending auto-advance. Clearing
        /// currentQueueDialogues releases the WaitUntil in DisplayDramaticDialogueInQueue.
        /// </summary>
        private void CloseDramaticDialogue()
        {
            foreach (SpeechBubbleComponent speechPanel in currentSpeechPanels)
                Destroy(speechPanel.gameObject);

            if (currentRightPortrait != null)
                Destroy(currentRightPortrait.gameObject);

            if (currentLeftPortrait != null)
                Destroy(currentLeftPortrait.gameObject);

            if (delayConversationisCoroutine != null)
            {
                StopCoroutine(delayConversationisCoroutine);
                delayConversationisCoroutine = null;
            }

            currentQueueDialogues = null;
            displayingSpeechPanel = null;
            enableInput = false;
        }

        /// <summary>
        /// Maps a speaker type to officer data using enum value ranges: below 10 is the player,
        /// above 15 the enemy, and 10 to 15 the ally. OfficerID is checked first and treats index
        /// as an officer ID. Random variants pick among the tables filled by the Setup methods. Any
        /// lookup with no match returns null.
        /// </summary>
        public OfficersData GetSpeakerOfficer(WhoSpeakTypes speakTypes, int index = 0)
        {
            int acctualEnumIndex = (int)speakTypes;


            if (speakTypes == WhoSpeakTypes.OfficerID)
            {
                // direct pass in id
                return OfficersManager.Inst.GetOfficerData(index);
            }
           
            if (acctualEnumIndex < 10)
            {
                if (speakTypes == WhoSpeakTypes.PlayerOfficerRandom || speakTypes == WhoSpeakTypes.PlayerAnyOfficer)
                {
                    // Picks uniformly across player VIPs and role officers together. For example,
                    // with 2 VIPs and 3 role officers, Range gives 0 to 4: 0 or 1 selects that
                    // VIP, while 3 becomes 3 - 2 = 1 and selects the second role entry in
                    // dictionary order.
                    int playerOfficerCount = playerShipVIP.Count + playerShipOfficer.Count;
                    int randomIndex = UnityEngine.Random.Range(0, playerOfficerCount);
                    if (randomIndex < playerShipVIP.Count)
                    {
                        speakTypes = WhoSpeakTypes.VIP;
                        index = randomIndex;
                    }
                    else
                    {
                        randomIndex -= playerShipVIP.Count;
                        speakTypes = playerShipOfficer.ElementAt(randomIndex).Key;
                    }
                }

                if (speakTypes == WhoSpeakTypes.PlayerAnyVIP)
                {
                    speakTypes = WhoSpeakTypes.VIP;
                    // With no VIPs, Range(0, 0) returns 0 and the VIP branch below returns null.
                    index = UnityEngine.Random.Range(0, playerShipVIP.Count);
                }
                
                if(speakTypes == WhoSpeakTypes.PlayerAnyNonVIP)
                {
                    if (playerShipOfficer.Count == 0) return null;
                    System.Random rand = new System.Random();
                    WhoSpeakTypes randomSpeaker = playerShipOfficer.ElementAt(rand.Next(0, playerShipOfficer.Count)).Key;
                    return playerShipOfficer[randomSpeaker];
                }
            

                if (speakTypes == WhoSpeakTypes.VIP)
                {
                    // Only an index past the end is rejected; both random branches keep the index
                    // inside the list.
                    if (playerShipVIP.Count == 0 || index > playerShipVIP.Count - 1)
                    {
                        return null;
                    }

                    return playerShipVIP[index];
                }

                if (playerShipOfficer.ContainsKey(speakTypes))
                {
                    return playerShipOfficer[speakTypes];
                }

                return null;
            }
            else if (acctualEnumIndex > 15)
            {
                // enemy
                if (enemyShipOfficer.Count == 0) return null;

                if (speakTypes == WhoSpeakTypes.EnemyOfficerRandom|| speakTypes == WhoSpeakTypes.EnemyAnyOfficer)
                {
                    System.Random rand = new System.Random();
                    WhoSpeakTypes randomSpeaker = enemyShipOfficer.ElementAt(rand.Next(0, enemyShipOfficer.Count)).Key;
                    return enemyShipOfficer[randomSpeaker];
                }

                if (speakTypes == WhoSpeakTypes.EnemyAnyVIP)
                {
                    speakTypes = WhoSpeakTypes.EnemyVIP;
                    // With no enemy VIPs, Range gives 0 and the EnemyVIP check below returns null.
                    index= UnityEngine.Random.Range(0, enemyShipVIP.Count);
                }

                if (speakTypes == WhoSpeakTypes.EnemyAnyNonVIP)
                {
                    if (enemyShipOfficer.Count == 0) return null;
                    System.Random rand = new System.Random();
                    WhoSpeakTypes randomSpeaker = enemyShipOfficer.ElementAt(rand.Next(0, enemyShipOfficer.Count)).Key;
                    return enemyShipOfficer[randomSpeaker];
                }
                

                if (speakTypes == WhoSpeakTypes.EnemyVIP)
                {
                    if (enemyShipVIP.Count == 0||index > enemyShipVIP.Count - 1)
                    {
                        return null;
                    }

                    return enemyShipVIP[index];
                }

               

                if (enemyShipOfficer.ContainsKey(speakTypes))
                {
                    return enemyShipOfficer[speakTypes];
                }

                return null;
            }
            else
            {
                //ally
                if (allieShipOfficer.Count == 0)
                {
                    return null;
                }

                if (speakTypes == WhoSpeakTypes.AllieOfficerRandom)
                {
                    System.Random rand = new System.Random();
                    WhoSpeakTypes randomSpeaker = allieShipOfficer.ElementAt(rand.Next(0, allieShipOfficer.Count)).Key;
                    return allieShipOfficer[randomSpeaker];
                }

                if (allieShipOfficer.ContainsKey(speakTypes))
                {
                    return allieShipOfficer[speakTypes];
                }

                return null;
            }
        }

        /// <summary>
        /// Falls back to the raw speechId when there is no speaker or the speaker's data fails to
        /// load. Otherwise it reads the speech's LocID field.
        /// </summary>
        public string GetSpeechLocID(string speakerId, string speechId)
        {
            if (speakerId == "" || speakerId == null) return speechId;
            if (!LoadAndCheckSpeechData(speakerId)) return speechId;

            return NarrativeDataManager.Inst.GetSpeech(speakerId, speechId, "LocID");
        }

        /// <summary>
        /// Each failure path returns the speechId followed by a readable reason instead of a LocID.
        /// When the speech has more than one key, one key is picked at random and read as the field
        /// name. For example, with 3 keys, Range(0, 3) picks index 0, 1 or 2. With one key, the
        /// LocID field is read.
        /// </summary>
        public string GetRandomSpeechLocID(string speakerId, string speechId)
        {
            if (speakerId == "" || speakerId == null) return speechId + " : speakerId empty";
            if (!LoadAndCheckSpeechData(speakerId)) return speechId + " : speaker " + speakerId + " has no speechid";

            string[] speechLocIds = NarrativeDataManager.Inst.GetSpeechKeyList(speakerId, speechId);
            if (speechLocIds == null) return speechId + " : speaker " + speakerId + " has no speechid";

            List<string> speechLocIdsList = speechLocIds.ToList();
            if (speechLocIdsList.Count > 1)
            {
                int rand = UnityEngine.Random.Range(0, speechLocIdsList.Count);
                string locId = speechLocIdsList.ElementAt(rand);
                return NarrativeDataManager.Inst.GetSpeech(speakerId, speechId, locId);
            }
            else
            {
                return NarrativeDataManager.Inst.GetSpeech(speakerId, speechId, "LocID");
            }
        }

        /// <summary>
        /// Removes the click-to-advance hint on the first hit after a line is set up, then drops
        /// itself from the hit event.
        /// </summary>
        private void CancelTriggerEventClickToAdvance()
        {
            PersistencePanel.Inst.ContextSensitivePanel.CancelTriggerEvent(ContextSensitivePanel.ContextTypes.ClickToAdvance);
            dialogueHitArea.OnDialogueHit -= CancelTriggerEventClickToAdvance;
        }

        /// <summary>
        /// Called by the context panel to show or hide the hint. It unregisters itself once the
        /// hint is hidden or no panel is showing, so later hint changes do not touch a stale
        /// bubble.
        /// </summary>
        private void SetDisplayContextClickToContinue(bool show)
        {
            if (displayingSpeechPanel != null)
            {
                displayingSpeechPanel.ShowClickToAdvance(show);
            }

            if (!show || displayingSpeechPanel == null)
            {
                PersistencePanel.Inst.ContextSensitivePanel.SetContextSensitiveCallback(null);
            }
        }

        /// <summary>
        /// portraitSide must be Left or Right; any other value leaves the portrait null, and the
        /// next line throws. A portrait is named after the speaker and given its sprite only when
        /// it is first activated. A different speaker on an already active side keeps the earlier
        /// name and sprite until that side slides out.
        /// </summary>
        SpeakerPortrait GetPortraitSide(string portraitSide)
        {
            SpeakerPortrait tmpSpeakerPortrait = null;
            if (portraitSide == "Left")
            {
                if (currentLeftPortrait == null)
                    tmpSpeakerPortrait = currentLeftPortrait = Instantiate(LeftPortraitTemplate, LeftPortraitContrainer.transform);
                else
                    tmpSpeakerPortrait = currentLeftPortrait;
            }
            else if (portraitSide == "Right")
            {
                if (currentRightPortrait == null)
                    tmpSpeakerPortrait = currentRightPortrait = Instantiate(RightPortraitTemplate, RightPortraitContrainer.transform);
                else
                    tmpSpeakerPortrait = currentRightPortrait;
            }

            if (!tmpSpeakerPortrait.gameObject.activeInHierarchy)
            {
                tmpSpeakerPortrait.name = currentQueueDialogues.BubbleKey() + "_Portrait";
                tmpSpeakerPortrait.gameObject.SetActive(true);
                tmpSpeakerPortrait.SetPortrait(OfficersManager.Inst.GetOfficerPortraitSprite(currentQueueDialogues.SpeakerVisualId()));
            }

            return tmpSpeakerPortrait;
        }

        /// <summary>
        /// Input stays off while the portrait animates. The transition callback calls
        /// NextConversation, which continues the script. Only SlideIn and SlideOut are acted on.
        /// </summary>
        void ControlPortrait(string portraitEvent, string portraitSide)
        {
            enableInput = false;

            SpeakerPortrait tmpSpeakerPortrait = GetPortraitSide(portraitSide);

            if (portraitEvent == "SlideIn")
            {
                tmpSpeakerPortrait.UiTransition.PlayTransitionIn(() => { NextConversation(); }, true);
            }
            else if (portraitEvent == "SlideOut")
            {
                tmpSpeakerPortrait.UiTransition.PlayTransitionOut(() =>
                {
                    // The side's field is cleared before Destroy, so the next GetPortraitSide for
                    // that side builds a fresh portrait.
                    if (portraitSide == "Left")
                        currentLeftPortrait = null;
                    else if (portraitSide == "Right")
                        currentRightPortrait = null;

                    Destroy(tmpSpeakerPortrait.gameObject);
                    NextConversation();
                }, true);
            }
        }

        /// <summary>
        /// A jump level that fails to parse becomes 0. The step does not wait for the animation and
        /// advances at once.
        /// </summary>
        void JumpPortrait(string levelString, string portraitSide)
        {
            int jumpLevel;
            if (!int.TryParse(levelString, out jumpLevel))
            {
                jumpLevel = 0;
            }

            enableInput = false;
            var speakerPortrait = GetPortraitSide(portraitSide);
            speakerPortrait.UiTransition.PlayAnimationJump(jumpLevel);
            NextConversation();
        }

        /// <summary>
        /// Parses the level the same way as JumpPortrait, with 0 on failure, then advances at once.
        /// </summary>
        void ShakePortrait(string levelString, string portraitSide)
        {
            int jumpLevel;
            if (!int.TryParse(levelString, out jumpLevel))
            {
                jumpLevel = 0;
            }

            enableInput = false;
            var speakerPortrait = GetPortraitSide(portraitSide);
            speakerPortrait.UiTransition.PlayAnimationJump(jumpLevel);
            NextConversation();
        }

        /// <summary>
        /// Starts the emoticon on the chosen portrait and moves on without waiting for it.
        /// </summary>
        void PlayPortraitEmoticon(string emoString, string portraitSide)
        {
            enableInput = false;
            var speakerPortrait = GetPortraitSide(portraitSide);
            speakerPortrait.PlayEmoticon(emoString);
            NextConversation();
        }

        /// <summary>
        /// Applies the style and moves on at once; input stays off until a later step turns it back
        /// on.
        /// </summary>
        void SetPortraitStyle(string portraitStyle, string portraitSide)
        {
            enableInput = false;
            var speakerPortrait = GetPortraitSide(portraitSide);
            speakerPortrait.SetPortraitStyle(portraitStyle);
            NextConversation();
        }

        /// <summary>
        /// Attr1 holds a comma-separated list of IDs. Split does not trim, so "a, b" yields " b".
        /// Key items and literature go to the treasury, count once toward quest progress and
        /// refresh port locations. Other items go to the active ship. The result bubble appears
        /// only when at least one item is visible; otherwise the dialogue steps on.
        /// </summary>
        void AddItem(string itemIdStrings)
        {
            string[] items = itemIdStrings.Split(char.Parse(","));
            List<string> itemsList = new List<string>();
            for (int i = 0; i < items.Length; i++)
            {
                itemsList.Add(items[i]);
            }

            bool isShowText = false;
            var travelContrller = SceneController.Inst.GetGameController<TravelController>();
            foreach (var itemID in itemsList)
            {
                string itemNameText = LocalizationManager.Inst.GetLocalizedValue(GameItemManager.Inst.GetShortnameByID(itemID));
                GameData.Item.ItemTypes itemType = GameItemManager.Inst.GetTypeByID(itemID);

                if (itemType == Item.ItemTypes.KeyItem || itemType == Item.ItemTypes.Literature)
                {
                    // The notification fires only on the first receipt of a visible item. The item
                    // itself is added whether or not it was received before.
                    if (!PlayerManager.Inst.Inventory.IsItemRecieved(itemID))
                    {
                        if (GameItemManager.Inst.GetItemData(itemID).Visibility != GameData.Item.ItemVisibility.Hidden)
                        {
                            GUINotificationManager.Inst.AddTeasuryNotify(itemID, $"{GetType()} AddItem keyItem/Literature itemID: {itemID}");
                        }
                    }
                    PlayerManager.Inst.Inventory.Add(itemID, PlayerData.Inventory.LOCATION_TYPES.Treasury, 0, null);
                    string message = string.Format(LocalizationManager.Inst.GetLocalizedValue("killfeed_keyitem_obtain"), itemNameText);
                    KillFeedManager.inst.BroadcastKeyItemObtainMessage(itemID);

                    PlayerManager.Inst.Quests.UpdateProgressQuestItem(itemID, 1);
                    travelContrller.RefreshPortLocation();
                }
                else
                {
                    if (!PlayerManager.Inst.Inventory.IsItemRecieved(itemID))
                    {
                        if (GameItemManager.Inst.GetItemData(itemID).Visibility != GameData.Item.ItemVisibility.Hidden)
                        {
                            GUINotificationManager.Inst.AddInventoryNotify(itemID);
                        }
                    }

                    PlayerManager.Inst.Inventory.Add(itemID, PlayerData.Inventory.LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.ActiveShip);
                }

                // Each visible item gets its own system log line, and that also decides whether
                // the result bubble is shown.
                if (GameItemManager.Inst.GetItemData(itemID).Visibility != GameData.Item.ItemVisibility.Hidden)
                {
                    string message = LocalizationManager.Inst.GetLocalizedValue("dialogue_yourecieveditem") + " : " + "<style=lawngreen>" + itemNameText + "</style>";
                    MessageSystem.GetInstance().AddMessage(MessageSystem.MessageType.System, message);
                    isShowText = true;
                }

            }

            if (isShowText)
            {
                enableInput = true;
                displayingSpeechPanel = Instantiate(ItemBubbleTemplate, SpeechContrainer.transform);
                displayingSpeechPanel.name = "Speech_" + currentQueueDialogues.ConversationIndex();
                displayingSpeechPanel.gameObject.SetActive(true);
                displayingSpeechPanel.SetPermanenceSpeech(LocalizationManager.Inst.GetLocalizedValue("dialogue_yourecieveditem") + ":", -1, -1, -1);
                currentSpeechPanels.Add(displayingSpeechPanel);
                ((ItemBubble)displayingSpeechPanel).SetupItems(itemsList);

                bool isOfficerGained = false;
                foreach (var item in itemsList)
                {
                    // If any added item is an officer, the promotion sound plays instead of the
                    // tray sound.
                    if (GameItemManager.Inst.GetTypeByID(item) == Item.ItemTypes.Officer)

                    {
                        isOfficerGained = true;
                    }
                }
                if (isOfficerGained)
                {
                    AkSoundEngine.PostEvent("Play_GUI_Promote_Officer", CameraManager.Inst.MainCamera.gameObject);
                }
                else
                {
                    AkSoundEngine.PostEvent("Play_GUI_Tray_In", CameraManager.Inst.MainCamera.gameObject);
                }

            }
            else
            {
                // Every item is hidden, so nothing is shown and the dialogue continues without a
                // click.
                NextConversation();
            }

            // Inventory and quests are both marked changed, because key items also update quest
            // progress.
            PlayerManager.Inst.Inventory.SetDataChanged();
            PlayerManager.Inst.Quests.SetDataChanged();


        }

        /// <summary>
        /// Uses the same comma-separated ID list as AddItem, and the removal is broadcast for every
        /// ID before type checks. Key items are removed by ID. Other items are looked up on the
        /// active ship and the first match is removed by UUID, while a missing item is passed over.
        /// The bubble appears only when a visible item is in the list.
        /// </summary>
        void RemoveItem(string itemIdStrings)
        {
            string[] items = itemIdStrings.Split(char.Parse(","));
            List<string> itemsList = new List<string>();
            for (int i = 0; i < items.Length; i++)
            {
                itemsList.Add(items[i]);
            }

            bool isShowText = false;
            var travelContrller = SceneController.Inst.GetGameController<TravelController>();
            foreach (var itemID in itemsList)
            {
                GameData.Item.ItemTypes itemType = GameItemManager.Inst.GetTypeByID(itemID);
                
                KillFeedManager.inst.BroadcastKeyItemRemoveMessage(itemID);

                if (itemType == Item.ItemTypes.KeyItem || itemType == Item.ItemTypes.Literature)
                {
                    PlayerManager.Inst.Inventory.RemoveKeyItemByID(itemID);

                  
                }
                else
                {
                    var item = PlayerManager.Inst.Inventory.FindItemInLocation(
                        new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.ActiveShip), itemID);
                    if(item !=null)
                        PlayerManager.Inst.Inventory.RemoveItemByUUID(item.UUID);
                }
                GUINotificationManager.Inst.RemoveItemNotify(itemID);

                if(GameItemManager.Inst.GetItemData(itemID).Visibility != GameData.Item.ItemVisibility.Hidden)
                {
                    isShowText = true;
                }
            }

            if (isShowText)
            {
                enableInput = true;
                displayingSpeechPanel = Instantiate(ItemBubbleTemplate, SpeechContrainer.transform);
                displayingSpeechPanel.name = "Speech_" + currentQueueDialogues.ConversationIndex();
                displayingSpeechPanel.gameObject.SetActive(true);
                displayingSpeechPanel.SetPermanenceSpeech(LocalizationManager.Inst.GetLocalizedValue("dialogue_itemwasremoved") + ":", -1, -1, -1);
                currentSpeechPanels.Add(displayingSpeechPanel);
                ((ItemBubble)displayingSpeechPanel).SetupItems(itemsList);
            }
            else
            {
                // Every item is hidden, so the dialogue steps on without a click.
                NextConversation();
            }

            PlayerManager.Inst.Inventory.SetDataChanged();
        }

        /// <summary>
        /// VIPs join the active ship at once. They are assigned to its skill system, and the tabs
        /// and player speaker tables are rebuilt. Other officers go to a warehouse location
        /// computed from the save port ID. An officer with a quest line also starts that quest at
        /// step 0 and posts a notification.
        /// </summary>
        void AddOfficer(int officerId)
        {
            OfficersData newGetOfficer = OfficersManager.Inst.GetOfficerData(officerId);

            GameData.Officers.OfficerSaveData newOfficer;
            if (newGetOfficer.OFFICERTYPES == OfficerTypes.VIP)
            {
                //vip
                newOfficer = PlayerManager.Inst.Officers.Add(newGetOfficer, PlayerData.Inventory.LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.ActiveShip);

                Airship playerShip = PlayerManager.Inst.Airship.GetPlayerShip();
                playerShip.OfficerSkillSystem.AssignShipOfficer(newOfficer);

                PersistencePanel.Inst.OfficerTabsPanel.Init();
                // Rebuilding here lets the new VIP be chosen as a speaker later in the same
                // dialogue.
                SetupPlayerShip(playerShip.OfficerSkillSystem.Officers);
            }
            else
            {
                newOfficer = PlayerManager.Inst.Officers.Add(newGetOfficer, PlayerData.Inventory.LOCATION_TYPES.Warehouse, PlayerManager.Inst.Profile.SavePortID - 100000);
            }

            #region check if added officer is started a quest line
            if (!string.IsNullOrEmpty(newGetOfficer.QuestLineID))
            {
                QuestList questToStart = QuestManager.Inst.GetQuestListByID(newGetOfficer.QuestLineID);
                var newQuest = PlayerManager.Inst.Quests.AddNewQuestLineData(questToStart, 0);

                //check if new officer has relate quest id, auto trigger its quest line
                PlayerManager.Inst.Quests.SetQuestNotificationKey(questToStart.QuestLineID, new List<string>() { newOfficer.UUID });

                //notification
                GUINotificationManager.Inst.AddOfficerQuestNotify(newOfficer.UUID, newQuest.QuestLineID, newQuest.CurrentQuest);
                PlayerManager.Inst.Quests.SetDataChanged();
            }
            #endregion

            enableInput = true;
            displayingSpeechPanel = Instantiate(OfficerBubbleTemplate, SpeechContrainer.transform);
            displayingSpeechPanel.name = "Speech_" + currentQueueDialogues.ConversationIndex();
            displayingSpeechPanel.gameObject.SetActive(true);
            displayingSpeechPanel.SetPermanenceSpeech(LocalizationManager.Inst.GetLocalizedValue(newGetOfficer.Fullname), -1, -1, -1);
            currentSpeechPanels.Add(displayingSpeechPanel);
            ((OfficerBubble)displayingSpeechPanel).SetupOfficer(newGetOfficer);
            ((OfficerBubble)displayingSpeechPanel).SetupHeaderText(LocalizationManager.Inst.GetLocalizedValue("dialogue_newofficerjoined"));
            AkSoundEngine.PostEvent("Play_GUI_Promote_Officer", CameraManager.Inst.MainCamera.gameObject);
            PlayerManager.Inst.Officers.SetDataChanged();
        }

        void RemoveOfficer(int officerId)
        {
            // Unknown officers return at once, without a panel or any step. The dialogue then
            // waits for the next input with whatever enableInput state it had.
            GameData.Officers.OfficerSaveData officerToRemove = PlayerManager.Inst.Officers.FindOfficerByBaseID(officerId);
            if (officerToRemove == null) return;

            // Only an officer on the active ship is detached from its skills and part commands,
            // after which the tabs and speaker tables are rebuilt.
            if (officerToRemove.Location.LocationType
                == PlayerData.Inventory.LOCATION_TYPES.Ship && officerToRemove.Location.LocationId
                == PlayerManager.Inst.Profile.ActiveShip)
            {
                Airship playerShip = PlayerManager.Inst.Airship.GetPlayerShip();
                playerShip.OfficerSkillSystem.RemoveShipOfficer(officerToRemove);
                playerShip.PartSystem.RemoveOfficerFromCommand(officerToRemove.UUID);

                PersistencePanel.Inst.OfficerTabsPanel.Init();
                SetupPlayerShip(playerShip.OfficerSkillSystem.Officers);
            }

            enableInput = true;
            // The panel is built from base officer data before the save entry is removed.
            OfficersData officerData = OfficersManager.Inst.GetOfficerData(officerId);
            displayingSpeechPanel = Instantiate(OfficerBubbleTemplate, SpeechContrainer.transform);
            displayingSpeechPanel.name = "Speech_" + currentQueueDialogues.ConversationIndex();
            displayingSpeechPanel.gameObject.SetActive(true);
            displayingSpeechPanel.SetPermanenceSpeech(LocalizationManager.Inst.GetLocalizedValue(officerData.Fullname), -1, -1, -1);
            currentSpeechPanels.Add(displayingSpeechPanel);
            ((OfficerBubble)displayingSpeechPanel).SetupOfficer(officerData);
            ((OfficerBubble)displayingSpeechPanel).SetupHeaderText(LocalizationManager.Inst.GetLocalizedValue("dialogue_officerleft"));
            PlayerManager.Inst.Officers.Remove(officerToRemove);
            PlayerManager.Inst.Officers.SetDataChanged();
        }

        /// <summary>
        /// The result panel is shown before the ship is given to the player. The new ship is
        /// registered with a WorldMap location type.
        /// </summary>
        void AddShip(int shipID, string originId)
        {
            enableInput = true;
            displayingSpeechPanel = Instantiate(AirframeBubbleTemplate, SpeechContrainer.transform);
            displayingSpeechPanel.name = "Speech_" + currentQueueDialogues.ConversationIndex();
            displayingSpeechPanel.gameObject.SetActive(true);
            currentSpeechPanels.Add(displayingSpeechPanel);
            ShipData data = AirshipManager.Inst.GetShipDataByShipId(shipID);
            displayingSpeechPanel.SetPermanenceSpeech(LocalizationManager.Inst.GetLocalizedValue(data.GetShipName()), -1, -1, -1);
            ((AirframeBubble)displayingSpeechPanel).SetupShip(data, shipID);
            ((AirframeBubble)displayingSpeechPanel).SetupHeaderText(LocalizationManager.Inst.GetLocalizedValue("dialogue_newairframeunlocked"));
            

            PlayerManager.Inst.Airship.AddNewShipToPlayer(shipID, originId, -1, PlayerData.Inventory.LOCATION_TYPES.WorldMap);
            PlayerManager.Inst.Airship.SetDataChanged();
            PlayerManager.Inst.Inventory.SetDataChanged();
            AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);

        }

        

        /// <summary>
        /// The ship is marked temporarily removed through a status change, not deleted. Its data is
        /// read before that change, for the panel.
        /// </summary>
        void RemoveShip(string originId)
        {
            enableInput = true;
            displayingSpeechPanel = Instantiate(AirframeBubbleTemplate, SpeechContrainer.transform);
            displayingSpeechPanel.name = "Speech_" + currentQueueDialogues.ConversationIndex();
            displayingSpeechPanel.gameObject.SetActive(true);
            currentSpeechPanels.Add(displayingSpeechPanel);
            ShipData data = PlayerManager.Inst.Airship.GetShipDataFromOriginId(originId);
            displayingSpeechPanel.SetPermanenceSpeech(LocalizationManager.Inst.GetLocalizedValue(data.GetShipName()), -1, -1, -1);
            ((AirframeBubble)displayingSpeechPanel).SetupShip(data);
            ((AirframeBubble)displayingSpeechPanel).SetupHeaderText(LocalizationManager.Inst.GetLocalizedValue("dialogue_airframewasremoved"));

            PlayerManager.Inst.Airship.ChangePlayerShipStatus(originId, ShipDetailData.ShipStatus.TemporyRemoved);
            PlayerManager.Inst.Airship.SetDataChanged();
            PlayerManager.Inst.Inventory.SetDataChanged();
        }

        /// <summary>
        /// An amount that fails to parse is logged to the debug console and returns without a panel
        /// or a step. A valid amount is added to the given currency, and the header display is then
        /// refreshed from currency1 whatever type was added.
        /// </summary>
        void AddCurrency(string currencyType, string amountString)
        {
            int amountCurrency;
            if (!int.TryParse(amountString, out amountCurrency))
            {
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Item Amount</color>");
                return;
            }
            enableInput = true;
            displayingSpeechPanel = Instantiate(ItemBubbleTemplate, SpeechContrainer.transform);
            displayingSpeechPanel.name = "Speech_" + currentQueueDialogues.ConversationIndex();
            displayingSpeechPanel.gameObject.SetActive(true);
            displayingSpeechPanel.SetPermanenceSpeech(LocalizationManager.Inst.GetLocalizedValue("dialogue_yourecievedcurrency") + ":", -1, -1, -1);
            currentSpeechPanels.Add(displayingSpeechPanel);
            ((ItemBubble)displayingSpeechPanel).SetupCurrency(currencyType, amountCurrency);

            PlayerManager.Inst.Inventory.AddCurrency(currencyType, amountCurrency);

            PlayerManager.Inst.Inventory.SetDataChanged();

            AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
            PersistencePanel.Inst.SetCurrencyAmount(PlayerManager.Inst.Inventory.GetCurrency("currency1"));
        }

        /// <summary>
        /// Removal reuses AddCurrency with the negated amount, so "50" becomes AddCurrency(type,
        /// -50). The header display is then refreshed from currency1.
        /// </summary>
        void RemoveCurrency(string currencyType, string amountString)
        {
            int amountCurrency;
            if (!int.TryParse(amountString, out amountCurrency))
            {
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Item Amount</color>");
                return;
            }
            enableInput = true;
            displayingSpeechPanel = Instantiate(ItemBubbleTemplate, SpeechContrainer.transform);
            displayingSpeechPanel.name = "Speech_" + currentQueueDialogues.ConversationIndex();
            displayingSpeechPanel.gameObject.SetActive(true);
            displayingSpeechPanel.SetPermanenceSpeech(LocalizationManager.Inst.GetLocalizedValue("dialogue_youcurrencywasremoved") + ":", -1, -1, -1);
            currentSpeechPanels.Add(displayingSpeechPanel);
            ((ItemBubble)displayingSpeechPanel).SetupCurrency(currencyType, amountCurrency);

            PlayerManager.Inst.Inventory.AddCurrency(currencyType, -amountCurrency);
            PlayerManager.Inst.Inventory.SetDataChanged();

            AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
            PersistencePanel.Inst.SetCurrencyAmount(PlayerManager.Inst.Inventory.GetCurrency("currency1"));
        }

        /// <summary>
        /// locationName selects the sprite, and locationMessage is a localization key for the
        /// caption.
        /// </summary>
        void ShowLocation(string locationName, string locationMessage)
        {
            enableInput = true;
            displayingSpeechPanel = Instantiate(LocationImageBubbleTemplate, SpeechContrainer.transform);
            displayingSpeechPanel.name = "Speech_" + currentQueueDialogues.ConversationIndex();
            displayingSpeechPanel.gameObject.SetActive(true);
            displayingSpeechPanel.SetPermanenceSpeech(LocalizationManager.Inst.GetLocalizedValue(locationMessage), -1, -1, 0.5f);
            ((LocationImageBubble)displayingSpeechPanel).LoadLocationSprite(locationName);
            currentSpeechPanels.Add(displayingSpeechPanel);
        }

        /// <summary>
        /// Image-only panel with empty speech text; imageName selects the sprite.
        /// </summary>
        void ImageDisplay(string imageName)
        {
            enableInput = true;
            displayingSpeechPanel = Instantiate(ImageNarrationBubbleTemplate, SpeechContrainer.transform);
            displayingSpeechPanel.name = "Speech_" + currentQueueDialogues.ConversationIndex();
            displayingSpeechPanel.gameObject.SetActive(true);
            displayingSpeechPanel.SetPermanenceSpeech("", -1, -1, -1);
            ((ImageNarrationBubble)displayingSpeechPanel).LoadDisplaySprite(imageName);
            currentSpeechPanels.Add(displayingSpeechPanel);
        }

        /// <summary>
        /// Uses the same ranges as GetSpeakerOfficer, except that ally values from 10 to 15 go on
        /// the Player side like values below 10.
        /// </summary>
        public static MessageSystem.EMessageSpeakerSide GetSpeakerSide(WhoSpeakTypes whoSpeakType)
        {
            int index = (int)whoSpeakType;
            if (index < 10) return MessageSystem.EMessageSpeakerSide.Player;
            if (index > 15) return MessageSystem.EMessageSpeakerSide.Enemy;
            return MessageSystem.EMessageSpeakerSide.Player;
        }

        /// <summary>
        /// Returns a folder path, relative and ending with a slash, for each situation. Situations
        /// not listed give an empty string.
        /// </summary>
        public static string GetDialogueDirectory(DialogSituationTypes situation)
        {
            string directory;

            switch (situation)
            {
                case DialogSituationTypes.ScriptedEncounterStart:
                    directory = "Encounters/ScriptedEncounters/Start/";
                    break;
                case DialogSituationTypes.ScriptedEncounterEnd:
                    directory = "Encounters/ScriptedEncounters/End/";
                    break;
                case DialogSituationTypes.ScriptedEncounterRetreated:
                    directory = "Encounters/ScriptedEncounters/Retreat/";
                    break;
                case DialogSituationTypes.ScriptedEncounterSpot:
                    directory = "Encounters/ScriptedEncounters/Spot/";
                    break;
                case DialogSituationTypes.ScriptedEncounterDefeatSurrender:
                    directory = "Encounters/ScriptedEncounters/DefeatedSurrender/";
                    break;
                case DialogSituationTypes.ScriptedEncounterVictorySurrender:
                    directory = "Encounters/ScriptedEncounters/VictorySurrender/";
                    break;

                case DialogSituationTypes.RandomEncounterStart:
                    directory = "Encounters/RandomEncounters/Start/";
                    break;
                case DialogSituationTypes.RandomEncounterEnd:
                    directory = "Encounters/RandomEncounters/End/";
                    break;
                case DialogSituationTypes.RandomEncounterRetreated:
                    directory = "Encounters/RandomEncounters/Retreat/";
                    break;
                case DialogSituationTypes.RandomEncounterSpot:
                    directory = "Encounters/RandomEncounters/Spot/";
                    break;
                case DialogSituationTypes.RandomEncounterDefeatSurrender:
                    directory = "Encounters/RandomEncounters/DefeatedSurrender/";
                    break;
                case DialogSituationTypes.RandomEncounterVictorySurrender:
                    directory = "Encounters/RandomEncounters/VictorySurrender/";
                    break;

                case DialogSituationTypes.PortApproach:
                    directory = "Port/Approach/";
                    break;
                case DialogSituationTypes.PortSpot:
                    directory = "Port/Spot/";
                    break;
                case DialogSituationTypes.PortArrival:
                    directory = "Port/Arrival/";
                    break;
                case DialogSituationTypes.PortDeparture:
                    directory = "Port/Departure/";
                    break;
                case DialogSituationTypes.Facilities:
                    directory = "Port/Facilities/";
                    break;

                case DialogSituationTypes.HostileLoseCondition:
                    directory = "Encounters/BattleConditions/HostileLose/";
                    break;
                case DialogSituationTypes.HostileOpenFireCondition:
                    directory = "Encounters/BattleConditions/HostileOpenFire/";
                    break;
                case DialogSituationTypes.HostileIntegrityCondition:
                    directory = "Encounters/BattleConditions/HostileIntegrity/";
                    break;
                case DialogSituationTypes.PlayerIntegrityCondition:
                    directory = "Encounters/BattleConditions/PlayerIntegrity/";
                    break;
                case DialogSituationTypes.BattleStart:
                    directory = "Encounters/BattleConditions/BattleStart/";
                    break;

                case DialogSituationTypes.Quest:
                    directory = "Quest/";
                    break;
                case DialogSituationTypes.Other:
                    directory = "Other/";
                    break;
                default:
                    directory = "";
                    break;
            }

            return directory;
        }
    }
}
