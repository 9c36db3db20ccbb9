/*
 * Controls an airship's wake. The regular wave particle systems are started and stopped together.
 * At most one divergent wave is held at a time; it is spawned under divergentParent and given the
 * AirshipVFX found on the grandparent. Releasing a wave detaches it from the airship so that its
 * own controller fades it out, or it is destroyed at once. Either way, this group drops its
 * references to it.
 */
using UnityEngine;

public class ShipWaveParticleGroup : MonoBehaviour
{
    [Header("Setup")]
    [SerializeField] ParticleSystem[] particles;
    [SerializeField] ParticleSystem divergentWavePrefab;
    [SerializeField] private Transform divergentParent;

    private ParticleSystem currentActiveDvgWave;
    private DivergentWaveController currentDvgController;
    private AirshipVFX airshipVfxComp;
    /// <summary>
    /// Start assumes this object sits two levels below the AirshipVFX object. That reference is
    /// handed to each spawned wave for its direction checks.
    /// </summary>
    void Start()
    {
        // Access airship VFX for specifying right moving direction
        airshipVfxComp = transform.parent.parent.GetComponent<AirshipVFX>();
    }

	public void PlayRegularWave()
	{
        for (int i=0; i< particles.Length; i++)
        {
            particles[i].Play();
        }
	}

    public void StopRegularWave()
    {
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].Stop();
        }
    }

    public void SpawnDivergentWave()
    {
        // Any previous wave is destroyed rather than faded, so a new spawn never overlaps one that
        // is still attached.
        if (currentActiveDvgWave != null || currentDvgController != null)
        {
            ReleaseDvgWave(destroyInsteadOfFade: true);
        }

        if (divergentWavePrefab)
        {
            ParticleSystem go = Instantiate(divergentWavePrefab, divergentParent);
            currentActiveDvgWave = go;
            currentActiveDvgWave.Play();
            // Zeroing the local position puts the new wave at divergentParent's origin.
            currentActiveDvgWave.transform.localPosition = Vector3.zero;
            currentActiveDvgWave.GetComponent<ParticleSystemRenderer>().enabled = true;

            currentDvgController = currentActiveDvgWave.GetComponent<DivergentWaveController>();
            currentDvgController.airshipVfx = this.airshipVfxComp;
            currentDvgController.Activate();
        }
    }

    private void FadeoutDvgWave()
    {
        if (currentActiveDvgWave == null || currentDvgController == null)
        {
            return;
        }

        currentDvgController.StartFadeOut();
    }

    public void ReleaseDvgWave(bool destroyInsteadOfFade = false)
    {
        if (currentActiveDvgWave == null || currentDvgController == null)
        {
            return;
        }

        if (!destroyInsteadOfFade)
        {
            FadeoutDvgWave();
        }

        // Detach from parent, no longer child of Airship
        currentActiveDvgWave.transform.SetParent(null);

        // Once detached, a fading wave stays in world space instead of following the airship. Only
        // the destroy path removes it immediately.
        if(destroyInsteadOfFade && currentActiveDvgWave != null)
        {
            Destroy(currentActiveDvgWave.gameObject);
        }

        currentActiveDvgWave = null;
        currentDvgController = null;
    }

    public void Reorigin()
    {
        // This happens when there's divergent wave and the play is respawn....
        if (currentActiveDvgWave != null)
        {
            // Respawning through SpawnDivergentWave destroys the current wave and creates a fresh
            // one at the parent's origin.
            SpawnDivergentWave();
        }        
    }
}
