/*
 * Tests officer skills on a bare airship from Scene.Airship. Stage.Center and Stage.Db fill the
 * skill tables, and Stage.Add builds the data manager that reads them into skill data. The tests
 * then check how the ship's OfficerSkillSystem handles them: passive bonuses are summed and taken
 * back, an active skill pays morale and starts a cooldown, and an enemy action queues a skill
 * until that cooldown ends. xUnit makes a new instance for each test and calls Dispose afterwards,
 * so every test starts from a cleared scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Job 15: officer skills in battle, on an airship without parts (or only a bridge holding the officer):
// passive and active skills' bonuses from the skill tables, an active skill's cost and cooldown, the
// enemy's skill action queuing a skill for that cooldown. The skill tray and the talent actions
// steering the ship need the battle scene.
[Collection("Game")]
public class OfficerSkillTests : IDisposable
{
    public void Dispose() => Scene.Clear();

    /// <summary>
    /// Writes one passive_skill row whose stat, modifier and bonus lists pair up by position, so
    /// the Nth bonus applies to the Nth stat with the Nth modifier.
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
        // Skill 1 gives 10% boarding damage and 2 boarding defense by amount, and skill 2 gives
        // another 5% damage. The expected damage percent is 10 + 5 = 15, and defense percent stays
        // 0 because defense only has an amount modifier.
        Skill(gdc, 1, new[] { PerformanceTypes.BoardingDamage, PerformanceTypes.BoardingDefense }, new[] { ModTypes.Percent, ModTypes.Amount }, new[] { 10f, 2f });
        Skill(gdc, 2, new[] { PerformanceTypes.BoardingDamage }, new[] { ModTypes.Percent }, new[] { 5f });
        var skills = Stage.Add<OfficerPassiveSkillsDataManager>().passiveSkillsDataList;

        var officers = Scene.Airship().OfficerSkillSystem;
        officers.AddPassiveSkill(skills);
        Assert.Equal(15f, officers.BoardingDamagePercent);
        Assert.Equal(2f, officers.BoardingDefendAmount);
        Assert.Equal(0f, officers.BoardingDefendPercent);

        // Removing skill 1 alone takes back its 10% and 2, which leaves skill 2's 5% and a defense
        // amount of 0.
        officers.RemovePassiveSkill(new List<PassiveSkillsData> { skills.Find(s => s.ID == 1) });
        Assert.Equal(5f, officers.BoardingDamagePercent);
        Assert.Equal(0f, officers.BoardingDefendAmount);
    }

    [Fact]
    public void ABonusWithoutAMatchingModifierIsLeftOut()
    {
        var gdc = Stage.Center<GameDataCenter>("passive_skill");
        // There are two stats but only one modifier, so only the first pair (damage, amount, 4)
        // applies; defense's 9 has no modifier and is dropped.
        Skill(gdc, 3, new[] { PerformanceTypes.BoardingDamage, PerformanceTypes.BoardingDefense }, new[] { ModTypes.Amount }, new[] { 4f, 9f });
        var officers = Scene.Airship().OfficerSkillSystem;
        officers.AddPassiveSkill(Stage.Add<OfficerPassiveSkillsDataManager>().passiveSkillsDataList);
        Assert.Equal(4f, officers.BoardingDamageAmount);
        Assert.Equal(0f, officers.BoardingDefendAmount);
    }

    // A captain's skill that costs 20 morale, has a 30 second cooldown and adds 25% to boarding damage.
    static ActiveSkillsData CaptainsSkill()
    {
        var gdc = Stage.Center<GameDataCenter>("active_skill");
        var db = Stage.Db(gdc, "active_skill");
        db.AddData("ActiveSkillsData", "5", "ActivationCostType", new CostListType(new List<CostType> { CostType.Morale }));
        gdc.SetIntList("active_skill", "5", "ActiveSkillsData", "ActivationCost", new List<int> { 20 });
        gdc.SetInt("active_skill", "5", "ActiveSkillsData", "Cooldown", 30);
        db.AddData("ActiveSkillsData", "5", "PerformanceTypes", new PerformanceListType(new List<PerformanceTypes> { PerformanceTypes.BoardingDamage }));
        db.AddData("ActiveSkillsData", "5", "ModTypes", new ModListType(new List<ModTypes> { ModTypes.Percent }));
        gdc.SetFloatList("active_skill", "5", "ActiveSkillsData", "Bonus", new List<float> { 25f });
        // The table holds only skill 5, so it is the first and only entry in the list.
        var skill = Stage.Add<OfficerActiveSkillsDataManager>().activeSkillsDataList[0];
        Scene.Built<OfficersManager>(("activeSkillActions", new List<PluggableAI.BaseTalentAction>()));
        return skill;
    }

    [Fact]
    public void AnActiveSkillPaysItsCostStartsItsOfficersCooldownAndAddsItsBonus()
    {
        var skill = CaptainsSkill();
        var ship = Scene.Airship();
        // Morale is 50 and each cast costs 20: 50 → 30, then 30 → 10, and the third try fails
        // because 10 is less than 20.
        Stage.Set(ship.ResourceSystem, "currentMorale", 50);
        var officers = ship.OfficerSkillSystem;

        Assert.True(officers.ActivateSkill(skill, true));
        Assert.Equal(30, ship.ResourceSystem.GetCurrentMorale());
        Assert.Equal(25f, officers.BoardingDamagePercent);
        Assert.True(officers.GetOfficerCooldown(OfficerTypes.Captain) > 0);
        // During the captain's cooldown the skill is refused, and the morale is not charged.
        Assert.False(officers.ActivateSkill(skill, true));

        officers.UpdateSkillCooldown(1000f);
        Assert.True(officers.ActivateSkill(skill, true));
        Assert.Equal(10, ship.ResourceSystem.GetCurrentMorale());
        // A second cast leaves the bonus at 25, not 50, so an active skill's bonus does not stack
        // with itself.
        Assert.Equal(25f, officers.BoardingDamagePercent);
        officers.UpdateSkillCooldown(1000f);
        Assert.False(officers.ActivateSkill(skill, true));
    }

    /// <summary>
    /// A captain whose only active skill is the one passed in, with no debug skills and no default
    /// skill.
    /// </summary>
    class Officer : BaseOfficer
    {
        public Officer(ActiveSkillsData skill) : base(-1) { activeSkillsList = new List<ActiveSkillsData> { skill }; }
        public override OfficerTypes OfficerType => OfficerTypes.Captain;
        public override void InitDebugSkills() { }
        public override ActiveSkillsData DefaultActiveSkill() => null;
    }

    // An enemy's skill action, on a ship whose bridge holds the officer: the skill is cast, and when the action starts again
    // during the officer's cooldown it is queued; it waits in the queue until the cooldown is over, then it is cast.
    [Fact]
    public void ASkillQueuedForItsOfficersCooldownIsCastOnceItIsOver()
    {
        var skill = CaptainsSkill();
        var ship = Scene.Airship();
        Stage.Set(ship.ResourceSystem, "currentMorale", 50);
        // The officer is added both to the ship's skill system and to the bridge, because the
        // tagged action finds it through the ship's parts.
        var officer = new Officer(skill);
        ship.OfficerSkillSystem.Officers.Add(officer);
        Stage.Center<WorldDataCenter>("ItemWorld");
        Stage.Add<ItemWorldManager>();
        var bridge = Scene.Part<CommandPart>();
        bridge.Init(ship);
        bridge.Officers.Add(officer);
        // The part list is set through reflection so that the bridge is the ship's only part.
        typeof(PartSystem).GetProperty("PartList").SetValue(ship.PartSystem, new List<GenericPart> { bridge });
        var action = ScriptableObject.CreateInstance<PluggableAI.ActiveSkillTagsAction>();
        // The action's captain tags match the skill's tags, which is how it selects this skill.
        action.captainTags = skill.SKILLTAGS;

        // The first activation casts the skill at once: morale goes from 50 to 30.
        action.OnActivate(ship);
        Assert.Equal(30, ship.ResourceSystem.GetCurrentMorale());
        // Activating again during the cooldown queues the skill instead, so morale stays at 30.
        action.OnActivate(ship);
        action.Act(ship);
        Assert.Single(ship.OfficerSkillSystem.WaitingCooldown);
        Assert.Equal(30, ship.ResourceSystem.GetCurrentMorale());

        // Once the cooldown has run out, Act casts the queued skill: 30 → 10, and the queue
        // empties.
        ship.OfficerSkillSystem.UpdateSkillCooldown(1000f);
        action.Act(ship);
        Assert.Empty(ship.OfficerSkillSystem.WaitingCooldown);
        Assert.Equal(10, ship.ResourceSystem.GetCurrentMorale());
    }
}
