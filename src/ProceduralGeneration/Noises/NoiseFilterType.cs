/*
 * Noise filter kinds with explicit values; None is zero, the default.
 */
namespace ProceduralGeneration.Noises {
	public enum NoiseFilterType {
		None = 0,
		PerlinNoise = 1,
		RidgeNoise = 2
	}
}
