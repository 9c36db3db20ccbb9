/*
 * Static helpers for airship obstacle avoidance. They classify an object seen on one of the
 * avoiding orientations (bow, sides, stern and the diagonals) by its physics layer, decide whether
 * it counts as an obstacle, and measure whether it is close enough to trigger the ship's too-close
 * handling in navData. IsTargetAnObstacle is the main entry: it dispatches to the projectile,
 * airship and debris handlers, and those call the distance checks, which measure from a hull point
 * chosen by GetDrawStartPosition. Thresholds come from the AINavManager.Inst singleton, with
 * separate battle and travel values selected by navData.IsInBattle. Other helpers test whether the
 * ship faces a target, decide when a tracked object is out of range, and set a new destination
 * through the ship's StateController.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

public class AINavHelper
{
    /// <summary>
    /// Last target passed to SetTargetDesAsNewDestination, stored as given, before the world origin
    /// is added. It is written only in this class.
    /// </summary>
    public static Vector3 avoidPosDes { get; private set; }

    static Transform obstacle;
    /// <summary>
    /// Stores target in avoidPosDes, then converts it to world coordinates by adding the current
    /// world origin. For example, origin (1000,0,2000) plus target (50,0,-20) gives (1050,0,1980).
    /// That sum becomes the state controller's destination at the end of the method.
    /// </summary>
    public static void SetTargetDesAsNewDestination(Airship airship, Vector3 target)
    {
        avoidPosDes = target;

        var currentFloating = WorldOriginManager.worldCoords;
        currentFloating += target;

        airship.StateController.SetDestinationPos(null);
        currentFloating.ValidateTilePosition();

        if (airship.StateController.GetDestinationPos() != null)
        {
            airship.StateController.SetAIAbsoluteNavCoord(airship.StateController.GetDestinationPos());
        }

        airship.StateController.SetDestinationPos(currentFloating);
    }

    /// <summary>
    /// True when the ship's position is within 50 units of navData.currentFreeDir, which is used
    /// here as a position. A distance of 49.9 returns true; exactly 50 returns false.
    /// </summary>
    public static bool IsNearFreeDir(Airship airship)
    {
        var localPos = airship.NavData.currentFreeDir;

        var localMag = GetDistance(airship.transform.position, localPos);
        var tmp = 50;
        if (localMag < tmp)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Tests whether the ship's forward axis lies within a cone around the direction to targetPos.
    /// The answer is written to navData.FinishedRotating, so code polling that flag sees the latest
    /// result. A zero targetPos means no target: it returns false and leaves the flag untouched.
    /// When currentFreeDirAngle is zero or positive, the threshold is forced to 10 degrees whatever
    /// customCheck was passed. For example, a 20 degree angle then fails, although it would pass
    /// the default 35.
    /// </summary>
    public static bool CheckRotationTowardTarget(Airship airship, Vector3 targetPos, float customCheck = 35)
    {
        if (targetPos == Vector3.zero)
        {
            return false;
        }

        var pos = airship.transform.position;
        var target = targetPos;
        var localTarget = Vector3.zero;
        var angle = 0f;

        if (airship.navData.currentFreeDirAngle < 0)
        {
            target = new Vector3(Mathf.Abs(targetPos.x), Mathf.Abs(targetPos.y), Mathf.Abs(targetPos.z));
            angle = Vector3.Angle((airship.transform.position) - target, airship.transform.forward);
        }
        else
        {
            angle = Vector3.Angle((target - pos), airship.transform.forward);
            customCheck = 10f;
        }

        if (angle < customCheck)
        {
            airship.navData.FinishedRotating = true;
            return true;
        }
        airship.navData.FinishedRotating = false;
        return false;
    }

    /// <summary>
    /// Removes each listed object from navData's dictionary and passes this method's name as the
    /// caller tag. The list is only iterated here, not modified.
    /// </summary>
    public static void RemoveFlaggedObjectFromList(Airship airship, List<GameObject> ListToRemove)
    {
        foreach (var obj in ListToRemove)
        {
            airship.navData.RemoveFromDict(obj, "RemoveFlaggedObjectFromList");
        }
    }

    /// <summary>
    /// Decides whether a tracked object has moved far enough from the ship to stop avoiding it.
    /// starterDis is the distance recorded when avoidance began, and the object is out of range
    /// once the current distance reaches starterDis plus a margin. The margin depends on side: the
    /// front max distance for the three bow sides, the side max distance for port and starboard,
    /// and otherwise ship length plus width times ObjectOutOfRangeMultiplier. For example,
    /// starterDis 100, length 80, width 20 and multiplier 2 put the limit at 220.
    /// </summary>
    public static bool ObjectIsOutOfRange(Airship airship, Transform target, float starterDis, AvoidingOrientationType side)
    {
        var magnitude = GetDistanceToLocalMagnitude(airship, target);
        var outOfRangeCheck = 0f;
        // A distance exactly equal to the starting one counts as in range. This test runs before
        // the projectile test, so it applies even to spent projectiles.
        if (magnitude == starterDis)
        {
            return false;
        }

        // Layers 10 to 13 are the projectile layers handled in IsTargetAnObstacle. A projectile
        // that has expired or exploded is out of range whatever its distance.
        if (target.gameObject.layer is >= 10 and <= 13)
        {
            if (target.TryGetComponent(out GenericProjectile projectile))
            {
                if (projectile.IsProjectileExpired() || projectile.IsExploded)
                {
                    return true;
                }
            }
        }

        if (side is AvoidingOrientationType.Bow or AvoidingOrientationType.Bow_Starboard or AvoidingOrientationType.Bow_Port)
        {
            outOfRangeCheck = starterDis + airship.navData.GetFrontMaxDis();
        }
        else if (side is AvoidingOrientationType.Starboard or AvoidingOrientationType.Port)
        {
            outOfRangeCheck = starterDis + airship.navData.GetSideMaxDis();
        }
        else
        {
            outOfRangeCheck = starterDis + airship.GetShipLength() + (airship.GetShipWidth() * AINavManager.Inst.ObjectOutOfRangeMultiplier);
        }

        return magnitude >= outOfRangeCheck;
    }

    /// <summary>
    /// Straight-line distance from the ship's position to the target's world position.
    /// </summary>
    public static float GetDistanceToLocalMagnitude(Airship airship, Transform target)
    {
        return GetDistance(airship.transform.position, target.position);
    }

    public static float GetDistance(Vector3 pos, Vector3 target)
    {
        return Vector3.Distance(pos, target);
    }
    /// <summary>
    /// Returns the length of pos minus target, the same value GetDistance gives for these two
    /// points.
    /// </summary>
    public static float GetDirection(Vector3 pos, Vector3 target)
    {
        return (pos - target).magnitude;
    }
    /// <summary>
    /// Classifies target by its layer and reports whether the ship should avoid it; isProjectile is
    /// set true only for layers 10 to 13. Ship layers (8, 9, 19) skip the origin and its own parts,
    /// go through the battle or travel airship handler, and in battle count only on a side the ship
    /// is moving toward. Projectile layers go to HandleProjectile. Debris and gibs are obstacles
    /// outside battle, but in battle only when within the too-close range. drawDis is used only for
    /// projectiles, and pos only for airships, which read pos[0] and pos[1]. Other layers return
    /// false.
    /// </summary>
    public static bool IsTargetAnObstacle(float drawDis, Airship origin, GameObject target, bool isPlayer, AvoidingOrientationType type, Vector3[] pos, out bool isProjectile)
    {
        switch (target.layer)
        {
            case 8:  // BattleShip
                isProjectile = false;
                // In battle, a ship on a side the origin is not moving toward is ignored, for
                // example a ship at the stern while the origin accelerates forward.
                if (origin.navData.IsInBattle)
                {
                    if (!CheckIfGoingToTargetDirection(origin, type))
                    {
                        return false;
                    }
                }

                // Colliders parented to the origin, and the origin itself, are its own hull and
                // never obstacles.
                if (target.transform.parent && target.transform.parent == origin.transform)
                {
                    return false;
                }

                if (target.transform == origin.transform)
                {
                    return false;
                }

                // A collider container shared with the origin also belongs to the origin's hull.
                if (origin.navData.colliderContainer != null && target.TryGetComponent(out AirshipColliderContainer colliderContainer) && colliderContainer == origin.navData.colliderContainer)
                {
                    return false;
                }

                // Only objects whose parent carries an Airship go further. The too-close call runs
                // first so that it can trigger the side in navData; its result is discarded, and
                // the handler decides the return value.
                if (target.transform.parent && target.transform.parent.TryGetComponent(out Airship airship))
                {
                    CheckTooCloseToAirship(origin, target, type, true, 60);
                    if (origin.navData.IsInBattle)
                    {
                        return HandleAirshipObjectsInBattle(origin, airship, type, pos);
                    }
                    else
                    {
                        return HandleAirshipObjects(origin, airship, type, pos);
                    }
                }
                break;
            // Same sequence as layer 8, with separately named out variables.
            case 9: // MerchantShip
                isProjectile = false;
                if (origin.navData.IsInBattle)
                {
                    if (!CheckIfGoingToTargetDirection(origin, type))
                    {
                        return false;
                    }
                }

                if (target.transform.parent && target.transform.parent == origin.transform)
                {
                    return false;
                }

                if (target.transform == origin.transform)
                {
                    return false;
                }

                if (origin.navData.colliderContainer != null && target.TryGetComponent(out AirshipColliderContainer colliderContainerM) && colliderContainerM == origin.navData.colliderContainer)
                {
                    return false;
                }

                if (target.transform.parent && target.transform.parent.TryGetComponent(out Airship airshipM))
                {
                    CheckTooCloseToAirship(origin, target, type, true, 60);
                    if (origin.navData.IsInBattle)
                    {
                        return HandleAirshipObjectsInBattle(origin, airshipM, type, pos);
                    }
                    else
                    {
                        return HandleAirshipObjects(origin, airshipM, type, pos);
                    }
                }
                break;
            // Each projectile layer passes a faction to HandleProjectile, which compares it only
            // for torpedoes.
            case 10: //BlackCannonball
                isProjectile = true;
                return HandleProjectile(drawDis, origin, target, Faction.BlackFaction, type);

            case 11: //BlackTorpedo
                isProjectile = true;
                return HandleProjectile(drawDis, origin, target, Faction.BlackFaction, type);

            case 12: //WhiteCannonball
                isProjectile = true;
                return HandleProjectile(drawDis, origin, target, Faction.WhiteFaction, type);

            case 13: //WhiteTorpedo
                isProjectile = true;
                return HandleProjectile(drawDis, origin, target, Faction.BlackFaction, type);

            // Rock debris counts only when it is not also a port location point. Outside battle it
            // is always an obstacle, and the too-close check still runs to trigger the side. In
            // battle it counts only when within the battle back-up range.
            case 14: //Rockdebris
                isProjectile = false;
                if (target.TryGetComponent(out Rockdebris debrisC))
                {
                    if (!target.TryGetComponent(out PortLocationPoint portLocation))
                    {
                        if (origin.navData.IsInBattle)
                        {
                            return CheckTooCloseToAirship(origin, target, type, false, 60);
                        }

                        CheckTooCloseToAirship(origin, target, type, false, 60);
                        return true;
                    }
                }
                break;

            // On this layer the Airship component sits on the target itself, not on its parent,
            // and there is no collider-container test. A target without one returns false here
            // instead of falling through.
            case 19: //Airship
                isProjectile = false;
                if (origin.navData.IsInBattle)
                {
                    if (!CheckIfGoingToTargetDirection(origin, type))
                    {
                        return false;
                    }
                }

                if (target.transform.parent && target.transform.parent == origin.transform)
                {
                    return false;
                }

                if (target.transform == origin.transform)
                {
                    return false;
                }

                if (target.transform.TryGetComponent(out Airship targetAirship))
                {
                    CheckTooCloseToAirship(origin, target, type, true, 60);
                    if (origin.navData.IsInBattle)
                    {
                        return HandleAirshipObjectsInBattle(origin, targetAirship, type, pos);
                    }
                    else
                    {
                        return HandleAirshipObjects(origin, targetAirship, type, pos);
                    }
                }

                return false;

            case 20: //Gib
                isProjectile = false;
                // A || B && !C parses as A || (B && !C), so any shipwreck passes, while rock
                // debris passes only without a port location point. When the wreck lookup fails,
                // ShipWreck is null and the else branch handles debris.
                if (target.TryGetComponent(out Shipwreck ShipWreck) || target.TryGetComponent(out Rockdebris debris) && !target.TryGetComponent(out PortLocationPoint portPoint))
                {
                    if (ShipWreck)
                    {
                        // For the player ship with a destination, a wreck within 300 units of the
                        // destination's scene position is not an obstacle. A wreck 250 units away
                        // returns false; one 350 units away is avoided.
                        if (origin.navData.IsPlayer)
                        {
                            if (origin.StateController.GetDestinationPos() != null)
                            {
                                var disMag = Vector3.Distance(WorldOriginManager.GetScenePosFromWorldCoords(origin.StateController.GetDestinationPos().Value), ShipWreck.transform.position);
                                if (disMag < 300)
                                {
                                    return false;
                                }

                                CheckTooCloseToAirship(origin, target, type, false, 60);
                                return true;
                            }
                        }

                        // For AI ships, and for a player without a destination, a wreck is always
                        // an obstacle, in battle too.
                        CheckTooCloseToAirship(origin, target, type, false, 60);
                        return true;
                    }
                    else
                    {
                        if (origin.navData.IsInBattle)
                        {
                            return CheckTooCloseToAirship(origin, target, type, false, 60);
                        }

                        CheckTooCloseToAirship(origin, target, type, false, 60);
                        return true;
                    }
                }
                else if (target.transform.parent != null)
                {
                    if (target.transform.parent.TryGetComponent(out debris) && !target.transform.parent.TryGetComponent(out portPoint) || target.transform.parent.TryGetComponent(out Shipwreck ShipWreck1))
                    {
                        if (origin.navData.IsInBattle)
                        {
                            return CheckTooCloseToAirship(origin, target, type, false, 60);
                        }
                        else
                        {
                            CheckTooCloseToAirship(origin, target, type, false, 60);
                            return true;
                        }
                    }
                }
                else
                {
                    if (origin.navData.IsInBattle)
                    {
                        return CheckTooCloseToAirship(origin, target, type, false, 60);
                    }
                    else
                    {
                        CheckTooCloseToAirship(origin, target, type, false, 60);
                        return true;
                    }
                }
                // A parented gib whose parent has neither component falls through to false.
                break;

            default:
                isProjectile = false;
                break;
        }
        return false;
    }
    /// <summary>
    /// Matches the side against current motion: positive acceleration is forward and negative is
    /// backward; positive portStar is starboard and negative is port. Diagonal sides need both to
    /// match. Zero acceleration or zero turn fails every side that depends on it, and any unlisted
    /// type passes.
    /// </summary>
    private static bool CheckIfGoingToTargetDirection(Airship origin, AvoidingOrientationType type)
    {
        var acceleration = origin.MovementSystem.GetCurrentAcceleration();
        var portStar = origin.MovementSystem.GetCurrentPortStarboard();
        switch (type)
        {
            case AvoidingOrientationType.Bow:
                if (acceleration > 0f)
                {
                    return true;
                }
                return false;

            case AvoidingOrientationType.Bow_Starboard:
                if (acceleration > 0f && portStar > 0f)
                {
                    return true;
                }
                return false;

            case AvoidingOrientationType.Bow_Port:
                if (acceleration > 0f && portStar < 0f)
                {
                    return true;
                }
                return false;

            case AvoidingOrientationType.Starboard:
                if (portStar > 0f)
                {
                    return true;
                }
                return false;

            case AvoidingOrientationType.Port:
                if (portStar < 0f)
                {
                    return true;
                }
                return false;

            case AvoidingOrientationType.Stern:
                if (acceleration < 0f)
                {
                    return true;
                }
                return false;

            case AvoidingOrientationType.Stern_Starboard:
                if (acceleration < 0f && portStar > 0f)
                {
                    return true;
                }
                return false;

            case AvoidingOrientationType.Stern_Port:
                if (acceleration < 0f && portStar < 0f)
                {
                    return true;
                }
                return false;

            default:
                return true;
        }
    }

    /// <summary>
    /// Measures from the hull point for this side to the target and, at or under the limit,
    /// triggers that side in navData and returns true. Outside battle the limit is checkDis for
    /// ships and BaseBackUpRange for everything else. In battle it becomes the battle allies
    /// distance or BattleBaseBackUpRange, so checkDis has no effect there. For example, a non-ship
    /// at exactly BaseBackUpRange 40 away counts as too close. Logs appear only for the player or
    /// its escorts when PrintoutCheckTooClose is set.
    /// </summary>
    static bool CheckTooCloseToAirship(Airship origin, GameObject target, AvoidingOrientationType type, bool isShip = false, float checkDis = 60f)
    {
        float tmp = isShip ? checkDis : AINavManager.Inst.BaseBackUpRange;
        if (origin.navData.IsInBattle)
        {
            tmp = isShip ? AINavManager.Inst.BattleAlliesAirshipCheckDistance : AINavManager.Inst.BattleBaseBackUpRange;
        }

        var pos = GetDrawStartPosition(origin, type);

        // Destroyed Unity objects compare as false, so a destroyed origin or target returns false
        // without triggering anything.
        if (origin && target)
        {
            var distanceMag = GetDistance(pos, target.transform.position);

            if (distanceMag <= tmp)
            {
                origin.navData.TriggerObjectTooCloseToAirshipSide(type);
                if (AINavManager.Inst.PrintoutCheckTooClose)
                {
                    if (origin.navData.IsPlayer || origin.navData.IsPlayerEscort())
                    {
                        Debug.Log($"j{origin.name} CheckTooCloseToAirship target: {target.name} dis: {distanceMag} <= tmp: {tmp}?: {distanceMag <= tmp}".InColor(new Color(0.61f, 1f, 0.9f)), origin);
                    }
                }
                return true;
            }

            if (AINavManager.Inst.PrintoutCheckTooClose)
            {
                if (origin.navData.IsPlayer || origin.navData.IsPlayerEscort())
                {
                    Debug.Log($"j{origin.name} CheckTooCloseToAirship target: {target.name} dis: {distanceMag} <= tmp: {tmp}?: {distanceMag <= tmp}".InColor(new Color(1f, 0.56f, 0.16f)), origin);
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Variant that always uses checkDis for ships, even in battle, and reports the measured
    /// distance (0 when either object is gone). For the bow only, it also sets the need-to-back-up
    /// flag when the distance is strictly under BaseBackUpRange, independent of the threshold
    /// result. This flag is set on every call, so it is cleared when the ship is farther away.
    /// </summary>
    static bool CheckTooCloseToAirshipOutDistance(out float distanceMag, Airship origin, GameObject target, AvoidingOrientationType type, bool isShip = false, float checkDis = 60f)
    {
        float tmp = isShip ? checkDis : AINavManager.Inst.BaseBackUpRange;
        var pos = GetDrawStartPosition(origin, type);
        distanceMag = 0;
        if (origin && target)
        {
            distanceMag = GetDistance(pos, target.transform.position);
            if (type == AvoidingOrientationType.Bow)
            {
                bool needToBackup = distanceMag < AINavManager.Inst.BaseBackUpRange;
                origin.navData.SetNeedToBackUp(needToBackup);
            }
            if (distanceMag <= tmp)
            {
                if (AINavManager.Inst.PrintoutCheckTooClose)
                {
                    if (origin.navData.IsPlayer || origin.navData.IsPlayerEscort())
                    {
                        Debug.Log($"j{origin.name} CheckTooCloseToAirship target: {target.name} distanceMag: {distanceMag} <= tmp: {tmp}?: {distanceMag <= tmp}".InColor(new Color(0.75f, 1f, 0.65f)), origin);
                    }
                }
                origin.navData.TriggerObjectTooCloseToAirshipSide(type);
                return true;
            }

            if (AINavManager.Inst.PrintoutCheckTooClose)
            {
                if (origin.navData.IsPlayer || origin.navData.IsPlayerEscort())
                {
                    Debug.Log($"j{origin.name} CheckTooCloseToAirship target: {target.name} distanceMag: {distanceMag} <= tmp: {tmp}?: {distanceMag <= tmp}".InColor(new Color(1f, 0.53f, 0.51f)), origin);
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Hull point that measurements for a side start from. Bow and stern lie one ship length ahead
    /// of or behind the centre, port and starboard one width along the right axis, and the
    /// diagonals one width along forward rotated ±45 or ±135 degrees about world up. For example, a
    /// ship at the origin facing +z with width 10 gets (7.07,0,7.07) for Bow_Starboard. Any other
    /// type yields Vector3.zero.
    /// </summary>
    public static Vector3 GetDrawStartPosition(Airship targetAirship, AvoidingOrientationType type)
    {
        Vector3 pos = Vector3.zero;
        switch (type)
        {
            case AvoidingOrientationType.Bow:
                pos = targetAirship.transform.position + targetAirship.transform.forward * targetAirship.GetShipLength();
                break;
            case AvoidingOrientationType.Bow_Port:
                pos = targetAirship.transform.position + Quaternion.Euler(0, -45, 0) * targetAirship.transform.forward * targetAirship.GetShipWidth();
                break;
            case AvoidingOrientationType.Bow_Starboard:
                pos = targetAirship.transform.position + Quaternion.Euler(0, 45, 0) * targetAirship.transform.forward * targetAirship.GetShipWidth();
                break;
            case AvoidingOrientationType.Stern_Port:
                pos = targetAirship.transform.position + Quaternion.Euler(0, -135, 0) * targetAirship.transform.forward * targetAirship.GetShipWidth();
                break;
            case AvoidingOrientationType.Stern_Starboard:
                pos = targetAirship.transform.position + Quaternion.Euler(0, 135, 0) * targetAirship.transform.forward * targetAirship.GetShipWidth();
                break;
            case AvoidingOrientationType.Stern:
                pos = targetAirship.transform.position + (-targetAirship.transform.forward) * targetAirship.GetShipLength();
                break;
            case AvoidingOrientationType.Port:
                pos = targetAirship.transform.position - targetAirship.transform.right * targetAirship.GetShipWidth();
                break;
            case AvoidingOrientationType.Starboard:
                pos = targetAirship.transform.position + targetAirship.transform.right * targetAirship.GetShipWidth();
                break;
        }
        return pos;
    }
    /// <summary>
    /// A live mine (a MineProjectile whose name contains Mine) counts only within drawDis and when
    /// the Mines obstacle flag is set. A live homing projectile whose name contains Torpedo counts
    /// when the Torpedoes flag is set and its faction differs from the ship's. Either case marks
    /// the ship as avoiding a projectile and runs the too-close check for the side. Everything
    /// else, including expired or exploded projectiles, returns false.
    /// </summary>
    static bool HandleProjectile(float drawDis, Airship origin, GameObject target, Faction projectileFaction, AvoidingOrientationType type)
    {
        float targetDistance = GetDistanceToLocalMagnitude(origin, target.transform);
        if (target.TryGetComponent(out MineProjectile mine))
        {
            if (mine.gameObject.name.Contains("Mine"))
            {
                if (mine.isExpired || mine.IsExploded)
                {
                    return false;
                }
                if (targetDistance > drawDis)
                {
                    return false;
                }

                if (origin.StateController.HasObstacleFlag(ObstacleFlags.Mines))
                {
                    if (!origin.navData.IsPlayer && AINavManager.Inst.DebugProjectile)
                    {
                        // Debug.Break pauses play in the editor; this applies to non-player ships
                        // only, when DebugProjectile is set.
                        Debug.Break();
                    }
                    origin.navData.TriggerAvoidingProjectile();
                    CheckTooCloseToAirship(origin, target, type, false, 60);

                    return true;
                }
            }
        }

        if (target.TryGetComponent(out HomingProjectile homingProjectile))
        {
            if (homingProjectile.gameObject.name.Contains("Torpedo"))
            {
                if (homingProjectile.isExpired || homingProjectile.IsExploded)
                {
                    return false;
                }

                if (origin.StateController.HasObstacleFlag(ObstacleFlags.Torpedoes) && origin.NavData.ShipFaction != projectileFaction)
                {
                    if (!origin.navData.IsPlayer && AINavManager.Inst.DebugProjectile)
                    {
                        Debug.Break();
                    }
                    origin.navData.TriggerAvoidingProjectile();
                    CheckTooCloseToAirship(origin, target, type, false, 60);

                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the turn sign from fwd to targetDir about up: 1, -1, or 0 when they are parallel or
    /// opposite. For fwd (0,0,1), target (1,0,0) and up (0,1,0), the cross product is (0,1,0) and
    /// the dot is 1, so it returns 1.
    /// </summary>
    public static float FindAngleDirBetweenTwoPos(Vector3 fwd, Vector3 targetDir, Vector3 up)
    {
        var perp = Vector3.Cross(fwd, targetDir);
        var dir = Vector3.Dot(perp, up);

        if (dir > 0.0f)
        {
            return 1.0f;
        }
        else if (dir < 0.0f)
        {
            return -1.0f;
        }
        else
        {
            return 0.0f;
        }
    }

    /// <summary>
    /// Travel-time airship test. The other ship is an obstacle only when pos[0] and pos[1] are
    /// closer than TravelAirshipCheckDistance, the hull-point distance is also below it, and the
    /// normalized origin position and pos[1] have a dot above 0.9, an angle under about 25.8
    /// degrees as seen from the world origin. The too-close call runs first for its effect on the
    /// side trigger and the back-up flag.
    /// </summary>
    static bool HandleAirshipObjects(Airship origin, Airship ship, AvoidingOrientationType type, Vector3[] pos)
    {
        var tmpCheckDis = AINavManager.Inst.TravelAirshipCheckDistance;
        var isTooClose = CheckTooCloseToAirshipOutDistance(out float distance, origin, ship.gameObject, type, true, tmpCheckDis);
        if (GetDistance(pos[0], pos[1]) < tmpCheckDis && distance < tmpCheckDis)
        {
            var triggerHostileSide = false;
            var dot = Vector3.Dot(origin.transform.position.normalized, pos[1].normalized);
            if (dot > 0.9f)
            {
                triggerHostileSide = true;
            }
            if (triggerHostileSide)
            {
                if (AINavManager.Inst.DebugNavData)
                {
                    if (origin.navData.IsPlayer || origin.navData.IsPlayerEscort())
                    {
                        Debug.Log($"{origin.name} Found hostile or othership name: {ship.name} | distance: {distance} | checkDis: {tmpCheckDis} | mag: {GetDistance(pos[0], pos[1])}".InColor(new Color(1, 0.68f, 0.56f)), ship.gameObject);
                    }
                }
                return true;
            }
            if (AINavManager.Inst.DebugNavData)
            {
                if (origin.navData.IsPlayer || origin.navData.IsPlayerEscort())
                {
                    Debug.Log($"{origin.name} saw hostile or othership name: {ship.name} | distance: {distance} | checkDis: {tmpCheckDis} | mag: {GetDistance(pos[0], pos[1])} | dot: {dot}".InColor(new Color(0.89f, 1f, 0.49f)), ship.gameObject);
                }
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Battle airship test. Obstacle flags filter ships first: with neither flag set nothing
    /// counts, allies need AlliesShips, and every other ship needs HostileShips. The ally list
    /// decides both the flag checked and the distance, BattleAlliesAirshipCheckDistance or
    /// BattleEnemyAirshipCheckDistance. Filtered ships return before this method's too-close call,
    /// so it adds no side trigger for them. The geometric test that follows matches
    /// HandleAirshipObjects.
    /// </summary>
    static bool HandleAirshipObjectsInBattle(Airship origin, Airship ship, AvoidingOrientationType type, Vector3[] pos)
    {
        bool isAlly = false;
        isAlly = origin.StateController.GetAllyShips().Contains(ship);

        if (!origin.StateController.HasObstacleFlag(ObstacleFlags.HostileShips) && !origin.StateController.HasObstacleFlag(ObstacleFlags.AlliesShips))
        {
            return false;
        }
        if (!origin.StateController.HasObstacleFlag(ObstacleFlags.AlliesShips) && isAlly)
        {
            return false;
        }
        if (!origin.StateController.HasObstacleFlag(ObstacleFlags.HostileShips) && !isAlly)
        {
            return false;
        }

        float tmpCheckDis = AINavManager.Inst.BattleEnemyAirshipCheckDistance;
        if (isAlly)
        {
            tmpCheckDis = AINavManager.Inst.BattleAlliesAirshipCheckDistance;
        }

        var isTooClose = CheckTooCloseToAirshipOutDistance(out float distance, origin, ship.gameObject, type, true, tmpCheckDis);
        // Both distances must be strictly below the chosen limit; a ship exactly at the limit is
        // not an obstacle.
        if (GetDistance(pos[0], pos[1]) < tmpCheckDis && distance < tmpCheckDis)
        {
            var triggerHostileSide = false;
            var dot = Vector3.Dot(origin.transform.position.normalized, pos[1].normalized);
            if (dot > 0.9f)
            {
                triggerHostileSide = true;
            }
            if (triggerHostileSide)
            {
                if (AINavManager.Inst.DebugNavData)
                {
                    if (origin.navData.IsPlayer || origin.navData.IsPlayerEscort())
                    {
                        Debug.Log($"{origin.name} Found hostile or othership name: {ship.name} | distance: {distance} | checkDis: {tmpCheckDis} | mag: {GetDistance(pos[0], pos[1])}".InColor(new Color(1, 0.68f, 0.56f)), ship.gameObject);
                    }
                }
                return true;
            }
            if (AINavManager.Inst.DebugNavData)
            {
                if (origin.navData.IsPlayer || origin.navData.IsPlayerEscort())
                {
                    Debug.Log($"{origin.name} saw hostile or othership name: {ship.name} | distance: {distance} | checkDis: {tmpCheckDis} | mag: {GetDistance(pos[0], pos[1])} | dot: {dot}".InColor(new Color(0.89f, 1f, 0.49f)), ship.gameObject);
                }
            }
            return false;
        }
        return false;
    }
}
