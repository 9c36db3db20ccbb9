/*
 * Builds a test panel whose buttons spawn explosion effects and projectiles, while sliders and
 * toggles drive Wwise sounds and the scene layout. Explosion buttons come from the
 * VisualEffectManager prefab list and projectile buttons from the projectile ID list; a click also
 * posts the Wwise event whose key matches the prefab name or ID. Projectile yaw is drawn from a
 * clamped normal distribution whose parameters are cached from the spread and accuracy sliders.
 * Auto fire clicks random projectile buttons, and an optional mouse mode spawns explosions where a
 * ray meets the airship layer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class TestVfxComponent : MonoBehaviour
{
    [SerializeField] private VisualEffectManager vmanager;
    [SerializeField] private BulletPoolManager bmanager;
    [SerializeField] private RectTransform explosionPanel;
    [SerializeField] private Slider explosionSlider;
    [SerializeField] private TextMeshProUGUI explosionSliderVal;
    [SerializeField] private RectTransform projectilePanel;
    [SerializeField] private Slider projectileSlider;
    [SerializeField] private Slider accuracySlider;
    [SerializeField] private TextMeshProUGUI accuracySliderVal;
    [SerializeField] private TextMeshProUGUI projectileSliderVal;
    [SerializeField] private Button buttonTemplate;
    [SerializeField] private TextMeshProUGUI cameraSliderVal;
    [SerializeField] private Slider cameraSlider;
    [SerializeField] private Transform playerAirship;
    [SerializeField] private Transform enemyAirship;

    /// <summary>
    /// Searched by key on every click; a missing entry or an invalid event just skips the sound.
    /// </summary>
    [SerializeField] private TestWwiseExplosionEvent[] hardcodeWwiseExplosionEvents;
    [SerializeField] private TestWwiseEvent[] hardcodeWwiseProjectileEvents;

    [System.Serializable]
    public class TestWwiseEvent
    {
        public string key;
        public AK.Wwise.Event firedEvent;
        public AK.Wwise.Event stopEvent;
    }

    [System.Serializable]
    public class TestWwiseExplosionEvent
    {
        public string key;
        public AK.Wwise.Event eventName;
    }

    bool isAutoFire = false;
    List<Button> buttons;
    // Start is called before the first frame update
    void Start()
    {
        CreateExplosionButtons();
        CreateProjectileButtons();
    }

    void CreateExplosionButtons()
    {
        for (int i = 0; i < vmanager.ExplosionPrefabs.Count; i++)
        {
            // Null slots are skipped but keep their index, so a button's index still matches the
            // index CreateVFX receives.
            if (vmanager.ExplosionPrefabs[i])
            {
                // Copies i because a for loop shares one variable across iterations; a lambda
                // capturing i would see Count at click time.
                int index = i;
                var newButton = Button.Instantiate<Button>(buttonTemplate, explosionPanel);
                newButton.gameObject.SetActive(true);
                MultiParticleVFX prefab = vmanager.ExplosionPrefabs[i];
                newButton.transform.Find("Text").GetComponent<Text>().text = prefab.name;
                newButton.onClick.AddListener(()=> { 
                    vmanager.CreateVFX(index, Vector3.zero, (int)explosionSlider.value, 0.0f).Play();
                    var e = System.Array.Find(hardcodeWwiseExplosionEvents, e => e.key == prefab.name);
                    if (e != null && e.eventName.IsValid()) {
                        e.eventName.Post(Camera.main.gameObject);
                    }
                });
            }
        }
    }

    void CreateProjectileButtons()
    {
        buttons = new List<Button>();
        foreach (string id in ProjectilesDataManager.Inst.GetProjectileIDList()) {
            var newButton = Button.Instantiate<Button>(buttonTemplate, projectilePanel);
            newButton.gameObject.SetActive(true);
            newButton.transform.Find("Text").GetComponent<Text>().text = id + " - " + ProjectilesDataManager.Inst.GetNameByID(id);
            newButton.onClick.AddListener(()=> {
                int team = 10;
                // Yaw is a random angle about world up from RandomAngleGaussian; multiplying by
                // Quaternion.identity leaves it unchanged.
                var bullet = bmanager.CreateBullet(ProjectilesDataManager.Inst.GetProjectileTypesByID(id), id, bmanager.transform.position, Quaternion.AngleAxis(RandomAngleGaussian(), Vector3.up) * Quaternion.identity, 1000, team);
                var e = System.Array.Find(hardcodeWwiseProjectileEvents, e => e.key == id);
                if (e != null && e.firedEvent.IsValid()){
                    e.firedEvent.Post(bullet.gameObject);
                }
                // Beam projectiles are cast and apply their raycast damage at once along their
                // forward axis.
                if (ProjectilesDataManager.Inst.GetProjectileTypesByID(id) == ProjectileTypes.Beam) {
                    BeamProjectile beamProj = (BeamProjectile)bullet;
                    beamProj.ApplyDamageOnRaycast(beamProj.transform.forward);
                }
            });
            buttons.Add(newButton);
        }
    }

    public void OnExplosionSliderUpdated(float val)
    {
        explosionSliderVal.SetText("Scale : " + val.ToString());
    }

    public void OnProjectileSliderUpdated(float val)
    {
        projectileSliderVal.SetText("RandAngle : " + val.ToString());
        CachingRandomAngleGaussian();
    }

    public void OnAccuracyProjectileSliderUpdated(float val)
    {
        accuracySliderVal.SetText("Accuracy : " + val.ToString());
        CachingRandomAngleGaussian();
    }

    public void OnCameraSliderUpdated(float val)
    {
        cameraSliderVal.SetText("Range : " + val.ToString());
        var camPos = Camera.main.transform.localPosition;
        // Linear in val: at 50 the camera sits at z = -30 - 275 = -305, the enemy ship at -12 +
        // 275 = 263 and the player ship at -45 - 140 = -185.
        camPos.z = -30f + val * 0.01f * -550f;
        Camera.main.transform.localPosition = camPos;
        var shipPosEn = enemyAirship.transform.localPosition;
        shipPosEn.z = -12f + val * 0.01f * 550f;
        enemyAirship.transform.localPosition = shipPosEn;
        var shipPosPl = playerAirship.transform.localPosition;
        shipPosPl.z = -45f + val * 0.01f * -280f;
        playerAirship.transform.localPosition = shipPosPl;
    }

    public void OnShieldEnemyUpdated(bool val)
    {
        // Shield and engine toggles post matching Play and Stop events on the ship's own
        // GameObject, so the sound follows that ship.
        if (val) {
            AkSoundEngine.PostEvent("Play_Ship_Shield_Hum_M", enemyAirship.gameObject);
        }
        else {
            AkSoundEngine.PostEvent("Stop_Ship_Shield_Hum_M", enemyAirship.gameObject);
        }
    }

    public void OnShieldPlayerUpdated(bool val)
    {
        if (val) {
            AkSoundEngine.PostEvent("Play_Ship_Shield_Hum_M", playerAirship.gameObject);
        }
        else {
            AkSoundEngine.PostEvent("Stop_Ship_Shield_Hum_M", playerAirship.gameObject);
        }
    }

    public void OnEnginePlayerUpdated(bool val)
    {
        if (val) {
            AkSoundEngine.PostEvent("Play_Ship_Engine_Hum", playerAirship.gameObject);
        }
        else {
            AkSoundEngine.PostEvent("Stop_Ship_Engine_Hum", playerAirship.gameObject);
        }
    }

    public void OnEngineEnemyUpdated(bool val)
    {
        if (val) {
            AkSoundEngine.PostEvent("Play_Ship_Engine_Hum", enemyAirship.gameObject);
        }
        else {
            AkSoundEngine.PostEvent("Stop_Ship_Engine_Hum", enemyAirship.gameObject);
        }
    }


    public void OnAutoFireUpdate(bool val)
    {
        // Starts at once and repeats every half second; both calls find the method by this name
        // string.
        if (val) InvokeRepeating("FireOneRandom", 0f, 0.5f);
        else CancelInvoke("FireOneRandom");
    }

    void CalculateSoundCameraRange(Transform shipTransform) {
        var distance = Vector3.Distance(Camera.main.transform.position,shipTransform.position);
        // Maps distance 100 to 0 and 660 to 100, clamped; e.g. 380 gives (280 / 560) * 100 = 50.
        distance = Mathf.Clamp(((distance - 100f) / 560f) * 100, 0, 100);
        AkSoundEngine.SetRTPCValue("Ship_Cam_Range", distance, shipTransform.gameObject);
    }

    void FireOneRandom() {
        // Integer Range excludes its upper bound, so every button index can be drawn; invoking
        // onClick runs the same listener as a real click.
        int randomIndex = Random.Range(0, buttons.Count);
        buttons[randomIndex].onClick?.Invoke();
    }

    [SerializeField]
    [Header("For TestLightingScene")]
    private bool customSpawnBehaviour = false;

    // Update is called once per frame
    void Update()
    {
        if(customSpawnBehaviour == false) return;

        if(Input.GetMouseButtonDown(0))
        {
            var prj = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 100f));
            var camPos = Camera.main.transform.position;
            var raycastDirection = Vector3.Normalize(prj - camPos);
            var ray = new Ray(camPos, raycastDirection);
            RaycastHit hit;
            if(Physics.Raycast(ray, out hit, Mathf.Infinity,LayerMask.GetMask("BlackAirShip")))
            {
                // Places the explosion 10 units short of the hit along the ray, on the camera
                // side.
                var newpos = camPos +  raycastDirection * (hit.distance - 10);
                // Integer Range excludes its top, so the prefab index is 1, 2 or 3 and the scale
                // runs from 5 to 19.
                var randomIndex = Random.Range(1,4);
                var prefab = vmanager.ExplosionPrefabs[randomIndex];
                if (prefab)
                {
                    vmanager.CreateVFX(randomIndex, newpos, Random.Range(5,20), 0.0f).Play();
                    var e = System.Array.Find(hardcodeWwiseExplosionEvents, e => e.key == prefab.name);
                    if (e != null && e.eventName.IsValid()) {
                        e.eventName.Post(this.gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Cached spread parameters; sigma stays 0 until the first recompute.
    /// </summary>
    float newAngle, mean, sigma;

    protected void CachingRandomAngleGaussian()
    {
        // Example: spread 40 and accuracy 50 give offset 82.5 / 2 = 41.25, newAngle (40 - 16.5) *
        // 0.5 = 11.75, sigmaMagnitude 4 and sigma -2.9375; accuracy 100 narrows newAngle to 10.
        float accuracyPercentage = accuracySlider.value / 100;
        float offsetPercentage = Mathf.Lerp(65f, 100f, accuracyPercentage) / 2;
        newAngle = (projectileSlider.value - (projectileSlider.value * offsetPercentage * 0.01f)) * 0.5f;
        float sigmaMagnitude = Mathf.Lerp(3, 5, accuracyPercentage);
        // mean always works out to 0, and the negative sigma changes nothing, because the
        // distribution is symmetric.
        mean = (-newAngle + newAngle) / 2;
        sigma = ((-newAngle - mean) / sigmaMagnitude);
    }

    protected float RandomAngleGaussian()
    {
        // A zero sigma triggers a recompute, which covers calls made before any slider event; with
        // the spread slider at 0, sigma stays 0 and every angle is 0.
        if (sigma == 0)
        {
            CachingRandomAngleGaussian();
        }

        // The clamp keeps angles within plus or minus newAngle, which lies 3 to 5 sigma out
        // depending on accuracy.
        float value = Mathf.Clamp(RandomFromStandardNormalDistribution() * sigma + mean, -newAngle, newAngle);

        return value;
    }

    protected float RandomFromStandardNormalDistribution()
    {
        float u1, u2, s;
        // Draws points uniformly in the square until one lies inside the unit circle and off the
        // origin, where Log(s) would be undefined.
        do {
            u1 = 2.0f * Random.value - 1.0f;
            u2 = 2.0f * Random.value - 1.0f;
            s = u1 * u1 + u2 * u2;
        } while (s == 0.0f || s >= 1.0f);
        float z;
        // After scaling, each coordinate is a standard normal value, so one is picked at random
        // and the other dropped.
        if (Random.Range(0, 2) == 0)
        {
            z = u1;
        }
        else
        {
            z = u2;
        }
        return z * Mathf.Sqrt(-2.0f * Mathf.Log(s) / s);
    }
}
