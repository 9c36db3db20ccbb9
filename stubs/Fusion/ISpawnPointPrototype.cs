// Stand-in for the Fusion prototyping kit's ISpawnPointPrototype: marks a component as a spawn point.
public interface ISpawnPointPrototype { }
