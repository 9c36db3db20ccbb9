/*
 * Drives a ship's damage and sinking visuals from an integrity value pushed in through
 * IntegrityNumUpdate and a sinking flag set through ShipSinkingCheck. While afloat, Update keeps
 * writing _ShipIntegrity to every child renderer and sets damage-particle emission while integrity
 * is below 1. While sinking, Update counts down the fade and switches particles to emit by
 * distance. The private fields are mirrored into the serialized debug fields each frame for
 * inspection.
 */
using UnityEngine;

public class ShipDecay : MonoBehaviour
{
    [SerializeField] Renderer[] shipRenderers;
    float shipExpire = 1f;
    [SerializeField] [Header("Debug")] bool sink;
    [SerializeField] [Range(0f, 1f)] float integrity;
    [SerializeField] [Range(0f, 1f)] float fade;

    float IntegrityNumber = 0;

    public Transform shipModel;
    public Renderer[] ShipMeshesRenderers;
    public Material[] ShipMeshesOpaque;
    public Material[] ShipMeshesTransparent;
    MaterialPropertyBlock ShipMeshesPropBlock;

    public ParticleSystem[] DamageParticles;
    ParticleSystem.EmissionModule DamageParticleEmitter;
    /// <summary>
    /// particleSpawnRate, particleSpawnThreshold and SunkenMultiplier are indexed in step with
    /// DamageParticles and must be at least as long.
    /// </summary>
    public float[] particleSpawnRate;
    public float[] particleSpawnThreshold;
    public float[] SunkenMultiplier;

    public ParticleSystem[] TrailParticles;
    public ParticleSystem[] ExplosionParticles;

    bool shipSinking = false;
    float particleExpire;

    void Awake()
    {
        ShipMeshesPropBlock = new MaterialPropertyBlock();
    }

    void Start()
    {
        // This replaces any serialized renderer list with every renderer under shipModel, so
        // updates made before Start use the serialized array.
        shipRenderers = shipModel.GetComponentsInChildren<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        sink = shipSinking;
        integrity = IntegrityNumber;
        fade = shipExpire;

        // Appearance keeps updating until both countdowns have reached zero.
        if (shipSinking)
        {
            if (shipExpire > 0 || particleExpire > 0)
            {
                ShipSinkingAppearanceUpdate();
            }
        }
        else if (IntegrityNumber < 1.0f)
        {
            ShipDamageUpdate();
        }
    }

    void ShipDamageUpdate()
    {
        for (int i = 0; i < shipRenderers.Length; i++)
        {
            shipRenderers[i].GetPropertyBlock(ShipMeshesPropBlock);
            // IntegrityNumber starts at 0, so an unfed ship renders as fully damaged.
            ShipMeshesPropBlock.SetFloat("_ShipIntegrity", Mathf.Clamp01(IntegrityNumber));
            shipRenderers[i].SetPropertyBlock(ShipMeshesPropBlock);
        }

        for (int i = 0; i < DamageParticles.Length; i++)
        {
            // A system emits once integrity is at or below its threshold.
            if (particleSpawnThreshold[i] >= IntegrityNumber)
            {
                if (DamageParticles[i] != null)
                {
                    DamageParticleEmitter = DamageParticles[i].emission;
                    // The rate scales from 30% at integrity 1 to 100% at integrity 0. For example,
                    // rate 10 at integrity 0.5 gives 10 × (0.3 + 0.35) = 6.5.
                    DamageParticleEmitter.rateOverTimeMultiplier = particleSpawnRate[i] * (0.3f + (1f - IntegrityNumber) * 0.7f);
                    DamageParticleEmitter.rateOverDistance = 0;
                }
            }
            else
            {
                if (DamageParticles[i] != null)
                {
                    DamageParticleEmitter = DamageParticles[i].emission;
                    DamageParticleEmitter.rateOverTimeMultiplier = 0;
                    DamageParticleEmitter.rateOverDistance = 0;
                }
            }
        }
    }

    void ShipSinkingAppearanceUpdate()
    {
        IntegrityNumber = 0;

        // At 0.125 per second the fade goes from 1 to 0 in 8 seconds, and particleExpire, starting
        // at 0.66, reaches 0 after about 5.3 seconds.
        shipExpire = shipExpire -= Time.deltaTime * 0.125f;
        particleExpire = particleExpire -= Time.deltaTime * 0.125f;

        for (int i = 0; i < shipRenderers.Length; i++)
        {
            shipRenderers[i].GetPropertyBlock(ShipMeshesPropBlock);
            ShipMeshesPropBlock.SetFloat("_ShipFade", Mathf.Clamp01(shipExpire));
            shipRenderers[i].SetPropertyBlock(ShipMeshesPropBlock);
        }

        for (int i = 0; i < DamageParticles.Length; i++)
        {
            DamageParticleEmitter = DamageParticles[i].emission;
            DamageParticleEmitter.rateOverTimeMultiplier = 0;
            // Emission now depends on distance travelled rather than time, and it shrinks as
            // particleExpire falls.
            DamageParticleEmitter.rateOverDistance = particleSpawnRate[i] * particleExpire * SunkenMultiplier[i];
        }
    }

    public void IntegrityNumUpdate(float integrityNumPercentage)
    {
        if (!shipSinking)
        {
            IntegrityNumber = integrityNumPercentage;
            // Updating while afloat refills both countdowns, so the next sink starts from full
            // visibility.
            shipExpire = 1f;
            particleExpire = shipExpire * 0.66f;

            ShipDamageUpdate();
        }
        else
        {
            // While sinking, incoming values are ignored and integrity stays at 0.
            IntegrityNumber = 0f;
        }
    }

    public void ShipSinkingCheck(bool sinking)
    {
        if (sinking)
        {
            for (int i = 0; i < TrailParticles.Length; i++)
            {
                TrailParticles[i].Stop();
            }
        }
        else
        {
            for (int i = 0; i < TrailParticles.Length; i++)
            {
                // Leaving the sinking state restarts the trails and restores full visibility at
                // once.
                TrailParticles[i].Play();
            }

            for (int i = 0; i < shipRenderers.Length; i++)
            {
                shipRenderers[i].GetPropertyBlock(ShipMeshesPropBlock);
                ShipMeshesPropBlock.SetFloat("_ShipFade", 1f);
                shipRenderers[i].SetPropertyBlock(ShipMeshesPropBlock);
            }
        }

        shipSinking = sinking;
    }

    public void PlayExplosion()
    {
        for (int i = 0; i < ExplosionParticles.Length; i++)
        {
            ExplosionParticles[i].Play();
        }
    }
}
