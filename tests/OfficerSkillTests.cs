/*
 * Writes passive and active skill rows into a headless data center, loads them through their data
 * managers and applies them to an airship's OfficerSkillSystem. Bonuses are summed by stat and by
 * modifier kind, percent or amount, so adding or removing skills moves the totals. Each test
 * builds its own scene, and the class clears it on dispose.
 */
using System;
using System.Collections.Generic;
using Xunit;

// Job 15: officer skills in battle, on an airship without parts: passive and active skills' bonuses
// from the skill tables, an active skill's cost and cooldown. The skill tray and the talent actions
// steering the ship need the battle scene.
[Collection("Game")]
public class OfficerSkillTests : IDisposable
{
    public void Dispose() => Scene.Clear();

    /// <summary>
    /// Each bonus is paired by position with the stat and modifier at the same index.
    /// </summary>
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
        // Skill 1 gives +10 % boarding damage and +2 boarding defence, and skill 2 gives +5 %
        // boarding damage.
        Skill(gdc, 1, new[] { PerformanceTypes.BoardingDamage, PerformanceTypes.BoardingDefense }, new[] { ModTypes.Percent, ModTypes.Amount }, new[] { 10f, 2f });
        Skill(gdc, 2, new[] { PerformanceTypes.BoardingDamage }, new[] { ModTypes.Percent }, new[] { 5f });
        var skills = Stage.Add<OfficerPassiveSkillsDataManager>().passiveSkillsDataList;

        var officers = Scene.Airship().OfficerSkillSystem;
        officers.AddPassiveSkill(skills);
        // 10 + 5 = 15 for damage percent, and the defence bonus goes to the amount total, leaving
        // the percent total at 0.
        Assert.Equal(15f, officers.BoardingDamagePercent);
        Assert.Equal(2f, officers.BoardingDefendAmount);
        Assert.Equal(0f, officers.BoardingDefendPercent);

        // Removing skill 1 subtracts its own bonuses, which leaves 5 % damage and 0 defence.
        officers.RemovePassiveSkill(new List<PassiveSkillsData> { skills.Find(s => s.ID == 1) });
        Assert.Equal(5f, officers.BoardingDamagePercent);
        Assert.Equal(0f, officers.BoardingDefendAmount);
    }

    [Fact]
    public void ABonusWithoutAMatchingModifierIsLeftOut()
    {
        var gdc = Stage.Center<GameDataCenter>("passive_skill");
        // Two stats but one modifier, so only the first pair counts: the 4 is applied and the 9 is
        // dropped.
        Skill(gdc, 3, new[] { PerformanceTypes.BoardingDamage, PerformanceTypes.BoardingDefense }, new[] { ModTypes.Amount }, new[] { 4f, 9f });
        var officers = Scene.Airship().OfficerSkillSystem;
        officers.AddPassiveSkill(Stage.Add<OfficerPassiveSkillsDataManager>().passiveSkillsDataList);
        Assert.Equal(4f, officers.BoardingDamageAmount);
        Assert.Equal(0f, officers.BoardingDefendAmount);
    }

    [Fact]
    public void AnActiveSkillPaysItsCostStartsItsOfficersCooldownAndAddsItsBonus()
    {
        var gdc = Stage.Center<GameDataCenter>("active_skill");
        var db = Stage.Db(gdc, "active_skill");
        // The skill costs 20 morale, has a cooldown of 30 and gives +25 % boarding damage.
        db.AddData("ActiveSkillsData", "5", "ActivationCostType", new CostListType(new List<CostType> { CostType.Morale }));
        gdc.SetIntList("active_skill", "5", "ActiveSkillsData", "ActivationCost", new List<int> { 20 });
        gdc.SetInt("active_skill", "5", "ActiveSkillsData", "Cooldown", 30);
        db.AddData("ActiveSkillsData", "5", "PerformanceTypes", new PerformanceListType(new List<PerformanceTypes> { PerformanceTypes.BoardingDamage }));
        db.AddData("ActiveSkillsData", "5", "ModTypes", new ModListType(new List<ModTypes> { ModTypes.Percent }));
        gdc.SetFloatList("active_skill", "5", "ActiveSkillsData", "Bonus", new List<float> { 25f });
        var skill = Stage.Add<OfficerActiveSkillsDataManager>().activeSkillsDataList[0];
        Scene.Built<OfficersManager>(("activeSkillActions", new List<PluggableAI.BaseTalentAction>()));
        var ship = Scene.Airship();
        // The ship starts with 50 morale.
        Stage.Set(ship.ResourceSystem, "currentMorale", 50);
        var officers = ship.OfficerSkillSystem;

        // Activation pays 20 of the 50, applies the bonus and starts the captain's cooldown, so a
        // second try is refused.
        Assert.True(officers.ActivateSkill(skill, true));
        Assert.Equal(30, ship.ResourceSystem.GetCurrentMorale());
        Assert.Equal(25f, officers.BoardingDamagePercent);
        Assert.True(officers.GetOfficerCooldown(OfficerTypes.Captain) > 0);
        Assert.False(officers.ActivateSkill(skill, true));

        // Once the cooldown has run out, a new activation pays again, 30 - 20 = 10, and the bonus
        // stays at 25, so a repeat does not stack.
        officers.UpdateSkillCooldown(1000f);
        Assert.True(officers.ActivateSkill(skill, true));
        Assert.Equal(10, ship.ResourceSystem.GetCurrentMorale());
        Assert.Equal(25f, officers.BoardingDamagePercent);
        // The cooldown is over, but 10 morale cannot pay the cost of 20, so activation is refused.
        officers.UpdateSkillCooldown(1000f);
        Assert.False(officers.ActivateSkill(skill, true));
    }
}
