/*
 * Lets the player pay currency to rest the whole fleet for a chosen number of hours at a supply
 * station. The owning panel calls Init once, OnOpenPopUp each time it opens,
 * CheckEnableNightRestButton every frame while open, and OnPayUpdate after a supply purchase. The
 * plus and minus buttons change hourAmount, and PayForResting spends the cost and asks the panel
 * to jump server time. The cost is the summed crew of the player ship and its escorts times the
 * hours. Resting unlocks only once an hour has passed since the stored last rest time.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RestManager : MonoBehaviour
{
	#region Components

	[SerializeField] private TextMeshProUGUI staticRestCostTxt;
	[SerializeField] private TextMeshProUGUI restCostTxt;
	[SerializeField] private TextMeshProUGUI restHrAmountTxt;
	[SerializeField] private TextMeshProUGUI restAvailableHrTxt;
	[SerializeField] private TextMeshProUGUI restHourTxt;
	[SerializeField] private Button plusHourButton;
	[SerializeField] private Button minusHourButton;
	[SerializeField] private GameObject availableGrp;
	[SerializeField] private GameObject unavailableGrp;
	[SerializeField] private Button nightRestButton;

	#endregion

	#region Variables

	private const int restCost = 1;
	private const int restCoolDownHour = 1;
	private DateTime currentTime;
	/// <summary>
	/// Owning panel. It supplies the session budget (tempPlayerBudget) and performs the time jump.
	/// </summary>
	private SupplyStationPanel panel;

	private bool isOnCooldown;
	private bool isAllowResting = false;

	private int hourAmount = 0;
	private int tempHour = 0;
	private int tempMin = 0;

	private int totalRestCost;
	private int totalCrewAmount;
	private int hourAmountDif;

	#endregion

	public void Init(SupplyStationPanel panel)
	{
		this.panel = panel;

		// Clearing the listeners first keeps a repeated Init from wiring PayForResting more than
		// once.
		nightRestButton.onClick.RemoveAllListeners();
		nightRestButton.onClick.AddListener(() =>
		{
			this.PayForResting();
		});

		isOnCooldown = false;

		plusHourButton.onClick.AddListener(IncreaseRestHour);
		minusHourButton.onClick.AddListener(DecreaseRestHour);

		UpdateRestHourInfo();
	}

	public void OnOpenPopUp()
	{
		// Each opening starts at zero hours, so the cost starts at zero and the rest button stays
		// disabled until the player adds hours.
		totalRestCost = 0;
		hourAmount = 0;
		this.currentTime = ServerTime.Inst.GetEraDateTime();
		GetTotalFleetCrew();
		UpdateRestHourInfo();
	}

	public void OnPayUpdate()
	{
		GetTotalFleetCrew();
		UpdateRestHourInfo();
	}

	private void GetTotalFleetCrew()
	{
		// Crew is summed over the player ship plus every escort pointer that still resolves to a
		// ship. Escorts that resolve to null are skipped.
		this.totalCrewAmount = PlayerManager.Inst.Airship.GetPlayerShip().ResourceSystem.GetCurrentCrew();
		
		foreach (AirshipPointer escortShip in PlayerManager.Inst.Airship.GetEscortShipsPointer())
		{
			Airship airship = escortShip.GetShip();

			if (airship != null)
			{
				this.totalCrewAmount += airship.ResourceSystem.GetCurrentCrew();
			}
		}
	}

	private void IncreaseRestHour()
	{
		if (!isAllowResting)
		{
			return;
		}

		// Hours stay within 0 to 24, so at 24 a press does nothing. Both buttons are also ignored
		// while resting is locked.
		if (this.hourAmount + 1 <= 24)
		{
			this.hourAmount++;
			UpdateRestHourInfo();
		}
	}

	private void DecreaseRestHour()
	{
		if (!isAllowResting)
		{
			return;
		}
		
		if (this.hourAmount - 1 > -1)
		{
			this.hourAmount--;
			UpdateRestHourInfo();
		}
	}

	public void UpdateRestHourInfo()
	{
		// Example: 12 crew resting 3 hours gives a cost of 36.
		this.totalRestCost = this.totalCrewAmount * this.hourAmount;

		this.restCostTxt.SetText(this.totalRestCost.ToString());
		this.staticRestCostTxt.SetText(restCost.ToString());
		this.restHrAmountTxt.SetText(this.hourAmount.ToString());
	}

	public void CheckEnableNightRestButton()
	{
		this.currentTime = ServerTime.Inst.GetEraDateTime();

		// Resting needs at least one full hour since the last rest time and a session budget above
		// 1. currentTime is refreshed here, so the preview and PayForResting use the latest server
		// time.
		this.isAllowResting = (this.currentTime - ServerTime.Inst.GetLastRestTimeDateTime()).TotalHours >= 1f && panel.tempPlayerBudget > 1; 

		if (isAllowResting)
		{
			if (isOnCooldown)
			{
				isOnCooldown = false;
			}

			// The rest button is enabled only while at least one hour is selected.
			if (!this.nightRestButton.interactable && this.hourAmount > 0)
			{
				this.nightRestButton.interactable = true;
			}
			else if (this.hourAmount <= 0 && this.nightRestButton.interactable)
			{
				this.nightRestButton.interactable = false;
			}

			if (!this.availableGrp.activeInHierarchy)
			{
				this.availableGrp.SetActive(true);
			}

			if (this.unavailableGrp.activeInHierarchy)
			{
				this.unavailableGrp.SetActive(false);
			}

			// Previews the clock after the rest. For example, 22:30 plus 3 hours shows 01:30.
			var timeAfterRest = this.currentTime.AddHours(this.hourAmount);
			
			this.restHourTxt.SetText(timeAfterRest.ToString("HH:mm"));
		}
		else
		{
			if (this.nightRestButton.interactable)
			{
				this.nightRestButton.interactable = false;
			}

			if (this.availableGrp.activeInHierarchy)
			{
				this.availableGrp.SetActive(false);
			}

			if (!this.unavailableGrp.activeInHierarchy)
			{
				this.unavailableGrp.SetActive(true); 
			}

			// Remaining wait until one hour after the last rest, shown as hours and minutes. For
			// example, 35 minutes left shows 00:35.
			var countDown = ServerTime.Inst.GetLastRestTimeDateTime().AddHours(1d) - this.currentTime;
			this.restAvailableHrTxt.SetText($"{countDown.Hours:D2}:{countDown.Minutes:D2}");
		}
	}

	public void PayForResting()
	{
		// The budget must be strictly greater than the cost, so a cost equal to the budget is
		// refused.
		if (this.panel.tempPlayerBudget > this.totalRestCost && this.hourAmount > 0)
		{
			AkSoundEngine.PostEvent("Play_GUI_Eagle_Balance_Change", CameraManager.Inst.MainCamera.gameObject);

			this.panel.ReduceTempPlayerBudget(this.totalRestCost);
			PlayerManager.Inst.Inventory.RemoveCurrency("currency1", this.totalRestCost);

			PlayerManager.Inst.Inventory.SetDataChanged();
			PersistencePanel.Inst.SetCurrencyAmount(PlayerManager.Inst.Inventory.GetCurrency("currency1"));

			this.isOnCooldown = true;

			// The stored last rest time is the end of this rest, so the one-hour lockout counts
			// from when the rest finishes.
			var restendtime = ServerTime.Inst.GetEraDateTime().AddHours(this.hourAmount);
			ServerTime.Inst.SetLastRestTime(restendtime);
			
			// Passes the current hour plus the rested hours, and the current minute. For example,
			// 22:10 plus 3 hours sends 25 and 10. The rest time is saved only when the jump's
			// callback runs.
			panel.Rest(this.currentTime.Hour + this.hourAmount, this.currentTime.Minute, () => {
				PlayerManager.Inst.GameSession.SaveLastRestTime();				
			});
		}
	}
}
