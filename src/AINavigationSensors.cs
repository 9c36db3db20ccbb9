/*
 * Runs the directional obstacle sensors for one airship and keeps its navigation data in step with
 * what they find. Public entry routines pick which sensors to cast from acceleration,
 * port/starboard steering, battle state and whether the ship is on its normal route. Each sensor
 * raycasts or box-casts into its own hit array on navData, filters hits through
 * AINavHelper.IsTargetAnObstacle, then adds or updates the object in the detection dictionary
 * under that sensor's side and clears the array. Other public methods sweep fans of rays to pick a
 * free direction or to test for contact, and some of them share the static pos and objHits
 * buffers.
 */
using System.Collections.Generic;
using UnityEngine;

public class AINavigationSensors
{
	/// <summary>
	/// Step budget for the free-direction search once CantFindFreeDir is set, replacing the default
	/// budget of 14 angle steps.
	/// </summary>
	const int orbitVertexCount = 24;
	/// <summary>
	/// Angle step in degrees for every fan sweep here and for snapping the angle to an object of
	/// interest.
	/// </summary>
	const int checkEveryAngleInterval = 15;
	/// <summary>
	/// Chooses sensors from current acceleration and steering, so a ship only casts toward where it
	/// is moving; in battle the front sensor and both side boxes run regardless of motion.
	/// </summary>
	public static void RayCheckUsingAccelDraw(Airship airShip)
	{
		// The debug kill switch and DisableSensors both return before any detection flag or
		// dictionary entry is touched, so the previous results stay as they were.
		if (AINavManager.Inst.DebugStopAINavDrawCalls)
			return;
		if (airShip.navData.DisableSensors)
			return;
		// With the player debug option on, the player ship runs every sensor and skips the motion
		// thresholds below.
		if (airShip.navData.IsPlayer && AINavManager.Inst.DebugDrawAllPlayer)
		{
			DrawAllSensors(airShip);
			airShip.NavData.CheckDictClear();
			airShip.navData.CheckAllSensorsBoolClear();
			return;
		}

		// The motion-gated set runs only on the normal route; off it,
		// ReCheckAllSensorsClearByDrawCalls decides instead.
		if (airShip.NavData.IsBackToNormalRoutine)
		{
			// Example: acceleration 0.7 with steering 0.0 runs the front sensor (0.7 > 0.01) and
			// the front-port diagonal (0.7 > 0.5 and 0.0 < 0.5), and no side box.
			if (airShip.MovementSystem.GetCurrentAcceleration() > .01f || airShip.NavData.IsInBattle)
				DrawFrontConditioned(airShip);

			if (airShip.MovementSystem.GetCurrentPortStarboard() > 0.5f || airShip.navData.IsInBattle)
				DrawStarboardBoxRay(airShip);
			if (airShip.MovementSystem.GetCurrentPortStarboard() < -0.5f || airShip.navData.IsInBattle)
				DrawPortBoxRay(airShip);

			// The front-starboard diagonal needs both strong forward acceleration and steering
			// above 0.5.
			if (airShip.MovementSystem.GetCurrentAcceleration() > 0.5f && airShip.MovementSystem.GetCurrentPortStarboard() > 0.5f)
				DrawFrontStarboardRay(airShip);
			if (airShip.MovementSystem.GetCurrentAcceleration() > 0.5f && airShip.MovementSystem.GetCurrentPortStarboard() < 0.5f)
				DrawFrontPortRay(airShip);

			// The straight back ray needs a firm reverse below -0.5; DrawBackRay can still return
			// early for non-player ships.
			if (airShip.MovementSystem.GetCurrentAcceleration() < -.5f)
				DrawBackRay(airShip);
			// Example: acceleration 0.2 with steering 0.8 runs the starboard box and this
			// back-starboard diagonal, since 0.2 < 0.5 and 0.8 > 0.5.
			if (airShip.MovementSystem.GetCurrentAcceleration() < 0.5f && airShip.MovementSystem.GetCurrentPortStarboard() > 0.5f)
				DrawBackStarboardRay(airShip);

			if (airShip.MovementSystem.GetCurrentAcceleration() < 0.5f && airShip.MovementSystem.GetCurrentPortStarboard() < 0.5f)
				DrawBackPortRay(airShip);

			// Dictionary and sensor-flag housekeeping runs only after every chosen sensor has
			// updated its flag.
			airShip.NavData.CheckDictClear();
			airShip.NavData.CheckAllSensorsBoolClear();
		}
		else
		{
			// Off the normal route the wider re-check runs, and its side sensors use doubled
			// ranges.
			ReCheckAllSensorsClearByDrawCalls(airShip);
		}
	}
	/// <summary>
	/// Runs all eight sensors with no motion gating, then does the same housekeeping as the other
	/// entry routines.
	/// </summary>
	public static void DrawAllSensors(Airship airShip)
	{
		if (AINavManager.Inst.DebugStopAINavDrawCalls)
			return;
		if (airShip.navData.DisableSensors)
			return;
		// override for player
		DrawFrontConditioned(airShip, true);
		DrawStarboardBoxRay(airShip);
		DrawPortBoxRay(airShip);

		DrawFrontStarboardRay(airShip);
		DrawFrontPortRay(airShip);

		DrawBackRay(airShip);
		DrawBackStarboardRay(airShip);
		DrawBackPortRay(airShip);

		airShip.NavData.CheckDictClear();
		airShip.NavData.CheckAllSensorsBoolClear();
	}
	/// <summary>
	/// Wider sensor pass used off the normal route: both front diagonals always run, side boxes are
	/// gated at 0.2 steering, and rear sensors run only in battle.
	/// </summary>
	public static void ReCheckAllSensorsClearByDrawCalls(Airship airShip)
	{
		if (AINavManager.Inst.DebugStopAINavDrawCalls)
			return;
		if (airShip.navData.DisableSensors)
			return;
		// Same player debug shortcut as the other entry routines.
		if (airShip.navData.IsPlayer && AINavManager.Inst.DebugDrawAllPlayer)
		{
			DrawAllSensors(airShip);
			airShip.NavData.CheckDictClear();
			airShip.navData.CheckAllSensorsBoolClear();
			return;
		}
		// Forward acceleration above 0.2 is needed here, a higher bar than the 0.01 used on the
		// normal route.
		if (airShip.MovementSystem.GetCurrentAcceleration() > .2f)
		{
			DrawFrontConditioned(airShip);
		}
		if (airShip.MovementSystem.GetCurrentPortStarboard() > 0.2f)
		{
			DrawStarboardBoxRay(airShip);
		}

		// Example: steering 0.0 runs only the port box, because 0.0 < 0.2 while the starboard box
		// needs steering above 0.2.
		if (airShip.MovementSystem.GetCurrentPortStarboard() < .2f)
		{
			DrawPortBoxRay(airShip);
		}

		DrawFrontStarboardRay(airShip);
		DrawFrontPortRay(airShip);

		// Rear coverage is only added in battle; the straight back ray also needs acceleration
		// below 0.5.
		if (airShip.NavData.IsInBattle)
		{
			if (airShip.MovementSystem.GetCurrentAcceleration() < .5f)
			{
				DrawBackRay(airShip);
			}
			DrawBackStarboardRay(airShip);
			DrawBackPortRay(airShip);
		}
		airShip.NavData.CheckDictClear();
		airShip.navData.CheckAllSensorsBoolClear();
	}
	/// <summary>
	/// Front sensor plus side boxes, with side gating that depends on battle state; off the normal
	/// route it defers to the re-check.
	/// </summary>
	public static void DrawFrontAndSide(Airship airShip)
	{
		if (AINavManager.Inst.DebugStopAINavDrawCalls)
			return;
		if (airShip.navData.DisableSensors)
			return;
		if (airShip.navData.IsPlayer && AINavManager.Inst.DebugDrawAllPlayer)
		{
			DrawAllSensors(airShip);
			airShip.NavData.CheckDictClear();
			airShip.navData.CheckAllSensorsBoolClear();
			return;
		}
		if (airShip.navData.IsBackToNormalRoutine)
		{
			DrawFrontConditioned(airShip);
			if (!airShip.navData.IsInBattle)
			{
				// Outside battle a side box only runs at full steering lock, 1 or -1.
				if (airShip.MovementSystem.GetCurrentPortStarboard() >= 1f)
					DrawStarboardBoxRay(airShip);
				if (airShip.MovementSystem.GetCurrentPortStarboard() <= -1f)
					DrawPortBoxRay(airShip);
			}
			else // sides become more aggressive when in battle
			{
				// In battle the side thresholds are lower; at steering exactly 0.5 neither side
				// box runs, since both comparisons are strict.
				if (airShip.MovementSystem.GetCurrentPortStarboard() > 0.5f)
					DrawStarboardBoxRay(airShip);
				if (airShip.MovementSystem.GetCurrentPortStarboard() < 0.5f)
					DrawPortBoxRay(airShip);
			}
			airShip.NavData.CheckDictClear();
			airShip.NavData.CheckAllSensorsBoolClear();
		}
		else
		{
			ReCheckAllSensorsClearByDrawCalls(airShip);
		}
	}
	/// <summary>
	/// Front sensor and both front diagonals every call; both side boxes only when steering passes
	/// 0.2.
	/// </summary>
	public static void DrawFrontAndSideUnconditioned(Airship airShip)
	{
		if (AINavManager.Inst.DebugStopAINavDrawCalls)
			return;
		if (airShip.navData.DisableSensors)
			return;
		if (airShip.navData.IsBackToNormalRoutine)
		{
			DrawFrontConditioned(airShip);
			DrawFrontStarboardRay(airShip);
			DrawFrontPortRay(airShip);
			// The housekeeping calls sit inside this branch, so they only run when the side boxes
			// ran too.
			if (airShip.MovementSystem.GetCurrentPortStarboard() > .2f)
			{
				DrawStarboardBoxRay(airShip);
				DrawPortBoxRay(airShip);
				airShip.NavData.CheckDictClear();
				airShip.navData.CheckAllSensorsBoolClear();
			}
		}
		else
		{
			ReCheckAllSensorsClearByDrawCalls(airShip);
		}
	}
	/// <summary>
	/// Runs only the rear sensors, using the same acceleration and steering thresholds as
	/// RayCheckUsingAccelDraw. It has none of the debug or DisableSensors guards and makes no
	/// housekeeping calls.
	/// </summary>
	public static void DrawBackUsingAccel(Airship airShip)
	{
		if (airShip.MovementSystem.GetCurrentAcceleration() < -.5f)
			DrawBackRay(airShip);
		if (airShip.MovementSystem.GetCurrentAcceleration() < 0.5f && airShip.MovementSystem.GetCurrentPortStarboard() > 0.5f)
			DrawBackStarboardRay(airShip);

		if (airShip.MovementSystem.GetCurrentAcceleration() < 0.5f && airShip.MovementSystem.GetCurrentPortStarboard() < 0.5f)
			DrawBackPortRay(airShip);
	}
	/// <summary>
	/// Front-focused pass on the normal route: the front sensor and both front diagonals always
	/// run, and the other sensors use near-zero thresholds of 0.01.
	/// </summary>
	public static void FrontCheckDrawAllWithAccelSideCheck(Airship airShip)
	{
		if (AINavManager.Inst.DebugStopAINavDrawCalls)
			return;
		if (airShip.navData.DisableSensors)
			return;
		if (airShip.navData.IsPlayer && AINavManager.Inst.DebugDrawAllPlayer)
		{
			DrawAllSensors(airShip);
			airShip.NavData.CheckDictClear();
			airShip.navData.CheckAllSensorsBoolClear();
			return;
		}

		if (airShip.NavData.IsBackToNormalRoutine)
		{
			// Both motion values are read once and reused for all the threshold checks below.
			var currentAcceleration = airShip.MovementSystem.GetCurrentAcceleration();
			var currentPortStarboard = airShip.MovementSystem.GetCurrentPortStarboard();
			// In battle the front sensor is forced into its box-cast mode.
			if (airShip.navData.IsInBattle)
			{
				DrawFrontConditioned(airShip, true);
			}
			else
			{
				DrawFrontConditioned(airShip);
			}
			DrawFrontStarboardRay(airShip);
			DrawFrontPortRay(airShip);

			// Any steering beyond 0.01 opens the matching side box, and in battle both side boxes
			// run.
			if (currentPortStarboard > 0.01f || airShip.navData.IsInBattle)
				DrawStarboardBoxRay(airShip);

			if (currentPortStarboard < -0.01f || airShip.navData.IsInBattle)
				DrawPortBoxRay(airShip);

			// Example: acceleration -0.2 with steering -0.3 runs the back ray (-0.2 < -0.01) and
			// the back-port diagonal (-0.2 < 0.01 and -0.3 < 0.01), but not back-starboard.
			if (currentAcceleration < -.01f)
				DrawBackRay(airShip);
			if (currentAcceleration < 0.01f && currentPortStarboard > 0.01f)
				DrawBackStarboardRay(airShip);

			if (currentAcceleration < 0.01f && currentPortStarboard < 0.01f)
				DrawBackPortRay(airShip);

			airShip.NavData.CheckDictClear();
			airShip.navData.CheckAllSensorsBoolClear();
		}
		else
		{
			ReCheckAllSensorsClearByDrawCalls(airShip);
		}
	}

