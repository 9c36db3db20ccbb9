/*
 * Holds a ship frame's grid layout loaded from JSON by frame id, where each integer cell maps to a
 * GridTypes value. A cell counts as collidable unless its value is GridTypes.None.
 */
using System;

public class ShipGridData
{
    public int[][] PartGrid { get; set; }

    public GridTypes GetPartGrid(int x, int y)
    {
        // Indexed as [x][y]; Enum.ToObject also accepts integers that match no named GridTypes
        // value.
        return (GridTypes)Enum.ToObject(typeof(GridTypes), PartGrid[x][y]);
    }

    public CollisionGridTypes GetCollisionGrid(int x, int y)
    {
        if (GetPartGrid(x, y) == GridTypes.None)
        {
            return CollisionGridTypes.NoneCollidable;
        }
        else
        {
            return CollisionGridTypes.Collidable;
        }
    }

    public void SaveJSON(string filename, bool streaming = false)
    {
        JSONHelper.SaveJSONObject(filename, this, streaming);
    }

    public static ShipGridData LoadShipGridData(int frameId)
    {
        var data = JSONHelper.LoadJSONAsObject<ShipGridData>("ShipsData/GridLayout/" + frameId + ".json");
        return data;
    }
}
