/*
 * Starts the Leshy level-3 burrow-hands move and passes it the configured LeshyHandMode, then runs
 * until the move is no longer active. If the active move lacks the CM_LeshyHandsBurrow_L3
 * component, the task cancels that move and fails. OnUpdate relies on combatMoves being set by
 * OnExecute.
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
    [Name("Leshy Burrow Hands Attack L3")]
    [Icon("dorvino")]
    [Category("Dorvino")]
    public class LeshyBurrowHandsAttack_L3 : ActionTask
    {
        /// <summary>
        /// A plain field, not a blackboard parameter; it is copied onto the move component right
        /// after the move starts.
        /// </summary>
        public LeshyHandMode LeshyHandMode;
        public BBParameter<GameObject> Combatant;
        public BBParameter<GameObject> Target;
        public BBParameter<LayerMask> TargetLayer;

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

            combatMoves.ExecuteCombatMove("LeshyBurrowHands_LVL_3", "L3_hands_burrow_start", targetLayer, targetTransform);

                // If no move became active, nothing is configured, and the first OnUpdate ends the
                // task with success.
                CombatMove combatMove = combatMoves.ActiveCombatMove;
                if (combatMove)
                {
                   // The component check tells whether the active move is the burrow move that can
                   // take a hand mode.
                   CM_LeshyHandsBurrow_L3 move = combatMove.GetComponent<CM_LeshyHandsBurrow_L3>();

                if (move)
                {
                    move.LeshyHandMode = LeshyHandMode;
                }
                else
                {
                    // The move is cancelled before the task fails, so no active move is left
                    // without a mode.
                    combatMoves.ForceCancelActiveMove(false);
                    EndAction(false);
                }
                
                }
                

           

        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // Polls by move name; the task succeeds once that move has ended.
            if (!combatMoves.HasActiveMove("LeshyBurrowHands_LVL_3"))
            {
                EndAction(true);
                return;
            }
        }

    }
}
