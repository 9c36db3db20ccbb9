/*
 * Sets up an airship's officer skills when this action starts, and later retries the skills that
 * could not fire. OnActivate sets rider-bay deployment and the mine firing chain from the two
 * flags. It then walks the active skills, filters the seven listed skill types by the matching tag
 * field, and fires each skill whose officer's command part is usable, whose costs can be paid and
 * whose officer type is off cooldown. Skills that fail one of these checks go on
 * OfficerSkillSystem.WaitingCooldown, which Act drains on later calls. Act returns at once while
 * that list is null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/EnemyCombatAI/Actions/ActiveSkillTagsAction")]
    /// <summary>
    ///     For each active event, activate the skill related to event tags
    /// </summary>
    public class ActiveSkillTagsAction : Action
    {
        /// <summary>
        ///     The skill that with these tags will be auto cast, can be null
        /// </summary>
        public SkillTags vipTags;
        /// <summary>
        ///     The skill that with these tags will be auto cast, can be null
        /// </summary>
        public SkillTags vip2Tags;
        /// <summary>
        ///     The skill that with these tags will be auto cast, can be null
        /// </summary>
        public SkillTags captainTags;
        /// <summary>
        ///     The skill that with these tags will be auto cast, can be null
        /// </summary>
        public SkillTags tacticTags;
        /// <summary>
        ///     The skill that with these tags will be auto cast, can be null
        /// </summary>
        public SkillTags gunnerTags;
        /// <summary>
        ///     The skill that with these tags will be auto cast, can be null
        /// </summary>
        public SkillTags engineerTags;
        /// <summary>
        ///     The skill that with these tags will be auto cast, can be null
        /// </summary>
        public SkillTags logisticTags;

        /// <summary>
        /// Read only in OnActivate, where it is passed straight to SetDeployAllRiderBay.
        /// </summary>
        public bool enableParasite;

        /// <summary>
        /// When false, OnActivate clears the Mine flag from all four firing-chain entries; when
        /// true every entry stays All.
        /// </summary>
        public bool enableMine;
        public override void OnActivate(Airship airship)
        {
            SetEnableAirshipRiderBay(airship, enableParasite);
            SetEnableAirshipMine(airship, enableMine);

            // A fresh list on every activation drops anything queued by an earlier activation and
            // gives Act a non-null queue to drain.
            airship.OfficerSkillSystem.WaitingCooldown = new List<ActiveSkillsData>();
            
            foreach (var skill in airship.OfficerSkillSystem.GetActiveSkills())
            {
                // A continue inside this switch skips to the next skill, so for the seven listed
                // types only skills whose tags equal the matching field go on; a skill of any
                // other type passes without a tag check.
                switch (skill.SKILLTYPE)
                {
                    case SkillType.VIP:
                        if (skill.SKILLTAGS != vipTags)
                        {
                            continue;
                        }
                        break;
                    case SkillType.VIP2:
                        if (skill.SKILLTAGS != vip2Tags)
                        {
                            continue;
                        }
                        break;
                    case SkillType.Captain:
                        if (skill.SKILLTAGS != captainTags)
                        {
                            continue;
                        }
                        break;
                    case SkillType.Tactic:
                        if (skill.SKILLTAGS != tacticTags)
                        {
                            continue;
                        }
                        break;
                    case SkillType.Gunnery:
                        if (skill.SKILLTAGS != gunnerTags)
                        {
                            continue;
                        }
                        break;
                    case SkillType.Engineer:
                        if (skill.SKILLTAGS != engineerTags)
                        {
                            continue;
                        }
                        break;
                    case SkillType.Logistic:
                        if (skill.SKILLTAGS != logisticTags)
                        {
                            continue;
                        }
                        break;
                }

                BaseOfficer officer = airship.OfficerSkillSystem.GetSkillOwner(skill);


                // Skills whose officer is not seated in a working, powered command part are not
                // fired now; they are queued for Act to retry.
                if (!IsCommandAvaiableToOfficer(airship, officer))
                {
                    // prevent input directly

                    airship.OfficerSkillSystem.WaitingCooldown.Add(skill);
                    continue;
                }

                bool canConsumeAllCost = true;

                // Cost types and amounts are paired by index, so ActivationCostList needs at least
                // as many entries as ActivationCostTypeList; the first cost that cannot be paid
                // queues the skill once and ends the check.
                for (int i = 0; i < skill.ActivationCostTypeList.Count; i++)
                {
                    if (!airship.OfficerSkillSystem.IsCanConsumeCost(skill.ActivationCostTypeList[i], skill.ActivationCostList[i]))
                    {
                        airship.OfficerSkillSystem.WaitingCooldown.Add(skill);
                        canConsumeAllCost = false;
                        break;
                    }
                }


                if (canConsumeAllCost)
                {
                    var officerType = OfficerSkillManager.SkillTypeToOfficerType(skill.SKILLTYPE);
                    // The cooldown is looked up per officer type, not per skill, so one fired
                    // skill can hold back others of the same type; zero or less means ready.
                    if (airship.OfficerSkillSystem.GetOfficerCooldown(officerType) <= 0)
                    {
                        bool activate = airship.OfficerSkillSystem.ActivateSkill(skill, true);
                        // The event is raised only when ActivateSkill reports success; a failed
                        // activation is neither announced nor queued.
                        if (activate)
                        {
                            airship.ShipEventSystem.onOfficerSkill?.Invoke(officer.OfficerData, skill);
                        }
                    }
                    else
                    {
                        airship.OfficerSkillSystem.WaitingCooldown.Add(skill);
                    }
                    // Runs for every skill whose costs passed, whether it fired or was queued for
                    // cooldown, and is skipped when no panel instance exists.
                    if (PersistencePanel.Inst != null && PersistencePanel.Inst.EnemyOfficerTabsPanel != null)
                    {
                        PersistencePanel.Inst.EnemyOfficerTabsPanel.ToggleEnemyActivateSkill(skill);
                    }
                }
            }
        }


        /// <summary>
        /// Walks the queue backwards so RemoveAt keeps earlier indices valid. An entry leaves the
        /// queue once its costs can be paid and its officer's cooldown is over.
        /// </summary>
        public override void Act(Airship airship)
        {
            var waitingCooldown = airship.OfficerSkillSystem.WaitingCooldown;
            // Null until OnActivate has created the queue.
            if (waitingCooldown == null) return;
            for (int i = waitingCooldown.Count - 1; i >= 0; i--)
            {
                var skill = waitingCooldown[i];
                var officer = airship.OfficerSkillSystem.GetSkillOwner(skill);

                // Entries whose officer cannot take commands, or whose costs cannot yet be paid,
                // stay queued and are checked again on the next call.
                if (IsCommandAvaiableToOfficer(airship, officer))
                {
                    bool canConsumeAllCost = true;

                    for (int j = 0; j < skill.ActivationCostTypeList.Count; j++)
                    {
                        if (!airship.OfficerSkillSystem.IsCanConsumeCost(skill.ActivationCostTypeList[j], skill.ActivationCostList[j]))
                        {
                            canConsumeAllCost = false;
                            break;
                        }
                    }

                    if (canConsumeAllCost)
                    {
                        var officerType = OfficerSkillManager.SkillTypeToOfficerType(skill.SKILLTYPE);
                        if (airship.OfficerSkillSystem.GetOfficerCooldown(officerType) <= 0)
                        {
                            bool activate = airship.OfficerSkillSystem.ActivateSkill(skill,true);
                            if (activate)
                            {
                                airship.ShipEventSystem.onOfficerSkill?.Invoke(officer.OfficerData, skill);
                            }

                            // The entry is removed once the cooldown check passes, even if
                            // ActivateSkill returned false, so a failed activation is not retried.
                            waitingCooldown.RemoveAt(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the first command part whose officer list contains the officer, and an officer
        /// found in none counts as unavailable. Example: an officer in a powered part that is
        /// rebooting gets false.
        /// </summary>
        private bool IsCommandAvaiableToOfficer(Airship airship, BaseOfficer officer)
        {
            foreach (CommandPart command in airship.PartSystem.GetCommandParts())
            {
                if (command.Officers.Contains(officer))
                {
                    return !command.IsDestroyedOrReboot() && command.IsPowered;
                }
            }

            return false;
        }
        
        
        public void SetEnableAirshipRiderBay(Airship airship, bool enabled)
        {
            airship.PartSystem.SetDeployAllRiderBay(enabled);
        }

        public void SetEnableAirshipMine(Airship airship, bool enabled)
        {
            // Four entries, each starting as All; disabling clears only the Mine bit, so every
            // other chain type stays set.
            FiringChainTypes[] setup = new FiringChainTypes[]{
                FiringChainTypes.All,
                FiringChainTypes.All,
                FiringChainTypes.All,
                FiringChainTypes.All
            };

            if (!enabled)
            {
                for (int i = 0;i < setup.Length;i++)
                {
                    setup[i] &= ~FiringChainTypes.Mine;
                }
            }

            airship.StateController.SetupFiringChain(setup);
        }

    }
}
