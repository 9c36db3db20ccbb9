/*
 * Turns an airship's rigidbody into a sinking body. StartSinking keeps a random subset of the
 * ship's collider centres, weighted toward one side, frees all constraints and turns on gravity.
 * While sinking is active, FixedUpdate splits a fixed upward force across those points, scaled by
 * how far each lies below world y = 0. Init must run before the other methods. Reset restores the
 * pose, drag and constraints, while decay and explosion effects are started separately.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public partial class ShipSinking : MonoBehaviour
{
    private Vector3[] voxelCenters;
    [SerializeField] public float density = 1.1f;

    [Range(0f, 1f)]
    [SerializeField] private float normalizedVoxelSize = 0.5f;

    Airship currentAirship;
    Collider collider;
    Rigidbody rigidbody;

    float initialDrag;
    float initialAngularDrag;
    RigidbodyConstraints defalutConstraints;
    ShipDecay shipDecayScript;
    AirshipVFX airshipVFXScript;

    private bool isPlaying = false;

    public void Init(Airship airship)
    {
        currentAirship = airship;
        rigidbody = GetComponent<Rigidbody>();
        initialDrag = rigidbody.drag;
        initialAngularDrag = rigidbody.angularDrag;
        defalutConstraints = rigidbody.constraints;
        shipDecayScript = currentAirship.GetComponent<ShipDecay>();
        airshipVFXScript = currentAirship.GetComponent<AirshipVFX>();
    }

    public void StartSinking()
    {   
        currentAirship.AirshipEffect.TrailTurnOff();
        
        collider = currentAirship.MasterCollider;
            
        List<Vector3> voxelCenterList = new List<Vector3>();
        foreach (var voxel in currentAirship.PartSystem.ColliderList)
        {
            // The side roll weights which collider centres are kept as lift points. Force is
            // shared equally per point, so the side with more points gets more lift and the ship
            // lists. A centre at exactly x = 0 is never kept.
            int sinkingLeftOrRight = Random.Range(0, 2);
            // If sinkingLeft, add check 20% of X chance, if sinkingRight, add check 80% of X chance
            if (sinkingLeftOrRight == 0)
            {
                // Random.Range with ints excludes the maximum, so sinkingTo runs from 0 to 98: the
                // check < 20 passes 20 of 99 values, and < 80 passes 80.
                int sinkingTo = Random.Range(0, 99);
                if ((voxel.center.x < 0 && sinkingTo < 20) || (voxel.center.x > 0 && sinkingTo < 80))
                {
                    voxelCenterList.Add(voxel.center);
                }
            }
            else
            {
                int sinkingTo = Random.Range(0, 99);
                if ((voxel.center.x < 0 && sinkingTo < 80) || (voxel.center.x > 0 && sinkingTo < 20))
                {
                    voxelCenterList.Add(voxel.center);
                }
            }
        }

        voxelCenters = voxelCenterList.ToArray();

        rigidbody.constraints = RigidbodyConstraints.None;
        currentAirship.ResetRigidbody(false);
        rigidbody.useGravity = true;
        
        // Drag drops to between 0% and 30% of its starting value so the ship falls freely, and
        // angular drag drops to between 60% and 80%.
        rigidbody.drag = initialDrag * Random.Range(0.0f, 0.3f);
        rigidbody.angularDrag = initialAngularDrag * Random.Range(0.6f, 0.8f);
        
        isPlaying = true;
    }

    public void StartPlayDecay()
    {
        if (shipDecayScript != null)
        {
            shipDecayScript.ShipSinkingCheck(true);
        }
    }

    public void StartPlayExplosion()
    {
        if(airshipVFXScript != null)
        {
            airshipVFXScript.ResetDamageVFX();
        }

        if (shipDecayScript != null)
        {
            shipDecayScript.PlayExplosion();
        }
        
        AkSoundEngine.PostEvent("Play_Des_Ship_Explode_Large", currentAirship.gameObject);
        currentAirship.ShipAnimation.SetEngineSoundState(false);
    }

    public void Reset()
    {
        isPlaying = false;
        
        if (shipDecayScript != null)
        {
            shipDecayScript.ShipSinkingCheck(false);
        }

        // rigidbody is only set by Init, so without Init the pose is left untouched.
        if(rigidbody == null) 
            return;

        Vector3 position = rigidbody.transform.localPosition;
        // Zeroing the local y and the rotation returns the ship to its level resting pose.
        position.y = 0;

        rigidbody.transform.localPosition = position;

        rigidbody.rotation = Quaternion.identity;

        rigidbody.drag = initialDrag;
        rigidbody.angularDrag = initialAngularDrag;
        rigidbody.constraints = defalutConstraints;
        rigidbody.useGravity = false;
    }

    public bool IsPlaying()
    {
        return isPlaying;
    }

    public void Update()
    {
        if (isPlaying)
        {
            // Keeps the body awake for the whole time it is sinking.
            if (rigidbody.IsSleeping())
            {
                rigidbody.WakeUp();
            }
        }
    }

    protected virtual void FixedUpdate()
    {
        if (!isPlaying)
            return;

        Vector3 buoyancyForce = CalculateMaxBuoyancyForce();

        // If no centres were kept, no buoyancy is applied and the ship falls under gravity alone;
        // this also avoids dividing by zero.
        if (voxelCenters.Length == 0)
            return;

        Vector3 voxelForce = buoyancyForce / voxelCenters.Length;
        var localBound = collider.bounds;
        // The voxel height is the collider's bounds height times normalizedVoxelSize: for example,
        // a height of 10 and 0.5 gives 5.
        var normalizedVoxelSizeWorld = localBound.size.y * normalizedVoxelSize;

        float averageSubmersion = 0;

        for (int c = 0; c < voxelCenters.Length; c++)
        {
            var voxelCenter = voxelCenters[c];
            Vector3 worldVoxelCenter = transform.TransformPoint(voxelCenter);

            // This is the fraction of the voxel below y = 0. With a size of 5, a centre at y = 0
            // gives (0 + 2.5) / 5 = 0.5; at -2.5 or lower it clamps to 1, and at 2.5 or higher to
            // 0.
            float submerged = Mathf.Clamp((0f - worldVoxelCenter.y + normalizedVoxelSizeWorld / 2) / normalizedVoxelSizeWorld, 0f, 1f);

            averageSubmersion += submerged;

            Vector3 localForce = voxelForce * submerged;

            rigidbody.AddForceAtPosition(localForce, worldVoxelCenter);

            Debug.DrawLine(worldVoxelCenter, worldVoxelCenter + localForce.normalized, Color.blue);
        }

        averageSubmersion /= voxelCenters.Length;
    }

    /// <summary>
    /// Full lift is mass / density times reverse gravity. For example, a mass of 1100 with density
    /// 1.1 gives 1000 × 9.81 ≈ 9810 N upward under default gravity. Any density above 1 keeps full
    /// lift below the ship's weight.
    /// </summary>
    private Vector3 CalculateMaxBuoyancyForce()
    {
        // Get the 'flotation coefficient' that relates the mass and density of our object
        float massDensity = rigidbody.mass / density;

        // Multiply the required float force by the reverse gravity vector to find how much force
        // we need to stop our shape being pulled on the Y axis via our chosen gravity vector
        Vector3 localReverseGravity = -Physics.gravity;

        return 1.0f * massDensity * localReverseGravity;
    }
}
