/*
 * Edits the default starter ship of three nations, keyed "AK", "NVR" and "TC" and stored
 * internally as indices 0, 1 and 2, in a HomeNationData that Awake loads. A four-value state
 * decides which subpanels are shown. Selecting a nation fills the name, airframe and blueprint
 * from that nation's default ship id. Slots built by GenerateShipSlot call OnChangeShip when
 * switched on, which overwrites the id in memory and refreshes the display. Save writes JSON and
 * returns to Main, while Back from NationSelection reloads from storage and discards unsaved
 * picks. Other classes reach the panel through the static Inst.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HomeNationPanel : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it stays null until this panel's object has been active once.
    /// ManagePlayerTool and StarterShipBlueprintVisualize read it.
    /// </summary>
    public static HomeNationPanel Inst;

    /// <summary>
    /// Starts at Main, the enum's first value. Save, Back and the two click toggles all branch on
    /// it.
    /// </summary>
    private NationState currentState;

    /// <summary>
    /// Starts at 0, so OnChangeShip and Reset treat the nation as AK until OnSelectNation picks
    /// another. The value 0, 1 or 2 is what ties those switches back to the string keys.
    /// </summary>
    [Header("NationInfo")]
    private int selectNation;

    [Header("ShipSelection")]
    [SerializeField] private GameObject ShipSelectionPanel;
    [SerializeField] private Image shipBlueprint;
    [SerializeField] private TMP_Text shipName;
    [SerializeField] private TMP_Text airframeName;
    [SerializeField] private Image shipImage;
    [SerializeField] private TMP_Text shipImageName;

    [Header("ShipSlot")]
    [SerializeField] private RectTransform slotTemplate;
    [SerializeField] private RectTransform slotParent;
    [SerializeField] private GameObject ShipSlots;

    [Header("ImageSlot")]
    [SerializeField] private RectTransform slotImageTemplate;
    [SerializeField] private RectTransform slotImageParent;
    [SerializeField] private GameObject ImageSlots;

    [Header("Search")]
    [SerializeField] private TMP_InputField searchInput;
    [SerializeField] private Toggle shipNameToggle;
    [SerializeField] private Toggle shipAirframeToggle;

    /// <summary>
    /// Holds the slot clones made by GenerateShipSlot, which SearchShipSlot shows and hides. The
    /// template itself is not in the list.
    /// </summary>
    private List<RectTransform> shipSlotList = new List<RectTransform>();

    public HomeNationData homeNationData;

    public enum NationState
    {
        Main,
        NationSelection,
        ChangeShip,
        ChangeShipImage,
    }

    private void Awake()
    {
        Inst = this;

        homeNationData = new HomeNationData();
        // Whatever LoadData returns becomes the working data that all edits change until Save or
        // Reset.
        homeNationData = HomeNationData.LoadData();
    }

    /// <summary>
    /// Main hides all three subpanels, and NationSelection shows only the selection panel.
    /// ChangeShip adds the ship grid and ChangeShipImage adds the image grid instead, so the two
    /// grids are never visible together.
    /// </summary>
    public void ChangeState(NationState state)
    {
        currentState = state;

        switch (currentState)
        {
            case NationState.Main:
                ShipSelectionPanel.SetActive(false);
                ShipSlots.SetActive(false);
                ImageSlots.SetActive(false);
                break;
            case NationState.NationSelection:
                ShipSelectionPanel.SetActive(true);
                ShipSlots.SetActive(false);
                ImageSlots.SetActive(false);
                break;
            case NationState.ChangeShip:
                ShipSelectionPanel.SetActive(true);
                ShipSlots.SetActive(true);
                ImageSlots.SetActive(false);
                break;
            case NationState.ChangeShipImage:
                ShipSelectionPanel.SetActive(true);
                ShipSlots.SetActive(false);
                ImageSlots.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Each case looks up the nation's default ship by index in ShipDefaultDataManager.Inst.Ships,
    /// so the stored id must be a valid index there. An unknown key matches no case and leaves both
    /// the state and the display unchanged.
    /// </summary>
    public void OnSelectNation(string nation)
    {
        switch (nation)
        {
            case "AK":
                selectNation = 0;

                shipName.text = LocalizationManager.Inst.GetLocalizedValue(ShipDefaultDataManager.Inst.Ships[homeNationData.defaultShipId_AK].GetShipName());
                airframeName.text = LocalizationManager.Inst.GetLocalizedValue(AirframesManager.Inst.GetFramenameByID(ShipDefaultDataManager.Inst.Ships[homeNationData.defaultShipId_AK].FrameId));
                // The sprite path is "ShipSlotSprite/T_ShipSlot_" plus the airframe's prefab id.
                // If Resources.Load finds nothing, it returns null and the image loses its sprite.
                shipBlueprint.sprite = Resources.Load<Sprite>("ShipSlotSprite/T_ShipSlot_" + AirframesManager.Inst.GetPrefabsidByID(ShipDefaultDataManager.Inst.Ships[homeNationData.defaultShipId_AK].FrameId));

                ChangeState(NationState.NationSelection);
                break;
            case "NVR":
                selectNation = 1;

                shipName.text = LocalizationManager.Inst.GetLocalizedValue(ShipDefaultDataManager.Inst.Ships[homeNationData.defaultShipId_NVR].GetShipName());
                airframeName.text = LocalizationManager.Inst.GetLocalizedValue(AirframesManager.Inst.GetFramenameByID(ShipDefaultDataManager.Inst.Ships[homeNationData.defaultShipId_NVR].FrameId));
                shipBlueprint.sprite = Resources.Load<Sprite>("ShipSlotSprite/T_ShipSlot_" + AirframesManager.Inst.GetPrefabsidByID(ShipDefaultDataManager.Inst.Ships[homeNationData.defaultShipId_NVR].FrameId));

                ChangeState(NationState.NationSelection);
                break;
            case "TC":
                selectNation = 2;

                shipName.text = LocalizationManager.Inst.GetLocalizedValue(ShipDefaultDataManager.Inst.Ships[homeNationData.defaultShipId_TC].GetShipName());
                airframeName.text = LocalizationManager.Inst.GetLocalizedValue(AirframesManager.Inst.GetFramenameByID(ShipDefaultDataManager.Inst.Ships[homeNationData.defaultShipId_TC].FrameId));
                shipBlueprint.sprite = Resources.Load<Sprite>("ShipSlotSprite/T_ShipSlot_" + AirframesManager.Inst.GetPrefabsidByID(ShipDefaultDataManager.Inst.Ships[homeNationData.defaultShipId_TC].FrameId));

                ChangeState(NationState.NationSelection);
                break;
        }
    }

    /// <summary>
    /// The new id only changes homeNationData in memory and reaches disk only through Save.
    /// OnSelectNation refreshes the labels and already switches to NationSelection, so picking a
    /// ship also closes the ship grid.
    /// </summary>
    public void OnChangeShip(int shipID)
    {
        switch (selectNation)
        {
            case 0:
                homeNationData.defaultShipId_AK = shipID;

                OnSelectNation("AK");
                break;
            case 1:
                homeNationData.defaultShipId_NVR = shipID;

                OnSelectNation("NVR");
                break;
            case 2:
                homeNationData.defaultShipId_TC = shipID;

                OnSelectNation("TC");
                break;
        }

        ChangeState(NationState.NationSelection);
    }

    /// <summary>
    /// Rebuilds the grid with one slot for each non-obsolete ship, and the template is hidden so
    /// only clones show. With ship 0 obsolete, the first slot belongs to ship 1 and passes 1 to
    /// OnChangeShip, because ids are Ships indices, not slot positions.
    /// </summary>
    public void GenerateShipSlot()
    {
        ClearChildren(slotParent);
        if (shipSlotList != null)
        {
            shipSlotList.Clear();
        }

        slotTemplate.gameObject.SetActive(false);

        for (int i = 0; i < ShipDefaultDataManager.Inst.Ships.Count; i++)
        {
            if (!ShipDefaultDataManager.Inst.Ships[i].isObsolete)
            {
                RectTransform _slot = Instantiate(slotTemplate);
                _slot.SetParent(slotParent, false);
                _slot.gameObject.SetActive(true);

                // Instantiate copies the template's name, so a "*" prefix on the template would
                // make every clone survive ClearChildren. Removing "*" lets the next rebuild
                // destroy the clones while an original named with "*" stays.
                _slot.name = _slot.name.Replace("*", "");

                // A for loop's variable is shared by all closures, so without this copy every slot
                // would report the final value of i.
                int shipId = i;
                _slot.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool b)
                {
                    if (b)
                    {
                        OnChangeShip(shipId);
                    }
                });

                // The ship name is shown unlocalized while the airframe is localized.
                // SearchShipSlot matches against exactly these displayed texts.
                _slot.Find("ShipName").GetComponent<TMP_Text>().text = ShipDefaultDataManager.Inst.Ships[i].GetShipName();
                _slot.Find("ShipAirframe").GetComponent<TMP_Text>().text = LocalizationManager.Inst.GetLocalizedValue(AirframesManager.Inst.GetFramenameByID(ShipDefaultDataManager.Inst.Ships[i].FrameId));
                _slot.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("ShipSlotSprite/T_ShipSlot_" + AirframesManager.Inst.GetPrefabsidByID(ShipDefaultDataManager.Inst.Ships[i].FrameId));

                shipSlotList.Add(_slot);
            }
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount and the indices stay stable
    /// while this loop runs. Children whose names start with "*" are kept.
    /// </summary>
    private void ClearChildren(Transform _parent)
    {
        Transform _child = null;

        for (int i = 0; i < _parent.transform.childCount; i++)
        {
            _child = _parent.transform.GetChild(i);

            if (!_child.name.StartsWith("*"))
            {
                Destroy(_child.gameObject);
            }
        }
    }

    /// <summary>
    /// This acts as a toggle button: it opens the ship grid from any other state, including Main,
    /// and a second press returns to NationSelection.
    /// </summary>
    public void OnClickChangeShip()
    {
        if (currentState != NationState.ChangeShip)
        {
            ChangeState(NationState.ChangeShip);
        }
        else
        {
            ChangeState(NationState.NationSelection);
        }
    }

    /// <summary>
    /// Works like OnClickChangeShip, but for the image grid.
    /// </summary>
    public void OnClickChangeImageShip()
    {
        if (currentState != NationState.ChangeShipImage)
        {
            ChangeState(NationState.ChangeShipImage);
        }
        else
        {
            ChangeState(NationState.NationSelection);
        }
    }

    /// <summary>
    /// Every state writes the same file. All states except Main then return to Main, so the panel
    /// is left on Main in every case.
    /// </summary>
    public void Save()
    {
        switch (currentState)
        {
            case NationState.Main:
                homeNationData.SaveJSON("ContentCreationData/ManagePlayer/HomeNationData.json", true);
                break;
            case NationState.NationSelection:
                homeNationData.SaveJSON("ContentCreationData/ManagePlayer/HomeNationData.json", true);

                ChangeState(NationState.Main);
                break;
            case NationState.ChangeShip:
                homeNationData.SaveJSON("ContentCreationData/ManagePlayer/HomeNationData.json", true);

                ChangeState(NationState.Main); 
                break;
            case NationState.ChangeShipImage:
                homeNationData.SaveJSON("ContentCreationData/ManagePlayer/HomeNationData.json", true);

                ChangeState(NationState.Main);
                break;
        }
    }

    /// <summary>
    /// Reloading drops unsaved ship picks, and re-selecting the current nation redraws its labels.
    /// Through OnSelectNation, this also sets the state to NationSelection.
    /// </summary>
    public void Reset()
    {
        homeNationData = HomeNationData.LoadData();

        switch (selectNation)
        {
            case 0:
                OnSelectNation("AK");
                break;
            case 1:
                OnSelectNation("NVR");
                break;
            case 2:
                OnSelectNation("TC");
                break;
        }
    }

    /// <summary>
    /// From Main, control passes back to ManagePlayerTool. From NationSelection, unsaved picks are
    /// discarded before returning to Main. From either grid the panel returns to Main without
    /// reloading, so picks made there stay in memory.
    /// </summary>
    public void Back()
    {
        switch (currentState)
        {
            case NationState.Main:
                ManagePlayerTool.inst.ChangeState(ManagePlayerTool.State.ManagePlayerSelection);
                break;
            case NationState.NationSelection:
                Reset();

                ChangeState(NationState.Main);
                break;
            case NationState.ChangeShip:
                ChangeState(NationState.Main);
                break;
            case NationState.ChangeShipImage:
                ChangeState(NationState.Main);
                break;
        }
    }

    /// <summary>
    /// An empty query shows every slot. Otherwise all slots are hidden and each slot that matches
    /// on an enabled field is shown again, using ordinal, case-sensitive Contains. With both field
    /// toggles off, nothing is shown; with query "Fr" and names on, a slot named "Frigate"
    /// reappears.
    /// </summary>
    public void SearchShipSlot()
    {
        if (string.IsNullOrEmpty(searchInput.text))
        {
            foreach (RectTransform _slot in shipSlotList)
            {
                _slot.gameObject.SetActive(true);
            }

            return;
        }

        foreach (RectTransform _slot in shipSlotList)
        {
            _slot.gameObject.SetActive(false);
        }

        foreach (RectTransform _slot in shipSlotList)
        {
            if (shipNameToggle.isOn)
            {
                if (_slot.Find("ShipName").GetComponent<TMP_Text>().text.Contains(searchInput.text))
                {
                    _slot.gameObject.SetActive(true);
                }
            }

            if (shipAirframeToggle.isOn)
            {
                if (_slot.Find("ShipAirframe").GetComponent<TMP_Text>().text.Contains(searchInput.text))
                {
                    _slot.gameObject.SetActive(true);
                }
            }
        }
    }
}
