using UnityEngine;

public class CameraMove : MonoBehaviour
{
    private Camera cam;

    public float speed = 50;

    // Start is called before the first frame update
    private void Start()
    {
        cam = GetComponent<Camera>();
    }

    // Update is called once per frame
    private void Update()
    {
        // Multiplying by Time.deltaTime keeps the pan at speed units per second along +X whatever
        // the frame rate.
        cam.transform.position += new Vector3(speed * Time.deltaTime, 0, 0);

    }
}
