/*
 * Tests the item condition list type: each Convert replaces the list rather than appending to it,
 * and Reset brings back the converted list.
 */
using Xunit;

// The list value types that game tables are imported into.
public class DataTypeTests
{
    [Fact]
    public void ImportReplacesTheListAndResetRestoresTheImportedOne()
    {
        var conditions = new ItemConditionEnumListType();
        conditions.Convert("Regula");
        conditions.Convert("Regula,Regula");
        Assert.Equal(2, conditions.Value.Count);

        conditions.Value.Add(ItemCondition.Regula);
        conditions.Reset();
        Assert.Equal(2, conditions.Value.Count);
        // NotSame shows Reset gives Value a list of its own, so edits after a reset leave
        // InitValue untouched.
        Assert.NotSame(conditions.InitValue, conditions.Value);
    }
}
