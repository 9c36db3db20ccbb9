/*
 * Drives an airship's cosmetic feedback: damage smoke grouped by damaged grid cells, shield hit,
 * break and regeneration particles with their Wwise sounds, impact sparks, wake trails, landing
 * and lift effects, and cruise drive relays. Init must run before the shield or contact effects
 * are used, because it builds the particle container, finds the contact-hit system and subscribes
 * ShieldUpdate to the ship's shield state events. Damaged parts enter through UpdateDamagePart,
 * which merges touching parts into PartGroup clusters. Each frame, Update plays one scaled damage
 * particle per weak group, chooses the tier from the overall integrity, drops parts that have
 * recovered and sets the shield regeneration emission.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.Serialization;

public partial class AirshipVFX : MonoBehaviour
{
    [SerializeField, Header("Damage Particles")]
    public ParticleSystem impactParticle;
    /// <summary>
    /// Returned by GetImpactType; nothing else in this component reads it.
    /// </summary>
    [SerializeField]
    public ImpactType impactType;
    [SerializeField]
    public ParticleSystem DamageTier1Particle, DamageTier2Particle, DamageTier3Particle;

    [SerializeField, Header("Shield Particles")] public ParticleSystem ShieldParticle;
    /// <summary>
    /// Paired by index with shieldRegenRate and shieldRegenBaseRate, so both arrays need at least
    /// as many entries as this one.
    /// </summary>
    [SerializeField] public ParticleSystem[] ShieldRegenParticle;
    [SerializeField] public ParticleSystem ShieldFullParticle;
    [SerializeField] public ParticleSystem ShieldBackParticle;
    [SerializeField] public ParticleSystem ShieldBreakParticle;
    /// <summary>
    /// Turned toward each blocked hit so that its local rotation can be copied into the shield
    /// particle's shape rotation.
    /// </summary>
    [SerializeField, Header("Shield Components")] public GameObject ShieldPointer;
    [SerializeField] public Renderer ShieldRenderer;
    /// <summary>
    /// Per-system emission rates: Update adds the base rate to a share of the regen rate that grows
    /// from 0 to 1 over eight seconds after a hit.
    /// </summary>
    [Header("Shield Config")]
    [SerializeField]
    public float[] shieldRegenRate, shieldRegenBaseRate;
    [SerializeField]
    public float shieldBackThreshold;
    /// <summary>
    /// Found among the children in Init; if none is found it stays null and the cruise drive calls
    /// do nothing.
    /// </summary>
    [Header("Relay to Actual VFX component")]
    private AirshipVFXTrailHelper vfxComp;
    
    private ParticleSystem.ShapeModule ShieldShape;
    private ParticleSystem.MainModule shieldMain;
    private ParticleSystem.EmissionModule shieldRegenEmission;
    private float shieldDamage;
    /// <summary>
    /// Seconds since the last blocked hit or break, counted up in Update until it reaches 8;
    /// ShieldBlock and ShieldBroken reset it to 0.
    /// </summary>
    private float shieldRegenMultiplier;
    
    /// <summary>
    /// Scratch value that Update recomputes for each group from that group's average integrity
    /// before passing it to PlayParticle.
    /// </summary>
    private float particleMultiplier;
    private ResourceSystem.ShieldStates shieldStates;
    /// <summary>
    /// Overall ship integrity set by IntegrityCheck; the 0.33 and 0.66 cut-offs in Update treat it
    /// as a fraction from 0 to 1.
    /// </summary>
    private float overallIntegrity;
    /// <summary>
    /// Set by ShieldRegenFull and cleared by ShieldBlock; while it is set, Update will not start
    /// the regen particles.
    /// </summary>
    private bool shieldFull;
    private bool isEnableShieldSound = false;
    /// <summary>
    /// Records whether a play event was posted, so that ShieldUpdate posts no duplicate events and
    /// StopAllShieldVfxSounds stops only sounds that are actually playing.
    /// </summary>
    private bool isShieldHumPlaying = false;
    private bool isShieldGeneratePlaying = false;
    /// <summary>
    /// Damaged parts keyed by their origin cell, with parts spanning several cells stored once;
    /// Update removes entries whose integrity rises above 80.
    /// </summary>
    private Dictionary<Vector2Int, GenericPart> damageParts = new Dictionary<Vector2Int, GenericPart>();
    /// <summary>
    /// Clusters of damaged cells that touch edge to edge; each owns at most one damage particle
    /// instance.
    /// </summary>
    private List<PartGroup> partGroups = new();
    private List<PartGroup> emptyGroups = new();
    /// <summary>
    /// Shared by UpdateDamagePart and RemoveDamagePart for a part's footprint; PartGroup copies
    /// cells into its own dictionary, so clearing this list later does not alter any group.
    /// </summary>
    private List<Vector2Int> tmpPartIndices = new List<Vector2Int>();
    private List<Vector2Int> removeList = new List<Vector2Int>();
    /// <summary>
    /// Parent of every damage particle instance; PartGroup places each instance at its group's
    /// collider center in this local space.
    /// </summary>
    private GameObject particleDamageContainer;
    private ContactPoint rammingcontact;
    private Vector3 rammingRotation;
    private ParticleSystem contacthit;

    #region Trail Script

    [Header("Trail Setup")] 
    [SerializeField] public ParticleSystem ShipReadyParticle;
    [SerializeField] public ParticleSystem ShipAscendDescendParticle;
    [SerializeField] public ShipWaveParticleGroup groupVFXForward;
    [SerializeField] public ShipWaveParticleGroup groupVFXBackward;
    
    [Header("Trail Debug")]
    [SerializeField] private ETrailState effectState;
    [HideInInspector] public int airshipMovingDirection; // -1 for moving backward, 1 for forward
    
    /// <summary>
    /// Absolute local forward speed at or above which the divergent wave is chosen.
    /// </summary>
    private float showDivergentSpeedThreshold = 0.1f;
    private bool enableTrailUpdate = true; // for performance
    #endregion
    
    /// <summary>
    /// Creates the container only once, so calling Init again does not duplicate it; each call,
    /// however, adds one more ShieldUpdate subscription.
    /// </summary>
    public void Init(Airship airship)
    {
        // create particle container
        if (particleDamageContainer == null)
        {
            particleDamageContainer = new GameObject();
            particleDamageContainer.name = "ParticleDamageContainer";
            particleDamageContainer.transform.parent = airship.transform;
            particleDamageContainer.tag = airship.tag;
        }
        
        if (GetComponentInChildren<AirshipVFXTrailHelper>() != null)
        {
            AirshipVFXTrailHelper _vfxHelper = GetComponentInChildren<AirshipVFXTrailHelper>();
            // Requires a child named FX_ContactColisionRamming with a ParticleSystem under the
            // helper; contacthit stays null if no helper exists.
            contacthit = _vfxHelper.transform.Find("FX_ContactColisionRamming").GetComponent<ParticleSystem>();
        }
        
        AirshipEventSystem airshipEvents = airship.ShipEventSystem;
        // bind ship shield state change event
        airshipEvents.onShieldStateUpdate += ShieldUpdate;

        if (vfxComp == null)
        {
            vfxComp = GetComponentInChildren<AirshipVFXTrailHelper>();
        }
    }

    private void Update()
    {
        // Keys are collected first and removed afterwards, because removing from damageParts while
        // enumerating it would throw.
        removeList.Clear();
        foreach (var group in partGroups)
        {
            // A group created by new PartGroup or MergeGroups keeps an AvgIntegrity of 0 until
            // CalculateGroupIntegrity runs, so it counts as damaged here at once.
            if (group.AvgIntegrity <= 60)
            {
                // Size grows as integrity falls: 60 gives 0.35 + 40 × 0.0065 = 0.61, 40 gives
                // 0.74, and 0 gives 1.0.
                particleMultiplier = 0.35f + (100 - group.AvgIntegrity) * 0.01f * 0.65f;
                if (overallIntegrity > 0.66f)
                {
                    group.PlayParticle(particleDamageContainer.transform, DamageTier1Particle, particleMultiplier);
                }
                else if (overallIntegrity > 0.33f && overallIntegrity <= 0.66f)
                {
                    group.PlayParticle(particleDamageContainer.transform, DamageTier2Particle, particleMultiplier);
                }
                else if (overallIntegrity <= 0.33f)
                {
                    group.PlayParticle(particleDamageContainer.transform, DamageTier3Particle, particleMultiplier);
                }
            }
        }

        foreach (KeyValuePair<Vector2Int,GenericPart> pair in damageParts)
        {
            // Parts are added at 30 percent or below by Init(partList) but removed only above 80,
            // so a part that hovers between the two keeps its smoke.
            if(pair.Value.IntegrityPercentage > 80)
                removeList.Add(pair.Key);
        }

        foreach (var idx in removeList)
        {
            RemoveDamagePart(idx, damageParts[idx]);
            damageParts.Remove(idx);
        }

        // The increment comes before the check below, so on the frame after a reset the value is
        // already above 0 and regeneration can restart.
        if (shieldRegenMultiplier < 8)
        {
            shieldRegenMultiplier = shieldRegenMultiplier + Time.deltaTime;
        }
        if (shieldRegenMultiplier > 0 && overallIntegrity > 0 && shieldStates == ResourceSystem.ShieldStates.Depleted)
        {
            for (int i = 0; i < ShieldRegenParticle.Length; i++)
            {
                shieldRegenEmission = ShieldRegenParticle[i].emission;
                // Clamp times 0.125 maps 0–8 seconds to 0–1; four seconds after a hit the rate is
                // half of shieldRegenRate[i] plus shieldRegenBaseRate[i].
                shieldRegenEmission.rateOverTime = Mathf.Clamp(shieldRegenMultiplier, 0, 8) * 0.125f * shieldRegenRate[i] + shieldRegenBaseRate[i];
                if (!ShieldRegenParticle[i].isPlaying&&!shieldFull)
                    ShieldRegenParticle[i].Play();
            }
        }
        else if (shieldRegenMultiplier <= 0 || overallIntegrity == 0 || shieldStates != ResourceSystem.ShieldStates.Depleted)
        {
            for (int i = 0; i < ShieldRegenParticle.Length; i++)
            {
                if(ShieldRegenParticle[i].isPlaying)
                    ShieldRegenParticle[i].Stop();
            }
        }

    }

    /// <summary>
    /// Stops shield sounds still tracked as playing on this object when it is destroyed.
    /// </summary>
    private void OnDestroy()
    {
       StopAllShieldVfxSounds();       
    }

    public void IntegrityCheck(float IntegrityNum)
    {
        overallIntegrity = IntegrityNum;
    }

    /// <summary>
    /// Seeds damage from a part grid: only non-null parts at 30 percent integrity or below are
    /// registered, with each grid position used as the origin.
    /// </summary>
    public void Init(GenericPart[,] partList)
    {
        for (int i = 0; i < partList.GetLength(0); i++)
        {
            for (int j = 0; j < partList.GetLength(1); j++)
            {
                if(partList[i,j] != null&&partList[i,j].IntegrityPercentage<=30)
                    UpdateDamagePart(new Vector2Int(i, j), partList[i, j]);
            }
        }
    }
    /// <summary>
    /// Registers a damaged part, or refreshes it if it is already known, by joining it to the
    /// groups whose edge tiles touch its footprint. A 2×1 part at (3,4) covers (3,4) and (4,4).
    /// </summary>
    public void UpdateDamagePart(Vector2Int origin, GenericPart part)
    {
        tmpPartIndices.Clear();
        for (int i = 0; i < part.SizeX; i++)
        {
            for (int j = 0; j < part.SizeY; j++)
            {
                tmpPartIndices.Add(new Vector2Int(origin.x + i, origin.y + j));
            }
        }

        // check if this part is already damaged
        if (damageParts.ContainsKey(origin))
        {
            foreach (var group in partGroups)
            {
                foreach (var term in tmpPartIndices)
                {
                    if (group.Parts.ContainsKey(term))
                    {
                        group.CalculateGroupIntegrity();
                        return;
                    }
                }
            }
        }
        // put damage part into corresponding group
        var matchingGroups = new List<PartGroup>();
        foreach (var group in partGroups)
        {
            foreach (var term in tmpPartIndices)
            {
                // EdgeTiles include a group's own cells and their four direct neighbours, so a
                // footprint that overlaps or borders a group matches it. With no break here, a
                // group can be recorded once for each matching cell.
                if (group.EdgeTiles.Contains(term))
                {
                    matchingGroups.Add(group);
                    group.AddIndices(tmpPartIndices, part);
                }
            }
        }

        if (matchingGroups.Count > 1)
        {
            // The merged group starts with no particle instance, so the old groups' particles are
            // stopped and the next Update spawns one at the new center.
            var newGroup = PartGroup.MergeGroups(matchingGroups);
            foreach (var group in matchingGroups)
            {
                group.DestroyParticle();
                partGroups.Remove(group);
            }
            partGroups.Add(newGroup);
        }
        else if (matchingGroups.Count == 0)
        {
            var newGroup = new PartGroup(tmpPartIndices, part);
            partGroups.Add(newGroup);
        }

        if (!damageParts.ContainsKey(origin))
        {
            damageParts.Add(origin,part);            
        }
        else
        {
            Debug.LogWarning("Add dict same key x : "+origin.x +" y :"+origin.y);
        }
    }

    /// <summary>
    /// Removes a part's footprint cells from every group; groups left with no cells have their
    /// particle stopped and are dropped from partGroups.
    /// </summary>
    public void RemoveDamagePart(Vector2Int origin, GenericPart part)
    {
        tmpPartIndices.Clear();
        for (int i = 0; i < part.SizeX; i++)
        {
            for (int j = 0; j < part.SizeY; j++)
            {
                tmpPartIndices.Add(new Vector2Int(origin.x + i, origin.y + j));
            }
        }
        // remove from group and check for empty groups
        emptyGroups.Clear();
        foreach (var group in partGroups)
        {
            group.RemoveIndices(tmpPartIndices);
            if (group.Parts.Count == 0)
            {
                emptyGroups.Add(group);
            }
        }
        // stop particle of empty groups and remove them from group list
        foreach (var group in emptyGroups)
        {
            group.DestroyParticle();
            partGroups.Remove(group);
        }
    }

    public void ShieldBlock(Vector3 ImpactPoint, float damageDealt)
    {
        shieldFull = false;
        ShieldPointer.transform.LookAt(ImpactPoint);
        ShieldShape = ShieldParticle.shape;
        // Copies the pointer's local rotation, so the hit effect appears on the side of the shield
        // facing the impact.
        ShieldShape.rotation = ShieldPointer.transform.localRotation.eulerAngles;
        shieldMain = ShieldParticle.main;
        shieldMain.startColor = Color.white;
        ShieldParticle.Play();
        // Restarts the eight-second regen ramp in Update from zero.
        shieldRegenMultiplier = 0;

    }
    public void ShieldRegenFull()
    {
        if (!shieldFull)
        {
            // Stops the effect before the isPlaying check so that Play restarts it; the restored
            // sound plays only while shield sounds are enabled.
            ShieldFullParticle.Stop();
            if (!ShieldFullParticle.isPlaying)
            {
                ShieldFullParticle.Play();
                if (isEnableShieldSound)
                {
                    AkSoundEngine.PostEvent("Play_Ship_MAB_Restored", this.gameObject);

                }
            }
        }
        shieldFull = true;
        // Stops every regen emitter, whatever state Update last left them in.
        for (int i = 0; i < ShieldRegenParticle.Length; i++)
        {
            ShieldRegenParticle[i].Stop();
        }
    }
    public void ShieldBroken()
    {
        ShieldBreakParticle.Stop();
        if (!ShieldBreakParticle.isPlaying)
        {
            ShieldBreakParticle.Play();
            // Unlike the restored sound, the shatter sound is posted whatever isEnableShieldSound
            // says.
            AkSoundEngine.PostEvent("Play_Ship_MAB_Shatter", this.gameObject);
            EnableShieldHum(false);
            shieldRegenMultiplier = 0;
        }
    }
    /// <summary>
    /// Plays the effect for a shield coming back from depletion; a false argument does nothing.
    /// ShieldUpdate calls it on a move from Depleted to Low.
    /// </summary>
    public void ShieldBackUp(bool ShieldBackupStatus)
    {
        if (ShieldBackupStatus)
        {
            ShieldBackParticle.Stop();
            if (!ShieldBackParticle.isPlaying)
            {
                ShieldBackParticle.Play();
            }
        }

    }

    /// <summary>
    /// Handler for the ship's shield state events: picks the particle effect for the transition and
    /// keeps the generating and hum loops in step with the new state.
    /// </summary>
    void ShieldUpdate(ResourceSystem.ShieldStates fromState, ResourceSystem.ShieldStates toState)
    {
        switch (toState)
        {
            case ResourceSystem.ShieldStates.Depleted:
                // Depleted reached from a live shield counts as a break; reached from Off or None,
                // it runs ShieldRegenFull, which sets shieldFull and so keeps Update from starting
                // the regen particles until a hit is blocked.
                if(fromState != ResourceSystem.ShieldStates.Off && fromState != ResourceSystem.ShieldStates.None)
                    ShieldBroken();
                else
                    ShieldRegenFull();

                if (!isShieldGeneratePlaying)
                {
                    EnableShieldGenerating(true);
                }

                if (isShieldHumPlaying)
                {
                    EnableShieldHum(false);
                }
                break;
            case ResourceSystem.ShieldStates.Full:
                ShieldRegenFull();
                if (isShieldGeneratePlaying)
                {
                    EnableShieldGenerating(false);
                }
                
                if (!isShieldHumPlaying)
                {
                    EnableShieldHum(true);
                }
                break;
            case ResourceSystem.ShieldStates.Low:
                if (fromState == ResourceSystem.ShieldStates.Depleted)
                {
                    ShieldBackUp(true);
                }
                if (isShieldGeneratePlaying)
                {
                    EnableShieldGenerating(false);
                }
                
                if (!isShieldHumPlaying)
                {
                    EnableShieldHum(true);
                }
                break;
            case ResourceSystem.ShieldStates.Off:
                if (isShieldGeneratePlaying)
                {
                    EnableShieldGenerating(false);
                }
                if (isShieldHumPlaying)
                {
                    EnableShieldHum(false);
                }
                break;
            
            case ResourceSystem.ShieldStates.None:
                if (isShieldGeneratePlaying)
                {
                    EnableShieldGenerating(false);
                }
                if (isShieldHumPlaying)
                {
                    EnableShieldHum(false);
                }
                break;
        }

        // Stored after the switch; Update reads it to decide whether the regen particles run, and
        // EnableShieldSound reads it to decide on the hum.
        shieldStates = toState;
    }

    /// <summary>
    /// Turns shield audio on or off; the hum is restarted or stopped at once only in states other
    /// than Depleted, None and Off, and the generating loop is left as it is.
    /// </summary>
    public void EnableShieldSound(bool isPlay)
    {
        isEnableShieldSound = isPlay;
        if (shieldStates != ResourceSystem.ShieldStates.Depleted && shieldStates != ResourceSystem.ShieldStates.None && shieldStates != ResourceSystem.ShieldStates.Off)
        {
                EnableShieldHum(isPlay);
        }
    }
    /// <summary>
    /// A play request while sounds are disabled does nothing and leaves the flag false; a stop
    /// request always posts the stop event.
    /// </summary>
    void EnableShieldHum(bool isEnable)
    {
        if (isEnableShieldSound && isEnable)
        {
            AkSoundEngine.PostEvent("Play_Ship_Shield_Hum_M", this.gameObject);
            isShieldHumPlaying = true;
        }
        else if(!isEnable)
        {
            AkSoundEngine.PostEvent("Stop_Ship_Shield_Hum_M", this.gameObject);
            isShieldHumPlaying = false;
        }

    }

    /// <summary>
    /// Same gate as EnableShieldHum: playing needs sound enabled, stopping always posts.
    /// </summary>
    public void EnableShieldGenerating(bool isEnable)
    {
        if (isEnableShieldSound && isEnable)
        {
            AkSoundEngine.PostEvent("Play_Ship_MAB_Generating", this.gameObject);
            isShieldGeneratePlaying = true;
        }
        else if(!isEnable)
        {
            AkSoundEngine.PostEvent("Stop_Ship_MAB_Generating", this.gameObject);
            isShieldGeneratePlaying = false;
        }
    }
    /// <summary>
    /// Emits two impact particles at a contact point. The offset from the collider is rotated into
    /// the collider's local axes, and the sub-emitter mix is chosen by damage type.
    /// </summary>
    public void PlayShipReceivedDamage(ContactPoint contact, DamageType damageType)
    {
        var emitParams = new ParticleSystem.EmitParams();
        emitParams.position = contact.thisCollider.transform.InverseTransformDirection(contact.point - contact.thisCollider.transform.position);
        emitParams.applyShapeToPosition = 
            true;
        switch (damageType)
        {
            case DamageType.Base:
            {
                var shape = impactParticle.shape;
                // Particle modules are handles that write straight into the system, so changing
                // these local copies changes impactParticle.
                var RotSubPart1 = impactParticle.subEmitters.GetSubEmitterSystem(0).sizeOverLifetime;
      
                // Aims the shape so that its back axis lies along the contact normal, subtracting
                // the particle's own Euler angles to undo its world rotation.
                shape.rotation = Quaternion.FromToRotation(Vector3.back,contact.normal).eulerAngles - this.impactParticle.transform.rotation.eulerAngles;
                
                var VFXSwitcher = impactParticle.subEmitters;
                // Base hits use only sub-emitter 0, with sizes from 0.5 to 3.5; ramming leaves
                // that size curve as the last Base hit set it.
                VFXSwitcher.SetSubEmitterEmitProbability(0,1);
                VFXSwitcher.SetSubEmitterEmitProbability(1,0);
                RotSubPart1.size = new ParticleSystem.MinMaxCurve(0.5f,3.5f);
                break;
            }
            case DamageType.Ramming:
            {
                var VFXSwitcher = impactParticle.subEmitters;

                // Ramming turns on both sub-emitters.
                VFXSwitcher.SetSubEmitterEmitProbability(0,1);
                VFXSwitcher.SetSubEmitterEmitProbability(1,1);
                var subEmitter = impactParticle.subEmitters.GetSubEmitterSystem(1).shape;
                var subRot = subEmitter.rotation;
                var inverseRot = Quaternion.Inverse(contact.otherCollider.transform.rotation).eulerAngles;
                
                // The ramming sub-emitter's rotation is set from the other collider's inverse
                // rotation, keeping its current z value.
                subEmitter.rotation = new Vector3( inverseRot.x, inverseRot.y, subRot.z);
                break;
            }
        }

        impactParticle.Emit(emitParams,2);
    }
    /// <summary>
    /// Projectile version of PlayShipReceivedDamage: the offset is taken from this component's
    /// transform instead of a collider. Only Base changes the settings, so other types emit with
    /// whatever settings the last call left.
    /// </summary>
    public void PlayShipReceivedProjectileDamage(Vector3 position,Vector3 normal, DamageType damageType)
    {
        var emitParams = new ParticleSystem.EmitParams();
        emitParams.position = this.transform.InverseTransformDirection(position - this.transform.position);
        emitParams.applyShapeToPosition = 
            true;
        switch (damageType)
        {
            case DamageType.Base:
            {
                var shape = impactParticle.shape;
                var RotSubPart1 = impactParticle.subEmitters.GetSubEmitterSystem(0).sizeOverLifetime;
              
                shape.rotation = Quaternion.FromToRotation(Vector3.back,normal).eulerAngles - this.impactParticle.transform.rotation.eulerAngles;
                
                var VFXSwitcher = impactParticle.subEmitters;
                VFXSwitcher.SetSubEmitterEmitProbability(0,1);
                VFXSwitcher.SetSubEmitterEmitProbability(1,0);
                RotSubPart1.size = new ParticleSystem.MinMaxCurve(0.5f,3.5f);
                break;
            }
        }

        impactParticle.Emit(emitParams,2);
    }

    /// <summary>
    /// Emits two particles from the contact-hit system found in Init; the offset is rotated into
    /// the collider's axes the same way.
    /// </summary>
    public void PlayShareableContactHitVfxDagame(ContactPoint contact)
    {

        var emitParams = new ParticleSystem.EmitParams();
        // Like the damage methods, this subtracts the collider's world position.
        emitParams.position = contact.thisCollider.transform.InverseTransformDirection(contact.point - contact.thisCollider.transform.position);
        emitParams.applyShapeToPosition = 
            true;

        contacthit.Emit(emitParams,2);
   }
    
    /// <summary>
    /// Stores the contact on every call; the contact effect plays and the other collider's rotation
    /// is recorded only when this ship is the one ramming.
    /// </summary>
    public void ShipReceivedRammingCondition(bool Isselframming,ContactPoint contactPoint)
    {
        rammingcontact = contactPoint;
        
        if (Isselframming)
        {
            PlayShareableContactHitVfxDagame(contactPoint);
            rammingRotation =  rammingcontact.otherCollider.gameObject.transform.rotation.eulerAngles;
        }
    }

    /// <summary>
    /// Removes every damaged part and stops all group particles; the keys are copied into a local
    /// list first, for the same reason as in Update.
    /// </summary>
    public void ResetDamageVFX()
    {
        List<Vector2Int> removeList = new List<Vector2Int>();
        foreach (KeyValuePair<Vector2Int,GenericPart> pair in damageParts)
        {
            removeList.Add(pair.Key);
        }
        foreach (var idx in removeList)
        {
            RemoveDamagePart(idx, damageParts[idx]);
            damageParts.Remove(idx);
        }
    }

    public ImpactType GetImpactType()
    {
        return impactType;
    }

    // Details: shield fx sounds need to stop when destroy
    public void StopAllShieldVfxSounds()
    {
        if (isShieldGeneratePlaying)
        {
            AkSoundEngine.PostEvent("Stop_Ship_MAB_Generating", this.gameObject);
            isShieldGeneratePlaying = false;
        }

        if (isShieldHumPlaying)
        {
            AkSoundEngine.PostEvent("Stop_Ship_Shield_Hum_M", this.gameObject);
            isShieldHumPlaying = false;
        }
    }

    #region Trail
    /// <summary>
    /// Chooses the branch in the two impact methods.
    /// </summary>
    public  enum DamageType
    {
        Base,
        Ramming
    }
    
    public enum ImpactType
    {
        Metal,
        Wood,
        Shield
    }

    /// <summary>
    /// None stops both wave groups; the other states pick which group plays regular waves and
    /// whether a divergent wave is spawned.
    /// </summary>
    public enum ETrailState
    {
        None,
        ForwardWithDivergent,
        ForwardNoDivergent,
        BackwardWithDivergent,
        BackwardNoDivergent,
    }

    /// <summary>
    /// update Super Trail VFX particle
    /// </summary>
    /// <param name="backward_forward"> current moving z-axis velocity in the ship's local space</param>
    public void UpdateShipTrailParticle(float backward_forward)
    {
        // While disabled by TrailTurnOff, calls are ignored and the state stays at None.
        if (!enableTrailUpdate)
            return;
        // Mathf.Sign returns 1 for 0, so a stopped ship counts as moving forward: -0.05 gives
        // BackwardNoDivergent, 0.3 gives ForwardWithDivergent.
        airshipMovingDirection = (int)Mathf.Sign(backward_forward);
        if (Mathf.Abs(backward_forward) >= showDivergentSpeedThreshold)
        {
            if (airshipMovingDirection > 0) // forward with divergent
            {
                SetTrailState(ETrailState.ForwardWithDivergent);
            }
            else // backward with divergent
            {
                SetTrailState(ETrailState.BackwardWithDivergent);
            }
        }
        else
        {
            if (airshipMovingDirection > 0) // forward without divergent
            {
                SetTrailState(ETrailState.ForwardNoDivergent);
            }
            else // backward without divergent
            {
                SetTrailState(ETrailState.BackwardNoDivergent);
            }
        }
    }


    /// <summary>
    /// Switch the wave effects to match the trail state
    /// </summary>
    private void SetTrailState(ETrailState newState)
    {
        // The wave groups are touched only when the state changes, so calling this every frame
        // with the same state costs nothing.
        if (effectState == newState)
            return;
        effectState = newState;
        
        switch (effectState)
        {
            case ETrailState.None:
                groupVFXForward.StopRegularWave();
                groupVFXForward.ReleaseDvgWave(false);
                groupVFXBackward.StopRegularWave();
                groupVFXBackward.ReleaseDvgWave(false);
                break;
            case ETrailState.ForwardWithDivergent:
                groupVFXForward.PlayRegularWave();
                groupVFXForward.SpawnDivergentWave();
                groupVFXBackward.StopRegularWave();
                groupVFXBackward.ReleaseDvgWave(false);
                break;
            case ETrailState.ForwardNoDivergent:
                groupVFXForward.PlayRegularWave();
                groupVFXForward.ReleaseDvgWave(false);
                groupVFXBackward.StopRegularWave();
                groupVFXBackward.ReleaseDvgWave(false);
                break;
            case ETrailState.BackwardWithDivergent:
                groupVFXForward.StopRegularWave();
                groupVFXForward.ReleaseDvgWave(false);
                // Both backward states play the same way: regular backward waves, with the
                // divergent wave released.
                groupVFXBackward.PlayRegularWave();
                groupVFXBackward.ReleaseDvgWave(false);
                break;
            case ETrailState.BackwardNoDivergent:
                groupVFXForward.StopRegularWave();
                groupVFXForward.ReleaseDvgWave(false);
                groupVFXBackward.PlayRegularWave();
                groupVFXBackward.ReleaseDvgWave(false);
                break;
        }
        
    }
    /// <summary>
    /// Start super trail effect
    /// </summary>
    public void TrailTurnOn()
    {
        // Does not restore a state by itself; the next UpdateShipTrailParticle call chooses one.
        enableTrailUpdate = true;
    }
    
    /// <summary>
    /// Close super trail effect
    /// </summary>
    public void TrailTurnOff()
    {
        // The flag is cleared before the switch to None, so later speed updates cannot turn the
        // waves back on.
        enableTrailUpdate = false;
        SetTrailState(ETrailState.None);
    }
    #endregion
    
    #region Ascend Descend

    /// called when airship start Landing animation
    public void LandingStart()
    {
        if (ShipAscendDescendParticle != null)
        {
            // Stopping first makes Play start the effect over even if it was still running.
            ShipAscendDescendParticle.Stop();
            ShipAscendDescendParticle.Play();
        }
    }
    
    /// called when airship finish Landing animation
    public void LandingEnd()
    {
        if (ShipAscendDescendParticle != null)
        {
            ShipAscendDescendParticle.Stop();
        }
    }
    
    /// called when airship start Lifting animation
    public void LiftingStart()
    {
        if (ShipAscendDescendParticle != null)
        {
            ShipAscendDescendParticle.Stop();
            ShipAscendDescendParticle.Play();
        }
    }
    
    /// called when airship finish Lifting animation
    public void LiftingEnd()
    {
        // Lift-off ends with the ready effect restarted and the ascend effect stopped.
        if (ShipReadyParticle != null)
        {
            ShipReadyParticle.Stop();
            ShipReadyParticle.Play();
        }
        if (ShipAscendDescendParticle != null)
        {
            ShipAscendDescendParticle.Stop();
        }
    }
    

    #endregion

    #region Cruise Drive

    /// <summary>
    /// Relays to the helper found in Init; nothing happens if no helper was found.
    /// </summary>
    public void CruiseDriveActivate()
    {
        if (vfxComp == null)
        {
            return;
        }
        vfxComp.CruiseDriveActivate();
    }

    public void CruiseDriveDeactivate()
    {
        if (vfxComp == null)
        {
            return;
        }
        vfxComp.CruiseDriveDeactivate();
    }

    private partial class PartGroup
    {
        /// <summary>
        /// Cells of the group plus their four direct neighbours; rebuilt from Parts whenever cells
        /// are added or removed.
        /// </summary>
        protected List<Vector2Int> edgeTiles;
        protected float avgIntegrity;
        protected ParticleSystem currentParticle;
        /// <summary>
        /// Hash code of the prefab the current instance came from, or 0 after DestroyParticle; a
        /// mismatch makes PlayParticle create a new instance.
        /// </summary>
        protected int hashParticle;
        /// <summary>
        /// Each cell maps to the part that covers it, so a 2×2 part fills four entries with the
        /// same part.
        /// </summary>
        protected Dictionary<Vector2Int, GenericPart> parts;
        protected Vector3 centerPos;

        public List<Vector2Int> EdgeTiles
        {
            get => edgeTiles;
            set => edgeTiles = value;
        }

        public Dictionary<Vector2Int, GenericPart> Parts
        {
            get => parts;
            set => parts = value;
        }

        public float AvgIntegrity
        {
            get => avgIntegrity;
            set => avgIntegrity = value;
        }

        public ParticleSystem CurrentParticle
        {
            get => currentParticle;
            set => currentParticle = value;
        }

        ParticleSystem.MainModule pMain;
        ParticleSystem.ShapeModule pShape;
        
        /// <summary>
        /// Unites the cells of the given groups; when a key appears in more than one group, the
        /// first group's part is kept.
        /// </summary>
        public static PartGroup MergeGroups(List<PartGroup> groups)
        {
            Dictionary<Vector2Int, GenericPart> newParts = new();
            foreach (var group in groups)
            {
                foreach (var pair in group.Parts)
                {
                    if (!newParts.ContainsKey(pair.Key))
                        newParts.Add(pair.Key, pair.Value);
                }
            }
            return new PartGroup(newParts);
        }

        public PartGroup(Dictionary<Vector2Int, GenericPart> data)
        {
            Parts = data;
            CalculateEdgeIndices();
            CalculatePartCenter();
        }
        
        public PartGroup(List<Vector2Int> startIndices, GenericPart part)
        {
            Parts = new Dictionary<Vector2Int, GenericPart>();
            foreach (var idx in startIndices)
            {
                Parts.Add(idx, part);
            }
            CalculateEdgeIndices();
            CalculatePartCenter();
        }

        /// <summary>
        /// Adds cells not yet present and extends the edge list around them, then rebuilds edges
        /// and center from the full cell set.
        /// </summary>
        public void AddIndices(List<Vector2Int> newIndices, GenericPart part)
        {
            foreach (var newIdx in newIndices)
            {
                if (!Parts.ContainsKey(newIdx))
                {
                    Parts.Add(newIdx, part);

                    for (int i = newIdx.x - 1; i <= newIdx.x + 1; i++)
                    {
                        for (int j = newIdx.y - 1; j <= newIdx.y + 1; j++)
                        {
                            // + shape edge
                            if (i == newIdx.x || j == newIdx.y)
                            {
                                if (!edgeTiles.Contains(new Vector2Int(i, j)))
                                {
                                    edgeTiles.Add(new Vector2Int(i, j));
                                }
                            }
                        }
                    }
                }
            }

            CalculateEdgeIndices();
            CalculatePartCenter();
        }
        

        /// <summary>
        /// Recomputes edges and center only if a cell was really removed. A group left empty gets a
        /// NaN center from the zero division, but RemoveDamagePart then drops that group.
        /// </summary>
        public void RemoveIndices(List<Vector2Int> removeIndices)
        {
            var hasRemoved = false;
            foreach (var removeIdx in removeIndices)
            {
                if (Parts.ContainsKey(removeIdx))
                {
                    Parts.Remove(removeIdx);
                    hasRemoved = true;
                }
            }

            if (hasRemoved)
            {
                CalculateEdgeIndices();
                CalculatePartCenter();
            }
        }

        private float partDamagedCount;
        private float finalParticleSize;
        private float newParticleCalc;
        /// <summary>
        /// Instantiates the prefab only when the tier changes, then rescales the instance every
        /// call. Each cell adds 0.025 to the size, capped at 20 cells, or 0.5.
        /// </summary>
        public void PlayParticle(Transform parent, ParticleSystem particle, float sizeMultiplier)
        {
            if (hashParticle != particle.GetHashCode())
            {
                if (currentParticle != null)
                {
                    DestroyParticle();
                }
                currentParticle = GameObject.Instantiate(particle, parent);
                currentParticle.transform.localPosition = centerPos;
                hashParticle = particle.GetHashCode();
            }

            partDamagedCount = Mathf.Clamp(parts.Count(), 0, 20);
            finalParticleSize = (sizeMultiplier + partDamagedCount * 0.025f) * (0.25f + (1 - newParticleCalc) * 0.75f);
            currentParticle.transform.localScale = new Vector3
                (finalParticleSize, finalParticleSize, finalParticleSize);
        }
        /// <summary>
        /// Stops the instance and clears the hash, so the next PlayParticle call instantiates
        /// again; the stopped instance stays parented under the container.
        /// </summary>
        public void DestroyParticle()
        {
            if (currentParticle != null)
            {
                hashParticle = 0;
                currentParticle.Stop();
            }
        }

        /// <summary>
        /// Averages over cells, not parts, so a 2×2 part at 20 percent outweighs a 1×1 part at 80:
        /// (4×20 + 80) / 5 = 32.
        /// </summary>
        public void CalculateGroupIntegrity()
        {
            avgIntegrity = 0;
            foreach (var value in Parts.Values)
            {
                avgIntegrity += value.IntegrityPercentage;
            }

            avgIntegrity /= (float)Parts.Count();
        }

        /// <summary>
        /// A plus-shaped neighbourhood per cell: a lone cell (2,3) yields (1,3), (2,2), (2,3),
        /// (2,4) and (3,3).
        /// </summary>
        private void CalculateEdgeIndices()
        {
            edgeTiles = new List<Vector2Int>();
            foreach (var index in Parts.Keys)
            {
                for (int i = index.x - 1; i <= index.x + 1; i++)
                {
                    for (int j = index.y - 1; j <= index.y + 1; j++)
                    {
                        // + shape edge
                        if (i == index.x || j == index.y)
                        {
                            if (!edgeTiles.Contains(new Vector2Int(i, j)))
                            {
                                edgeTiles.Add(new Vector2Int(i, j));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Averages each cell's part collider center, so parts covering more cells pull the center
        /// harder; PlayParticle uses the result only when it creates an instance.
        /// </summary>
        private void CalculatePartCenter()
        {
            centerPos = Vector3.zero;
            foreach (var value in Parts.Values)
            {
                centerPos = centerPos + value.PartCollider.center;
            }

            centerPos = centerPos / (float)Parts.Count();

        }
    }
        #endregion
}
