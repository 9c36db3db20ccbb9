/*
 * Three map kinds, with implicit values 0 to 2.
 */
namespace ProceduralGeneration {
  public enum MapType {
    HeightMap,
    MoistureMap,
    Color
  }
}
