/*
 * Shows the player's available ships as a paged list of toggles and reports the last selected ship
 * id to a callback when the popup closes. Awake hooks CreateShipLists to the paging row, so each
 * page change rebuilds the visible slots, and OpenPopup stores its arguments, resets to the first
 * page and builds. Ships at the airship's current port are listed first, and each group is sorted
 * with ShipData.CompareClass. A ship id is its index in AllShipsData, which also indexes
 * AllShipDetailData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class ShipRosterShipyardPopup : BaseFullScreenPopup
{
	#region Serialize
	[SerializeField] private int MAX_PAGE_INVENTORY = 16;
	[SerializeField] private GameObject playerFlagshipTextObj;

	[SerializeField] private TextMeshProUGUI shipNameText;

	[SerializeField] private ShipSlotToggle currentSelectedShip;
	[SerializeField] private ShipSlotToggle shipSlotToggleTemplate;
	[SerializeField] private RectTransform shipSlotGroup;

	[SerializeField] private UiTransitionComponent uiTransition;
	[SerializeField] private PagingRow pagingRow;
	#endregion

	private int maxPage;
	private int currentSelectionID;
	private OnCloseShipRosterShipyardPopup onClosePopupCallback;
	private bool isInPort;
	private int currentInUseShipIndex = -1;
	private bool isFleetInUse;

	#region #0# --- Behaviour ---
	protected override void Awake()
	{
		base.Awake();

		pagingRow.SetupOnUpdatePage(CreateShipLists);
	}
	#endregion

	public void OpenPopup(int currentSelectionIDIn, OnCloseShipRosterShipyardPopup onClosePopupCallbackIn, bool isInPortIn, int currentInUseShipIndexIn = -1)
	{
		OpenPopupWithoutForceCloseOthers();

		currentSelectionID = currentSelectionIDIn;
		onClosePopupCallback = onClosePopupCallbackIn;
		isInPort = isInPortIn;
		currentInUseShipIndex = currentInUseShipIndexIn;

		// When the in-use ship is one of the three fleet slots, GenerateShipView marks every fleet
		// ship CurrentInUse; otherwise only the ship at currentInUseShipIndex.
		bool isInUseShip = currentInUseShipIndex == PlayerManager.Inst.Profile.ActiveShip || currentInUseShipIndex == PlayerManager.Inst.Profile.FirstEscortShipIndex || currentInUseShipIndex == PlayerManager.Inst.Profile.SecondEscortShipIndex;
		if (isInUseShip) isFleetInUse = true;
		else isFleetInUse = false;

		uiTransition.PlayTransitionIn(null, false);

		pagingRow.ResetCurrentPage();
		CreateShipLists();
	}

	public override void ClosePopup()
	{
		base.ClosePopup();

		// The callback is set by OpenPopup; it receives the last id picked, or the id passed in if
		// no slot was picked.
		onClosePopupCallback(currentSelectionID);

		uiTransition.PlayTransitionOut(null, false);
	}

	private void CreateShipLists()
	{
		ClearChildren(shipSlotGroup);

		List<ShipData> tempShipDatas = new List<ShipData>(PlayerManager.Inst.Airship.AllAvailableShips());

		List<ShipData> sortedTempShipDatas = new List<ShipData>(); // reorder -> place ship in our port first		

		var currentPort = PlayerManager.Inst.Airship.Location.LocationPoint as PortLocationPoint;
		// Walks backwards so RemoveAt does not shift the entries still to be visited.
		for (int i = tempShipDatas.Count - 1; i >= 0; i--)
		{
			int shipID = PlayerManager.Inst.Airship.AllShipsData().IndexOf(tempShipDatas[i]);
			ShipDetailData shipData = PlayerManager.Inst.Airship.AllShipDetailData()[shipID];

			// Only ships not in transfer (TimeTransferred <= 0) and docked here move to the front;
			// when the airship is not at a port, currentPort is null and no ship moves.
			if (shipData.TimeTransferred <= 0 && currentPort != null && shipData.Location.LocationId == currentPort.PortID)
			{
				sortedTempShipDatas.Add(tempShipDatas[i]);
				tempShipDatas.RemoveAt(i);
			}
		}

		sortedTempShipDatas.Sort(ShipData.CompareClass);
		tempShipDatas.Sort(ShipData.CompareClass);

		sortedTempShipDatas.AddRange(tempShipDatas);

		// Zero-based index of the last page: with 16 per page, 16 ships give 0 and 17 give 1; an
		// empty list gives (-1)/16, which truncates to 0.
		maxPage = (sortedTempShipDatas.Count - 1) / MAX_PAGE_INVENTORY;
		pagingRow.ReloadMaxpage(maxPage, false);

		for (int i = 0; i < MAX_PAGE_INVENTORY; i++)
		{
			// Maps the slot to the sorted list; page 1 starts at entry 16, and the loop stops
			// early on a short last page.
			int index = i + pagingRow.CurrentPage * MAX_PAGE_INVENTORY;
			if (index > sortedTempShipDatas.Count - 1) break;

			int shipID = PlayerManager.Inst.Airship.AllShipsData().IndexOf(sortedTempShipDatas[index]);

			GenerateShipView(sortedTempShipDatas[index], shipID);
		}
	}

	private void GenerateShipView(ShipData ship, int index)
	{
		// The clone copies the template's active state, so it is switched on here; its name has no
		// leading "*", so the next ClearChildren removes it.
		var shipSlotToggle = Instantiate(shipSlotToggleTemplate, shipSlotGroup); shipSlotToggle.gameObject.SetActive(true);
		shipSlotToggle.name = "Title " + index.ToString();

		if (isFleetInUse)
        {
			if (index == PlayerManager.Inst.Profile.ActiveShip || index == PlayerManager.Inst.Profile.FirstEscortShipIndex || index == PlayerManager.Inst.Profile.SecondEscortShipIndex)
            {
				shipSlotToggle.Setup(ship, index, isInPort, ShipSlotToggleState.CurrentInUse, false, true, true);
			} else
            {
				shipSlotToggle.Setup(ship, index, isInPort, ShipSlotToggleState.Normal, false, true, true);
            }					
        }
		else if (currentInUseShipIndex == index)
        {
			shipSlotToggle.Setup(ship, index, isInPort, ShipSlotToggleState.CurrentInUse, false, true, true);
		}
		else
        {
			shipSlotToggle.Setup(ship, index, isInPort, ShipSlotToggleState.Normal, false, true, true);
		}

		// A slot that turns on records the selection and stops being clickable, so clicking it
		// again cannot turn it off; it becomes clickable once it turns off.
		shipSlotToggle.AddToggleListener((bool b) =>
		{
			if (b) OnSelectShipIndex(index);
			shipSlotToggle.Toggle.interactable = !b;
		});

		// Only a slot on the current page can match the remembered selection; its ship is then
		// also shown read-only in currentSelectedShip.
		if (currentSelectionID == index)
		{
			shipSlotToggle.Select();
			currentSelectedShip.Setup(ship, index, isInPort, ShipSlotToggleState.ViewOnly, false, true, true);
		}
	}

	#region #3# --- Help Function
	private void ClearChildren(Transform _parent)
	{
		Transform child = null;

		for (int i = 0; i < _parent.transform.childCount; i++)
		{
			child = _parent.transform.GetChild(i);
			// Children whose names start with "*" are kept; Destroy is deferred, so childCount
			// does not change during the loop.
			if (!child.name.StartsWith("*")) Destroy(child.gameObject);
		}
	}
	#endregion

	#region #4# --- Public Call ---
	private void OnSelectShipIndex(int index)
	{
		currentSelectionID = index;

		ShipData shipData = PlayerManager.Inst.Airship.AllShipsData()[currentSelectionID];
		shipNameText.text = $"<style=palegold2>{LocalizationManager.Inst.GetLocalizedValue(shipData.GetShipName())}</style>";

		// The flagship label shows only for the player's active ship.
		playerFlagshipTextObj.SetActive(PlayerManager.Inst.Profile.ActiveShip == currentSelectionID);
	}
	#endregion
}
