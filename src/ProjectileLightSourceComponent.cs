/*
 * Sets up a light-source particle system from shared values on ProjectilesManager.Inst. The energy
 * type picks the start colour, the size enum picks the start size, and isBeamType chooses between
 * a looping 0.1 s emission and a one-shot 1 s emission. Init runs from both OnEnable and
 * OnValidate, so inspector edits reapply the values in the editor; during play it applies only
 * once per component.
 */
using System.Linq;
using UnityEngine;

public class ProjectileLightSourceComponent : MonoBehaviour
{
	public enum EEnergyType
	{
		None = 0,
		Gunpowder,
		Mana,
		Heat,
		Physical,
		CompulsiveBeam
	}

	public enum ESize
	{
		None = 0,
		Small,
		Medium,
		Large
	}

	public enum EUsage
	{
		None = 0,
		OnFired,
		OnExplode,
		OnTravel,
	}
	
    [Header("Config")]
    [SerializeField] private EEnergyType energyType;
    [SerializeField] private ESize size;
    [SerializeField] private EUsage usage;

    [SerializeField] private bool isBeamType;

    [Header("Setup")]
    [SerializeField] private ParticleSystem ps;

    private float particleSize;
    private Color particleColor;
    bool bInitialized = false;
   

    private void OnValidate()
    {
        Init();
    }

    private void OnEnable()
    {
        Init();
    }

    private void Init()
    {
        // Returning here leaves bInitialized false, so a later OnEnable tries again once the
        // manager exists.
        if (ProjectilesManager.Inst == null) return;

        // Outside play mode this guard never returns early, so every inspector change reapplies
        // the values.
        if (Application.isPlaying && bInitialized)
        {
            return;
        }

        // Cache param from Projectile Manager
        switch (energyType)
		{
            case EEnergyType.Gunpowder:
                particleColor = ProjectilesManager.Inst.gunPowderLightCol;
                break;
			case EEnergyType.Mana:
                particleColor = ProjectilesManager.Inst.manaLightCol;
                break;
            case EEnergyType.Heat:
                particleColor = ProjectilesManager.Inst.heatLightCol;
                break;
            case EEnergyType.Physical:
                particleColor = ProjectilesManager.Inst.physicalLightCol;
                break;
            case EEnergyType.CompulsiveBeam:
                particleColor = ProjectilesManager.Inst.compulsiveLightCol;
                break;
            // For None, the colour and size fields keep whatever they already held. If nothing was
            // ever set, that is the default: zero size and transparent black.
            case EEnergyType.None:
                break;                
        }		

		switch (size)
		{
			case ESize.Small:
				particleSize = ProjectilesManager.Inst.smallSize;
				break;
			case ESize.Medium:
                particleSize = ProjectilesManager.Inst.mediumSize;
                break;
			case ESize.Large:
                particleSize = ProjectilesManager.Inst.largeSize;
                break;
			case ESize.None:
				break;                
        }

		switch (usage)
		{
			case EUsage.None: break;
			case EUsage.OnFired: break;
			case EUsage.OnExplode: break;
			case EUsage.OnTravel: break;               
        }

        // start assigning param to each particle system
        bool isInGameScene = ps.isPlaying;
        var main = ps.main;        
        // startSize and startColor are struct copies, so the modified curve and colour must be
        // assigned back to the main module to take effect.
        var curve = main.startSize;
        curve.constant = particleSize;
        main.startSize = curve;
        var col = main.startColor;
        col.color = particleColor;
        main.startColor = col;

        // When the system is already playing, it is stopped before the duration changes and
        // restarted afterwards, because Unity does not allow the duration to be changed while a
        // system plays.
        if (isBeamType)
        {
            if(isInGameScene)
                ps.Stop();
            // Set duration as much as possible, so we won't be able to see strip behavior of particle
            main.duration = 0.1f; 
            if (isInGameScene)
                ps.Play();
            main.loop = true;
        }
        else
        {
            if (isInGameScene)
                ps.Stop();
            main.duration = 1f;
            if (isInGameScene)
                ps.Play();
            main.loop = false;
        }

        bInitialized = true;
	}
}
