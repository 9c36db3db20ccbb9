/*
 * Drives the key-binding settings screen. It shows one page of bindingUi at a time, steps or jumps
 * between pages, and passes the panel-level Apply, Reset and Reset-to-default commands to each
 * DefaultRebindingButton and DefaultRebindingModifierButton found under it. Awake publishes the
 * instance in Inst and loads a StartingConfigurationData. Start then wires each button's modify
 * callback to EnableApplyButton, so a completed rebind enables applying. Page indices follow the
 * KeyBindingTab order, so bindingUi, dotToggles and the enum must line up, with the Debug page
 * last and reachable only while DebugConsoleManager.Inst.QuickCheat is on.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class DefaultKeyBindingPanel : AbstractSettingPanel
{
    public static DefaultKeyBindingPanel Inst;
    /// <summary>
    /// Order matters: values are cast to and from bindingUi indices. SwitchTab and UpdateButtonText
    /// treat Debug as the final, optional page and ItemsActivation as the last ordinary one.
    /// </summary>
    public enum KeyBindingTab
    {
        General,
        Ship,
        Weapons,
        Officers,
        Camera,
        MenuNavigation,

        ItemsActivation,

        Debug
    }

    [Header("BindingUi")]
    [SerializeField] GameObject[] bindingUi;

    [Header("Navigator")]
    [SerializeField] private TMP_Text nextText;
    [SerializeField] private TMP_Text prevText;

    [SerializeField] private Toggle[] dotToggles;

    [SerializeField] private Color selectedColor;
    [SerializeField] TextMeshProUGUI[] texts;
    [SerializeField] Image[] arrows;
    /// <summary>
    /// Index of the page currently shown. The enum arithmetic in SwitchTab can briefly push it
    /// outside the defined members before it is wrapped.
    /// </summary>
    protected KeyBindingTab currentTab;
    /// <summary>
    /// The page object currently active, which is hidden when another page is shown.
    /// </summary>
    GameObject currentbindingUi;
    public StartingConfigurationData startingConfigurationData;

    [Header("These will be setup in awake.")]
    [SerializeField] DefaultRebindingButton[] rebindingKeys;
    [SerializeField] DefaultRebindingModifierButton[] rebindingModifierKeys;
    private void Awake()
    {
        Inst = this;
        startingConfigurationData = StartingConfigurationData.LoadData();
        rebindingKeys = GetComponentsInChildren<DefaultRebindingButton>();
        rebindingModifierKeys = GetComponentsInChildren<DefaultRebindingModifierButton>();
    }
    private void Start()
    {
        // Start assumes the first page (General) is the one visible initially; nothing here
        // activates it.
        currentbindingUi = bindingUi[0];
        currentTab = KeyBindingTab.General;
        foreach (DefaultRebindingButton key in GetComponentsInChildren<DefaultRebindingButton>())
        {
            key.SetOnModifyCallback(EnableApplyButton);
        }

        foreach (DefaultRebindingModifierButton key in GetComponentsInChildren<DefaultRebindingModifierButton>())
        {
            key.SetOnModifyCallback(EnableApplyButton);
        }
    }
    public void SwitchTab(bool isForward)
    {
        if (isForward)
        {
            currentTab++;
        }
        else
        {
            currentTab--;
        }
        // Wraps around: past the last page goes back to General, and before General goes to the
        // last page; with QuickCheat off the last (Debug) page is treated as hidden.
        int lastIndex = DebugConsoleManager.Inst.QuickCheat ? bindingUi.Length - 1 : bindingUi.Length - 2;
        // Example with eight pages: QuickCheat on gives lastIndex 7 (Debug) and off gives 6
        // (ItemsActivation). With the cheat off, stepping forward from 6 lands on General and
        // stepping back from General lands on 6.
        if ((int)currentTab > lastIndex)
        {
            currentTab = KeyBindingTab.General;
        }
        else if ((int)currentTab < 0)
        {

            currentTab = (KeyBindingTab)lastIndex;
        }

        GameObject nowTab = bindingUi[(int)currentTab];

        // Both branches end with only the new page active; the backward path activates the new
        // page before hiding the old one.
        if (isForward)
        {

            currentbindingUi.SetActive(false);
            nowTab.SetActive(true);
        }
        else
        {

            nowTab.SetActive(true);
            currentbindingUi.SetActive(false);
        }
        currentbindingUi = nowTab;
        // Sets the dot for the new page on; other dots are not touched here.
        dotToggles[(int)currentTab].isOn = true;
        UpdateButtonText();
    }

    /// <summary>
    /// Jumps straight to a page by index without wrapping, so index must lie within bindingUi.
    /// Unlike SwitchTab, it also toggles each page's GraphicRaycaster, which every page object must
    /// carry or the access throws. The dot toggles are not updated here.
    /// </summary>
    public void SwitchToTab(int index)
    {

        GameObject nowTab = bindingUi[index];
        currentTab = (KeyBindingTab)index;
        if (currentbindingUi != null)
        {
            currentbindingUi.SetActive(false);
            currentbindingUi.GetComponent<GraphicRaycaster>().enabled = false;   // disable raycaster so nothing behind focus
        }
        nowTab.SetActive(true);
        nowTab.transform.GetComponent<GraphicRaycaster>().enabled = true;  // re-enable raycaster
        currentbindingUi = nowTab;
        UpdateButtonText();
    }

    /// <summary>
    /// Highlights one entry by showing its arrow and tinting its text selectedColor, and resets all
    /// others to a hidden arrow and white text. texts must be at least as long as arrows. An index
    /// outside the range leaves every entry unhighlighted.
    /// </summary>
    public void ToggleOnIndex(int index)
    {
        for (int j = 0; j < arrows.Length; j++)
        {
            if (index == j)
            {
                arrows[j].gameObject.SetActive(true);
                texts[j].color = selectedColor;
            }
            else
            {
                arrows[j].gameObject.SetActive(false);
                texts[j].color = Color.white;
            }
        }
    }



    private void UpdateButtonText()
    {

        // The neighbour labels mirror SwitchTab's wrap. From General, the previous label reads
        // Debug with QuickCheat on, or ItemsActivation without it; from the last reachable page,
        // the next label reads General. Enum names are shown via ToString, not localized text.
        if (DebugConsoleManager.Inst.QuickCheat)
        {
            prevText.text = (int)(currentTab - 1) >= 0 ? (currentTab - 1).ToString() : KeyBindingTab.Debug.ToString();
            nextText.text = (int)(currentTab + 1) < bindingUi.Length ? (currentTab + 1).ToString() : KeyBindingTab.General.ToString();
        }
        else
        {
            prevText.text = (int)(currentTab - 1) >= 0 ? (currentTab - 1).ToString() : KeyBindingTab.ItemsActivation.ToString();
            nextText.text = (int)(currentTab + 1) < bindingUi.Length - 1 ? (currentTab + 1).ToString() : KeyBindingTab.General.ToString();
        }

    }
    /// <summary>
    /// Applying writes each reached button's current overrides into the shared configuration's
    /// Rebinds via SaveKey.
    /// </summary>
    public override void ApplySetting()
    {
        SaveKey();
    }

    public override void ResetSetting()
    {
        // GetComponentsInChildren without includeInactive returns only components on active
        // objects, so buttons on hidden pages are not reached by this loop or the ones below.
        foreach (DefaultRebindingButton key in GetComponentsInChildren<DefaultRebindingButton>())
        {
            key.ResetSetting();

        }
        foreach (DefaultRebindingModifierButton key in GetComponentsInChildren<DefaultRebindingModifierButton>())
        {
            key.ResetSetting();

        }
    }

    /// <summary>
    /// Removes each reached button's binding overrides and drops its saved Rebinds entry, returning
    /// it to the asset's defaults.
    /// </summary>
    public override void ResetToDefault()
    {

        foreach (DefaultRebindingButton key in GetComponentsInChildren<DefaultRebindingButton>())
        {
            key.ResetToDefault();
        }
        foreach (DefaultRebindingModifierButton key in GetComponentsInChildren<DefaultRebindingModifierButton>())
        {
            key.ResetToDefault();
        }
    }
    /// <summary>
    /// Stores each reached button's overrides as JSON in the configuration data in memory; nothing
    /// here writes a file.
    /// </summary>
    public void SaveKey()
    {

        foreach (DefaultRebindingButton key in GetComponentsInChildren<DefaultRebindingButton>())
        {
            key.SaveBindingToJson();
        }
        foreach (DefaultRebindingModifierButton key in GetComponentsInChildren<DefaultRebindingModifierButton>())
        {
            key.SaveBindingToJson();
        }
    }
}
