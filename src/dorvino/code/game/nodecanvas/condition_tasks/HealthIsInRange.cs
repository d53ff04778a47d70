/*
 * Condition that passes while the agent is alive and its health percentage lies in the range
 * (HPPercentageMin, HPPercentageMax].
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.nodecanvas.condition_tasks
{
    [Name("Health In Range")]
    [Icon("Dorvino")]
    [Category("Dorvino")]
    public class HealthIsInRange : ConditionTask
    {
        /// <summary>
        /// Both bounds are percentages from 0 to 100, not raw health.
        /// </summary>
        public float HPPercentageMin = 0;
        [RequiredField] public float HPPercentageMax = 100;

        private CharacterStats stats;
        private CharacterState state;

        protected override string OnInit()
        {
            // Cached once, so both components must be on the agent.
            stats = agent.GetComponent<CharacterStats>();
            state = agent.GetComponent<CharacterState>();
            return base.OnInit();
        }

        protected override bool OnCheck()
        {
            // Example: a HealthRatio of 0.25 gives hp 25, which passes for Min 0 and Max 100. An
            // hp of exactly 0 fails, because the minimum is exclusive.
            float hp = 100f * stats.HealthRatio;

            return !state.HasActiveState(LifecycleState.Dead) && hp <= HPPercentageMax && hp > HPPercentageMin;
        }
    }
}
