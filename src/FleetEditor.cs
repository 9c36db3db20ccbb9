/*
 * Runs a Unity screen for browsing and editing fleets as a four-state machine: a fleet list, an
 * editor, and ship and AI pickers shown on top of the editor. ChangeState sets which panels and
 * buttons are visible, and Back, Apply and Reset act on the current state. Choosing a list row and
 * pressing Apply loads that record into working fields and shipInFleet. AssignFleetData then
 * pushes those into the inputs and ship rows. The pickers write their choice into
 * shipInFleet[selectingShip]. Applying the editor writes everything back through FleetDataManager
 * under the key selectingFleetSlot, then calls Save and Load.
 */
using System.Collections.Generic;
using System.Linq;
using PluggableAI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FleetEditor : MonoBehaviour
{
    #region Singleton
    /// <summary>
    /// Set in Awake, so the most recently awakened instance is the one reached through this field.
    /// </summary>
    public static FleetEditor inst;
    private void Awake() {
        inst = this;
    }
    #endregion

    #region Members
    /// <summary>
    /// FleetsSelection is the list view, and FleetEditor edits one fleet. ShipSelection and
    /// AISelection keep the editor panel visible and add a picker panel on top.
    /// </summary>
    public enum State{
        FleetsSelection,
        FleetEditor,
        ShipSelection,
        AISelection
    }
    /// <summary>
    /// Only ChangeState assigns this. Back, Apply and Reset switch on it to decide what a button
    /// press means.
    /// </summary>
    private State currentState;
    /// <summary>
    /// Working copy of one fleet entry. shipID is a position in ShipDefaultDataManager.Ships, taken
    /// from the ship picker. AIBehavior holds the name of a PluggableAI.State.
    /// </summary>
    public class ship
    {
        public int shipID;
        public string AIBehavior = "Survival";
    }

    [Header("Button"),SerializeField]
    private Button backButton;
    [SerializeField]
    private Button resetButton;
    [SerializeField]
    private Button newButton;
    [SerializeField]
    private Button deleteButton;
    [SerializeField]
    private Button applyButton;

    [Header("Panel"), SerializeField]
    private GameObject fleetsSelectionPanel;
    [SerializeField]
    private GameObject fleetEditorPanel;
    [SerializeField]
    private GameObject ShipSlotSelectionPanel;
    [SerializeField]
    private GameObject AISlotSelectionPanel;

    [Header("FleetsSelection")]
    public RectTransform fleetSlotTemplate;
    public RectTransform fleetSlotParent;
    /// <summary>
    /// -1 means no row is chosen. Otherwise it is a position in fleetID. It is also used directly
    /// as the record key when saving or deleting, and NewFleet sets it to fleetID.Length.
    /// </summary>
    private int selectingFleetSlot = 0;
    /// <summary>
    /// String snapshot of FleetDataManager's fleet ID list. It is refreshed on every list rebuild
    /// and after NewFleet saves.
    /// </summary>
    private string[] fleetID;


    [Header("ShipSlot")]
    public RectTransform shipSlotTemplate;
    public RectTransform shipSlotParent;
    /// <summary>
    /// Position in shipInFleet whose ship or AI is being picked. Apply in the picker states writes
    /// to this index.
    /// </summary>
    private int selectingShip = 0;

    [Header("ShipSelectionSlot")]
    public RectTransform shipSelectionSlotTemplate;
    public RectTransform shipSelectionSlotParent;
    /// <summary>
    /// Picker choice as a position in ShipDefaultDataManager.Ships. While it is -1, Apply in
    /// ShipSelection does nothing.
    /// </summary>
    private int selectingShipSelection = 0;

    [Header("AISlot")]
    public RectTransform AISlotTemplate;
    public RectTransform AISlotParent;
    /// <summary>
    /// While this is empty, Apply in AISelection does nothing.
    /// </summary>
    private string selectingAI = "";

    [Header("FleetEdiitor"),SerializeField]
    private TMP_InputField fleetNameInput;
    [SerializeField]
    private TMP_InputField threatLevelInput;
    [SerializeField]
    private TMP_InputField victoryInput;
    [SerializeField]
    private TMP_InputField defeatInput;
    /// <summary>
    /// Table name passed to every FleetDataManager setter in this class.
    /// </summary>
    private readonly string tableName = "FleetData";
    /// <summary>
    /// Working copies of the fleet fields. They are filled by LoadFleetData or NewFleet, changed by
    /// the OnChange handlers and written by SaveFleetData.
    /// </summary>
    private string fleetName;
    /// <summary>
    /// Localization key stored in the record's Name column in place of the display text.
    /// </summary>
    private string fleetNameKey;
    private int threatLevel;
    private int victoryText;
    private int defeatText;
    /// <summary>
    /// Holds one to three entries. AddShip caps it at three and RemoveShip keeps at least one.
    /// </summary>
    private List<ship> shipInFleet = new();
    #endregion


    #region State Change
    /// <summary>
    /// 상태에 따른 행동 정의.
    /// UI 배치를 바꾸려면 여기서 수정하면 됨.
    /// </summary>
    /// <param name="state"></param>
    public void ChangeState(State state)
    {
        // Stored before the panels change so that the next Back, Apply or Reset acts on the new
        // state.
        currentState = state;
        switch (state)
        {
            case State.FleetsSelection:
                fleetsSelectionPanel.SetActive(true);
                fleetEditorPanel.SetActive(false);

                backButton.gameObject.SetActive(true);
                resetButton.gameObject.SetActive(false);
                newButton.gameObject.SetActive(true);
                deleteButton.gameObject.SetActive(true);
                applyButton.gameObject.SetActive(true);

                ShipSlotSelectionPanel.gameObject.SetActive(false);
                AISlotSelectionPanel.gameObject.SetActive(false);

                // Only entering the list rebuilds anything. The ship and AI pickers are built here
                // once and reused by the later states. Their selections reset to -1 and "" each
                // time the list is shown.
                GenerateFleetSlot();
                GenerateShipSelectionSlot();
                GenerateBehaviorSlot();
                break;

            case State.FleetEditor:
                fleetsSelectionPanel.SetActive(false);
                fleetEditorPanel.SetActive(true);

                backButton.gameObject.SetActive(true);
                resetButton.gameObject.SetActive(true);
                newButton.gameObject.SetActive(false);
                deleteButton.gameObject.SetActive(false);
                applyButton.gameObject.SetActive(true);

                // Both pickers are hidden, and the ship rows stay as AssignFleetData last built
                // them.
                ShipSlotSelectionPanel.gameObject.SetActive(false);
                AISlotSelectionPanel.gameObject.SetActive(false);
                break;

            case State.ShipSelection:
                fleetsSelectionPanel.SetActive(false);
                fleetEditorPanel.SetActive(true);

                backButton.gameObject.SetActive(true);
                resetButton.gameObject.SetActive(false);
                newButton.gameObject.SetActive(false);
                deleteButton.gameObject.SetActive(false);
                applyButton.gameObject.SetActive(true);

                ShipSlotSelectionPanel.gameObject.SetActive(true);
                AISlotSelectionPanel.gameObject.SetActive(false);
                break;

            case State.AISelection:
                fleetsSelectionPanel.SetActive(false);
                fleetEditorPanel.SetActive(true);

                backButton.gameObject.SetActive(true);
                resetButton.gameObject.SetActive(false);
                newButton.gameObject.SetActive(false);
                deleteButton.gameObject.SetActive(false);
                applyButton.gameObject.SetActive(true);

                ShipSlotSelectionPanel.gameObject.SetActive(false);
                AISlotSelectionPanel.gameObject.SetActive(true);
                break;
        }
    }
    #endregion

    #region UI
    /// <summary>
    /// FleetEditor 첫 화면 구성
    /// </summary>
    private void GenerateFleetSlot()
    {
        // Old clones are cleared and the template is hidden, so only the rows built below are
        // visible.
        ClearChildren(fleetSlotParent);
        fleetSlotTemplate.gameObject.SetActive(false);
        // At -1, Apply and DeleteFleetData ignore presses until a row toggle is switched on.
        selectingFleetSlot = -1;
        fleetID = FleetDataManager.Inst.GetFleetIDList().ToArray<string>();

        for (int i = 0; i < fleetID.Length; i++)
        {
            // Obsolete fleets get no row. Rows that are shown keep their position i in fleetID,
            // and that position becomes selectingFleetSlot.
            if (!FleetDataManager.Inst.GetIsObsolete(i))
            {
                RectTransform rt = Instantiate(fleetSlotTemplate);
                rt.SetParent(fleetSlotParent, false);
                rt.gameObject.SetActive(true);
                // Drops any "*" the clone inherits from the template name, so ClearChildren
                // removes the clone on the next rebuild.
                rt.name = rt.name.Replace("*","");

                // Each toggle needs its own copy because a for-loop variable is shared by every
                // closure created in the loop.
                int slot = i;

                Toggle toggle = rt.GetComponent<Toggle>();
                toggle.onValueChanged.AddListener(
                    delegate (bool b)
                    {
                        // Only switching a toggle on records the choice. Switching it off leaves
                        // the previous value.
                        if (b == true)
                            selectingFleetSlot = slot;
                    }
                );

                rt.Find("ID").GetComponent<Text>().text = fleetID[i];
                rt.Find("FleetName").GetComponent<Text>().text = FleetDataManager.Inst.GetFleetName(int.Parse(fleetID[i]));

                List<int> ships = FleetDataManager.Inst.GetShipsByID(int.Parse(fleetID[i]));
                // Reads ships[0] without a count check. The flagship column therefore depends on
                // every listed fleet having at least one ship.
                rt.Find("FlashShip").GetComponent<Text>().text = AirframesManager.Inst.GetAirframeSizeByID(AirshipManager.Inst.GetShipDataByShipId(ships[0]).FrameId).ToString();
                Text escort1 = rt.Find("Escort1").GetComponent<Text>();
                // The escort columns show "-" when the fleet has fewer than two or three ships.
                if (ships.Count >= 2)
                {
                    escort1.text = AirframesManager.Inst.GetAirframeSizeByID(AirshipManager.Inst.GetShipDataByShipId(ships[1]).FrameId).ToString();
                }
                else
                {
                    escort1.text = "-";
                }
                Text escort2 = rt.Find("Escort2").GetComponent<Text>();
                if (ships.Count >= 3)
                {
                    escort2.text = AirframesManager.Inst.GetAirframeSizeByID(AirshipManager.Inst.GetShipDataByShipId(ships[2]).FrameId).ToString();
                }
                else
                {
                    escort2.text = "-";
                }
                rt.Find("ThreatLv").GetComponent<Text>().text = FleetDataManager.Inst.GetSumFleetPower(int.Parse(fleetID[i])).ToString();

                Text fleetSpeed = rt.Find("FleetSpeed").GetComponent<Text>();
                // speed holds the smallest per-ship value so far, and 0 stands for "not set yet".
                float speed = 0;
                float speedKmh = 0;
                
                for(int j = 0; j < ships.Count; j++)
                {
                    List<GameData.ShipParts.PartSaveData> parts = ShipPartLayoutDataManager.Inst.GetShipPartLayout(ships[j]);
                    ShipData shipData = AirshipManager.Inst.GetShipDataByShipId(ships[j]);
                    // Mass is the airframe mass plus the weight of every part. Propulsion is
                    // summed only over Engine parts.
                    int totalPropulsion = 0;
                    int totalMass = AirframesManager.Inst.GetMassByID(shipData.FrameId);

                    foreach (GameData.ShipParts.PartSaveData part in parts)
                    {
                        BasePartData partData = PartManager.Inst.GetPartData(part.Type, part.PartID);

                        totalMass += GameItemManager.Inst.GetWeightByID(partData.Id);

                        if (part.Type == PartTypes.Engine)
                        {
                            EnginePartData enginePartData = (EnginePartData) partData;
                            totalPropulsion += enginePartData.Propulsion;
                        }
                    }

                    // Example: propulsion 800, fixedDeltaTime 0.02 and mass 1000 give (1000 - 16)
                    // / 1000 = 0.984.
                    float accel = (totalPropulsion / 0.8f - Time.fixedDeltaTime * totalPropulsion) / totalMass;
                    // Keeps the slowest ship. With values 0.984 and then 0.5, speed ends at 0.5.
                    if (accel < speed || speed == 0)
                        speed = accel;
                    // Scaled by 3.6 for display, so 0.5 becomes 1.8. F0 then shows it as "2".
                    speedKmh = speed * 3.6f;
                }
                fleetSpeed.text = speedKmh.ToString("F0");
            }
        }
    }

    /// <summary>
    /// Editor 편집 화면
    /// </summary>
    private void AssignFleetData()
    {
        // Copies the working values into the inputs. It is called after every load and every
        // picker change so the screen matches shipInFleet.
        fleetNameInput.text = fleetName;
        threatLevelInput.text = threatLevel.ToString();
        victoryInput.text = victoryText.ToString();
        defeatInput.text = defeatText.ToString();

        // Rebuilds the ship rows so a changed shipID or AIBehavior shows up.
        GenerateShipSlot();
    }

    private void GenerateShipSlot()
    {
        ClearChildren(shipSlotParent);
        shipSlotTemplate.gameObject.SetActive(false);
        selectingShip = -1;

        for (int i = 0; i < shipInFleet.Count; i++)
        {
            // Null entries get no row but keep their index. The slots of later rows therefore
            // still match shipInFleet positions.
            if (shipInFleet[i] != null)
            {
                RectTransform rt = Instantiate(shipSlotTemplate);
                rt.SetParent(shipSlotParent, false);
                rt.gameObject.SetActive(true);
                rt.name = rt.name.Replace("*", "");

                int slot = i;

                Button shipInfo = rt.Find("ShipInfo").GetComponent<Button>();
                Button AIType = rt.Find("AI").GetComponent<Button>();

                // Each row's ShipInfo button opens the ship picker and its AI button opens the AI
                // picker, both for that row's index.
                shipInfo.onClick.AddListener(() => EditShip(slot));
                AIType.onClick.AddListener(() => EditAI(slot));
                
                shipInfo.transform.Find("ShipID").GetComponent<TMP_Text>().text = shipInFleet[i].shipID.ToString();
                // The ship name goes through LocalizationManager, so the row shows localized text.
                shipInfo.transform.Find("ShipName").GetComponent<TMP_Text>().text = LocalizationManager.Inst.GetLocalizedValue(AirshipManager.Inst.GetShipDataByShipId(shipInFleet[i].shipID).GetShipName());
                shipInfo.transform.Find("ShipSize").GetComponent<TMP_Text>().text = AirframesManager.Inst.GetAirframeSizeByID(AirshipManager.Inst.GetShipDataByShipId(shipInFleet[i].shipID).FrameId).ToString();
                
                AIType.transform.Find("AIType").GetComponent<TMP_Text>().text = shipInFleet[i].AIBehavior;
            }
        }
    }

    private void GenerateShipSelectionSlot()
    {
        ClearChildren(shipSelectionSlotParent);
        shipSelectionSlotTemplate.gameObject.SetActive(false);
        selectingShipSelection = -1;

        // Obsolete default ships are skipped. Each row records its position i, which is also shown
        // as "ShipId" and later stored as ship.shipID.
        int count = ShipDefaultDataManager.Inst.Ships.Count;
        for (int i = 0; i < count; i++)
        {
            if (!ShipDefaultDataManager.Inst.Ships[i].isObsolete)
            {
                RectTransform rt = Instantiate(shipSelectionSlotTemplate);
                rt.SetParent(shipSelectionSlotParent, false);
                rt.gameObject.SetActive(true);
                rt.name = rt.name.Replace("*", "");

                int shipId = i;

                Toggle toggle = rt.GetComponent<Toggle>();
                toggle.onValueChanged.AddListener(
                    delegate (bool b)
                    {
                        if (b == true)
                            selectingShipSelection = shipId;
                    }
                );
                
                rt.Find("ShipId").GetComponent<Text>().text = i.ToString();
                rt.Find("FrameName").GetComponent<Text>().text = AirframesManager.Inst.GetFramenameByID(ShipDefaultDataManager.Inst.Ships[i].FrameId);
                rt.Find("FrameId").GetComponent<Text>().text = ShipDefaultDataManager.Inst.Ships[i].FrameId.ToString(); 
                rt.Find("Name").GetComponent<Text>().text = LocalizationManager.Inst.GetLocalizedValue(ShipDefaultDataManager.Inst.Ships[i].GetShipName());
            }
        }
    }

    private void GenerateBehaviorSlot()
    {
        // Each row carries a State's name. That name becomes ship.AIBehavior and is saved in the
        // AIType list.
        List<PluggableAI.State> behaviors = AIManager.inst.GetAIBehavior();
        ClearChildren(AISlotParent);
        AISlotTemplate.gameObject.SetActive(false);
        selectingAI = "";

        for (int i = 0; i < behaviors.Count; i++)
        {
            RectTransform rt = Instantiate(AISlotTemplate);
            rt.SetParent(AISlotParent, false);
            rt.gameObject.SetActive(true);
            rt.name = rt.name.Replace("*", "");

            string behavior = behaviors[i].name;

            Toggle toggle = rt.GetComponent<Toggle>();
            toggle.onValueChanged.AddListener(
                delegate (bool b)
                {
                    if (b == true)
                        selectingAI = behavior;
                }
            );

            rt.Find("BehaviorText").GetComponent<TMP_Text>().text = behaviors[i].name;
        }
    }
    #endregion

    #region Ship & AI Function
    /// <summary>
    /// 함선 종류를 선택
    /// </summary>
    /// <param name="selected"></param>
    private void EditShip(int selected)
    {
        // Records which fleet entry to change before showing the picker. Apply in ShipSelection
        // writes to shipInFleet at this index.
        selectingShip = selected;
        ChangeState(State.ShipSelection);
    }
    
    /// <summary>
    /// 함선 용량이 허용할 경우에만 배치 추가가 가능함
    /// </summary>
    public void AddShip()
    {
        // Three entries fill the flagship, Escort1 and Escort2 columns of the list.
        if (shipInFleet.Count >= 3) return;

        ship sh = new();
        shipInFleet.Add(sh);
        GenerateShipSlot();
    }

    /// <summary>
    /// 최소 두 대 이상이 구성되어는 함대는 함선을 한 대 뺄 수 있음
    /// </summary>
    public void RemoveShip()
    {
        if (shipInFleet.Count <= 1) return; //최소 가구축 기함 한 대 이상은 배치해야함.
        // Always removes the last entry, so the entry at position 0 is never removed.
        shipInFleet.RemoveAt(shipInFleet.Count - 1);
        GenerateShipSlot();
    }

    /// <summary>
    /// AI 종류 선택
    /// </summary>
    /// <param name="selected"></param>
    private void EditAI(int selected)
    {
        // Same index bookkeeping as EditShip, but Apply in AISelection writes AIBehavior instead.
        selectingShip = selected;
        ChangeState(State.AISelection);
    }
    #endregion

    #region Button Function
    /// <summary>
    /// 뒤로가기(Back)버튼에 연결할 것
    /// </summary>
    public void Back()
    {
        // From the list, control passes to ManageAirShipTool. From the editor, it returns to the
        // list without saving. The pickers return to the editor and leave shipInFleet unchanged.
        switch (currentState)
        {
            case State.FleetsSelection:
                // ManageAirShipTool로 돌아가는 Method(public)
                ManageAirShipTool.inst.ChangeState(ManageAirShipTool.State.ManageAirshipSelection);
                break;

            case State.FleetEditor:
                ChangeState(State.FleetsSelection);
                break;

            case State.ShipSelection:
                ChangeState(State.FleetEditor);
                break;

            case State.AISelection:
                ChangeState(State.FleetEditor);
                break;
        }
    }
    
    /// <summary>
    /// 적용(Apply)버튼에 연결할 것
    /// </summary>
    public void Apply()
    {
        switch (currentState)
        {
            case State.FleetsSelection:
                if (selectingFleetSlot == -1) return;
                // Loads before switching so the editor opens with the chosen fleet's values.
                LoadFleetData();
                ChangeState(State.FleetEditor);
                break;

            case State.FleetEditor:
                // Returning to the list rebuilds the rows from the freshly reloaded data.
                SaveFleetData();
                ChangeState(State.FleetsSelection);
                break;

            case State.ShipSelection:
                if (selectingShipSelection == -1) return;
                // Then the rows are rebuilt so the new ship appears.
                shipInFleet[selectingShip].shipID = selectingShipSelection;
                AssignFleetData();
                ChangeState(State.FleetEditor);
                break;

            case State.AISelection:
                if (string.IsNullOrEmpty(selectingAI)) return;
                shipInFleet[selectingShip].AIBehavior = selectingAI;
                AssignFleetData();
                ChangeState(State.FleetEditor);
                break;
        }
    }

    /// <summary>
    /// 재설정(Reset)버튼에 연결할 것
    /// </summary>
    public void Reset()
    {
        // Only the editor acts on Reset: it reloads the stored record and discards unsaved edits.
        // In the other states Reset does nothing.
        switch (currentState)
        {
            case State.FleetsSelection:
                break;

            case State.FleetEditor:
                LoadFleetData();
                break;

            case State.ShipSelection:
                break;

            case State.AISelection:
                break;
        }
    }
    #endregion

    #region Events
    /// <summary>
    /// Clear child objects included in parent transform.
    /// The instantiated prefab should be kept
    /// </summary>
    /// <param name="_parent"></param>
    void ClearChildren(Transform _parent)
    {
        // Unity defers Destroy to the end of the frame, so childCount stays the same during the
        // loop and the indices remain valid. Children whose names start with "*", such as the
        // templates, are kept.
        Transform child = null;
        for(int i = 0; i < _parent.transform.childCount; i++)
        {
            child = _parent.transform.GetChild(i);
            if (!child.name.StartsWith("*"))
                Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// OnEndEdit event
    /// </summary>
    /// <param name="text"></param>
    public void OnChangeFleetName(string text)
    {
        fleetName = text;
        // Writes the stored value back into the field.
        fleetNameInput.text = fleetName;
    }

    /// <summary>
    /// OnEndEdit event
    /// </summary>
    /// <param name="text"></param>
    public void OnChangeThreatLevel(string text)
    {
        // Empty or non-numeric text makes int.Parse throw, and threatLevel keeps its old value.
        // Valid input is echoed back in normalized form, so "007" becomes "7".
        threatLevel = int.Parse(text);
        threatLevelInput.text = threatLevel.ToString();
    }

    /// <summary>
    /// OnEndEdit event
    /// </summary>
    /// <param name="text"></param>
    public void OnChangeVictoryText(string text)
    {
        // Same parse-and-echo pattern as OnChangeThreatLevel, applied to victoryText.
        victoryText = int.Parse(text);
        victoryInput.text = victoryText.ToString();
    }

    /// <summary>
    /// OnEndEdit event
    /// </summary>
    /// <param name="text"></param>
    public void OnChangeDefeatText(string text)
    {
        // Same parse-and-echo pattern, applied to defeatText.
        defeatText = int.Parse(text);
        defeatInput.text = defeatText.ToString();
    }

    /// <summary>
    /// 함대 데이터를 삭제합니다.
    /// 실제 데이터는 남아 있지만 IsObsolete가 true되면 불러오지 않음 
    /// </summary>
    public void DeleteFleetData()
    {
        if (selectingFleetSlot == -1) return;
        // Only the IsObsolete flag is set, keyed by selectingFleetSlot. The list is then saved,
        // reloaded and rebuilt so the row disappears.
        FleetDataManager.Inst.SetBool(selectingFleetSlot.ToString(), tableName, "IsObsolete", true);
        FleetDataManager.Inst.Save();
        FleetDataManager.Inst.Load();
        GenerateFleetSlot();
    }

    /// <summary>
    /// Key는 자동생성.
    /// 별도의 저장이 불필요함.
    /// </summary>
    private void GenerateLocalizedKey()
    {
        // For example, selectingFleetSlot 4 gives "fleet_4_fleetName".
        fleetNameKey = "fleet_" + selectingFleetSlot.ToString() + "_fleetName";

        LocalizationManager.Inst.SetLocalizedValue(fleetNameKey, fleetName);        
    }

    /// <summary>
    /// 함대 데이터를 저장합니다.
    /// 새로운 함대는 맨 뒤 ID에 저장됨.
    /// 기존 함대 데이터 수정도 동일함.
    /// </summary>
    public void SaveFleetData()
    {
        // The key must exist first because the Name column stores the key rather than the name.
        GenerateLocalizedKey();

        FleetDataManager.Inst.SetString(selectingFleetSlot.ToString(), tableName, "Name", fleetNameKey);
        FleetDataManager.Inst.SetInt(selectingFleetSlot.ToString(), tableName, "ThreatLevel", threatLevel);
        FleetDataManager.Inst.SetInt(selectingFleetSlot.ToString(), tableName, "VictoryText", victoryText);
        FleetDataManager.Inst.SetInt(selectingFleetSlot.ToString(), tableName, "DefeatText", defeatText);
        // The entries are flattened into two parallel lists in the same order. LoadFleetData pairs
        // them back up by index.
        List<int> ships = new List<int>();
        List<string> AITypes = new List<string>();
        foreach(ship shipToSave in this.shipInFleet)
        {
            ships.Add(shipToSave.shipID);
            AITypes.Add(shipToSave.AIBehavior);
        }
        FleetDataManager.Inst.SetIntList(selectingFleetSlot.ToString(), tableName, "Ships", ships);
        FleetDataManager.Inst.SetStringList(selectingFleetSlot.ToString(), tableName, "AIType", AITypes);

        // Reloads right after saving so later reads see the new record.
        FleetDataManager.Inst.Save();
        FleetDataManager.Inst.Load();
    }

    /// <summary>
    /// 선택된 함대 데이터를 불러옵니다.
    /// Local에 있는 데이터를 불러옵니다.
    /// </summary>
    private void LoadFleetData()
    {
        // Cleared first so reloading the same fleet does not append duplicate entries.
        shipInFleet.Clear();

        // Converts the row position into the stored fleet ID before each lookup.
        fleetName = FleetDataManager.Inst.GetFleetName(int.Parse(fleetID[selectingFleetSlot]));
        threatLevel = FleetDataManager.Inst.GetThreatLevel(int.Parse(fleetID[selectingFleetSlot]));
        victoryText = FleetDataManager.Inst.GetVictoryTextByID(int.Parse(fleetID[selectingFleetSlot]));
        defeatText = FleetDataManager.Inst.GetDefeatTextByID(int.Parse(fleetID[selectingFleetSlot]));
        List<int> ships = FleetDataManager.Inst.GetShipsByID(int.Parse(fleetID[selectingFleetSlot]));
        List<string> AITypes = FleetDataManager.Inst.GetAITypeByID(int.Parse(fleetID[selectingFleetSlot]));
        // Pairs ships with AI types by index, so AITypes needs at least as many entries as ships.
        for(int i = 0; i < ships.Count; i++)
        {
            ship sh = new();
            sh.shipID = ships[i];
            sh.AIBehavior = AITypes[i];
            shipInFleet.Add(sh);
        }

        AssignFleetData();
    }

    /// <summary>
    /// Fleet의 NewButton에 연결함
    /// </summary>
    public void NewFleet()
    {
        // Sets up defaults for the new fleet: one ship with id 0 and "Survival", which satisfies
        // the one-ship minimum.
        selectingFleetSlot = 0;
        shipInFleet.Clear();
        //함대 이름 기본값.
        fleetName = "New Fleet";
        threatLevel = 0;
        victoryText = 0;
        defeatText = 0;

        ship sh = new();
        sh.shipID = 0;
        sh.AIBehavior = "Survival";
        shipInFleet.Add(sh);
        // The new record's key is the current fleet count, so a list of three IDs saves under "3".
        selectingFleetSlot = fleetID.Length;

        // Saved immediately, then fleetID is re-read so it includes the record just saved.
        SaveFleetData();
        fleetID = FleetDataManager.Inst.GetFleetIDList().ToArray<string>();
        AssignFleetData();

        ChangeState(State.FleetEditor);
    }
    #endregion
}
