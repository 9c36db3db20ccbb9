/*
 * Opens the full-screen officer roster, builds a type-sorted list of the player's officers with
 * their base data, and hands that list to OfficerListPanel along with the officer to select.
 * OpenPopup records the UUID to select and calls CreateOfficerLists. SetCurrentSelectOfficer only
 * stores a UUID, which takes effect on the next rebuild. Closing is refused while the detail
 * panel's quest sequence is playing; otherwise closing refreshes the player panel notification in
 * travel or port mode.
 */
using GameData.Officers;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OfficerRosterPanel : BaseFullScreenPopup
{
    [Header("ColumnGroup")]
    [SerializeField] private RectTransform portraitGroup = null;
    [SerializeField] private RectTransform progressGroup = null;
    [SerializeField] private RectTransform passiveSkillsGroup = null;
    [SerializeField] private RectTransform activeSkillsGroup = null;
    [SerializeField] private RectTransform rankGroup = null;
    [SerializeField] private RectTransform statusGroup = null;

    [Header("Templates")]
    [SerializeField] private OfficerLabelTemplate officerLabelTemplate = null;
    [SerializeField] private OfficerPortraitTemplate portraitTemplate = null;
    [SerializeField] private CarrerProgressTemplate progressTemplate = null;
    [SerializeField] private SkillHoverTextPanelTemplate passiveSkillsTemplate = null;
    [SerializeField] private SkillHoverTextPanelTemplate activeSkillsTemplate = null;
    [SerializeField] private ImageTemplate rankTemplate = null;
    [SerializeField] private TextTemplate statusTemplate = null;

    [Header("Detail")]
    [SerializeField] private OfficerDetailPanel officerDetailPanel = null;
    [Header("Others")]
    [SerializeField] private Color activeColor;
    [SerializeField] private Color inactiveColor;
    [SerializeField] private Color selectColor;
    [SerializeField] private OfficerListPanel officerListPanel;
    /// <summary>
    /// UUID passed to the list panel, used both to choose the starting page and to switch on that
    /// officer's label.
    /// </summary>
    string selectOfficer = null;
    Dictionary<OfficerSaveData, OfficersData> officersDict = new Dictionary<OfficerSaveData, OfficersData>();

    private void Start()
    {
        // Wires the list panel's page buttons and detail panel once, before any list is built.
        officerListPanel.Initialize(officerDetailPanel);
    }
    public override void OpenPopup()
    {
        base.OpenPopup();
        // Calls the string overload, which calls base.OpenPopup a second time and plays the
        // opening transition.
        OpenPopup("");
    }

    public virtual void OpenPopup(string officerUUID)
    {
        base.OpenPopup();
        mainUiTransition.PlayTransitionIn(()=>
        {
            // Once the transition finishes, registers a first-time help notification under the key
            // "121".
            PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("121");
        });
        selectOfficer = officerUUID;
        OnEnableCanvas();
    }

    public override void ClosePopup()
    {
        // Leaves the roster open while the quest panel is in the middle of a sequence.
        if (officerDetailPanel.IsQuestPanelPlayingSequence())
            return;

        base.ClosePopup();
        // Only the travel and port controllers have their player panel notifications re-triggered;
        // in other modes the popup just closes.
        if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.TRAVEL)
        {
            TravelController controller = SceneController.Inst.GetGameController<TravelController>();
            if (controller)
            {
                controller.PlayerPanelNotification.TriggerNotifyChild();
            }
        }
        if(SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.PORT)
        {
            PortController controller =  SceneController.Inst.GetGameController<PortController>();
            if (controller)
            {
                controller.PlayerPanelNotification.TriggerNotifyChild();
            }
        }
        mainUiTransition.PlayTransitionOut();
    }

    private void OnEnableCanvas()
    {
        CreateOfficerLists();
    }



    public void CreateOfficerLists()
    {
        List<OfficerSaveData> officerList = PlayerManager.Inst.Officers.GetAllOfficers();
        // Cleared on every rebuild so officers no longer returned by the manager do not linger.
        officersDict.Clear();

        for (int i = 0; i < officerList.Count; i++)
        {
            OfficersData data = OfficersManager.Inst.GetOfficerData(officerList[i].BaseID);
            // Officers with no base data are left out of the dictionary and of the sorted list.
            if (data != null)
            {
                officersDict.Add(officerList[i], data);
            }
        }

        officerList = officerList.FindAll(x => officersDict.ContainsKey(x));

        // Sorts by officer type. The comparison reads officersDict, which holds every officer
        // kept above. List.Sort is not stable, so the order within one type can change between
        // builds.
        officerList.Sort((OfficerSaveData b1, OfficerSaveData b2) => officersDict[b1].OFFICERTYPES.CompareTo(officersDict[b2].OFFICERTYPES));
        // -1 when the selected UUID is not in the list, which OfficerListPanel turns into page 0.
        int officerIndex = officerList.FindIndex(x => x.UUID == selectOfficer);

        // Passes the same dictionary instance, which the list panel keeps and reads again on later
        // page changes.
        officerListPanel.SetupOfficerLabelTab(selectOfficer, officerIndex, officerList, officersDict);
    }

    public void SetCurrentSelectOfficer(string uuid)
    {
        // Read on the next CreateOfficerLists call, for example after a promotion's success popup.
        selectOfficer = uuid;
    }
}
