/*
 * Holds one ship's event callbacks as public UnityAction fields that other code assigns, adds
 * handlers to and invokes. The class raises no events itself. Its constructor only records the
 * owning Airship. Several state-update events take two values of the same ResourceSystem state
 * enum. Others carry the affected part, ship, collision or a flag.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Plain class, not a MonoBehaviour, created per ship with new.
/// </summary>
public class AirshipEventSystem
{
	/// <summary>
	/// Each field is null until a handler is added. Invoking a null delegate throws, so raise each
	/// one with ?.Invoke.
	/// </summary>
	public UnityAction<OfficersData, ActiveSkillsData> onOfficerSkill;

	public UnityAction onOpeningFire;

	public UnityAction<GenericPart> onTakingDamage;

	public UnityAction onPowerPlantDamaged;

	public UnityAction onCommandDamaged;

	public UnityAction onDriveDamaged;

	public UnityAction onRetreating;

	public UnityAction onSelfRamming;

	public UnityAction onPoweroutage;

	public UnityAction onSurrender;

	public UnityAction onDrivesDestroyed;

	public UnityAction onCommandsDestroyed;

	public UnityAction onStorageDamaged;

	public UnityAction<bool> onInsufficientAmmo;

	public UnityAction<bool> onInsufficientPower;

	public UnityAction onShieldHit;

	/// <summary>
	/// Two values of the same enum; their order is set by whoever invokes the event.
	/// </summary>
	public UnityAction<ResourceSystem.ShieldStates, ResourceSystem.ShieldStates> onShieldStateUpdate;

	public UnityAction<ResourceSystem.PowerStates, ResourceSystem.PowerStates> onPowerStateUpdate;

	public UnityAction<ResourceSystem.AmmoStates, ResourceSystem.AmmoStates> onAmmoStateUpdate;

	public UnityAction<ResourceSystem.IntegrityStates, ResourceSystem.IntegrityStates> onIntegrityStateUpdate;

	public UnityAction<ResourceSystem.ShipDamageStates, ResourceSystem.ShipDamageStates> onShipDamageStateUpdate;

	public UnityAction<ResourceSystem.CrewStates, ResourceSystem.CrewStates> onCrewStateUpdate;

	public UnityAction<ResourceSystem.FuelStates, ResourceSystem.FuelStates> onFuelStateUpdate;

	public UnityAction<ResourceSystem.MaterialStates, ResourceSystem.MaterialStates> onMaterialStateUpdate;

	public UnityAction<ResourceSystem.MoraleStates, ResourceSystem.MoraleStates> onMoraleStateUpdate;

	/// <summary>
	/// Two float arguments, in the order the invoker passes them.
	/// </summary>
	public UnityAction<float, float> onVitalPartMinPercentageUpdate;

	public UnityAction<GenericPart> onPartDestroyed;

	public UnityAction<GenericPart> onPartRepaired;

	public UnityAction onTotalPerformanceUpdate;

	public UnityAction onPerformanceUpdate;

	public UnityAction onSetEngageSide;

	public UnityAction<bool> onFiringEngageControlSchemeChanged;

	public UnityAction onSetEngagedTarget;

	/// <summary>
	/// Four FiringChainTypes values per update.
	/// </summary>
	public UnityAction<PluggableAI.FiringChainTypes, PluggableAI.FiringChainTypes, PluggableAI.FiringChainTypes, PluggableAI.FiringChainTypes> onFiringChainUpdate;

	/// <summary>
	/// Carries a ship and the Unity Collision.
	/// </summary>
	public UnityAction<Airship, Collision> onShipCollision;

	public UnityAction onSupplyCrateAmountUpdated;

	public UnityAction onFuelCrateAmountUpdated;

	public UnityAction onMaterialCrateAmountUpdated;

	public UnityAction onMoraleCrateAmountUpdated;

	public UnityAction onAmmoCrateAmountUpdated;

	public UnityAction onCrewCrateAmountUpdated;

	public UnityAction onCurrentMoraleCapacityChanged;

	/// <summary>
	/// Set only by the constructor.
	/// </summary>
	private Airship currentAirship;

	public AirshipEventSystem(Airship airship)
	{
		currentAirship = airship;
	}
}