	/// <summary>
	/// Bow sensor. It casts from one ship length ahead of the centre along the forward axis, for
	/// GetFrontMaxDis, into navData.frontHits.
	/// </summary>
	static void DrawFrontConditioned(Airship airShip, bool overrideDraw = false)
	{
		var isPlayer = airShip.NavData.IsPlayer;
		// The flag is cleared first, so it ends true only if this call finds an obstacle.
		airShip.navData.FrontDetected = false;

		var direction = airShip.transform.forward;
		var hitCount = 0;
		var startPos = airShip.transform.position + (airShip.transform.forward * airShip.GetShipLength());
		// A thin ray is the normal-route default. If the ship is also in battle, the box cast
		// below runs as well and overwrites hitCount and frontHits.
		if (airShip.navData.IsBackToNormalRoutine && !overrideDraw)
		{
			hitCount = Physics.RaycastNonAlloc(startPos, direction, airShip.navData.frontHits, airShip.NavData.GetFrontMaxDis(), AINavManager.Inst.GetLayerMask(isPlayer));
			Debug.DrawRay(startPos, direction * airShip.NavData.GetFrontMaxDis(), new Color(.74f, 1, .43f));
		}
		// A box cast, half-extents GetForwardBoxSize()/2, is used off the normal route, when
		// overridden, or in battle. The debug colour differs between off-route and on-route.
		if (!airShip.navData.IsBackToNormalRoutine || overrideDraw || airShip.navData.IsInBattle)
		{
			hitCount = Physics.BoxCastNonAlloc(startPos, airShip.NavData.GetForwardBoxSize() / 2, direction, airShip.navData.frontHits, airShip.transform.rotation, airShip.NavData.GetFrontMaxDis(), AINavManager.Inst.GetLayerMask(isPlayer));
			if (!airShip.navData.IsBackToNormalRoutine)
			{
				Debug.DrawRay(startPos, direction * airShip.NavData.GetFrontMaxDis(), new Color(1, 0, 0.15f));
			}
			else
			{
				Debug.DrawRay(startPos, direction * airShip.NavData.GetFrontMaxDis(), new Color(0.04f, 0.44f, 1f));
			}
		}
		// Runs before the new hits are merged, as every sensor here does.
		airShip.navData.CheckRemoveObjectOnOutOfRange();
		if (hitCount > 0)
		{
			pos[0] = startPos;
			// The loop walks the whole array and stops at the first entry with a null transform.
			// This depends on the array being cleared at the end of each call, so old hits are not
			// read as new ones.
			for (int i = 0; i < airShip.navData.frontHits.Length; i++)
			{
				if (airShip.navData.frontHits[i].transform == null) break;
				pos[1] = airShip.navData.frontHits[i].point;
				// Only hits that IsTargetAnObstacle accepts count. Its out flag is passed on as
				// the projectile marker.
				if (AINavHelper.IsTargetAnObstacle(airShip.NavData.GetFrontMaxDis(), airShip, airShip.navData.frontHits[i].transform.gameObject, isPlayer, AvoidingOrientationType.Bow, pos, out var projectileData))
				{
					airShip.navData.FrontDetected = true;

					// A new object is added under the Bow side. A known object only changes if it
					// was last recorded under a different side.
					if (airShip.NavData.NotContainInDict(airShip.navData.frontHits[i].transform.gameObject))
					{
						AddObjToList(airShip, airShip.navData.frontHits[i].transform.gameObject, projectileData, AvoidingOrientationType.Bow);
					}
					else
					{
						UpdateObjectDetectionData(airShip, airShip.navData.frontHits[i].transform.gameObject, projectileData, AvoidingOrientationType.Bow);
					}
				}
			}

			// objToRemove is the shared static list handed over after every sensor sweep.
			AINavHelper.RemoveFlaggedObjectFromList(airShip, objToRemove);
		}
		else
		{
			// With no hits at all, every entry recorded under this side is cleared from the
			// dictionary.
			airShip.NavData.ClearObjectFromDictViaSide(AvoidingOrientationType.Bow);
		}

		// Vector3.zero marks "not yet set", so previousBlockedPos keeps the first place the ship
		// was found blocked until something else resets it.
		if (airShip.NavData.FrontDetected && airShip.NavData.previousBlockedPos == Vector3.zero)
		{
			airShip.NavData.previousBlockedPos = airShip.transform.position;
		}
		// Resets the hit array so the null-transform stop in the next call's loop works.
		System.Array.Clear(airShip.navData.frontHits, 0, airShip.navData.frontHits.Length);
	}
	/// <summary>
	/// Front-port diagonal at -45° yaw. The ray starts one ship width out along that diagonal and
	/// reaches GetSideMaxDis.
	/// </summary>
	static void DrawFrontPortRay(Airship airShip)
	{
		var isPlayer = airShip.NavData.IsPlayer;
		airShip.navData.Front_PortDetected = false;
		var direction = Quaternion.Euler(0f, -45, 0f) * airShip.transform.forward;
		var startPos = airShip.transform.position + direction * (airShip.GetShipWidth());
		var hitCount = 0;
		var maxDis = airShip.NavData.GetSideMaxDis();
		// Off the normal route the reach doubles, for example a side distance of 20 becomes 40.
		if (!airShip.navData.IsBackToNormalRoutine)
		{
			maxDis *= 2f;
		}
		// Outside battle this is a thin ray from the offset start. In battle it is a box cast,
		// half-extents GetSideBoxSize()/2, from the ship centre instead.
		if (!airShip.navData.IsInBattle)
		{
			hitCount = Physics.RaycastNonAlloc(startPos, direction, airShip.navData.frontPortHits, maxDis, AINavManager.Inst.GetLayerMask(isPlayer));
		}
		else
		{
			hitCount = Physics.BoxCastNonAlloc(airShip.transform.position, airShip.NavData.GetSideBoxSize() / 2, direction, airShip.navData.frontPortHits, airShip.transform.rotation, maxDis, AINavManager.Inst.GetLayerMask(airShip.navData.IsPlayer));
		}
		Debug.DrawRay(startPos, direction * maxDis, new Color(.35f, .99f, 1));
		airShip.navData.CheckRemoveObjectOnOutOfRange();
		if (hitCount > 0)
		{
			pos[0] = startPos;
			for (int i = 0; i < airShip.navData.frontPortHits.Length; i++)
			{
				if (airShip.navData.frontPortHits[i].transform == null) break;
				pos[1] = airShip.navData.frontPortHits[i].point;
				// The obstacle test gets the base side distance, not the doubled maxDis.
				if (AINavHelper.IsTargetAnObstacle(airShip.NavData.GetSideMaxDis(), airShip, airShip.navData.frontPortHits[i].transform.gameObject, isPlayer, AvoidingOrientationType.Bow_Port, pos, out var projectileData))
				{
					airShip.navData.Front_PortDetected = true;
					if (airShip.NavData.NotContainInDict(airShip.navData.frontPortHits[i].transform.gameObject))
					{
						AddObjToList(airShip, airShip.navData.frontPortHits[i].transform.gameObject, projectileData, AvoidingOrientationType.Bow_Port);
					}
					else
					{
						UpdateObjectDetectionData(airShip, airShip.navData.frontPortHits[i].transform.gameObject, projectileData, AvoidingOrientationType.Bow_Port);
					}
				}
			}

			AINavHelper.RemoveFlaggedObjectFromList(airShip, objToRemove);
		}
		else
		{
			airShip.NavData.ClearObjectFromDictViaSide(AvoidingOrientationType.Bow_Port);
		}
		if (airShip.NavData.Front_PortDetected && airShip.NavData.previousBlockedPos == Vector3.zero)
		{
			airShip.NavData.previousBlockedPos = airShip.transform.position;
		}

		System.Array.Clear(airShip.navData.frontPortHits, 0, airShip.navData.frontPortHits.Length);
	}
	/// <summary>
	/// Mirror of the front-port sensor at +45°. It fills frontStarboardHits and records under
	/// Bow_Starboard.
	/// </summary>
	static void DrawFrontStarboardRay(Airship airShip)
	{
		var isPlayer = airShip.NavData.IsPlayer;
		airShip.navData.Front_StarboardDetected = false;
		var direction = Quaternion.Euler(0f, 45, 0f) * airShip.transform.forward;
		var startPos = airShip.transform.position + direction * (airShip.GetShipWidth());
		var hitCount = 0;
		var maxDis = airShip.NavData.GetSideMaxDis();
		if (!airShip.navData.IsBackToNormalRoutine)
		{
			maxDis *= 2f;
		}
		if (!airShip.navData.IsInBattle)
		{
			hitCount = Physics.RaycastNonAlloc(startPos, direction, airShip.navData.frontStarboardHits, maxDis, AINavManager.Inst.GetLayerMask(isPlayer));
		}
		else
		{
			hitCount = Physics.BoxCastNonAlloc(airShip.transform.position, airShip.NavData.GetSideBoxSize() / 2, direction, airShip.navData.frontStarboardHits, airShip.transform.rotation, maxDis, AINavManager.Inst.GetLayerMask(airShip.navData.IsPlayer));
		}
		Debug.DrawRay(startPos, direction * maxDis, new Color(1, .52f, .29f));
		airShip.navData.CheckRemoveObjectOnOutOfRange();
		if (hitCount > 0)
		{
			pos[0] = startPos;
			for (int i = 0; i < airShip.navData.frontStarboardHits.Length; i++)
			{
				if (airShip.navData.frontStarboardHits[i].transform == null) break;
				pos[1] = airShip.navData.frontStarboardHits[i].point;
				if (AINavHelper.IsTargetAnObstacle(airShip.NavData.GetSideMaxDis(), airShip, airShip.navData.frontStarboardHits[i].transform.gameObject, isPlayer, AvoidingOrientationType.Bow_Starboard, pos, out var projectileData))
				{
					airShip.navData.Front_StarboardDetected = true;
					if (airShip.NavData.NotContainInDict(airShip.navData.frontStarboardHits[i].transform.gameObject))
					{
						AddObjToList(airShip, airShip.navData.frontStarboardHits[i].transform.gameObject, projectileData, AvoidingOrientationType.Bow_Starboard);
					}
					else
					{
						UpdateObjectDetectionData(airShip, airShip.navData.frontStarboardHits[i].transform.gameObject, projectileData, AvoidingOrientationType.Bow_Starboard);
					}
				}
			}

			AINavHelper.RemoveFlaggedObjectFromList(airShip, objToRemove);
		}
		else
		{
			airShip.NavData.ClearObjectFromDictViaSide(AvoidingOrientationType.Bow_Starboard);
		}
		if (airShip.NavData.Front_StarboardDetected && airShip.NavData.previousBlockedPos == Vector3.zero)
		{
			airShip.NavData.previousBlockedPos = airShip.transform.position;
		}
		System.Array.Clear(airShip.navData.frontStarboardHits, 0, airShip.navData.frontStarboardHits.Length);
	}
	/// <summary>
	/// Rear-port diagonal at -135°. It is always a thin ray with side range, doubled off the normal
	/// route, and records under Stern_Port.
	/// </summary>
	static void DrawBackPortRay(Airship airShip)
	{
		bool isPlayer = airShip.NavData.IsPlayer;

		// Reset detection flag once per call
		airShip.navData.Back_PortDetected = false;
		// -135° about the up axis points behind and to the left of the bow.
		var direction = Quaternion.Euler(0f, -135, 0f) * airShip.transform.forward;
		Vector3 startPos = airShip.transform.position + direction * airShip.GetShipWidth();
		float maxDis = airShip.NavData.GetSideMaxDis();
		if (!airShip.navData.IsBackToNormalRoutine)
		{
			maxDis *= 2f;
		}

		int hitCount = Physics.RaycastNonAlloc(startPos, direction, airShip.navData.backPortHits, maxDis, AINavManager.Inst.GetLayerMask(isPlayer));
		Debug.DrawRay(startPos, direction * maxDis, new Color(.81f, 1, .08f));
		airShip.navData.CheckRemoveObjectOnOutOfRange();
		if (hitCount > 0)
		{
			pos[0] = startPos;
			for (int i = 0; i < airShip.navData.backPortHits.Length; i++)
			{
				if (airShip.navData.backPortHits[i].transform == null) break;
				pos[1] = airShip.navData.backPortHits[i].point;
				if (AINavHelper.IsTargetAnObstacle(airShip.NavData.GetSideMaxDis(), airShip, airShip.navData.backPortHits[i].transform.gameObject, isPlayer, AvoidingOrientationType.Stern_Port, pos, out var projectileData))
				{
					airShip.navData.Back_PortDetected = true;
					if (airShip.NavData.NotContainInDict(airShip.navData.backPortHits[i].transform.gameObject))
					{
						AddObjToList(airShip, airShip.navData.backPortHits[i].transform.gameObject, projectileData, AvoidingOrientationType.Stern_Port);
					}
					else
					{
						UpdateObjectDetectionData(airShip, airShip.navData.backPortHits[i].transform.gameObject, projectileData, AvoidingOrientationType.Stern_Port);
					}
				}
			}

			AINavHelper.RemoveFlaggedObjectFromList(airShip, objToRemove);
		}
		else
		{
			airShip.NavData.ClearObjectFromDictViaSide(AvoidingOrientationType.Stern_Port);
		}

		if (airShip.NavData.Back_PortDetected && airShip.NavData.previousBlockedPos == Vector3.zero)
		{
			airShip.NavData.previousBlockedPos = airShip.transform.position;
		}

		System.Array.Clear(airShip.navData.backPortHits, 0, airShip.navData.backPortHits.Length);
	}
	/// <summary>
	/// Rear-starboard diagonal at +135°. It has the same structure as the rear-port sensor and
	/// records under Stern_Starboard.
	/// </summary>
	static void DrawBackStarboardRay(Airship airShip)
	{
		var isPlayer = airShip.NavData.IsPlayer;
		airShip.navData.Back_StarboardDetected = false;
		var direction = Quaternion.Euler(0f, 135, 0f) * airShip.transform.forward;
		var startPos = airShip.transform.position + direction * (airShip.GetShipWidth());
		var maxDis = airShip.NavData.GetSideMaxDis();
		if (!airShip.navData.IsBackToNormalRoutine)
		{
			maxDis *= 2f;
		}
		var hitCount = Physics.RaycastNonAlloc(startPos, direction, airShip.navData.backStarboardHits, maxDis, AINavManager.Inst.GetLayerMask(isPlayer));
		Debug.DrawRay(startPos, direction * maxDis, new Color(.56f, .25f, 1));
		airShip.navData.CheckRemoveObjectOnOutOfRange();
		if (hitCount > 0)
		{
			pos[0] = startPos;
			for (int i = 0; i < airShip.navData.backStarboardHits.Length; i++)
			{
				if (airShip.navData.backStarboardHits[i].transform == null) break;
				pos[1] = airShip.navData.backStarboardHits[i].point;
				if (AINavHelper.IsTargetAnObstacle(airShip.NavData.GetSideMaxDis(), airShip, airShip.navData.backStarboardHits[i].transform.gameObject, isPlayer, AvoidingOrientationType.Stern_Starboard, pos, out var projectileData))
				{
					airShip.navData.Back_StarboardDetected = true;
					if (airShip.NavData.NotContainInDict(airShip.navData.backStarboardHits[i].transform.gameObject))
					{
						AddObjToList(airShip, airShip.navData.backStarboardHits[i].transform.gameObject, projectileData, AvoidingOrientationType.Stern_Starboard);
					}
					else
					{
						UpdateObjectDetectionData(airShip, airShip.navData.backStarboardHits[i].transform.gameObject, projectileData, AvoidingOrientationType.Stern_Starboard);
					}
				}
			}

			AINavHelper.RemoveFlaggedObjectFromList(airShip, objToRemove);
		}
		else
		{
			airShip.NavData.ClearObjectFromDictViaSide(AvoidingOrientationType.Stern_Starboard);
		}
		if (airShip.NavData.Back_StarboardDetected && airShip.NavData.previousBlockedPos == Vector3.zero)
		{
			airShip.NavData.previousBlockedPos = airShip.transform.position;
		}
		System.Array.Clear(airShip.navData.backStarboardHits, 0, airShip.navData.backStarboardHits.Length);
	}
	/// <summary>
	/// Straight stern sensor. It casts backward from one ship length behind the centre.
	/// </summary>
	static void DrawBackRay(Airship airShip)
	{
		// A non-player ship only casts this when NeedForceBackUp is set. Otherwise it returns
		// without clearing BackDetected, so the previous value stays.
		if (!airShip.navData.IsPlayer)
		{
			if (!airShip.navData.NeedForceBackUp)
			{
				return;
			}
		}

		var isPlayer = airShip.NavData.IsPlayer;
		airShip.navData.BackDetected = false;
		var direction = -airShip.transform.forward;
		var startPos = airShip.transform.position - (airShip.transform.forward * airShip.GetShipLength());
		// Range is half the front distance, doubled off the normal route. For example, front 40
		// gives 20 on the route and 40 off it.
		var maxDis = airShip.NavData.GetFrontMaxDis() / 2;
		if (!airShip.navData.IsBackToNormalRoutine)
		{
			maxDis *= 2f;
		}
		var hitCount = Physics.RaycastNonAlloc(startPos, direction, airShip.navData.backHits, maxDis, AINavManager.Inst.GetLayerMask(isPlayer));
		Debug.DrawRay(startPos, direction * maxDis, new Color(.56f, .25f, 1));
		airShip.navData.CheckRemoveObjectOnOutOfRange();
		if (hitCount > 0)
		{
			pos[0] = startPos;
			for (int i = 0; i < airShip.navData.backHits.Length; i++)
			{

				if (airShip.navData.backHits[i].transform == null) break;
				pos[1] = airShip.navData.backHits[i].point;
				if (AINavHelper.IsTargetAnObstacle(airShip.NavData.GetFrontMaxDis() / 2, airShip, airShip.navData.backHits[i].transform.gameObject, isPlayer, AvoidingOrientationType.Stern, pos, out var projectileData))
				{
					airShip.navData.BackDetected = true;

					// While the ship follows an avoiding path, a stern obstacle plus a forward
					// contact from IsStillInContactRayNonAlloc toggles the need for a new free
					// direction. That forward check also updates the need-to-back-up flag.
					if (airShip.navData.IsGoingOnAvoidingPath)
					{
						if (IsStillInContactRayNonAlloc(airShip))
							airShip.NavData.ToggleNeedNewFreeDir();
					}

					if (airShip.NavData.NotContainInDict(airShip.navData.backHits[i].transform.gameObject))
					{
						AddObjToList(airShip, airShip.navData.backHits[i].transform.gameObject, projectileData, AvoidingOrientationType.Stern);
					}
					else
					{
						UpdateObjectDetectionData(airShip, airShip.navData.backHits[i].transform.gameObject, projectileData, AvoidingOrientationType.Stern);
					}
				}
			}

			AINavHelper.RemoveFlaggedObjectFromList(airShip, objToRemove);
		}
		else
		{
			airShip.NavData.ClearObjectFromDictViaSide(AvoidingOrientationType.Stern);
		}
		if (airShip.NavData.BackDetected && airShip.NavData.previousBlockedPos == Vector3.zero)
		{
			airShip.NavData.previousBlockedPos = airShip.transform.position;
		}
		System.Array.Clear(airShip.navData.backHits, 0, airShip.navData.backHits.Length);
	}
	/// <summary>
	/// Port side box. It box-casts along -right from one ship width left of the centre, using the
	/// ship rotation for the box.
	/// </summary>
	static void DrawPortBoxRay(Airship airShip)
	{
		var isPlayer = airShip.NavData.IsPlayer;
		airShip.navData.PortDetected = false;
		var startPos = airShip.transform.position - (airShip.transform.right * (airShip.GetShipWidth()));
		float maxDis = airShip.NavData.GetSideMaxDis();
		if (!airShip.navData.IsBackToNormalRoutine)
		{
			maxDis *= 2;
		}
		Debug.DrawRay(startPos, -airShip.transform.right * maxDis, new Color(1, 0.1f, 0.86f));
		// The debug line is drawn before the cast, so it shows even when nothing is hit.
		var hits = Physics.BoxCastNonAlloc(startPos, airShip.NavData.GetSideBoxSize() / 2, -airShip.transform.right, airShip.navData.portHits, airShip.transform.rotation, maxDis, AINavManager.Inst.GetLayerMask(isPlayer));
		airShip.navData.CheckRemoveObjectOnOutOfRange();
		if (hits > 0)
		{
			pos[0] = startPos;
			for (int i = 0; i < airShip.navData.portHits.Length; i++)
			{
				if (airShip.navData.portHits[i].transform == null) break;
				pos[1] = airShip.navData.portHits[i].point;
				if (AINavHelper.IsTargetAnObstacle(airShip.NavData.GetSideMaxDis(), airShip, airShip.navData.portHits[i].transform.gameObject, isPlayer, AvoidingOrientationType.Port, pos, out var projectileData))
				{
					airShip.navData.PortDetected = true;
					if (airShip.NavData.NotContainInDict(airShip.navData.portHits[i].transform.gameObject))
					{
						AddObjToList(airShip, airShip.navData.portHits[i].transform.gameObject, projectileData, AvoidingOrientationType.Port);
					}
					else
					{
						UpdateObjectDetectionData(airShip, airShip.navData.portHits[i].transform.gameObject, projectileData, AvoidingOrientationType.Port);
					}
				}
			}

			AINavHelper.RemoveFlaggedObjectFromList(airShip, objToRemove);
		}
		else
		{
			airShip.NavData.ClearObjectFromDictViaSide(AvoidingOrientationType.Port);
		}
		if (airShip.NavData.PortDetected && airShip.NavData.previousBlockedPos == Vector3.zero)
		{
			airShip.NavData.previousBlockedPos = airShip.transform.position;
		}
		System.Array.Clear(airShip.navData.portHits, 0, airShip.navData.portHits.Length);
	}
	/// <summary>
	/// Starboard side box. It mirrors the port box along +right, fills starboardHits and records
	/// under Starboard.
	/// </summary>
	static void DrawStarboardBoxRay(Airship airShip)
	{
		var isPlayer = airShip.NavData.IsPlayer;
		airShip.navData.StarboardDetected = false;
		var startPos = airShip.transform.position + (airShip.transform.right * airShip.GetShipWidth());
		float maxDis = airShip.NavData.GetSideMaxDis();
		if (!airShip.navData.IsBackToNormalRoutine)
		{
			maxDis *= 2;
		}
		Debug.DrawRay(startPos, airShip.transform.right * maxDis, new Color(1, .58f, .17f));
		var hits = Physics.BoxCastNonAlloc(startPos, airShip.NavData.GetSideBoxSize() / 2, airShip.transform.right, airShip.navData.starboardHits, airShip.transform.rotation, maxDis, AINavManager.Inst.GetLayerMask(isPlayer));
		airShip.navData.CheckRemoveObjectOnOutOfRange();
		if (hits > 0)
		{
			pos[0] = startPos;
			for (int i = 0; i < airShip.navData.starboardHits.Length; i++)
			{
				if (airShip.navData.starboardHits[i].transform == null) break;
				pos[1] = airShip.navData.starboardHits[i].point;
				if (AINavHelper.IsTargetAnObstacle(airShip.NavData.GetSideMaxDis(), airShip, airShip.navData.starboardHits[i].transform.gameObject, isPlayer, AvoidingOrientationType.Starboard, pos, out var projectileData))
				{
					airShip.navData.StarboardDetected = true;
					if (airShip.NavData.NotContainInDict(airShip.navData.starboardHits[i].transform.gameObject))
					{
						AddObjToList(airShip, airShip.navData.starboardHits[i].transform.gameObject, projectileData, AvoidingOrientationType.Starboard);
					}
					else
					{
						UpdateObjectDetectionData(airShip, airShip.navData.starboardHits[i].transform.gameObject, projectileData, AvoidingOrientationType.Starboard);
					}
				}
			}

			AINavHelper.RemoveFlaggedObjectFromList(airShip, objToRemove);
		}
		else
		{
			airShip.NavData.ClearObjectFromDictViaSide(AvoidingOrientationType.Starboard);
		}
		if (airShip.NavData.StarboardDetected && airShip.NavData.previousBlockedPos == Vector3.zero)
		{
			airShip.NavData.previousBlockedPos = airShip.transform.position;
		}
		System.Array.Clear(airShip.navData.starboardHits, 0, airShip.navData.starboardHits.Length);
	}

