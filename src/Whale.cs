/*
 * Spawns and animates a decorative group of whale models for a harvestable world object. Start
 * instantiates either a random count of randomly placed and sized whales or a fixed group of one
 * large whale and three smaller ones. It stores each model's animation state and the group's
 * particle systems for later resets. Each reset gives every animation a random speed and phase,
 * and restarts the particles after a one-second pause. Harvesting hides the configured objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class Whale : AbstractHarvestableObject
{
    [Header("Config")]
    [SerializeField] bool isWhiteWhaleHardCode;
    /// <summary>
    /// x and y are rounded up to give an inclusive minimum and maximum whale count.
    /// </summary>
    [SerializeField] Vector2 spawnCount;
    [SerializeField] Vector2 spawnSize;
    [SerializeField] float spawnMaxOffset;
    [SerializeField] Vector2 spawnSpeed;

    [Header("Setup")]
    [SerializeField] Transform whalePrefab;
    [SerializeField] GameObject[] hideAfterHarvest;
    [SerializeField] GameObject whaleGrp;
    [SerializeField] GameObject areaPs;

    #region private
    List<AnimationState> animStateList = new List<AnimationState>();
    List<ParticleSystem> psList = new List<ParticleSystem>();
    #endregion

    /// <summary>
    /// The particle area is scaled by the inherited OverrideInteractArea in both spawn branches.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        if (!isWhiteWhaleHardCode)
        {
            areaPs.transform.localScale = Vector3.one * OverrideInteractArea;

            // Generate whales
            int count = Random.Range(Mathf.CeilToInt(spawnCount.x), Mathf.CeilToInt(spawnCount.y) + 1);
            // The count is drawn from the integer Random.Range, whose upper bound is exclusive,
            // hence the +1; e.g. (2, 4) gives 2, 3 or 4 whales.
            for (int i = 0; i < count; i++)
            {
                Transform whale = Instantiate(whalePrefab, whaleGrp.transform);
                // Whales are stacked 10 units apart in depth starting at -20, with a random
                // horizontal offset within ±spawnMaxOffset on both X and Z.
                whale.localPosition = new Vector3(
                    Random.Range(-spawnMaxOffset, spawnMaxOffset),
                    -20 - i * 10,
                    Random.Range(-spawnMaxOffset, spawnMaxOffset));

                whale.localEulerAngles = new Vector3(0, Random.Range(0, 360), 0);

                Vector3 currentSize = Vector3.one * Random.Range(spawnSize.x, spawnSize.y);
                if (Random.Range(0, 2) == 0) currentSize.x *= -1; // random flip horizontally
                whale.localScale = currentSize;

                Animation anim = whale.GetComponent<Animation>();
                // Keeps the state of each whale's default clip so that resets can change its speed
                // and phase later.
                AnimationState state = anim[anim.clip.name];
                animStateList.Add(state);
            }
        }
        else
        {
            areaPs.transform.localScale = Vector3.one * OverrideInteractArea;

            // Generate white whale
            {
                // The large whale sits centred at depth -20 with a fixed scale and no mirroring.
                int count = 1;
                for (int i = 0; i < count; i++)
                {
                    Transform whale = Instantiate(whalePrefab, whaleGrp.transform);
                    whale.localPosition = new Vector3(0, -20 - i * 10, 0);

                    whale.localEulerAngles = new Vector3(0, Random.Range(0, 360), 0);

                    Vector3 currentSize = Vector3.one * 1.4f; // fixed scale
                    whale.localScale = currentSize;

                    Animation anim = whale.GetComponent<Animation>();
                    AnimationState state = anim[anim.clip.name];
                    animStateList.Add(state);
                }
            }

            // Generate black whale
            {
                int count = 3;
                for (int i = 0; i < count; i++)
                {
                    Transform whale = Instantiate(whalePrefab, whaleGrp.transform);
                    // The integer Random.Range gives offsets from -10 to 9; depths are -30, -40
                    // and -50, below the large whale.
                    whale.localPosition = new Vector3(Random.Range(-10,10), -30 - i * 10, Random.Range(-10, 10));

                    whale.localEulerAngles = new Vector3(0, Random.Range(0, 360), 0);

                    Vector3 currentSize = Vector3.one * Random.Range(0.6f, 0.8f);
                    whale.localScale = currentSize;

                    Animation anim = whale.GetComponent<Animation>();
                    AnimationState state = anim[anim.clip.name];
                    animStateList.Add(state);
                }
            }
        }

        // Fetch particles
        ParticleSystem[] particles = whaleGrp.GetComponentsInChildren<ParticleSystem>(true);
        // Includes inactive children, so particles that start disabled are still restarted on
        // reset.
        psList.AddRange(particles);

        // Play all animations & particles
        Reset();
    }

    public override void Harvest()
    {
        // Only hides objects here; the whales and the particles left active keep playing.
        PlayHarvest();
    }

    void PlayHarvest()
    {
        foreach (GameObject item in hideAfterHarvest)
        {
            item.SetActive(false);
        }
    }

    public override void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
        if (visible) Reset();
    }

    void OnEnable()
    {
        Reset();
    }

    void Reset()
    {
        ResetAnimations();
        ResetParticles();
    }

    void ResetAnimations()
    {
        // Stop & Play animations
        foreach (AnimationState anim in animStateList)
        {
            // A random speed and starting phase per whale keep the group from moving in sync.
            anim.speed = Random.Range(spawnSpeed.x, spawnSpeed.y);
            anim.normalizedTime = Random.Range(0f, 1f);
        }
    }

    void ResetParticles()
    {
        // Stop & Play particles
        foreach (ParticleSystem ps in psList)
        {
            ps.Stop();
            ps.Clear();
        }
        // Particles are stopped and cleared now but only played again one second later, through
        // Invoke.
        Invoke(nameof(DelayPlayParticles), 1);
    }

    void DelayPlayParticles()
    {
        foreach (ParticleSystem ps in psList)
        {
            ps.Play();
        }
    }
}
