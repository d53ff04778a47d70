/*
 * Condition that compares the agent's current LeshyHand_L3_Behaviour mode with the mode chosen in
 * the editor.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.nodecanvas.condition_tasks
{
    [Name("Leshy Hand Mode")]
    [Category("Dorvino")]
    [Icon("Dorvino")]
    public class LeshyHandAttackMode : ConditionTask<Entity>
    {
        public LeshyHandMode LeshyHandMode;
        private LeshyHand_L3_Behaviour handBehaviour;

        protected override string OnInit()
        {
            // Looked up once, so OnCheck expects this behaviour on the agent.
            handBehaviour = agent.gameObject.GetComponent<LeshyHand_L3_Behaviour>();

            return base.OnInit();
        }

        protected override bool OnCheck()
        {
            // True only when the modes are equal.
            return this.LeshyHandMode == handBehaviour.LeshyHandMode;
        }
    }
}
