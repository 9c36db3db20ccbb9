/*
 * Runs a bay that launches parasite fighters at enemy airships and trains replacements while the
 * ship's resources allow it. Start reads the faction's bullet layer and the ammo each fighter
 * costs. ResetPart and FullfillFighters refill the fighter count. Each frame, UpdateRiderBay
 * clears finished fighters, counts down the deploy delay and advances training.
 * ProcessEnemyInrange launches at most one fighter per call at the first live enemy in range.
 * Fighter count, timers and the deployed list are shared state: deploys add to the list, and
 * eliminations lower currentFighterAmount until training restores it.
 */
using System.Collections.Generic;
using UnityEngine;

public class RiderBayPart : BaseExplosionPart
{
    private const int SPAWN_OFFSET = 10;
    private enum TraingStates
    {
        None,
        Training,
        Closest,
    }

    /// <summary>
    /// Fighters currently out. A fighter stays here after it returns until its volley cooldown runs
    /// out, so it still counts against currentFighterAmount when deciding whether another can
    /// launch.
    /// </summary>
    protected List<ParasiteFighter> deployedFighters = new List<ParasiteFighter>();
    /// <summary>
    /// Returned fighters whose return sound has already played. HashSet.Add returns false for a
    /// repeat, so the sound plays once per return even though the fighter stays in the list for
    /// several frames.
    /// </summary>
    private readonly HashSet<ParasiteFighter> returnSoundPosted = new HashSet<ParasiteFighter>();
    protected int bulletLayer;
    protected string fighterID;
    protected int fighterAmount;
    protected int range;
    protected float trainingTime;
    protected int trainingSupplyPerSecond;
    protected int trainingAmmoPerSecond;
    protected int trainingPowerPerSecond;
    protected bool isDeploy;
    protected int fighterAmmoStorage;
    protected OrientationTypes currentOrientation;
    protected string deploySound;
    protected string returnSound;

    /// <summary>
    /// Seconds before the next launch is allowed. DeployFighter sets it to 1, and UpdateRiderBay
    /// counts it down.
    /// </summary>
    protected float deployDelay;

    /// <summary>
    /// Fighters the bay holds right now. An elimination lowers it, and each finished training cycle
    /// raises it by one, up to fighterAmount.
    /// </summary>
    protected int currentFighterAmount;
    /// <summary>
    /// Seconds left in the current training cycle. A value above zero means a fighter is being
    /// trained.
    /// </summary>
    protected float trainingTimer;
    /// <summary>
    /// Time gathered toward the next whole second of training cost. It keeps the leftover fraction
    /// from one second to the next.
    /// </summary>
    protected float secondTimer;
    
    public Airship CurrentAirship { get => currentAirship; set => currentAirship = value; }
    public string FighterID { get => fighterID; set => fighterID = value; }
    public int FighterAmount { get => fighterAmount; set => fighterAmount = value; }
    public int Range { get => range; set => range = value; }
    public float TrainingTime { get => trainingTime; set => trainingTime = value; }
    public int TrainingSupplyPerSecond { get => trainingSupplyPerSecond; set => trainingSupplyPerSecond = value; }
    public int TrainingAmmoPerSecond { get => trainingAmmoPerSecond; set => trainingAmmoPerSecond = value; }
    public int TrainingPowerPerSecond { get => trainingPowerPerSecond; set => trainingPowerPerSecond = value; }
    public bool IsDeploy { get => isDeploy; set => isDeploy = value; }
    public string DeploySound { get => deploySound; set => deploySound = value; }
    public string ReturnSound { get => returnSound; set => returnSound = value; }

