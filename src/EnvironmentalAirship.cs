/*
 * Drives a background airship. Start picks a random acceleration, forward speed and mass, then
 * applies a material variant loaded by name from Resources along with a tint. FixedUpdate feeds
 * that acceleration to the airship's movement every physics step. OnEnable clears the Rigidbody's
 * motion so a re-enabled object starts at rest.
 */
using UnityEngine;

public class EnvironmentalAirship : MonoBehaviour
{
    public Airship airship;

    [MinMax(0.1f, 10.0f)]
    public Vector2 minMaxAcceleration;
    [MinMax(10000.0f, 100000.0f)]
    public Vector2 minMaxSpeed;
    [MinMax(5000.0f, 6000.0f)]
    public Vector2 minMaxMass;
    public string materialName;
    public int materialid;
    public Color tintColor;

    public Collider renderingCollide;

    float acceleration;

    Rigidbody shipRigidbody;

    private void Awake()
    {
        // Fetched in Awake because OnEnable, which runs before Start, already uses it.
        shipRigidbody = airship.gameObject.GetComponent<Rigidbody>();
    }
    private void Start()
    {
        // Rolled once in Start rather than on each OnEnable, so a re-enabled ship keeps the same
        // speed and mass settings.
        acceleration = Random.Range(minMaxAcceleration.x, minMaxAcceleration.y);
        airship.PerformanceSystem.SetForwardSpeed(Random.Range(minMaxSpeed.x, minMaxSpeed.y));
        airship.PerformanceSystem.SetTotalMass(Random.Range(minMaxMass.x, minMaxMass.y));

        // 환경형 비행선의 머테리얼을 변경합니다.
        if (airship.airshipMaterial != null)
        {
            AirshipMaterialVariationData materialData = Resources.Load<AirshipMaterialVariationData>("AirshipMaterialVariant/" + materialName);
            airship.airshipMaterial.InitMaterialVariantInstance(materialData, materialid, true, false);
            airship.airshipMaterial.SetTint1Color(tintColor);
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (!Application.isPlaying) return;

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(renderingCollide.bounds.center, renderingCollide.bounds.size);
    }

    private void OnEnable()
    {
        shipRigidbody.velocity = Vector3.zero;
        shipRigidbody.angularVelocity = Vector3.zero;
    }

    private void FixedUpdate()
    {
        // 가속하도록 합니다.
        airship.MovementSystem.ControlAcceleration(acceleration);
    }

    /// <summary>
    /// Returns the world-space axis-aligned bounds of renderingCollide.
    /// </summary>
    public Bounds RenderingBounds()
    {
        return renderingCollide.bounds;
    }
}
