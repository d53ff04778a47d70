/*
 * Starts the Koschei horse-charge move and sets a random steed count on the move's spawn
 * component. The task succeeds in the same call and does not wait for the move to finish. The
 * combatant is the Combatant parameter, or the agent if it is unset, and the target transform may
 * be null.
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
    [Icon("dorvino")]
    [Name("Koschei Steeds Attack")]
    [Category("Dorvino")]
    public class KosckeiSpawnSteedsAttack : ActionTask
    {
        public BBParameter<GameObject> Combatant;
        public BBParameter<GameObject> Target;
        public BBParameter<LayerMask> TargetLayer;
        public BBParameter<int> MinSteeds;
        public BBParameter<int> MaxSteeds;

        private CombatMoves combatMoves;

        protected override void OnUpdate()
        {
            base.OnUpdate();
        }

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

            // The move is started under the name "KoscheiHorseCharge" with the "channel_start"
            // animation.
            combatMoves.ExecuteCombatMove("KoscheiHorseCharge", "channel_start", targetLayer, targetTransform);

            
                // The active move is read right after the start; if none is active, no steed count
                // is set.
                CombatMove combatMove = combatMoves.ActiveCombatMove;
                if (combatMove)
                {
                   CM_KoscheiSpawnSteeds koscheiMove = combatMove.GetComponent<CM_KoscheiSpawnSteeds>();
                   // The integer overload of Random.Range excludes its upper bound, so the +1
                   // makes MaxSteeds reachable: min 2 and max 4 yield 2, 3 or 4.
                   koscheiMove.NumberOfSteeds = Random.Range(MinSteeds.value, MaxSteeds.value + 1);
                
                }
            
            

           
            // Unlike the tasks that poll HasActiveMove, this one ends at once.
            EndAction(true);
        }

    }
}
