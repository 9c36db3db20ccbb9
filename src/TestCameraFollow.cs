/*
 * Orbit camera that stays a set distance from a target transform. Update turns right-mouse drags
 * into yaw and pitch, builds a direction from them, adjusts the distance with the scroll wheel,
 * then places the camera at target + direction × distance, facing the target. The first instance
 * to wake becomes the static inst, which other scripts use to set or clear the target. Awake also
 * sets vsync and a 60 fps target.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class TestCameraFollow : MonoBehaviour
{
    public static TestCameraFollow inst;
    [HideInInspector] public Transform target;

    Vector2 currMousePos;
    Vector2 oldMousePos;
    float horizontalAngle;
    float verticalAngle;
    /// <summary>
    /// Not unit length; Follow normalises it before scaling by distance.
    /// </summary>
    Vector3 dir = new Vector3(0.5f, 0.5f, 1f);
    float distance = 200f;

    void Awake()
    {
        if (TestCameraFollow.inst == null) {
            TestCameraFollow.inst = this;
        }


        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 60;
    }

    void Start() {
        Shader.SetGlobalVector("_FloatingOriginOffset", Vector4.zero);
    }

    void FixedUpdate()
    {
    }

    void Follow()
    {
        if (target == null) {
            return;
        }

        Vector3 targetPos = target.transform.position;
        
        Vector3 nextPos = targetPos + Vector3.Normalize(dir) * distance;
        transform.position = nextPos;
        transform.rotation = Quaternion.LookRotation(targetPos - nextPos);
    }

    void Update()
    {
        if (target == null) {
            return;
        }

        currMousePos = Mouse.current.position.ReadValue();

        if (Mouse.current.rightButton.wasPressedThisFrame) {
            // Resetting the old position on the press frame stops the view from jumping on the
            // first drag frame.
            this.oldMousePos = this.currMousePos;
        }

        if (Mouse.current.rightButton.isPressed) {
            Vector2 diffMousePos = this.currMousePos - oldMousePos;
            diffMousePos *= 0.3f;
            this.horizontalAngle += diffMousePos.x;
            this.horizontalAngle %= 360f;

            this.verticalAngle += diffMousePos.y;
            // Pitch stops short of ±90 degrees, which keeps the look direction from lining up with
            // the up axis.
            this.verticalAngle = Mathf.Clamp(verticalAngle, -89f, 89f);

            Quaternion horizontalRot = Quaternion.AngleAxis(this.horizontalAngle, Vector3.up);
            Quaternion verticalRot = Quaternion.AngleAxis(this.verticalAngle, Vector3.right);

            dir = horizontalRot * verticalRot * Vector3.forward;
            this.oldMousePos = this.currMousePos;
        }

        Vector2 scroll = Mouse.current.scroll.ReadValue();
        // Each frame's scroll is capped at 10 units, and the distance stays within 10 to 500.
        distance -= Mathf.Clamp(scroll.y, -10f, 10f);
        distance = Mathf.Clamp(distance, 10f, 500f);

        Follow();
    }
}
