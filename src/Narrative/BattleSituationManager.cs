/*
 * Turns ship events from a battle into short officer speech bubbles, one-time encounter
 * conversations and kill-feed messages. The Binding methods attach handlers to each player or
 * hostile airship; each handler picks a speech id and an ordered list of candidate speakers.
 * AssignOfficerToDisplaySpeech applies a per-id cooldown and tries the candidates in turn,
 * queueing the speech when none of them can speak. UpdateSpeechQueue, polled by the caller,
 * retries the head of the self queue, or else the hostile queue, once a busy bubble has gone idle.
 * InitBattleSituation empties the ship lists, so calling it after binding leaves those ships'
 * handlers attached where UnBindingAllAirship can no longer reach them.
 */
namespace Narrative {
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class BattleSituationManager {

		// EventID constant
		private const string SELF_OPENINGFIRE_SPEAK_ID = "onselfopeningfire";
		/// <summary>
		/// Every self id starts with "onself". When a speech cannot be shown,
		/// AssignOfficerToDisplaySpeech uses that prefix to put it in the self queue; any other id
		/// goes to the hostile queue. Each id is also the key for its own 60-second cooldown.
		/// </summary>
		private const string SELF_TAKINGDAMAGE_LIGHT_SPEAK_ID = "onselftakingdamage_light";
		private const string SELF_TAKINGDAMAGE_MEDIUM_SPEAK_ID = "onselftakingdamage_medium";
		private const string SELF_TAKINGDAMAGE_HEAVY_SPEAK_ID = "onselftakingdamage_heavy";
		private const string SELF_POWERPLANTDAMAGE_SPEAK_ID = "onselfpowerplantdamaged";
		private const string SELF_DRIVEDAMAGE_SPEAK_ID = "onselfdrivedamaged";
		private const string SELF_COMMANDDAMAGE_SPEAK_ID = "onselfcommanddamaged";
		private const string SELF_RETREATING_SPEAK_ID = "onselfretreating";
		private const string SELF_SURRENDER_SPEAK_ID = "onselfsurrender";
		private const string SELF_SHIELDBROKEN_SPEAK_ID = "onselfshieldbroken";
		private const string SELF_SHIELDRESTORED_SPEAK_ID = "onselfshieldrestored";
		private const string SELF_CREW_LOW_SPEAK_ID = "onselfcrewlow";
		private const string SELF_MORALE_LOW_SPEAK_ID = "onselfmoralelow";
		private const string SELF_FUEL_LOW_SPEAK_ID = "onselffuellow";
		private const string SELF_MATERIAL_LOW_SPEAK_ID = "onselfmateriallow";
		private const string SELF_AMMOLOW_SPEAK_ID = "onselfammolow";
		private const string SELF_POWERLOW_SPEAK_ID = "onselfpowerlow";
		private const string SELF_RAMMING_SPEAK_ID = "onselframming";
		private const string SELF_TAKINGDAMAGE_AMMO_SPEAK_ID = "onselfammostoragedamaged";
		private const string SELF_AMMO_DAMAGE_SPEAK_ID = "onselfammostoragedestroyed";



		// EventID constant
		private const string HOSTILE_OPENINGFIRE_SPEAK_ID = "onhostileopeningfire";
		private const string HOSTILE_TAKINGDAMAGE_LIGHT_SPEAK_ID = "onhostiletakingdamage_light";
		private const string HOSTILE_TAKINGDAMAGE_MEDIUM_SPEAK_ID = "onhostiletakingdamage_medium";
		private const string HOSTILE_TAKINGDAMAGE_HEAVY_SPEAK_ID = "onhostiletakingdamage_heavy";
		private const string HOSTILE_POWERPLANTDAMAGE_SPEAK_ID = "onhostilepowerplantdamaged";
		private const string HOSTILE_DRIVEDAMAGE_SPEAK_ID = "onhostiledrivedamaged";
		private const string HOSTILE_COMMANDDAMAGE_SPEAK_ID = "onhostilecommanddamaged";
		private const string HOSTILE_SHIELDBROKEN_SPEAK_ID = "onhostileshieldbroken";
		private const string HOSTILE_SHIELDRESTORED_SPEAK_ID = "onhostileshieldrestored";
		private const string HOSTILE_CREW_LOW_SPEAK_ID = "onhostilecrewlow";
		private const string HOSTILE_MORALE_LOW_SPEAK_ID = "onhostilemoralelow";
		private const string HOSTILE_SUPPLY_LOW_SPEAK_ID = "onhostilesupplylow ";
		private const string HOSTILE_AMMOLOW_SPEAK_ID = "onhostileammolow";
		private const string HOSTILE_POWERLOW_SPEAK_ID = "onhostilepowerlow";
		private const string HOSTILE_RAMMING_SPEAK_ID = "onhostileramming";
		private const string HOSTILE_TAKINGDAMAGE_AMMO_SPEAK_ID = "onhostileammostoragedamaged";
		private const string HOSTILE_AMMO_DESTROY_SPEAK_ID = "onhostileammostoragedestroyed";

		// Static condition
		private const int SITUATION_COOLDOWN_TIME = 60;

		/// <summary>
		/// Bits recording which one-time encounter conversations have already been handled since
		/// the last InitBattleCondition. Each of the three handlers tests its bit, sets it, then
		/// may show its conversation, so each conversation plays at most once per battle. All sets
		/// every bit through ~0.
		/// </summary>
		[Flags]
		private enum BattleCondition {
			None = 0,
			HostileOpenFire = 1 << 0,
			HostileIntegrity = 1 << 1,
			PlayerIntegrity = 1 << 2,
			All = ~0,
		}

		/// <summary>
		/// A speech that could not be shown yet: the same candidate list, id and index array that
		/// were handed to AssignOfficerToDisplaySpeech, kept so ProcessQueueSpeech can retry it.
		/// When speakerIndex is present it is read in parallel with whoSpeaks, so it needs at least
		/// as many entries. When it is null, every candidate is looked up with index 0.
		/// </summary>
		struct SituationSpeech {
			public Narrative.WhoSpeakTypes[] whoSpeaks;
			public string speechId;
			public int[] speakerIndex;

			public SituationSpeech (Narrative.WhoSpeakTypes[] whoSpeaks, string speechId, int[] speakerIndex = null) {
				this.whoSpeaks = whoSpeaks;
				this.speechId = speechId;
				this.speakerIndex = speakerIndex;
			}
		}

		System.Text.RegularExpressions.Regex romanRegex;

		List<Airship> playerAirships;
		List<Airship> hostileAirships;

		/// <summary>
		/// Time at which each speech id was last accepted by AssignOfficerToDisplaySpeech, used to
		/// enforce the cooldown. Entries are overwritten but never removed until
		/// InitBattleSituation clears them.
		/// </summary>
		Dictionary<string, DateTime> situationTimeStamp;

		/// <summary>
		/// Speeches waiting for a free bubble, kept apart so that UpdateSpeechQueue can serve the
		/// player's own ship before the hostile side.
		/// </summary>
		Queue<SituationSpeech> queueSelfSpeech;
		Queue<SituationSpeech> queueHostileSpeech;

		/// <summary>
		/// Bubbles that were busy when a candidate speaker was tried. UpdateSpeechQueue watches
		/// them to know when a retry is worth making, and TryOfficerDisplaySpeak adds each bubble
		/// at most once.
		/// </summary>
		List<SpeechBubbleComponent> busySpeechBubble;

		/// <summary>
		/// Encounter whose conversation ids the condition handlers read. It may be null, because
		/// every use checks for null first, and then no encounter conversation is shown.
		/// </summary>
		BaseEncounterData currentEncounterData;

		BattleCondition battleConditionFlag;

		/// <summary>
		/// Set by the player's first opening fire and cleared only by InitBattleCondition. While it
		/// is false, each hit on the player raises the fire-weapon hint again.
		/// </summary>
		bool isPlayerFiring;

		// Constructor 
		public BattleSituationManager () {
			situationTimeStamp = new Dictionary<string, DateTime> ();
			queueSelfSpeech = new Queue<SituationSpeech> ();
			queueHostileSpeech = new Queue<SituationSpeech> ();
			playerAirships = new List<Airship> ();
			hostileAirships = new List<Airship> ();
			busySpeechBubble = new List<SpeechBubbleComponent> ();
			romanRegex = new System.Text.RegularExpressions.Regex (@"\bX{0,3}(IX|IV|V?I{0,3})\b");
		}
		// ================ PUBLIC METHOD ================
		public void InitBattleSituation () {
			// Resets queues, bubbles, cooldowns and ship lists but leaves handlers attached. Any
			// ships still bound from an earlier battle should be unbound before this runs.
			situationTimeStamp.Clear ();
			queueSelfSpeech.Clear ();
			queueHostileSpeech.Clear ();
			busySpeechBubble.Clear ();

			playerAirships.Clear ();
			hostileAirships.Clear ();
		}

		public void InitBattleCondition (BaseEncounterData encounterData) {
			// Stores the encounter and resets the per-battle flags. A null encounter is accepted
			// and only suppresses the encounter conversations.
			currentEncounterData = encounterData;
			battleConditionFlag = BattleCondition.None;
			isPlayerFiring = false;
		}

		/// <summary>
		/// Subscribes the player-side handlers and remembers the ship so UnBindingAllAirship can
		/// detach them later. Binding the same ship twice adds it to the list twice.
		/// </summary>
		public void BindingPlayerAirship (Airship airship) {
			// Binding airship event for narrative battle
			airship.ShipEventSystem.onOfficerSkill += OnPlayerOfficerSkill;
			airship.ShipEventSystem.onOpeningFire += OnPlayerOpeningFire;
			airship.ShipEventSystem.onPowerPlantDamaged += OnPlayerPowerPlantDamaged;
			airship.ShipEventSystem.onCommandDamaged += OnPlayerCommandDamaged;
			airship.ShipEventSystem.onDriveDamaged += OnPlayerDriveDamaged;
			airship.ShipEventSystem.onRetreating += OnPlayerRetreating;
			airship.ShipEventSystem.onShieldStateUpdate += OnPlayerShieldStateUpdate; // shieldBroken, shieldRestored
			airship.ShipEventSystem.onPowerStateUpdate += OnPlayerPowerStateUpdate; // a lowPower
			airship.ShipEventSystem.onAmmoStateUpdate += OnPlayerAmmoStateUpdate;  // a lowAmmo
			airship.ShipEventSystem.onShipDamageStateUpdate += OnPlayerShipDamageStateUpdate;
			// Two handlers listen to the same damage-state change: one picks the officer line, and
			// the other may start the one-time integrity conversation.
			airship.ShipEventSystem.onShipDamageStateUpdate += OnPlayerIntegrityCondition;
			airship.ShipEventSystem.onCrewStateUpdate += OnPlayerCrewStateUpdate; // halfCrew
			airship.ShipEventSystem.onFuelStateUpdate += OnPlayerFuelStateUpdate; // a lowFuel
			airship.ShipEventSystem.onMaterialStateUpdate += OnPlayerMaterialStateUpdate; // a lowMaterial
			airship.ShipEventSystem.onMoraleStateUpdate += OnPlayerMoraleStateUpdate;
			airship.ShipEventSystem.onSelfRamming += OnPlayerRammingCollision;
			airship.ShipEventSystem.onSurrender += OnPlayerSurrender;
			airship.ShipEventSystem.onCommandsDestroyed += OnPlayerCommandsDestroyed;
			airship.ShipEventSystem.onDrivesDestroyed += OnPlayerDrivesDestroyed;
			airship.ShipEventSystem.onPoweroutage += OnPlayerPoweroutage;

			// Hits on player storage are found here rather than through onStorageDamaged:
			// OnPlayerTakingDamage checks whether the part that was hit is a StoragePart.
			airship.ShipEventSystem.onTakingDamage += OnPlayerTakingDamage;

			// This event fires for any destroyed part; OnSelfAmmoStorageDestroy ignores every part
			// that is not a StoragePart.
			airship.ShipEventSystem.onPartDestroyed += OnSelfAmmoStorageDestroy;

			playerAirships.Add (airship);
		}

		public void BindingHostileAirship (Airship airship) {
			// Binding airship event for narrative battle
			airship.ShipEventSystem.onOfficerSkill += OnHostileOfficerSkill;
			airship.ShipEventSystem.onOpeningFire += OnHostileOpeningFire;
			airship.ShipEventSystem.onPowerPlantDamaged += OnHostilePowerPlantDamaged;
			airship.ShipEventSystem.onCommandDamaged += OnHostileCommandDamaged;
			airship.ShipEventSystem.onDriveDamaged += OnHostileDriveDamaged;
			airship.ShipEventSystem.onRetreating += OnHostileRetreating;
			airship.ShipEventSystem.onShieldStateUpdate += OnHostileShieldStateUpdate; // shieldBroken, shieldRestored
			airship.ShipEventSystem.onPowerStateUpdate += OnHostilePowerStateUpdate; // a lowPower
			airship.ShipEventSystem.onAmmoStateUpdate += OnHostileAmmoStateUpdate;  // a lowAmmo
			airship.ShipEventSystem.onShipDamageStateUpdate += OnHostileShipDamageStateUpdate;
			airship.ShipEventSystem.onShipDamageStateUpdate += OnHostileIntegrityCondition;
			airship.ShipEventSystem.onCrewStateUpdate += OnHostileCrewStateUpdate; // halfCrew
			airship.ShipEventSystem.onFuelStateUpdate += OnHostileFuelStateUpdate; // a lowFuel
			airship.ShipEventSystem.onMaterialStateUpdate += OnHostileMaterialStateUpdate; // a lowMateriel
			airship.ShipEventSystem.onMoraleStateUpdate += OnHostileMoraleStateUpdate;
			airship.ShipEventSystem.onSelfRamming += OnHostileRammingCollision;
			airship.ShipEventSystem.onSurrender += OnHostileSurrender;
			airship.ShipEventSystem.onCommandsDestroyed += OnHostileCommandsDestroyed;
			airship.ShipEventSystem.onDrivesDestroyed += OnHostileDrivesDestroyed;
			airship.ShipEventSystem.onPoweroutage += OnHostilePoweroutage;

			airship.ShipEventSystem.onPartDestroyed += OnHostileAmmoStorageDestroy;
			// Hostile storage hits arrive through their own event, so this handler takes no part
			// argument.
			airship.ShipEventSystem.onStorageDamaged += OnHostileAmmoStorageTakingFire;

			hostileAirships.Add (airship);
		}

		/// <summary>
		/// Detaches handlers from every remembered ship, then empties both lists, so a second call
		/// finds nothing left to do.
		/// </summary>
		public void UnBindingAllAirship () {
			foreach (Airship airship in playerAirships) {
				airship.ShipEventSystem.onOfficerSkill -= OnPlayerOfficerSkill;
				airship.ShipEventSystem.onOpeningFire -= OnPlayerOpeningFire;
				airship.ShipEventSystem.onPowerPlantDamaged -= OnPlayerPowerPlantDamaged;
				airship.ShipEventSystem.onCommandDamaged -= OnPlayerCommandDamaged;
				airship.ShipEventSystem.onDriveDamaged -= OnPlayerDriveDamaged;
				airship.ShipEventSystem.onRetreating -= OnPlayerRetreating;
				airship.ShipEventSystem.onShieldStateUpdate -= OnPlayerShieldStateUpdate;
				airship.ShipEventSystem.onPowerStateUpdate -= OnPlayerPowerStateUpdate;
				airship.ShipEventSystem.onAmmoStateUpdate -= OnPlayerAmmoStateUpdate;
				airship.ShipEventSystem.onShipDamageStateUpdate -= OnPlayerShipDamageStateUpdate;
				airship.ShipEventSystem.onShipDamageStateUpdate -= OnPlayerIntegrityCondition;
				airship.ShipEventSystem.onCrewStateUpdate -= OnPlayerCrewStateUpdate;
				airship.ShipEventSystem.onFuelStateUpdate -= OnPlayerFuelStateUpdate;
				airship.ShipEventSystem.onMaterialStateUpdate -= OnPlayerMaterialStateUpdate;
				airship.ShipEventSystem.onMoraleStateUpdate -= OnPlayerMoraleStateUpdate;
				airship.ShipEventSystem.onSelfRamming -= OnPlayerRammingCollision;
				airship.ShipEventSystem.onSurrender -= OnPlayerSurrender;
				airship.ShipEventSystem.onCommandsDestroyed -= OnPlayerCommandsDestroyed;
				airship.ShipEventSystem.onDrivesDestroyed -= OnPlayerDrivesDestroyed;
				airship.ShipEventSystem.onPoweroutage -= OnPlayerPoweroutage;

				airship.ShipEventSystem.onTakingDamage -= OnPlayerTakingDamage;
			}

			foreach (Airship airship in hostileAirships) {
				airship.ShipEventSystem.onOfficerSkill -= OnHostileOfficerSkill;
				airship.ShipEventSystem.onOpeningFire -= OnHostileOpeningFire;
				airship.ShipEventSystem.onPowerPlantDamaged -= OnHostilePowerPlantDamaged;
				airship.ShipEventSystem.onCommandDamaged -= OnHostileCommandDamaged;
				airship.ShipEventSystem.onDriveDamaged -= OnHostileDriveDamaged;
				airship.ShipEventSystem.onRetreating -= OnHostileRetreating;
				airship.ShipEventSystem.onShieldStateUpdate -= OnHostileShieldStateUpdate;
				airship.ShipEventSystem.onPowerStateUpdate -= OnHostilePowerStateUpdate;
				airship.ShipEventSystem.onAmmoStateUpdate -= OnHostileAmmoStateUpdate;
				airship.ShipEventSystem.onShipDamageStateUpdate -= OnHostileShipDamageStateUpdate;
				airship.ShipEventSystem.onShipDamageStateUpdate -= OnHostileIntegrityCondition;
				airship.ShipEventSystem.onCrewStateUpdate -= OnHostileCrewStateUpdate;
				airship.ShipEventSystem.onFuelStateUpdate -= OnHostileFuelStateUpdate;
				airship.ShipEventSystem.onMaterialStateUpdate -= OnHostileMaterialStateUpdate;
				airship.ShipEventSystem.onMoraleStateUpdate -= OnHostileMoraleStateUpdate;
				airship.ShipEventSystem.onSelfRamming -= OnHostileRammingCollision;
				airship.ShipEventSystem.onSurrender -= OnHostileSurrender;
				airship.ShipEventSystem.onCommandsDestroyed -= OnHostileCommandsDestroyed;
				airship.ShipEventSystem.onDrivesDestroyed -= OnHostileDrivesDestroyed;
				airship.ShipEventSystem.onPoweroutage -= OnHostilePoweroutage;
			}

			playerAirships.Clear ();
			hostileAirships.Clear ();
		}

		/// <summary>
		/// Frees at most one finished bubble per call, because the loop stops at the first bubble
		/// whose state is back to None. Only after a bubble is freed does it retry a single queued
		/// speech, with the self queue taking priority. The hostile queue is served only while the
		/// self queue is empty. Example: if two bubbles finish together, it takes two calls to
		/// remove both and retry two speeches.
		/// </summary>
		public void UpdateSpeechQueue () {
			bool removeCompleted = false;
			// Check complete bubble
			for (int i = 0; i < busySpeechBubble.Count; ++i) {
				if (busySpeechBubble[i].GetState () == SpeechBubbleComponent.ESpeechBubbleState.None) {
					busySpeechBubble.RemoveAt (i);
					removeCompleted = true;
					// Breaking straight after RemoveAt also avoids skipping the element that
					// shifts down into index i.
					break;
				}
			}

			// check which who speaks can speech
			if (removeCompleted == true) {
				// get queue
				if (queueSelfSpeech.Count > 0) {
					ProcessQueueSpeech (queueSelfSpeech);
				} else if (queueHostileSpeech.Count > 0) {
					ProcessQueueSpeech (queueHostileSpeech);
				}
			}
		}

		public void ClearRemainingSpeech () {
			busySpeechBubble.Clear ();
			queueSelfSpeech.Clear ();
			queueHostileSpeech.Clear ();
		}
		// ================ PRIVATE METHOD ================
		void ProcessQueueSpeech (Queue<SituationSpeech> queue) {
			if (Narrative.NarrativeManager.Inst.IsConversationDone () == false) {
				// Already has the encounter narrative
				return;
			}

			// Peek rather than Dequeue keeps the speech at the head when every candidate is busy,
			// so later entries wait behind it.
			SituationSpeech speech = queue.Peek ();

			bool sucessCheck = false;
			bool anySpeaker = false;
			int i = 0;
			// Tries the candidates in order until one speaks, and also notes whether any of them
			// resolves to an officer at all. whoSpeaks must have at least one entry, because the
			// first lookup runs before the length is tested. Example: with candidates
			// {PlayerGunner, VIP} and the gunner's bubble busy, the VIP is tried next. If both
			// officers exist but both are busy, the speech stays queued.
			do {
				int index = speech.speakerIndex == null ? 0 : speech.speakerIndex[i];
				if (Narrative.NarrativeManager.Inst.GetSpeakerOfficer (speech.whoSpeaks[i], index) != null) {
					anySpeaker = true;
				}
				sucessCheck = TryOfficerDisplaySpeak (speech.whoSpeaks[i], speech.speechId, index);
				++i;
			} while (!sucessCheck && i < speech.whoSpeaks.Length);
			// A speech with no resolvable speaker can never play, so it is dropped from the queue.
			if (sucessCheck || !anySpeaker) {
				queue.Dequeue ();
			}
		}


		/// <summary>
		/// Skill speeches skip the cooldown, the queue and the conversation check, and are
		/// displayed at once.
		/// </summary>
		void OnPlayerOfficerSkill (OfficersData officer, ActiveSkillsData skillsData) {
			DisplaySkillAction (officer, skillsData.SkillSpeechID);
		}

		/// <summary>
		/// Marks that the player has fired and withdraws the fire-weapon hint raised by
		/// OnPlayerTakingDamage.
		/// </summary>
		void OnPlayerOpeningFire () {
			isPlayerFiring = true;
			PersistencePanel.Inst.ContextSensitivePanel.CancelTriggerEvent (ContextSensitivePanel.ContextTypes.FireWeapon);
			Narrative.WhoSpeakTypes[] speakTypes = {
				Narrative.WhoSpeakTypes.PlayerGunner, Narrative.WhoSpeakTypes.VIP
			};
			int[] speakerIndex = { -1, 0 }; // playerGunner randomSpeakerIndex, VIP 0
			AssignOfficerToDisplaySpeech (speakTypes, SELF_OPENINGFIRE_SPEAK_ID, speakerIndex);
		}

		/// <summary>
		/// Picks an escalation line only for three exact changes: None to Light, SeventyFive to
		/// Medium, and Medium to Heavy. Any other change, such as None straight to Medium, produces
		/// no speech. The candidates fall back from any VIP to the captain, and because no index
		/// array is passed, both are looked up with index 0.
		/// </summary>
		void OnPlayerShipDamageStateUpdate (ResourceSystem.ShipDamageStates fromState, ResourceSystem.ShipDamageStates toState) {
			string cond = string.Empty;
			switch (toState) {
				case ResourceSystem.ShipDamageStates.Light:
					if (fromState == ResourceSystem.ShipDamageStates.None) {
						cond = SELF_TAKINGDAMAGE_LIGHT_SPEAK_ID;
					}
					break;
				case ResourceSystem.ShipDamageStates.Medium:
					if (fromState == ResourceSystem.ShipDamageStates.SeventyFive) {
						cond = SELF_TAKINGDAMAGE_MEDIUM_SPEAK_ID;
					}
					break;
				case ResourceSystem.ShipDamageStates.Heavy:
					if (fromState == ResourceSystem.ShipDamageStates.Medium) {
						cond = SELF_TAKINGDAMAGE_HEAVY_SPEAK_ID;
					}
					break;
			}

			if (!string.IsNullOrEmpty (cond)) {
				Narrative.WhoSpeakTypes[] speakTypes = {
					Narrative.WhoSpeakTypes.PlayerAnyVIP,
					Narrative.WhoSpeakTypes.PlayerCaptain
				};

				AssignOfficerToDisplaySpeech (speakTypes, cond);
			}
		}

		/// <summary>
		/// Damage to the player's power plant, command or drive each tries a fixed pair of
		/// candidates, both with index 0.
		/// </summary>
		void OnPlayerPowerPlantDamaged () {
			Narrative.WhoSpeakTypes[] speakTypes = {
				Narrative.WhoSpeakTypes.PlayerEngineer,
				Narrative.WhoSpeakTypes.PlayerAnyVIP
			};

			AssignOfficerToDisplaySpeech (speakTypes, SELF_POWERPLANTDAMAGE_SPEAK_ID);
		}
		void OnPlayerCommandDamaged () {
			Narrative.WhoSpeakTypes[] speakTypes = {
				Narrative.WhoSpeakTypes.PlayerCaptain,
				Narrative.WhoSpeakTypes.PlayerAnyVIP
			};

			AssignOfficerToDisplaySpeech (speakTypes, SELF_COMMANDDAMAGE_SPEAK_ID);
		}

		void OnPlayerDriveDamaged () {
			Narrative.WhoSpeakTypes[] speakTypes = {
				Narrative.WhoSpeakTypes.PlayerEngineer,
				Narrative.WhoSpeakTypes.PlayerAnyVIP
			};

			AssignOfficerToDisplaySpeech (speakTypes, SELF_DRIVEDAMAGE_SPEAK_ID);
		}

		void OnPlayerPowerStateUpdate (ResourceSystem.PowerStates fromState, ResourceSystem.PowerStates toState) {
			// Speaks only when power falls to Quarter from a state other than Sufficient, so a
			// change from Sufficient straight to Quarter stays silent.
			if (toState == ResourceSystem.PowerStates.Quarter && fromState != ResourceSystem.PowerStates.Sufficient) {
				Narrative.WhoSpeakTypes[] speakTypes = {
					Narrative.WhoSpeakTypes.PlayerEngineer,
					Narrative.WhoSpeakTypes.PlayerAnyVIP
				};

				AssignOfficerToDisplaySpeech (speakTypes, SELF_POWERLOW_SPEAK_ID);
			}
		}

		void OnPlayerAmmoStateUpdate (ResourceSystem.AmmoStates fromState, ResourceSystem.AmmoStates toState) {
			// Speaks when ammo reaches Low from any state but Depleted, so a change from Depleted
			// to Low stays silent.
			if (toState == ResourceSystem.AmmoStates.Low && fromState != ResourceSystem.AmmoStates.Depleted) {
				Narrative.WhoSpeakTypes[] speakTypes = {
					Narrative.WhoSpeakTypes.PlayerGunner,
					Narrative.WhoSpeakTypes.PlayerAnyVIP
				};

				AssignOfficerToDisplaySpeech (speakTypes, SELF_AMMOLOW_SPEAK_ID);
			}
		}

		void OnPlayerCrewStateUpdate (ResourceSystem.CrewStates fromState, ResourceSystem.CrewStates toState) {
			// Speaks when the crew reaches Half from any state but Full. Each of the three
			// candidates carries its own index, so the index array must have three entries to
			// match.
			if (toState == ResourceSystem.CrewStates.Half && fromState != ResourceSystem.CrewStates.Full) {
				Narrative.WhoSpeakTypes[] speakTypes = {
					Narrative.WhoSpeakTypes.PlayerQuartermaster,
					Narrative.WhoSpeakTypes.PlayerCaptain,
					Narrative.WhoSpeakTypes.VIP

					// index foe playerCaptian is returned -1, behave same as statndard encodunter
				};

				int[] speakerIndex = { -1, -1, 0 };
				AssignOfficerToDisplaySpeech (speakTypes, SELF_CREW_LOW_SPEAK_ID, speakerIndex);
			}
		}

		void OnPlayerFuelStateUpdate (ResourceSystem.FuelStates fromState, ResourceSystem.FuelStates toState) {
			// The fuel, material and morale handlers share one pattern: they speak on reaching Low
			// from any state but Sufficient, with the second candidate at index 0.
			if (toState == ResourceSystem.FuelStates.Low && fromState != ResourceSystem.FuelStates.Sufficient) {
				Narrative.WhoSpeakTypes[] speakTypes = {
					Narrative.WhoSpeakTypes.PlayerQuartermaster,
					Narrative.WhoSpeakTypes.VIP
				};

				int[] speakerIndex = { -1, 0 };
				AssignOfficerToDisplaySpeech (speakTypes, SELF_FUEL_LOW_SPEAK_ID, speakerIndex);
			}
		}

		void OnPlayerMaterialStateUpdate (ResourceSystem.MaterialStates fromState, ResourceSystem.MaterialStates toState) {
			if (toState == ResourceSystem.MaterialStates.Low && fromState != ResourceSystem.MaterialStates.Sufficient) {
				Narrative.WhoSpeakTypes[] speakTypes = {
					Narrative.WhoSpeakTypes.PlayerEngineer,
					Narrative.WhoSpeakTypes.VIP
				};

				int[] speakerIndex = { -1, 0 };
				AssignOfficerToDisplaySpeech (speakTypes, SELF_MATERIAL_LOW_SPEAK_ID, speakerIndex);
			}
		}

		void OnPlayerMoraleStateUpdate (ResourceSystem.MoraleStates fromState, ResourceSystem.MoraleStates toState) {
			if (toState == ResourceSystem.MoraleStates.Low && fromState != ResourceSystem.MoraleStates.Sufficient) {
				Narrative.WhoSpeakTypes[] speakTypes = {
					Narrative.WhoSpeakTypes.PlayerQuartermaster,
					Narrative.WhoSpeakTypes.VIP
				};

				int[] speakerIndex = { -1, 0 };
				AssignOfficerToDisplaySpeech (speakTypes, SELF_MORALE_LOW_SPEAK_ID, speakerIndex);
			}
		}

		void OnPlayerRetreating () {
			Narrative.WhoSpeakTypes[] speakTypes = {
				Narrative.WhoSpeakTypes.PlayerCaptain,
				Narrative.WhoSpeakTypes.VIP
			};
			int[] speakerIndex = { -1, 0 }; // playerc captain randomSpeakerIndex, VIP 0
			AssignOfficerToDisplaySpeech (speakTypes, SELF_RETREATING_SPEAK_ID, speakerIndex);
		}

		void OnPlayerSurrender () {
			// Posts the surrender to the kill feed first, whether or not an officer then speaks.
			KillFeedManager.inst.BroadcastShipSinkReasonMessage (LocalizationManager.Inst.GetLocalizedValue ("killfeed_surrender"), KillFeedManager.Side.Player);

			// The candidate array is created without values, so its single entry is the enum's
			// default value, looked up with index 0.
			Narrative.WhoSpeakTypes[] speakTypes = new Narrative.WhoSpeakTypes[1];
			int[] speakerIndex = { 0 };
			AssignOfficerToDisplaySpeech (speakTypes, SELF_SURRENDER_SPEAK_ID, speakerIndex);
		}

		/// <summary>
		/// Broken means the shield reached Depleted from any state except Off or None. Restored
		/// means it left Depleted for Low or Full. A single change can never match both, because
		/// one needs toState Depleted and the other needs Low or Full.
		/// </summary>
		void OnPlayerShieldStateUpdate (ResourceSystem.ShieldStates fromState, ResourceSystem.ShieldStates toState) {
			string cond = string.Empty;
			if (fromState != ResourceSystem.ShieldStates.Off && fromState != ResourceSystem.ShieldStates.None && toState == ResourceSystem.ShieldStates.Depleted) {
				cond = SELF_SHIELDBROKEN_SPEAK_ID;
			}
			if (fromState == ResourceSystem.ShieldStates.Depleted) {
				if (toState == ResourceSystem.ShieldStates.Low || toState == ResourceSystem.ShieldStates.Full) {
					cond = SELF_SHIELDRESTORED_SPEAK_ID;
				}
			}

			if (!string.IsNullOrEmpty (cond)) {
				Narrative.WhoSpeakTypes[] speakTypes = {
					Narrative.WhoSpeakTypes.PlayerEngineer,
					Narrative.WhoSpeakTypes.PlayerCaptain
				};

				AssignOfficerToDisplaySpeech (speakTypes, cond);
			}
		}

		/// <summary>
		/// These sinking reasons only post to the kill feed and produce no officer speech.
		/// </summary>
		void OnPlayerPoweroutage () {
			KillFeedManager.inst.BroadcastShipSinkReasonMessage (LocalizationManager.Inst.GetLocalizedValue ("killfeed_shipsink_poweroutage"), KillFeedManager.Side.Player);
		}

		/// <summary>
		/// Until the player has fired once, every hit raises the fire-weapon hint again. A hit on a
		/// StoragePart also tries the ammo-storage line, which its cooldown limits to once every 60
		/// seconds.
		/// </summary>
		void OnPlayerTakingDamage (GenericPart part) {
			if (!isPlayerFiring) {
				PersistencePanel.Inst.ContextSensitivePanel.TriggerContextSensitiveEvent (ContextSensitivePanel.ContextTypes.FireWeapon);
			}

			if (part is StoragePart) {
				OnSelfAmmoStorageTakingFire ();
			}
		}

		void OnPlayerDrivesDestroyed () {
			KillFeedManager.inst.BroadcastShipSinkReasonMessage (LocalizationManager.Inst.GetLocalizedValue ("killfeed_shipsink_drives_destroy"), KillFeedManager.Side.Player);
		}

		void OnPlayerCommandsDestroyed () {
			KillFeedManager.inst.BroadcastShipSinkReasonMessage (LocalizationManager.Inst.GetLocalizedValue ("killfeed_shipsink_commands_destroy"), KillFeedManager.Side.Player);
		}

		/// <summary>
		/// The early return needs both tests to be true, so the code goes on whenever fromState is
		/// Light or toState is Eighty. Example: both Light to Medium and None to Eighty get past
		/// it. The flag is set even when the encounter is null or its id is "", so the check is not
		/// repeated.
		/// </summary>
		void OnPlayerIntegrityCondition (ResourceSystem.ShipDamageStates fromState, ResourceSystem.ShipDamageStates toState) {
			if (fromState != ResourceSystem.ShipDamageStates.Light && toState != ResourceSystem.ShipDamageStates.Eighty) {
				return;
			}

			if (((battleConditionFlag & BattleCondition.PlayerIntegrity) == BattleCondition.None)) {
				battleConditionFlag |= BattleCondition.PlayerIntegrity;

				if (currentEncounterData != null && currentEncounterData.PlayerIntegrityConversations != "") {
					Narrative.NarrativeManager.Inst.DisplayConversation (Narrative.DialogSituationTypes.PlayerIntegrityCondition, currentEncounterData.PlayerIntegrityConversations);
				}
			}
		}

		/// <summary>
		/// Hostile skill use produces no reaction.
		/// </summary>
		void OnHostileOfficerSkill (OfficersData officer, ActiveSkillsData skillsData) {

		}

		/// <summary>
		/// The first hostile volley in a battle may start the encounter's open-fire conversation.
		/// The officer line is attempted afterwards, but while that conversation is still running,
		/// AssignOfficerToDisplaySpeech neither speaks nor queues it, though it still records the
		/// cooldown.
		/// </summary>
		void OnHostileOpeningFire () {
			Narrative.WhoSpeakTypes[] speakTypes = {
				Narrative.WhoSpeakTypes.PlayerNavigator,
				Narrative.WhoSpeakTypes.VIP,
				Narrative.WhoSpeakTypes.VIP
			};
			// VIP appears twice, with index 1 before index 0, so the second VIP is tried before
			// the first. The navigator's -1 is passed to GetSpeakerOfficer unchanged.
			int[] speakerIndex = { -1, 1, 0 };
			if ((battleConditionFlag & BattleCondition.HostileOpenFire) == BattleCondition.None) {
				battleConditionFlag |= BattleCondition.HostileOpenFire;
				if (currentEncounterData != null && currentEncounterData.HostileOpenFireConversations != "") {
					Narrative.NarrativeManager.Inst.DisplayConversation (Narrative.DialogSituationTypes.HostileOpenFireCondition, currentEncounterData.HostileOpenFireConversations);
				}
			}
			AssignOfficerToDisplaySpeech (speakTypes, HOSTILE_OPENINGFIRE_SPEAK_ID, speakerIndex);
		}

		/// <summary>
		/// Both hostile storage handlers build two candidates left at the enum's default value and
		/// try them with index 1, then index 0.
		/// </summary>
		void OnHostileAmmoStorageDestroy (GenericPart part) {
			if (part is StoragePart) {
				Narrative.WhoSpeakTypes[] speakTypes = new Narrative.WhoSpeakTypes[2];
				int[] speakerIndex = { 1, 0 };
				AssignOfficerToDisplaySpeech (speakTypes, HOSTILE_AMMO_DESTROY_SPEAK_ID, speakerIndex);
			}
		}

		void OnHostileAmmoStorageTakingFire () {
			Narrative.WhoSpeakTypes[] speakTypes = new Narrative.WhoSpeakTypes[2];
			int[] speakerIndex = { 1, 0 };
			AssignOfficerToDisplaySpeech (speakTypes, HOSTILE_TAKINGDAMAGE_AMMO_SPEAK_ID, speakerIndex);
		}

		/// <summary>
		/// Reached only through OnPlayerTakingDamage, when the part that was hit is a StoragePart.
		/// </summary>
		void OnSelfAmmoStorageTakingFire () {
			Narrative.WhoSpeakTypes[] speakTypes = {
				Narrative.WhoSpeakTypes.PlayerGunner,
				Narrative.WhoSpeakTypes.VIP,
				Narrative.WhoSpeakTypes.VIP
			};
			int[] speakerIndex = { -1, 1, 0 };
			AssignOfficerToDisplaySpeech (speakTypes, SELF_TAKINGDAMAGE_AMMO_SPEAK_ID, speakerIndex);
		}

		void OnSelfAmmoStorageDestroy (GenericPart part) {
			if (part is StoragePart) {
				Narrative.WhoSpeakTypes[] speakTypes = {
					Narrative.WhoSpeakTypes.PlayerGunner,
					Narrative.WhoSpeakTypes.VIP,
					Narrative.WhoSpeakTypes.VIP
				};
				int[] speakerIndex = { -1, 1, 0 };
				AssignOfficerToDisplaySpeech (speakTypes, SELF_AMMO_DAMAGE_SPEAK_ID, speakerIndex);
			}
		}

		/// <summary>
		/// Follows the same escalation pattern as the player version, except that Medium is reached
		/// from Light rather than from SeventyFive.
		/// </summary>
		void OnHostileShipDamageStateUpdate (ResourceSystem.ShipDamageStates fromState, ResourceSystem.ShipDamageStates toState) {
			string cond = string.Empty;
			switch (toState) {
				case ResourceSystem.ShipDamageStates.Light:
					if (fromState == ResourceSystem.ShipDamageStates.None) {
						cond = HOSTILE_TAKINGDAMAGE_LIGHT_SPEAK_ID;
					}
					break;
				case ResourceSystem.ShipDamageStates.Medium:
					if (fromState == ResourceSystem.ShipDamageStates.Light) {
						cond = HOSTILE_TAKINGDAMAGE_MEDIUM_SPEAK_ID;
					}
					break;
				case ResourceSystem.ShipDamageStates.Heavy:
					if (fromState == ResourceSystem.ShipDamageStates.Medium) {
						cond = HOSTILE_TAKINGDAMAGE_HEAVY_SPEAK_ID;
					}
					break;
			}

			if (!string.IsNullOrEmpty (cond)) {
				Narrative.WhoSpeakTypes[] speakTypes = {
					Narrative.WhoSpeakTypes.PlayerNavigator,
					Narrative.WhoSpeakTypes.VIP,
					Narrative.WhoSpeakTypes.VIP
				};
				int[] speakerIndex = { -1, 1, 0 };

				AssignOfficerToDisplaySpeech (speakTypes, cond, speakerIndex);
			}
		}

		/// <summary>
		/// Hostile system damage is reported by the player's navigator first, then by the VIP at
		/// index 1.
		/// </summary>
		void OnHostilePowerPlantDamaged () {
			Narrative.WhoSpeakTypes[] speakTypes = {
				Narrative.WhoSpeakTypes.PlayerNavigator,
				Narrative.WhoSpeakTypes.VIP
			};
			int[] speakerIndex = { -1, 1 };

			AssignOfficerToDisplaySpeech (speakTypes, HOSTILE_POWERPLANTDAMAGE_SPEAK_ID, speakerIndex);
		}
		void OnHostileCommandDamaged () {
			Narrative.WhoSpeakTypes[] speakTypes = {
				Narrative.WhoSpeakTypes.PlayerNavigator,
				Narrative.WhoSpeakTypes.VIP
			};
			int[] speakerIndex = { -1, 1 };

			AssignOfficerToDisplaySpeech (speakTypes, HOSTILE_COMMANDDAMAGE_SPEAK_ID, speakerIndex);
		}

		void OnHostileDriveDamaged () {
			Narrative.WhoSpeakTypes[] speakTypes = {
				Narrative.WhoSpeakTypes.PlayerNavigator,
				Narrative.WhoSpeakTypes.VIP
			};
			int[] speakerIndex = { -1, 1 };

			AssignOfficerToDisplaySpeech (speakTypes, HOSTILE_DRIVEDAMAGE_SPEAK_ID, speakerIndex);
		}

		/// <summary>
		/// Hostile resource-state changes are subscribed to but produce no reaction.
		/// </summary>
		void OnHostilePowerStateUpdate (ResourceSystem.PowerStates fromState, ResourceSystem.PowerStates toState) { }
		void OnHostileAmmoStateUpdate (ResourceSystem.AmmoStates fromState, ResourceSystem.AmmoStates toState) { }
		void OnHostileCrewStateUpdate (ResourceSystem.CrewStates fromState, ResourceSystem.CrewStates toState) { }
		void OnHostileFuelStateUpdate (ResourceSystem.FuelStates fromState, ResourceSystem.FuelStates toState) { }
		void OnHostileMaterialStateUpdate (ResourceSystem.MaterialStates fromState, ResourceSystem.MaterialStates toState) { }
		void OnHostileMoraleStateUpdate (ResourceSystem.MoraleStates fromState, ResourceSystem.MoraleStates toState) { }

		void OnHostileRetreating () {
			Narrative.WhoSpeakTypes[] speakTypes = {
				Narrative.WhoSpeakTypes.EnemyCaptain
			};
			// Adds a number from UnityEngine.Random.Range(1, 5) to the id; the integer upper bound
			// is exclusive, so the result is 1 to 4, for example "onselfretreating3". The id keeps
			// its "onself" prefix, so a failed attempt goes to the self queue, and each numbered
			// variant has its own cooldown.
			AssignOfficerToDisplaySpeech (speakTypes, SELF_RETREATING_SPEAK_ID + UnityEngine.Random.Range (1, 5));
		}

		/// <summary>
		/// Reuses the self surrender id. The enemy VIP is tried first with index 0, then the enemy
		/// captain with -1.
		/// </summary>
		void OnHostileSurrender () {
			KillFeedManager.inst.BroadcastShipSinkReasonMessage (LocalizationManager.Inst.GetLocalizedValue ("killfeed_surrender"), KillFeedManager.Side.Enemy);

			Narrative.WhoSpeakTypes[] speakTypes = {
				Narrative.WhoSpeakTypes.EnemyVIP,
				Narrative.WhoSpeakTypes.EnemyCaptain
			};
			int[] speakerIndex = { 0, -1 };
			AssignOfficerToDisplaySpeech (speakTypes, SELF_SURRENDER_SPEAK_ID, speakerIndex);
		}

		/// <summary>
		/// Unlike the player version, a change from None to Depleted also counts as broken here.
		/// </summary>
		void OnHostileShieldStateUpdate (ResourceSystem.ShieldStates fromState, ResourceSystem.ShieldStates toState) {
			string cond = string.Empty;
			if (fromState != ResourceSystem.ShieldStates.Off && toState == ResourceSystem.ShieldStates.Depleted) {
				cond = HOSTILE_SHIELDBROKEN_SPEAK_ID;
			}
			if (fromState == ResourceSystem.ShieldStates.Depleted) {
				if (toState == ResourceSystem.ShieldStates.Low || toState == ResourceSystem.ShieldStates.Full) {
					cond = HOSTILE_SHIELDRESTORED_SPEAK_ID;
				}
			}

			if (!string.IsNullOrEmpty (cond)) {
				Narrative.WhoSpeakTypes[] speakTypes = {
					Narrative.WhoSpeakTypes.PlayerNavigator,
					Narrative.WhoSpeakTypes.VIP
				};

				int[] speakerIndex = { -1, 1 };

				AssignOfficerToDisplaySpeech (speakTypes, cond, speakerIndex);
			}
		}

		/// <summary>
		/// Ramming by either side tries the player captain first and then the VIP at index 0; only
		/// the speech id differs between the two handlers.
		/// </summary>
		void OnPlayerRammingCollision () {
			Narrative.WhoSpeakTypes[] speakTypes = {
				Narrative.WhoSpeakTypes.PlayerCaptain,
				Narrative.WhoSpeakTypes.VIP
			};
			int[] speakerIndex = { -1, 0 }; // casptain remain -1 and vip is 0
			AssignOfficerToDisplaySpeech (speakTypes, SELF_RAMMING_SPEAK_ID, speakerIndex);
		}

		void OnHostileRammingCollision () {
			Narrative.WhoSpeakTypes[] speakTypes = {
				Narrative.WhoSpeakTypes.PlayerCaptain,
				Narrative.WhoSpeakTypes.VIP
			};
			int[] speakerIndex = { -1, 0 }; // casptain remain -1 and vip is 0
			AssignOfficerToDisplaySpeech (speakTypes, HOSTILE_RAMMING_SPEAK_ID, speakerIndex);
		}

		void OnHostilePoweroutage () {
			KillFeedManager.inst.BroadcastShipSinkReasonMessage (LocalizationManager.Inst.GetLocalizedValue ("killfeed_shipsink_poweroutage"), KillFeedManager.Side.Enemy);
		}

		void OnHostileDrivesDestroyed () {
			KillFeedManager.inst.BroadcastShipSinkReasonMessage (LocalizationManager.Inst.GetLocalizedValue ("killfeed_shipsink_drives_destroy"), KillFeedManager.Side.Enemy);
		}

		void OnHostileCommandsDestroyed () {
			KillFeedManager.inst.BroadcastShipSinkReasonMessage (LocalizationManager.Inst.GetLocalizedValue ("killfeed_shipsink_commands_destroy"), KillFeedManager.Side.Enemy);
		}

		/// <summary>
		/// Goes on when fromState is Eighty or toState is SeventyFive, because returning needs both
		/// tests to be true. The hostile integrity conversation then plays at most once per
		/// InitBattleCondition.
		/// </summary>
		void OnHostileIntegrityCondition (ResourceSystem.ShipDamageStates fromState, ResourceSystem.ShipDamageStates toState) {
			if (fromState != ResourceSystem.ShipDamageStates.Eighty && toState != ResourceSystem.ShipDamageStates.SeventyFive) {
				return;
			}

			if (((battleConditionFlag & BattleCondition.HostileIntegrity) == BattleCondition.None)) {
				battleConditionFlag |= BattleCondition.HostileIntegrity;

				if (currentEncounterData != null && currentEncounterData.HostileIntegrityConversations != "") {
					Narrative.NarrativeManager.Inst.DisplayConversation (Narrative.DialogSituationTypes.HostileIntegrityCondition, currentEncounterData.HostileIntegrityConversations);
				}
			}
		}

		/// <summary>
		/// Public and not guarded by a flag, so every call shows the lose conversation again if the
		/// encounter has one.
		/// </summary>
		public void OnHostileLose () {
			if (currentEncounterData != null && currentEncounterData.HostileLoseConversations != "") {
				Narrative.NarrativeManager.Inst.DisplayConversation (Narrative.DialogSituationTypes.HostileLoseCondition, currentEncounterData.HostileLoseConversations);
			}
		}
		void DisplaySkillAction (OfficersData officer, string skillSpeech) {
			DisplayBattleImmersiveDialogue (officer, skillSpeech);
		}

		/// <summary>
		/// Per-id cooldown: an accepted call records the current time, and any repeat within 60
		/// seconds returns silently. Example: a speech accepted at t=0 s is ignored again at t=45
		/// s, since 45 &lt; 60, and accepted at t=61 s. The time is recorded before display is
		/// attempted, so a speech that is queued, or dropped because a conversation is running,
		/// still starts the cooldown.
		/// </summary>
		void AssignOfficerToDisplaySpeech (Narrative.WhoSpeakTypes[] whoSpeaks, string speechId, int[] speakerIndex = null) {
			// check for cool down id
			DateTime currentTIme = DateTime.Now;
			if (situationTimeStamp.ContainsKey (speechId)) {
				TimeSpan deltaTime = currentTIme - situationTimeStamp[speechId];
				if (deltaTime.TotalSeconds < SITUATION_COOLDOWN_TIME) {
					return;
				}
			}
			situationTimeStamp[speechId] = currentTIme;

			// Display speech
			bool sucessCheck = false;
			// Display is attempted only while no narrative conversation is running; otherwise the
			// speech is neither shown nor queued.
			if (Narrative.NarrativeManager.Inst.IsConversationDone ()) {
				int i = 0;
				do {
					sucessCheck = TryOfficerDisplaySpeak (whoSpeaks[i], speechId, speakerIndex == null ? 0 : speakerIndex[i]);
					i++;
					if (sucessCheck) {
						break;
					}
				} while (i < whoSpeaks.Length);
			} else {
				return;
			}
			// fail to display assign queue
			if (!sucessCheck) {
				// The stored arrays are the caller's own references, not copies; each handler
				// builds new arrays on every call.
				SituationSpeech situationSpeech = new SituationSpeech () {
					whoSpeaks = whoSpeaks,
					speechId = speechId,
					speakerIndex = speakerIndex
				};
				// The queue is chosen by the id's prefix, not by which ship raised the event.
				if (speechId.StartsWith ("onself")) {
					queueSelfSpeech.Enqueue (situationSpeech);

				} else {
					queueHostileSpeech.Enqueue (situationSpeech);
				}
			}
		}

		/// <summary>
		/// Returns true only when the officer exists and their bubble is idle. A busy bubble is
		/// recorded so UpdateSpeechQueue can notice when it frees up, while a missing officer
		/// records nothing. Every officer's bubble is looked up on the player side by Name +
		/// Surname.
		/// </summary>
		bool TryOfficerDisplaySpeak (Narrative.WhoSpeakTypes whoSpeaks, string speechId, int index = 0) {
			OfficersData officer = Narrative.NarrativeManager.Inst.GetSpeakerOfficer (whoSpeaks, index);

			if (officer != null) {
				// check speech type
				SpeechBubbleComponent comp = MessageSystem.GetInstance ().GetSpeechBubbleMessage (MessageSystem.EMessageSpeakerSide.Player, officer.Name + officer.Surname);
				if (comp.GetState () == SpeechBubbleComponent.ESpeechBubbleState.None) {
					// Display Speech
					DisplayBattleImmersiveDialogue (officer, speechId);

					return true;
				} else {
					if (!busySpeechBubble.Contains (comp)) {
						busySpeechBubble.Add (comp);
					}
				}
			}

			return false;
		}

		/// <summary>
		/// The bubble key Name + Surname must match the key that TryOfficerDisplaySpeak checked, or
		/// the idle check and the shown bubble would be different bubbles. GetRandomSpeechLocID
		/// picks the localized line from the officer's speaker id and the speech id, and the
		/// dialogue holds only this one entry.
		/// </summary>
		void DisplayBattleImmersiveDialogue (OfficersData officer, string speechId) {
			Narrative.Dialogues.Dialog d = new Narrative.Dialogues.Dialog () {
				Id = "0",
				WhoSpeakType = Narrative.WhoSpeakTypes.OfficerID,
				SpeakerName = officer.Name,
				SpeakerFullName = officer.Fullname,
				SpeechBubbleKey = officer.Name + officer.Surname,
				SpeechLocID = Narrative.NarrativeManager.Inst.GetRandomSpeechLocID (officer.Speakerid, speechId),
				Color = "#ffffff"
			};

			Narrative.NarrativeManager.Inst.DisplayBattleImmersiveDialogues (new Narrative.Dialogues (Narrative.DialogueTypes.Immersive, new List<Narrative.Dialogues.Dialog>() { d }));
		}
	}

}
