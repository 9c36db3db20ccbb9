using System;
using System.Collections.Generic;
using Xunit;

// Job 15: officer skills in battle. The passive skills' bonuses, read from the skill table, are summed
// into the ship's stats; activating skills, their costs and cooldowns act on a live airship in battle.
[Collection("Game")]
public class OfficerSkillTests : IDisposable
{
    public void Dispose() => Stage.Reset();

    static void Skill(GameDataCenter gdc, int id, PerformanceTypes[] stats, ModTypes[] mods, float[] bonus)
    {
        var db = Stage.Db(gdc, "passive_skill");
        db.AddData("PassiveSkillsData", id.ToString(), "PerformanceTypes", new PerformanceListType(new List<PerformanceTypes>(stats)));
        db.AddData("PassiveSkillsData", id.ToString(), "ModTypes", new ModListType(new List<ModTypes>(mods)));
        gdc.SetFloatList("passive_skill", id.ToString(), "PassiveSkillsData", "Bonus", new List<float>(bonus));
    }

    [Fact]
    public void PassiveSkillsAddTheirBonusesToTheShipAndTakeThemBackWhenRemoved()
    {
        var gdc = Stage.Center<GameDataCenter>("passive_skill");
        Skill(gdc, 1, new[] { PerformanceTypes.BoardingDamage, PerformanceTypes.BoardingDefense }, new[] { ModTypes.Percent, ModTypes.Amount }, new[] { 10f, 2f });
        Skill(gdc, 2, new[] { PerformanceTypes.BoardingDamage }, new[] { ModTypes.Percent }, new[] { 5f });
        var skills = Stage.Add<OfficerPassiveSkillsDataManager>().passiveSkillsDataList;

        var officers = new OfficerSkillSystem(null);
        officers.AddPassiveSkill(skills);
        Assert.Equal(15f, officers.BoardingDamagePercent);
        Assert.Equal(2f, officers.BoardingDefendAmount);
        Assert.Equal(0f, officers.BoardingDefendPercent);

        officers.RemovePassiveSkill(new List<PassiveSkillsData> { skills.Find(s => s.ID == 1) });
        Assert.Equal(5f, officers.BoardingDamagePercent);
        Assert.Equal(0f, officers.BoardingDefendAmount);
    }

    [Fact]
    public void ABonusWithoutAMatchingModifierIsLeftOut()
    {
        var gdc = Stage.Center<GameDataCenter>("passive_skill");
        Skill(gdc, 3, new[] { PerformanceTypes.BoardingDamage, PerformanceTypes.BoardingDefense }, new[] { ModTypes.Amount }, new[] { 4f, 9f });
        var officers = new OfficerSkillSystem(null);
        officers.AddPassiveSkill(Stage.Add<OfficerPassiveSkillsDataManager>().passiveSkillsDataList);
        Assert.Equal(4f, officers.BoardingDamageAmount);
        Assert.Equal(0f, officers.BoardingDefendAmount);
    }
}
