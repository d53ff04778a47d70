/*
 * Condition that passes while the agent is alive and its current willpower is below a fixed
 * threshold.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.nodecanvas.conditiontasks
{
    [Icon("Dorvino")]
    [Category("Dorvino")]
    [Name("Health Lower Than")]
    public class HealthLowerThan : ConditionTask
    {
        /// <summary>
        /// An absolute willpower value, not a percentage.
        /// </summary>
        [RequiredField] public float Health;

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
            // Strict comparison: a Health of 10 fails when willpower is exactly 10.
            return !state.HasActiveState(LifecycleState.Dead) && stats.CurrentWillpower < Health;
        }
    }
}