    public OrientationTypes OrientationType
    {
        get => currentOrientation;
        // Turns the part to face the bow, port, starboard or stern in the ship's local space. Any
        // other value keeps the current rotation but is still stored.
        set
        {
            switch (value)
            {
                case OrientationTypes.Bow:
                    transform.localRotation = Quaternion.LookRotation(new Vector3(0f, 0f, 1f));
                    break;
                case OrientationTypes.Port:
                    transform.localRotation = Quaternion.LookRotation(new Vector3(-1f, 0f, 0f));
                    break;
                case OrientationTypes.Starboard:
                    transform.localRotation = Quaternion.LookRotation(new Vector3(1f, 0f, 0f));
                    break;
                case OrientationTypes.Stern:
                    transform.localRotation = Quaternion.LookRotation(new Vector3(0f, 0f, -1f));
                    break;
            }
            currentOrientation = value;
        }
    }

    protected override void Start()
    {
        base.Start();

        SetupLayer();
        // Ammo taken from the ship for each launched fighter. It is read once here, so fighterID
        // must already be set when Start runs.
        fighterAmmoStorage = ParasiteFighterDataManager.Inst.GetAmmoStorageByID(fighterID);
    }

    public override void ResetPart()
    {
        base.ResetPart();
        currentFighterAmount = fighterAmount;
    }

    private void SetupLayer()
    {
        // Enum.Parse ignores case when reading the parent's tag, and it throws if the tag does not
        // name a Faction.
        Faction c = (Faction) System.Enum.Parse(typeof(Faction), gameObject.transform.parent.tag, true);
        switch (c)
        {
            case Faction.WhiteFaction:
                bulletLayer = SPAWN_OFFSET;
                break;
            case Faction.BlackFaction:
                bulletLayer = 11;
                break;
            default:
                bulletLayer = 0;     
                break;
        }
    }
    
    public override void DestroyPart()
    {
        Destroy(gameObject);
    }

    public override void CalculateSkillModification()
    {
        // No skill bonuses apply here: integrity starts from the base value alone.
        finalIntegrity = baseIntegrity;
    }

    public override void CalculateConditionModification()
    {
        ItemCondition c = ItemWorldManager.Inst.GetItemCondition(UUID);
        switch (c)
        {
            case ItemCondition.Pristine:
                // The int cast cuts off the fraction. For example, with 105 integrity, a pristine
                // part gains 10 (not 10.5) and ends at 115. Conditions not listed leave integrity
                // unchanged.
                finalIntegrity += (int)(finalIntegrity * 0.1f);
                break;
            case ItemCondition.Worn:
                finalIntegrity -= (int)(finalIntegrity * 0.1f);
                break;
            case ItemCondition.Broken:
                finalIntegrity -= (int)(finalIntegrity * 0.2f);
                break;
        }
    }

    public void ProcessEnemyInrange(List<Airship> enemyAirships)
    {
        if (isDeploy)
        {
            if (deployedFighters.Count < currentFighterAmount) 
            {
                foreach (var enemy in enemyAirships)
                {
                    // The delay check sits inside the loop, so a pending delay ends the call
                    // before any enemy is checked.
                    if (deployDelay > 0)
                    {
                        return;
                    }

                    if (enemy != null && !enemy.IsShipDown() && IsShipCollideInFiringArc(enemy))
                    {
                        if (!IsCanDeployResource())
                        {
                            // If the ship can't pay for a fighter, no other enemy can be served
                            // either, so the search stops.
                            break;
                        }
                        DeployFighter(enemy, enemyAirships);
                        return;
                    }
                }
            }
        }
    }

