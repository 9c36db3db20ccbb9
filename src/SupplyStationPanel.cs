/*
 * Full-screen supply station popup that sells fuel, ammo, material and crew through four refill
 * groups and hosts the rest controls. Opening reads the player's currency into a session budget,
 * fills the groups from the fleet's current resources and the station's unit prices, and wires the
 * refill-all and pay buttons. While the popup is open, Update re-evaluates the button states every
 * frame. Pay charges the summed group costs, applies the refills and rebuilds the groups from the
 * new fleet state. Rest closes the popup, jumps server time and reopens it for the same station
 * afterwards.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;

public class SupplyStationPanel : BaseFullScreenPopup
{
	#region Components

	[SerializeField] private SupplyRefillGroup fuelGroup;
	[SerializeField] private SupplyRefillGroup ammoGroup;
	[SerializeField] private SupplyRefillGroup materialGroup;
	[SerializeField] private CrewRefillGroup crewGroup;

	[SerializeField] private RestManager restManager;

	[SerializeField] private TextMeshProUGUI stationNameTxt;
	[SerializeField] private TextMeshProUGUI stationDesTxt;
	[SerializeField] private TextMeshProUGUI playerBudgetTxt;
	[SerializeField] private TextMeshProUGUI totalCostTxt;
	[SerializeField] private UiTransitionComponent serviceStation;
	[SerializeField] private UiTransitionComponent merchantPortrait;

	[SerializeField] private SpeakerPortrait speakerPortrait;
	[SerializeField] private Button refillAllButton;
	[SerializeField] private Button payButton;

	#endregion

	#region Variables

	private string currentStationID;
	public int TotalCost { get; private set; }
	/// <summary>
	/// Working copy of the currency balance for this popup. Purchases lower it directly, and
	/// UpdatePlayerBudget reloads it from the inventory.
	/// </summary>
	public int tempPlayerBudget { get; private set; } = 0;

	public bool IsPopupShowing { get; private set;}

	#endregion

	private void Start()
	{
		// Each group gets a back-reference here so its slider checks can call CheckAffordablePrice
		// and refresh the total.
		this.fuelGroup.SetSupplyStation(this);
		this.ammoGroup.SetSupplyStation(this);
		this.materialGroup.SetSupplyStation(this);
		this.crewGroup.SetSupplyStation(this);
		this.restManager.Init(this);
	}

	public void OpenPopup(string stationIDIn)
	{
		base.OpenPopup();
		// The budget is loaded before any group is set up, because the affordability and rest
		// checks read it.
		UpdatePlayerBudget();
		currentStationID = stationIDIn;

		mainUiTransition.PlayTransitionIn(null, false);
		merchantPortrait.PlayTransitionIn(null, false);
		serviceStation.PlayTransitionIn(null, false);

		stationNameTxt.SetText(LocalizationManager.Inst.GetLocalizedValue(SupplyStationDataManager.Inst.GetFullNameByID(stationIDIn)));
		stationDesTxt.SetText(LocalizationManager.Inst.GetLocalizedValue(SupplyStationDataManager.Inst.GetDesByID(stationIDIn)));

		speakerPortrait.UiTransition.PlayTransitionIn(null, false);
		speakerPortrait.SetPortrait(OfficersManager.Inst.GetOfficerPortraitSprite(SupplyStationDataManager.Inst.GetVisualIDByID(stationIDIn)));

		refillAllButton.onClick.RemoveAllListeners();
		refillAllButton.onClick.AddListener(() =>
		{
			SetRefillMaxAll();
		});

		payButton.onClick.RemoveAllListeners();
		payButton.onClick.AddListener(() =>
		{
			Pay();
		});

		// Order matters. Sliders come first so refill amounts reset to zero, then unit costs, then
		// the total built from both, then the max buttons that read fleet capacities.
		SetupAllRefillGroupSliderValues();
		SetupAllRefillGroupCost(stationIDIn);
		UpdateTotalCost();
		SetupAllRefillGroupMaxButton();
		this.restManager.OnOpenPopUp();

		IsPopupShowing = true;
	}

	private void Update()
	{
		if (isPopupOpened)
		{
			this.restManager.CheckEnableNightRestButton();

			// Refill-all is usable only while some group has room and the combined full-refill
			// cost stays strictly below the budget.
			this.refillAllButton.interactable = (!this.ammoGroup.IsMax() || 
												 !this.crewGroup.IsMax() || 
												 !this.fuelGroup.IsMax() ||
												 !this.materialGroup.IsMax())
												 && EnoughMoneyToRefillAll();

			this.payButton.interactable = this.TotalCost > 0;
		}
	}

	private bool EnoughMoneyToRefillAll()
	{
		// Example: full refills of 30, 20, 10 and 15 total 75, so a budget of 75 returns false and
		// a budget of 76 returns true.
		return ammoGroup.FullRefillCost() + crewGroup.FullRefillCost() 
			 + fuelGroup.FullRefillCost() + materialGroup.FullRefillCost() < tempPlayerBudget 
			 ? true : false;
	}

	public void Rest(int hour, int min, UnityAction callback)
	{
		// The popup closes right after the jump is requested. The jump's callback first runs the
		// caller's action and then reopens the popup for the stored station.
		ServerTime.Inst.TimeJump(hour, min, () =>
		{
			callback?.Invoke();
			OpenPopup(this.currentStationID);
		});
		ClosePopup();
	}


	#region Player Budget Controller

	private void UpdatePlayerBudget()
	{
		tempPlayerBudget = PlayerManager.Inst.Inventory.GetCurrency("currency1");
		
		this.playerBudgetTxt.SetText(tempPlayerBudget.ToString());
	}

	public void ReduceTempPlayerBudget(int cost)
	{
		tempPlayerBudget -= cost;
	}

	#endregion

	public override void ClosePopup()
	{
		base.ClosePopup();
		fuelGroup.OnClosePopup();
		ammoGroup.OnClosePopup();
		materialGroup.OnClosePopup();
		crewGroup.OnClosePopup();
		speakerPortrait.UiTransition.PlayTransitionOut(null, false);

		mainUiTransition.PlayTransitionOut(null, false);
		merchantPortrait.PlayTransitionOut(null, false);
		serviceStation.PlayTransitionOut(null, false);
		IsPopupShowing = false;
	}

	#region Refill Group Controller

	private void SetupAllRefillGroupCost(string stationID)
	{
		fuelGroup.InitUnitCost(SupplyStationDataManager.Inst.GetFuelCostByID(stationID));
		ammoGroup.InitUnitCost(SupplyStationDataManager.Inst.GetAmmoCostByID(stationID));
		materialGroup.InitUnitCost(SupplyStationDataManager.Inst.GetMaterialCostByID(stationID));
		crewGroup.InitUnitCost(SupplyStationDataManager.Inst.GetCrewCostByID(stationID));

		this.restManager.CheckEnableNightRestButton();
	}

	private void SetupAllRefillGroupSliderValues()
	{
		// The floor and the start value are both the current fleet amount, so the fuel, ammo and
		// material groups start at zero refill. Crew amounts are recounted before the crew group
		// initializes without arguments.
		var fleetResource = PlayerManager.Inst.Airship.FleetResource;
		var playerShip = PlayerManager.Inst.Airship.GetPlayerShip();

		fuelGroup.InitSliderValue(fleetResource.CurrentFleetFuel, fleetResource.CurrentFleetFuel, fleetResource.CurrentFleetFuelCapacity);
		ammoGroup.InitSliderValue(fleetResource.CurrentFleetAmmo, fleetResource.CurrentFleetAmmo, fleetResource.CurrentFleetAmmoCapacity);
		materialGroup.InitSliderValue(fleetResource.CurrentFleetMaterial, fleetResource.CurrentFleetMaterial, fleetResource.CurrentFleetMaterialCapacity);

		fleetResource.UpdateCurrentFleetCrewAmount();
		crewGroup.InitSliderValue();
	}

	private void SetupAllRefillGroupMaxButton()
	{
		var resource = PlayerManager.Inst.Airship.FleetResource;
		var playerShip = PlayerManager.Inst.Airship.GetPlayerShip();

		fuelGroup.SetMaxButtonAction(() => 
		{
			// Each max button asks for the shortfall to capacity within the current budget. The
			// result is ignored, so a request that can't be afforded leaves the slider unchanged.
			fuelGroup.TryManuelSetRefillAmount(this.tempPlayerBudget, 
												resource.CurrentFleetFuelCapacity - resource.CurrentFleetFuel, 
												out int refillCost);
		});

		ammoGroup.SetMaxButtonAction(() => 
		{
			ammoGroup.TryManuelSetRefillAmount(this.tempPlayerBudget, 
											   resource.CurrentFleetAmmoCapacity - resource.CurrentFleetAmmo, 
											   out int refillCost);
		});

		materialGroup.SetMaxButtonAction(() => 
		{
			materialGroup.TryManuelSetRefillAmount(this.tempPlayerBudget, 
											   resource.CurrentFleetMaterialCapacity - resource.CurrentFleetMaterial, 
											   out int refillCost);
		});

		crewGroup.SetMaxButtonAction(() =>
		{
			crewGroup.TryManuelSetRefillAmount(this.tempPlayerBudget, 
											   resource.TotalFleetCrewCapacity - resource.CurrentFleetCrew,
											   out int refillCost);
		});
	}

	public void SetRefillMaxAll()
	{
		var resource = PlayerManager.Inst.Airship.FleetResource;
		var playerShip = PlayerManager.Inst.Airship.GetPlayerShip();
		// Refill-all fills the groups in the order fuel, ammo, material, crew from one shrinking
		// copy of the budget, and stops at the first group it can't afford. Example: with a budget
		// of 100, fuel at 40 and ammo at 70, fuel is filled and ammo then fails with 60 left, so
		// material and crew are not tried.
		var tempBudget = this.tempPlayerBudget;

		if (fuelGroup.TryManuelSetRefillAmount(tempBudget, 
											   resource.CurrentFleetFuelCapacity - resource.CurrentFleetFuel, 
											   out int fuelRefillCost))
		{
			tempBudget -= fuelRefillCost;
			if (ammoGroup.TryManuelSetRefillAmount(tempBudget, 
													resource.CurrentFleetAmmoCapacity - resource.CurrentFleetAmmo, 
													out int ammoRefillCost))
			{
				tempBudget -= ammoRefillCost;
				if(materialGroup.TryManuelSetRefillAmount(tempBudget,
															resource.CurrentFleetMaterialCapacity - resource.CurrentFleetMaterial,
															out int materialRefillCost))
				{
					tempBudget -= materialRefillCost;

					crewGroup.TryManuelSetRefillAmount(tempBudget,
													   resource.TotalFleetCrewCapacity - resource.CurrentFleetCrew,
													   out int crewRefillCost);

				}
			}
		}
		// Runs whatever the outcome of the cascade, moving the crew slider up by the crew
		// shortfall. The slider clamps at its max.
		crewGroup.ManualSetSliderValue(resource.TotalFleetCrewCapacity - resource.CurrentFleetCrew);

		UpdateTotalCost();
	}

	public void Pay()
	{
		//1. Check player budget
		UpdateTotalCost();
		
		// Pays only for a non-zero total within the budget.
		if(tempPlayerBudget >= TotalCost && TotalCost > 0)
		{
			AkSoundEngine.PostEvent("Play_GUI_Eagle_Balance_Change", CameraManager.Inst.MainCamera.gameObject);

			//2. ReduceTempBudget
			tempPlayerBudget -= TotalCost;

			//3. Reduce actual budget
			PlayerManager.Inst.Inventory.RemoveCurrency("currency1", TotalCost);
			
			PlayerManager.Inst.Inventory.SetDataChanged();
			PersistencePanel.Inst.SetCurrencyAmount(PlayerManager.Inst.Inventory.GetCurrency("currency1"));

			//4. Actual refill player ship resource
			ApplyRefillSupply();

			//5. Update player balance
			UpdatePlayerBudget();
			//6. Reset the amount in refill group
			SetupAllRefillGroupSliderValues();
			// With every group reset to zero refill, the total becomes 0, which disables the pay
			// button on the next Update.
			UpdateTotalCost();

			// Rest cost depends on crew, so the rest manager recounts in case crew was just
			// bought.
			this.restManager.OnPayUpdate();
		}
	}

	private void ApplyRefillSupply()
	{
		var resource = PlayerManager.Inst.Airship.FleetResource;
		var playerShip = PlayerManager.Inst.Airship.GetPlayerShip();

		resource.AddFuel(fuelGroup.RefillAmount);
		resource.AddAmmo(ammoGroup.RefillAmount);
		resource.AddMaterial(materialGroup.RefillAmount);

		crewGroup.ApplyCrewAmountChangeOnPay();

		resource.SpendResourceToFleetShipDetail(-1);
	}

	public void UpdateTotalCost()
	{
		// Each group adds ceil(unit cost × refill amount). For example, 15 fuel at 0.5 adds 8.
		TotalCost = 0;
		TotalCost += fuelGroup.GetTotalPrice();
		TotalCost += ammoGroup.GetTotalPrice();
		TotalCost += materialGroup.GetTotalPrice();
		TotalCost += crewGroup.GetTotalPrice();

		this.totalCostTxt.SetText(TotalCost.ToString());
	}

	/// <summary>
	/// Like Pay, this allows a total exactly equal to the budget.
	/// </summary>
	public bool CheckAffordablePrice(int price)
	{
		// Example: a budget of 100 and a current total of 90 accept a price of 10 but not 11.
		return price + TotalCost <= tempPlayerBudget ? true : false;
	}

	#endregion
}
