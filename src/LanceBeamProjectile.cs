/*
 * Fires an instant hitscan beam each time the projectile is initialised. Init restarts one
 * coroutine that raycasts from this transform along its forward axis, applies the hit's gameplay
 * effects, and draws the beam from origin to the hit point or to full range. It then sizes the
 * particle bursts to that length, shrinks the beam width to zero over a random duration, and hides
 * the beam and static objects. ProcessHitForGameplay sends a hit either to an airship's shield and
 * parts or to a projectile or fighter, and posts impact sound events.
 */
using System.Collections;
using UnityEngine;

public class LanceBeamProjectile : GenericProjectile
{
  public bool Reflect;

  public LineRenderer beamLineRenderer;
  public GameObject beamObject;
  public Transform origin;

  /// <summary>
  /// LaserParticles, LaserParticleOffset and the other arrays are read with the same index, so
  /// LaserParticleOffset needs at least as many entries as LaserParticles.
  /// </summary>
  public ParticleSystem[] LaserParticles;
  public Transform[] LaserParticleTransform;
  public float[] LaserParticleOffset;
  /// <summary>
  /// Burst size is round(distance * this), for example a 25 m beam at 0.6 emits 15 particles.
  /// </summary>
  public float particleCountPerMetre = 0.6f;

  public Transform explosionTransform;

  public float beamDurationMin;
  public float beamDurationMax;
  private float beamDuration;

  public override void Init()
  {
    base.Init();

    if (vfxCr != null)
    {
      // A pooled beam can be re-initialised mid-fade, and two coroutines would otherwise fight
      // over the same line renderer width.
      StopCoroutine(vfxCr);
    }

    // The previous fade leaves the width at zero, so it is restored to full before the new shot.
    beamLineRenderer.widthMultiplier = beamWidth;
    vfxCr = StartCoroutine(PlayLanceVfxCoroutine());
  }

  protected override void Awake()
  {
    base.Awake();
  }

  private Coroutine vfxCr;
  public float beamWidth = 1.0f;
  IEnumerator PlayLanceVfxCoroutine()
  {
    beamDuration = Random.Range(beamDurationMin, beamDurationMax);
    beamObject.SetActive(true);

    // A layer matching neither pair keeps the mask at 0, so the raycast hits nothing and the beam
    // draws at full range.
    int hitLayerMask = 0;

    if (gameObject.layer == 12 || gameObject.layer == 10) // enemy BulletLayer
    {
      hitLayerMask = ProjectilesManager.ENEMY_HIT_LAYER_MASK;
    }
    else if (gameObject.layer == 13 || gameObject.layer == 11) // player BulletLayer
    {
      hitLayerMask = ProjectilesManager.PLAYER_HIT_LAYER_MASK;
    }

    Vector3 hitPoint;
    if (Physics.Raycast(transform.position, transform.forward, out RaycastHit hit, FinalRange, hitLayerMask,
          QueryTriggerInteraction.Collide))
    {
      hitPoint = hit.point;

      explosionTransform.position = hit.point;
      // The explosion effect is turned to face back along the beam toward its origin.
      explosionTransform.LookAt(origin.position);


      for (int i = 0; i < ExplosionParticles.Length; i++)
      {
        if (ExplosionParticles[i] != null)
        {
          ExplosionParticles[i].Play();
        }
      }

      ProcessHitForGameplay(hit);
    }
    else
    {
      // On a miss the endpoint follows origin's forward axis, while the raycast itself used this
      // transform's position and forward.
      hitPoint = origin.position + origin.forward * FinalRange;
    }

    beamLineRenderer.SetPosition(0, origin.position);
    beamLineRenderer.SetPosition(1, hitPoint);

    float distance = Vector3.Distance(origin.position, hitPoint);

    for (int i = 0; i < LaserParticles.Length; i++)
    {
      var shape = LaserParticles[i].shape;
      var emission = LaserParticles[i].emission;
      // The shape length is the beam length minus this particle's offset, with 0.1 used when that
      // is not positive; for distance 20 and offset 2 it is 18, for distance 3 and offset 5 it is
      // 0.1.
      if (distance - LaserParticleOffset[i] <= 0)
      {
        shape.scale = new Vector3(1, 1, 0.1f);
      }
      else
      {
        shape.scale = new Vector3(1, 1, distance - LaserParticleOffset[i]);
      }

      emission.SetBurst(0, new ParticleSystem.Burst(0, Mathf.RoundToInt((distance) * particleCountPerMetre)));

      LaserParticles[i].Play();
    }

    // Waiting one frame lets the beam render at full width before it starts to thin.
    yield return null;

    float lerpT = 1;

    // Each frame removes deltaTime / beamDuration from lerpT, so the fade takes about beamDuration
    // seconds; at 0.5 s and 60 fps that is roughly 30 frames.
    while (lerpT >= 0)
    {
      lerpT -= Time.deltaTime / beamDuration;
      beamLineRenderer.widthMultiplier = beamWidth * lerpT;
      yield return null;
    }

    // The last loop step can leave lerpT slightly below zero, so the width is set to exactly zero.
    beamLineRenderer.widthMultiplier = 0;
    yield return null;

    beamObject.SetActive(false);
    for (int i = 0; i < StaticObject.Length; i++)
    {
      if (StaticObject[i] != null)
      {
        StaticObject[i].SetActive(false);
      }
    }

    // Clearing the handle tells Init that no fade is running.
    vfxCr = null;
  }

