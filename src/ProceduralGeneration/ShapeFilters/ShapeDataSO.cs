/*
 * Shape filter kinds and operation kinds, both numbered implicitly from zero.
 */
namespace ProceduralGeneration.ShapeFilters 
{
	public enum ShapeFilterType
	{
		PerlinNoise,
		RidgeNoise,
		Island,
		Distance,
		Erosion,
	}

	public enum OperationType
	{
		Override,
		Add,
		Minus,
		Multiply,
		Max,
		Average,
	}
}