	/// <summary>
	/// These statics are shared by every airship and every call, so the sensor methods must not run
	/// concurrently.
	/// </summary>
	static List<GameObject> objToRemove = new List<GameObject>();
	/// <summary>
	/// Scratch buffer for the contact checks. They read only the first hitCount entries and never
	/// clear it.
	/// </summary>
	static RaycastHit[] objHits = new RaycastHit[20];
	/// <summary>
	/// Two-point segment passed to IsTargetAnObstacle: index 0 is the cast origin and index 1 is
	/// the hit point.
	/// </summary>
	static Vector3[] pos = new Vector3[2];
	/// <summary>
	/// Builds a FoundObstacle record for a newly detected object and stores it in the detection
	/// dictionary.
	/// </summary>
	static void AddObjToList(Airship airShip, GameObject obj, bool isProjectile, AvoidingOrientationType side, bool onUpdate = false)
	{
		var data = new FoundObstacle();
		data.FoundSide = side;
		data.IsProjectile = isProjectile;
		// StarterDis holds the distance to the object at the moment it was first recorded under
		// this side.
		data.StarterDis = AINavHelper.GetDistanceToLocalMagnitude(airShip, obj.transform);

		// A projectile always triggers projectile avoidance. A new free-direction search is
		// requested unless the ship is in battle and the record comes from a side change
		// (onUpdate), so re-siding does not start a new search in battle.
		if (data.IsProjectile)
		{
			airShip.navData.TriggerAvoidingProjectile();
			if (!airShip.navData.IsInBattle)
			{
				airShip.navData.SetFindingFreeDirProjectile(true);
			}
			else
			{
				if (!onUpdate)
				{
					airShip.navData.SetFindingFreeDirProjectile(true);
				}
			}
		}

		airShip.navData.AddObjectToDetectDict(obj, data);
	}
	static void UpdateObjectDetectionData(Airship airShip, GameObject obj, bool isProjectile, AvoidingOrientationType side)
	{
		// Does nothing when the side is unchanged. On a change, for example Bow to Bow_Port, the
		// old entry is removed and re-added as an update.
		if (airShip.navData.GetFoundDataFromDict(obj).FoundSide != side)
		{
			airShip.navData.RemoveFromDict(obj, $"UpdateObjectDetectionData projectile?{isProjectile} | side: {side}");
			AddObjToList(airShip, obj, isProjectile, side, true);
		}
	}
	/// <summary>
	/// call on exit wander, deterministically finds a direction away from object of interest.
	/// </summary>
	/// <param name="objOfInterest"></param>
	public static void FindingNoContactAngle(Airship airShip, Vector3 objOfInterest = default)
	{
		// Searches left/right pairs of rays at growing angles from the bow for clear directions,
		// storing up to six in the free-direction pair list and then choosing one. A pending
		// request for a new free direction is consumed first.
		if (airShip.NavData.IsNeedNewFreeDir)
		{
			airShip.NavData.DisableNeedNewFreeDir();
		}

		// Probe rays reach twice the front distance.
		float rayMaxDistance = airShip.NavData.GetFrontMaxDis() * 2;
		bool rightAngle = false;
		int offsetFromStraight = 0;
		int iteration = 0;
		Vector3 endPosition = Vector3.zero;

		//distance check, array organization : front right left and
		Vector3 offsetRayDirection = Quaternion.Euler(0f, offsetFromStraight, 0f) * airShip.transform.forward;
		Vector3 offsetStart = airShip.transform.position + offsetRayDirection;

		var isPlayer = airShip.NavData.IsPlayer;
		// Searching stops at 150° outside battle and at 120° in battle.
		float anglecap = 150;
		if (airShip.navData.IsInBattle)
		{
			anglecap = 120;
		}
		else
		{
			anglecap = 150;
		}
		// The search starts at the object's snapped angle. Example: an object 165° away gives 11
		// steps and 165°, which exceeds 150, so the angle resets to 0 while the step count stays
		// at 11.
		if (objOfInterest != default) // override for enforcing perpendicular
		{
			iteration = FindAngleFromObjectOfInterest(airShip, objOfInterest, out offsetFromStraight, out rightAngle);
			if (offsetFromStraight > anglecap)
			{
				offsetFromStraight = 0;
			}
		}
		// The step budget is 14, or 24 after an earlier search failed. With the example above only
		// two steps remain before the give-up check fires.
		int maxObstructions = 14; // if not bendy airship
		if (airShip.navData.CantFindFreeDir) // if two angles isn't enough
		{
			maxObstructions = orbitVertexCount;
		}
		// Old candidates are dropped before the sweep starts filling from index 0.
		airShip.navData.ResetFreeDirPair();
		int freeDirPairIndex = 0;

		// Example: in battle with an object 130° away, the start is 8 steps and 120°, which is not
		// below 120, so the loop is skipped and selection runs on an empty list.
		while (offsetFromStraight < anglecap && iteration < maxObstructions)
		{
			// Reaching the last allowed step counts as failure: candidates are cleared,
			// CantFindFreeDir is set, and the method returns without selecting.
			if (iteration == maxObstructions - 1)
			{
				airShip.NavData.ResetFreeDirPair();
				airShip.NavData.SetCantFindFreeDir(true);
				return;
			}
			// Right-side rays rotate by +offset and start ahead of the centre. The width offset
			// replaces the length offset at 0°.
			if (rightAngle)
			{
				offsetRayDirection = Quaternion.Euler(0f, offsetFromStraight, 0f) * airShip.transform.forward;
				if (offsetFromStraight == 0)
				{
					offsetStart = airShip.transform.position + (offsetRayDirection * (airShip.GetShipLength()));
				}
				if (offsetFromStraight != 90)
				{
					offsetStart = airShip.transform.position + (offsetRayDirection * (airShip.GetShipWidth()));
				}
			}
			else
			{
				// Left-side rays rotate by -offset and start one width behind the centre along
				// their own direction.
				offsetRayDirection = Quaternion.Euler(0f, -offsetFromStraight, 0f) * airShip.transform.forward;
				if (offsetFromStraight == 0)
				{
					offsetStart = airShip.transform.position - (offsetRayDirection * (airShip.GetShipLength()));
				}
				if (offsetFromStraight != 90)
				{
					offsetStart = airShip.transform.position - (offsetRayDirection * (airShip.GetShipWidth()));
				}
			}
			// A blocked direction is not recorded. Only clear rays become candidates.
			if (Physics.Raycast(offsetStart, offsetRayDirection, out var hit, rayMaxDistance, AINavManager.Inst.GetLayerMask(isPlayer)))
			{
				pos[0] = offsetStart;
				pos[1] = hit.point;
			}
			else
			{
				// The end point of a clear ray is its full probe length from the start.
				if (rightAngle)
				{
					endPosition = offsetStart + (offsetRayDirection * rayMaxDistance);
				}
				else
				{
					endPosition = offsetStart + (offsetRayDirection * rayMaxDistance);
				}

				// Each candidate stores a signed angle, negative for the left. The index only
				// advances when the entry is accepted, and six accepted entries end the sweep.
				if (airShip.NavData.SetFreeDirPairEntry(freeDirPairIndex, endPosition, rightAngle ? offsetFromStraight : -offsetFromStraight, rightAngle))
				{
					freeDirPairIndex++;
					if (freeDirPairIndex == 6)
					{
						airShip.navData.SelectTheMostSuitableFreeDir();
						break;
					}
				}
			}
			// Each angle is tried left first, then right. The angle and step count advance only
			// after both sides are done.
			if (!rightAngle)
			{
				rightAngle = true;
			}
			else
			{
				offsetFromStraight += checkEveryAngleInterval;
				iteration++;
				rightAngle = false;
			}
		}
		airShip.navData.SelectTheMostSuitableFreeDir();
	}
	/// <summary>
	/// Maps a signed yaw angle in degrees to a side. Angles not covered fall through to Bow, for
	/// example 0, ±90, -45, or 172.
	/// </summary>
	public static AvoidingOrientationType GetOrientationTypeFromAngle(int angle)
	{
		if (angle > 0 && angle < 90)
			return AvoidingOrientationType.Bow;
		if (angle > 90 && angle < 170)
			return AvoidingOrientationType.Starboard;
		if (angle < -90 && angle > -170)
			return AvoidingOrientationType.Port;
		if (angle > 175 || angle < -175)
			return AvoidingOrientationType.Stern;

		return AvoidingOrientationType.Bow;
	}
	/// <summary>
	/// Used when not normal route.
	/// </summary>
	/// <param name="objOfInterest"></param>
	/// <param name="currentDirectionAngle"></param>
	/// <param name="right"></param>
	/// <returns></returns>
	public static int FindAngleFromObjectOfInterest(Airship airShip, Vector3 objOfInterest, out int currentDirectionAngle, out bool right)
	{
		// Snaps the angle between forward and the object down to whole 15° steps and picks a side
		// from the step's parity. Example: 100.7° truncates to 100, gives 6 steps and 90°, and
		// right is true; 50° gives 3 steps, 45°, and right is false.
		int result = (int)Vector3.Angle(objOfInterest - airShip.transform.position, airShip.transform.forward) / checkEveryAngleInterval;
		// enforce perpendicular hack
		currentDirectionAngle = checkEveryAngleInterval * result;
		right = result % 2 == 0;
		return result;
	}
	/// <summary>
	/// Returns false if any obstacle lies in two forward fans from the ship centre, and true
	/// otherwise.
	/// </summary>
	public static bool NoContactFront(Airship airShip, float offset = 0)
	{
		var rayStart = airShip.transform.position;
		int iteration = 0;
		bool isPlayer = (PlayerManager.Inst.Airship.GetPlayerShip() == airShip);
		// The first fan casts at 0° to 75° in 15° steps toward starboard, with front distance plus
		// offset. It runs six rays and ends with the loop count.
		for (int i = 0; i < 6; i++)
		{
			Vector3 offsetRayDirection = Quaternion.Euler(0f, iteration, 0f) * airShip.transform.forward;
			float dis = airShip.navData.GetFrontMaxDis();
			if (offset != 0)
			{
				dis += offset;
			}
			if (Physics.Raycast(rayStart, offsetRayDirection, out var hit, dis, AINavManager.Inst.GetLayerMask(isPlayer)))
			{
				pos[0] = rayStart;
				pos[1] = hit.point;
				AvoidingOrientationType type;
				if (iteration == 0)
				{
					type = AvoidingOrientationType.Bow;
				}
				else
				{
					type = AvoidingOrientationType.Starboard;
				}
				if (AINavHelper.IsTargetAnObstacle(dis, airShip, hit.transform.gameObject, isPlayer, type, pos, out var projectileData))
				{
					return false;
				}
			}
			iteration += checkEveryAngleInterval;
			if (iteration > 90)
			{
				break;
			}
		}
		// The second fan starts at 360°, the same as straight ahead, and steps down to 285° on the
		// port side.
		iteration = 360;
		for (int i = 0; i < 6; i++)
		{
			Vector3 offsetRayDirection = Quaternion.Euler(0f, iteration, 0f) * airShip.transform.forward;
			// This fan uses a fixed 150 range and ignores offset.
			float dis = 150;
			if (Physics.Raycast(rayStart, offsetRayDirection, out var hit, dis, AINavManager.Inst.GetLayerMask(isPlayer)))
			{
				pos[0] = rayStart;
				pos[1] = hit.point;
				AvoidingOrientationType type;
				if (iteration == 0)
				{
					type = AvoidingOrientationType.Bow;
				}
				else
				{
					type = AvoidingOrientationType.Port;
				}
				if (AINavHelper.IsTargetAnObstacle(dis, airShip, hit.transform.gameObject, isPlayer, type, pos, out var projectileData))
				{
					return false;
				}
			}
			iteration -= checkEveryAngleInterval;
			if (iteration < 270)
			{
				break;
			}
		}
		return true;
	}
	/// <summary>
	/// Casts 72 rays at 5° steps, a full circle, from the ship centre with range 150 plus offset.
	/// The first obstacle makes it return false.
	/// </summary>
	public static bool NoContactAllSides(Airship airShip, float offset = 0)
	{
		var rayStart = airShip.transform.position;
		int iteration = 0;
		bool isPlayer = (PlayerManager.Inst.Airship.GetPlayerShip() == airShip);
		// Only the 0° ray is typed Bow; every other angle is passed as Starboard.
		for (int i = 0; i < 72; i++)
		{
			Vector3 offsetRayDirection = Quaternion.Euler(0f, iteration, 0f) * airShip.transform.forward;
			float dis = 150;
			if (offset != 0)
			{
				dis += offset;
			}
			if (Physics.Raycast(rayStart, offsetRayDirection, out var hit, dis, AINavManager.Inst.GetLayerMask(isPlayer)))
			{
				pos[0] = rayStart;
				pos[1] = hit.point;
				AvoidingOrientationType type;
				if (iteration == 0)
				{
					type = AvoidingOrientationType.Bow;
				}
				else
				{
					type = AvoidingOrientationType.Starboard;
				}
				if (AINavHelper.IsTargetAnObstacle(dis, airShip, hit.transform.gameObject, isPlayer, type, pos, out var projectileData))
				{
					return false;
				}
			}
			iteration += 5;
		}
		return true;
	}
	/// <summary>
	/// check for caution points between step
	/// </summary>
	/// <param name="airShip"></param>
	/// <param name="forward">reverse to check for back</param>
	/// <returns></returns>
	public static bool IsStillInContactRayNonAlloc(Airship airShip, bool forward = true)
	{
		// Casts from the bow (or the stern when forward is false) and reports whether an obstacle
		// is in range. It also sets the need-to-back-up flag (forward) or the need-to-forward flag
		// (backward).
		bool result = false;
		Vector3 direction = airShip.transform.forward;
		AvoidingOrientationType bowOrStern = AvoidingOrientationType.Bow;
		// Example: with front distance 40 the forward reach is 20. Backward it is 10, raised to
		// the side distance if that is larger, so 15 with side distance 15.
		float maxDis = airShip.NavData.GetFrontMaxDis() / 2;
		Vector3 forwardStart = airShip.transform.position + (airShip.transform.forward * airShip.GetShipLength());
		if (!forward) // backward hacks
		{
			direction = -airShip.transform.forward;
			bowOrStern = AvoidingOrientationType.Stern;
			maxDis = maxDis / 2;
			if (maxDis < airShip.navData.GetSideMaxDis())
			{
				maxDis = airShip.navData.GetSideMaxDis();
			}
			forwardStart = airShip.transform.position + (-airShip.transform.forward * airShip.GetShipLength());
		}
		// Uses the shared static objHits buffer.
		int hitCount = Physics.RaycastNonAlloc(forwardStart, direction, objHits, maxDis, AINavManager.Inst.GetLayerMask(airShip.navData.IsPlayer));

		// silent mark trap || process front and back at the same time
		bool caution = false;
		bool reverseCaution = false;
		if (hitCount > 0)
		{
			pos[0] = forwardStart;
			// Only the first hitCount entries are read, so entries left over from earlier calls
			// are ignored.
			for (int i = 0; i < hitCount; i++)
			{
				if (objHits[i].transform == null) continue;
				pos[1] = objHits[i].point;
				// ray processed
				if (AINavHelper.IsTargetAnObstacle(maxDis, airShip, objHits[i].transform.gameObject, airShip.NavData.IsPlayer,
					bowOrStern, pos, out var projectileData))
				{
					// Distance is measured to the object's transform position, not to the hit
					// point.
					float dis = AINavHelper.GetDistance(forwardStart, objHits[i].transform.position);
					if (forward)
					{

						// Backing up is needed when the obstacle is closer than BaseBackUpRange or
						// when the boxed-in pattern holds: port, starboard and front detected with
						// the back clear.
						reverseCaution = dis < AINavManager.Inst.BaseBackUpRange || CheckNeedToBackUpSensors(airShip);
						airShip.navData.SetNeedToBackUp(reverseCaution);
					}
					else
					{
						caution = dis < AINavManager.Inst.BaseBackUpRange || CheckNeedToForwardSensors(airShip);
						airShip.navData.SetNeedToForward(caution);
					}
					if (AINavManager.Inst.PrintoutCheckTooClose)
					{
						if (airShip.navData.IsPlayer || airShip.navData.IsPlayerEscort())
							Debug.Log($"{airShip.name} IsStillInContactRayNonAlloc forward: {forward} found {objHits[i].transform.name} distance: {dis} | needToForward: {caution} | needToBackup: {reverseCaution}"
								.InColor(Color.red), airShip);
					}
					// Returns at the first accepted obstacle, and the remaining hits are not
					// examined.
					result = true;
					return result;
				}
			}
			// When there are hits but none are obstacles, it returns false and leaves both flags
			// as they were.
			return result;
		}
		else
		{
			// With no hits at all, the flags come purely from the current sensor flags.
			if (forward)
			{
				reverseCaution = CheckNeedToBackUpSensors(airShip);
				airShip.navData.SetNeedToBackUp(reverseCaution);
			}
			else
			{
				caution = CheckNeedToForwardSensors(airShip);
				airShip.navData.SetNeedToForward(caution);
			}
		}
		return result;
	}

