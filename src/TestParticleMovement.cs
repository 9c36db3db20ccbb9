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
        // Force is added every rendered frame, so the push per second grows with frame rate.
        rigid.AddForce(dir * speed);
    }
}
