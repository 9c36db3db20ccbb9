/*
 * Shows available ships as a paged list of toggles and hands the chosen ship id to a callback only
 * when OnPressSelect runs; ClosePopup alone reports nothing. Ships at targetPortID that are not in
 * transfer are listed first and the rest after, each group sorted with ShipData.CompareClass. When
 * isCheckSamePort is set, some slots get EnableToggle(false), by rules that differ with whether
 * the active scene is named "PORT". Awake hooks CreateShipLists to the paging row so page changes
 * rebuild the slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using UnityEngine.SceneManagement;

public class ShipsSelectionPopup : BaseFullScreenPopup
{
	#region Serialize
	[SerializeField] private int MAX_PAGE_INVENTORY = 16;

	[SerializeField] private TextMeshProUGUI shipNameText;

	[SerializeField] private ShipSlotToggleWithDetail shipSlotToggleTemplate;
	[SerializeField] private RectTransform shipSlotGroup;

	[SerializeField] private UiTransitionComponent uiTransition;
	[SerializeField] private PagingRow pagingRow;
	#endregion

	private int currentSelectionID = -1;
	private int maxPage;
	private OnCloseShipsSelectionPopup onClosePopupCallback;
	private int targetPortID;
	private bool isCheckSamePort;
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


	public void OpenPopup(int currentSelectionIDIn, OnCloseShipsSelectionPopup onClosePopupCallbackIn, int targetPortIDIn = -1, bool isCheckSamePortIn = true, int currentInUseShipIndexIn = -1)
	{
		OpenPopupWithoutForceCloseOthers();

		currentSelectionID = currentSelectionIDIn;
		onClosePopupCallback = onClosePopupCallbackIn;
		currentInUseShipIndex = currentInUseShipIndexIn;

		targetPortID = targetPortIDIn;
		isCheckSamePort = isCheckSamePortIn;
		isInPort = SceneManager.GetActiveScene().name == "PORT";

		// The -1 default is excluded first, so without an in-use ship the fleet-wide marking is
		// off.
		var check = currentInUseShipIndex > -1 &&
							 (currentInUseShipIndex == PlayerManager.Inst.Profile.ActiveShip ||
							  currentInUseShipIndex == PlayerManager.Inst.Profile.FirstEscortShipIndex ||
							  currentInUseShipIndex == PlayerManager.Inst.Profile.SecondEscortShipIndex);

		if (check) isFleetInUse = true;
		else isFleetInUse = false;

		uiTransition.PlayTransitionIn(null, false);

		pagingRow.ResetCurrentPage();
		CreateShipLists();
	}

	public override void ClosePopup()
	{
		base.ClosePopup();

		uiTransition.PlayTransitionOut(null, false);
	}

	public void OnPressSelect()
	{
		// Passes the id from OpenPopup until a slot toggle turns on and replaces it.
		onClosePopupCallback(currentSelectionID);
		ClosePopup();
	}

	private void CreateShipLists()
	{
		ClearChildren(shipSlotGroup);

		List<ShipData> tempShipDatas = new List<ShipData>(PlayerManager.Inst.Airship.AllAvailableShips());

		List<ShipData> sortedTempShipDatas = new List<ShipData>(); // reorder -> place ship in our port first

		// Backwards so RemoveAt leaves unvisited entries in place.
		for (int i = tempShipDatas.Count - 1; i >= 0; i--)
		{
			int shipID = PlayerManager.Inst.Airship.AllShipsData().IndexOf(tempShipDatas[i]);
			ShipDetailData shipData = PlayerManager.Inst.Airship.AllShipDetailData()[shipID];

			if (shipData.TimeTransferred <= 0)
			{
				// Outside the port scene with the same-port check on, the active ship and both
				// escorts never move to the front, even when docked at targetPortID.
				if (isCheckSamePort && !isInPort)
				{
					if (shipID != PlayerManager.Inst.Profile.ActiveShip && 
						shipID != PlayerManager.Inst.Profile.FirstEscortShipIndex && 
						shipID != PlayerManager.Inst.Profile.SecondEscortShipIndex &&
						shipData.Location.LocationId == targetPortID)
                    {
						sortedTempShipDatas.Add(tempShipDatas[i]);
						tempShipDatas.RemoveAt(i);
					}
				}
				else if (shipData.Location.LocationId == targetPortID)
                {
					sortedTempShipDatas.Add(tempShipDatas[i]);
					tempShipDatas.RemoveAt(i);
				}
			}
		}

		sortedTempShipDatas.Sort(ShipData.CompareClass);
		tempShipDatas.Sort(ShipData.CompareClass);

		sortedTempShipDatas.AddRange(tempShipDatas);

		// Last zero-based page: with 16 per page, 17 ships give 1 and an empty list gives 0.
		maxPage = (sortedTempShipDatas.Count - 1) / MAX_PAGE_INVENTORY;
		pagingRow.ReloadMaxpage(maxPage, false);

		for (int i = 0; i < MAX_PAGE_INVENTORY; i++)
		{
			int index = i + pagingRow.CurrentPage * MAX_PAGE_INVENTORY;
			if (index > sortedTempShipDatas.Count - 1) break;

			int shipID = PlayerManager.Inst.Airship.AllShipsData().IndexOf(sortedTempShipDatas[index]);

			var selectionToggle = GenerateShipView(sortedTempShipDatas[index], shipID);

			// Only the page's first slot is preselected, and only if its Toggle is interactable;
			// otherwise no slot starts selected here.
			if (i == 0 && selectionToggle.Toggle.interactable) selectionToggle.Select();
		}
	}

	private ShipSlotToggleWithDetail GenerateShipView(ShipData ship, int index)
	{
		var shipSlotToggle = Instantiate(shipSlotToggleTemplate, shipSlotGroup); shipSlotToggle.gameObject.SetActive(true);
		shipSlotToggle.name = "Title " + index.ToString();

		// The third Setup argument is true for all fleet ships when the in-use ship is in the
		// fleet, otherwise only for the in-use ship itself.
		if (isFleetInUse)
        {
            if (index == PlayerManager.Inst.Profile.ActiveShip || index == PlayerManager.Inst.Profile.FirstEscortShipIndex || index == PlayerManager.Inst.Profile.SecondEscortShipIndex)
            {
				shipSlotToggle.Setup(ship, index, true);
			} else
            {
				shipSlotToggle.Setup(ship, index, false);
            }
        }
		else if (currentInUseShipIndex == index)
        {
			shipSlotToggle.Setup(ship, index, true);
		}
		else
        {
			shipSlotToggle.Setup(ship, index, false);
		}	
			

		shipSlotToggle.AddToggleListener((bool b) =>
		{
			if (b) OnSelectShipIndex(index);
			// Keeps the turned-on slot from being turned off by clicking it again.
			shipSlotToggle.Toggle.interactable = !b;
		});

		if (isCheckSamePort)
		{
			var shipDetailData = PlayerManager.Inst.Airship.AllShipDetailData()[index];

			// In the port scene, ships not docked at targetPortID are disabled; elsewhere the
			// active ship and both escorts are disabled too.
			if (isInPort)
			{
				if (shipDetailData.Location.LocationId != targetPortID)
				{
					shipSlotToggle.EnableToggle(false);
				}
			}
			else
            {
				if (index == PlayerManager.Inst.Profile.ActiveShip || index == PlayerManager.Inst.Profile.FirstEscortShipIndex || index == PlayerManager.Inst.Profile.SecondEscortShipIndex || shipDetailData.Location.LocationId != targetPortID)
                {
					shipSlotToggle.EnableToggle(false);
				}
            }				
		}		

		return shipSlotToggle;
	}

	#region #3# --- Help Function
	private void ClearChildren(Transform _parent)
	{
		Transform child = null;

		for (int i = 0; i < _parent.transform.childCount; i++)
		{
			child = _parent.transform.GetChild(i);
			// Keeps children whose names start with "*"; Destroy is deferred, so the index loop
			// sees a steady childCount.
			if (!child.name.StartsWith("*")) Destroy(child.gameObject);
		}
	}
	#endregion

	#region #4# --- Public Call ---
	private void OnSelectShipIndex(int index)
	{
		currentSelectionID = index;

		ShipData shipData = PlayerManager.Inst.Airship.AllShipsData()[currentSelectionID];
		// The name is wrapped in the palegold2 TextMeshPro style tag.
		shipNameText.text = $"<style=palegold2>{LocalizationManager.Inst.GetLocalizedValue(shipData.GetShipName())}</style>";
	}
	#endregion
}