	/// <summary>
	/// Returns true only if the given target is among the obstacles hit along the bow or stern
	/// axis. Range is chosen as in IsStillInContactRayNonAlloc, and no flags are set.
	/// </summary>
	public static bool IsInContactWithTargetObj(Airship airShip, GameObject target, bool forward = true)
	{
		Vector3 direction = airShip.transform.forward;
		AvoidingOrientationType bowOrStern = AvoidingOrientationType.Bow;
		float maxDis = airShip.NavData.GetFrontMaxDis() / 2;
		if (!forward)
		{
			direction = -airShip.transform.forward;
			bowOrStern = AvoidingOrientationType.Stern;
			maxDis = maxDis / 2;
			if (maxDis < airShip.navData.GetSideMaxDis())
			{
				maxDis = airShip.navData.GetSideMaxDis();
			}
		}
		// The cast starts half a ship length out along the chosen direction, closer in than the
		// full-length start used in IsStillInContactRayNonAlloc.
		Vector3 forwardStart = airShip.transform.position + (direction * (airShip.GetShipLength() / 2));
		int hitCount = Physics.RaycastNonAlloc(forwardStart, direction, objHits, maxDis, AINavManager.Inst.GetLayerMask(airShip.navData.IsPlayer));

		// silent mark trap || process front and back at the same time
		if (hitCount > 0)
		{
			pos[0] = forwardStart;
			for (int i = 0; i < hitCount; i++)
			{
				pos[1] = objHits[i].point;
				// ray processed
				if (AINavHelper.IsTargetAnObstacle(maxDis, airShip, objHits[i].transform.gameObject, airShip.NavData.IsPlayer,
					bowOrStern, pos, out var projectileData))
				{
					// Other obstacles in the way do not end the search; only the target itself
					// makes it return true.
					if (objHits[i].transform.gameObject == target)
					{
						return true;
					}
				}
			}
			return false;
		}
		else
		{
			return false;
		}
	}
	/// <summary>
	/// True when port, starboard and bow are blocked and the stern is clear, based on the latest
	/// sensor flags.
	/// </summary>
	static bool CheckNeedToBackUpSensors(Airship airShip)
	{
		return airShip.navData.AnyPortSideBoolDetected() && airShip.navData.AnyStarboardBoolDetected() && airShip.navData.FrontDetected && !airShip.navData.BackDetected;
	}

