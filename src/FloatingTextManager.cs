/*
 * Shows floating texts and indicators over airships on a screen-space UI: damage numbers, crew
 * losses, queued status messages, surrender and capsize notices, control-mode notices, targeting,
 * PvP name and team markers. Ships are first registered with AddAirship, which caches their
 * collider extents; the damage and crew texts use those extents to sit above each ship. Damage and
 * crew texts are reused per target while one still accepts it, so repeated hits add up on one
 * label. Status messages for the player ship go into a FIFO list that LateUpdate drains one at a
 * time, spaced by queueSpacing. A single cached text slot holds the latest control-mode or travel
 * message, and each new one destroys the previous one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using static ResourceSystem;
using UnityEngine;

public class FloatingTextManager : MonoBehaviour
{
	/// <summary>
	/// Holds the arguments of one deferred DisplayStatusEffect call until LateUpdate shows it.
	/// </summary>
	private class QueueObject
	{
		public Airship airship;

		public StatusEffectFloatingText.TextType scrollType;

		public string msg;

		public Sprite spr;

		public QueueObject(Airship airship, StatusEffectFloatingText.TextType scrollType, string msg, Sprite spr)
		{
			this.airship = airship;
			this.scrollType = scrollType;
			this.msg = msg;
			this.spr = spr;
		}
	}

	/// <summary>
	/// FIFO of pending status messages; index 0 is shown next, and only player-ship messages are
	/// ever added.
	/// </summary>
	private List<QueueObject> queueList = new List<QueueObject>();

	/// <summary>
	/// Countdown in unscaled seconds until the next queued message may show; it stays at or below
	/// zero while the queue is empty, so a newly queued message appears on the next LateUpdate.
	/// </summary>
	private float queueInterval;

	public static FloatingTextManager inst;

	[SerializeField]
	private RectTransform parentTransform;

	[SerializeField]
	private RectTransform screenSpaceTransform;

	/// <summary>
	/// Collider half-sizes of the registered ships, keyed by ship; their y value lifts damage and
	/// crew texts above the ship's origin.
	/// </summary>
	private Dictionary<Airship, Vector3> cacheAirshipBound = new Dictionary<Airship, Vector3>();

	/// <summary>
	/// Seconds between two queued messages, counted in unscaled time.
	/// </summary>
	[SerializeField]
	private float queueSpacing = 0.2f;

	[SerializeField]
	private DamageFloatingText damageFloatingTextPrefab;

	[SerializeField]
	private CrewReduceFloatingText crewRemainigFloatingTextPrefab;

	[SerializeField]
	private CrewReduceFloatingText crewReductionFloatingTextPrefab;

	[SerializeField]
	private StatusEffectFloatingText statusEffectFloatingTextPrefab;

	[SerializeField]
	private StatusEffectFloatingText statusEffectShipSurrenderFloatingTextPrefab;

	[SerializeField]
	private TorpedoIndicator torpedoIndicatorPrefab;

	[SerializeField]
	private TargetingIndicator targetingIndicatorCannonPrefab;

	[SerializeField]
	private TargetingIndicator targetingIndicatorMissilePrefab;

	[SerializeField]
	private TargetingIndicator targetingIndicatorTorpedoPrefab;

	[SerializeField]
	private PvpNameIndicator pvpNameIndicatorPrefab;

	[SerializeField]
	private TeamIndicatorPrefab teamIndicatorPrefab;

	/// <summary>
	/// Live damage texts, searched by DisplayDamage so that a new hit on the same target updates an
	/// existing label.
	/// </summary>
	[HideInInspector]
	public List<DamageFloatingText> damageFloatingTextList = new List<DamageFloatingText>();

	/// <summary>
	/// Per-ship texts that show the crew count left, reused across successive losses.
	/// </summary>
	[HideInInspector]
	public List<CrewReduceFloatingText> crewRemainingFloatingTextList = new List<CrewReduceFloatingText>();

	/// <summary>
	/// Per-ship texts that show the crew lost, which add up successive losses.
	/// </summary>
	[HideInInspector]
	public List<CrewReduceFloatingText> crewReductionFloatingTextList = new List<CrewReduceFloatingText>();

	[HideInInspector]
	public List<TargetingIndicator> targetingIndicatorList = new List<TargetingIndicator>();

	[HideInInspector]
	public List<PvpNameIndicator> pvpNameIndicatorList = new List<PvpNameIndicator>();

	[HideInInspector]
	public List<TeamIndicatorPrefab> teamIndicatorList = new List<TeamIndicatorPrefab>();

	private bool isDisplayDamageEnable;

	private Airship playerAirship;

	/// <summary>
	/// Shared buffer for the percentage-state messages; it is cleared at the start of each build,
	/// and its ToString result is a separate string.
	/// </summary>
	private StringBuilder sb = new StringBuilder(50);

	/// <summary>
	/// The one text slot for control-mode and travel messages; every writer destroys the old object
	/// before making a new one, so at most one of these shows.
	/// </summary>
	private StatusEffectFloatingText cacheControlChangeText;

	/// <summary>
	/// Handle of the pending autopilot notice, kept so a repeated switch can cancel it first.
	/// </summary>
	private Coroutine delayCruisingStartStatus;

	/// <summary>
	/// Handle of the pending manual-pilot notice, kept so a repeated switch can cancel it first.
	/// </summary>
	private Coroutine delayCruisingStopStatus;

	private void Awake()
	{
		// The first instance to wake becomes the static instance; later ones leave it unchanged.
		if (inst == null)
		{
			inst = this;
		}
	}

	/// <summary>
	/// Registers a ship's collider extents for text placement. Dictionary.Add throws if the ship is
	/// already a key, so each ship must be registered once; a new player ship first drops the old
	/// player's entry, which also lets the same player ship be registered again.
	/// </summary>
	public void AddAirship(Airship airship, bool isPlayerShip = false)
	{
		if (isPlayerShip)
		{
			if (playerAirship != null)
			{
				cacheAirshipBound.Remove(playerAirship);
			}
			playerAirship = airship;
		}
		cacheAirshipBound.Add(airship, airship.MasterCollider.bounds.extents);
	}

	public void RemoveEnemiesAirship(Airship airship)
	{
		cacheAirshipBound.Remove(airship);
	}

	/// <summary>
	/// Drops every registered ship that is not in the player ship's ally list; with no player ship
	/// the ally list is empty, so all ships are dropped.
	/// </summary>
	public void RemoveAllEnemiesAirship()
	{
		// Copies the keys first, because removing from the dictionary while enumerating its Keys
		// would throw.
		List<Airship> registeredShips = new List<Airship>(cacheAirshipBound.Keys);
		List<Airship> allyShips = new List<Airship>();
		if (playerAirship != null)
		{
			allyShips = playerAirship.StateController.GetAllyShips();
		}
		for (int i = 0; i < registeredShips.Count; i++)
		{
			Airship airship = registeredShips[i];
			if (!allyShips.Contains(airship))
			{
				cacheAirshipBound.Remove(airship);
			}
		}
	}

	/// <summary>
	/// Shows at most one queued message per frame. For example, with three messages queued in one
	/// frame and a spacing of 0.2: the first shows right away, because the interval is zero or
	/// below; the second shows about 0.2 s later and the third about 0.4 s later.
	/// </summary>
	private void LateUpdate()
	{
		if (queueList.Count <= 0)
		{
			return;
		}
		// Unscaled time keeps the spacing the same while the game's time scale is slowed or
		// paused.
		queueInterval -= Time.unscaledDeltaTime;
		if (queueInterval <= 0f)
		{
			QueueObject queueObject = queueList[0];
			// DisplayStatusEffect checks again that the ship is still the player ship; if the
			// player ship changed while the message waited, the message is dropped.
			DisplayStatusEffect(queueObject.airship, queueObject.scrollType, queueObject.msg, queueObject.spr);
			queueList.Remove(queueObject);
			// The interval is reset only while messages remain. An empty queue leaves it at or
			// below zero, so the next message will not wait.
			if (queueList.Count > 0)
			{
				queueInterval = queueSpacing;
			}
		}
	}

	public void SetDisplayDamageEnable(bool enable)
	{
		isDisplayDamageEnable = enable;
	}

	/// <summary>
	/// Adds the damage to the first listed text that accepts this ship's transform; otherwise it
	/// creates a new text at full scale.
	/// </summary>
	public void DisplayDamage(Airship targetAirship, int damage)
	{
		if (!isDisplayDamageEnable)
		{
			return;
		}
		DamageFloatingText damageFloatingText = null;
		foreach (DamageFloatingText shownText in damageFloatingTextList)
		{
			if (shownText.IsValidTextObject(targetAirship.transform))
			{
				damageFloatingText = shownText;
				break;
			}
		}
		// The bool cast uses Unity's object truth test, so a destroyed text counts as missing, as
		// null does.
		if ((bool)damageFloatingText)
		{
			damageFloatingText.AddDamageAndResetDuration(damage);
			return;
		}
		damageFloatingText = Object.Instantiate(damageFloatingTextPrefab, parentTransform);
		damageFloatingTextList.Add(damageFloatingText);
		// The text is initialised and given its damage only when the ship's extents are cached.
		// Scaling by Vector3.up keeps only the y half-height: extents (3, 2, 5) give an offset of
		// (0, 2, 0).
		if (cacheAirshipBound.ContainsKey(targetAirship))
		{
			damageFloatingText.Init(screenSpaceTransform, this, targetAirship.transform, Vector3.Scale(cacheAirshipBound[targetAirship], Vector3.up));
			damageFloatingText.SetBaseScale(1f);
			damageFloatingText.SetDamage(damage);
		}
	}

	/// <summary>
	/// Does the same as DisplayDamage for a transform that is not a registered ship. The caller
	/// supplies the vertical offset, and the text is drawn at 0.75 scale instead of 1.
	/// </summary>
	public void DisplayDamageOnParasiteFighter(Transform t, int damage, float offsetY)
	{
		if (!isDisplayDamageEnable)
		{
			return;
		}
		DamageFloatingText damageFloatingText = null;
		foreach (DamageFloatingText shownText in damageFloatingTextList)
		{
			if (shownText.IsValidTextObject(t))
			{
				damageFloatingText = shownText;
				break;
			}
		}
		if ((bool)damageFloatingText)
		{
			damageFloatingText.AddDamageAndResetDuration(damage);
			return;
		}
		damageFloatingText = Object.Instantiate(damageFloatingTextPrefab, parentTransform);
		damageFloatingTextList.Add(damageFloatingText);
		damageFloatingText.Init(screenSpaceTransform, this, t, Vector3.up * offsetY);
		damageFloatingText.SetBaseScale(0.75f);
		damageFloatingText.SetDamage(damage);
	}

	/// <summary>
	/// Keeps two texts per ship, one for the crew left and one for the crew lost. The start count
	/// is rebuilt as currentCrew + reduction. For example, currentCrew 40 and reduction 5 start the
	/// remaining text at 45 and then reduce it to 40.
	/// </summary>
	public void DisplayCrewReduce(Airship airship, int reduction, int currentCrew, bool isTriggerProtectedCrew)
	{
		CrewReduceFloatingText crewReduceFloatingText = null;
		foreach (CrewReduceFloatingText crewRemainingFloatingText in crewRemainingFloatingTextList)
		{
			if (crewRemainingFloatingText.IsValidTextObject(airship.transform))
			{
				crewReduceFloatingText = crewRemainingFloatingText;
				break;
			}
		}
		if ((bool)crewReduceFloatingText)
		{
			crewReduceFloatingText.SetStartCrew(currentCrew + reduction, isTriggerProtectedCrew);
			crewReduceFloatingText.ReduceCrewAndResetDuration(reduction, isTriggerProtectedCrew);
		}
		else
		{
			CrewReduceFloatingText newRemainingText = Object.Instantiate(crewRemainigFloatingTextPrefab, parentTransform);
			crewRemainingFloatingTextList.Add(newRemainingText);
			// Without cached extents the text sits one unit above the ship's origin.
			Vector3 multipliedVector = Vector3.up;
			if (cacheAirshipBound.ContainsKey(airship))
			{
				multipliedVector = Vector3.Scale(cacheAirshipBound[airship], multipliedVector);
			}
			newRemainingText.Init(screenSpaceTransform, this, airship.transform, multipliedVector);
			newRemainingText.SetStartCrew(currentCrew + reduction, isTriggerProtectedCrew);
			newRemainingText.ReduceCrewAndResetDuration(reduction, isTriggerProtectedCrew);
		}
		// A zero or negative reduction updates only the remaining-crew text; no loss text is made
		// or changed.
		if (reduction <= 0)
		{
			return;
		}
		crewReduceFloatingText = null;
		foreach (CrewReduceFloatingText reductionText in crewReductionFloatingTextList)
		{
			if (reductionText.IsValidTextObject(airship.transform))
			{
				crewReduceFloatingText = reductionText;
				break;
			}
		}
		if ((bool)crewReduceFloatingText)
		{
			// An existing loss text is not given a new start count, so a second loss of 3 after a
			// loss of 5 shows the running total of the losses.
			crewReduceFloatingText.ReduceCrewAndResetDuration(reduction, false);
			return;
		}
		CrewReduceFloatingText newLossText = Object.Instantiate(crewReductionFloatingTextPrefab, parentTransform);
		crewReductionFloatingTextList.Add(newLossText);
		Vector3 lossMultipliedVector = Vector3.up;
		if (cacheAirshipBound.ContainsKey(airship))
		{
			lossMultipliedVector = Vector3.Scale(cacheAirshipBound[airship], lossMultipliedVector);
		}
		newLossText.Init(screenSpaceTransform, this, airship.transform, lossMultipliedVector);
		// A new loss text starts at 0 and reduces by the loss, so it shows only the amount lost.
		newLossText.SetStartCrew(0);
		newLossText.ReduceCrewAndResetDuration(reduction, false);
	}

	/// <summary>
	/// Shows a message at once, above the ship's origin. Unless forceShow is set, only the player
	/// ship gets one, and null is returned for any other ship or when there is no player ship.
	/// These texts go into no list, so nothing here finds or clears them later.
	/// </summary>
	public StatusEffectFloatingText DisplayStatusEffect(Airship airship, StatusEffectFloatingText.TextType scrollType, string msg, Sprite spr, bool forceShow = false)
	{
		if (playerAirship == null || playerAirship != airship)
		{
			if (!forceShow)
			{
				return null;
			}
		}
		StatusEffectFloatingText statusEffectFloatingText = Object.Instantiate(statusEffectFloatingTextPrefab, parentTransform);
		statusEffectFloatingText.Init(screenSpaceTransform, this, airship.transform, Vector3.zero);
		statusEffectFloatingText.SetMessage(scrollType, msg, spr, forceShow);
		return statusEffectFloatingText;
	}

	public StatusEffectFloatingText DisplayDebugStatusEffect(Airship airship, StatusEffectFloatingText.TextType scrollType, string msg, Sprite spr, float totalLife)
	{
		// forceShow bypasses the player-ship filter, so the result is not null and its lifetime
		// can be extended.
		StatusEffectFloatingText statusEffectFloatingText = DisplayStatusEffect(airship, scrollType, msg, spr, true);
		statusEffectFloatingText.SetTotalLifeExpand(totalLife);
		return statusEffectFloatingText;
	}

	/// <summary>
	/// Queues only messages for the current player ship; the double negation tests that both refer
	/// to the same ship, and messages for other ships are dropped silently.
	/// </summary>
	public void QueueStatusEffect(Airship airship, StatusEffectFloatingText.TextType scrollType, string msg, Sprite spr)
	{
		if (playerAirship != null && !(playerAirship != airship))
		{
			QueueObject item = new QueueObject(airship, scrollType, msg, spr);
			queueList.Add(item);
		}
	}

	/// <summary>
	/// Builds a localized message of the form "label : level" plus a matching icon for a power
	/// level, then queues it. isPositive chooses the scroll direction, up for a rise and down for a
	/// fall. A state outside the six listed cases leaves the icon null and the text ending in " :
	/// ". The five methods after this one follow the same pattern for other resources.
	/// </summary>
	public void QueuePowerPercentageStateChanged(Airship airship, EAirshipPercentageState newState, bool isPositive)
	{
		sb.Clear();
		sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_power"));
		sb.Append(" : ");
		Sprite fxSprite = null;
		switch (newState)
		{
		case EAirshipPercentageState.VeryHigh:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_veryhigh"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("PowerVHigh");
			break;
		case EAirshipPercentageState.High:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_high"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("PowerHigh");
			break;
		case EAirshipPercentageState.Moderate:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_moderate"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("PowerModerate");
			break;
		case EAirshipPercentageState.Low:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_low"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("PowerLow");
			break;
		case EAirshipPercentageState.VeryLow:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_verylow"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("PowerVLow");
			break;
		case EAirshipPercentageState.Depleted:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_depleted"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("PowerDepleted");
			break;
		}
		QueueStatusEffect(airship, isPositive ? StatusEffectFloatingText.TextType.ScrollUp : StatusEffectFloatingText.TextType.ScrollDown, sb.ToString(), fxSprite);
	}

	/// <summary>
	/// Same pattern as the power message, with the crew label and the crew icons.
	/// </summary>
	public void QueueCrewPercentageStateChanged(Airship airship, EAirshipPercentageState newState, bool isPositive)
	{
		sb.Clear();
		sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_crew"));
		sb.Append(" : ");
		Sprite fxSprite = null;
		switch (newState)
		{
		case EAirshipPercentageState.VeryHigh:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_veryhigh"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("CrewVHigh");
			break;
		case EAirshipPercentageState.High:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_high"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("CrewHigh");
			break;
		case EAirshipPercentageState.Moderate:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_moderate"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("CrewModerate");
			break;
		case EAirshipPercentageState.Low:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_low"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("CrewLow");
			break;
		case EAirshipPercentageState.VeryLow:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_verylow"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("CrewVLow");
			break;
		case EAirshipPercentageState.Depleted:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_depleted"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("CrewDepleted");
			break;
		}
		QueueStatusEffect(airship, isPositive ? StatusEffectFloatingText.TextType.ScrollUp : StatusEffectFloatingText.TextType.ScrollDown, sb.ToString(), fxSprite);
	}

	/// <summary>
	/// Same pattern as the power message, with the ammo label and the ammo icons.
	/// </summary>
	public void QueueAmmoPercentageStateChanged(Airship airship, EAirshipPercentageState newState, bool isPositive)
	{
		sb.Clear();
		sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_ammo"));
		sb.Append(" : ");
		Sprite fxSprite = null;
		switch (newState)
		{
		case EAirshipPercentageState.VeryHigh:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_veryhigh"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("AmmoVHigh");
			break;
		case EAirshipPercentageState.High:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_high"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("AmmoHigh");
			break;
		case EAirshipPercentageState.Moderate:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_moderate"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("AmmoModerate");
			break;
		case EAirshipPercentageState.Low:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_low"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("AmmoLow");
			break;
		case EAirshipPercentageState.VeryLow:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_verylow"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("AmmoVLow");
			break;
		case EAirshipPercentageState.Depleted:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_depleted"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("AmmoDepleted");
			break;
		}
		QueueStatusEffect(airship, isPositive ? StatusEffectFloatingText.TextType.ScrollUp : StatusEffectFloatingText.TextType.ScrollDown, sb.ToString(), fxSprite);
	}

	/// <summary>
	/// Same pattern as the power message, with the morale label and the morale icons.
	/// </summary>
	public void QueueMoralePercentageStateChanged(Airship airship, EAirshipPercentageState newState, bool isPositive)
	{
		sb.Clear();
		sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_morale"));
		sb.Append(" : ");
		Sprite fxSprite = null;
		switch (newState)
		{
		case EAirshipPercentageState.VeryHigh:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_veryhigh"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("MoraleVHigh");
			break;
		case EAirshipPercentageState.High:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_high"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("MoraleHigh");
			break;
		case EAirshipPercentageState.Moderate:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_moderate"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("MoraleModerate");
			break;
		case EAirshipPercentageState.Low:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_low"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("MoraleLow");
			break;
		case EAirshipPercentageState.VeryLow:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_verylow"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("MoraleVLow");
			break;
		case EAirshipPercentageState.Depleted:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_depleted"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("MoraleDepleted");
			break;
		}
		QueueStatusEffect(airship, isPositive ? StatusEffectFloatingText.TextType.ScrollUp : StatusEffectFloatingText.TextType.ScrollDown, sb.ToString(), fxSprite);
	}

	/// <summary>
	/// Same pattern as the power message, with the fuel label and the fuel icons.
	/// </summary>
	public void QueueFuelPercentageStateChanged(Airship airship, EAirshipPercentageState newState, bool isPositive)
	{
		sb.Clear();
		sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_fuel"));
		sb.Append(" : ");
		Sprite fxSprite = null;
		switch (newState)
		{
		case EAirshipPercentageState.VeryHigh:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_veryhigh"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("FuelVHigh");
			break;
		case EAirshipPercentageState.High:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_high"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("FuelHigh");
			break;
		case EAirshipPercentageState.Moderate:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_moderate"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("FuelModerate");
			break;
		case EAirshipPercentageState.Low:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_low"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("FuelLow");
			break;
		case EAirshipPercentageState.VeryLow:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_verylow"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("FuelVLow");
			break;
		case EAirshipPercentageState.Depleted:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_depleted"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("FuelDepleted");
			break;
		}
		QueueStatusEffect(airship, isPositive ? StatusEffectFloatingText.TextType.ScrollUp : StatusEffectFloatingText.TextType.ScrollDown, sb.ToString(), fxSprite);
	}

	/// <summary>
	/// Same pattern as the power message, with the material label and the material icons.
	/// </summary>
	public void QueueMaterialPercentageStateChanged(Airship airship, EAirshipPercentageState newState, bool isPositive)
	{
		sb.Clear();
		sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_material"));
		sb.Append(" : ");
		Sprite fxSprite = null;
		switch (newState)
		{
		case EAirshipPercentageState.VeryHigh:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_veryhigh"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("MaterialVHigh");
			break;
		case EAirshipPercentageState.High:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_high"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("MaterialHigh");
			break;
		case EAirshipPercentageState.Moderate:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_moderate"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("MaterialModerate");
			break;
		case EAirshipPercentageState.Low:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_low"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("MaterialLow");
			break;
		case EAirshipPercentageState.VeryLow:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_verylow"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("MaterialVLow");
			break;
		case EAirshipPercentageState.Depleted:
			sb.Append(LocalizationManager.Inst.GetLocalizedValue("travel_floating_depleted"));
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("MaterialDepleted");
			break;
		}
		QueueStatusEffect(airship, isPositive ? StatusEffectFloatingText.TextType.ScrollUp : StatusEffectFloatingText.TextType.ScrollDown, sb.ToString(), fxSprite);
	}

	/// <summary>
	/// Maps a broken part type to its icon: PowerPlant, Command and Engine have one, and any other
	/// type returns null.
	/// </summary>
	public Sprite GetSpriteFromBrokenPartType(PartTypes brokenPartType)
	{
		Sprite fxSprite = null;
		switch (brokenPartType)
		{
		case PartTypes.PowerPlant:
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("Power-");
			break;
		case PartTypes.Command:
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("Officer-");
			break;
		case PartTypes.Engine:
			fxSprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("Engine-");
			break;
		}
		return fxSprite;
	}

	/// <summary>
	/// Shown only for ships other than the player ship, and only while a player ship exists, using
	/// the surrender prefab with no player-ship filter or queue.
	/// </summary>
	public void DisplayAirshipSurrender(Airship airship)
	{
		if (!(playerAirship == null) && !(playerAirship == airship))
		{
			StatusEffectFloatingText statusEffectFloatingText = Object.Instantiate(statusEffectShipSurrenderFloatingTextPrefab, parentTransform);
			statusEffectFloatingText.Init(screenSpaceTransform, this, airship.transform, Vector3.zero);
			statusEffectFloatingText.SetMessage(StatusEffectFloatingText.TextType.ScrollUp, LocalizationManager.Inst.GetLocalizedValue("battle_floating_shipsurrendered"), IconSpriteManager.Inst.GetFloatingTextPerformanceIcon("ShipDown"));
		}
	}

	/// <summary>
	/// Same conditions and prefab as the surrender notice, with the capsized text.
	/// </summary>
	public void DisplayAirshipCapsized(Airship airship)
	{
		if (!(playerAirship == null) && !(playerAirship == airship))
		{
			StatusEffectFloatingText statusEffectFloatingText = Object.Instantiate(statusEffectShipSurrenderFloatingTextPrefab, parentTransform);
			statusEffectFloatingText.Init(screenSpaceTransform, this, airship.transform, Vector3.zero);
			statusEffectFloatingText.SetMessage(StatusEffectFloatingText.TextType.ScrollUp, LocalizationManager.Inst.GetLocalizedValue("battle_floating_shipcapsized"), IconSpriteManager.Inst.GetFloatingTextPerformanceIcon("ShipDown"));
		}
	}

	/// <summary>
	/// Runs only in travel mode with a player ship. Autopilot starts its notice coroutine with no
	/// delay. Manual control first shows the cruising-halted text if cruising was allowed, then
	/// after 0.5 s replaces it with the manual-pilot text. Each branch cancels and restarts only
	/// its own coroutine.
	/// </summary>
	public void DisplayPlayerControlModeChange(bool isAutoPilotMode)
	{
		if (SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.TRAVEL || playerAirship == null)
		{
			return;
		}
		if (isAutoPilotMode)
		{
			if (delayCruisingStartStatus != null)
			{
				StopCoroutine(delayCruisingStartStatus);
				delayCruisingStartStatus = null;
			}
			delayCruisingStartStatus = StartCoroutine(DelayAutoPilotCruisingStartStatus(0f));
			return;
		}
		// Reads the player ship through PlayerManager rather than playerAirship.
		if (PlayerManager.Inst.Airship.CruisingProcesser.AllowCruisingProcess)
		{
			DisplayTextOverPlayerAirshipInTravel(LocalizationManager.Inst.GetLocalizedValue("travel_floating_cruisinghalted"));
		}
		if (delayCruisingStopStatus != null)
		{
			StopCoroutine(delayCruisingStopStatus);
			delayCruisingStopStatus = null;
		}
		delayCruisingStopStatus = StartCoroutine(DelayAutoPilotCruisingStopStatus(0.5f));
	}

	/// <summary>
	/// After the delay the scene may have changed, so every object is null-checked. Unity's
	/// overloaded comparison also treats destroyed objects as null. The old cached text is
	/// destroyed before the new one takes the slot.
	/// </summary>
	private IEnumerator DelayAutoPilotCruisingStopStatus(float time)
	{
		yield return new WaitForSeconds(time);
		if (cacheControlChangeText != null && cacheControlChangeText.gameObject != null)
		{
			Object.Destroy(cacheControlChangeText.gameObject);
		}
		if (parentTransform != null)
		{
			cacheControlChangeText = Object.Instantiate(statusEffectFloatingTextPrefab, parentTransform);
		}
		if (cacheControlChangeText != null && playerAirship != null && screenSpaceTransform != null && playerAirship.transform != null)
		{
			cacheControlChangeText.Init(screenSpaceTransform, this, playerAirship.transform, Vector3.zero);
			cacheControlChangeText.SetMessage(StatusEffectFloatingText.TextType.NoScroll, LocalizationManager.Inst.GetLocalizedValue("travel_floating_manualpilot"), IconSpriteManager.Inst.GetFloatingTextPerformanceIcon("ManualControl"));
		}
	}

	/// <summary>
	/// Same as the manual-pilot coroutine, with the autopilot text; the icon key is the same one
	/// the manual text uses.
	/// </summary>
	private IEnumerator DelayAutoPilotCruisingStartStatus(float time)
	{
		yield return new WaitForSeconds(time);
		if (cacheControlChangeText != null && cacheControlChangeText.gameObject != null)
		{
			Object.Destroy(cacheControlChangeText.gameObject);
		}
		if (parentTransform != null)
		{
			cacheControlChangeText = Object.Instantiate(statusEffectFloatingTextPrefab, parentTransform);
		}
		if (cacheControlChangeText != null && playerAirship != null && screenSpaceTransform != null && playerAirship.transform != null)
		{
			cacheControlChangeText.Init(screenSpaceTransform, this, playerAirship.transform, Vector3.zero);
			cacheControlChangeText.SetMessage(StatusEffectFloatingText.TextType.NoScroll, LocalizationManager.Inst.GetLocalizedValue("travel_floating_autopilot"), IconSpriteManager.Inst.GetFloatingTextPerformanceIcon("ManualControl"));
		}
	}

	/// <summary>
	/// Replaces the cached control text with msg over the player ship. overrideTravel skips only
	/// the travel-mode check; a player ship is still required.
	/// </summary>
	public void DisplayTextOverPlayerAirshipInTravel(string msg, bool overrideTravel = false)
	{
		if ((SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.TRAVEL && !overrideTravel) || playerAirship == null)
		{
			return;
		}
		if (cacheControlChangeText != null)
		{
			Object.Destroy(cacheControlChangeText.gameObject);
		}
		if (!(parentTransform == null))
		{
			cacheControlChangeText = Object.Instantiate(statusEffectFloatingTextPrefab, parentTransform);
			if (cacheControlChangeText != null && playerAirship != null)
			{
				cacheControlChangeText.Init(screenSpaceTransform, this, playerAirship.transform, Vector3.zero);
				cacheControlChangeText.SetMessage(StatusEffectFloatingText.TextType.NoScroll, msg, IconSpriteManager.Inst.GetFloatingTextPerformanceIcon("AutoControl"));
			}
		}
	}

	public void AttachTorpedoIndicator(Transform torpedoTransform)
	{
	}

	/// <summary>
	/// Makes one indicator per weapon part. Missiles that the projectile data marks as torpedoes
	/// use the torpedo prefab, other missiles use the missile prefab, and every other projectile
	/// type uses the cannon prefab.
	/// </summary>
	public void CreateTargetingIndicators(Airship airship)
	{
		foreach (WeaponPart weaponPart in airship.PartSystem.GetWeaponParts())
		{
			TargetingIndicator original = null;
			if (weaponPart.ProjectileType == ProjectileTypes.Missile)
			{
				if (ProjectilesDataManager.Inst.IsMissileATorpedo(weaponPart.ProjectileID))
				{
					original = targetingIndicatorTorpedoPrefab;
				}
				else
				{
					original = targetingIndicatorMissilePrefab;
				}
			}
			else
			{
				original = targetingIndicatorCannonPrefab;
			}
			TargetingIndicator targetingIndicator = Object.Instantiate(original, parentTransform);
			targetingIndicatorList.Add(targetingIndicator);
			targetingIndicator.Init(airship, weaponPart, screenSpaceTransform);
		}
	}

	/// <summary>
	/// Destroys every indicator, then empties the list, so a later CreateTargetingIndicators starts
	/// from an empty list.
	/// </summary>
	public void ClearTargetingIndicators()
	{
		foreach (TargetingIndicator targetingIndicator in targetingIndicatorList)
		{
			Object.Destroy(targetingIndicator.gameObject);
		}
		targetingIndicatorList.Clear();
	}

	public void CreatePvpNameIndicator(PVPAirship pvpAirship)
	{
		PvpNameIndicator pvpNameIndicator = Object.Instantiate(pvpNameIndicatorPrefab, parentTransform);
		pvpNameIndicatorList.Add(pvpNameIndicator);
		pvpNameIndicator.Init(pvpAirship, screenSpaceTransform);
	}

	/// <summary>
	/// Destroys every name indicator whose owner is this ship; the list entries stay and later
	/// count as null under Unity's comparison, which ClearPvpNameIndicator checks for.
	/// </summary>
	public void RemovePvpNameIndicator(Airship airship)
	{
		foreach (PvpNameIndicator pvpNameIndicator in pvpNameIndicatorList)
		{
			if (pvpNameIndicator.ownerAirship == airship)
			{
				Object.Destroy(pvpNameIndicator.gameObject);
			}
		}
	}

	/// <summary>
	/// The null check skips entries that were already destroyed, for example by
	/// RemovePvpNameIndicator.
	/// </summary>
	public void ClearPvpNameIndicator()
	{
		foreach (PvpNameIndicator pvpNameIndicator in pvpNameIndicatorList)
		{
			if (pvpNameIndicator != null)
			{
				Object.Destroy(pvpNameIndicator.gameObject);
			}
		}
		pvpNameIndicatorList.Clear();
	}

	public void CreateTeamIndicator(Airship airship, bool isAlly, int index)
	{
		TeamIndicatorPrefab teamIndicatorPrefab = Object.Instantiate(this.teamIndicatorPrefab, parentTransform);
		teamIndicatorList.Add(teamIndicatorPrefab);
		teamIndicatorPrefab.Init(airship, screenSpaceTransform, isAlly, index);
	}

	/// <summary>
	/// Walks the list backwards so that RemoveAt does not shift entries that are still to be
	/// checked; every indicator owned by the ship is removed.
	/// </summary>
	public void RemoveTeamIndicator(Airship airship)
	{
		for (int i = teamIndicatorList.Count - 1; i >= 0; i--)
		{
			TeamIndicatorPrefab teamIndicatorPrefab = teamIndicatorList[i];
			if (teamIndicatorPrefab.ownerAirship == airship)
			{
				Object.Destroy(teamIndicatorPrefab.gameObject);
				teamIndicatorList.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Skips entries that are already destroyed, then empties the list.
	/// </summary>
	public void ClearTeamIndicator()
	{
		foreach (TeamIndicatorPrefab teamIndicator in teamIndicatorList)
		{
			if (teamIndicator != null)
			{
				Object.Destroy(teamIndicator.gameObject);
			}
		}
		teamIndicatorList.Clear();
	}

	/// <summary>
	/// Applies the status to every team indicator owned by the ship, not just the first one.
	/// </summary>
	public void EditTeamIndicatorStatus(Airship airship, TeamIndicatorPrefab.EStatus status)
	{
		foreach (TeamIndicatorPrefab teamIndicator in teamIndicatorList)
		{
			if (teamIndicator.ownerAirship == airship)
			{
				teamIndicator.ModifyStatus(status);
			}
		}
	}

	/// <summary>
	/// Stops any pending control-mode coroutines, so none of them runs against this manager after
	/// it is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		if (delayCruisingStopStatus != null)
		{
			StopCoroutine(delayCruisingStopStatus);
		}
		if (delayCruisingStartStatus != null)
		{
			StopCoroutine(delayCruisingStartStatus);
		}
	}
}
