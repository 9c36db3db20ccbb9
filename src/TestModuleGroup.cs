/*
 * Tracks damaged cells on a 2D grid and clusters touching cells into ModuleGroup objects. Each
 * group holds its cells, a set of edge tiles (its cells plus their four direct neighbours), an
 * average integrity and a centre used to place smoke. AddDamageModule adds the new cell to every
 * group whose edge tiles contain it and merges those groups, or starts a new group if none match;
 * RemoveDamageModule takes the cell out of all groups and drops empty ones. In Update, Enter adds
 * and Escape removes the cell at testValue.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class TestModuleGroup : MonoBehaviour
{
    public List<ModuleGroup> moduleGroups;
    public Vector2Int testValue;
    private Dictionary<Vector2, Vector3> damageModules;

    [SerializeField] private ParticleSystem smokeParticle;
    [SerializeField] private ParticleSystem fireParticle;

    void Start()
    {
        this.damageModules = new Dictionary<Vector2, Vector3>();      
        // Replaces any list set in the inspector with an empty one.
        this.moduleGroups = new List<ModuleGroup>();
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Return)) {
            AddDamageModule(testValue, Vector3.zero);
            this.testValue = Vector2Int.zero;
        }

        if (Input.GetKeyUp(KeyCode.Escape)) {
            RemoveDamageModule(testValue, Vector3.zero);
            this.testValue = Vector2Int.zero;
        }

        foreach (ModuleGroup group in moduleGroups) {
            // CalculateModuleAttribute sets avgIntegrity to 30, so groups made here are never
            // skipped; PlayParticle spawns only once per group.
            if (group.AvgIntegrity > 30f) {
                continue;
            }

            group.PlayParticle(this.transform, this.smokeParticle);
        }
    }

    public void AddDamageModule(Vector2Int origin, Vector3 module) {
        List<Vector2Int> indices = new List<Vector2Int>();

        // Both loops run once with x = y = 0, so indices holds only origin.
        for(int x = 0; x <= 0; x++) {
            for(int y = 0; y <= 0; y++) {
                indices.Add(new Vector2Int(
                    origin.x + x,
                    origin.y + y
                ));
            }
        }

        List<ModuleGroup> containedInGroups = new List<ModuleGroup>();
        if (moduleGroups.Count > 0) {
            foreach (ModuleGroup group in moduleGroups) {
                foreach (Vector2Int index in indices) {
                    // Edge tiles include the group's own cells, so a cell that is already present
                    // also counts as a match.
                    if (group.EdgeTiles.Contains(index)) {
                        containedInGroups.Add(group);
                        group.AddIndices(indices, module);
                    }
                }
            }
        }

        // merge groups
        if (containedInGroups.Count > 0) {
            // Even a single matching group is rebuilt as a new object; its old particle is
            // destroyed, and the merged group gets a new one on the next Update.
            ModuleGroup mergedGroup = ModuleGroup.MergeGroups(containedInGroups);

            // destroy old particles and remove groups
            foreach (ModuleGroup removeGroup in containedInGroups) {
                Destroy(removeGroup.CurrentParticle.gameObject);
                moduleGroups.Remove(removeGroup);
            }
            moduleGroups.Add(mergedGroup);
        } else {
            ModuleGroup moduleGroup = new ModuleGroup(indices, module);
            moduleGroups.Add(moduleGroup);
        }
    }

    public void RemoveDamageModule(Vector2Int origin, Vector3 module) {
        List<Vector2Int> indices = new List<Vector2Int>();

        for(int x = 0; x <= 0; x++) {
            for(int y = 0; y <= 0; y++) {
                indices.Add(new Vector2Int(
                    origin.x + x,
                    origin.y + y
                ));
            }
        }

        // Iterates a copy so groups can be removed from moduleGroups inside the loop.
        foreach (ModuleGroup group in new List<ModuleGroup>(moduleGroups)) {
            group.RemoveIndices(indices);

            if (group.Modules.Count == 0) {
                if (group.CurrentParticle != null) {
                    Destroy(group.CurrentParticle.gameObject);
                }
                moduleGroups.Remove(group);
            }
        }
    }
}

public partial class ModuleGroup {
    /// <summary>
    /// Holds each cell plus its four orthogonal neighbours, rebuilt by CalculateEdgeIndices.
    /// </summary>
    protected List<Vector2Int> edgeTiles;
    protected Dictionary<Vector2Int, Vector3> modules;
    protected float avgIntegrity;
    protected Vector3 centerPos;
    private ParticleSystem currentParticle;

    public List<Vector2Int> EdgeTiles {
        get{ return edgeTiles; }
        set{ edgeTiles = value; }
    }

    public Dictionary<Vector2Int, Vector3> Modules {
        get{ return this.modules; }
        set{ modules = value; }
    }

    public float AvgIntegrity {
        get { return this.avgIntegrity; }
        set { this.avgIntegrity = value; }
    }

    public ParticleSystem CurrentParticle {
        get { return currentParticle; }
        set { currentParticle = value; }
    }

    /// <summary>
    /// Keeps the given dictionary itself as Modules, with no copy.
    /// </summary>
    public ModuleGroup(Dictionary<Vector2Int, Vector3> data) {
        this.Modules = data;
        CalculateEdgeIndices();
        CalculateModuleAttribute();
    }

    public ModuleGroup(List<Vector2Int> startIndices, Vector3 module) {
        Modules = new Dictionary<Vector2Int, Vector3>();
        foreach (Vector2Int startIndex in startIndices) {
            Modules.Add(startIndex, module);
        }

        CalculateEdgeIndices();
        CalculateModuleAttribute();
    }

    public void AddIndices(List<Vector2Int> newIndices, Vector3 module) {
        foreach (Vector2Int newIndex in newIndices) {
            // Cells already present are skipped, so a duplicate keeps its first value.
            if (!Modules.ContainsKey(newIndex)) {
                Modules.Add(newIndex, module);

                // add visited tiles to edgeTile list
                for (int x = newIndex.x - 1; x <= newIndex.x + 1; x++) {
                    for (int y = newIndex.y - 1; y <= newIndex.y + 1; y++) {
                        // Keeps only the centre and the four orthogonal cells. For example, (2,3)
                        // gives (1,3), (2,2), (2,3), (2,4) and (3,3).
                        if (x == newIndex.x || y == newIndex.y) {
                            if (!edgeTiles.Contains(new Vector2Int(x, y))) {
                                edgeTiles.Add(new Vector2Int(x, y));
                            }
                        }
                    }
                }
            }
        }

        // Recomputes the edge tiles from all cells, replacing the list built in the loop above.
        CalculateEdgeIndices();
        CalculateModuleAttribute();
    }

    public void RemoveIndices(List<Vector2Int> removeIndices) {
        foreach (Vector2Int removeIndex in removeIndices) {
            if(Modules.ContainsKey(removeIndex)) {
                Modules.Remove(removeIndex);
            }
        }

        CalculateEdgeIndices();
        CalculateModuleAttribute();
    }

    // play damaged particle
    public void PlayParticle(Transform parent, ParticleSystem particle) {
        if (CurrentParticle == null) {
            CurrentParticle = GameObject.Instantiate(particle, centerPos, Quaternion.identity, parent);
        }
    }

    // Find edge indices from modules
    private void CalculateEdgeIndices() {
        // Rebuilt from scratch on every change, using a list search for each neighbour.
        edgeTiles = new List<Vector2Int>();
        foreach (Vector2Int moduleIndex in Modules.Keys) {
            for (int x = moduleIndex.x - 1; x <= moduleIndex.x + 1; x++) {
                for (int y = moduleIndex.y - 1; y <= moduleIndex.y + 1; y++) {
                    if (x == moduleIndex.x || y == moduleIndex.y) {
                        if (!edgeTiles.Contains(new Vector2Int(x, y))) {
                            edgeTiles.Add(new Vector2Int(x, y));
                        }
                    }
                }
            }
        }
    }

    private void CalculateModuleAttribute() {
        // calculate avg integrity set it to be damage max for now
        this.avgIntegrity = 30f;

        // calculate particle pos
        this.centerPos = Vector3.zero;
        foreach (KeyValuePair<Vector2Int, Vector3> module in Modules) {
            centerPos += new Vector3(module.Key.x, 0f, module.Key.y);
        }
        // Mean of the cell coordinates, with grid y mapped to world z. For example, cells (0,0)
        // and (2,0) give (1,0,0).
        centerPos/= Modules.Count();
    }

    // merges a list of groups into one
    public static ModuleGroup MergeGroups(List<ModuleGroup> groups) {
        // When groups share a cell, the first group in the list keeps its value.
        Dictionary<Vector2Int, Vector3> tempDic = new Dictionary<Vector2Int, Vector3>();
        foreach (ModuleGroup group in groups) {
            foreach (KeyValuePair<Vector2Int, Vector3> module in group.Modules) {
                if (!tempDic.ContainsKey(module.Key)) {
                    tempDic.Add(module.Key, module.Value);
                }
            }
        }

        return new ModuleGroup(tempDic);
    }
}
