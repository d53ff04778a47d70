/*
 * Starts the Leshy level-3 ranged move with a configurable animation and passes the HideGooSkin
 * flag to it. The task then runs until the move is no longer active. If the active move has no
 * CM_LeshyRanged_L3 component, the task cancels it and fails. The combatant is the Combatant
 * parameter, or the agent if it is unset.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.moves;

namespace dorvino.code.game.nodecanvas
{
    [Category("Dorvino")]
    [Icon("dorvino")]
    [Name("Leshy Ranged Attack L3")]
    public class LeshyRangedAttack_L3 : ActionTask
    {
        public BBParameter<GameObject> Combatant;
        public BBParameter<GameObject> Target;
        public BBParameter<LayerMask> TargetLayer;
        /// <summary>
        /// Animation used when the move starts; the move name itself is fixed to
        /// "LeshyRanged_LVL3".
        /// </summary>
        public string AnimationName = "L3_produce_goo";
        public bool HideGooSkin;

        private CombatMoves combatMoves;

        protected override void OnExecute()
        {

            GameObject combatant = Combatant.value ?? agent.gameObject;
            combatMoves = combatant.GetComponent<CombatMoves>();

            Transform targetTransform = null;
            if (!Target.isNull)
            {
                targetTransform = Target.value.transform;
            }



            LayerMask targetLayer = TargetLayer.value;

            // An unset Target passes a null transform.
            combatMoves.ExecuteCombatMove("LeshyRanged_LVL3", AnimationName, targetLayer, targetTransform);

            CombatMove combatMove = combatMoves.ActiveCombatMove;
            // With no active move, the flag is not set, and the first OnUpdate ends the task with
            // success.
            if (combatMove)
            {
                CM_LeshyRanged_L3 leshyMove = combatMove.GetComponent<CM_LeshyRanged_L3>();

                if (leshyMove)
                {
                    leshyMove.HideGooSkin = HideGooSkin;
                }
                else
                {
                    // Cancel first, then fail, so no move stays running after the task has failed.
                    combatMoves.ForceCancelActiveMove(false);
                    EndAction(false);
                }

            }



        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // The name must match the one passed to ExecuteCombatMove above.
            if (!combatMoves.HasActiveMove("LeshyRanged_LVL3"))
            {
                EndAction(true);
                return;
            }
        }

    }
}