    public virtual void UpdateRiderBay(float deltaTime)
    {
        // The loop runs backwards so RemoveAt does not shift elements that have not been visited
        // yet.
        for (int i = deployedFighters.Count - 1; i >= 0; i--)
        {
            if (deployedFighters[i].IsReturned || deployedFighters[i].IsEliminated)
            {
                if (deployedFighters[i].IsEliminated)
                {
                    currentFighterAmount--;
                }
                else
                {
                    if (returnSound != string.Empty && returnSoundPosted.Add(deployedFighters[i]))
                    {
                        AkSoundEngine.PostEvent(returnSound, gameObject);
                    }
                }
                // A returned fighter stays in the list while its volley cooldown counts down.
                // Eliminated fighters, and returned ones whose cooldown is done, leave the list
                // and their sound entry.
                if (deployedFighters[i].IsReturned && deployedFighters[i].CurrentCooldownVolley > 0)
                {
                    deployedFighters[i].CurrentCooldownVolley -= deltaTime;
                }
                else
                {
                    returnSoundPosted.Remove(deployedFighters[i]);
                    deployedFighters.RemoveAt(i);
                }
            }
        }
        
        if (deployDelay > 0)
        {
            deployDelay -= deltaTime;
        }

        if (trainingTimer > 0)
        {
            // If the ship can't pay, training pauses: no timer moves this frame, and no cost is
            // taken.
            if (!IsCanConsumeResource())
            {
                return;
            }

            trainingTimer -= deltaTime;
            secondTimer += deltaTime;
            if (trainingTimer <= 0)
            {
                currentFighterAmount++;
            }

            // The cost is taken once per whole second, and the leftover time carries over. For
            // example, three frames of 0.4 give 1.2: the costs are paid once and 0.2 is kept.
            if (secondTimer >= 1)
            {
                secondTimer -= 1;
                currentAirship.ResourceSystem.ConsumePower(trainingPowerPerSecond);
                currentAirship.ResourceSystem.ConsumeAmmo(trainingAmmoPerSecond);
                if (currentAirship.navData.IsPlayer)
                {
                    PlayerManager.Inst.Airship.FleetResource.ConsumeMaterial(trainingSupplyPerSecond);
                }
                else
                {
                    currentAirship.ResourceSystem.ConsumeFleetMaterial(trainingSupplyPerSecond);
                }
            }
        }
        else
        {
            if (currentFighterAmount < fighterAmount)
            {
                // A new cycle starts only when the ship can afford the whole cycle's power and
                // ammo now, not just one second of it.
                if (IsCanConsumeResourceToStartProduce())
                {
                    secondTimer = 0;
                    trainingTimer = trainingTime;
                }
            }
        }
    }

    public void FullfillFighters()
    {
        currentFighterAmount = fighterAmount;
    }

    private bool IsCanDeployResource()
    {
        // The ship's current ammo plus this frame's pending ammo change must cover one fighter's
        // ammo cost.
        return currentAirship.ResourceSystem.GetCurrentAmmo() + currentAirship.ResourceSystem.GetUpdateFrameConsumeAmmo() >= fighterAmmoStorage;
    }

    private bool IsCanConsumeResource()
    {
        bool enoughPower = currentAirship.ResourceSystem.GetCurrentPower() + currentAirship.ResourceSystem.GetUpdateFramePowerRefill() >= trainingPowerPerSecond;
        bool enoughAmmo = currentAirship.ResourceSystem.GetCurrentAmmo() + currentAirship.ResourceSystem.GetUpdateFrameConsumeAmmo() >= trainingAmmoPerSecond;
        
        bool enoughSupply = false;
        if (currentAirship.navData.IsPlayer)
        {
            // Power and ammo are checked for one second of training, but fleet material is checked
            // for the whole cycle. For example, 5 per second over 4 seconds needs 20 material.
            enoughSupply = PlayerManager.Inst.Airship.FleetResource.CurrentFleetMaterial >= trainingSupplyPerSecond * trainingTime;
        }
        else
        {
            enoughSupply = currentAirship.ResourceSystem.GetFleetMaterial() >= trainingSupplyPerSecond * trainingTime;
        }
        return enoughPower && enoughAmmo && enoughSupply;
    }
    
    private bool IsCanConsumeResourceToStartProduce()
    {
        bool enoughPower = currentAirship.ResourceSystem.GetCurrentPower() + currentAirship.ResourceSystem.GetUpdateFramePowerRefill() >= trainingPowerPerSecond * trainingTime;
        bool enoughAmmo = currentAirship.ResourceSystem.GetCurrentAmmo() + currentAirship.ResourceSystem.GetUpdateFrameConsumeAmmo() >= trainingAmmoPerSecond * trainingTime;
        bool enoughSupply = false;
        if (currentAirship.navData.IsPlayer)
        {
            enoughSupply = PlayerManager.Inst.Airship.FleetResource.CurrentFleetMaterial >= trainingSupplyPerSecond * trainingTime;
        }
        else
        {
            enoughSupply = currentAirship.ResourceSystem.GetFleetMaterial() >= trainingSupplyPerSecond * trainingTime;
        }

        return enoughPower && enoughAmmo && enoughSupply;
    }

