/*
 * Condition that asks the agent's OozeBossBehaviour whether the selected attack is available.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace dorvino.code.game.nodecanvas.conditiontasks
{
    [Category("Dorvino")]
    [Name("Ooze Boss Attack Available")]
    [Icon("Dorvino")]
    public class OozeBossAttackAvailable : ConditionTask
    {
        [RequiredField]
        public OozeBossAttack OozeBossAttack;
        private OozeBossBehaviour oozeBossBehaviour;

        protected override string OnInit()
        {
            // Cached once, so OnCheck expects this component on the agent.
            oozeBossBehaviour = agent.GetComponent<OozeBossBehaviour>();
            return base.OnInit();
        }

        protected override bool OnCheck()
        {
            // The availability decision is left entirely to OozeBossBehaviour.
            return oozeBossBehaviour.HasAvailableAttack(OozeBossAttack);
        }
    }
}
