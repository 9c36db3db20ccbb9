/*
 * Sets a retreat destination by mirroring the enemy fleet's centre through the ship. The centre
 * averages this ship's position with those of all active enemies. The point on the opposite side,
 * at the same distance, becomes the ship's destination in world coordinates.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Actions/RetreatApproachDestinationAction")]
    public class RetreatApproachDestinationAction : BaseTalentAction
    {
        public override void Act(Airship airship)
        {
            FindApproachDestination(airship);
        }

        private void FindApproachDestination(Airship airship)
        {
            //Calculate Center Point of Enemy
            Vector3 totalDistance = airship.transform.position;
            List<Airship> enemyAirship = airship.StateController.GetEnemyShips();
            int activeEnemyAirshipCount = 1; // initially 1 because get add in total distance at start
            for (int listIndex = 0; listIndex < enemyAirship.Count; listIndex++)
            {
                // Null and inactive enemies are skipped, so they neither shift the centre nor
                // raise the divisor.
                if (enemyAirship[listIndex] != null && enemyAirship[listIndex].gameObject.activeSelf)
                {
                    totalDistance += enemyAirship[listIndex].Position();
                    activeEnemyAirshipCount++;
                }
            }
            if (activeEnemyAirshipCount > 0)
            {
                totalDistance /= activeEnemyAirshipCount;
            }
            float currentDistance = Vector3.Distance(totalDistance, airship.transform.position);

            //Find Position from Center to Self Position
            if (SceneManager.GetActiveScene().name == "TestAction")
            {
                totalDistance = (airship.transform.position
                    + airship.StateController.GetEngagedTarget().transform.position) / 2;
            }

            // Negating the local-space point and converting it back mirrors it through the ship.
            // An unrotated ship at the origin with one enemy at (200,0,0) gets a centre of
            // (100,0,0) and a destination of (-100,0,0).
            Vector3 dirToCenter = airship.transform.InverseTransformPoint(totalDistance);
            dirToCenter *= -1;
            float dot = Vector3.Angle(Vector3.forward, totalDistance);
            Vector3 dotResult = airship.transform.TransformPoint(dirToCenter);
            airship.StateController.SetDestinationPos(
                WorldOriginManager.GetWorldCoordsFromScenePos(dotResult));

            Debug.DrawLine(airship.transform.position, dotResult);
        }
    }
}
