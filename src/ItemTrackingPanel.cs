/*
 * Full-screen popup that shows one item's details, lets the player track or untrack it, and
 * switches the port list between profit and distance order. Opening loads the item data, fills the
 * text fields and hands the item to the location-sorting view; closing tells that view first. The
 * track toggle goes through ItemTrackingManager, which saves the choice and updates subscribed
 * highlights. The two sort toggles mirror each other and the manager's IsSortingProfit flag.
 */
using UnityEngine;
using UnityEngine.UI;
using GameData.Item;
using TMPro;

public class ItemTrackingPanel : BaseFullScreenPopup
{
    public bool IsShowingPopup { get; private set; }
    [SerializeField]
    InventoryItemToggle item;
    [SerializeField]
    ItemTrackingLocationSorting locationSorting;


    //ui
    [SerializeField]
    TextMeshProUGUI itemName;
    [SerializeField]
    TextMeshProUGUI stackSizeTxt;
    [SerializeField]
    TextMeshProUGUI priceTxt;
    [SerializeField]
    Toggle trackItemToggle;
    [SerializeField]
    Toggle profitToggle;
    [SerializeField]
    Toggle distanceToggle;


    string currentShowingItemID;


    public ItemTrackingLocationSorting Sorting 
    { 
        get
        {
            return locationSorting;
        }

    }
    public void Start()
    {
        // Initial toggle states are set before the listeners are attached, so these assignments
        // fire no sorting callbacks.
        if (trackItemToggle)
        {
            trackItemToggle.onValueChanged.AddListener(OnTrackThisItemToggle);
        }

        if (profitToggle)
        {
            profitToggle.isOn = ItemTrackingManager.Inst.IsSortingProfit;
            profitToggle.onValueChanged.AddListener(OnProfitSortingToggle);
        }

        if (distanceToggle)
        {
            distanceToggle.isOn = !ItemTrackingManager.Inst.IsSortingProfit;
            distanceToggle.onValueChanged.AddListener(OnDistanceSortingToggle);
        }
    }

    /// <summary>
    /// uuid is only passed through to the sorting view.
    /// </summary>
    public void OpenPopup(string itemID, int uuid, UnityEngine.Events.UnityAction onOpened = null)
    {
        currentShowingItemID = itemID;

        // Set without notify so that opening the popup does not track or untrack the item.
        trackItemToggle.SetIsOnWithoutNotify(ItemTrackingManager.Inst.IsTrackingItemID(currentShowingItemID));

        // If no data is found, the text fields and item icon keep what the previous item showed,
        // but the popup still opens.
        ItemData data = GameItemManager.Inst.GetItemData(itemID);

        //set ui
        if (data != null)
        {
            itemName.SetText(LocalizationManager.Inst.GetLocalizedValue(data.ShortName));
            stackSizeTxt.SetText(data.StackSize.ToString());
            priceTxt.SetText(data.MedianPrice.ToString());
            locationSorting.OnOpenPopup(ItemTrackingManager.Inst.IsSortingProfit, uuid, data);
            item.ItemId = data.Id;
            item.SetSprite();
        }


        mainUiTransition.PlayTransitionIn();
        OpenPopupWithoutForceCloseOthers();

        IsShowingPopup = true;

        onOpened?.Invoke();
    }

    public override void ClosePopup()
    {
        // The sorting view is told first, before the transition and the base close run.
        locationSorting.OnClosePopup();

        mainUiTransition.PlayTransitionOut();
        base.ClosePopup();

        IsShowingPopup = false;
    }

    #region UI Callbacks
    public void OnTrackThisItemToggle(bool isOn)
    {
        if(isOn)
        {
            ItemTrackingManager.Inst.SetCurrentTrackedItemID(currentShowingItemID);
            // Each direction posts its own UI sound on the main camera's object.
            AkSoundEngine.PostEvent("Play_GUI_Weapon_Ready", CameraManager.Inst.MainCamera.gameObject);
        }
        else
        {
            ItemTrackingManager.Inst.UntrackItemID(currentShowingItemID);
            AkSoundEngine.PostEvent("Play_GUI_Skill_Ready", CameraManager.Inst.MainCamera.gameObject);
        }
    }


    public void OnProfitSortingToggle(bool isOn)
    {
        // Toggle changes while the popup is hidden only move the toggles; no sort runs and the
        // manager flag is left alone.
        if(IsShowingPopup == false)
        {
            return;
        }
        if (isOn)
        {
            ShowSortProfit();
        }
        else
        {
            ShowSortDistance();
        }
    }

    public void OnDistanceSortingToggle(bool isOn)
    {
        if (IsShowingPopup == false)
        {
            return;
        }
        if (isOn)
        {
            ShowSortDistance();
        }
        else
        {
            ShowSortProfit();
        }
    }

    /// <summary>
    /// Setting isOn here can fire the sort callbacks again; the alreadySortingProfit check keeps
    /// the list from being sorted again when it is already in the requested order.
    /// </summary>
    void ShowSortDistance()
    {
        ItemTrackingManager.Inst.IsSortingProfit = false;

        profitToggle.isOn = false;
        distanceToggle.isOn = true;


        if (locationSorting.alreadySortingProfit)
        {
            locationSorting.OnSortDistance();
        }
    }
    /// <summary>
    /// Mirror of ShowSortDistance: the flag and both toggles go to profit mode, and OnSortProfit
    /// runs only if the view is not already in profit order.
    /// </summary>
    void ShowSortProfit()
    {
        ItemTrackingManager.Inst.IsSortingProfit = true;

        profitToggle.isOn = true;
        distanceToggle.isOn = false;


        if (!locationSorting.alreadySortingProfit)
        {
            locationSorting.OnSortProfit();
        }
    }


    #endregion
}
