/*
 * Steers a fleet ship toward formation waypoints each physics tick, while the per-frame Act marks
 * whether the ship has fallen behind its flagship. Those flags drive two responses: the flagship
 * slows down for stragglers, and escorts adjust their spacing. ActFixedUpdate hands the ship to
 * the obstacle navigator whenever it is not back on its normal routine. GotoDesFilterPlayer reads
 * ActionWaypoints, with the formation slot at index 0 and, for player escorts, a cruise target at
 * index 1. It then sets throttle, strafe and turning through the movement system.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Other/Actions/DirectMovementAction")]
    public partial class DirectMovementAction : BaseTalentAction
    {
        /// <summary>
        /// Target position and its offset from the ship. Both are rewritten at the start of each
        /// GotoDesFilterPlayer call before anything reads them.
        /// </summary>
        private Vector3 targetPos;
        private Vector3 relativePos;
        public override void Act(Airship airship)
        {
            // The base behaviour runs first. The behind-flagship check then refreshes the flags
            // that the next fixed update reads.
            base.Act(airship);
            CheckIsBehindFromFlagShip(airship);
        }

        public override void ActFixedUpdate(Airship airship)
        {
            GoToDesUsingAINav(airship);
        }
        private void GoToDesUsingAINav(Airship airship)
        {
            Airship flagShip = airship.StateController.GetFlagShip();

            if (airship.NavData.IsBackToNormalRoutine)
            {
                // An escort moves only when its flagship is moving or it has been left behind. The
                // flagship itself, or a ship with no flagship, steers unconditionally.
                if (flagShip != null && flagShip != airship)
                {
                    var flagMaxSpeed = flagShip.MovementSystem.GetCurrentAcceleration();
                    var flagPortStarboard = flagShip.MovementSystem.GetCurrentPortStarboard();

                    //if flagship is Accel, Deccel, Strafing, just follow the path 
                    if (flagMaxSpeed > 0.3f || flagMaxSpeed < -0.3f || flagPortStarboard > 0.3f || flagPortStarboard < -0.3f)
                    {
                        GotoDesFilterPlayer(airship);
                    }
                    //When Completely Stop follow the destination path
                    else
                    {
                        //if flagship isnt flag and being left behind, follow the path also
                        if (airship.StateController.IsShipHasLeftBehind)
                        {
                            GotoDesFilterPlayer(airship);
                        }
                    }
                }
                else
                {
                    GotoDesFilterPlayer(airship);
                }

            }
            else
            {
                TravelAiNavigator.OnDetectObstacle(airship);
            }
        }

        private void GotoDesFilterPlayer(Airship airship)
        {
            // With no waypoints there is nothing to steer to, so no control is set this tick.
            if (airship.StateController.ActionWaypoints == null || airship.StateController.ActionWaypoints.Length == 0)
                return;

            Vector3 selfPos = airship.Position();
            var airshipState = airship.StateController;
            var airshipMovement = airship.MovementSystem;
            var stateActionWaypoints = airshipState.ActionWaypoints;
            var shipTransform = airship.transform;


            //Player Escort Station Changer
            if (airship.controlMode == AirshipControlMode.PlayerEscortAI)
            {
                if (PlayerManager.Inst.Airship.CruisingProcesser.DriveIsActivated)
                {
                    targetPos = stateActionWaypoints[1].position;
                    Debug.DrawLine(selfPos, stateActionWaypoints[1].position, new Color(1f, 0.38f, 0.65f));
                }
                else
                {
                    targetPos = stateActionWaypoints[0].position;
                    Debug.DrawLine(selfPos, stateActionWaypoints[0].position, new Color(.25f, 1f, .21f));
                }
            }
            else
            {
                targetPos = stateActionWaypoints[0].position;
                Debug.DrawLine(selfPos, stateActionWaypoints[0].position, new Color(.25f, 1f, .21f));
            }
            relativePos = targetPos - selfPos;
            
            // A positive dot means the target lies in the front half-space of the ship; a target
            // 45° off the bow gives about 0.71.
            if (Vector3.Dot(shipTransform.forward, relativePos.normalized) > 0) //object is in front of the ship
            {
                Debug.DrawLine(selfPos, stateActionWaypoints[0].position, new Color(.25f, 1f, .21f));
                var accel = PhysicsHelper.CalculateShipAcceleration(airship, targetPos);


                //Handle Player Escort
                if (airshipState.GetFlagShip() == airship && IsHasShipLeftBehind(airship))
                {
                    airshipMovement.ControlAcceleration(accel.z * 0.5f);
                    airshipMovement.ControlPortStarboard(accel.x);
                }
                else
                {
                    // During cruise, an escort steering for index 1 is pulled back toward its slot
                    // at index 0. When the slot is more than 10 units away (squared distance 100),
                    // a sideways component beyond 0.2 of the unit direction forces full strafe
                    // that way. A slot behind the ship sets forward throttle to 0.5.
                    if (airship.controlMode == AirshipControlMode.PlayerEscortAI)
                        if (PlayerManager.Inst.Airship.CruisingProcesser.DriveIsActivated)
                        {
                            var distanceToBasePlayer = shipTransform.InverseTransformDirection(stateActionWaypoints[0].position - selfPos);
                            if (distanceToBasePlayer.sqrMagnitude > 100)
                            {
                                if (distanceToBasePlayer.normalized.x > 0.2f) accel.x = 1;
                                else if (distanceToBasePlayer.normalized.x < -0.2f) accel.x = -1;

                                if (distanceToBasePlayer.normalized.z < 0) accel.z = 0.5f;
                            }
                        }

                    // A ship flagged as ahead of its flagship uses half throttle, so an accel.z of
                    // 0.8 becomes 0.4.
                    float spacing = airshipState.IsInFrontFlagShip ? .5f : 1;
                    airshipMovement.ControlAcceleration(accel.z * spacing);
                    airshipMovement.ControlPortStarboard(accel.x);
                }

                //Handle Turning
                if (relativePos.sqrMagnitude > 30f * 30f)
                {
                    Quaternion newRotation = Quaternion.LookRotation(relativePos, shipTransform.up);
                    airshipMovement.ControlTurning(PhysicsHelper.CalculateShipTurning(airship, newRotation));
                }

                else
                {
                    airshipMovement.ControlTurning(PhysicsHelper.CalculateShipTurning(airship, stateActionWaypoints[0].rotation));
                }
            }
            else //object is behind the ship
            {
                //Need to Turning
                if (relativePos.sqrMagnitude > 50f * 50f)
                {
                    Quaternion newRotation = Quaternion.LookRotation(relativePos, shipTransform.up);
                    airshipMovement.ControlTurning(PhysicsHelper.CalculateShipTurning(airship, newRotation));
                }
                //No need to Turn but need to accelerate to make turn faster
                else
                {
                    Vector3 accel = PhysicsHelper.CalculateShipAcceleration(airship, targetPos);
                    airshipMovement.ControlAcceleration(accel.z);
                }
            }
        }

        /// <summary>
        /// Sets two flags on this ship from where the flagship sits relative to its bow. The
        /// flagship itself, or a ship without a flagship, leaves both flags unchanged.
        /// </summary>
        private void CheckIsBehindFromFlagShip(Airship airship)
        {
            var flagShip = airship.StateController.GetFlagShip();
            if (flagShip == null || flagShip == airship) return;

            Vector3 positionFromFlag = flagShip.transform.position - airship.Position();

            // Left behind means more than twice the formation distance away. A formation distance
            // of 100 gives a 200 threshold, compared in squared form as 40000.
            float formationSpace = airship.StateController.FleetFormationDistance * 2f;

            bool isInFront = Vector3.Dot(airship.transform.forward, positionFromFlag.normalized) > 0;
            bool farAway = positionFromFlag.sqrMagnitude > formationSpace * formationSpace;

            // Left behind needs the flagship both ahead and beyond that distance. A flagship that
            // is not ahead marks this ship as in front, whatever the distance.
            airship.StateController.IsShipHasLeftBehind = isInFront && farAway;
            airship.StateController.IsInFrontFlagShip = !isInFront;
        }

        /// <summary>
        /// True when any ally other than this ship carries the left-behind flag; an empty ally list
        /// gives false.
        /// </summary>
        private bool IsHasShipLeftBehind(Airship airship)
        {
            var allyShips = airship.StateController.GetAllyShips();
            if (allyShips.Count == 0)
                return false;

            foreach (var ship in allyShips)
            {
                if (ship != airship)
                {
                    if (ship.StateController.IsShipHasLeftBehind)
                        return true;
                }
            }
            return false;
        }
    }
}
