/*
 * Drives the action-button list shown for one selected map location. InitLocationInterctionButton
 * deactivates the pooled buttons and rebuilds them for a given point: one go-to button, plus
 * in-range buttons chosen by the port type or by the encounter's type flags.
 * UpdateActionButtonState is then called repeatedly to refresh the distance label and to swap
 * visibility between the go-to button and the in-range buttons as the point's state changes.
 * Buttons are pooled in interactionButtons, which Start creates, so Init must not run before
 * Start.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LocationInteractionButtonPanel : MonoBehaviour
{
	/// <summary>
	/// One decimal place, so 1500 m shows as "1.5" and 800 m as "800.0".
	/// </summary>
	private static string FLOAT_FORMAT_STRING = "f1";

	[SerializeField]
	private InteractionButton interactionButtonTemplate;

	[SerializeField]
	private TextMeshProUGUI typeInteractionText;

	[SerializeField]
	private TextMeshProUGUI distanceText;

	[SerializeField]
	private TextMeshProUGUI unitText;

	/// <summary>
	/// Pool of every button ever cloned. Inactive GameObjects are free slots for
	/// CreateActionButton. The list never shrinks.
	/// </summary>
	private List<InteractionButton> interactionButtons;

	private AbstractLocationPoint refLocationPoint;

	[Header("BGSprite")]
	[SerializeField]
	private Sprite goToSprite;

	[SerializeField]
	private Sprite battleSprite;

	/// <summary>
	/// Holds the last displayed value, not the raw distance, so label text and size are rewritten
	/// only when the visible number changes.
	/// </summary>
	private float lastPlayerDistance;

	private void Start()
	{
		interactionButtons = new List<InteractionButton>();
	}

	public void UpdateActionButtonState()
	{
		// Over 1000 the value is divided by 1000 and rounded to two decimals before f1 formatting.
		// For example, 12340 becomes 12.34 and displays as "12.3".
		float playerDistance = refLocationPoint.PlayerDistance;
		float displayDistance = playerDistance;
		if (playerDistance > 1000f)
		{
			displayDistance = (float)Math.Round(playerDistance / 1000f, 2);
		}
		if (lastPlayerDistance != displayDistance)
		{
			lastPlayerDistance = displayDistance;
			string distanceString = displayDistance.ToString(FLOAT_FORMAT_STRING);
			// The width is measured with unitText's font settings but applied to distanceText's
			// rect, so the number box fits its text.
			Vector2 preferredValues = unitText.GetPreferredValues(distanceString);
			distanceText.text = distanceString;
			distanceText.rectTransform.sizeDelta = preferredValues;
			// The unit is picked from the raw distance, not the scaled one.
			string unitString = WorldMap.GetUnitText(playerDistance);
			if (unitText.text != unitString)
			{
				unitText.text = unitString;
			}
		}
		// In INTERACT state the in-range buttons show and the go-to button hides. In any other
		// state it is the reverse.
		foreach (InteractionButton interactionButton in interactionButtons)
		{
			if (refLocationPoint.CurrentState == AbstractLocationPoint.LocationStates.INTERACT)
			{
				if (interactionButton.IsInteractRangeButton)
				{
					interactionButton.EnableButton(enable: true);
					// Only port buttons track availability here. The interactable flag is flipped
					// only when it differs from the current state. Encounter buttons instead
					// re-check IsLocationAvailable inside their click handlers.
					if (refLocationPoint.Type == AbstractLocationPoint.LocationType.PORT)
					{
						if (refLocationPoint.IsLocationAvailable && !interactionButton.IsButtonEnable())
						{
							interactionButton.SetButtonInteractable(true);
						}
						else if (!refLocationPoint.IsLocationAvailable && interactionButton.IsButtonEnable())
						{
							interactionButton.SetButtonInteractable(false);
						}
					}
				}
				else
				{
					interactionButton.EnableButton(enable: false);
				}
			}
			else if (interactionButton.IsInteractRangeButton)
			{
				interactionButton.EnableButton(enable: false);
			}
			else
			{
				interactionButton.EnableButton(enable: true);
			}
		}
	}

	/// <summary>
	/// Deactivating everything first frees all pool slots. The go-to button is then created first,
	/// so it reuses the earliest free slot. In-range buttons start hidden until
	/// UpdateActionButtonState sees the INTERACT state.
	/// </summary>
	public void InitLocationInterctionButton(AbstractLocationPoint locationPoint, UnityAction clickActionCallback)
	{
		refLocationPoint = locationPoint;
		DisableAllButtons();
		CreateGoToActionButton(clickActionCallback);
		switch (refLocationPoint.Type)
		{
		case AbstractLocationPoint.LocationType.PORT:
		{
			typeInteractionText.SetText(LocalizationManager.Inst.GetLocalizedValue("travel_portinteraction"));
			InteractionButton visitButton = CreateActionButton();
			visitButton.IsInteractRangeButton = true;
			visitButton.SetText(LocalizationManager.Inst.GetLocalizedValue("travel_visit"), "");
			visitButton.SetIcon(IconSpriteManager.Inst.GetActionIconByName("Visit"));
			visitButton.SetBGSprite(goToSprite);
			// The click is ignored while the port is unavailable. Otherwise it triggers the
			// interaction, stops cruising, then runs the caller's callback.
			visitButton.SetOnClickListener(delegate
			{
				if (refLocationPoint.IsLocationAvailable)
				{
					refLocationPoint.Interaction();
					PlayerManager.Inst.Airship.CruisingProcesser.InterruptCruising(true);
					clickActionCallback?.Invoke();
				}
			});
			visitButton.EnableButton(enable: false);
			break;
		}
		case AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER:
		case AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER:
		{
			// optionalText carries the illegal note into the battle button's second label, and the trade
			// branch overwrites it later. Its value never reaches a branch that does not set its
			// own.
			string optionalText = "";
			// The cast assumes both encounter types are EncounterLocationPoint. Several flags can
			// be set at once, giving one button per flag. The header text is overwritten by each
			// matching flag, so the last match in the order battle, trade, harvest, conversation
			// wins.
			EncounterLocationPoint encounterLocation = (EncounterLocationPoint)refLocationPoint;
			if (encounterLocation.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.BATTLE))
			{
				typeInteractionText.SetText(LocalizationManager.Inst.GetLocalizedValue("travel_fleetsinteraction"));
				BaseEncounterData encounterData = encounterLocation.EncounterData;
				InteractionButton battleButton = CreateActionButton();
				battleButton.IsInteractRangeButton = true;
				if (encounterData.IllegalEncounter)
				{
					optionalText = LocalizationManager.Inst.GetLocalizedValue("travel_activity_illegal");
				}
				if (encounterLocation.Hostility)
				{
					battleButton.SetText(LocalizationManager.Inst.GetLocalizedValue("travel_activity_fight"), optionalText);
					battleButton.SetIcon(IconSpriteManager.Inst.GetActionIconByName("Fight"));
					battleButton.SetBGSprite(battleSprite);
				}
				else
				{
					// A guarded, non-hostile target gets the guarded rob label. An unguarded one
					// gets the plain rob label. Both use the neutral background, while a hostile
					// target uses battleSprite.
					battleButton.SetText(encounterData.Guarded ? LocalizationManager.Inst.GetLocalizedValue("travel_activity_robguarded") : LocalizationManager.Inst.GetLocalizedValue("travel_activity_rob"), optionalText);
					battleButton.SetIcon(IconSpriteManager.Inst.GetActionIconByName("Rob"));
					battleButton.SetBGSprite(goToSprite);
				}
				// Unlike the other actions, this handler does not invoke clickActionCallback.
				battleButton.SetOnClickListener(delegate
				{
					if (encounterLocation.IsLocationAvailable)
					{
						encounterLocation.Interaction(EncounterLocationPoint.EncounterTypes.BATTLE);
						PlayerManager.Inst.Airship.CruisingProcesser.InterruptCruising(true);
					}
				});
				battleButton.EnableButton(enable: false);
			}
			if (encounterLocation.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.TRADE))
			{
				typeInteractionText.SetText(LocalizationManager.Inst.GetLocalizedValue("travel_activity_merchantinteraction"));
				InteractionButton tradeButton = CreateActionButton();
				optionalText = LocalizationManager.Inst.GetLocalizedValue("travel_activity_starttradetothismerchant");
				tradeButton.IsInteractRangeButton = true;
				tradeButton.SetText(LocalizationManager.Inst.GetLocalizedValue("travel_activity_trade"), optionalText);
				tradeButton.SetIcon(IconSpriteManager.Inst.GetActionIconByName("Trade"));
				tradeButton.SetBGSprite(goToSprite);
				tradeButton.SetOnClickListener(delegate
				{
					if (encounterLocation.IsLocationAvailable)
					{
						encounterLocation.Interaction(EncounterLocationPoint.EncounterTypes.TRADE);
						PlayerManager.Inst.Airship.CruisingProcesser.InterruptCruising(true);
						clickActionCallback?.Invoke();
					}
				});
				tradeButton.EnableButton(enable: false);
			}
			if (encounterLocation.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.HARVEST))
			{
				typeInteractionText.SetText(LocalizationManager.Inst.GetLocalizedValue("travel_activity_harvestableinteraction"));
				InteractionButton harvestButton = CreateActionButton();
				harvestButton.IsInteractRangeButton = true;
				harvestButton.SetText(LocalizationManager.Inst.GetLocalizedValue("travel_activity_harvest"), "");
				harvestButton.SetIcon(IconSpriteManager.Inst.GetActionIconByName("Harvest"));
				harvestButton.SetBGSprite(goToSprite);
				harvestButton.SetOnClickListener(delegate
				{
					if (encounterLocation.IsLocationAvailable)
					{
						encounterLocation.Interaction(EncounterLocationPoint.EncounterTypes.HARVEST);
						PlayerManager.Inst.Airship.CruisingProcesser.InterruptCruising(true);
						clickActionCallback?.Invoke();
					}
				});
				harvestButton.EnableButton(enable: false);
			}
			if (encounterLocation.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.CONVERSATION))
			{
				typeInteractionText.SetText(LocalizationManager.Inst.GetLocalizedValue("travel_activity_conversationinteraction"));
				InteractionButton conversationButton = CreateActionButton();
				conversationButton.IsInteractRangeButton = true;
				conversationButton.SetText(LocalizationManager.Inst.GetLocalizedValue("travel_activity_conversation"), "");
				conversationButton.SetIcon(IconSpriteManager.Inst.GetActionIconByName("Conversation"));
				conversationButton.SetBGSprite(goToSprite);
				conversationButton.SetOnClickListener(delegate
				{
					if (encounterLocation.IsLocationAvailable)
					{
						encounterLocation.Interaction(EncounterLocationPoint.EncounterTypes.CONVERSATION);
						PlayerManager.Inst.Airship.CruisingProcesser.InterruptCruising(true);
						clickActionCallback?.Invoke();
					}
				});
				conversationButton.EnableButton(enable: false);
			}
			break;
		}
		}
	}

	/// <summary>
	/// Marked as not in range, so UpdateActionButtonState shows it only outside the INTERACT state.
	/// Clicking sets the travel destination before calling the callback.
	/// </summary>
	private void CreateGoToActionButton(UnityAction clickActionCallback)
	{
		InteractionButton interactionButton = CreateActionButton();
		interactionButton.IsInteractRangeButton = false;
		interactionButton.SetText(LocalizationManager.Inst.GetLocalizedValue("travel_gotolocation"), "");
		interactionButton.SetIcon(IconSpriteManager.Inst.GetActionIconByName("Goto"));
		interactionButton.SetBGSprite(goToSprite);
		interactionButton.SetOnClickListener(delegate
		{
			SetDestinationToLocation();
			clickActionCallback?.Invoke();
		});
		interactionButton.EnableButton(enable: true);
	}

	/// <summary>
	/// The first button whose GameObject is not active in the hierarchy is reused. It is made
	/// interactable again because a port may have left it non-interactable. If no inactive button
	/// exists, a template clone is parented under this panel and added to the pool.
	/// </summary>
	private InteractionButton CreateActionButton()
	{
		if (interactionButtons.Count > 0)
		{
			foreach (InteractionButton interactionButton in interactionButtons)
			{
				if (!interactionButton.gameObject.activeInHierarchy)
				{
					interactionButton.gameObject.SetActive(value: true);
					interactionButton.SetButtonInteractable(true);
					return interactionButton;
				}
			}
		}
		InteractionButton newButton = UnityEngine.Object.Instantiate(interactionButtonTemplate, base.transform);
		newButton.gameObject.SetActive(value: true);
		newButton.name = "ActionButton";
		interactionButtons.Add(newButton);
		return newButton;
	}

	/// <summary>
	/// Deactivating the GameObjects returns the buttons to the pool, which is different from
	/// EnableButton(false).
	/// </summary>
	private void DisableAllButtons()
	{
		foreach (InteractionButton interactionButton in interactionButtons)
		{
			interactionButton.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Only calls EnableButton(false). The buttons stay active GameObjects, so they are not freed
	/// for reuse.
	/// </summary>
	public void TransitionOutAllActionButtons()
	{
		foreach (InteractionButton interactionButton in interactionButtons)
		{
			interactionButton.EnableButton(enable: false);
		}
	}

	/// <summary>
	/// Manual control is cancelled before the airship is sent to this point. Voyage data is then
	/// fetched, and the pause is cleared so the trip runs. Finally the exterior and world-map
	/// travel panels are set up for this point and transitioned in.
	/// </summary>
	private void SetDestinationToLocation()
	{
		PlayerManager.Inst.Input.CancelManualControl();
		PlayerManager.Inst.Airship.Location.GotoInterestPoint(refLocationPoint);
		WorldMap.FetchVoyageData();
		WorldMap.OverrideIsPauseVoyage(false);
		SceneController.Inst.GetGameController<TravelController>().ExteriorTravelInfoPanel.EnableExteriorTravelInfo(true);
		PersistencePanel.Inst.worldmap.SetupAirshipSpeedSFX();
		PersistencePanel.Inst.worldmap.TravelInfoPanel.SetupPanelWithLocationPoint(refLocationPoint);
		PersistencePanel.Inst.worldmap.TravelInfoPanel.PlayTransitionIn();
	}
}
