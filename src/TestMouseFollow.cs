/*
 * Moves the object toward the point under the mouse, a fixed distance in front of the main camera,
 * with smoothing that stays the same at any frame rate.
 */
using UnityEngine;

public class TestMouseFollow : MonoBehaviour
{
    public float speed = 8f;         // 跟随平滑度（可调）
    public float distanceFromCamera = 5f;

    void Start()
    {
        
    }

    void Update()
    {
        // get mouse position
        Vector3 mouseScreenPos = Input.mousePosition;
        
        mouseScreenPos.z = distanceFromCamera;

        Vector3 worldPos = Camera.main.ScreenToWorldPoint(mouseScreenPos);

        // smooth
        Vector3 smoothPos = Vector3.Lerp(transform.position, worldPos, 1f - Mathf.Exp(-speed * Time.deltaTime));

        transform.position = smoothPos;
    }
}