  private void ProcessHitForGameplay(RaycastHit hit)
  {
    if (hit.collider == null)
    {
      return;
    }

    Transform hitTransform = hit.collider.transform;

    if (hitTransform.parent == null)
    {
      return;
    }

    if (hitTransform.parent.CompareTag("WhiteFaction") || hitTransform.parent.CompareTag("BlackFaction")) // is Airship
    {
      bool EnableExplosionDamage = false;

      Airship airship = hit.collider.GetComponentInParent<Airship>();
      if (airship != null)
      {
        // After this block EnableExplosionDamage is true only if a border explosion was dealt; a
        // ProtectionPart with ExplosionDampening, hit outside the shield, blocks the blast and
        // leaves the flag false so the hit falls through to the direct shield and part checks.
        if (blastRadius > 0) // Whether it is area of effect weapon
        {
          if (!airship.IsCollideWithShieldCollider(hit.collider))
          {
            if (airship.GetPartByCollider(hit.collider) is ProtectionPart part)
            {
              EnableExplosionDamage = part.ExplosionDampening;
            }
          }

          if (!EnableExplosionDamage)
          {
            EnableExplosionDamage = true;
            ProcessBorderExplosion(hit.point);
          }
          else
          {
            EnableExplosionDamage = false;
          }
        }

        // Part damage is applied only when the shield did not absorb the hit.
        if (!EnableExplosionDamage && airship.CheckShieldCollider(hit.collider, hit.point, this) == false)
        {
          airship.CheckPartCollider(hit.collider, hit.point, this);
        }

        foreach (string soundName in explodeSound)
        {
          string eventPath = ConvertImpactTypeString(airship.AirshipEffect.GetImpactType(), soundName);
          if (!string.IsNullOrEmpty(eventPath))
            AkSoundEngine.PostEvent(eventPath, gameObject);
        }

        // When the parent carries a faction tag but no Airship is found above the collider, the
        // method ends with no damage and no sound.
        return;
      }
    }
    else
    {
      if (blastRadius > 0) // Whether it is area of effect weapon
      {
        ProcessBorderExplosion(hit.point);
      }
      else
      {
        // Direct hits are routed by which component sits on the collider's parent.
        if (hit.collider.transform.parent != null)
        {
          if (hit.collider.transform.parent.TryGetComponent(out GenericProjectile projectile))
          {
            if (projectile.CheckShieldCollider(hit.collider, hit.point, this) == false)
            {
              projectile.CheckProjectileCoillider(hit.collider, this);
            }
          }
          else if (hit.collider.transform.parent.TryGetComponent(out ParasiteFighter parasiteFighter))
          {
            parasiteFighter.CheckProjectileCoillider(hit.collider, this);
          }
          else if (hit.collider.transform.parent.TryGetComponent(out ParasiteFighterShield parasiteFighterShield))
          {
            // The fighter is looked up from the shield upward; a shield with no fighter blocks the beam.
            ParasiteFighter parasiteFighterReference = parasiteFighterShield.GetComponentInParent<ParasiteFighter>();

            if (parasiteFighterReference != null && parasiteFighterReference.CheckShieldCollider(hit.collider, hit.point, this) == false)
            {
              parasiteFighterReference.CheckProjectileCoillider(hit.collider, this);
            }
          }
        }
      }

      foreach (string soundName in explodeSound)
      {
        // Non-airship hits always use the Metal impact sound.
        string eventPath = ConvertImpactTypeString(AirshipVFX.ImpactType.Metal, soundName);
        if (!string.IsNullOrEmpty(eventPath))
          AkSoundEngine.PostEvent(eventPath, gameObject);
      }
    }
  }
}
