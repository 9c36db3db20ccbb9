using System;
using UnityEngine;
using UnityEngine.UI;
using ShipEditor;
using Xunit;

// Job 29: the shipyard's placement rules on a frame's grid layout (the panel's own orientation and
// cell-type rules are in ShipGridPanelTests). The editor screens, the airship rebuilt from the layout
// and the merchant tab need the scene.
[Collection("Game")]
public class ShipEditorTests : IDisposable
{
    readonly ShipGridPanel panel;
    readonly ShipEditorManager editor;

    // A 4 x 3 frame: an engine row at y = 0, interior at y = 1, exterior at y = 2, plating at (3, 2).
    public ShipEditorTests()
    {
        panel = Stage.Add<ShipGridPanel>();
        foreach (var name in new[] { "gridTypeTexture", "floorsGrids", "shipPartsGrids", "bondingGrid", "partConditionGrids",
                     "itemQualityGrids", "itemConditionGrids", "clearanceGrids", "highlightGrids" })
            Stage.Set(panel, name, Child(name, typeof(RectTransform), typeof(RawImage)).AddComponent<ShipGridsTexture>());
        Stage.Set(panel, "rangeCanvas", Child("range").AddComponent<ShipGridCanvas>());
        panel.GenerateGrid(4, 3);
        var layout = new ShipGridData { PartGrid = new int[4][] };
        for (int x = 0; x < 4; x++)
            layout.PartGrid[x] = new[] { (int)GridTypes.Engine, (int)GridTypes.Interior, (int)GridTypes.Exterior };
        layout.PartGrid[3][2] = (int)GridTypes.Plating;
        panel.LoadShipGridButtonData(4, 3, layout);
        Stage.Center<GameDataCenter>("shippart");
        var go = new GameObject("editor");
        go.SetActive(false);
        editor = Stage.Add<ShipEditorManager>(go);
        Stage.Set(editor, "shipGridPanel", panel);
    }

    GameObject Child(string name, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.SetParent(panel.transform, false);
        return go;
    }

    public void Dispose()
    {
        UnityEngine.Object.DestroyImmediate(editor.gameObject);
        Stage.Reset();
    }

    // The shipyard's own check, on an editor whose grid panel is the one above.
    bool Fits(int x, int y, int sizeX, int sizeY, OrientationTypes o, PartTypes type)
    {
        var part = new BasePartData("shippart", "part", "Part") { SizeX = sizeX, SizeY = sizeY, PartType = type };
        return (bool)typeof(BaseShipEditorManager).GetMethod("IsPartCanPlaceInGrid", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .Invoke(editor, new object[] { x, y, part, o, false });
    }

    [Fact]
    public void APartFitsOnlyWhereEveryCoveredCellTakesIt()
    {
        // A 2 x 1 gun along the exterior row fits at the bow; turned to starboard it reaches into the interior.
        Assert.True(Fits(0, 2, 2, 1, OrientationTypes.Bow, PartTypes.Weapon));
        Assert.False(Fits(0, 2, 2, 1, OrientationTypes.Starboard, PartTypes.Weapon));
        Assert.True(Fits(1, 0, 2, 1, OrientationTypes.Stern, PartTypes.Engine));
        // Armour goes on plating; a gun does not.
        Assert.True(Fits(3, 2, 1, 1, OrientationTypes.Bow, PartTypes.Protection));
        Assert.False(Fits(3, 2, 1, 1, OrientationTypes.Bow, PartTypes.Weapon));
    }
}
