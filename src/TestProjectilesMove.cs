/*
 * Moves a projectile along its forward axis each frame, spawning a muzzle effect at start and a
 * hit effect at the first contact before destroying itself. Each effect is destroyed after the
 * duration of the ParticleSystem on its root, or on its first child when the root has none.
 */
using UnityEngine;

public class TestProjectilesMove : MonoBehaviour
{
    public float speed;
    public float fireRate;
    public GameObject muzzlePrefab;
    public GameObject hitPrefab;
    // Start is called before the first frame update
    void Start()
    {
        if (muzzlePrefab != null) {
            var muzzleVFX = Instantiate(muzzlePrefab, transform.position, Quaternion.identity);
            // Points the muzzle effect along the projectile's firing direction.
            muzzleVFX.transform.forward = gameObject.transform.forward;
            var psMuzzle = muzzleVFX.GetComponent<ParticleSystem>();
            if (psMuzzle != null) {
                Destroy(muzzleVFX, psMuzzle.main.duration);
            }
            else {
                var psChild = muzzleVFX.transform.GetChild(0).GetComponent<ParticleSystem>();
                Destroy(muzzleVFX, psChild.main.duration);
            }
        }
    }

    void Update() {
        if (speed != 0) {
            // Scaling by deltaTime makes speed a distance per second.
            transform.position += transform.forward * (speed * Time.deltaTime);
        }
        else {
            Debug.Log("No Speed");
        }
    }

    void OnCollisionEnter(Collision co)
    {
        speed = 0;

        ContactPoint contact = co.contacts[0];
        // Turns the hit effect's up axis onto the surface normal at the first contact.
        Quaternion rot = Quaternion.FromToRotation(Vector3.up, contact.normal);
        Vector3 pos = contact.point;

        if (hitPrefab != null) { 
            var hitVFX = Instantiate(hitPrefab, pos, rot);
            var psHit = hitVFX.GetComponent<ParticleSystem>();
            if (psHit != null) {
                Destroy(hitVFX, psHit.main.duration);
            }
            else {
                var psChild = hitVFX.transform.GetChild(0).GetComponent<ParticleSystem>();
                Destroy(hitVFX, psChild.main.duration);
            }
        }
        

        Destroy(gameObject);
    }
}
