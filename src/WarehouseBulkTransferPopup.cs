/*
 * Lets the player choose how many items from a list of ids to move between warehouse and cargo in
 * one go. Initialize must run first to bind the panel and the transition component. Each open call
 * records the direction and the ids, caps the slider's maximum, and plays the transition in.
 * Confirming passes the first N ids to the panel's transfer method for that direction, then closes
 * the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WarehouseBulkTransferPopup : BaseStackAbleUI
{
	#region Components

	[SerializeField] private Slider slider;
	[SerializeField] private TextMeshProUGUI detailText;
	[SerializeField] private TextMeshProUGUI minValueText;
	[SerializeField] private TextMeshProUGUI maxValueText;

	#endregion

	#region Variables

	private UiTransitionComponent uiTransitionComponent;
	private WarehouseStoragePanel warehousePanel;
	private List<int> uuids = new List<int>();
	private BulkTransactionType type;

	#endregion

	public void Initialize(WarehouseStoragePanel panel)
	{
		this.warehousePanel = panel;

		uiTransitionComponent = this.GetComponent<UiTransitionComponent>();
	}

	public void OpenTransferToWarehousePopup(List<int> uuidsIn, int availableStackSpace)
	{
		type = BulkTransactionType.Buy;

		// Read from the panel before the cap below. Only a result of zero changes the cap.
		int remainingWarehouseSpace = warehousePanel.WarehouseSpaceCount();

		this.uuids = uuidsIn;

		int stackMaxOffer = this.uuids.Count;

		// When warehouse has no space, add player cargo space to offer max
		if (remainingWarehouseSpace == 0)
		{
			if ( stackMaxOffer > availableStackSpace)
			{
				stackMaxOffer = availableStackSpace;
			}
		}

		// When warehouse has space, add offer max should not be greater than uuids count
		if (stackMaxOffer > this.uuids.Count )
		{
			stackMaxOffer = this.uuids.Count;
		}

		this.SetupSliderAndTransitionIn(stackMaxOffer);
	}

	public void OpenTransferToCargoPopup(List<int> uuidsIn, int availableStackSpace, int cargoSpace)
	{
		type = BulkTransactionType.Sell;

		this.uuids = uuidsIn;

		int stackMaxOffer = this.uuids.Count;

		// With no cargo space, the offer is capped at the free stack space. For example, 8 items
		// and 5 free stacks allow 5.
		if (cargoSpace == 0)
		{
			if (stackMaxOffer > availableStackSpace)
			{
				stackMaxOffer = availableStackSpace;
			}
		}

		if (stackMaxOffer > this.uuids.Count)
		{
			stackMaxOffer = this.uuids.Count;
		}

		this.SetupSliderAndTransitionIn(stackMaxOffer);
	}

	private void SetupSliderAndTransitionIn(int offerAvailable)
	{
		// The slider runs from 1 up to the offer and starts at 1.
		this.slider.minValue = 1;
		this.slider.maxValue = offerAvailable;

		this.minValueText.text = "1";
		this.maxValueText.text = offerAvailable.ToString();

		this.slider.value = 1;

		this.uiTransitionComponent.PlayTransitionIn(null, false);
	}

	public void UpdateSlider()
	{
		if (this.type == BulkTransactionType.Buy)
		{
			// The localized text takes the current count as its first format argument.
			detailText.text = string.Format(LocalizationManager.Inst.GetLocalizedValue("warehouse_transfer_to_warehouse"), this.slider.value);
		} else if (this.type == BulkTransactionType.Sell)
		{
			detailText.text = string.Format(LocalizationManager.Inst.GetLocalizedValue("warehouse_transfer_to_cargo"), this.slider.value);
		}
	}

	public void OnPressBuy()
	{
		if (this.type == BulkTransactionType.Buy)
		{
			// Ids are taken from the front of the list, so a value of 3 sends the first three.
			this.warehousePanel.TransferItemsToWarehousePanel(this.uuids.GetRange(0, (int)this.slider.value));
		} else if (this.type == BulkTransactionType.Sell)
		{
			this.warehousePanel.TransferItemsToCargo(this.uuids.GetRange(0, (int)this.slider.value));
		}

		ClosePopup();
	}

	public override void ClosePopup()
	{
		base.ClosePopup();

		this.uiTransitionComponent.PlayTransitionOut(null, false);
	}
}
