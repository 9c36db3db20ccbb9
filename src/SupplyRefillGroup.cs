/*
 * Drives one resource's refill slider at a supply station. The slider starts at the fleet's
 * current amount, which is also its floor, and moving it up buys the difference at a per-unit
 * cost. Each upward move is priced against the owning panel's budget and reverted if it can't be
 * afforded. Accepted moves update RefillAmount, the cost texts and the panel's total.
 * InitSliderValue must run before slider moves count, and OnClosePopup switches them off again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SupplyRefillGroup : MonoBehaviour
{
	#region Components

	[SerializeField] protected Slider slider;
	[SerializeField] protected Button maxButton;
	[SerializeField] protected TextMeshProUGUI unitCostTxt;
	[SerializeField] protected TextMeshProUGUI amountTxt;
	[SerializeField] protected TextMeshProUGUI currentFleetAmountTxt;
	[SerializeField] protected TextMeshProUGUI maxTxt;
	/// <summary>
	/// Owned amount. The slider cannot go below it, and displayed amounts above it turn green.
	/// </summary>
	[SerializeField] protected int minCapAmount;

	#endregion

	#region Variables

	public int RefillAmount { get; private set; }

	private float tempCost;
	private int totalCost;
	protected int tempSliderValue;
	/// <summary>
	/// Until this is set, UpdateAmountText ignores every slider change.
	/// </summary>
	protected bool isInitialzied;
	protected SupplyStationPanel supplyStationPanel;
	protected UnityAction OnInitSliderValue;

	#endregion

	#region Initializers

	public void SetSupplyStation(SupplyStationPanel panel)
	{
		if (this.supplyStationPanel == null)
		{
			this.supplyStationPanel = panel;
		}
	}

	public virtual void InitSliderValue(int minCap, int value, int max)
	{
		this.minCapAmount = minCap;
		this.slider.maxValue = max;
		this.slider.value = value;

		InitSliderValue();
	}

	public virtual void InitSliderValue()
	{
		this.tempSliderValue = (int)this.slider.value;
		SetRefillAmount(0);
		InitSupplyAmountText((int)this.slider.value, (int)this.slider.maxValue);
		// The max button is disabled exactly when the slider sits at its max, which is what IsMax
		// reports.
		this.maxButton.interactable = !((int)this.slider.value == (int)this.slider.maxValue);

		this.isInitialzied = true;

		OnInitSliderValue?.Invoke();
	}

	public bool IsMax()
	{
		return !this.maxButton.interactable;
	}

	public void InitSupplyAmountText(int value, int maxCapacity)
	{
		SetCurrentAmountText(value);
		this.maxTxt.SetText(" /  " + maxCapacity.ToString() + " ");
	}

	private void SetCurrentAmountText(int value)
	{
		if(value > minCapAmount)
		{
			this.currentFleetAmountTxt.color = Color.green;
		}

		if (value <= minCapAmount)
		{
			this.currentFleetAmountTxt.color = Color.white;
		}
		this.currentFleetAmountTxt.SetText(string.Format("{0} ", value));
	}

	public void InitUnitCost(float cost)
	{
		tempCost = cost;
		this.unitCostTxt.SetText(cost.ToString());
	}

	public void SetMaxButtonAction(UnityAction action)
	{
		this.maxButton.onClick.RemoveAllListeners();
		this.maxButton.onClick.AddListener(action);
	}
	#endregion

	#region Controllers

	public void UpdateAmountText()
	{
		if (!this.isInitialzied)
			return;

		// Values below the floor snap back to it without updating any cost.
		if (this.slider.value < minCapAmount)
		{
			this.slider.value = minCapAmount;
			this.tempSliderValue = (int)this.slider.value;
			return;
		}

		if (this.slider.value > this.tempSliderValue)
		{
			// Only the added part is priced, rounded up. With a unit cost of 1.5, moving from 10
			// to 13 costs ceil(4.5) = 5, checked on top of the panel's current total.
			var cost = Mathf.CeilToInt(((int)this.slider.value - tempSliderValue) * tempCost);

			if (supplyStationPanel.CheckAffordablePrice(cost))
			{
				OnUpdateAmountData();
			}
			else
			{

				// A move that can't be afforded restores the last accepted value.
				this.slider.value = this.tempSliderValue;
				return;
			}
		}else
			OnUpdateAmountData();
		
	}

	protected virtual void OnUpdateAmountData()
	{
		this.maxButton.interactable = !((int)this.slider.value == (int)this.slider.maxValue);
		this.tempSliderValue = (int)this.slider.value;
		// The refill is the distance from the floor. For example, a floor of 40 and a slider at 55
		// give 15.
		SetRefillAmount(Mathf.Abs((int)this.slider.value - minCapAmount));
		GetTotalPrice();
		SetCurrentAmountText((int)this.slider.value);
		supplyStationPanel.UpdateTotalCost();
	}

	public void ManualSetSliderValue(int amount)
	{
		this.slider.value += amount;
		this.tempSliderValue = (int)this.slider.value;
	}

	public void SetRefillAmount(int amount)
	{
		RefillAmount = amount;
		this.amountTxt.SetText(string.Format("{0}", Mathf.CeilToInt(RefillAmount * tempCost)));
	}

	public bool TryManuelSetRefillAmount(int budget, int amount , out int refillCost)
	{
		// The cost must be strictly below the budget to be accepted.
		refillCost = Mathf.CeilToInt(amount * tempCost);

		if (refillCost < budget)
		{
			SetRefillAmount(amount);
			// Moves the slider to the owned amount plus the refill amount. The slider's max clamps it.
			ManualSetSliderValue(minCapAmount + amount - (int)slider.value);
			return true;
		}
		return false;
	}

	public int FullRefillCost()
	{
		// Cost of filling from the current slider value up to its max, rounded up.
		return Mathf.CeilToInt((slider.maxValue - slider.value) * tempCost);
	}


	public int GetTotalPrice()
	{
		totalCost = 0;
		totalCost = Mathf.CeilToInt(tempCost * RefillAmount);

		return totalCost;
	}

	#endregion

	public virtual void OnClosePopup()
	{
		this.isInitialzied = false;
	}
}
