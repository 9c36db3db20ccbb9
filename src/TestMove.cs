using UnityEngine;

public class TestMove : MonoBehaviour
{
    private Rigidbody rigid;

    void Start()
    {
        rigid = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        // W beats S and A beats D when both are held; each frame pushes for its own length, so the
        // total push does not change with frame rate.
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.S)) {
            if (Input.GetKey(KeyCode.W)) {
                rigid.AddForce(transform.forward * 5f * Time.deltaTime, ForceMode.Impulse);
            } else if (Input.GetKey(KeyCode.S)) {
                rigid.AddForce(transform.forward * -5f * Time.deltaTime, ForceMode.Impulse);
            }
        }

        if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.D)) {
            if (Input.GetKey(KeyCode.A)) {
                rigid.AddForce(transform.right * -5f * Time.deltaTime, ForceMode.Impulse);
            } else if (Input.GetKey(KeyCode.D)) {
                rigid.AddForce(transform.right * 5f * Time.deltaTime, ForceMode.Impulse);
            }
        }
    }
}
