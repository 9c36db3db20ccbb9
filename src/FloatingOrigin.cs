/*
 * Keeps the camera near the world origin by shifting the whole scene back whenever the camera
 * strays too far horizontally. On such a frame, every root transform is moved by the camera's xz
 * offset, along with its trail points. World-space particles are shifted too. Then each
 * rigidbody's sleep threshold is set by its new distance from the origin. The particle buffer is
 * kept between shifts and reused.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class FloatingOrigin : MonoBehaviour
{
    //the points at which the floating origin recenters
    public float threshold = 100.0f;
    public float physicsThreshold = 1000.0f;
    //the default sleep threshold for entities sent to sleep.
    public float defaultSleepThreshold = 0.14f;

    
    
    private ParticleSystem.Particle[] parts;
    
    void LateUpdate()
    {
        //get your own xz position in the world and check to see if you have exceeded your threshold.
        Vector3 cameraPosition = gameObject.transform.position;
        // Height is dropped, so only horizontal distance triggers a shift and heights stay
        // unchanged; with the camera at (60, 500, 90) the distance is about 108.2, over the
        // default 100, so everything moves by (-60, 0, -90).
        cameraPosition.y = 0;
        if (cameraPosition.magnitude > threshold)
        {
            //this offsets the world by -camera.position
            
            Transform[] objects = FindObjectsOfType(typeof(Transform)) as Transform[];
            foreach (Transform t in objects)
            //offset all transforms that don't have a parent i.e. em_root, cockpit, waypoints etc.
            {
                // Only root objects are moved, because children follow their parents and moving
                // them as well would shift them twice.
                if(t.parent==null)
                {
                    TrailRenderer[] trails = t.gameObject.GetComponentsInChildren<TrailRenderer>();
                    if(trails.Length>0)
                    {
                        // The object is inactive while its trail points and transform change, then
                        // reactivated, so the jump is not recorded as a new trail segment.
                        t.gameObject.SetActive(false);
                        foreach(TrailRenderer trail in trails)
                        {
                            Vector3 point;
                            for(int i=0;i<trail.positionCount;i++)
                            {
                                 // Trail points are in world space, so they get the same offset as
                                 // the transform.
                                 point = trail.GetPosition(i)-cameraPosition;
                                 trail.SetPosition(i,point); 
                            }
                        }
                         t.position -= cameraPosition;
                        t.gameObject.SetActive(true);
                    }
                    else
                    {
                        t.position -= cameraPosition;
                    }
                }             
            }
            //offset all particle systems
            ParticleSystem[] systems = FindObjectsOfType(typeof(ParticleSystem)) as ParticleSystem[];
            foreach (ParticleSystem system in systems)
            {
                // Local-space particles move with their transform, so only world-space systems
                // need their particles moved.
                if (system.main.simulationSpace == ParticleSystemSimulationSpace.World)
                {
                    int length = system.maxParticles;
                    if (length > 0)
                    {
                        //enumerate and offset the particles.
                        bool isPaused = system.isPaused;
                        bool isPlaying = system.isPlaying;

                        // Pausing keeps the particles from advancing between GetParticles and
                        // SetParticles, and the system plays again afterwards only if it was
                        // playing before.
                        if (!isPaused)
                            system.Pause();

                        // The buffer is shared by all systems and grows only when too small:
                        // systems with 100 and then 500 max particles leave a 500-slot buffer for
                        // later shifts.
                        if (parts == null || parts.Length < length)
                        {
                            parts = new ParticleSystem.Particle[length];
                        }

                        // Only the live particles returned here are offset and written back; the
                        // rest of the buffer is ignored.
                        int particleCount = system.GetParticles(parts);

                        for (int i = 0; i < particleCount; i++)
                        {
                            parts[i].position -= cameraPosition;
                        }

                        system.SetParticles(parts, particleCount);

                        if (isPlaying)
                            system.Play();
                    }
                }
            }

            // A physicsThreshold of zero or less turns off the sleep adjustment.
            if(physicsThreshold>0)
            {
                float sqrPhysicsThreshold = physicsThreshold*physicsThreshold;
                Rigidbody[] rigs = FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
                foreach(Rigidbody rig in rigs)
                {
                    // Squared distances are compared, so a threshold of 1000 is checked against
                    // 1,000,000; positions are read after the shift above.
                    if(rig.gameObject.transform.position.sqrMagnitude > sqrPhysicsThreshold)
                    {
                         // A maximum sleep threshold lets far bodies go to sleep, while nearer
                         // ones get the default back.
                         rig.sleepThreshold = float.MaxValue;
                    }
                    else
                    {
                        rig.sleepThreshold = defaultSleepThreshold;
                    }
                }
            }
        }
    }
}
