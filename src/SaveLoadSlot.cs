/*
 * Shows one save file in the save/load list and relays actions on it to the owning panel.
 * SetupSlot fills the name, location, time, save-type markers, delete button and badge, and
 * SetDLCInstalled sets the DLC marker and stores the item lists. Deleting goes through a
 * confirmation dialog, then removes the slot's folder and has the panel rebuild its slots; turning
 * the toggle on reports this slot as selected. The remaining properties hold metadata written and
 * read by other code.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SaveLoadSlot : MonoBehaviour
{
	[Header("Config")]
	[SerializeField]
	public bool isNewSaveFileSlot;

	[Header("Setup")]
	[SerializeField]
	private Image badgeImage;
	[SerializeField] 
	private TextMeshProUGUI nameText;
	[SerializeField] 
	private TextMeshProUGUI locationText;
	[SerializeField] 
	private TextMeshProUGUI dateTimeText;
	[SerializeField] 
	private GameObject saveType_Manual;
	[SerializeField] 
	private GameObject saveType_Auto;
	[SerializeField] 
    private GameObject dlcInstalled;
    [SerializeField] 
	private Button deleteButton;

    [SerializeField] 
    public Toggle slotToggle;
    [SerializeField] 
    public SaveLoadPanel panel;

    /// <summary>
    /// Indexed as nationality × 3 + career background, so the library needs three sprites per
    /// nationality; nationality 2 with career 1 uses index 7.
    /// </summary>
    [SerializeField] 
    private Sprite[] badgeImageLibrary;

    public string SlotDir { get { return slotDir; } set { this.slotDir = value; } }
    /// <summary>
    /// Folder name appended to the save directory; it stays "-1" until SetSlotDirectory or SlotDir
    /// sets it.
    /// </summary>
    private string slotDir = "-1";
    private List<string> noneInstalledDLCItem;
    public List<string> NoneInstalledDLCItem { get { return noneInstalledDLCItem; } set { this.noneInstalledDLCItem = value; } }
    
    private List<string> addingDLCItem;
    public List<string> AddingDLCItem { get { return addingDLCItem; } set { this.addingDLCItem = value; } }

    private string currentCurrency;
    public string Currency { get { return currentCurrency; } set { currentCurrency = value; } }
    
    private int flagFrameId;
    public int FlagFrameId { get { return flagFrameId;  } set { flagFrameId = value; } }

    private int escort1FrameId;
    public int Escort1FrameId { get { return escort1FrameId;  } set { escort1FrameId = value; } }

    private int escort2FrameId;
    public int Escort2FrameId { get { return escort2FrameId;  } set { escort2FrameId = value; } }

    private long totalPlayTime;
    public long TotalPlayTime { get { return totalPlayTime;  } set { totalPlayTime = value; } }

    private string gameVersion;
    public string GameVersion { get { return gameVersion; } set { gameVersion = value; } }

    private string location;
    public string Location { get { return location; } set { location = value; } }

    private bool isAutoSave;
    /// <summary>
    /// Read-only; only SetupSlot sets it.
    /// </summary>
    public bool IsAutoSave { get { return isAutoSave;  } }

    public void SetSlotDirectory(string dir)
    {
        this.slotDir = dir;
    }

	/// <summary>
	/// Exactly one save-type marker is active; the location label is filled from the stored value
	/// through the Location property.
	/// </summary>
	public void SetupSlot(string nametxt, int nationalityId, int careerBgId, string location, string saveTime, bool isAutoSave, bool canBeDeleted)
	{
		this.location = location;
		this.isAutoSave = isAutoSave;

		nameText.SetText(nametxt);
		locationText.SetText(Location);
		dateTimeText.SetText(saveTime);

        saveType_Manual.SetActive(!isAutoSave);
        saveType_Auto.SetActive(isAutoSave);
        deleteButton.gameObject.SetActive(canBeDeleted);

        badgeImage.sprite = this.badgeImageLibrary[nationalityId * 3 + careerBgId];
	}

    /// <summary>
    /// The marker shows when the DLC is installed or any item is missing; noneInstalledItem must
    /// not be null because its Count is read.
    /// </summary>
    public void SetDLCInstalled(bool isDLCInstalled, List<string> noneInstalledItem, List<string> addingItem)
    {
        dlcInstalled.SetActive(isDLCInstalled || noneInstalledItem.Count > 0);
        this.noneInstalledDLCItem = noneInstalledItem;
        this.addingDLCItem = addingItem;
    }

	/// <summary>
	/// The confirm callback runs OnConfirmDelete, and cancel passes no callback.
	/// </summary>
	public void OnClickDeleteSaveSlot()
    {
        PersistencePanel.Inst.OpenConfirmationPanel(LocalizationManager.Inst.GetLocalizedValue("saveload_deletethiscareerfile"), LocalizationManager.Inst.GetLocalizedValue("option_save_wouldyouliketocontinue"), LocalizationManager.Inst.GetLocalizedValue("button_delete"), LocalizationManager.Inst.GetLocalizedValue("button_cancel"), OnConfirmDelete, null);
    }

    /// <summary>
    /// The path joins the save directory and slotDir with no separator in between, so the directory
    /// string must end with one. Delete(true) removes the folder's contents recursively. If the
    /// folder is missing, nothing is deleted but the panel still refreshes.
    /// </summary>
    private void OnConfirmDelete()
    {
        var f = new System.IO.DirectoryInfo(PlayerManager.Inst.SaveInfo.saveDirectory + this.slotDir + "/");
        if (f.Exists)
        {
            f.Delete(true);
        }
        panel.PopulateSaveSlot();
        panel.UpdatePageButtonAndInfo();
    }
    
    /// <summary>
    /// Only a toggle turning on is reported; turning off does nothing here.
    /// </summary>
    public void OnSlotToggled(bool isOn)
    {
        if(isOn)
        {
            panel.OnSelectedSlot(this);
        }
    }
}
