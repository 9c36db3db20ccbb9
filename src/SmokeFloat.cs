using UnityEngine;

public partial class SmokeFloat : MonoBehaviour
{
    public ParticleSystem SourceParticle;
    public ParticleSystem SmokeParticle;
    public Vector3 SmokeOffset;
    ParticleSystem.ShapeModule SmokeParticleShape;
    // Start is called before the first frame update
    void Start()
    {
        // ShapeModule is a handle onto the system, so writes through this cached copy still reach
        // SmokeParticle.
        SmokeParticleShape = SmokeParticle.shape;
    }

    // Update is called once per frame
    void Update()
    {
        // With no source assigned, the shape keeps whatever position it last had.
        if(SourceParticle != null)
        {
            if (SourceParticle.isPlaying)
            {
                SmokeParticleShape.position = SmokeOffset;
            }
            else
            {
                // Once the source stops, smoke emits from the system's own origin.
                SmokeParticleShape.position = new Vector3(0, 0, 0);
            }
        }
    }
}
