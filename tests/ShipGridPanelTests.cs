/*
 * Drives the ship editor's grid panel without a scene by building a panel whose private references
 * are filled through reflection, then checks grid generation, part footprints under each
 * orientation, and which part types each grid type accepts. CreatePanel must run before any panel
 * call, since GenerateGrid and GetGridDataFromOrientation need the layers and canvases it wires
 * in. Dispose removes every panel left in the scene so that later tests in the shared "Game"
 * collection start without one.
 */
using System.Reflection;
using ShipEditor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Game")]
public class ShipGridPanelTests : System.IDisposable
{
    public void Dispose()
    {
        foreach (var panel in Object.FindObjectsOfType<ShipGridPanel>()) Object.DestroyImmediate(panel.gameObject);
    }

    /// <summary>
    /// Writes a non-public instance field by name; a misspelt name makes GetField return null and
    /// the SetValue call then throws.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }

    static ShipGridPanel CreatePanel()
    {
        // The panel needs a RectTransform because the same transform becomes its gridContent
        // below.
        var panel = new GameObject("ShipGridPanel", typeof(RectTransform)).AddComponent<ShipGridPanel>();
        Set(panel, "canvas", panel.gameObject.AddComponent<Canvas>());
        Set(panel, "gridContent", panel.GetComponent<RectTransform>());
        // Each of the nine layer fields gets its own child object with a RawImage before the
        // ShipGridsTexture is added, so every layer has an image to draw into.
        foreach (var name in new[] { "gridTypeTexture", "floorsGrids", "shipPartsGrids", "bondingGrid", "partConditionGrids",
                     "itemQualityGrids", "itemConditionGrids", "clearanceGrids", "highlightGrids" })
        {
            var go = new GameObject(name, typeof(RectTransform), typeof(RawImage));
            go.transform.SetParent(panel.transform, false);
            Set(panel, name, go.AddComponent<ShipGridsTexture>());
        }
        // The range canvas is a separate ShipGridCanvas with its own Canvas component, wired into
        // the panel's rangeCanvas field.
        var range = new GameObject("RangeCanvas", typeof(RectTransform)).AddComponent<ShipGridCanvas>();
        range.transform.SetParent(panel.transform, false);
        Set(range, "canvas", range.gameObject.AddComponent<Canvas>());
        Set(panel, "rangeCanvas", range);
        return panel;
    }

    [Fact]
    public void GenerateGridMakesOneCellPerGrid()
    {
        var panel = CreatePanel();
        // A 4 by 6 grid gives 24 cells; cell [3,5] is the last one and keeps its own coordinates
        // as Pos.
        panel.GenerateGrid(4, 6);
        Assert.Equal(4, panel.UserGridsData.GetLength(0));
        Assert.Equal(6, panel.UserGridsData.GetLength(1));
        Assert.Equal(24, panel.UserGridsDataList.Count);
        Assert.Equal(new Vector2Int(3, 5), panel.UserGridsData[3, 5].Pos);
        Assert.Null(panel.UserGridsData[2, 2].Part);
        panel.DestroyAllGrids();
        Assert.Empty(panel.UserGridsDataList);
    }

    [Fact]
    public void PartCellsTurnWithTheOrientation()
    {
        var panel = CreatePanel();
        panel.GenerateGrid(5, 5);
        // From (1,1) a 2 by 3 part facing the bow covers x 1..2 and y 1..3, six cells whose far
        // corner is [2,3].
        var bow = panel.GetGridDataFromOrientation(1, 1, 2, 3, OrientationTypes.Bow);
        Assert.Equal(6, bow.Count);
        Assert.Contains(panel.UserGridsData[2, 3], bow);
        // The other three facings turn the same footprint: starboard from (1,3) reaches [3,2], and
        // stern from (3,3) and port from (3,1) both reach [2,2].
        var starboard = panel.GetGridDataFromOrientation(1, 3, 2, 3, OrientationTypes.Starboard);
        Assert.Contains(panel.UserGridsData[3, 2], starboard);
        var stern = panel.GetGridDataFromOrientation(3, 3, 2, 2, OrientationTypes.Stern);
        Assert.Contains(panel.UserGridsData[2, 2], stern);
        var port = panel.GetGridDataFromOrientation(3, 1, 2, 2, OrientationTypes.Port);
        Assert.Contains(panel.UserGridsData[2, 2], port);

        // A 2 by 1 part at (4,4) in a 5 by 5 grid would need x = 5, so the call returns null,
        // while passing false returns just the one cell still on the grid.
        Assert.Null(panel.GetGridDataFromOrientation(4, 4, 2, 1, OrientationTypes.Bow));
        Assert.Single(panel.GetGridDataFromOrientation(4, 4, 2, 1, OrientationTypes.Bow, false));
    }

    [Fact]
    public void GridTypesTakeTheirPartTypes()
    {
        // Engine grids take engines but not weapons, exterior grids take weapons, interior grids
        // take command parts, and a None grid refuses storage.
        Assert.True(BaseShipEditorManager.IsPartTypeCanPlaceInGridType(GridTypes.Engine, PartTypes.Engine));
        Assert.False(BaseShipEditorManager.IsPartTypeCanPlaceInGridType(GridTypes.Engine, PartTypes.Weapon));
        Assert.True(BaseShipEditorManager.IsPartTypeCanPlaceInGridType(GridTypes.Exterior, PartTypes.Weapon));
        Assert.True(BaseShipEditorManager.IsPartTypeCanPlaceInGridType(GridTypes.Interior, PartTypes.Command));
        Assert.False(BaseShipEditorManager.IsPartTypeCanPlaceInGridType(GridTypes.None, PartTypes.Storage));
    }
}
