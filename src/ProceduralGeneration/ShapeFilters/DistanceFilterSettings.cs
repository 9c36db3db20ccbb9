/*
 * Per-ring height, its decay per ring, and the height floor used by DistanceFilter.
 */
namespace ProceduralGeneration.ShapeFilters
{
    public class DistanceFilterSettings : ShapeFilterSettings
    {
        public float distanceHeight;
        public float heightDecay;
        public float minimumHeight;
    }
}
