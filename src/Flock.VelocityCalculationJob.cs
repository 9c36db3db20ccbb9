/*
 * Computes one flocking step with two parallel transform jobs that share objectVelocities and
 * objectPositions, both indexed by the transform index i. VelocityCalculationJob scans every
 * position and adds weighted alignment, separation, cohesion and centre-attraction terms to each
 * velocity. PositionUpdateJob then clamps that velocity, turns the yaw toward it, moves the
 * transform and writes the position back for the next velocity pass.
 */
using Unity.Burst;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Jobs;

public partial class Flock : MonoBehaviour
{
	[BurstCompile]
	private partial struct VelocityCalculationJob : IJobParallelForTransform
	{
		public NativeArray<Vector3> objectVelocities;
		public NativeArray<Vector3> objectPositions;
		/// <summary>
		/// The radii are compared with squared distances, so they are in squared units: a value of
		/// 25 admits neighbours within 5 units.
		/// </summary>
		public float alignmentRadius;
		public float separationRadius;
		public float cohesionRadius;
		public float boundRadius;
		public float alignmentWeight;
		public float separationWeight;
		public float cohesionWeight;
		public float attractionWeight;
		public Vector3 center;

		public void Execute(int i, TransformAccess transform)
		{
			Vector3 averageVelocity = Vector3.zero;
			Vector3 separationForce = Vector3.zero;
			Vector3 averagePosition = Vector3.zero;
			int alignmentCount = 0;
			int cohesionCount = 0;
			Vector3 currentPos = objectPositions[i];
			for (int j = 0; j < objectPositions.Length; j++)
			{
				Vector3 otherPos = objectPositions[j];

				// Skipping equal positions drops the object itself and any co-located neighbour,
				// which also keeps distanceSqr nonzero for the division below.
				if (otherPos == currentPos)
					continue;

				Vector3 currentToOtherPos = currentPos - otherPos;

				float distanceSqr = currentToOtherPos.sqrMagnitude;
				if (distanceSqr < alignmentRadius)
				{
					averageVelocity += objectVelocities[j];
					alignmentCount++;
				}

				if (distanceSqr < separationRadius)
				{
					// Each neighbour pushes away with length 1/distance: a neighbour 2 units off
					// adds a vector 0.5 long.
					separationForce += currentToOtherPos / distanceSqr;
				}

				if (distanceSqr < cohesionRadius)
				{
					averagePosition += otherPos;
					cohesionCount++;
				}
			}

			if (alignmentCount > 0)
			{
				averageVelocity /= alignmentCount;
			}

			if (cohesionCount > 0)
			{
				averagePosition /= cohesionCount;
				// Subtracting currentPos turns the neighbours' centroid into an offset pointing
				// toward it.
				averagePosition -= currentPos;
			}

			//This is the algorithm part
			Vector3 deltaVelocity = objectVelocities[i];
			if (alignmentWeight > 0)
			{
				deltaVelocity += averageVelocity * alignmentWeight;
			}

			if (separationWeight > 0)
			{
				deltaVelocity += separationForce * separationWeight;
			}

			if (cohesionWeight > 0)
			{
				deltaVelocity += averagePosition * cohesionWeight;
			}

			if (attractionWeight > 0)
			{
				// boundRadius must be nonzero; an object 20 units from center with boundRadius 10
				// gets a pull of length 2 before weighting.
				Vector3 attractionForce = (center - currentPos) / boundRadius;
				deltaVelocity += attractionForce * attractionWeight;
			}

			objectVelocities[i] = deltaVelocity;
		}
	}

	[BurstCompile]
	private partial struct PositionUpdateJob : IJobParallelForTransform
	{
		public NativeArray<Vector3> objectVelocities;
		public NativeArray<Vector3> objectPositions;
		public float jobDeltaTime;
		public float maxSpeed;

		public void Execute(int i, TransformAccess transform)
		{
			Vector3 velocity = objectVelocities[i];
			velocity = Vector3.ClampMagnitude(velocity, maxSpeed);

			float xzAngle = Vector3.SignedAngle(Vector3.forward, velocity, Vector3.up);
			Vector3 deltaRotation = Vector3.up * Mathf.LerpAngle(transform.rotation.eulerAngles.y, xzAngle, jobDeltaTime);

			// The step uses the full maxSpeed along the transform's current forward axis, not the
			// clamped velocity's length, and it happens before the new yaw is applied.
			transform.position += jobDeltaTime * maxSpeed * transform.localToWorldMatrix.MultiplyVector(new Vector3(0, 0, 1));
			transform.rotation = Quaternion.Euler(deltaRotation);

			objectPositions[i] = transform.position;
			objectVelocities[i] = velocity;
		}
	}
}
