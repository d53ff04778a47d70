/*
 * Condition that compares the stage of the agent's CorruptedLeshyBehaviour with the stage selected
 * in the editor.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.nodecanvas.condition_tasks
{

    [Name("Corrupted Leshy State")]
    [Category("Dorvino")]
    [Icon("Dorvino")]
    public class CorruptedLeshyState : ConditionTask<Entity>
    {
        public LeshyFightStage StateToCheck;

        private CorruptedLeshyBehaviour corruptedLeshyBehaviour;

        protected override string OnInit()
        {
            // Cached once, so OnCheck expects this component to be on the agent.
            corruptedLeshyBehaviour = agent.gameObject.GetComponent<CorruptedLeshyBehaviour>();

            return base.OnInit();
        }

        protected override bool OnCheck()
        {
            // True only for an exact stage match.
            return StateToCheck == corruptedLeshyBehaviour.CurentLeshyStage;
        } 
    }
}