	/// <summary>
	/// Mirror case: both sides and the stern are blocked and the bow is clear.
	/// </summary>
	static bool CheckNeedToForwardSensors(Airship airShip)
	{
		return airShip.navData.AnyPortSideBoolDetected() && airShip.navData.AnyStarboardBoolDetected() && !airShip.navData.FrontDetected && airShip.navData.BackDetected;
	}

	/// <summary>
	/// Returns true when no obstacle lies along a ray whose length equals the distance to
	/// targetPos.
	/// </summary>
	public static bool NothingInTheWayToTarget(Airship airShip, Vector3 targetPos, bool needDirCheck = false)
	{
		var direction = targetPos - airShip.transform.position;
		var dis = AINavHelper.GetDistance(airShip.transform.position, targetPos);
		AvoidingOrientationType bowOrStern = AvoidingOrientationType.Bow;
		// In battle or on request, the ray follows the focused ship axis instead of pointing at
		// the target. It still has the target's distance as length, so this checks that side out
		// to that range.
		if (airShip.navData.IsInBattle || needDirCheck)
		{
			switch (airShip.navData.CurrentFocusOrientation)
			{
				case OrientationTypes.Bow:
					direction = airShip.transform.forward;
					bowOrStern = AvoidingOrientationType.Bow;
					break;
				case OrientationTypes.Starboard:
					direction = airShip.transform.right;
					bowOrStern = AvoidingOrientationType.Starboard;
					break;
				case OrientationTypes.Stern:
					direction = -airShip.transform.forward;
					bowOrStern = AvoidingOrientationType.Stern;
					break;
				case OrientationTypes.Port:
					direction = -airShip.transform.right;
					bowOrStern = AvoidingOrientationType.Port;
					break;
			}
		}

		// Hits go into navData.objHits, which is cleared on every return path.
		int hitCount = Physics.RaycastNonAlloc(airShip.transform.position, direction, airShip.navData.objHits, dis, AINavManager.Inst.GetLayerMask(airShip.navData.IsPlayer));
		if (hitCount > 0)
		{
			pos[0] = airShip.transform.position;
			for (int i = 0; i < hitCount; i++)
			{
				pos[1] = airShip.navData.objHits[i].point;
				if (AINavHelper.IsTargetAnObstacle(dis, airShip, airShip.navData.objHits[i].transform.gameObject, airShip.NavData.IsPlayer,
					bowOrStern, pos, out var projectileData))
				{
					// Returns false at the first hit that IsTargetAnObstacle accepts.
					System.Array.Clear(airShip.navData.objHits, 0, airShip.navData.objHits.Length);
					return false;
				}
			}
			System.Array.Clear(airShip.navData.objHits, 0, airShip.navData.objHits.Length);
			return true;
		}
		else
		{
			System.Array.Clear(airShip.navData.objHits, 0, airShip.navData.objHits.Length);
			return true;
		}
	}
}
