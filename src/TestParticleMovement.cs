using UnityEngine;

public class TestParticleMovement : MonoBehaviour
{
    private Rigidbody rigid;
    public float speed = 5f;
    // Start is called before the first frame update
    void Start()
    {
        rigid = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        float h = Input.GetAxis("Horizontal");
        float v = Input.GetAxis("Vertical"); 
        Vector3 dir = new Vector3(h, 0, v);
        // Each frame pushes for its own length, so frame rate leaves the push per second alone.
        rigid.AddForce(dir * speed * Time.deltaTime, ForceMode.Impulse);
    }
}
