/*
 * Fills loot list rows and calls GameManager's non-public GetRandomItemFromLootList through
 * reflection to check the size and duplication rules of a roll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

// Battle loot: a roll from a loot list within its size bounds, blanks rerolled, each item at most its duplication count.
public class LootFixture : IDisposable
{
    readonly GameDataCenter gdc = Stage.Center<GameDataCenter>("lootlist");
    readonly GameManager battle;

    public LootFixture()
    {
        Stage.Add<LootListDataManager>();
        battle = Stage.Add<GameManager>();
    }

    public void List(int id, int min, int max, int duplication, params string[] items)
    {
        gdc.SetInt("lootlist", id.ToString(), "LootListData", "LootMinSize", min);
        gdc.SetInt("lootlist", id.ToString(), "LootListData", "LootMaxSize", max);
        gdc.SetInt("lootlist", id.ToString(), "LootListData", "Duplication", duplication);
        gdc.SetStringList("lootlist", id.ToString(), "LootListData", "ItemList", items.ToList());
    }

    /// <summary>
    /// Invokes the method with the list id and false, and casts the result to a list of item ids.
    /// </summary>
    public List<string> Roll(int id) => (List<string>)typeof(GameManager)
        .GetMethod("GetRandomItemFromLootList", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(battle, new object[] { id, false });

    public void Dispose() => Stage.Reset();
}

[Collection("Game")]
public class LootTests
{
    [Fact]
    public void ALootRollHoldsEachItemAtMostItsDuplicationAndNoBlanks()
    {
        using var f = new LootFixture();
        // Size 3 with duplication 1 from three real items and two blanks can only be each real
        // item once. Twenty rolls cover the random order and picks.
        f.List(1, 3, 3, 1, "rope", "", "ore", "gem", "");
        for (int i = 0; i < 20; i++)
            Assert.Equal(new[] { "gem", "ore", "rope" }, f.Roll(1).OrderBy(s => s));

        // Size 4 from two items with duplication 2 forces each item exactly twice.
        f.List(2, 4, 4, 2, "rope", "ore");
        for (int i = 0; i < 20; i++)
            Assert.Equal(new[] { "ore", "ore", "rope", "rope" }, f.Roll(2).OrderBy(s => s));
    }

    [Fact]
    public void TheNumberOfItemsRolledStaysWithinTheListBoundsInclusive()
    {
        using var f = new LootFixture();
        // A single item with duplication 5 leaves only the size bounds to vary.
        f.List(3, 1, 2, 5, "rope");
        // Sixty rolls should reach both bounds, and no size outside 1 to 2 may appear.
        var sizes = Enumerable.Range(0, 60).Select(_ => f.Roll(3).Count).ToHashSet();
        Assert.Equal(new HashSet<int> { 1, 2 }, sizes);
    }
}
