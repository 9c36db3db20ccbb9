using System;
using UnityEngine;
using UnityEngine.UI;
using ShipEditor;
using Xunit;

// Job 29: the shipyard's placement rules on a frame's grid. The editor screens, the airship rebuilt
// from the layout and the merchant tab need the scene.
[Collection("Game")]
public class ShipEditorTests : IDisposable
{
    readonly ShipGridPanel panel;

    // A 4 x 3 frame: an engine row at y = 0, interior at y = 1, exterior at y = 2, plating at (3, 2).
    public ShipEditorTests()
    {
        panel = Stage.Add<ShipGridPanel>();
        foreach (var name in new[] { "gridTypeTexture", "floorsGrids", "shipPartsGrids", "bondingGrid", "partConditionGrids",
                     "itemQualityGrids", "itemConditionGrids", "clearanceGrids", "highlightGrids" })
            Stage.Set(panel, name, new GameObject(name, typeof(RectTransform), typeof(RawImage)).AddComponent<ShipGridsTexture>());
        Stage.Set(panel, "rangeCanvas", new GameObject("range").AddComponent<ShipGridCanvas>());
        panel.GenerateGrid(4, 3);
        var layout = new ShipGridData { PartGrid = new int[4][] };
        for (int x = 0; x < 4; x++)
            layout.PartGrid[x] = new[] { (int)GridTypes.Engine, (int)GridTypes.Interior, (int)GridTypes.Exterior };
        layout.PartGrid[3][2] = (int)GridTypes.Plating;
        panel.LoadShipGridButtonData(4, 3, layout);
    }

    public void Dispose() => Stage.Reset();

    bool Fits(int x, int y, int sizeX, int sizeY, OrientationTypes o, PartTypes type)
    {
        var cells = panel.GetGridDataFromOrientation(x, y, sizeX, sizeY, o);
        return cells != null && cells.TrueForAll(c => c.Part == null && BaseShipEditorManager.IsPartTypeCanPlaceInGridType(c.GridType, type));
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

    [Theory]
    [InlineData(OrientationTypes.Bow, 2, 1, 3, 1)]
    [InlineData(OrientationTypes.Starboard, 2, 1, 2, 0)]
    [InlineData(OrientationTypes.Stern, 2, 1, 1, 1)]
    [InlineData(OrientationTypes.Port, 2, 1, 2, 2)]
    public void TurningAPartMovesItsFarCell(OrientationTypes o, int x, int y, int farX, int farY)
    {
        var cells = panel.GetGridDataFromOrientation(x, y, 2, 1, o);
        Assert.Equal(new Vector2Int(x, y), cells[0].Pos);
        Assert.Equal(new Vector2Int(farX, farY), cells[1].Pos);
    }

    [Fact]
    public void APartReachingPastTheFrameIsRefusedOrCutToTheCellsInside()
    {
        Assert.Null(panel.GetGridDataFromOrientation(3, 1, 2, 1, OrientationTypes.Bow));
        Assert.Single(panel.GetGridDataFromOrientation(3, 1, 2, 1, OrientationTypes.Bow, false));
    }

    [Theory]
    [InlineData(GridTypes.Interior, PartTypes.Utility, true)]
    [InlineData(GridTypes.Exterior, PartTypes.Utility, true)]
    [InlineData(GridTypes.Interior, PartTypes.Weapon, false)]
    [InlineData(GridTypes.Storage, PartTypes.Storage, true)]
    [InlineData(GridTypes.Plating, PartTypes.Storage, false)]
    [InlineData(GridTypes.None, PartTypes.Decoration, false)]
    public void EachCellTypeTakesItsPartTypes(GridTypes grid, PartTypes part, bool takes)
    {
        Assert.Equal(takes, BaseShipEditorManager.IsPartTypeCanPlaceInGridType(grid, part));
    }
}
