using UnityEngine;
using Xunit;

[Collection("Game")]
public class PvpTests : System.IDisposable
{
    public void Dispose() => Scene.Clear();

    // A ship asks for its spawn point as soon as the map is made, before the map's Start sets the points up itself.
    [Fact]
    public void SpawnPointReadBeforeTheMapStartsIsKept()
    {
        var team = Scene.Part<Transform>();
        var point = Scene.Part<Transform>();
        point.SetParent(team);
        var faction = new PVPFactionSpawnPoints { Teams = new[] { team } };
        var map = Scene.Part<PVPMap>();
        map.FactionSpawnPoints = new[] { faction };

        Assert.Same(point, faction.GetSpawnPositionFromTeam(0, 0));
        var start = (System.Collections.IEnumerator)typeof(PVPMap).GetMethod("Start", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(map, null);
        start.MoveNext();
        Assert.Same(point, faction.GetSpawnPositionFromTeam(0, 0));
    }
}
