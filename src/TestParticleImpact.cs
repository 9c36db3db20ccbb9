/*
 * On each collision, averages all contact points and normals and hands them to the
 * point-and-normal PlayModuleDamage overload, which emits one particle from impactParticle. The
 * emit position is the mean point as an offset in this object's local space. The shape module is
 * turned so that Vector3.back maps onto the normal, less the emitter's own Euler angles. The other
 * overload does the same work from a single ContactPoint, relative to the collider that was hit.
 */
using UnityEngine;

public class TestParticleImpact : MonoBehaviour {

    [SerializeField] private ParticleSystem impactParticle;

    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    void OnCollisionEnter(Collision collision) {
        Vector3 point = Vector3.zero, normal = Vector3.zero;
        ContactPoint[] contacts = new ContactPoint[collision.contactCount];
        Debug.Log(collision.gameObject.name);
        Debug.Log(collision.GetContact(0).thisCollider.gameObject.name);
        collision.GetContacts(contacts);
        foreach (ContactPoint contact in contacts) {
            point += contact.point;
            normal += contact.normal;
        }
        // Dividing the sums by the count gives the centroid, e.g. contacts at x = 0 and x = 2 give
        // x = 1; the averaged normal is used as it comes out.
        point /= collision.contactCount;
        normal /= collision.contactCount;
        // InverseTransformDirection applies rotation and scale but not translation, so the world
        // offset from this transform becomes a local offset.
        PlayModuleDamage(transform.InverseTransformDirection(point - transform.position), normal);
    }

    void PlayModuleDamage(ContactPoint contact) {

        var emitParams = new ParticleSystem.EmitParams();

        emitParams.position = contact.thisCollider.transform.InverseTransformDirection(contact.point - contact.thisCollider.transform.position);
        Debug.Log("Emit At " + emitParams.position.ToString());
        // With applyShapeToPosition set, the shape module still offsets and orients the particle
        // starting from the given position.
        emitParams.applyShapeToPosition = true;
        var shapeModule = impactParticle.shape;
        shapeModule.rotation = Quaternion.FromToRotation(Vector3.back, contact.normal).eulerAngles - impactParticle.transform.rotation.eulerAngles;
        impactParticle.Emit(emitParams, 1);
    }

    void PlayModuleDamage(Vector3 point, Vector3 normal) {

        var emitParams = new ParticleSystem.EmitParams();

        emitParams.position = point;
        emitParams.applyShapeToPosition = true;
        var shapeModule = impactParticle.shape;
        shapeModule.rotation = (Quaternion.FromToRotation(Vector3.back, normal).eulerAngles) - impactParticle.transform.rotation.eulerAngles;
        impactParticle.Emit(emitParams, 1);
    }

}
