/*
 * Test bench for firing projectiles: a digit, minus or equals key picks a projectile id, either at
 * random from the built-in list filtered by mode or from the inspector key table, and
 * LoadProjectile looks it up in the ProjectilesData table and spawns batch copies from the bullet
 * pool at firedPoint with random delay, position and angle jitter. Missiles home on a random
 * weapon part, and a coroutine re-aims and raycasts each beam every frame. Left Shift switches
 * between the two key pages and Space toggles whether the camera follows the latest projectile.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

using Databox;
using UnityEngine.Events;

public partial class ProjectilePreviewManager : MonoBehaviour
{
    /// <summary>
    /// Chooses the id source: All draws from the whole list, the next five keep drawing until the
    /// id contains their word, and SpecificKey reads the key table.
    /// </summary>
    private enum Mode
    {
        All,
        Bullet,
        Missile,
        Lance,
        Beam,
        Mines,
        SpecificKey
    }

    [SerializeField]
    private Mode mode;

    /// <summary>
    /// Maps each key to an id: key1 to keyEqual serve page 1, keyS1 to keyS0 serve page 2, which
    /// has no minus or equals entries of its own.
    /// </summary>
    [System.Serializable]
    public struct KeyStruct
    {
        public string key1;
        public string key2;
        public string key3;
        public string key4;
        public string key5;
        public string key6;
        public string key7;
        public string key8;
        public string key9;
        public string key0;
        public string keyMinus; //-
        public string keyEqual; //=

        public string keyS1;
        public string keyS2;
        public string keyS3;
        public string keyS4;
        public string keyS5;
        public string keyS6;
        public string keyS7;
        public string keyS8;
        public string keyS9;
        public string keyS0;
    }

    [SerializeField]
    private KeyStruct key;

    /// <summary>
    /// Taken from BulletPoolManager.Inst in Start; every shot comes from this pool.
    /// </summary>
    private BulletPoolManager bulletPool;

    /// <summary>
    /// Upper bound in seconds for the random wait before each extra shot in a batch; 0 fires them
    /// all at once.
    /// </summary>
    [SerializeField, Range(0f, 1f)]
    private float firedDelayVariation;
    /// <summary>
    /// Each shot is moved by a random amount up to this along world z only.
    /// </summary>
    [SerializeField, Range(0f, 100f)]
    private float posVariation;
    /// <summary>
    /// Integer yaw spread in degrees; Random.Range with ints excludes its maximum, so 5 gives whole
    /// angles from -5 to 4.
    /// </summary>
    [SerializeField, Range(0f, 45f)]
    private int angleVariation = 5;
    /// <summary>
    /// Shots per key press: the first becomes the focused projectile, the rest are extra copies.
    /// </summary>
    [SerializeField, Range(1, 50)]
    private int batch = 1;

    /// <summary>
    /// Pool for the random modes; ids are matched by substring, so each entry's prefix decides
    /// which mode can pick it, and every filter word appears here, which lets the redraw loops end.
    /// </summary>
    string[] s = new string[] {
         //bullet    missile     lance   beam
         "Bullet000", "Bullet001", "Bullet002", "Bullet003",
         "Missile000", "Missile001", "Missile002", "Missile003", "Missile004",
         "Lance000", "Lance001",
         "Beam000", "Beam001",

         "Bullet004","Bullet005","Bullet006",
         "Missile005",
         "Bullet007",
         "Bullet008",
         "Missile006",
         "Bullet009",
         "Missile007",
         "Lance002",
         "Missile008",
         "Missile009",

         "Mine000",
         "Mine001",
         "Mine002",
         "Mine003",

         "Missile010","Bullet010",
         "Bullet011","Bullet012","Bullet013","Bullet014","Bullet015","Bullet016","Bullet017","Bullet018",
         "Mine004","Mine005","Mine006","Mine007","Mine008","Mine009","Mine010","Mine011","Mine012",
         "Missile011","Missile012","Missile013","Missile014","Missile015","Missile016","Missile017",
         "Mine013","Mine014","Mine015",
         "Missile018","Missile019","Missile020","Missile021",

         "Lance003","Lance004",
         "Beam002","Beam003","Beam004","Beam005","Beam006","Beam007","Beam008","Lance005"
    };

    [SerializeField, Header("Setup")]
    private Transform firedPoint;

    [SerializeField]
    private DataboxObject data;

    [SerializeField]
    private TextMeshProUGUI debugText;

    [SerializeField]
    private TextMeshProUGUI pageText;

    string tableName;

    /// <summary>
    /// Filled in Start with every WeaponPart under weaponPartParent; missiles and beams pick their
    /// target from it at random, so it must not be empty.
    /// </summary>
    TargetAbleObject[] weaponPartArray;

    [SerializeField]
    private Transform focusTarget;

    /// <summary>
    /// Most recent first shot of a batch; Space makes the camera follow it.
    /// </summary>
    GenericProjectile focusProj;

    bool cameraFollowProjectile;

    /// <summary>
    /// Longest time in seconds a beam keeps being re-aimed and dealing damage.
    /// </summary>
    [SerializeField]
    private float beamTimer = 5F;

    [SerializeField]
    private Transform weaponPartParent;

    /// <summary>
    /// Point every beam is steered toward each frame after firing.
    /// </summary>
    [SerializeField]
    private Transform weaponPartTarget;

    void Start()
    {
        bulletPool = BulletPoolManager.Inst;

        // The database must load before LoadProjectile queries it.
        data.LoadDatabase();
        tableName = "ProjectilesData";
        TestCameraFollow.inst.target = focusTarget;
        pageText.text = toggleShift ? "[2]" : "[1]";
        // Array covariance lets the WeaponPart results be stored as TargetAbleObject.
        weaponPartArray = weaponPartParent.GetComponentsInChildren<WeaponPart>();
    }

    /// <summary>
    /// Page selector flipped by each press of Left Shift rather than held; it decides which half of
    /// the key table SpecificKey uses.
    /// </summary>
    bool toggleShift;

    // Update is called once per frame
    void Update()
    {
        if (Keyboard.current[Key.LeftShift].wasPressedThisFrame)
        {
            toggleShift = !toggleShift;
            pageText.text = toggleShift ? "[2]" : "[1]";
        }

        if (Keyboard.current[Key.Space].wasPressedThisFrame)
        {
            cameraFollowProjectile = !cameraFollowProjectile;
            // Before the first shot focusProj is null, so the camera keeps the focus target then.
            TestCameraFollow.inst.target = cameraFollowProjectile && focusProj != null ? focusProj.transform : focusTarget;
        }

        // Any of these keys fires; in the random modes which key was pressed does not matter.
        if (Keyboard.current[Key.Digit1].wasPressedThisFrame
            || Keyboard.current[Key.Digit2].wasPressedThisFrame
            || Keyboard.current[Key.Digit3].wasPressedThisFrame
            || Keyboard.current[Key.Digit4].wasPressedThisFrame
            || Keyboard.current[Key.Digit5].wasPressedThisFrame
            || Keyboard.current[Key.Digit6].wasPressedThisFrame
            || Keyboard.current[Key.Digit7].wasPressedThisFrame
            || Keyboard.current[Key.Digit8].wasPressedThisFrame
            || Keyboard.current[Key.Digit9].wasPressedThisFrame
            || Keyboard.current[Key.Digit0].wasPressedThisFrame
            || Keyboard.current[Key.Minus].wasPressedThisFrame
            || Keyboard.current[Key.Equals].wasPressedThisFrame
            )
        {
            string loadId = "";

            switch (mode)
            {
                case Mode.All:
                    // Random.Range with ints excludes the upper bound, so every index of s is
                    // reachable.
                    loadId = s[Random.Range(0, s.Length)];
                    break;
                case Mode.Bullet:
                    // Keeps drawing until the id contains Bullet, so each bullet entry is equally
                    // likely.
                    do
                    {
                        loadId = s[Random.Range(0, s.Length)];
                    } while (!loadId.Contains("Bullet"));
                    break;
                case Mode.Missile:
                    do
                    {
                        loadId = s[Random.Range(0, s.Length)];
                    } while (!loadId.Contains("Missile"));
                    break;
                case Mode.Lance:
                    do
                    {
                        loadId = s[Random.Range(0, s.Length)];
                    } while (!loadId.Contains("Lance"));
                    break;
                case Mode.Beam:
                    do
                    {
                        loadId = s[Random.Range(0, s.Length)];
                    } while (!loadId.Contains("Beam"));
                    break;
                case Mode.Mines:
                    do
                    {
                        loadId = s[Random.Range(0, s.Length)];
                    } while (!loadId.Contains("Mine"));
                    break;
                // Every pressed key is checked in turn, so when several go down in the same frame
                // the last one in this order wins.
                case Mode.SpecificKey:
                    //#shift check
                    if (!toggleShift)
                    {
                        if (Keyboard.current[Key.Digit1].wasPressedThisFrame)
                        {
                            loadId = key.key1;
                        }
                        if (Keyboard.current[Key.Digit2].wasPressedThisFrame)
                        {
                            loadId = key.key2;
                        }
                        if (Keyboard.current[Key.Digit3].wasPressedThisFrame)
                        {
                            loadId = key.key3;
                        }
                        if (Keyboard.current[Key.Digit4].wasPressedThisFrame)
                        {
                            loadId = key.key4;
                        }
                        if (Keyboard.current[Key.Digit5].wasPressedThisFrame)
                        {
                            loadId = key.key5;
                        }
                        if (Keyboard.current[Key.Digit6].wasPressedThisFrame)
                        {
                            loadId = key.key6;
                        }
                        if (Keyboard.current[Key.Digit7].wasPressedThisFrame)
                        {
                            loadId = key.key7;
                        }
                        if (Keyboard.current[Key.Digit8].wasPressedThisFrame)
                        {
                            loadId = key.key8;
                        }
                        if (Keyboard.current[Key.Digit9].wasPressedThisFrame)
                        {
                            loadId = key.key9;
                        }
                        if (Keyboard.current[Key.Digit0].wasPressedThisFrame)
                        {
                            loadId = key.key0;
                        }
                        if (Keyboard.current[Key.Minus].wasPressedThisFrame)
                        {
                            loadId = key.keyMinus;
                        }
                        if (Keyboard.current[Key.Equals].wasPressedThisFrame)
                        {
                            loadId = key.keyEqual;
                        }
                    }
                    //toggle shift char
                    else
                    {
                        // Page 2 has its own digit entries, while minus and equals fall back to
                        // the page 1 ids.
                        if (Keyboard.current[Key.Digit1].wasPressedThisFrame)
                        {
                            loadId = key.keyS1;
                        }
                        if (Keyboard.current[Key.Digit2].wasPressedThisFrame)
                        {
                            loadId = key.keyS2;
                        }
                        if (Keyboard.current[Key.Digit3].wasPressedThisFrame)
                        {
                            loadId = key.keyS3;
                        }
                        if (Keyboard.current[Key.Digit4].wasPressedThisFrame)
                        {
                            loadId = key.keyS4;
                        }
                        if (Keyboard.current[Key.Digit5].wasPressedThisFrame)
                        {
                            loadId = key.keyS5;
                        }
                        if (Keyboard.current[Key.Digit6].wasPressedThisFrame)
                        {
                            loadId = key.keyS6;
                        }
                        if (Keyboard.current[Key.Digit7].wasPressedThisFrame)
                        {
                            loadId = key.keyS7;
                        }
                        if (Keyboard.current[Key.Digit8].wasPressedThisFrame)
                        {
                            loadId = key.keyS8;
                        }
                        if (Keyboard.current[Key.Digit9].wasPressedThisFrame)
                        {
                            loadId = key.keyS9;
                        }
                        if (Keyboard.current[Key.Digit0].wasPressedThisFrame)
                        {
                            loadId = key.keyS0;
                        }
                        if (Keyboard.current[Key.Minus].wasPressedThisFrame)
                        {
                            loadId = key.keyMinus;
                        }
                        if (Keyboard.current[Key.Equals].wasPressedThisFrame)
                        {
                            loadId = key.keyEqual;
                        }
                    }
                    break;
                default:
                    break;
            }
            LoadProjectile(loadId);
        }
    }

    /// <summary>
    /// Runs for at most beamTimer seconds: each frame it points the beam at weaponPartTarget,
    /// raycasts up to the beam's FinalRange on the enemy hit mask, and applies damage on a hit.
    /// </summary>
    IEnumerator RefreshBeamCoroutine(BeamProjectile beam)
    {
        float time =  beamTimer;
        while (time > 0)
        {
            time -= Time.deltaTime;
            Vector3 dir = Vector3.Normalize(weaponPartTarget.position - beam.transform.position);
            beam.transform.rotation = Quaternion.LookRotation(dir, Vector3.up);

            RaycastHit hitLine;
            bool hasHitTarget = Physics.Raycast(beam.transform.position, beam.transform.forward, out hitLine, beam.FinalRange, ProjectilesManager.ENEMY_HIT_LAYER_MASK);

            if (hasHitTarget)
            {
                beam.ApplyDamageOnRaycast(beam.transform.forward);
            }
            else
            {
                // A miss ends the loop after this frame's yield, so the beam stops being steered
                // and stops dealing damage here once it loses the target.
                time = -1f;
            }

            yield return null;
        }
    }

    private void LoadProjectile(string id)
    {
        string loadId = id;

        // Ids not in the table only update the debug text; nothing is fired.
        if (data.EntryExists(tableName, loadId))
        {
            ProjectileEnumType projType = data.GetData<ProjectileEnumType>(tableName, loadId, "ProjectileTypes");
            StringType projId = data.GetData<StringType>(tableName, loadId, "ProjectileID");
            IntType prefabId = data.GetData<IntType>(tableName, loadId, "PrefabID");

            // Only the first shot is kept for the camera and debug text; with batch 3, two more
            // follow from the loop below.
            focusProj = FiredProjectile(projType, projId, prefabId);
            TestCameraFollow.inst.target = cameraFollowProjectile ? focusProj.transform : focusTarget;
            string projName = focusProj.name;

            for (int i = 1; i < batch; i++)
            {
                // With no delay variation the extras fire in this frame; otherwise each waits its
                // own random time, for example between 0 and 0.4 seconds when the setting is 0.4.
                if (Mathf.Approximately(firedDelayVariation, 0))
                {
                    FiredProjectile(projType, projId, prefabId);
                }
                else
                {
                    // The lambda captures the looked-up values, so delayed shots use this load's
                    // data even if another key is pressed meanwhile.
                    StartCoroutine(DelayFiredCoroutine(() =>
                    {
                        FiredProjectile(projType, projId, prefabId);
                    }, Random.Range(0f, firedDelayVariation)));
                }
            }

            debugText.SetText("Load Projectile ID : " + id +
                "\nPrefabID : " + prefabId.Value +
                "\n" + projName);
        }
        else
        {
            debugText.SetText("Load FAIL ID : " + id);
        }
    }

    /// <summary>
    /// Spawns one projectile from the pool and sets up its type-specific behaviour; the jittered
    /// rotation is used for every type except beams.
    /// </summary>
    GenericProjectile FiredProjectile(ProjectileEnumType projType, StringType projId, IntType prefabId)
    {
        GenericProjectile projectile = null;

        //Position
        Vector3 finalPos = firedPoint.position;
        finalPos.z += Random.Range(-posVariation, posVariation);

        //Rotation
        Quaternion angle = Quaternion.AngleAxis(Random.Range(-angleVariation, angleVariation), Vector3.up);
        // Multiplying on the left applies the jitter as a yaw about world up on top of
        // firedPoint's own rotation.
        Quaternion direction = angle * firedPoint.rotation;

        if (projType.ProjectileType == ProjectileTypes.Beam)
        {
            // Beams ignore the angle jitter and aim straight from the jittered start point at a
            // random weapon part.
            Vector3 dir = Vector3.Normalize(weaponPartArray[Random.Range(0, weaponPartArray.Length)].transform.transform.position - finalPos);
            projectile = bulletPool.CreateBullet(projType.ProjectileType, projId.Value, finalPos, Quaternion.LookRotation(dir, Vector3.up), 750, 12);
        }
        else
        {
            projectile = bulletPool.CreateBullet(projType.ProjectileType, projId.Value, finalPos, direction, 750,12);
        }

        // The cast requires missile instances to be HomingProjectile; each gets a random weapon
        // part as its target, while beams start the steering coroutine.
        if (projType.ProjectileType == ProjectileTypes.Missile)
        {
            ((HomingProjectile)projectile).SetTarget(weaponPartArray[Random.Range(0, weaponPartArray.Length)]);
        }
        else if (projType.ProjectileType == ProjectileTypes.Beam)
        {
            BeamProjectile beam = (BeamProjectile)projectile;
            StartCoroutine(RefreshBeamCoroutine(beam));
        }
        return projectile;
    }

    /// <summary>
    /// Waits delay seconds of scaled time, then runs the action; a null action is skipped.
    /// </summary>
    IEnumerator DelayFiredCoroutine(UnityAction a, float delay)
    {
        yield return new WaitForSeconds(delay);
        a?.Invoke();
    }
}
