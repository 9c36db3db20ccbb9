/*
 * Checks that world coordinates split a position into shard, tile and in-tile coordinate, carrying
 * across 50-unit tiles and 1000-tile shards. Scene positions convert relative to the static
 * origin, which tests overwrite and Dispose restores.
 */
using UnityEngine;
using Xunit;

// Job 8: travel on the world map. The route maths (world coordinates, floating origin, distance)
// run headless; the map panel, the voyage and the ship's motion need the scene.
[Collection("Game")]
public class TravelTests : System.IDisposable
{
    readonly WorldCoords savedOrigin = WorldOriginManager.worldCoords;

    public void Dispose()
    {
        WorldOriginManager.worldCoords = savedOrigin;
    }

    [Fact]
    public void DistanceFromTheShipToADestinationAcrossAShardBoundary()
    {
        // Origin coordinate 40 plus 30 is 70: one 50-unit tile over with 20 left, and tile 999
        // rolls to 0 in shard 4.
        WorldOriginManager.worldCoords = new WorldCoords(new Vector2(3, 0), new Vector2(999, 10), new Vector2(40, 0));
        // The ship sits 30 units east of the scene origin: past the last tile of shard 3.
        WorldCoords ship = WorldOriginManager.GetWorldCoordsFromScenePos(new Vector3(30, 0, 0));
        Assert.Equal(new WorldCoords(new Vector2(4, 0), new Vector2(0, 10), new Vector2(20, 0)), ship);

        var destination = new WorldCoords(new Vector2(4, 0), new Vector2(2, 10), new Vector2(20, 0));
        // Same coordinate, tiles 2 and 0, so two 50-unit tiles apart.
        Assert.Equal(100f, WorldCoords.Distance(destination, ship), 3);
        // One shard is 1000 tiles, plus 2 minus 999 gives 3 tiles (150), then 20 minus 40 gives
        // 130.
        Assert.Equal(new Vector3(130, 0, 0), WorldOriginManager.GetScenePosFromWorldCoords(destination));
    }

    [Theory]
    [InlineData(-20f, -1, 30f)]
    [InlineData(-50f, -1, 0f)]
    [InlineData(-0.5f, -1, 49.5f)]
    [InlineData(-50.5f, -2, 49.5f)]
    [InlineData(120f, 2, 20f)]
    public void APositionIsCarriedIntoItsTile(float x, int tile, float coordinate)
    {
        // The offset goes on both axes; -50.5 drops two tiles and leaves 49.5.
        var c = new WorldCoords(Vector2.zero, new Vector2(10, 10), Vector2.zero) + new Vector3(x, 0, x);
        Assert.Equal(new Vector2(10 + tile, 10 + tile), c.currentTile);
        Assert.Equal(new Vector2(coordinate, coordinate), c.currentCoordinate);
    }

    [Fact]
    public void ATileBelowZeroBorrowsFromTheShard()
    {
        // 10 minus 60 is -50, one tile down with 0 left; tile 0 borrows from shard 5 and becomes
        // 999.
        var c = new WorldCoords(new Vector2(5, 5), new Vector2(0, 0), new Vector2(10, 10)) - new Vector2(60, 0);
        Assert.Equal(new WorldCoords(new Vector2(4, 5), new Vector2(999, 0), new Vector2(0, 10)), c);
    }

    [Fact]
    public void ALocationListOfTheWrongLengthGivesTheOrigin()
    {
        var c = new WorldCoords(new System.Collections.Generic.List<float> { 1, 2, 3 });
        Assert.Equal(new WorldCoords(Vector2.zero, Vector2.zero, Vector2.zero), c);
        // The fractional 6.9 prints as 6.
        Assert.Equal("[1,2][3,4][5,6]", new WorldCoords(new float[] { 1, 2, 3, 4, 5, 6.9f }).ToString());
    }
}
