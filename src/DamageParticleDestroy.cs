/*
 * Counts down fade and decay timers while Disappearing is set and scales each added system's
 * emission with the remaining fade fraction. Whenever the source system is not playing, all added
 * systems are stopped, and once the decay timer reaches zero this component removes itself.
 */
using UnityEngine;

public class DamageParticleDestroy : MonoBehaviour
{
    public ParticleSystem SourceParticle;
    public ParticleSystem[] AddParticle;
    public float[] AddParticleCount;
    public float DecayDuration;
    public float FadeDuration;
    bool Disappearing = false;
    float DecayTimer;
    float FadeTimer;

    ParticleSystem.EmissionModule AddEmission;

    private void Awake()
    {
        // The timers are filled only in Awake, so later changes to the durations do not restart
        // them.
        DecayTimer = DecayDuration;
        FadeTimer = FadeDuration;
        Disappearing = false;
    }
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Destroy(this) removes only this component, and the particle systems and game object
        // remain.
        if (DecayTimer <= 0)
        {
            Destroy(this);
        }

        if (Disappearing)
        {
            DecayTimer -= Time.deltaTime;
            FadeTimer -= Time.deltaTime;

            for(int x = 0; x < AddParticle.Length; x++)
            {
                if(AddParticle[x] != null)
                {
                    AddEmission = AddParticle[x].emission;
                    // Linear ramp: a count of 20 with FadeTimer at a quarter of FadeDuration gives
                    // 5 per second. AddParticleCount must be at least as long as AddParticle.
                    AddEmission.rateOverTime = AddParticleCount[x] * (FadeTimer / FadeDuration);
                }
            }
        }

        // This check runs every frame regardless of fading, so the added systems stop as soon as
        // the source stops.
        if (!SourceParticle.isPlaying)
        {
            for (int x = 0; x < AddParticle.Length; x++)
            {
                if (AddParticle[x] != null)
                {
                    AddParticle[x].Stop();
                }
            }
        }
    }


}
