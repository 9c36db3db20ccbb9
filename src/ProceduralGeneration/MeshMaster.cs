/*
 * Terrain parts, Y-smoothing modes and layer-mask modes, each implicitly numbered from zero.
 */
namespace ProceduralGeneration {

  public enum TerrainPart {
    TopTerrain,
    BottomTerrain,
    LODTerrain,
    Submap
  }

  public enum SmoothenYMode {
    None,
    Edge,
    All
  }

	public enum LayerMaskMode
	{
		None,
		Index,
		Input,
		Output,
	}
}
