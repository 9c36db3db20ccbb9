/*
 * Pushes the object 0.2 units along world z each frame, unscaled by time.
 */
using UnityEngine;

public class DummyShipMovement : MonoBehaviour
{
    Vector3 speed = new Vector3(0,0,0.2f);
    void Update()
    {
        transform.position += speed;
    }
}
