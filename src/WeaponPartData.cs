/*
 * Stores a weapon part's loaded stats as a serializable record: range, firing and deviation arcs,
 * orientability, volley and shot timing, shot and projectile counts, ammo and power per volley,
 * projectile type and ID, firing and stop sounds, and nullify and spread flags. Unlike the other
 * part records, its properties have only getters, so outside code cannot change the values after
 * construction.
 */
using System;
using Databox;

[Serializable]
public class WeaponPartData : BasePartData
{
    private int range;
    private int firingarc;
    private int deviationArc;
    private bool orientable;
    /// <summary>
    /// Both cooldowns and the per-volley ammo and power costs are floats. Range, arcs and counts
    /// are integers.
    /// </summary>
    private float cooldownbetweenvolley;
    private int shotpervolley;
    private int projectilepershot;
    private float cooldownbetweenshot;
    private float ammopervolley;
    private float powerpervolley;
    private ProjectileTypes projectiletype;
    private string projectileId;
    private string firingSound;
    private string stopSound;
    private bool isNullifyable;
    private bool bulletSpread;


    /// <summary>
    /// Property names keep the lower-case spelling of their fields, such as Firingarc and
    /// Cooldownbetweenvolley, while the column keys use capitals.
    /// </summary>
    public int Range { get { return range; } }
    public int Firingarc { get { return firingarc; } }
    public int DeviationArc { get { return deviationArc; } }

    public bool Orientable { get { return orientable; } }
    public float Cooldownbetweenvolley { get { return cooldownbetweenvolley; } }
    public int Shotpervolley { get { return shotpervolley; } }
    public int Projectilepershot { get { return projectilepershot; } }
    public float Cooldownbetweenshot { get { return cooldownbetweenshot; } }
    public float Ammopervolley { get { return ammopervolley; } }
    public float Powerpervolley { get { return powerpervolley; } }
    public ProjectileTypes ProjectileType { get { return projectiletype; } }
    public string ProjectileId { get { return projectileId; } }
    public string FiringSound { get { return firingSound; } }
    public string StopSound { get { return stopSound; } }
    public bool IsNullifyable { get { return isNullifyable; } }
    public bool BulletSpread { get { return bulletSpread; } }

    /// <summary>
    /// All sixteen fields are filled here from the row that refName, entry and tableName select.
    /// </summary>
    public WeaponPartData(string refName, string entry, string tableName) : base(refName, entry, tableName)
    {
        range = GameDataCenter.Inst.GetInt(refName, entry, tableName, "Range");
        firingarc = GameDataCenter.Inst.GetInt(refName, entry, tableName, "FiringArc");
        deviationArc = GameDataCenter.Inst.GetInt(refName, entry, tableName, "DeviationArc");
        orientable = GameDataCenter.Inst.GetBool(refName, entry, tableName, "Orientable");
        cooldownbetweenvolley = GameDataCenter.Inst.GetFloat(refName, entry, tableName, "CooldownBetweenVolley");
        shotpervolley = GameDataCenter.Inst.GetInt(refName, entry, tableName, "ShotPerVolley");
        projectilepershot = GameDataCenter.Inst.GetInt(refName, entry, tableName, "ProjectilePerShot");
        cooldownbetweenshot = GameDataCenter.Inst.GetFloat(refName, entry, tableName, "CooldownBetweenShot");
        ammopervolley = GameDataCenter.Inst.GetFloat(refName, entry, tableName, "AmmoPerVolley");
        powerpervolley = GameDataCenter.Inst.GetFloat(refName, entry, tableName, "PowerPerVolley");
        // Projectile type goes through a dedicated enum reader under the ProjectileTypes key,
        // separate from the string ProjectileID.
        projectiletype = GameDataCenter.Inst.GetProjectileTypes(refName, entry, tableName, "ProjectileTypes");
        projectileId = GameDataCenter.Inst.GetString(refName, entry, tableName, "ProjectileID");
        firingSound = GameDataCenter.Inst.GetString(refName, entry, tableName, "FiringSound");
        stopSound = GameDataCenter.Inst.GetString(refName, entry, tableName, "StopSound");
        // IsNullifyable and BulletSpread are the last two flags, read through GetBool like
        // Orientable.
        isNullifyable = GameDataCenter.Inst.GetBool(refName, entry, tableName, "IsNullifyable");
        bulletSpread = GameDataCenter.Inst.GetBool(refName, entry, tableName, "BulletSpread");
    }
}
