/*
 * Pools explosion effects per prefab index, so finished effects are reused rather than
 * instantiated again. CreateVFX asks GetVFXPool for an inactive instance of that index, or a new
 * child of this object, then positions, scales and activates it. Update deactivates active
 * instances whose particles have stopped, which returns them to the pool. A single mana dust
 * instance is created on first use and moved onto whichever airship is passed in.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages the vfx in the game.
/// </summary>
public class VisualEffectManager : MonoBehaviour
{
    public static VisualEffectManager Inst;

    [Header("Explosion")]
    public List<MultiParticleVFX> ExplosionPrefabs;
    public List<ParticleSystem> GenericBattlesceneShipContactPointVfx;
    /// <summary>
    /// Keyed by index into ExplosionPrefabs and created in Start, so a CreateVFX call before Start
    /// throws on the null dictionary.
    /// </summary>
    private Dictionary<int, List<MultiParticleVFX>> explosionPool;

    private Transform manaDustCache;
    [Header("Manadust")]
    [SerializeField]
    private Transform manaDustPrefab;

    float explosionScale = 1f;

    void Awake()
    {
        Inst = this;
    }

    void Start()
    {
        explosionPool = new Dictionary<int, List<MultiParticleVFX>>();
    }

    void Update()
    {
        foreach (var item in explosionPool)
        {
            var items = item.Value;
            foreach (var explosion in items)
            {
                if (explosion == null ||
                    explosion.gameObject == null ||
                    !explosion.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (!explosion.IsPlaying())
                {
                    explosion.Stop();
                    explosion.gameObject.SetActive(false);
                }
            }
        }
    }

    public MultiParticleVFX CreateVFX(int id, Vector3 position, int radius, float explosionHeight)
    {
        var explosion = GetVFXPool(id);

        // Null only when the prefab at this index is null.
        if (explosion == null)
        {
            return null;
        }

        // Scale grows by 0.2 per unit of radius: radius 3 gives 1.6 and radius 0 gives 1.0; Ceil
        // has no effect on an int radius.
        explosionScale = 1.0f + 0.2f * Mathf.Ceil(radius);

        // Raises the effect by explosionHeight on Y above the given position.
        explosion.transform.position = position + new Vector3(0.0f, explosionHeight, 0.0f);
        explosion.transform.localScale = new Vector3(explosionScale, explosionScale, explosionScale);

        explosion.gameObject.SetActive(true);

        return explosion;
    }

    private MultiParticleVFX GetVFXPool(int id)
    {
        if (!explosionPool.ContainsKey(id))
        {
            explosionPool.Add(id, new List<MultiParticleVFX>());
        }

        foreach (var explosion in explosionPool[id])
        {
            // A destroyed entry is skipped so the search continues or a new instance is created.
            if (explosion == null)
            {
                continue;
            }

            // An inactive instance is free for reuse; an active one stays taken until Update
            // deactivates it.
            if (!explosion.gameObject.activeInHierarchy)
            {
                return explosion;
            }
        }

        // id must be a valid index into ExplosionPrefabs, or the list indexer throws.
        if (ExplosionPrefabs[id] == null)
        {
            return null;
        }

        MultiParticleVFX newExplosion = Instantiate(ExplosionPrefabs[id], transform);
        newExplosion.transform.parent = transform;
        explosionPool[id].Add(newExplosion);

        return newExplosion;
    }

    public void CreateManadustAndAttachToAirship(Transform airshipTransform)
    {
        if (manaDustCache == null)
        {
            manaDustCache = Instantiate(manaDustPrefab);
        }

        // Each call reparents the one instance, so only the latest airship carries it; the local
        // reset places it at that airship's origin, with its rotation and unit scale.
        manaDustCache.SetParent(airshipTransform);
        manaDustCache.localPosition = Vector3.zero;
        manaDustCache.localEulerAngles = Vector3.zero;
        manaDustCache.localScale = Vector3.one;
    }
}