    protected void DeployFighter(Airship target, List<Airship> enemyShips)
    {
        Vector3 pos = currentAirship.CacheTransform.position;
        Vector3 direction = (target.CacheTransform.position - pos).normalized;
        float angleDegree = currentAirship.CacheTransform.rotation.eulerAngles.y;
        float angleRadian = -angleDegree * Mathf.Deg2Rad;
        float directionAngle = Mathf.Atan2(direction.z, direction.x);
        Quaternion rot = Quaternion.LookRotation(direction);
        Vector3 squadronFakeOffset = new Vector3(currentAirship.GetShipDeckWidth() + SPAWN_OFFSET, pos.y,
            currentAirship.GetShipDeckLength() + SPAWN_OFFSET);
        // Turns the world-space heading toward the target into an angle on an oval around the
        // ship. Its radii are the deck width and length plus SPAWN_OFFSET. Subtracting
        // angleRadian, which is the negative yaw, makes the angle relative to the ship. For
        // example, with yaw 0 and the target straight along +x, the angle is 0 and the fighter
        // spawns at pos.x plus deck width plus 10, at the same z.
        float angle = Mathf.Atan2(Mathf.Sin(directionAngle) * squadronFakeOffset.x, Mathf.Cos(directionAngle) * squadronFakeOffset.z);
        var angleToSpawnInShipRadian = angle - angleRadian;

        Vector3 squadronPos = GetPositionOnShipOval(pos.x, pos.z, squadronFakeOffset.x, squadronFakeOffset.z, angleToSpawnInShipRadian, -angleDegree);
        // GetPositionOnShipOval returns y as 0, so the height is set to the ship's height here.
        squadronPos.y = pos.y;
        ParasiteFighter squadron = BulletPoolManager.Inst.CreateParasiteFighter(fighterID, squadronPos, rot, bulletLayer);
        squadron.SetupAirship(currentAirship, enemyShips);
        squadron.Tags = Tags;
        deployedFighters.Add(squadron);
        currentAirship.ResourceSystem.ConsumeAmmo(fighterAmmoStorage);
        // This one-second delay is what limits ProcessEnemyInrange to at most one launch per
        // second.
        deployDelay = 1f;
        if (deploySound != string.Empty)
        {
            AkSoundEngine.PostEvent(deploySound, gameObject);
        }
    }

    private bool IsShipCollideInFiringArc(Airship enemy)
    {
        Vector3 pos = cacheTransform.position;

        // Squared distances are compared, so no square root is needed. For example, a range of 50
        // means a corner point must be within 2500 squared units of this part.
        float rangeSquared = range * range;
        foreach (var point in enemy.ShipCornerPoints)
        {
            if ((point.position - pos).sqrMagnitude < rangeSquared)
            {
                return true;
            }
        }

        return false;
    }

    public Vector3 GetPositionOnShipOval(float centerX, float centerY, float majorRadius, float minorRadius, float directionRadians, float facingAngle)
    {
        // This is the standard formula for a point on an ellipse turned by facingAngle degrees.
        // The centerY argument holds world z, and the result puts it back into z.
        float inp_ang = facingAngle * Mathf.Deg2Rad;
        float x = centerX + majorRadius * Mathf.Cos(directionRadians) * Mathf.Cos(inp_ang) - minorRadius * Mathf.Sin(directionRadians) * Mathf.Sin(inp_ang);
        float y = centerY + majorRadius * Mathf.Cos(directionRadians) * Mathf.Sin(inp_ang) + minorRadius * Mathf.Sin(directionRadians) * Mathf.Cos(inp_ang);
        return new Vector3(x, 0, y);
    }
}
