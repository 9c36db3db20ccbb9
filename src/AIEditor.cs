/*
 * Drives a Unity screen for browsing and editing PluggableAI state assets. It loads State, Action
 * and Decision assets from Resources folders, builds toggle and button rows by cloning template
 * rows, and swaps panels through one ChangeState switch. Picking a state row sets selectedState,
 * and Apply then copies that state's name, actions and transitions into working lists for the
 * editor panel. The action, decision and target pickers write into those lists by row index, and a
 * second Apply in the editor writes fresh copies back onto selectedState. currentState decides
 * what Back, Apply, CreateNewState and RemoveState do.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PluggableAI;

public class AIEditor : MonoBehaviour
{
    /// <summary>
    /// Static handle assigned in Awake; with more than one instance, the last one to wake wins.
    /// </summary>
    public static AIEditor inst;

    /// <summary>
    /// Written only by ChangeState. The nested enum below is also named State, so inside this class
    /// the bare name means the enum and AI assets must be written as PluggableAI.State.
    /// </summary>
    private State currentState;
    /// <summary>
    /// The four *_Editor values open a picker over the editor: for them ChangeState toggles only
    /// the two buttons and the three picker panels, leaving editorPanel and the selection panels as
    /// they were.
    /// </summary>
    public enum State
    {
        Main,
        AiTypeStateSelection,
        SubStateSelection,
        BehaviorEditor,
        ActionSelection_Editor,
        DecisionSelection_Editor,
        TrueStateSelection_Editor,
        FalseStateSelection_Editor,
    }

    [Header("Button")]
    public GameObject settingButton;
    public GameObject editButton;

    [Header("SelectionPanel")]
    public GameObject stateSelectionPanel;
    public GameObject aITypeStateSelectionPanel;
    public GameObject subStateSelectionPanel;
    public GameObject editorPanel;

    [Header("AITypeStateSelectionSlot")]
    public RectTransform aITypeStateSelectionSlotTemplate;
    public RectTransform aITypeStateSelectionSlotParent;
    private int selectingAITypeState;
    /// <summary>
    /// AI-type states loaded from Resources plus any added by CreateNewState; row i of the AI-type
    /// panel stands for entry i.
    /// </summary>
    private List<PluggableAI.State> AITypeState = new List<PluggableAI.State>();

    [Header("SubStateSelectionSlot")]
    public RectTransform subStateSelectionSlotTemplate;
    public RectTransform subStateSelectionSlotParent;
    private int selectingSubState;
    /// <summary>
    /// Sub-states for the sub-state panel; GenerateStateSelectionSlot also reloads this list to
    /// offer transition targets, so only sub-states can be chosen as true or false targets.
    /// </summary>
    private List<PluggableAI.State> SubState = new List<PluggableAI.State>();

    [Header("EditorPanel")]
    public TMP_InputField stateNameInput;
    public RectTransform actionSlotTemplate;
    public RectTransform actionSlotParent;
    /// <summary>
    /// Index into actionList of the last toggled-on action row, or -1 for none; RemoveAction and
    /// EditAction ignore any value outside 0 to Count-1.
    /// </summary>
    public int selectingAction;
    public RectTransform transitionSlotTemplate;
    public RectTransform transitionSlotParent;
    /// <summary>
    /// Index into transitions of the last toggled-on transition row, or -1 for none;
    /// RemoveTransition ignores any value outside 0 to Count-1.
    /// </summary>
    public int selectingTranstion;

    [Header("stateSelectionPanel_Editor")]
    public RectTransform stateSelectionSlotTemplate;
    public RectTransform stateSelectionSlotParent;
    public GameObject stateSelectionPanel_EditorPanel;

    [Header("actionSelectionPanel_Editor")]
    public RectTransform actionSelectionSlotTemplate;
    public RectTransform actionSelectionSlotParent;
    public GameObject actionSelectionPanel_EditorPanel;

    [Header("decisionSelectionPanel_Editor")]
    public RectTransform decisionSelectionSlotTemplate;
    public RectTransform decisionSelectionSlotParent;
    public GameObject decisionSelectionPanel_EditorPanel;

    /// <summary>
    /// Candidates for the action and decision pickers, reloaded from Resources each time a picker
    /// is built.
    /// </summary>
    private List<Action> Actions = new List<Action>();
    private List<Decision> Decisions = new List<Decision>();

    // Save
    private PluggableAI.State selectedState;
    /// <summary>
    /// Working name: set by OnChangeName from the input, by Apply from the picked asset, and used
    /// to name states made by CreateNewState.
    /// </summary>
    private string stateName;
    /// <summary>
    /// Working copy of the picked state's actions; entries may be null, as AddAction appends null.
    /// Apply in the editor copies it into a new list on the asset, so edits here reach the asset
    /// only then.
    /// </summary>
    public List<Action> actionList;
    /// <summary>
    /// Working transitions; Apply fills it with new Transition objects, so pickers that assign
    /// decision or targets change these copies and not the asset's own transitions.
    /// </summary>
    public List<Transition> transitions;
    /// <summary>
    /// Used for both the true and false target of every transition AddTransition creates.
    /// </summary>
    public PluggableAI.State remainInState;

    private void Awake()
    {
        inst = this;
    }

    public void ChangeState(State state)
    {
        // Stored before any rows are rebuilt, so handlers that run later read the new screen.
        currentState = state;
        switch (state)
        {
            case State.Main:
                stateSelectionPanel.SetActive(true);
                aITypeStateSelectionPanel.SetActive(false);
                subStateSelectionPanel.SetActive(false);
                editorPanel.SetActive(false);

                settingButton.SetActive(false);
                editButton.SetActive(false);

                actionSelectionPanel_EditorPanel.SetActive(false);
                decisionSelectionPanel_EditorPanel.SetActive(false);
                stateSelectionPanel_EditorPanel.SetActive(false);
                break;
            case State.AiTypeStateSelection:
                stateSelectionPanel.SetActive(false);
                aITypeStateSelectionPanel.SetActive(true);
                subStateSelectionPanel.SetActive(false);
                editorPanel.SetActive(false);

                settingButton.SetActive(true);
                editButton.SetActive(true);

                actionSelectionPanel_EditorPanel.SetActive(false);
                decisionSelectionPanel_EditorPanel.SetActive(false);
                stateSelectionPanel_EditorPanel.SetActive(false);

                // Loading must come first, as the slot builder walks AITypeState as it stands;
                // every visit to this screen re-reads the Resources folder.
                LoadAITypeState();
                GenerateAITypeStateSelectionSlot();
                break;
            case State.SubStateSelection:
                stateSelectionPanel.SetActive(false);
                aITypeStateSelectionPanel.SetActive(false);
                subStateSelectionPanel.SetActive(true);
                editorPanel.SetActive(false);

                settingButton.SetActive(true);
                editButton.SetActive(true);

                actionSelectionPanel_EditorPanel.SetActive(false);
                decisionSelectionPanel_EditorPanel.SetActive(false);
                stateSelectionPanel_EditorPanel.SetActive(false);

                // Same order as the AI-type screen: reload SubState, then build one row per entry.
                LoadSubState();
                GenerateSubStateSelectionSlot();
                break;
            case State.BehaviorEditor:
                stateSelectionPanel.SetActive(false);
                aITypeStateSelectionPanel.SetActive(false);
                subStateSelectionPanel.SetActive(false);
                editorPanel.SetActive(true);

                settingButton.SetActive(true);
                editButton.SetActive(false);

                actionSelectionPanel_EditorPanel.SetActive(false);
                decisionSelectionPanel_EditorPanel.SetActive(false);
                stateSelectionPanel_EditorPanel.SetActive(false);

                // Coming back from any picker passes through here, so a pick made there shows in
                // the rebuilt rows, and both row selections reset to -1.
                AssignSelectedStateData();
                break;
            // The picker's rows were built by the caller before ChangeState, so this only shows
            // the panel.
            case State.ActionSelection_Editor:
                editButton.SetActive(false);
                settingButton.SetActive(false);

                actionSelectionPanel_EditorPanel.SetActive(true);
                decisionSelectionPanel_EditorPanel.SetActive(false);
                stateSelectionPanel_EditorPanel.SetActive(false);
                break;
            case State.DecisionSelection_Editor:
                editButton.SetActive(false);
                settingButton.SetActive(false);

                actionSelectionPanel_EditorPanel.SetActive(false);
                decisionSelectionPanel_EditorPanel.SetActive(true);
                stateSelectionPanel_EditorPanel.SetActive(false);
                break;
            case State.TrueStateSelection_Editor:
                editButton.SetActive(false);
                settingButton.SetActive(false);

                actionSelectionPanel_EditorPanel.SetActive(false);
                decisionSelectionPanel_EditorPanel.SetActive(false);
                stateSelectionPanel_EditorPanel.SetActive(true);
                break;
            // Shares the panel with the true branch; whether a pick writes falseState was fixed
            // when GenerateStateSelectionSlot was called.
            case State.FalseStateSelection_Editor:
                editButton.SetActive(false);
                settingButton.SetActive(false);

                actionSelectionPanel_EditorPanel.SetActive(false);
                decisionSelectionPanel_EditorPanel.SetActive(false);
                stateSelectionPanel_EditorPanel.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Rebuilds the AI-type list: removes old clones, hides the template, clears the selection,
    /// then adds one cloned row per AITypeState entry with a toggle that selects its state and a
    /// count of fleets using it.
    /// </summary>
    private void GenerateAITypeStateSelectionSlot()
    {
        ClearChildren(aITypeStateSelectionSlotParent);

        aITypeStateSelectionSlotTemplate.gameObject.SetActive(false);

        // After each rebuild nothing is selected, so Apply and RemoveState act only once a row is
        // toggled again.
        selectingAITypeState = -1;
        selectedState = null;

        for (int i = 0; i < AITypeState.Count; ++i)
        {
            RectTransform slot = Instantiate(aITypeStateSelectionSlotTemplate);
            slot.SetParent(aITypeStateSelectionSlotParent, false);
            slot.gameObject.SetActive(true);
            // ClearChildren spares only children whose names start with "*", so removing every "*"
            // from the clone's name lets the next rebuild destroy it.
            slot.name = slot.name.Replace("*", "");

            // A fresh local per pass: the lambda captures this instead of the loop variable shared
            // by all passes, so each toggle reads its own entry when clicked.
            int stateIndex = i;
            slot.GetComponent<Toggle>().onValueChanged.AddListener((bool value) =>
            {
                if (value)
                {
                    selectedState = AITypeState[stateIndex];
                }
            });
            TMP_Text name = slot.Find("BehaviorName").GetComponent<TMP_Text>();
            PluggableAI.State tmpState = AITypeState[i];
            name.text = tmpState.name;

            TMP_Text UsingFleets = slot.Find("UsingFleets").GetComponent<TMP_Text>();
            // Counts matching entries across all fleets, by name, parsing each fleet id with
            // int.Parse before the lookup. A fleet naming the state twice counts twice: fleet "1"
            // with Patrol, Patrol and fleet "2" with Patrol give 3 for a state named Patrol.
            int currentFleetCount = 0;
            foreach(string id in FleetDataManager.Inst.GetFleetIDList())
            {
                foreach(string f in FleetDataManager.Inst.GetAITypeByID(int.Parse(id)))
                {
                    if(tmpState.name == f)
                    {
                        currentFleetCount++;
                    }
                }
            }

            UsingFleets.text = currentFleetCount.ToString();
        }
    }

    /// <summary>
    /// Replaces AITypeState with every State asset under the Resources path, so states added by
    /// CreateNewState that exist only in memory are dropped on reload.
    /// </summary>
    private void LoadAITypeState()
    {
        AITypeState.Clear();

        var tmpStates = Resources.LoadAll("EnemyAIBehavior/States/AITypeStates", typeof(PluggableAI.State));

        for (int i = 0; i < tmpStates.Length; ++i)
        {
            AITypeState.Add((PluggableAI.State)tmpStates[i]);
        }
    }

    /// <summary>
    /// Same as LoadAITypeState for the SubStates folder.
    /// </summary>
    private void LoadSubState()
    {
        SubState.Clear();

        var tmpStates = Resources.LoadAll("EnemyAIBehavior/States/SubStates", typeof(PluggableAI.State));

        for (int i = 0; i < tmpStates.Length; ++i)
        {
            SubState.Add((PluggableAI.State)tmpStates[i]);
        }
    }

    /// <summary>
    /// Replaces Actions with every Action asset under the Resources path.
    /// </summary>
    private void LoadAction()
    {
        Actions.Clear();

        var tmpActions = Resources.LoadAll("EnemyAIBehavior/Actions", typeof(Action));

        for (int i = 0; i < tmpActions.Length; ++i)
        {
            Actions.Add((Action)tmpActions[i]);
        }
    }

    /// <summary>
    /// Replaces Decisions with every Decision asset under the Resources path.
    /// </summary>
    private void LoadDesicion()
    {
        Decisions.Clear();

        var tmpDecisions = Resources.LoadAll("EnemyAIBehavior/Decisions", typeof(Decision));

        for (int i = 0; i < tmpDecisions.Length; ++i)
        {
            Decisions.Add((Decision)tmpDecisions[i]);
        }
    }

    /// <summary>
    /// Fills the editor from the working fields only; the asset itself is not read here.
    /// </summary>
    private void AssignSelectedStateData()
    {
        stateNameInput.text = stateName;

        GenerateActionList();

        GenerateTransitionList();
    }

    /// <summary>
    /// Same rebuild as the AI-type list, without the fleet count.
    /// </summary>
    private void GenerateSubStateSelectionSlot()
    {
        ClearChildren(subStateSelectionSlotParent);

        subStateSelectionSlotTemplate.gameObject.SetActive(false);

        selectingSubState = -1;
        selectedState = null;

        for (int i = 0; i < SubState.Count; ++i)
        {
            RectTransform slot = Instantiate(subStateSelectionSlotTemplate);
            slot.SetParent(subStateSelectionSlotParent, false);
            slot.gameObject.SetActive(true);
            slot.name = slot.name.Replace("*", "");

            int stateIndex = i;
            slot.GetComponent<Toggle>().onValueChanged.AddListener((bool value) =>
            {
                if (value)
                {
                    selectedState = SubState[stateIndex];
                }
            });
            TMP_Text name = slot.Find("BehaviorName").GetComponent<TMP_Text>();
            PluggableAI.State tmpState = SubState[i];
            name.text = tmpState.name;
        }
    }

    /// <summary>
    /// One row per working action; toggling a row records its index for RemoveAction and
    /// EditAction.
    /// </summary>
    private void GenerateActionList()
    {
        ClearChildren(actionSlotParent);

        actionSlotTemplate.gameObject.SetActive(false);

        selectingAction = -1;

        for (int i = 0; i < actionList.Count; ++i)
        {
            RectTransform slot = Instantiate(actionSlotTemplate);
            slot.SetParent(actionSlotParent, false);
            slot.gameObject.SetActive(true);
            slot.name = slot.name.Replace("*", "");

            int index = i;
            slot.GetComponent<Toggle>().onValueChanged.AddListener((bool value) =>
            {
                if (value)
                {
                    selectingAction = index;
                }
            });

            TMP_Text actionName = slot.Find("Name").GetComponent<TMP_Text>();
            // Null entries, such as those from AddAction, show as "Null".
            actionName.text = (actionList[i] == null) ? "Null" : actionList[i].name;
        }
    }

    /// <summary>
    /// Each row gets a toggle plus three buttons; each button builds a picker bound to this row's
    /// index before switching screen, so the rows exist when the panel appears.
    /// </summary>
    private void GenerateTransitionList()
    {
        ClearChildren(transitionSlotParent);

        selectingTranstion = -1;

        transitionSlotTemplate.gameObject.SetActive(false);

        for (int i = 0; i < transitions.Count; ++i)
        {
            RectTransform slot = Instantiate(transitionSlotTemplate);
            slot.SetParent(transitionSlotParent, false);
            slot.gameObject.SetActive(true);
            slot.name = slot.name.Replace("*", "");

            int index = i;
            slot.GetComponent<Toggle>().onValueChanged.AddListener((bool value) =>
            {
                if (value)
                {
                    selectingTranstion = index;
                }
            });
            slot.Find("DecisionButton").GetComponent<Button>().onClick.AddListener(() => {
                GenerateDecisionSelectionSlot(index);
                ChangeState(State.DecisionSelection_Editor);
            });
            slot.Find("TrueStateButton").GetComponent<Button>().onClick.AddListener(() => {
                GenerateStateSelectionSlot(index);
                ChangeState(State.TrueStateSelection_Editor);
            });
            slot.Find("FalseStateButton").GetComponent<Button>().onClick.AddListener(() => {
                // Passing true makes a pick write falseState instead of trueState.
                GenerateStateSelectionSlot(index, true);
                ChangeState(State.FalseStateSelection_Editor);
            });
            slot.Find("DecisionButton").Find("Name").GetComponent<TMP_Text>().text = (transitions[i].decision == null) ? "Null" : transitions[i].decision.name;
            // Both targets start as remainInState from AddTransition, and picks only ever write
            // sub-states.
            slot.Find("TrueStateButton").Find("Name").GetComponent<TMP_Text>().text = transitions[i].trueState.name;
            slot.Find("FalseStateButton").Find("Name").GetComponent<TMP_Text>().text = transitions[i].falseState.name;
        }
    }

    /// <summary>
    /// actionIndex is the actionList slot to overwrite; toggling a candidate on writes that Action
    /// there and returns to the editor, which rebuilds its rows.
    /// </summary>
    private void GenerateActionSelectionSlot(int actionIndex)
    {
        ClearChildren(actionSelectionSlotParent);

        LoadAction();

        actionSelectionSlotTemplate.gameObject.SetActive(false);

        for (int i = 0; i < Actions.Count; ++i)
        {
            RectTransform slot = Instantiate(actionSelectionSlotTemplate);
            slot.SetParent(actionSelectionSlotParent, false);
            slot.gameObject.SetActive(true);
            slot.name = slot.name.Replace("*", "");

            int stateIndex = i;
            slot.GetComponent<Toggle>().onValueChanged.AddListener((bool value) =>
            {
                if (value)
                {
                    actionList[actionIndex] = Actions[stateIndex];
                    ChangeState(State.BehaviorEditor);
                }
            });
            TMP_Text name = slot.Find("BehaviorName").GetComponent<TMP_Text>();
            Action tmpAction = Actions[i];
            name.text = tmpAction.name;
        }
    }

    /// <summary>
    /// decisionIndex is the transitions row whose decision a pick overwrites before the editor
    /// rebuilds.
    /// </summary>
    private void GenerateDecisionSelectionSlot(int decisionIndex)
    {
        ClearChildren(decisionSelectionSlotParent);

        LoadDesicion();

        decisionSelectionSlotTemplate.gameObject.SetActive(false);

        for (int i = 0; i < Decisions.Count; ++i)
        {
            RectTransform slot = Instantiate(decisionSelectionSlotTemplate);
            slot.SetParent(decisionSelectionSlotParent, false);
            slot.gameObject.SetActive(true);
            slot.name = slot.name.Replace("*", "");

            int stateIndex = i;
            slot.GetComponent<Toggle>().onValueChanged.AddListener((bool value) =>
            {
                if (value)
                {
                    transitions[decisionIndex].decision = Decisions[stateIndex];
                    ChangeState(State.BehaviorEditor);
                }
            });
            TMP_Text name = slot.Find("BehaviorName").GetComponent<TMP_Text>();
            Decision tmpState = Decisions[i];
            name.text = tmpState.name;
        }
    }

    /// <summary>
    /// Reloads SubState and lists it as targets; transitionIndex picks the row and falseState picks
    /// which of its two targets is written.
    /// </summary>
    private void GenerateStateSelectionSlot(int transitionIndex, bool falseState = false)
    {
        ClearChildren(stateSelectionSlotParent);
        LoadSubState();

        stateSelectionSlotTemplate.gameObject.SetActive(false);

        for (int i = 0; i < SubState.Count; ++i)
        {
            RectTransform slot = Instantiate(stateSelectionSlotTemplate);
            slot.SetParent(stateSelectionSlotParent, false);
            slot.gameObject.SetActive(true);
            slot.name = slot.name.Replace("*", "");

            int stateIndex = i;
            slot.GetComponent<Toggle>().onValueChanged.AddListener((bool value) =>
            {
                if (value)
                {
                    if (!falseState)
                    {
                        transitions[transitionIndex].trueState = SubState[stateIndex];
                    }
                    else
                    {
                        transitions[transitionIndex].falseState = SubState[stateIndex];
                    }
                    ChangeState(State.BehaviorEditor);
                }
            });
            TMP_Text name = slot.Find("BehaviorName").GetComponent<TMP_Text>();
            PluggableAI.State tmpState = SubState[i];
            name.text = tmpState.name;
        }
    }

    public void OnClickAITypeState()
    {
        ChangeState(State.AiTypeStateSelection);
    }

    public void OnClickSubState()
    {
        ChangeState(State.SubStateSelection);
    }

    /// <summary>
    /// Appends a null placeholder shown as "Null"; EditAction on that row fills it.
    /// </summary>
    public void AddAction()
    {
        Action tmp = null;

        actionList.Add(tmp);

        GenerateActionList();
    }

    /// <summary>
    /// The rebuild resets selectingAction to -1, so a second call without a new pick does nothing.
    /// </summary>
    public void RemoveAction()
    {
        if (selectingAction < 0 || selectingAction >= actionList.Count)
            return;

        actionList.RemoveAt(selectingAction);

        GenerateActionList();
    }

    /// <summary>
    /// The picker is built for the selected index before ChangeState shows it.
    /// </summary>
    public void EditAction()
    {
        if (selectingAction < 0 || selectingAction >= actionList.Count)
            return;

        GenerateActionSelectionSlot(selectingAction);

        ChangeState(State.ActionSelection_Editor);
    }

    /// <summary>
    /// A new row has no decision and both targets set to remainInState.
    /// </summary>
    public void AddTransition()
    {
        Transition tmp = new Transition();
        tmp.decision = null;
        tmp.trueState = remainInState;
        tmp.falseState = remainInState;

        transitions.Add(tmp);

        GenerateTransitionList();
    }

    public void RemoveTransition()
    {
        if (selectingTranstion < 0 || selectingTranstion >= transitions.Count)
            return;

        // The rebuild resets selectingTranstion to -1, so a repeated call needs a new pick.
        transitions.RemoveAt(selectingTranstion);

        GenerateTransitionList();
    }

    public void OnChangeName(string input)
    {
        // Updates only the working name; Apply in the editor does not write it onto the asset.
        stateName = input;
    }

    /// <summary>
    /// Adds an empty state, named from the working name, to the list on screen; Apply then loads it
    /// into the editor like any other once its slot is picked.
    /// </summary>
    public void CreateNewState()
    {
        PluggableAI.State tmp = ScriptableObject.CreateInstance<PluggableAI.State>();
        tmp.name = stateName;

        // On any other screen the new instance is stored nowhere.
        switch (currentState)
        {
            case State.AiTypeStateSelection:
                AITypeState.Add(tmp);
                GenerateAITypeStateSelectionSlot();
                break;
            case State.SubStateSelection:
                SubState.Add(tmp);
                GenerateSubStateSelectionSlot();
                break;
        }
    }

    /// <summary>
    /// Takes the picked state out of the list on screen.
    /// </summary>
    public void RemoveState()
    {
        // List.Remove matches by reference and does nothing when selectedState is null or absent;
        // only the in-memory list changes, so the next load from Resources brings the asset back.
        switch (currentState)
        {
            case State.AiTypeStateSelection:
                AITypeState.Remove(selectedState);
                GenerateAITypeStateSelectionSlot();
                break;
            case State.SubStateSelection:
                SubState.Remove(selectedState);
                GenerateSubStateSelectionSlot();
                break;
        }
    }

    public void Back()
    {
        // From Main control passes to ManageAirShipTool; the selection screens and the editor
        // return to Main without writing the working lists; pickers return to the editor, which
        // rebuilds rows from the unchanged working lists.
        switch (currentState)
        {
            case State.Main:
                ManageAirShipTool.inst.ChangeState(ManageAirShipTool.State.ManageAirshipSelection);
                break;
            case State.AiTypeStateSelection:
                ChangeState(State.Main);
                break;
            case State.SubStateSelection:
                ChangeState(State.Main);
                break;
            case State.BehaviorEditor:
                ChangeState(State.Main);
                break;
            case State.ActionSelection_Editor:
                ChangeState(State.BehaviorEditor);
                break;
            case State.DecisionSelection_Editor:
                ChangeState(State.BehaviorEditor);
                break;
            case State.TrueStateSelection_Editor:
                ChangeState(State.BehaviorEditor);
                break;
            case State.FalseStateSelection_Editor:
                ChangeState(State.BehaviorEditor);
                break;
        }
    }

    public void Apply()
    {
        switch (currentState)
        {
            case State.AiTypeStateSelection:
                // selectedState is set only by toggling a slot, so Apply does nothing until a slot
                // is picked on this screen.
                if (selectedState == null)
                    break;
                // Loads the picked asset into the working fields that BehaviorEditor shows.
                stateName = selectedState.name;
                actionList.Clear();
                // The list is new but holds the same Action assets, so only membership and order
                // are private to the editor.
                foreach (var action in selectedState.actionList)
                {
                    actionList.Add(action);
                }
                transitions.Clear();
                foreach (var transition in selectedState.transitions)
                {
                    // New Transition objects keep picker writes away from the asset's own
                    // transitions until the editor's Apply.
                    Transition tmp = new Transition();
                    tmp.decision = transition.decision;
                    tmp.trueState = transition.trueState;
                    tmp.falseState = transition.falseState;

                    transitions.Add(tmp);
                }
                
                ChangeState(State.BehaviorEditor);
                break;
            case State.SubStateSelection:
                if (selectedState == null)
                    break;
                // Same loading as the AI-type case, for a picked sub-state.
                stateName = selectedState.name;
                actionList.Clear();
                foreach (var action in selectedState.actionList)
                {
                    actionList.Add(action);
                }
                transitions.Clear();
                foreach (var transition in selectedState.transitions)
                {
                    Transition tmp = new Transition();
                    tmp.decision = transition.decision;
                    tmp.trueState = transition.trueState;
                    tmp.falseState = transition.falseState;

                    transitions.Add(tmp);
                }

                ChangeState(State.BehaviorEditor);
                break;
            // Writes to the selectedState picked before entering the editor; the working name is
            // not written.
            case State.BehaviorEditor:
                // A new list, so later edits to actionList do not reach the asset without another
                // Apply.
                List<Action> tmpActionList = new List<Action>();

                foreach(var action in actionList)
                {
                    tmpActionList.Add(action);
                }
                selectedState.actionList = tmpActionList;
                
                // Sized to the working list: three rows here give the asset a new three-element
                // array, replacing its old one whatever its length.
                Transition[] tmpTransition = new Transition[transitions.Count];

                for(int i = 0; i < transitions.Count; ++i)
                {
                    Transition tmp = new Transition();
                    tmp.decision = transitions[i].decision;
                    tmp.trueState = transitions[i].trueState;
                    tmp.falseState = transitions[i].falseState;

                    tmpTransition[i] = tmp;
                }

                selectedState.transitions = tmpTransition;

                // Returns to Main; the next visit to a selection screen reloads the lists and
                // clears the selection.
                ChangeState(State.Main);
                break;

        }
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so childCount and child indexes stay
    /// fixed during the loop and each child is visited once; the doomed clones stay in the
    /// hierarchy until then.
    /// </summary>
    private void ClearChildren(Transform _parent)
    {
        Transform _child = null;

        for (int i = 0; i < _parent.transform.childCount; ++i)
        {
            _child = _parent.transform.GetChild(i);
            if (!_child.name.StartsWith("*"))
            {
                Destroy(_child.gameObject);
            }
        }
    }
}
